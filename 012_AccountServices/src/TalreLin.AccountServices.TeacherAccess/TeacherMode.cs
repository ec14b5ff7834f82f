/*
 * Restores the teacher mode's state from its data storage when a saved state exists.
 */
namespace TalreLin.AccountServices.TeacherAccess
{
    public partial class TeacherMode
    {
        public void Initialize()
        {
            if (dataStorage.HasKey(storageKey))
                SetState(dataStorage.Get<State>(storageKey));
        }
    }
}
