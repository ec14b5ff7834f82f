/*
 * Declares a callback that is invoked with a UserType value.
 */
using TalreLin.AccountServices.Login.Controllers;

namespace TalreLin.AccountServices.Login
{
    public interface IUserTypeObserver
    {
        void OnUserType(UserType userType);
    }
}
