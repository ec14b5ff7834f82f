namespace TalreLin.BigNumbers.Core.UI.Views.Market.Panels
{
}
