/*
 * Schedules local reminder notifications through EasyMobile. Awake starts the runtime, and Start
 * initializes notifications, sets data-privacy consent from the save flag, then schedules. Start
 * and OnApplicationPause both rebuild the schedule in the same order. SetupLocalNotifications
 * cancels every pending notification, including any life-restore one, so
 * SetupRestoreLifeNotifications has to run after it. The restore notification is rescheduled only
 * when the player has no lives left and the life timer is running. Reminder text depends on the
 * furthest unlocked chapter and on the save's language.
 */
using System;
using UnityEngine;
using EasyMobile;

public class LocalNotification : MonoBehaviour
{
    /// <summary>
    /// RestoreLife is assigned only in SetupRestoreLifeNotifications, and the other values come
    /// from the unlock checks in SetupLocalNotifications.
    /// </summary>
    private enum TypeNotification
    {
        GameComplete,
        Love,
        Castle,
        Island,
        Winter,
        Tutorial,
        RestoreLife
    }

    TypeNotification notificationType;
    private bool restoreLife;
    /// <summary>
    /// Holds the id returned when the restore notification was scheduled. Empty means this
    /// component has none pending.
    /// </summary>
    private string restoreNotific = string.Empty;

    // Initialize EasyMobile's runtime
    void Awake()
    {
        if (!RuntimeManager.IsInitialized())
        {
            RuntimeManager.Init();
        }
    }

    // Use this for initialization
    private void Start()
    {
        // EasyMobile should be set to manual initialization
        if (!EasyMobile.Notifications.IsInitialized())
        {
            EasyMobile.Notifications.Init();
        }

        // If restrict_push is set, consent is revoked; otherwise it is granted.
        if (SavesManager.getI.restrict_push)
            EasyMobile.Notifications.RevokeDataPrivacyConsent();
        else
            EasyMobile.Notifications.GrantDataPrivacyConsent();

        SetupLocalNotifications();

        // Runs only after the general reminders have been rescheduled, because their cancel-all
        // would remove the restore notification.
        if (SavesManager.getI.getLife() <= 0 && SavesManager.getI.isLifeTimerActive)
        {
            SetupRestoreLifeNotifications();
        }
    }

    /// <summary>
    /// Runs the same rescheduling as Start each time Unity sends the pause message.
    /// </summary>
    private void OnApplicationPause()
    {
        SetupLocalNotifications();

        if (SavesManager.getI.getLife() <= 0 && SavesManager.getI.isLifeTimerActive)
        {
            SetupRestoreLifeNotifications();
        }
    }

    public void SetupLocalNotifications()
    {
        Debug.Log("Local NotificationsManager created " + EasyMobile.Notifications.IsInitialized());
        // Clears the old schedule first so repeated calls do not stack reminders.
        EasyMobile.Notifications.CancelAllPendingLocalNotifications();

        // Once every star is collected, the cancel above leaves no reminders at all.
        if (SavesManager.getI.getNumOfCollectedStars() == SavesManager.getI.getNumOfTotalStars())
            return;
        
        // Checks from the latest unlock down, and the first match wins. A save that passes both
        // the (3, 2) and (2, 2) checks gets Island.
        if (SavesManager.getI.getAvailableLevel(3, 30))
            notificationType = TypeNotification.GameComplete;
        else if (SavesManager.getI.getAvailableLevel(3, 2))
            notificationType = TypeNotification.Island;
        else if (SavesManager.getI.getAvailableLevel(2, 2))
            notificationType = TypeNotification.Castle;
        else if (SavesManager.getI.getAvailableLevel(1, 2))
            notificationType = TypeNotification.Love;
        else
            notificationType = TypeNotification.Tutorial;

        var twoDaysBody = string.Empty;
        var fourDaysBody = string.Empty;
        var sevenDaysBody = string.Empty;
        string title = string.Empty;

        // Only "ru" and "uk" get Russian text; every other language code gets English.
        if (SavesManager.getI.getCurrentLang() == "ru" || SavesManager.getI.getCurrentLang() == "uk")
        {
            title = "Помочь Улитке Бобу";

            if (notificationType == TypeNotification.Tutorial)
            {
                twoDaysBody = "Я так хочу отправиться в приключения! Но без вашей помощи я не смогу...";
                fourDaysBody = "Я уверен, что нас ждут увлекательные приключения! Но мне не обойтись без вашей помощи...";
                sevenDaysBody = "Неужели мои приключения так и не начнутся? Пожалуйста, дайте мне шанс!";
            }
            else if (notificationType == TypeNotification.Love)
            {
                twoDaysBody = "В моем домике так уютно... Вот бы вернуться туда поскорей! Поможете мне?";
                fourDaysBody = "Мне так хочется выбраться из леса и поскорей вернуться домой. Но без вашей помощи я не справлюсь!";
                sevenDaysBody = "Семь дней один в лесу, вдали от дома... Не могли бы вы мне помочь?";
            }
            else if (notificationType == TypeNotification.Castle)
            {
                twoDaysBody = "Этот замок полон ловушек! Мне очень нужна твоя помощь!";
                fourDaysBody = "Мне нужно скорей победить Дракона в этом замке! Но без вашей помощи я не справлюсь!";
                sevenDaysBody = "Семь дней в замке, полном приведений! Я уже хочу домой! Помогите мне вернуться!";
            }
            else if (notificationType == TypeNotification.Island)
            {
                twoDaysBody = "На этом острове совсем нет еды! Пожалуйста, помогите мне выбраться!";
                fourDaysBody = "Этот остров совсем небезопасен для улиток. Пожалуйста, помогите мне выбраться!";
                sevenDaysBody = "Я не хочу остаться на этом острове навсегда... Пожалуйста, помогите мне выбраться!";
            }
            else if (notificationType == TypeNotification.GameComplete)
            {
                twoDaysBody = "Я еще не собрал все звездочки в игре. Поможете мне?";
            }
        }
        else
        {
            title = "Help Snail Bob";

            if (notificationType == TypeNotification.Tutorial)
            {
                twoDaysBody = "I really want to start my adventures! But I can't start without your help...";
                fourDaysBody = "I'm sure we will have incredible adventures! But I can't start without your help...";
                sevenDaysBody = "I can't believe my adventures never start. Please, give me a chance!";
            }
            else if (notificationType == TypeNotification.Love)
            {
                twoDaysBody = "It's so cosy in my home... I wish return there as soon as possible! Can you help me please?";
                fourDaysBody = "I really want to escape this forest and come back home. Can you help me please?"; 
                sevenDaysBody = "Seven days alone in the forest, far away from my home... Can you help me please to come back home?";
            }
            else if (notificationType == TypeNotification.Castle)
            {
                twoDaysBody = "This castle is full of traps! I really need your help!";
                fourDaysBody = "I must defeat the Dragon as soon as possible! Can you help me please?";
                sevenDaysBody = "Seven days in the castle full of ghosts! I already want to back home! Can you help me, please?";
            }
            else if (notificationType == TypeNotification.Island)
            {
                twoDaysBody = "There is no food on this island! Can you help me to escape, please?";
                fourDaysBody = "This island is a very dangerous place for snails. Can you help me to escape, please?";
                sevenDaysBody = "I don't want to stay on this island forever... Can you help me to escape, please?";
            }
            else if (notificationType == TypeNotification.GameComplete)
            {
                twoDaysBody = "I have not collected all the stars in the game. Can you help me please?";
            }
            else if (notificationType == TypeNotification.RestoreLife)
            {
                twoDaysBody = "Restore life!";
            }
        }



        // One day is 86400 seconds, so the three delays are 172800, 345600 and 604800 seconds.
        var oneDay = 24.0f * 60 * 60;      // hours*minutes*seconds
        var twoDays = 2 * oneDay;
        var fourDays = 4 * oneDay;
        var sevenDays = 7 * oneDay;

        NotificationContent content0 = new NotificationContent();
        // Each delay is counted from the device's local DateTime.Now at the moment of the call.
        var timeFromNow = DateTime.Now.AddSeconds(twoDays);
        content0.title = title;
        content0.body = twoDaysBody;
        EasyMobile.Notifications.ScheduleLocalNotification(timeFromNow, content0);

        Debug.Log(notificationType + " " + DateTime.Now + " " + timeFromNow);

        // GameComplete schedules only the two-day reminder, and its four- and seven-day bodies
        // stay empty anyway.
        if (notificationType == TypeNotification.GameComplete)
            return;

        NotificationContent content1 = new NotificationContent();
        timeFromNow = DateTime.Now.AddSeconds(fourDays);
        content1.title = title;
        content1.body = fourDaysBody;
        EasyMobile.Notifications.ScheduleLocalNotification(timeFromNow, content1);
        NotificationContent content2 = new NotificationContent();
        timeFromNow = DateTime.Now.AddSeconds(sevenDays);
        content2.title = title;
        content2.body = sevenDaysBody;
        EasyMobile.Notifications.ScheduleLocalNotification(timeFromNow, content2);

    }

    public void SetupRestoreLifeNotifications()
    {
        // Cancels the previous restore notification by id, so at most one scheduled by this
        // component stays pending.
        if (restoreNotific != string.Empty)
        {
            EasyMobile.Notifications.CancelPendingLocalNotification(restoreNotific);
            restoreNotific = string.Empty;
        }

        // Time left until the stored timer moment; the result is negative if that moment has
        // passed.
        var timer = SavesManager.getI.GetStartedLastTimerData().Subtract(DateTime.Now);
        notificationType = TypeNotification.RestoreLife;
        var body = string.Empty;
        string title = string.Empty;

        if (SavesManager.getI.getCurrentLang() == "ru" || SavesManager.getI.getCurrentLang() == "uk")
        {
            title = "SnailBob2";

            if (notificationType == TypeNotification.RestoreLife)
            {
                body = "Жизни восстановились!";
            }
        }
        else
        {
            title = "SnailBob2";

            if (notificationType == TypeNotification.RestoreLife)
            {
                body = "Lives are restored!";
            }
        }

        // Uses only the Minutes and Seconds parts of the TimeSpan plus 60 seconds. For example, 4
        // min 30 s gives 4*60 + 30 + 60 = 330 seconds.
        double delay = timer.Minutes * 60 + timer.Seconds + 60;

        NotificationContent content0 = new NotificationContent();
        var timeFromNow = DateTime.Now.AddSeconds(delay);
        content0.title = title;
        content0.body = body;
        // Keeps the returned id so the next call can cancel this notification.
        restoreNotific = EasyMobile.Notifications.ScheduleLocalNotification(timeFromNow, content0);

    }
}
