namespace TalreLin.Accessibility.UI
{
}
