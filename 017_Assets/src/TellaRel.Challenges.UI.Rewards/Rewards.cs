namespace TellaRel.Challenges.UI.Rewards
{
}
