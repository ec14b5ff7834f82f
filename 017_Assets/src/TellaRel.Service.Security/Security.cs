namespace TellaRel.Service.Security
{
}
