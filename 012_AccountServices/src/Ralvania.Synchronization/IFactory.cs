/*
 * Factory contracts that create a value either with or without an input.
 */
namespace Ralvania.Synchronization
{
    public interface IFactory<out TOut>
    {
        TOut Create();
    }

    public interface IFactory<in TIn, out TOut>
    {
        TOut Create(TIn input);
    }
}
