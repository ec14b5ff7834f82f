namespace TalreLin.Utility
{
}
