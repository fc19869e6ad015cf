using UnityEngine;

/// <summary>
/// Скрипт для Серной ямы
/// </summary>
public class LevelFireArea : LevelObject
{
    //Коллайдер ямы чтоб не спалили пятку
    private ColliderExtension trigger;

    //Конфигуратор скрипта
    public override void configurate()
    {
        base.configurate();

        // Expects a child colliders with a grandchild trigger that carries a ColliderExtension.
        trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();

        // Nothing removes this subscription except the first contact with Bob.
        trigger.onColliderEnter_evnt += onColliderEnter;
    }

    //Если Бобра подожгли - триггерим игру
    void onColliderEnter(Collider2D collider_in)
    {
        // Only Bob's sensor sets him alight; other objects pass through.
        if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
        {
            //Удаляем, чтоб не было лишнего события
            trigger.onColliderEnter_evnt -= onColliderEnter;

            //Поджигаем
            collider_in.transform.parent.GetComponent<BobController>().fire();

            //Окончательно разжигаем
            Destroy(gameObject);
        }
    }
}
