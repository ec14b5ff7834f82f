namespace TalreLin.Browser
{
}
