/*
 * Implemented by UserStudentInfo and UserTeacherInfo, over their serialized fields.
 */
namespace VALROVIA.Backend.UserBackend
{
    public interface IUserInfo
    {
        string Id { get; }

        string UserName { get; }
    }
}
