/*
 * Helpers that give the Model count and parse a Model from its exact, case-sensitive name,
 * throwing on unknown names.
 */
using System;

namespace TalreLin.BigNumbers.Core.Models
{
    public class ModelUtility
    {
        public static int GetNbModel()
        {
            return (int) Model.Max;
        }

        public static Model GetModelFromName(string _Name)
        {
            Model M = (Model) Enum.Parse(typeof(Model), _Name);
            return M;
        }
    }
}
