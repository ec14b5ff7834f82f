namespace TellaRel.Tasking
{
}
