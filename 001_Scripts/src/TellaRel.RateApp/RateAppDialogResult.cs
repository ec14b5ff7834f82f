/*
 * The two answers the rate dialog gives; escaping gives Later.
 */
namespace TellaRel.RateApp
{
    public enum RateAppDialogResult
    {
        Rate,
        Later
    }
}
