/*
 * A map star is Closed or Open; Closed is 0, the default.
 */
namespace TalreLin.BigNumbers.Core.Map {
    public enum StarState {
        Closed,
        Open
    }
}
