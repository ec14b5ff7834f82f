using System;

namespace TalreLin.AccountServices.Diagnostics
{
    /// <summary>
    /// Sends a diagnostic report when the user asks for it.
    /// </summary>
    public class DiagnosticsReporterViewController
    {
        public event Action OnSendDiagnosticReport;
    }
}
