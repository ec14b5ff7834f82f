namespace TalreLin.Transitions.UI
{
}
