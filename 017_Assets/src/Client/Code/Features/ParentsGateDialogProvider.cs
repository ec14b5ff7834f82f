/*
 * Declares the dialog provider for ParentsGateDialogResult, adding no members.
 */
using TellaRel.UserDialogSystem;

namespace TellaRel
{
	public class ParentsGateDialogProvider : UserDialogProvider<ParentsGateDialogResult>
	{
	}
}
