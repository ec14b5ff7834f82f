using TalreLin.Diagnostics.Logs.Zenject;
using UnityEngine;

namespace TalreLin.AccountServices.Installers
{
    /// <summary>
    /// Writes the application's logs to a file, for the diagnostics reports.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create FileLoggerScriptableInstaller", fileName = "FileLoggerScriptableInstaller")]
    public class FileLoggerScriptableInstaller : StandaloneScriptableInstaller<FileLogger>
    {
        [SerializeField] private FileLogger.Settings settings;

        public override void InstallBindings()
        {
            FileLoggerInstaller.Install(Container, settings);
        }
    }
}
