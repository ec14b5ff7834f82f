/*
 * Lists the user categories, including None, that the user type manager and observer pass around.
 */
namespace TalreLin.AccountServices.Login.Controllers
{
    public enum UserType
    {
        Student,
        Teacher,
        Parent,
        None,
        Educator,
        Foundation,
        Schoolbag
    }
}
