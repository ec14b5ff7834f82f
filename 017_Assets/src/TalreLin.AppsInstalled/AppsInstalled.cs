namespace TalreLin.AppsInstalled
{
}
