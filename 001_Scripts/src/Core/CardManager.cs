/*
 * Builds number cards from white or black prefab models: the shared CardManager.Inst, set in
 * Awake, exposes CreateWhiteCard and CreateBlackCard, which both go through CreateCard_LL. That
 * method clones the model, adds one or two digit sprites depending on the value, parents the card
 * under the basket container or the ordinary one, and stores the value on the card's Card
 * component.
 */
using UnityEngine;
using TalreLin.BigNumbers.Localization.NbrUtil;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class CardManager : MonoBehaviour {

        public static CardManager Inst;

        public GameObject m_GOCardWhite;
        public GameObject m_GOCardBlack;

        public GameObject m_InstanceDir;
        public GameObject m_InstanceBasketDir;

        void Awake() {
            Inst = this;
        }

        GameObject CreateCard_LL(GameObject _Model, int Num, Color _Col, bool _InBasket) {

            //Instantiate
            GameObject CardInstance = Instantiate(_Model) as GameObject;
            // One digit fills the card at 0.8 scale. Parenting before setting localPosition and
            // localScale makes those values relative to the card.
            if (Num >= 0 && Num < 10) {
                GameObject lTempText = NbrTexMgr.CreateSprite(Num, _Col);
                lTempText.transform.parent = CardInstance.transform;
                lTempText.transform.localPosition = new Vector3(0, 0, -0.10f);
                lTempText.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            }
            else if (Num >= 10 && Num < 100) {
                GameObject lTempText = NbrTexMgr.CreateSprite(Num % 10, _Col);
                lTempText.transform.parent = CardInstance.transform;
                lTempText.transform.localPosition = new Vector3(0, 0, -0.10f);
                lTempText.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
                GameObject lTempText2 = NbrTexMgr.CreateSprite(Num / 10, _Col);
                lTempText2.transform.parent = CardInstance.transform;
                lTempText2.transform.localPosition = new Vector3(-0.25f, 0.1f, -0.10f);
                lTempText2.transform.localScale = new Vector3(0.35f, 0.35f, 1.0f);
            }
            else {
                // Out of range (negative, or 100 and above) no digits are added, but the card is
                // still created, parented and given the value.
                Debug.Log("Number impossible in Card : " + Num.ToString());
            }
            if (_InBasket) {
                CardInstance.transform.parent = m_InstanceBasketDir.transform;
            }
            else {
                CardInstance.transform.parent = m_InstanceDir.transform;
            }
            CardInstance.GetComponent<Card>().m_Value = Num;
            return CardInstance;
        }

        public GameObject CreateWhiteCard(int Num, Color _Col, bool _InBasket) {
            return CreateCard_LL(m_GOCardWhite, Num, _Col, _InBasket);
        }

        public GameObject CreateBlackCard(int Num, Color _Col, bool _InBasket) {
            return CreateCard_LL(m_GOCardBlack, Num, _Col, _InBasket);
        }

    }
}
