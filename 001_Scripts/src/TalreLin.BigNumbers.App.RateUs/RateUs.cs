namespace TalreLin.BigNumbers.App.RateUs
{
}
