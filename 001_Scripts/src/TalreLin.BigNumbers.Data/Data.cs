namespace TalreLin.BigNumbers.Data
{
}
