/// <summary>
/// Reminders LocalNotificationManager can schedule.
/// </summary>
public enum LocalNotificationType
{
    DAYBREAK,
    NIGHTFALL,
    MOON_PHASE_CHANGE,
    TIME_MACHINE_RECHARGE,
    WEATHER_DEVICE_RECHARGE,
    TEN_DAYS_PASSED
}
