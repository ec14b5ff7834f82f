namespace TellaRel.Runtime.Core
{
}
