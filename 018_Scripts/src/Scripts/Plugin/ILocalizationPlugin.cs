/*
 * Contract for a localization plugin that registers its bindings into a given Zenject container.
 */
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    public interface ILocalizationPlugin
    {
        void Install(DiContainer container);
    }
}
