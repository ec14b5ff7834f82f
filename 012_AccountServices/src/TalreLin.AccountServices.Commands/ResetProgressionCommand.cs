using TalreLin.Commands;

namespace TalreLin.AccountServices.Commands
{
    /// <summary>
    /// The app's command that resets the progression of the profile being played; the profile menu offers it when
    /// the app gives one.
    /// </summary>
    public abstract class ResetProgressionCommand : CommandScriptableObject, IResetProgressionCommand
    {
    }
}
