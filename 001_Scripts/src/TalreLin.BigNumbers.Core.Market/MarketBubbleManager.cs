/*
 * Builds market bubbles from prefab templates and supplies icon clones for them. Awake stores the
 * instance in the static Inst, which MarketBubble.SetIcon1 and SetIcon2 rely on, so it must be
 * awake before any icon is set. Each Create method clones one prefab, parents it under
 * m_InstanceDir or a given parent, and fills numbers, icons or models and the click action through
 * the bubble's setters before returning it. Icons are found by enum name under a scene path, so
 * each IconEnum value used needs a matching active child.
 */
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Market
    {
    public class MarketBubbleManager : MonoBehaviour
        {
        public static MarketBubbleManager Inst;

        /// <summary>
        /// Each name is used as text to find a child of IconBk, so renaming a value requires
        /// renaming that scene object too.
        /// </summary>
        public enum IconEnum
            {
            Apple,
            Tree,
            Fish,
            Fisherman,
            Coin,
            Diams,
            Stone,
            Gold,
            Bee,
            Alea,
            Food,
            FoodA,
            FoodB,
            FoodC,
            Diamond1,
            Diamond2,
            Diamond3,
            Diamond4,
            Diamond5,
            Diamond6,
            Excavator,
            Candy,
            }

        /// <summary>
        /// Prefab templates, one per bubble layout; each Create method clones the one whose number
        /// and icon slots it fills.
        /// </summary>
        public GameObject m_GOBubbleInt;
        public GameObject m_GOBubbleIcon;

        public GameObject m_GOBubbleIntIcon;
        public GameObject m_GOBubbleIntIconIcon;

        public GameObject m_GOBubbleIntIconIntIcon;

        public GameObject m_GOBubbleMap;

        public GameObject m_GOIconIcon;
        public GameObject m_GOBubbleMapDiamond;
        /// <summary>
        /// Default parent for created bubbles.
        /// </summary>
        public GameObject m_InstanceDir;

        private void Awake() { Inst = this; }

        /// <summary>
        /// Clones the scene object at IconBk/&lt;name&gt;; e.g. Fish looks up "IconBk/Fish".
        /// GameObject.Find sees only active objects, so a missing or inactive template yields null
        /// here.
        /// </summary>
        public GameObject InstantiateIcon(IconEnum _Icon)
            {
            var go = Instantiate(GameObject.Find("IconBk/" + _Icon.ToString()));
            return go;
            }

        /// <summary>
        /// Returns the template itself, not a copy, so changing it alters every later clone.
        /// </summary>
        public GameObject GetIcon(IconEnum _Icon)
            {
            return GameObject.Find("IconBk/" + _Icon.ToString());
            }

        /// <summary>
        /// The colour is set after the number. The bubble's Start later restores full text alpha
        /// but keeps this RGB.
        /// </summary>
        public MarketBubble CreateBubbleInt(int _Num, Color _Col, System.Action _Action)
            {
            var go = Instantiate(m_GOBubbleInt);
            // Assigning parent keeps the world position, so the local position depends on
            // m_InstanceDir's transform; MarketBubble.Start later takes that local position as its
            // anchor.
            go.transform.parent = m_InstanceDir.transform;
            var mkbu = go.GetComponent<MarketBubble>();
            mkbu.SetInt1(_Num);
            mkbu.SetColor1(_Col);
            mkbu.SetAction(_Action);

            return mkbu;
            }

        public MarketBubble CreateBubbleIcon(IconEnum _Icon, System.Action _Action)
            {
            var go = Instantiate(m_GOBubbleIcon);
            go.transform.parent = m_InstanceDir.transform;
            var mkbu = go.GetComponent<MarketBubble>();
            mkbu.SetIcon1(_Icon);
            mkbu.SetAction(_Action);

            return mkbu;
            }

        public MarketBubble CreateBubbleIcon(Model _Model, System.Action _Action)
            {
            var go = Instantiate(m_GOBubbleIcon);
            go.transform.parent = m_InstanceDir.transform;
            var mkbu = go.GetComponent<MarketBubble>();
            mkbu.SetModel1(_Model);
            mkbu.SetAction(_Action);

            return mkbu;
            }

        /// <summary>
        /// Same as the model overload above, but picks the model's icon for _Column.
        /// </summary>
        public MarketBubble CreateBubbleIcon(Model _Model, int _Column, System.Action _Action)
            {
            var go = Instantiate(m_GOBubbleIcon);
            go.transform.parent = m_InstanceDir.transform;
            var mkbu = go.GetComponent<MarketBubble>();
            mkbu.SetModel1(_Model, _Column);
            mkbu.SetAction(_Action);

            return mkbu;
            }

        /// <summary>
        /// SetInt1 runs before SetModel1, so the number ends up tinted with the model's colour.
        /// </summary>
        public MarketBubble CreateBubbleIntIcon(int _Num, Model _Model, System.Action _Action, Transform parent = null)
            {
            var go = Instantiate(m_GOBubbleIntIcon);
            go.transform.parent = parent ? parent : m_InstanceDir.transform;
            var mkbu = go.GetComponent<MarketBubble>();
            mkbu.SetInt1(_Num);
            mkbu.SetModel1(_Model);
            mkbu.SetAction(_Action);

            return mkbu;
            }

        /// <summary>
        /// Both slots get model icons; only the first number exists, and it takes model 1's colour.
        /// </summary>
        public MarketBubble CreateBubbleIntIconIcon(int _Num, Model _Model1, Model _Model2, System.Action _Action)
            {
            var go = Instantiate(m_GOBubbleIntIconIcon);
            go.transform.parent = m_InstanceDir.transform;
            var mkbu = go.GetComponent<MarketBubble>();
            mkbu.SetInt1(_Num);
            mkbu.SetModel1(_Model1);
            mkbu.SetModel2(_Model2);
            mkbu.SetAction(_Action);

            return mkbu;
            }

        /// <summary>
        /// Mixes a model in slot one with a plain enum icon in slot two, which leaves the second
        /// number's colour untouched.
        /// </summary>
        public MarketBubble CreateBubbleIntIconIcon(int _Num, Model _Model1, IconEnum _Icon2, System.Action _Action)
            {
            var go = Instantiate(m_GOBubbleIntIconIcon);
            go.transform.parent = m_InstanceDir.transform;
            var mkbu = go.GetComponent<MarketBubble>();
            mkbu.SetInt1(_Num);
            mkbu.SetModel1(_Model1);
            mkbu.SetIcon2(_Icon2);
            mkbu.SetAction(_Action);

            return mkbu;
            }

        /// <summary>
        /// Each number is tinted by the model set right after it.
        /// </summary>
        public MarketBubble CreateBubbleIntIconIntIcon(int _Num1, Model _Model1, int _Num2, Model _Model2, System.Action _Action)
            {
            var go = Instantiate(m_GOBubbleIntIconIntIcon);
            go.transform.parent = m_InstanceDir.transform;
            var mkbu = go.GetComponent<MarketBubble>();
            mkbu.SetInt1(_Num1);
            mkbu.SetModel1(_Model1);
            mkbu.SetInt2(_Num2);
            mkbu.SetModel2(_Model2);
            mkbu.SetAction(_Action);

            return mkbu;
            }

        /// <summary>
        /// Two enum icons and no number. The action may be null, in which case a click only raises
        /// OnClick.
        /// </summary>
        public MarketBubble CreateBubbleMapShop(IconEnum icon1, IconEnum icon2, System.Action action = null)
            {
            var go = Instantiate(m_GOIconIcon);
            go.transform.parent = m_InstanceDir.transform;
            var bubble = go.GetComponent<MarketBubble>();
            bubble.SetIcon1(icon1);
            bubble.SetIcon2(icon2);
            bubble.SetAction(action);

            return bubble;
            }

        public MarketBubble CreateBubbleMap(IconEnum icon, System.Action action = null)
            {
            var go = Instantiate(m_GOBubbleMap);
            go.transform.parent = m_InstanceDir.transform;
            var bubble = go.GetComponent<MarketBubble>();
            bubble.SetIcon1(icon);
            bubble.SetAction(action);

            return bubble;
            }

        /// <summary>
        /// A number plus two enum icons; the number keeps the prefab's colour since no model is
        /// set.
        /// </summary>
        public MarketBubble CreateBubbleMapDiamond(int num, IconEnum icon1, IconEnum icon2, System.Action action = null)
            {
            var go = Instantiate(m_GOBubbleMapDiamond);
            go.transform.parent = m_InstanceDir.transform;
            var bubble = go.GetComponent<MarketBubble>();
            bubble.SetInt1(num);
            bubble.SetIcon1(icon1);
            bubble.SetIcon2(icon2);
            bubble.SetAction(action);

            return bubble;
            }
        }
    }
