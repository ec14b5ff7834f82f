namespace TellaRel.Service.HttpClients
{
}
