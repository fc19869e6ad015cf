using UnityEngine;

/// <summary>
/// Скрипт для выхода в окне и для телепорта в окно (статичные окна находятся на всех уровнях, бывают как слева так и справа)
/// </summary>
public class LevelEnterExit : LevelObject
{
    //События
    public const int EVENT_BOB_TO_ENTER = 0; //Боб наступил в телепорт
    /// <summary>
    /// Shares the value 1 with EVENT_BOB_IS_EXITED, so the two pairs must index separate event
    /// lists.
    /// </summary>
    public const int EVENT_BOB_TO_EXIT = 1; //Боб хочет покинуть телепорт
    public const int EVENT_BOB_IS_ENTERED = 0; //Боб покинул окно и вышел в игровой мир
    public const int EVENT_BOB_IS_EXITED = 1; //Боб ушёл в телепорт

    //Флаг снежного окна
    [SerializeField, HideInInspector]
    public bool isSnowPlate;

    [SerializeField, HideInInspector]
    public bool isLandPlate;

    //Флаг выхода
    public bool isExit;

    //Задержка перед заершением уровня
    public float delayBeforeComplete;

    //Тип окна - телепорт
    public bool isPortal;
    /// <summary>
    /// Set only while Bob is being let out of this portal; toClose reads it to put back the enter
    /// handler that bobMustGoesOutFromPortal removed.
    /// </summary>
    private bool isExitPortal;

    //Блокирующая решётка
    [HideInInspector]
    public GameObject lockCollider;

    //Коллайдер выхода
    private Collider2D exitCollider;

    //Скрипт расширения функционала коллайдера
    private ColliderExtension colliderExtension;

    //Графика окна
    [HideInInspector]
    public SkeletonAnimation graphix;

    //Указатель на боба
    private BobController bob;

    //Экранная маска для скрытия анимации перехода боба в окно
    GameObject mask;

    //Флаг расположения окна относительно левого/правого края экрана
    [HideInInspector]
    [SerializeField]
    public bool isLeft = true;

    //Показывать или нет табличку на окне
    [HideInInspector]
    [SerializeField]
    public bool isShowPart = true;

    //Показывать или нет триггер, в котором спрятан текст над порталом
    public bool toShowExitLabel = true;

    /// <summary>
    /// Chosen once in configurate and reapplied on every changeState, since Reset would otherwise
    /// drop the plate attachment.
    /// </summary>
    private string name_plate = string.Empty;

    //Событие входа боба в портал
    public event System.Action<BobController> onDoorIn_evnt;

    //Событие выхода боба из портала
    public event System.Action<BobController> onDoorOut_evnt;

    //Конфигуратор внеигровых объектов
    public override void configurate()
    {
        base.configurate();
     
        //Скрипт расширения коллайдера
        exitCollider = transform.Find("colliders").GetChild(0).GetComponent<Collider2D>();
        colliderExtension = exitCollider.gameObject.GetComponent<ColliderExtension>();

        //Графика
        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

        if (isShowPart)
        {
            // Exactly one flag picks a fixed plate; both or neither fall back to a plate named
            // after the current skin.
            if (isSnowPlate && !isLandPlate)
                name_plate = "nd_snow_door";
            else if (isLandPlate && !isSnowPlate)
                name_plate = "nd_land_door";
            else if ((!isSnowPlate && !isLandPlate) || (isSnowPlate && isLandPlate))
                name_plate = "nd_" + graphix.skeleton.Skin.Name;

            // This writes to the shared skeleton data, not to this instance, so every skeleton
            // built from the same data sees the attachment.
            graphix.skeleton.Data.FindSlot("completion").AttachmentName = name_plate;
        }
        else
            graphix.skeleton.Data.FindSlot("completion").AttachmentName = null;

        //Остальные параметры
        lockCollider = transform.Find("colliders").GetChild(1).gameObject;
        // The mask hides Bob's passage through the window and must be off unless a door animation
        // with Bob is running.
        mask = transform.Find("mask").gameObject;
        mask.SetActive(false);

        // Portal and plain window setups are exclusive; isExit only chooses behaviour inside each
        // branch.
        if (isPortal)
            configurateAsPortal();
        else
            configurateAsEnterExit();
    }

    private void configurateAsEnterExit()
    {
        //Скрываем табличку выхода, если это не выход + настраиваем положение текста
        GameObject plate = transform.Find("plate").gameObject;
        // The exit label shows only on an exit window, and only if toShowExitLabel is set.
        plate.SetActive(isExit && toShowExitLabel);
        // A negative X scale mirrors the label so its text faces the room on a right-hand window.
        plate.transform.localScale = isLeft ? new Vector3(1, 1, 1) : new Vector3(-1, 1, 1);
     
        if (isExit)
        {
            //Настраиваем на выход
            changeState("closed", false, true);
            colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;
            mask.SetActive(false);
        }
        else
        {
            // On a reload, or when the level asks for no door opening, the entry window starts
            // locked and no entry animation plays.
            if (GlobalScenesManager.instance.isReloaded || !LevelParams.getInstance().toOpenDoor)
            {
                //Перезапуск уровня
                lockCollider.SetActive(true);
                changeState("locked", false, false);
                // Moving the window 2 units back in Z draws it behind the level so Bob is not
                // hidden by it.
                transform.position += new Vector3(0, 0, 2);
            }
            else
            {
                //Настраиваем как окно для входа боба
                mask.SetActive(true);
                changeState("closed", false, true);
                // Opening waits 2 seconds before the entry animation starts.
                Invoke("openForBob", 2f);
            }
        }
    }

    /// <summary>
    /// Called by Invoke by name, so renaming the method silently stops the entry sequence.
    /// </summary>
    private void openForBob()
    {
        //Открываем вход для боба
        changeState("opens_for_bob", false, true);

        //Закрываем его
        graphix.state.Complete += closeDoorsAndLock;

        //Запускаем обратный процесс
        NotificationCenter.getI.addCallback("bobIsEntered", toClose);

        //Коллайдер
        colliderExtension.onColliderExit_evnt += onTriggerExit2D;
    }

    /// <summary>
    /// Unlike an entry window, a portal listens for Bob from the start and never shows the lock
    /// collider.
    /// </summary>
    private void configurateAsPortal()
    {
        //Настраиваем на телепорт
        changeState("closed", false, true);
        colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;

        //Скрываем табличку выхода, если это не выход + настраиваем положение текста
        GameObject plate = transform.Find("pointer").gameObject;
        plate.SetActive(isExit && toShowExitLabel);
        plate.transform.localScale = isLeft ? new Vector3(1, 1, 1) : new Vector3(-1, 1, 1);
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();
        // Both names are removed even if only one was added, so teardown is the same in every
        // state.
        NotificationCenter.getI.removeCallback("bobIsEntered", toClose);
        NotificationCenter.getI.removeCallback("bobIsExited", toClose);
    }

    //Обработка входа на коллайдер
    private void onTriggerEnter2D(Collider2D collider_in)
    {
        //Боб касается окна
        if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
        {
            // isFlipped equal to isLeft means Bob faces away from the window; the stay handler
            // then waits until he turns and walks in.
            if (collider_in.transform.parent.GetComponent<BobController>().isFlipped == isLeft)
            {
                //Если Боб смотри НЕ В ТУ СТОРОНУ, толкаем дальше
                colliderExtension.onColliderStay_evnt += onTriggerStay2D;
                return;
            }
            else
            {
                //Если Боб смотри В НУЖНУЮ СТОРОНУ, телепортируем
                colliderExtension.onColliderEnter_evnt -= onTriggerEnter2D;
                // The enter handler is removed first so repeated contacts cannot start a second
                // opening.
                toOpen();
            }
        }

        // Runs for every collider, including Bob's; it assumes every contact has a parent and
        // grandparent.
        if(collider_in.transform.parent.parent.name == "Garlic"){
            Destroy(collider_in.transform.parent.parent.GetComponent<Rigidbody2D>());
            Destroy(collider_in);
        }
    }

    private void onTriggerStay2D(Collider2D collider_in)
    {
        //Боб касается окна
        if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
        {

            // Stay keeps firing while Bob faces away and does nothing until he turns.
            if (collider_in.transform.parent.GetComponent<BobController>().isFlipped == isLeft)
                return;

            //Если Боб стоит на месте, ничего не делаем
            if (collider_in.transform.parent.GetComponent<BobController>().stopModificator == 0)
                return;

            //Боб смотри В НУЖНУЮ СТОРОНУ, телепортируем
            colliderExtension.onColliderStay_evnt -= onTriggerStay2D;
            colliderExtension.onColliderEnter_evnt -= onTriggerEnter2D;
            toOpen();
        }
    }

    /// <summary>
    /// Fires when Bob walks out of an entry window or out of a portal after teleport, and closes it
    /// behind him.
    /// </summary>
    private void onTriggerExit2D(Collider2D collider_in)
    {
        //Боб покинул окно и вышел в игровой мир
        if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
        {
            //Запоминаем событие
            colliderExtension.onColliderExit_evnt -= onTriggerExit2D;

            //Переводим Боба в обычное состояние для уровня
            collider_in.transform.parent.GetComponent<BobController>().entered();

            //Закрываем окно
            Invoke("closeAfterEnter", 0.5f);

            // Bob's exit is handled once: the handler unsubscribes before calling entered.
            return;
        }
    }

    //Закрываем окно после входа
    private void closeAfterEnter()
    {
        // Wrapper with no arguments so Invoke can call toClose by name after the 0.5 second delay.
        toClose();
    }

    //Открытие окна
    private void toOpen(Object sender_in = null)
    {
        mask.SetActive(true);

        // Restores normal animation speed in case an earlier state changed it.
        graphix.state.TimeScale = 1;

        //Открываем окно
        changeState("opens_for_bob", false);

        // Sound plays on every opening, for exits and portals as well as plain windows.
        PlaySound("door");

        //Запускаем процесс выхода/телепорта
        if (isExit || isPortal)
        {
            //Ждём заершения процесса
            NotificationCenter.getI.addCallback("bobIsExited", toClose);

            //Отправляем Боба на моушен
            NotificationCenter.getI.postNotification("bobMustEnter", this);
        }
    }

    //Закрытие окна
    private void toClose(Object sender_in = null)
    {
        // Closing always drops the mask, whichever branch runs next.
        mask.SetActive(false);

        if (isPortal)
        {
            // When Bob has just come out of this portal, the enter handler is put back so he can
            // use it again.
            if (isExitPortal)
            {
                colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;
                isExitPortal = false;
            }

            //Дожидаемся комплита
            graphix.state.Complete += bobComesToPortal;

            //Указатель на бобра
            bob = sender_in as BobController;
        }
        else
        {
            // A plain entry window is never reused: it is pushed back 2 units in Z and stays
            // locked.
            if (!isExit)
            {
                //Окно только одно. не двигаем его
                graphix.state.TimeScale = 1;
                // Same Z push as a reload, so a used entry window looks like one that was never
                // opened.
                transform.position += new Vector3(0, 0, 2);
            }
            else
                //Ставим отслеживание комплита
                graphix.state.Complete += levelCompleted;
        }

        //Ставим блок на окно
        if (!isPortal)
            lockCollider.SetActive(true);
    }

    //Закрываем окно
    void closeDoorsAndLock(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        //Отписываемся
        graphix.state.Complete -= closeDoorsAndLock;

        //Переходим в состояние лока
        changeState("lockable", false, false);
    }

    //Комплит уровня
    void levelCompleted(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Unsubscribed first so one completion event starts only one delayed level end.
        graphix.state.Complete -= levelCompleted;

        //Ставим задержку на время конца уровня
        Invoke("levelCompleted", delayBeforeComplete);
    }

    /// <summary>
    /// Overload with no parameters so Invoke can find it by name; it posts level_completed after
    /// delayBeforeComplete.
    /// </summary>
    void levelCompleted()
    {
        //Запускаем конец уровня
        NotificationCenter.getI.postNotification("level_completed", this);
    }

    //Боб вошёл в окно
    void bobComesToPortal(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= bobComesToPortal;
        //Скрываем боба, даём ему возможность телепортироватся
        bob.setActiveForPortal();

        //Событие входа боба в канализацию
        if (onDoorIn_evnt != null)
            onDoorIn_evnt(bob);

        // Re-arms the portal so Bob can enter it again later.
        colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;
    }

    //Вывод боба из окна
    public void bobMustGoesOutFromPortal(BobController bob_in)
    {
        // Bob stays hidden under the mask until showBobInPortal brings him back 0.5 seconds later.
        mask.SetActive(true);
        isExitPortal = true;

        bob = bob_in;

        //Скрываем боба, даём ему возможность телепортироватся
        bob.gameObject.SetActive(false);

        // Entering is turned off while Bob comes out so he is not sent straight back in; toClose
        // restores it.
        colliderExtension.onColliderEnter_evnt -= onTriggerEnter2D;

        //Открываем снова двери
        //Открываем вход для боба
        changeState("opens_for_bob", false, true);


        //Запускаем фэйковый оут
        Invoke("showBobInPortal", 0.5f);

        // Waits for Bob to reach the level, then closes the portal through the same path as an
        // entry window.
        NotificationCenter.getI.addCallback("bobIsEntered", toClose);
        colliderExtension.onColliderExit_evnt += onTriggerExit2D;
    }

    void showBobInPortal()
    {
        bob.gameObject.SetActive(true);
        bob.setAsOutFromTheDoor(this);
    }

    //Смена состояний графики
    private void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        // Without isHard, asking for the animation already playing does nothing; isHard forces a
        // restart.
        if (graphix.AnimationName == name_in && !isHard)
            return;

        // The object is turned off during the swap and back on afterwards, so the new animation
        // starts from a clean state.
        graphix.gameObject.SetActive(false);
        // Saved because Reset rebuilds the skeleton and loses the flip.
        bool isFlip = graphix.skeleton.flipX;

        graphix.skeleton.Data.FindSlot("completion").AttachmentName = isShowPart ? name_plate : null;

        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;

        graphix.Reset();

        graphix.skeleton.flipX = isFlip;
        graphix.gameObject.SetActive(true);
    }
}
