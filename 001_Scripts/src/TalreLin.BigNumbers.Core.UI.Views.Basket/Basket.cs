namespace TalreLin.BigNumbers.Core.UI.Views.Basket
{
}
