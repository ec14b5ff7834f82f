namespace TalreLin.BigNumbers.ScGame
{
}
