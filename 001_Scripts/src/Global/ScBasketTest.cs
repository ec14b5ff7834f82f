/*
 * Test scene driver that opens the basket for an apple sum or purchase chosen on a BasketLauncher.
 * Awake creates the ModelBank and sets Inst, which BasketLauncher.Start uses to register itself;
 * every Awake runs before any Start, so Inst is set by then. OpenBasket hides the launcher and
 * gives the basket its BasketIsClosing callback, so the panel returns afterwards.
 */
using UnityEngine;
using TalreLin.BigNumbers.Core.Utils;
using TalreLin.BigNumbers.Core.UI;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;

public class ScBasketTest : MonoBehaviour
{
    public static ScBasketTest Inst;
    private BasketLauncher m_BasketLauncher;

    // Use this for initialization
    void Awake()
    {
        ModelBank.Create();
        Inst = this;
    }
    void Start() { }
    public void OpenBasket(int number1, int number2, bool IsAddition, bool ShowNumber, BkBasket.GuideMode _GuideMode)
    {
        Model curModel              = Model.Apple;
        BkBasket.VisuMode _visuMode = ShowNumber ? BkBasket.VisuMode.ShowCard : BkBasket.VisuMode.ShowElt;

        BkBasket.Inst.AskToOpen();
        BkBasket.Inst.SetCurrentModel(curModel);
        BkCounter m_Counter = BkCounterMgr.Inst.GetCounter(curModel);

        if (IsAddition)
        {
            m_Counter.SetNb(number1);
            // coef steps through 1, 10, 100, so number2 = 47 adds 7 at place 0 and then 4 at place
            // 1 as unknowns.
            int coef = 1;
            for (int i = 0, iN = BkMathFunc.GetNbFigure(number2); i < iN; i++)
            {
                m_Counter.AddNbUnknown((number2 / coef) % 10, i);
                coef *= 10;
            }
            BkBasket.Inst.OpenForAddition(_visuMode, _GuideMode, m_BasketLauncher.BasketIsClosing);
        }
        else
        {
            m_Counter.SetNb(number1);
            m_Counter.AddNbUnknown(0, 0);
            // Subtraction is shown as buying: number2 apples are the cost, for zero coins.
            MarketDeal _deal = new MarketDeal();
            _deal.m_Cost = number2;
            _deal.m_Gain = 0;

            _deal.m_ModelNameCost = curModel;
            _deal.m_ModelNameGain = Model.Coin;
            BkBasket.Inst.OpenForSubstraction(_visuMode, _GuideMode, _deal, m_BasketLauncher.BasketIsClosing);
        }
        m_BasketLauncher.ShowPanel(false);
    }
    public void SetBasketLauncher(BasketLauncher bl)
    {
        m_BasketLauncher = bl;
        m_BasketLauncher.OnOpenBasket += OpenBasket;
    }
}
