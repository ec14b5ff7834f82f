/*
 * Extends the market bubble to show its first number over one of four background sprites chosen by
 * size. Start fills any sprite not set in the inspector from the child path under "Bubble".
 * SetInt1 writes the number and switches on the sprite for its band: zero or less, 1–9, 10–99 or
 * 100 and up. For example, 42 shows bubbleTen, and -3 shows bubbleZero with the text hidden.
 */
using TalreLin.BigNumbers.Core.Market;
//using Settings;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Map
{
    public class MapBubble : MarketBubble
    {
        [SerializeField] private SpriteRenderer bubbleZero;
        [SerializeField] private SpriteRenderer bubbleUnit;
        [SerializeField] private SpriteRenderer bubbleTen;
        [SerializeField] private SpriteRenderer bubbleHundred;

        public override void Start()
        {
            base.Start();
            // Unity's object-to-bool test lets an inspector reference win. Otherwise the child is
            // looked up, and a missing child leaves null, which SetInt1 tolerates through its
            // guards.
            bubbleZero = bubbleZero ? bubbleZero : transform.Find("Bubble/BubbleZero") ? transform.Find("Bubble/BubbleZero").GetComponent<SpriteRenderer>() : null;
            bubbleUnit = bubbleUnit ? bubbleUnit : transform.Find("Bubble/BubbleUnit") ? transform.Find("Bubble/BubbleUnit").GetComponent<SpriteRenderer>() : null;
            bubbleTen = bubbleTen ? bubbleTen : transform.Find("Bubble/BubbleTen") ? transform.Find("Bubble/BubbleTen").GetComponent<SpriteRenderer>() : null;
            bubbleHundred = bubbleHundred ? bubbleHundred : transform.Find("Bubble/BubbleHundred") ? transform.Find("Bubble/BubbleHundred").GetComponent<SpriteRenderer>() : null;
        }

        public override void SetInt1(int _Num1)
        {
            m_TextNum1.text = _Num1.ToString();
            // The four bands cover every int without overlap, so among the assigned sprites only
            // one is active at a time.
            if (bubbleZero)
                bubbleZero.gameObject.SetActive(_Num1 <= 0);
            if (bubbleUnit)
                bubbleUnit.gameObject.SetActive(_Num1 > 0 && _Num1 < 10);
            if (bubbleTen)
                bubbleTen.gameObject.SetActive(_Num1 >= 10 && _Num1 < 100);
            if (bubbleHundred)
                bubbleHundred.gameObject.SetActive(_Num1 >= 100);
            // At zero or below only the zero sprite is shown, with no digits.
            m_TextNum1.gameObject.SetActive(_Num1 > 0);
        }

        public override void OnTouchUp()
        {
            base.OnTouchUp();
        }
    }
}
