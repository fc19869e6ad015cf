/*
 * Drops a fireball after a shadow warning once its own activation event arrives. onActivate
 * unsubscribes itself and starts two timers from the same moment: showShadow fades a sibling
 * shadow sprite in and then pulses it, and fallDown switches on the fire trail, lets the
 * Rigidbody2D fall and fades the shadow out. Contact with Bob, the ground, a LevelBlockGun, a
 * LevelPhysicsButton, a LevelSkeleton or any non-trigger collider calls crash(). When the
 * burn-away animation ends, the crash event is posted if enabled and the parent object is
 * destroyed.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Скрипт из Лохотрона для огненного опадающего шара с тенью
/// </summary>
public class LevelFireballWithShadow : LevelObject
{
    //События
    public const int EVENT_TO_ACTIVATE = 0; //Запуск процесса появления шара

    //События Ответы
    public const int EVENT_ON_CRASHED = 0; //Упал - взорвался

    //Длительность до начала появления тени
    public float timeBeforeShadow = 1f;

    //Длительность до начала падения шара
    public float timeBeforeFalling = 2f;

    //Коллайдер огненного шара
    ColliderExtension trigger;

    //Частицы лужи огня
    GameObject particleEffect;

    //Скорость падения
    private float speed = 15.0f;

    //Графика
    SkeletonAnimation graphix;

    //Подтверждение взрыва
    bool isCrashed = false;

    //Тень под огненным шаром (sprite_strings)
    tk2dSprite shadow;
    
    //Конфигуратор
    public override void configurate()
    {
        base.configurate();

        //Ставим триггер
        trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
        trigger.onColliderEnter_evnt += onTriggerEnter;

        //Графика
        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

        //Скрываем теневой спрайт
        transform.parent.Find("shadow").gameObject.SetActive(false);
    }

    //Подписка на события
    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        //Запускаем функции события
        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVATE])
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
    }

    //Удалить события
    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        //Запускаем функции события
        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVATE])
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
    }

    //Всё готово для запуска падающего шара с отслеживанием времени спавна
    void onActivate(object sender)
    {
        //Убираем событие 
        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVATE])
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);

        //Начинаем показывать тень
        Invoke("showShadow", timeBeforeShadow);

        //Устанавливаем процесс падения шара
        Invoke("fallDown", timeBeforeFalling);
    }

    //Показываем тень
    void showShadow()
    {
        this.PlaySound("Shadow_Show");

        // The shadow is looked up under the parent, so it is a sibling that stays in place while
        // the fireball falls; alpha starts at 0 for the fade-in.
        shadow = transform.parent.Find("shadow").gameObject.GetComponent<tk2dSprite>();
        shadow.color = new Color(0, 0, 0, 0);
        shadow.gameObject.SetActive(true);

        StartCoroutine("showShadowIterator");
    }

    //Итератор появления тени
    IEnumerator showShadowIterator()
    {
        while (true)
        {
            // Alpha rises by 0.05 per frame, so the fade-in takes 20 frames before the pulse
            // starts.
            shadow.color += new Color(0, 0, 0, 0.05f);

            if (shadow.color.a >= 1)
                break;

            // Yielding a number makes Unity resume the coroutine on the next frame; the value is
            // not used as a wait time.
            yield return Time.deltaTime;
        }

        StartCoroutine("attentionIterator");
    }

    //Cкрываем тень
    void hideShadow()
    {
        shadow = transform.parent.Find("shadow").gameObject.GetComponent<tk2dSprite>();
        // Alpha is forced to 1 so the fade-out starts from full, wherever the pulse happened to
        // be.
        shadow.color = new Color(0, 0, 0, 1);
        shadow.gameObject.SetActive(true);

        StartCoroutine("hideShadowIterator");
    }

    //Итератор исчезновения тени
    IEnumerator hideShadowIterator()
    {
        // The pulse is stopped first so it cannot raise alpha while this loop lowers it.
        StopCoroutine("attentionIterator");

        while (true)
        {
            shadow.color += new Color(0, 0, 0, -0.05f);

            if (shadow.color.a <= 0)
                break;

            yield return Time.deltaTime;
        }
    }

    //Итератор мигания тени перед падением
    IEnumerator attentionIterator()
    {
        // Starting with isRising false, alpha drops by 0.01 per frame from 1 to 0.7 (about 30
        // frames), then climbs back to 1, repeating until hideShadowIterator stops it.
        bool isRising = false;

        while (true)
        {
            if (isRising)
            {
                shadow.color += new Color(0, 0, 0, 0.01f);
                if (shadow.color.a >= 1)
                    isRising = false;
            }
            else
            {
                shadow.color += new Color(0, 0, 0, -0.01f);
                if (shadow.color.a <= 0.7f)
                    isRising = true;
            }

            yield return Time.deltaTime;
        }
    }

    //Прерываем и начинаем анимацию падения
    void fallDown()
    {
        turnOnParticleEffect();

        // Turning off kinematic hands the ball to gravity; with the defaults (1 s and 2 s after
        // activation) the shadow shows for about one second before the drop.
        GetComponent<Rigidbody2D>().isKinematic = false;

        this.PlaySound("Fireball_Falling");

        hideShadow();
    }

    void turnOnParticleEffect()
    {
        transform.Find("fire_on_the_ground").gameObject.SetActive(true);
        transform.localPosition += new Vector3(0, 0, -4);
    }

    //Столкновение
    void onTriggerEnter(Collider2D collider_in)
    {
        // Bob may be hit through a direct child collider or one nested a level deeper, so both
        // parent and grandparent are checked.
        BobController bob = null;

        if (collider_in.transform.parent.name == "bob")
            bob = collider_in.transform.parent.GetComponent<BobController>();
  
        if (collider_in.transform.parent.parent.name == "bob")
            bob = collider_in.transform.parent.parent.GetComponent<BobController>();


        // One contact can match several checks below (a solid Bob collider hits both this branch
        // and the non-trigger branch), so crash() may run more than once per hit.
        if (bob != null && !bob.isFailed)
        {
            bob.fire();
            crash();
        }

        if (collider_in.transform.parent.parent.name == "ground")
            crash();

        if (collider_in.transform.parent.parent.GetComponent<LevelBlockGun>() != null)
        {
            collider_in.transform.parent.parent.GetComponent<LevelBlockGun>().crash();
            crash();
        }

        if (collider_in.transform.parent.parent.GetComponent<LevelPhysicsButton>() != null)
        {
            collider_in.transform.parent.parent.GetComponent<LevelPhysicsButton>().buttonPressed(true);
            crash();
        }

        if (collider_in.transform.parent.GetComponent<LevelSkeleton>() != null)
        {
            collider_in.transform.parent.GetComponent<LevelSkeleton>().fire();
            crash();
        }

        // Any solid collider ends the flight, covering surfaces not named above.
        if (!collider_in.isTrigger){
            crash();
        }
     
    }

    //Взрываемся
    void crash()
    {
        this.PlaySound("Fireball_Explosion");

        IsKinematic = true;
        transform.parent.Find("shadow").gameObject.SetActive(false);

        //Физику в дестрой
        Destroy(transform.Find("colliders").Find("physics").gameObject);
        transform.Find("fire_on_the_ground").GetComponent<ParticleSystem>().Stop();

        // Unsubscribing keeps later contacts during the explosion from reaching onTriggerEnter.
        trigger.onColliderEnter_evnt -= onTriggerEnter;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        //Ставим графику
        setState("burn_away", false);

        //Ставим отслеживание окончания анимации взрыва
        graphix.state.End += onCrashed;
    }

    //Граффика взрыва закончилась
    void onCrashed(Spine.AnimationState state, int trackIndex)
    {
        // Each crash() call adds onCrashed to End again; this flag lets only the first callback
        // post the event and destroy the object.
        if (isCrashed)
            return;

        isCrashed = true;

        //Отписываемся
        graphix.state.End -= onCrashed;

        if (levelItem.sendEventsEnable[EVENT_ON_CRASHED])
            NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_CRASHED], this);

        // Destroying the parent removes the shadow sibling along with the fireball.
        Destroy(transform.parent.gameObject);
    }

    //Смена состояния графики
    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (graphix.AnimationName == name_in && !isHard)
            return;

        graphix.gameObject.SetActive(false);
        bool isFlip = graphix.skeleton.flipX;

        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;

        graphix.Reset();

        graphix.skeleton.flipX = isFlip;
        graphix.gameObject.SetActive(true);
    }
}
