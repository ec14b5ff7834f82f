/*
 * Browser dialog outcome; its one value is being closed by the user.
 */
namespace TellaRel.BrowserDialog
{
    public enum BrowserDialogResult
    {
        ClosedByUser
    }
}
