using TalreLin.AccountServices.Installers;
using TalreLin.Diagnostics.Reports;
using UnityEngine;

namespace TalreLin.AccountServices.Diagnostics.Installers
{
    /// <summary>
    /// Installs the diagnostics reports: a zip of the app's logs and data, with who was using it, sent on the user's demand.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create DiagnosticsScriptableInstaller", fileName = "DiagnosticsScriptableInstaller")]
    public class DiagnosticsScriptableInstaller : StandaloneScriptableInstaller<IDiagnosticsReporter>
    {
        [SerializeField] private DiagnosticsReporter.Settings reporterSettings;
        [SerializeField] private DiagnosticsFolderReportBuilder.Settings reportBuilderSettings;

        public override void InstallBindings()
        {
            Container.BindInstance(reporterSettings);
            Container.BindInstance(reportBuilderSettings);
            Container.Bind<IDiagnosticReportBuilder>().To<DiagnosticsFolderReportBuilder>().AsSingle();
            Container.Bind<IDiagnosticsReporter>().To<DiagnosticsReporter>().AsSingle();
            Container.BindInterfacesAndSelfTo<DiagnosticsReporterViewController>().AsSingle();
        }
    }
}
