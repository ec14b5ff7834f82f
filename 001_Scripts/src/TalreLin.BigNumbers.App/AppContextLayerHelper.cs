namespace TalreLin.BigNumbers.App
{
    // The service layer of the running app context, for the game's objects that Zenject does not inject
    public static class AppContextLayerHelper
    {
        public static IAppContextServiceLayer implementation { get; set; }
    }
}
