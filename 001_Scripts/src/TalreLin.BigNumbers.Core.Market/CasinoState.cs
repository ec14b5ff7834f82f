/*
 * A market casino is Closed, Open or Turning; Closed is 0, the default.
 */
namespace TalreLin.BigNumbers.Core.Market
{
    public enum CasinoState
    {
        Closed,
        Open,
        Turning
    }
}
