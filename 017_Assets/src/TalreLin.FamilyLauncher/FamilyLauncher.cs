namespace TalreLin.FamilyLauncher
{
}
