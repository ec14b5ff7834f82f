namespace TalreLin.BigNumbers.Core.Upgrades
{
}
