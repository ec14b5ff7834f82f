/*
 * Picks how the basket shows its contents: apples and stones are shown as elements and every other
 * model as a card. From diamond level 1 onward, a random roll swaps that choice one time in five.
 */
using TalreLin.BigNumbers.Core.Basket;
using static TalreLin.BigNumbers.Core.Basket.BkBasket;

namespace TalreLin.BigNumbers.Core.Progression
{
    public class BasketProgression
    {
        public static VisuMode ComputeBasketVisuMode()
        {
            VisuMode visuMode;

            var modelName = BkBasket.Inst.GetCurrentModel().m_ModelName;
            if (modelName == Models.Model.Apple ||
                modelName == Models.Model.Stone)
            {
                visuMode = VisuMode.ShowElt;
            }
            else
            {
                visuMode = VisuMode.ShowCard;
            }
            if (DiamondProgressionManager.Inst.Level >= 1)
            {
                // The integer Range excludes its upper bound, so number runs from 0 to 99, and the
                // 20 values from 0 to 19 give a 20% chance of swapping.
                var number = UnityEngine.Random.Range(0, 100);

                if (number < 20)
                {
                    if (visuMode == VisuMode.ShowCard)
                    {
                        visuMode = VisuMode.ShowElt;
                    }
                    else
                    {
                        visuMode = VisuMode.ShowCard;
                    }
                }
            }
            return visuMode;
        }
    }
}
