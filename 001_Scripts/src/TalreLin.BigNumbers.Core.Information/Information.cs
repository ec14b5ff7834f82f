namespace TalreLin.BigNumbers.Core.Information
{
}
