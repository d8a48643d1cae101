/*
 * A singleton MonoBehaviour that picks which local notifications to queue from the day or night
 * state, the sunrise and sunset times and the moon phase. ScheduleBasicLocalNotifications records
 * in m_Status whether the location query succeeded. It then starts a coroutine that waits one
 * second, stores the sun times in shared fields and requests NIGHTFALL or DAYBREAK, then
 * MOON_PHASE_CHANGE and TEN_DAYS_PASSED, through ScheduleNotificationByType. That method computes
 * each fire time and passes it, with a localization tag, to ScheduleNotification. Every scheduling
 * path first checks CanScheduleLocalNotifications, which returns false as written, so each path
 * stops at that check.
 */
using UnityEngine;
using System.Collections;

public class LocalNotificationManager : MonoBehaviour 
{	
	/// <summary>
	/// Tracks whether notifications were queued and whether they used a real location. A schedule
	/// made without one is cleared and replaced once a location query succeeds.
	/// </summary>
	private enum ScheduleStatus{
		NOTHING_YET,
		SCHEDULED_NO_LAT_LONG,
		SCHEDULED_PROPER
	}
	
	//////////////////////////////////////////////////////////////////////////////////////

    #region INSTANCE VARIABLES

    private ScheduleStatus m_Status = ScheduleStatus.NOTHING_YET;

    /// <summary>
    /// Set only by the coroutine. DAYBREAK and NIGHTFALL requests made before it runs use the
    /// default DateTime value.
    /// </summary>
    private System.DateTime m_Sunset;

    private System.DateTime m_Sunrise;

    #endregion
       
    //////////////////////////////////////////////////////////////////////////////////

    #region INITIALIZATION / DESTRUCTION / SCENE LIFETIME CALLBACK FUNCTIONS

    private static LocalNotificationManager s_pSingleton = null;

    public static LocalNotificationManager Singleton
    {
        get { return s_pSingleton; }
    }

    /// <summary>
    /// The first instance becomes the singleton and clears pending notifications. Later instances
    /// only log an error and stay alive, while Singleton keeps pointing at the first.
    /// </summary>
    void Awake()
    {
        if (s_pSingleton == null)
        {
            s_pSingleton = this;

            ClearLocalNotifications();
        }
	    else
	    {
		    Debug.LogError("  WHY IS THERE MORE THAN ONE LocalNotificationManager????");
	    }
    }
	
	private static void ClearLocalNotifications()
	{
	}
    #endregion

    //////////////////////////////////////////////////////////////////////////////////

    #region SEE IF WE CAN DO ANYTHING AT ALL METHODS

    public bool CanScheduleLocalNotifications()
    {
        return false;
    }

    private bool HasScheduledAnyNotifications()
    {
        return false;
    }

    #endregion

    //////////////////////////////////////////////////////////////////////////////////

    #region ScheduleBasicLocalNotifications() METHODS

    public void ScheduleBasicLocalNotifications(Condition_Time current_time_of_day, System.DateTime current_sunrise, System.DateTime current_sunset, bool bLatLongSuccessfullyQueried)
    {
        if (CanScheduleLocalNotifications() == false)
        {
            Debug.Log("ScheduleBasicLocalNotifications can't schedule?");
            return;
        }
		
		// Example: a first call with no location sets SCHEDULED_NO_LAT_LONG. A second call with a
		// location clears that schedule and becomes SCHEDULED_PROPER. A third call then falls
		// through to the already-scheduled check.
		if( m_Status == ScheduleStatus.SCHEDULED_NO_LAT_LONG && bLatLongSuccessfullyQueried )
		{
			ClearLocalNotifications();
		}
		else if(HasScheduledAnyNotifications())
        {
            Debug.Log("ScheduleBasicLocalNotifications has already scheduled notifications.");
            return;
        }
		
		// The status is set before the coroutine runs, so it records the request even if the
		// delayed scheduling step does nothing.
		if( bLatLongSuccessfullyQueried )
		{	
			m_Status = ScheduleStatus.SCHEDULED_PROPER;
		}
		else
		{
			m_Status = ScheduleStatus.SCHEDULED_NO_LAT_LONG;
		}
		
        Debug.Log("LOCAL NOTIFY MANAGER - ScheduleBasicLocalNotifications:  "+m_Status);
        CheckReceivedNotifications();

        //Normally I wouldn't use a coroutine if this was normal code, but here we need to wait
        //for unity to process time passed in, so we can use the zero time passed in for "now" and 
        //have it relate properly to our times passed in
        StartCoroutine(ScheduleBasicLocalNotificationsInASec(current_time_of_day, current_sunrise, current_sunset));
    }

    private IEnumerator ScheduleBasicLocalNotificationsInASec(Condition_Time current_time_of_day, System.DateTime current_sunrise, System.DateTime current_sunset)
    {
        // The sun times are stored only after this wait, so they are in place before the
        // ScheduleNotificationByType calls that read them.
        yield return new WaitForSeconds(1);		

        if (CanScheduleLocalNotifications())
        {
            m_Sunset = current_sunset;
            m_Sunrise = current_sunrise;
            Debug.Log("ScheduleBasicLocalNotifications -- current / " + System.DateTime.Now + " / current_sunrise:  " + current_sunrise + " / current sunset: " + current_sunset);
            // DAY means the next event is nightfall; any other time of day schedules daybreak
            // instead.
            if (current_time_of_day == Condition_Time.DAY)
            {
                ScheduleNotificationByType(LocalNotificationType.NIGHTFALL);
            }
            else
            {
                ScheduleNotificationByType(LocalNotificationType.DAYBREAK);
            }            			

            ScheduleNotificationByType(LocalNotificationType.MOON_PHASE_CHANGE);			
            ScheduleNotificationByType(LocalNotificationType.TEN_DAYS_PASSED);          
        }
    }
    

    #endregion

    //////////////////////////////////////////////////////////////////////////////////

    #region HANDLE  RECEIVED NOTIFICATIONS
    
    private void CheckReceivedNotifications()
    {
        if (CanScheduleLocalNotifications() == false)
        {
            return;
        }
    }

    #endregion

    //////////////////////////////////////////////////////////////////////////////////

    #region HANDLE INDIVIDUAL LOCAL NOTIFICATION SCHEDULE REQUESTS

    public void ScheduleNotificationByType(LocalNotificationType notify_type)
    {
        if (CanScheduleLocalNotifications() == false)
        {
            return;
        }

        // Captured once, so every time computed in this call shares the same starting point.
        System.DateTime current_time = System.DateTime.Now;
        switch (notify_type)
        {
            case LocalNotificationType.DAYBREAK:
                // Fires two hours after the stored sunrise; a sunrise of 06:10 gives 08:10.
                System.DateTime time_to_daybreak = m_Sunrise.AddHours(2);
				ScheduleNotification(notify_type, time_to_daybreak, "LOCALNOTIFY_DAYBREAK");
                break;

            case LocalNotificationType.NIGHTFALL:
                System.DateTime time_to_nightfall = m_Sunset.AddMinutes(15);
                // Both branches use the same fire time and differ only in which localization tag
                // they pick.
                if (TSMath.CoinFlip())
                {
					ScheduleNotification(notify_type, time_to_nightfall, "LOCALNOTIFY_NIGHTFALL");
                }
                else
                {
					ScheduleNotification(notify_type, time_to_nightfall, "LOCALNOTIFY_NIGHTFALL_FLAVOR");
                }
                break;

            case LocalNotificationType.MOON_PHASE_CHANGE:
                System.DateTime time_to_new_moon = GetTimeInNextMoonPhase(current_time);
                ScheduleNotification(notify_type, time_to_new_moon, "LOCALNOTIFY_MOONPHASECHANGE");
                break;

            case LocalNotificationType.TIME_MACHINE_RECHARGE:
                System.DateTime time_in_new_moon = GetTimeInNextMoonPhase(current_time); //In case they don't recharge today
                // All three moon-based types share the next-phase time, so the other two are
                // cancelled before this one is queued.
                CancelNotification(LocalNotificationType.MOON_PHASE_CHANGE);
                CancelNotification(LocalNotificationType.WEATHER_DEVICE_RECHARGE);
				ScheduleNotification(notify_type, time_in_new_moon, "LOCALNOTIFY_TIMEMACHINERECHARGED");
                break;

            case LocalNotificationType.WEATHER_DEVICE_RECHARGE:
                System.DateTime time_in_new_moon2 = GetTimeInNextMoonPhase(current_time); //In case they don't recharge today
                CancelNotification(LocalNotificationType.MOON_PHASE_CHANGE);
                CancelNotification(LocalNotificationType.TIME_MACHINE_RECHARGE);
				ScheduleNotification(notify_type, time_in_new_moon2, "LOCALNOTIFY_WEATHERDEVICERECHARGED");
                break;
				
			case LocalNotificationType.TEN_DAYS_PASSED:
				// Adds a random offset of between -2 and 2 hours. An offset of 1.5 puts the
				// notification at ten days plus 1 hour 30 minutes from now.
				double ten_days_hack =  System.Convert.ToDouble(Random.Range(-2f,2f));
				System.DateTime time_ten_days_pass = current_time.AddDays(10).AddHours(ten_days_hack);
                
                ScheduleNotification(notify_type, time_ten_days_pass, "LOCALNOTIFY_TENDAYSPASSED");
                break;
        }
    }

    /// <summary>
    /// Steps forward one whole day at a time, keeping the clock time, and returns the first day
    /// whose phase differs from now. For example, if the phase is the same tomorrow but different
    /// in two days, the result is now plus 2 days. The result is always at least one day ahead.
    /// </summary>
    private System.DateTime GetTimeInNextMoonPhase(System.DateTime current_time)
    {
        Condition_MoonPhase current_phase = TSLocationService.DateTimeToMoonPhase(current_time);

        System.DateTime time_in_new_phase = current_time.AddDays(1);
        while (TSLocationService.DateTimeToMoonPhase(time_in_new_phase) == current_phase)
        {
            time_in_new_phase = time_in_new_phase.AddDays(1);
        }

        return time_in_new_phase;
    }
	
    private void ScheduleNotification(LocalNotificationType notify_type, System.DateTime time_to_schedule, string alert_tag)
    {
        if (CanScheduleLocalNotifications() == false)
        {
            return;
        }
    }

    private void CancelNotification(LocalNotificationType notify_type)
    {
    }

    #endregion
}
