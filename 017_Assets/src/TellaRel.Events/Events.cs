namespace TellaRel.Events
{
}
