namespace TalreLin.BigNumbers.Core.Client.Runtime
{
}
