namespace TalreLin.BigNumbers.Core.Graphics
{
}
