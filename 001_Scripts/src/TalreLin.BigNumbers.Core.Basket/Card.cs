/*
 * Holds the number a card shows, set by CardManager when the card is created.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Basket
{

    public class Card : MonoBehaviour
    {
        public int m_Value = 0;
    }
}
