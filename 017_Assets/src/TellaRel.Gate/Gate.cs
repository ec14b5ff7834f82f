namespace TellaRel.Gate
{
}
