/*
 * Synchronizes one profile with the backend when it belongs to the logged-in student. A nickname
 * that differs from the user name is sent to the student service, then the groups from the group
 * service are merged into the profile's metadata. In any other case it reports a skipped success
 * without calling the backend. The profile manager is updated only when a group was added or
 * changed and the manager holds the profile.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles;
using Ralvania.Synchronization;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using UserBackend.Student;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    /// <summary>
    /// Keeps the profile of the student who logged in as the backend knows them: their name goes to the backend, their
    /// classes come from it. Other profiles are skipped.
    /// </summary>
    public class ProfileUserBackendSynchronizer : SynchronizerBase, ISynchronizer<IProfile>
    {
        private readonly IProfileManager profileManager;
        private readonly ILoginAccessController loginAccess;
        private readonly IUserTypeManager userTypeManager;
        private readonly IStudentService studentService;
        private readonly IGroupService groupService;

        public ProfileUserBackendSynchronizer(
            IProfile profile,
            IProfileManager profileManager,
            ILoginAccessController loginAccess,
            IUserTypeManager userTypeManager,
            IStudentService studentService,
            IGroupService groupService,
            IEnumerable<ISynchronizationTrigger> triggers)
            : base(triggers)
        {
            Entity = profile;
            this.profileManager = profileManager;
            this.loginAccess = loginAccess;
            this.userTypeManager = userTypeManager;
            this.studentService = studentService;
            this.groupService = groupService;
        }

        public IProfile Entity { get; }

        protected override async UniTask<SynchronizationState> DoSynchronize(CancellationToken cancellationToken)
        {
            var user = loginAccess.CurrentUser;
            // A user type of None is treated as a student.
            var student = userTypeManager.UserType == UserType.Student || userTypeManager.UserType == UserType.None;
            // The profile is skipped when no one is logged in, when the user is not a student, or
            // when its id differs from the user's id.
            if (!loginAccess.LoggedIn || !student || user == null || user.Id != Entity.Id)
                return SynchronizationState.SuccessButSkipped;

            // The profile's nickname wins: the backend is updated to match it, not the other way
            // round.
            if (user.UserName != Entity.Nickname)
                await studentService.UpdateStudent(new UserStudentInfo(Entity.Id, Entity.Nickname), cancellationToken);

            var groups = await groupService.GetGroupsInfo(cancellationToken);
            // Read once before the loop, so every backend group is compared with the groups stored
            // before this run.
            var known = Entity.GetGroups().ToList();
            var changed = false;
            foreach (var group in groups)
            {
                var local = known.FirstOrDefault(g => g.Id == group.Id);
                // A group with the same id, name and code is left alone. A new id or any
                // difference goes through AddGroup, which replaces the entry with that id. Groups
                // the backend no longer returns are not removed.
                if (local != null && local.Name == group.Name && local.Code == group.Code)
                    continue;

                Entity.AddGroup(group);
                changed = true;
            }

            // The Contains check means a profile outside the manager gets its metadata changed in
            // memory only.
            if (changed && profileManager.Contains(Entity))
                profileManager.Update(Entity);

            return SynchronizationState.Synchronized;
        }
    }
}
