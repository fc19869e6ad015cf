/*
 * Launches a fireball leftward from another object's position and burns it out on the first
 * relevant hit. go() wires the trigger and graphics and sets the Rigidbody2D velocity, and a fire
 * trail is switched on shortly after. A hit on Bob (not already failed) sets him on fire, and both
 * a Bob hit and a ground hit lead to crash(), which stops motion and destroys the object when the
 * burn-away animation ends.
 */
using UnityEngine;

/// <summary>
/// Локальный скрипт огненного шара для ледяных лабиринтов главы 4
/// </summary>
public class LevelFireballChapter4 : LevelObject
{
    //Направление полёта
    Vector3 targetPoint;

    //Коллайдер огненного шара
    ColliderExtension trigger;

    //Частицы лужи огня
    GameObject particleEffect;

    //Скорость полёта
    private float speed = 15.0f;

    //Графика
    SkeletonAnimation graphix;

    //Полёт к точке
    public void go(GameObject go, float _speed)
    {
        // -Vector2.right is (-1, 0), so with _speed 10 the velocity set below is (-10, 0); the
        // flight is always to the left.
        targetPoint = -Vector2.right;
        //Ставим координаты
        transform.localPosition = go.transform.localPosition;

        //Ставим триггер
        trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
        trigger.onColliderEnter_evnt += onTriggerEnter;

        //Графика
        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

        //Летим
        GetComponent<Rigidbody2D>().velocity = targetPoint*_speed;

        Invoke("turnOnParticleEffect", 0.1f);
    }

    void turnOnParticleEffect()
    {
        transform.Find("fire_on_the_ground").gameObject.SetActive(true);
        transform.localPosition += new Vector3(0,0,-4);
    }

    void onTriggerEnter(Collider2D collider_in)
    {
        // Bob's "sensor" is a direct child of Bob; the isFailed check keeps an already failed Bob
        // from being set on fire again.
        if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob" && !collider_in.transform.parent.GetComponent<BobController>().isFailed)
        {
            collider_in.transform.parent.GetComponent<BobController>().fire();
            crash();
        }

        // "main" and "idle" colliders sit one level deeper, so Bob is found at the grandparent.
        if (collider_in.name == "main" || collider_in.name == "idle")
            if (collider_in.transform.parent.parent.name == "bob" && !collider_in.transform.parent.parent.GetComponent<BobController>().isFailed)
            {
                collider_in.transform.parent.parent.GetComponent<BobController>().fire();
                crash();
            }
      
         if (collider_in.transform.parent.parent.name == "ground")
        {
            crash();
        }
    }

    //Взрываемся
    void crash()
    {
        transform.Find("fire_on_the_ground").GetComponent<ParticleSystem>().Stop();
        // Unsubscribing here keeps contacts made during the explosion from reaching onTriggerEnter
        // again.
        trigger.onColliderEnter_evnt -= onTriggerEnter;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        PlaySound("Bullet_Explosion");

        //Ставим графику
        setState("burn_away", false);

        //Ставим отслеживание окончания анимации взрыва
        graphix.state.End += onCrashed;
    }

    //Граффика взрыва закончилась
    void onCrashed(Spine.AnimationState state, int trackIndex)
    {
        //Отписываемся
        graphix.state.End -= onCrashed;

        //Удаляем
        Destroy(gameObject);
    }

    //Смена состояния графики
    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (graphix.AnimationName == name_in && !isHard)
            return;

        graphix.gameObject.SetActive(false);
        // flipX is read before Reset and written back after it, so the facing survives the
        // animation swap.
        bool isFlip = graphix.skeleton.flipX;

        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        
        graphix.Reset();

        graphix.skeleton.flipX = isFlip;
        graphix.gameObject.SetActive(true);
    }
}
