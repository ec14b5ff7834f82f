/*
 * Configurable objects can check an IConfig, apply one and give back their own.
 */
namespace TalreLin.BigNumbers.Utilities.Configurable
{
    public interface IConfigurable
    {
        bool CanConfig(IConfig _conf);
        void Configure(IConfig _config);
        IConfig GetConfig();
    }
}
