namespace TalreLin.AccountServices.Utilities
{
}
