namespace TalreLin.BigNumbers.Utilities.Configurable
{
    // A set of values that an IConfigurable can take
    public interface IConfig
    {
    }
}
