/*
 * Computes a Progression from a whole persisted data model.
 */
using VALROVIA.Persistence;

namespace TalreLin.BigNumbers.Core.Progression
{
    public interface IProgressionCalculator
    {
        Progression Compute(DataPersistenceObjectModel dataPersistenceObjectModel);
    }
}
