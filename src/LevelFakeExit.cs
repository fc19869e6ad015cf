using UnityEngine;

/// <summary>
/// Скрипт для локации с фэйковым выходом
/// </summary>
public class LevelFakeExit : LevelObject
{
    //События
    public const int EVENT_SHOW_EXIT = 0; //Запускает открытие двери
    /// <summary>
    /// Index into levelItem.ownEvents and ownEventsEnable, as EVENT_SHOW_EXIT is.
    /// </summary>
    public const int EVENT_HIDE_EXIT = 1; //Запускает скрытие двери

    //Триггер на боба
    LevelTrigger trigger;

    //Графика двери
    SkeletonAnimation graphix;

    // Графика указателя
    SkeletonAnimation pointerx;

    //Отображать дверь или нет
    public bool Show_Door = false;

    //Показать парадную дверь выхода вместо двери лохотрона
    public bool show_exit_door = false;

    //Парадная дверь
    GameObject exit;
    
    //Конфигуратор
    public override void configurate()
    {
        base.configurate();

        //Графика и триггер
        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        pointerx = transform.Find("pointer").GetComponent<SkeletonAnimation>();
        trigger = transform.Find("Trigger").GetComponent<LevelTrigger>();
        // A hidden door keeps its object active but turns off its renderers and trigger until
        // showExit runs.
        if (!Show_Door){
            graphix.enabled = false;
            pointerx.enabled = false;
            trigger.gameObject.SetActive(false);
        }

        if(show_exit_door){
            // Looks up the first active object named exit in the scene; it must exist and be
            // active here or this throws.
            exit = GameObject.Find("exit");
            exit.SetActive(false);
        }
    }

    //Подписка на события
    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        //Запускаем функции события
        if (levelItem.ownEventsEnable[EVENT_SHOW_EXIT])
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_SHOW_EXIT], showExit);

        // Each event is subscribed only when enabled; removal uses the same check so both stay in
        // step.
        if (levelItem.ownEventsEnable[EVENT_HIDE_EXIT])
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_HIDE_EXIT], hideExit);
    }

    //Удалить события
    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        //Запускаем функции события
        if (levelItem.ownEventsEnable[EVENT_SHOW_EXIT])
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_SHOW_EXIT], showExit);

        if (levelItem.ownEventsEnable[EVENT_HIDE_EXIT])
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_HIDE_EXIT], hideExit);
    }

    //Закрываем дверь
    void hideExit(Object sender_in)
    {
        // The door stays on screen while disappear plays; only the trigger is turned off at once.
        Show_Door = false;

        this.PlaySound("GhostExit_Hiding");
		
        //Меняем состояние + включаем аниматор
        setState("disappear", false);

        //Отключаем коллайдер
        trigger.gameObject.SetActive(false);
    }

    //Открываем дверь
    void showExit(Object sender_in)
    {
        // A door configured hidden has its renderers turned back on before it appears.
        if (!graphix.enabled){
            graphix.enabled = true;
            pointerx.enabled = true;
        }
        
        Show_Door = true;

        //Меняем состояние + включаем аниматор
        setState("appears");

        //Ставим отслеживание анимации открытия
        graphix.state.Complete += staticsAnim;

        //Включаем коллайдер
        trigger.gameObject.SetActive(true);
    }

    //Переходим в состояние статики двери
    void staticsAnim(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        //Отписываемся
        graphix.state.Complete -= staticsAnim;

        // When the real exit takes over, the fake door turns itself off after the appear
        // animation.
        if(show_exit_door){
            exit.SetActive(true);
            gameObject.SetActive(false);
        }else
            setState("statics", true);
    }

    //Смена состояния графики
    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        // Door and pointer always switch to the same animation, so both skeletons need animations
        // with these names.
        if (graphix.AnimationName == name_in && !isHard)
            return;

        graphix.gameObject.SetActive(false);
        pointerx.gameObject.SetActive(false);

        bool isFlip = graphix.skeleton.flipX;

        graphix.loop = isLoop_in;
        pointerx.loop = isLoop_in;
        graphix.AnimationName = name_in;
        pointerx.AnimationName = name_in;

        graphix.Reset();
        pointerx.Reset();

        graphix.skeleton.flipX = isFlip;
        pointerx.skeleton.flipX = isFlip;
        graphix.gameObject.SetActive(true);
        pointerx.gameObject.SetActive(true);
    }
}
