namespace TalreLin.BigNumbers.Core.ParentalControl
{
}
