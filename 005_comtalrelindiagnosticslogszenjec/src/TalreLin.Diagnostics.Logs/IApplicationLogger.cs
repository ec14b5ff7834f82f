/*
 * An empty interface that ApplicationLogger implements.
 */
namespace TalreLin.Diagnostics.Logs {
	public interface IApplicationLogger {}
}
