namespace TalreLin.Authenticator
{
}
