/*
 * Concrete provider that binds the generic UserDialogProvider to BrowserDialogResult.
 */
using TellaRel.UserDialogSystem;

namespace TellaRel.BrowserDialog
{
    public class BrowserDialogProvider : UserDialogProvider<BrowserDialogResult>
    {
    }
}
