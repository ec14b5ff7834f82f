namespace TellaRel.Extensions
{
}
