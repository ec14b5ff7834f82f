namespace TalreLin.BigNumbers.Core.Utils
{
}
