/*
 * Ends the learning apps screen with Continue or Close when the matching button is pressed,
 * removing its handlers first so that later taps do nothing.
 */
using static TellaRel.PurchaseMenu.LearningAppsViewScreenCompletion;

namespace TellaRel.PurchaseMenu
{
    public class LearningAppsViewController : ScreenController<LearningAppsView>
    {
        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            // Removing before adding keeps each handler registered once across relaunches.
            Unsubscribe();
            Subscribe();
        }

        private void Subscribe()
        {
            Screen.OnContinue += Continue;
            Screen.OnClose += Close;
        }

        private void Unsubscribe()
        {
            Screen.OnContinue -= Continue;
            Screen.OnClose -= Close;
        }

        private void Continue() => Finish(NextAction.Continue);

        private void Close() => Finish(NextAction.Close);

        private void Finish(NextAction next)
        {
            Unsubscribe();
            Complete(new LearningAppsViewScreenCompletion(next));
        }
    }
}
