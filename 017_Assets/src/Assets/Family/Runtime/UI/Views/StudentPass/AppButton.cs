/*
 * Shows one app tile in the student pass view and opens that app when the tile is clicked.
 * Initalize stores the view controller, the manager, the item and the parent-gate flag, then fills
 * the icon, name, creator and badges from the item. OnClick relies on those stored references, so
 * Initalize must run before any click. The download badge appears only when the installed-app
 * check does not find the item's comparison string.
 */
using System;
using com.ralvania.familyapp.productdiscovery;
using TellaRel.DeepLink;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.AppsInstalled;

namespace TellaRel.StudentPass{

    public class AppButton : MonoBehaviour
    {
        public Image icon;
        public Text appName;
        public Text creator;
        public GameObject newBadge;
        public GameObject downloadBadge;
        
        private RalvaniaStudentPassViewController controller;
        private TellaRelManager manager;
        private AppStudentPassItem item;
        private bool useParentGate;

        public void Initalize(RalvaniaStudentPassViewController controller, TellaRelManager manager, AppStudentPassItem appStudentPassItem, bool useParentGate )
        {
            this.controller = controller;
            this.manager = manager;
            this.item = appStudentPassItem;
            this.useParentGate = useParentGate;
            
            SetIcon(appStudentPassItem.Icon);
            SetName(appStudentPassItem.Name);
            SetCreator(appStudentPassItem.Creator);
            SetNew(appStudentPassItem.IsNew);
            SetInstalled(AppInstalledChecker.IsAppInstalled(item.AppInstalledComparisonString));
        }
        
        public void SetIcon(Sprite sprite)
        {
            this.icon.sprite = sprite;
        }
                
        public void SetName(string name)
        {
            this.appName.text = name;
        }
        
        /// <summary>
        /// Replaces the item and refreshes only the download badge. The icon, name, creator and new
        /// badge keep their earlier values.
        /// </summary>
        public void SetItem(AppStudentPassItem appStudentPassItem)
        {
            this.item = appStudentPassItem;
            SetInstalled(AppInstalledChecker.IsAppInstalled(item.AppInstalledComparisonString));
        }
        
        public void SetCreator(string creator)
        {
            this.creator.text = creator;
        }
        
        public void SetNew(bool isNew)
        {
            this.newBadge.SetActive(isNew);
        }

        public void SetInstalled(bool isInstalled)
        {
            // The value is inverted: an installed app hides the badge, and a missing app shows it.
            this.downloadBadge.SetActive(!isInstalled);
        }

        public void OnClick()
        {
            // Writes to the item object itself, so both the log line and OpenApp see
            // "studentpasses" as the path.
            item.Path = "studentpasses";
            Debug.Log("Open " + item.CurrentPlatformUri + "/" + item.Path + "   Deeplink:" + item.DeepLink);
            try
            {
                
                // Adds the current session's user id to the opened link as an extra query
                // parameter.
                var extraParams = new System.Collections.Generic.Dictionary<string, string>()
                {
                   { DeepLinkParameters.UserId, this.manager.Session.Data.userId}, 
                };
                
                // controller.CloseView is passed in as the callback, and the parent-gate flag is
                // the one given to Initalize.
                manager.OpenApp(item,controller.CloseView, useParentGate: useParentGate, additionalQueryParams: extraParams);

            }
            catch (Exception e)
            {
                // Any exception from building the parameters or opening the app is logged here and
                // not rethrown.
                Debug.LogError($"Failed to open app with exception: {e.GetType()} {e.Message}");
                Debug.LogException(e);
            }
        }
    }
}
