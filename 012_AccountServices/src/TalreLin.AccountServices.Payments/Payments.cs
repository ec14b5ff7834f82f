namespace TalreLin.AccountServices.Payments
{
}
