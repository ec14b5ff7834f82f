namespace TalreLin.Core.Utils
{
}
