namespace TalreLin.AccountServices.Profiles.UI
{
}
