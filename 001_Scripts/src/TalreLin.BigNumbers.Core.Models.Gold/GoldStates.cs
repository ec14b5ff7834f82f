/*
 * These are the states of the gold sub-stage and of its miner; in both enums, None is 0, the
 * default.
 */
namespace TalreLin.BigNumbers.Core.Models.Gold
{
    public enum GoldSubStageState
    {
        None,
        Digging,
        WaitingForDiggingDoor,
        DiggingDoor,
        WaitingForDescend,
        Descending
    }

    public enum GoldMinerState
    {
        None,
        Idle,
        Digging,
        LookingDown
    }
}
