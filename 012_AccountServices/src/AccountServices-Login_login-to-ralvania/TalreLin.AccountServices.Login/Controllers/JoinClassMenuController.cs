/*
 * Handles the join-class screen. The view's OnJoin event waits a quarter second and then validates
 * the code. Students join by code directly. Other user types download all groups, match the code
 * and add the current profile's id to that group. A group the profile already has just completes
 * the screen; otherwise the group is added to the profile, saved through the profile manager and
 * the screen completes. Failures map to an invalid-code, no-connection or generic dialog, and the
 * view is then reset for another try.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Utilities;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using Ralvania.Profiles;
using UnityEngine;
using VALROVIA.Backend;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Login.Controllers
{
    public class JoinClassMenuController : ScreenController<Views.JoinClassMenuView>
    {
        [Inject] private IGroupService            groupService = null;
        [Inject] private IProfileManager          profileManager = null;
        [Inject] private IUserDialogManager userDialog = null;
        [Inject] private LocalizationManager      localizationManager = null;
        [Inject] private IUserTypeManager         userTypeManager = null;

        /// <summary>
        /// Used to send "no group found" through the same dialog as a backend 404; the message is
        /// the class code.
        /// </summary>
        private class InvalidClassCodeException : Exception
        {
            public InvalidClassCodeException(string classCode) : base(classCode)
            {
                
            }
            public InvalidClassCodeException(string classCode, Exception inner): base(classCode, inner)
            {
                
            }
        }
        
        /// <summary>
        /// Both texts are looked up again on every read; nothing is cached.
        /// </summary>
        string InvalidCodeMessage => localizationManager.Get<string>("TalreLin.ErrorMessage.InvalidClassCode");
        string ClassCodeMessage => localizationManager.Get<string>("TalreLin.ClassCodeMenu.ClassCodeMessage");
        
        void Start()
        {
            Screen.OnJoin += OnJoin;
        }

        void OnDestroy()
        {
            Screen.OnJoin -= OnJoin;
        }

        /// <summary>
        /// Event handlers return void, so the view raises OnJoin without waiting for validation.
        /// </summary>
        async void OnJoin(string classCode)
        {
            // This delay takes no cancellation token, so it completes even if the controller is
            // destroyed meanwhile.
            await UniTask.Delay(TimeSpan.FromSeconds(0.25));

            await ClassCodeValidation(classCode);
        }

        async UniTask ClassCodeValidation(string classCode)
        {
            try
            {
                var profile = profileManager.Current;


                GroupInfo groupInfo = null;
                
                
                if(userTypeManager.UserType == UserType.Student)
                {
                    // A null result from JoinGroup is treated as an unknown code.
                    groupInfo = await groupService.JoinGroup(classCode, this.GetCancellationTokenOnDestroy());

                    if (groupInfo == null)
                        throw new InvalidClassCodeException(classCode);
                }
                else
                {

                    // Inefficient, since we download everything every time.
                    var group = (await groupService.GetGroupsInfo(this.GetCancellationTokenOnDestroy()))
                        .FirstOrDefault(g => g.Code == classCode);

                    // The match uses string ==, so it is exact and case-sensitive; if several
                    // groups share the code, the first one returned is used.
                    if (group == null)
                        throw new InvalidClassCodeException(classCode);
                    
                    // The current profile's id is added to the matched group, and the group info
                    // from the backend becomes the result.
                    groupInfo = await groupService.AddStudentToGroup(profile.Id, group.Id, this.GetCancellationTokenOnDestroy());
                }

                // This explicit conversion gives the view-data form that the membership check
                // compares.
                var groupViewData  = (ProfileViewData.Group) groupInfo;
                // An already-joined group completes the screen without touching the profile.
                if (profile.GetGroupViewDatas().Any(g => g.Equals(groupViewData)))
                {
                    Debug.Log("Is already a member of this group");
                    Complete();
                    return;
                }
                // Only id, name and code are copied from the view data into the new GroupInfo.
                profile.AddGroup(new VALROVIA.Backend.UserBackend.GroupInfo { Id = groupViewData.id, Name = groupViewData.name, Code = groupViewData.code });
                profileManager.Update(profile);

                Complete();
            }
            catch(Exception e)
            {
                // The && binds first, so this reads as "BackendException with status 404, or
                // InvalidClassCodeException". No failure path calls Complete: the dialog is shown,
                // the view is reset, and Play keeps waiting.
                if (e is BackendException be && be.StatusCode == 404 ||
                    e is InvalidClassCodeException)
                {
                    // SuppressCancellationThrow makes destroying the controller end this wait
                    // quietly; the user's choice itself is ignored.
                    await userDialog.RequestChoice(ClassCodeMessage, InvalidCodeMessage + " : "+classCode,
                        LoginAccessControllerExtensions.TryAgain).ToUniTask(cancellationToken:this.GetCancellationTokenOnDestroy()).SuppressCancellationThrow();
                }
                else if (e is BackendNetworkException)
                {
                    await userDialog.RequestChoice(ClassCodeMessage, LoginAccessControllerExtensions.NoConnexion_Message,
                        LoginAccessControllerExtensions.Ok).ToUniTask(cancellationToken:this.GetCancellationTokenOnDestroy()).SuppressCancellationThrow();
                }
                else
                {
                    await userDialog.RequestChoice(ClassCodeMessage, LoginAccessControllerExtensions.SomethingWrong_Message,
                        LoginAccessControllerExtensions.TryAgain).ToUniTask(cancellationToken:this.GetCancellationTokenOnDestroy()).SuppressCancellationThrow();
                    
                    // Only unexpected exceptions are logged, and only after the dialog has closed.
                    Debug.LogException(new Exception("Unexpected exception", e));
                }

                // Hack: let's relay on Screen Main Button.Validate instead of the event.
                Screen.ReInitializeView();
            }
        }
    }
}
