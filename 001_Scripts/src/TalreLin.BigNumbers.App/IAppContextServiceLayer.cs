using System;
using Cysharp.Threading.Tasks;
using UniRx;

namespace TalreLin.BigNumbers.App
{
    // What the game asks of the service layer it runs in (the game alone, the account services or the family app)
    public interface IAppContextServiceLayer
    {
        void GoToParentArea();

        IObservable<Unit> RequestRateApp();

        bool CanShowParentArea();

        bool CanShowProfileSessionMenu();

        bool CanShowRateAppDialog();

        // Sets up the speech in the layer's language; returns the name of the speech language
        UniTask<string> InitializeLanguage();
    }
}
