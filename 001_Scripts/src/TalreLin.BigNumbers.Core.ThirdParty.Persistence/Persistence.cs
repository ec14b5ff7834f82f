namespace TalreLin.BigNumbers.Core.ThirdParty.Persistence
{
}
