namespace TalreLin.GoogleSignIn
{
}
