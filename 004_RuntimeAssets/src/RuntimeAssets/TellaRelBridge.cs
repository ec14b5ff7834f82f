/*
 * Binds the logger held by the manager singleton, and the first file-writing appender attached to
 * it, into the Zenject container. When no manager instance exists, nothing is bound.
 */
using TellaRel;
using TalreLin.AccountServices.Installers;
using Zenject;
using TalreLin.Diagnostics.Logs;
using System.Linq;
using UnityEngine;

namespace TellaRel.Zenject
{
    public class TellaRelBridge : StandaloneScriptableInstaller<FileLogger>
    {
        public override void InstallBindings()
        {
            var manager = TellaRelManager.Instance;

            if (manager == null)
            {
                return;
            }

            Debug.Log("Binding: " + manager.Logger.GetType().FullName);

            Container
                .BindInstance<ApplicationLogger>(manager.Logger);

            // FirstOrDefault gives null when the logger has no FileLogger appender, so the log
            // line below uses `?.` and the value bound may be null.
            var fileLogger = manager
                .Logger
                .LogAppenders
                .OfType<FileLogger>()
                .FirstOrDefault();
            
            Debug.Log("Binding: " + fileLogger?.GetType().FullName);
                
            Container
                .BindInstance(fileLogger);
        }
    }
}
