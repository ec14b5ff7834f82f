namespace TellaRel.Runtime.Payment
{
}
