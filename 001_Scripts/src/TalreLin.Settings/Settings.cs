namespace TalreLin.Settings
{
}
