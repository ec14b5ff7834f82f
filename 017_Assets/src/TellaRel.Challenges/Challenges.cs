namespace TellaRel.Challenges
{
}
