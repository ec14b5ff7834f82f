/*
 * Contract for a browser dialog that opens a URL and can dismiss it.
 */
namespace Ralvania.Browser
{
    public interface IBrowserDialog
    {
        void OpenURL(string url);
        void Dismiss();
    }
}
