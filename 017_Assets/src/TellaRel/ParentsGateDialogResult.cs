/*
 * Outcome of the parents gate; Success is another name for AgeVerified.
 */
namespace TellaRel
{
    public enum ParentsGateDialogResult
    {
        AgeVerified,
        CloseWithoutVerifyingAge,
        Success = AgeVerified
    }
}
