namespace Ralvania.Profiles.Synchronization.Service
{
}
