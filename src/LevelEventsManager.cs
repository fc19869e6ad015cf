using UnityEngine;

/// <summary>
/// Скрипт-менеджер для ивентов на уровне
/// </summary>
public class LevelEventsManager : MonoBehaviour
{
    //Все события уровня
    [SerializeField, HideInInspector]
    public string[] eventsList = new string[0];
    
    //Имена запускаемых ивентов
    [HideInInspector, SerializeField]
    public string[] delayNamesList = new string[0];

    //Задержка запуска ивентов
    [HideInInspector, SerializeField]
    public float[] delayList = new float[0];

    //Получить задержку для запускаемого ивента
    public float getDelayForEvent(string eventName_in)
    {
        // An unknown name, or one with no matching delay, gives a delay of 0.
        float delay = 0;

        for (int index = 0; index < delayNamesList.Length; index++)
            if (delayNamesList[index] == eventName_in)
            {
                // delayList must be at least as long as delayNamesList; a shorter list throws for
                // a match beyond its end.
                delay = delayList[index];
                break;
            }

        return delay;
    }
}
