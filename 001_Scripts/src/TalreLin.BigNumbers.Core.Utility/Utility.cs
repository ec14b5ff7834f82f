namespace TalreLin.BigNumbers.Core.Utility
{
}
