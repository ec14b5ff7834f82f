/*
 * Keeps a list of items and answers queries over it: value totals, signed and unsigned counts, and
 * the nearest item to a point. Items join either through CreateItem, which asks a ModelBase to
 * build them, or through AddItem, which marks an existing item as in the basket. RemoveItem does
 * not destroy anything. Clear destroys and forgets every item, while RemoveDestroyedItems drops
 * items already destroyed elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models
{
    public class ItemManager
    {
        /// <summary>
        /// The capacity only preallocates; the list grows past 256 when needed.
        /// </summary>
        private readonly List<ItemBase> items = new List<ItemBase>(256);

        public void Clear()
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Each item's m_GO is destroyed and cleared before the list is emptied.
                items[i].Destroy();
                items[i] = null;
            }

            items.Clear();
        }

        //-----------------------------------------------------------------------------------------------------//
        public ItemBase CreateItem(ModelBase _Model, GameObject _Parent, Vector3 Pos, int _ColumnPower,
            ItemBase.ModelType _ModelType)
        {
            ItemBase IB = _Model.CreateItem(_Parent, Pos, _ColumnPower, _ModelType);
            items.Add(IB);
            return IB;
        }

        //-----------------------------------------------------------------------------------------------------//
        public float CountValue()
        {
            float Res = 0;
            for (int i = 0; i < items.Count; i++)
            {
                // Float sum of the values: 10, -1 and 0 give 9.
                Res += items[i].m_Value;
            }

            return Res;
        }

        public int CountNbItem()
        {
            return items.Count;
        }

        public int CountNbItemSigned()
        {
            // Positive items add 1, negative items subtract 1, and zero items are ignored, so 10,
            // -1 and 0 give 0.
            int Res = 0;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].m_Value > 0)
                    Res++;
                else if (items[i].m_Value < 0)
                    Res--;
            }

            return Res;
        }

        public int CountNbNegativeItem()
        {
            int Res = 0;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].m_Value < 0)
                    Res++;
            }

            return Res;
        }

        public int CountNbPositiveItem()
        {
            int Res = 0;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].m_Value > 0)
                    Res++;
            }

            return Res;
        }

        //-----------------------------------------------------------------------------------------------------//
        public ItemBase GetItem(int i)
        {
            // Throws ArgumentOutOfRangeException for i outside 0 to CountNbItem() - 1.
            return items[i];
        }

        //-----------------------------------------------------------------------------------------------------//
        public void AddItem(ItemBase IB)
        {
            IB.SetIsInBasket(true);
            items.Add(IB);
        }

        //-----------------------------------------------------------------------------------------------------//

        //-----------------------------------------------------------------------//
        public void RemoveItem(ItemBase _item)
        {
            // Only unlinks the item, whose GameObject stays in the scene; an item not in the list
            // is ignored.
            items.Remove(_item);
        }
        
        //-----------------------------------------------------------------------------------------------------//
        public void ShowLItem(bool _b)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Every item must still have its m_GO; if some were destroyed, call
                // RemoveDestroyedItems first.
                items[i].m_GO.SetActive(_b);
            }
        }

        //-----------------------------------------------------------------------------------------------------//
        public void RemoveDestroyedItems()
        {
            items.RemoveAll(i => !i.isAlive());
        }

        //-----------------------------------------------------------------------------------------------------//
        public ItemBase FindNearest(Vector2 _HandPos, float _DistMax, ItemBase _IgnoreItem = null)
        {
            // _DistMax is compared with the squared distance, so 0.25 accepts items within 0.5
            // units. Each closer hit lowers the bar, so the nearest item wins. z is ignored, and
            // null is returned when nothing is close enough.
            float Dmax = _DistMax;
            ItemBase Res = null;

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != _IgnoreItem)
                {
                    Vector3 P = items[i].GetPos();
                    float dx = P.x - _HandPos.x;
                    float dy = P.y - _HandPos.y;
                    float SqrDist = dx * dx + dy * dy;
                    if (SqrDist < Dmax)
                    {
                        Res = items[i];
                        Dmax = SqrDist;
                    }
                }
            }

            return Res;
        }
    }
}
