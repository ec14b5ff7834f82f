namespace TalreLin.AccountServices.TeacherAccess.UI
{
}
