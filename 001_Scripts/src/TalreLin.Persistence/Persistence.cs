namespace TalreLin.Persistence
{
}
