namespace TalreLin.BigNumbers.Core.Tuto
{
}
