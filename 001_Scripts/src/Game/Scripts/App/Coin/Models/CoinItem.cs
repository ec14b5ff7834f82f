/*
 * Basket item that identifies itself as a coin by returning Model.Coin.
 */
using TalreLin.BigNumbers.Core.Basket;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Coins
{
    public class CoinItem : ItemBase
    {
        public override Model GetModelName()
        {
            return Model.Coin;
        }
    }
}
