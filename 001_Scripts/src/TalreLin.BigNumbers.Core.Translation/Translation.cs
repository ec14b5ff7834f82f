namespace TalreLin.BigNumbers.Core.Translation
{
}
