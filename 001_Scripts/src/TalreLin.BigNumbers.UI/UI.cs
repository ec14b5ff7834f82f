namespace TalreLin.BigNumbers.UI
{
}
