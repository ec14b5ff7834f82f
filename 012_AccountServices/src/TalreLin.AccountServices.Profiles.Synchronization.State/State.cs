namespace TalreLin.AccountServices.Profiles.Synchronization.State
{
}
