namespace TalreLin.BigNumbers.Core.UI.Common.Diamond
{
}
