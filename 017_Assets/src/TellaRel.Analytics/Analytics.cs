namespace TellaRel.Analytics
{
}
