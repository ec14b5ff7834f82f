namespace TalreLin.ScTracking
{
}
