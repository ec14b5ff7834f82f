/*
 * Turns a saved profile status into progression figures in coins and diamonds. A fixed price table
 * converts a quantity of each model into coins: GetCash applies it to wallet counters, and
 * GetPurchasesValue applies it to the costs of bought generators, houses and house elements.
 * Diamond totals and collected counts both come from one per-level requirement table, so they stay
 * consistent. All methods are static and read only from the StatusInfo they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.BigNumbers.Core.House;
using TalreLin.BigNumbers.Core.Models;
using static TalreLin.BigNumbers.Core.Models.GeneratorBase;
using TalreLin.BigNumbers.Core.Progression.Deal;
using TalreLin.BigNumbers.Profiles;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Progression
{
    public static class ProgressionUtility
    {
        /// <summary>
        /// Holds cash and purchase values side by side, both in coins.
        /// </summary>
        public class Inventory
        {
            public float cash;
            public float purchases;
        }

        /// <summary>
        /// Diamonds needed to finish each level in order. GetTotalDiamonds sums them: 6+5+4+3+2+1 =
        /// 21.
        /// </summary>
        private static readonly int[] diamondsNeededToCompleteLevel = { 6, 5, 4, 3, 2, 1 };

        /// <summary>
        /// Coin value of one unit of each model. Purchase costs in a model missing from this table
        /// make the lookups below throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Model, float> priceToCoins = new()
        {
            [Model.Coin] = 1,
            [Model.Apple] = 0.02f,
            [Model.Stone] = 0.02f,
            [Model.Fish] = 0.2f,
            [Model.Bees] = 0.1f / 3,
            [Model.FoodA] = 2,
            [Model.FoodB] = 2,
            [Model.FoodC] = 1,
            [Model.Gold] = GoldDealManager.worstPrice
        };

        public static int GetTotalDiamonds()
        {
            return diamondsNeededToCompleteLevel.Sum();
        }

        public static Inventory GetInventoryValueInCoins(ProfileStatusManager.StatusInfo status)
        {
            return new Inventory
            {
                cash = GetCash(status),
                purchases = GetPurchasesValue(status),
            };
        }

        /// <summary>
        /// Sums (held + pending) × unit price over every priced model. Example: 100 apples held and
        /// 50 pending give 150 × 0.02 = 3 coins. A model with no saved counter counts as zero.
        /// </summary>
        public static float GetCash(ProfileStatusManager.StatusInfo status)
        {
            var cash = 0f;
            foreach (KeyValuePair<Model, float> keyValuePair in priceToCoins)
            {
                Model walletItemType = keyValuePair.Key;
                // Counters are keyed by the model's enum name.
                PersistantData_BkCounter localPersistantData_BkCounter = status.m_DataBkCounterMgr.GetData(walletItemType.ToString());
                var walletItemTypeQuantity = localPersistantData_BkCounter?.m_Nb ?? 0;
                var walletItemTypeQuantityPendingAddition = localPersistantData_BkCounter?.m_TotalUnknown ?? 0;
                if (walletItemType == Model.Apple)
                {
                    Debug.Log("UpdateMaxCashEverHeld ProgressionUtility: walletItemType:" + walletItemType.ToString() + "   walletItemTypeQuantity:" + walletItemTypeQuantity.ToString() + "   walletItemTypeQuantityPendingAddition:" + walletItemTypeQuantityPendingAddition.ToString() + "  cashSoFar:" + cash.ToString());
                }
                float walletItemTypePriceInCoin = keyValuePair.Value;
                float newCashCountForWalletItemType =
                    (walletItemTypeQuantity + walletItemTypeQuantityPendingAddition) *
                    walletItemTypePriceInCoin;
                cash += newCashCountForWalletItemType;
            }

            return cash;
        }

        public static float GetPurchasesValue(ProfileStatusManager.StatusInfo status)
        {
            var purchasesValue = 0f;

            // Only stages that implement ILogicContainer contribute, each logic priced through
            // AddPurchasableValue.
            purchasesValue +=
                    status.Stages.OfType<ILogicContainer>().Sum(stage => stage.Logics.Sum(AddPurchasableValue));

            foreach (HouseProgressionManager.HouseSave houseSave in status.m_DataHouseManager.houseSaves)
            {
                // Relies on enum order: houses at or before NotInCart count as not bought.
                if (houseSave.state <= HouseControllerState.NotInCart)
                    continue;

                var name = houseSave.name;
                // A saved house name must match a definition's houseName for the price lookups
                // below to work.
                HouseProgression houseProgression = HouseProgressionManager.houseProgressionDefinitions.FirstOrDefault(x => x.houseName.ToString() == name);

                var valueHouseInCoin = priceToCoins[houseProgression.houseDeal.m_ModelNameCost] *
                               houseProgression.houseDeal.m_Cost;
                purchasesValue += valueHouseInCoin;

                var houseSaveElementIndex = houseSave.elementIndex;
                // In these two gift states the element at elementIndex also counts as bought.
                // Example: elementIndex 2 in BuildingGift counts elements 0–2.
                if (houseSave.state == HouseControllerState.WaitForOpeningGift ||
                    houseSave.state == HouseControllerState.BuildingGift)
                {
                    houseSaveElementIndex++;
                }

                // Caps the count at the number of defined element deals, so the loop stays in
                // range.
                houseSaveElementIndex = Mathf.Min(houseSaveElementIndex, houseProgression.elementDeals.Count());
                for (int i = 0; i < houseSaveElementIndex; i++)
                {
                    var valueHouseElementInCoin =
                        priceToCoins[houseProgression.elementDeals[i].m_ModelNameCost] *
                        houseProgression.elementDeals[i].m_Cost;
                    purchasesValue += valueHouseElementInCoin;
                }
            }

            return purchasesValue;
        }

        /// <summary>
        /// Counts a logic's cost only once it is Constructing, InBox or Opened; null and every
        /// other state are worth zero.
        /// </summary>
        private static float AddPurchasableValue(Logic purchasable)
        {
            if (purchasable == null)
            {
                return 0f;
            }

            if (purchasable.m_State == State.Constructing ||
                purchasable.m_State == State.InBox ||
                purchasable.m_State == State.Opened)
            {
                var valueInCoin = priceToCoins[purchasable.m_CostModelName] *
                       purchasable.m_Cost;
                return valueInCoin;
            }

            return 0f;
        }

        public static float GetMaxCashEverHeld(ProfileStatusManager.StatusInfo statusInfo)
        {
            return statusInfo.m_DataBkCounterMgr.m_maxCashEverHeld;
        }

        public static float GetTimeSpentInGame(ProfileStatusManager.StatusInfo statusInfo)
        {
            return statusInfo.m_PlayerTotalTime;
        }

        /// <summary>
        /// A finished game returns the full total. Otherwise it adds the requirements of completed
        /// levels, the diamonds achieved since then and one more for an agreed deal. Example: level
        /// 2 with 3 achieved gives 6+5+3 = 14, or 15 if the deal is agreed.
        /// </summary>
        public static int GetCollectedDiamondsCount(ProfileStatusManager.StatusInfo statusInfo)
        {
            var amount = 0;

            if (statusInfo.m_DataDiamondManager.gameFinished)
                return GetTotalDiamonds();

            // Sum diamonds needed for the levels already completed
            for (var i = 0; i < statusInfo.m_DataDiamondManager.level; i++)
                amount += diamondsNeededToCompleteLevel[i];
            
            // Collected since the last time a level up was achieved
            amount += statusInfo.m_DataDiamondManager.achieved;

            // If deal is agreed add one diamond to amount
            if (statusInfo.m_DataDiamondManager.state == DiamondProgressionManager.State.DealAgreed)
                amount += 1;

            return amount;
        }
    }
}
