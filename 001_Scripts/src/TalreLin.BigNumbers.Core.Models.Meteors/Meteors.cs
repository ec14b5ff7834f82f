namespace TalreLin.BigNumbers.Core.Models.Meteors
{
}
