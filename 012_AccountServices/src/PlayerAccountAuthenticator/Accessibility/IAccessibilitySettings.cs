/*
 * Exposes the read-only flag that decides whether the accessibility button is shown.
 */
namespace TalreLin.AccountServices.Accessibility
{
    public interface IAccessibilitySettings
    {
        bool ShowAccessibilityButton { get; }
    }
}
