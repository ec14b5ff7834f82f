using System.Collections.Generic;

namespace TalreLin.BigNumbers.Core.Models
{
    // A stage's saved logic that holds generators (read by ProgressionUtility to value the purchases).
    public interface ILogicContainer
    {
        IEnumerable<GeneratorBase.Logic> Logics { get; }
    }
}
