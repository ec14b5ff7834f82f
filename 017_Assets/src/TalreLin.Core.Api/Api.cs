namespace TalreLin.Core.Api
{
}
