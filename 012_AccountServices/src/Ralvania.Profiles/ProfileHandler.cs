/*
 * Callback that receives the profile an event concerns.
 */
namespace Ralvania.Profiles
{
    public delegate void ProfileHandler(IProfile profile);
}
