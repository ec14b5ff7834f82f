namespace TalreLin.BigNumbers.Managers
{
}
