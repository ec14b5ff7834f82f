/*
 * Publishes itself as the static Inst when it wakes, and exposes a BasketLauncher reference that
 * is null by default.
 */
using UnityEngine;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;

public class BasketViewMgr : MonoBehaviour
{
    public static BasketViewMgr Inst;
    public BasketLauncher m_BasketLauncher = null;

    void Awake() 
    {
        Inst = this;
    }

}
