/*
 * Reads and replaces an object's whole state as one value of type T.
 */
namespace VALROVIA.Core
{
    public interface IStateable<T>
    {
        T GetState();

        void SetState(T state);
    }
}
