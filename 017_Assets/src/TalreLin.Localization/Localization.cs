namespace TalreLin.Localization
{
}
