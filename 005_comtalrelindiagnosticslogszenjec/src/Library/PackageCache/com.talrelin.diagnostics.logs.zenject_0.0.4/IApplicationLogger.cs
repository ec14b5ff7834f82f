/*
 * Empty extension of the base logger interface, used here as the resolve key.
 */
namespace TalreLin.Diagnostics.Logs.Zenject {
	public interface IApplicationLogger : TalreLin.Diagnostics.Logs.IApplicationLogger {}
}
