namespace TalreLin.BigNumbers.NewUI
{
}
