namespace TellaRel.Telemetry
{
}
