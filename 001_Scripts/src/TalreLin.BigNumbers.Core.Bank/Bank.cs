namespace TalreLin.BigNumbers.Core.Bank
{
}
