/*
 * Builds a Progression summary from persisted save data. It reads the profile status entry and
 * derives diamond, cash and play-time figures through ProgressionUtility.
 */
using System.Collections.Generic;
using TalreLin.BigNumbers.Profiles;
using VALROVIA.Persistence;

namespace TalreLin.BigNumbers.Core.Progression
{
    public class ProgressionCalculator : IProgressionCalculator
    {
        public Progression Compute(DataPersistenceObjectModel dataPersistenceObjectModel)
        {
            Dictionary<string, object> data = dataPersistenceObjectModel.GetData();
            // A missing key and a null value both count as no progress and return a default
            // Progression.
            if (!data.ContainsKey(ProfileStatusManager.StorageKey) || data[ProfileStatusManager.StorageKey] == null) 
                return new Progression();
            
            // The stored value must be a StatusInfo; any other type makes this cast throw
            // InvalidCastException.
            var statusInfo = (ProfileStatusManager.StatusInfo)data[ProfileStatusManager.StorageKey];
            return new Progression()
            {
                diamondsCollected = ProgressionUtility.GetCollectedDiamondsCount(statusInfo),
                totalDiamonds = ProgressionUtility.GetTotalDiamonds(),
                maxCashAndPurchases = ProgressionUtility.GetMaxCashEverHeld(statusInfo) + ProgressionUtility.GetPurchasesValue(statusInfo),
                currentCash = ProgressionUtility.GetCash(statusInfo),
                timeSpentInGame = ProgressionUtility.GetTimeSpentInGame(statusInfo)
            };
        }
    }
}
