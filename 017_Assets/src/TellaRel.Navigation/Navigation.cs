namespace TellaRel.Navigation
{
}
