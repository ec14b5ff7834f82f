namespace TalreLin.BigNumbers.Core.Profiles
{
}
