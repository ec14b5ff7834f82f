namespace TalreLin.Gameplay.Screens.MockShop
{
}
