/*
 * Holds one static IBrowser shared by all callers, starting as DefaultBrowser until code assigns
 * another.
 */
namespace Ralvania.Browser
{
    public static class BrowserUtils
    {
        static IBrowser platformBrowser = new DefaultBrowser();

        public static IBrowser PlatformBrowser
        {
            get { return platformBrowser; }
            set { platformBrowser = value; }
        }
    }
}
