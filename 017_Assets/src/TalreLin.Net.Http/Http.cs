namespace TalreLin.Net.Http
{
}
