namespace TellaRel.Main
{
}
