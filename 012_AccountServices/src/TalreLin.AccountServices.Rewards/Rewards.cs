namespace TalreLin.AccountServices.Rewards
{
}
