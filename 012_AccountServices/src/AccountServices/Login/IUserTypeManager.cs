/*
 * Declares a readable and writable holder for the current UserType value.
 */
using TalreLin.AccountServices.Login.Controllers;

namespace TalreLin.AccountServices.Login
{
    public interface IUserTypeManager
    {
        UserType UserType { get; set; }
    }
}
