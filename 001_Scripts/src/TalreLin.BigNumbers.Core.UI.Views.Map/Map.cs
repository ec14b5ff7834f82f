namespace TalreLin.BigNumbers.Core.UI.Views.Map
{
}
