namespace Ralvania.Profiles.Synchronization.CloudStorage
{
}
