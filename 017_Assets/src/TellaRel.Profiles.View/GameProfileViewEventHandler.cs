/*
 * Delegate type for handlers that receive one ProfileViewData.
 */
namespace TellaRel.Profiles.View
{
    public delegate void GameProfileViewEventHandler(ProfileViewData profile);
}
