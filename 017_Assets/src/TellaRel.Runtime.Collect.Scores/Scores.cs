namespace TellaRel.Runtime.Collect.Scores
{
}
