namespace TalreLin.AccountServices.Layers
{
}
