namespace TalreLin.BigNumbers.Core.Managers
{
}
