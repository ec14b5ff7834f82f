namespace TalreLin.BigNumbers.Core.Models.Diamonds
{
	public enum DiamondState
	{
		Unachieved,
		Achievable,
		Achieved,
		NextAchieved
	}

	// The names are those of the aubergine's "Character/<state>" sprite animations.
	public enum DiamondAubergineState
	{
		None,
		Idle,
		IdleFrontal,
		Happy,
		VeryHappy,
		HoldDiamond
	}
}
