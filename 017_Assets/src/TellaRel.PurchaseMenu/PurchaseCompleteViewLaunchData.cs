/*
 * Launch data telling the purchase complete screen which kind of product was bought.
 */
using TellaRel.Service;

namespace TellaRel.PurchaseMenu
{
    public class PurchaseCompleteViewLaunchData : ScreenLaunchData
    {
        public IAPProductType productType;
    }
}
