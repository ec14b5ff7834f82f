/*
 * Interfaces for receiving a newly set locale pair and for holding a default locale.
 */
namespace VALROVIA.Glocalization
{
    public interface ILocaleHandler
    {
        void OnLocaleSet(Glocale locale, Glocale localeUI);
    }

    public interface IDefaultLocaleHandler
    {
        Glocale DefaultLocale { get; set; }
    }
}
