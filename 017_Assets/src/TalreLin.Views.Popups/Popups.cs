namespace TalreLin.Views.Popups
{
}
