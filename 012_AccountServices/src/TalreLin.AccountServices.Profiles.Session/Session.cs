namespace TalreLin.AccountServices.Profiles.Session
{
}
