/*
 * Signals that a diagnostics report failed to connect, and carries the request error.
 */
using System;

namespace TalreLin.Diagnostics.Reports
{
    public class DiagnosticsReporterNetworkException : Exception
    {
        public DiagnosticsReporterNetworkException(string message) : base(message)
        {
        }
    }
}
