/*
 * Declares the dialog provider for bool results, adding no members.
 */
using TellaRel.UserDialogSystem;

namespace TellaRel.UserDialogSystem
{
	public class UserChoiceDialogProvider : UserDialogProvider<bool>
	{
	}
}
