/*
 * Lets components set their starting state when a View initializes.
 */
namespace valrovia.ViewSystem
{
    public interface IViewInitializer
    {
        bool Enabled { get; set; }
        void Initialize(bool visible);
    }
}
