namespace TellaRel.Runtime.Telemetry
{
}
