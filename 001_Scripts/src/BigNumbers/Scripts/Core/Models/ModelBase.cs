/*
 * Describes one kind of item: its colours, its icon templates and, for each column and sign
 * variant, a template object found in the scene. FindModel loads those templates from the path
 * given by GetModelPath and hides them, and CreateIcon triggers that load on first use. CreateItem
 * clones a template, activates the clone and fills its ItemBase fields, including the value. All
 * items of the model share the templates, which stay inactive so only clones appear. The virtual
 * methods let subclasses change the colours, the path, the template choice and the spacing.
 */
using TalreLin.BigNumbers.Core.Basket;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models
{
    //-----------------------------------------------------------------------------------------------------//
    public class ModelBase
    {
        public Model m_ModelName;

        /// <summary>
        /// Groups the four variants for one column; only m_Base is required, and the others may be
        /// null.
        /// </summary>
        public class ModelItem
        {
            public GameObject m_Base;
            public GameObject m_Neg;
            public GameObject m_Zero;
            public GameObject m_Trace;

            public void SetActiveAll(bool _b)
            {
                m_Base.SetActive(_b);
                // Unity's implicit bool check skips missing optional variants.
                if (m_Neg)
                    m_Neg.SetActive(_b);
                if (m_Zero)
                    m_Zero.SetActive(_b);
                if (m_Trace)
                    m_Trace.SetActive(_b);
            }
        };

        /// <summary>
        /// One group per column, selected by column 0 through 4 in GetModel.
        /// </summary>
        protected ModelItem m_ModelItem1 = new ModelItem();
        protected ModelItem m_ModelItem10 = new ModelItem();
        protected ModelItem m_ModelItem100 = new ModelItem();
        protected ModelItem m_ModelItem1000 = new ModelItem();
        protected ModelItem m_ModelItem10000 = new ModelItem();

        protected GameObject m_ModelIcon1;
        protected GameObject m_ModelIcon10;
        protected GameObject m_ModelIcon100;
        protected GameObject m_ModelIcon1000;
        protected GameObject m_ModelIcon10000;
        
        /// <summary>
        /// Read from the Icon/Plus sprite in FindModel.
        /// </summary>
        protected Sprite m_SpritePlus;


        public float m_AttractionDelay = 0.01f; // durée de deplacement de l'ancien concombre vers le nouveau
        public float m_AttractionDistThreshold = 0.25f; // ecartement maxi des objet depuis le dernier

        //-----------------------------------------------------------------------//
        //-----------------------------------------------------------------------//
        public virtual Color GetColor()
        {
            // Default colour for any model that does not override it.
            return new Color(1, 0, 1);
        }

        //-----------------------------------------------------------------------//
        public virtual Color GetColorBackground()
        {
            // Channels are written as 0-255 bytes and divided by 255 to fit Unity's 0..1 range.
            return new Color(0xEB / 255.0f, 0x44 / 255.0f, 0x0 / 255.0f);
        }

        public virtual Color GetColorLight()
        {
            Color C = GetColor();
            // Blends each channel halfway toward white, so c becomes 0.5 + 0.5c; the default (1,
            // 0, 1) becomes (1, 0.5, 1).
            float Grey = 0.5f;
            C.r = 1 - Grey + C.r * Grey;
            C.g = 1 - Grey + C.g * Grey;
            C.b = 1 - Grey + C.b * Grey;
            return C;
        }

        //-----------------------------------------------------------------------//
        public virtual string GetModelPath()
        {
            // CreateIcon passes this value straight to FindModel.
            return "";
        }

        //-----------------------------------------------------------------------//
        protected virtual void FindModel(string _PathName)
        {
            // A missing scene object, or any missing required child below it, makes the
            // .gameObject or GetComponent access throw NullReferenceException.
            GameObject Modele = GameObject.Find(_PathName);

            // Only the icons for columns 0 to 2 are loaded; CreateIcon falls back to the first one
            // for other columns.
            m_ModelIcon1 = Modele.transform.Find("Icon/Icon1").gameObject;
            m_ModelIcon10 = Modele.transform.Find("Icon/Icon10").gameObject;
            m_ModelIcon100 = Modele.transform.Find("Icon/Icon100").gameObject;
            m_SpritePlus = Modele.transform.Find("Icon/Plus").GetComponent<SpriteRenderer>().sprite;
            
            m_ModelItem1.m_Base = Modele.transform.Find("Items/Item1/Item1").gameObject;
            m_ModelItem1.m_Neg = Modele.transform.Find("Items/Item1/ItemNeg1").gameObject;
            m_ModelItem1.m_Zero = Modele.transform.Find("Items/Item1/ItemZero1").gameObject;
            m_ModelItem1.m_Trace = Modele.transform.Find("Items/Item1/Trace").gameObject;

            m_ModelItem10.m_Base = Modele.transform.Find("Items/Item10/Item10").gameObject;
            m_ModelItem10.m_Neg = Modele.transform.Find("Items/Item10/ItemNeg10").gameObject;
            m_ModelItem10.m_Zero = Modele.transform.Find("Items/Item10/ItemZero10").gameObject;
            m_ModelItem10.m_Trace = Modele.transform.Find("Items/Item10/Trace").gameObject;

            m_ModelItem100.m_Base = Modele.transform.Find("Items/Item100/Item100").gameObject;
            m_ModelItem100.m_Neg = Modele.transform.Find("Items/Item100/ItemNeg100").gameObject;
            m_ModelItem100.m_Zero = Modele.transform.Find("Items/Item100/ItemZero100").gameObject;
            m_ModelItem100.m_Trace = Modele.transform.Find("Items/Item100/Trace").gameObject;

            // The larger columns are optional; when their template is absent, the 100 group's
            // objects are reused, so columns 3 and 4 clone the column 2 templates.
            if (Modele.transform.Find("Items/Item1000/Item1000") != null)
            {
                m_ModelItem1000.m_Base = Modele.transform.Find("Items/Item1000/Item1000").gameObject;
                m_ModelItem1000.m_Neg = Modele.transform.Find("Items/Item1000/ItemNeg1000").gameObject;
                m_ModelItem1000.m_Zero = Modele.transform.Find("Items/Item1000/ItemZero1000").gameObject;
                m_ModelItem1000.m_Trace = Modele.transform.Find("Items/Item100/Trace").gameObject;
            }
            else
            {
                m_ModelItem1000.m_Base = m_ModelItem100.m_Base;
                m_ModelItem1000.m_Neg = m_ModelItem100.m_Neg;
                m_ModelItem1000.m_Zero = m_ModelItem100.m_Zero;
                m_ModelItem1000.m_Trace = m_ModelItem100.m_Trace;
            }

            if (Modele.transform.Find("Items/Item10000/Item10000") != null)
            {
                m_ModelItem10000.m_Base = Modele.transform.Find("Items/Item10000/Item10000").gameObject;
                m_ModelItem10000.m_Neg = Modele.transform.Find("Items/Item10000/ItemNeg10000").gameObject;
                m_ModelItem10000.m_Zero = Modele.transform.Find("Items/Item10000/ItemZero10000").gameObject;
                m_ModelItem10000.m_Trace = Modele.transform.Find("Items/Item100/Trace").gameObject;
            }
            else
            {
                m_ModelItem10000.m_Base = m_ModelItem100.m_Base;
                m_ModelItem10000.m_Neg = m_ModelItem100.m_Neg;
                m_ModelItem10000.m_Zero = m_ModelItem100.m_Zero;
                m_ModelItem10000.m_Trace = m_ModelItem100.m_Trace;
            }


            // Templates are hidden after loading so they do not show in the scene, and
            // InstantiateModel activates each clone; objects shared through the fallback are just
            // deactivated again.
            m_ModelItem1.SetActiveAll(false);
            m_ModelItem10.SetActiveAll(false);
            m_ModelItem100.SetActiveAll(false);
            m_ModelItem1000.SetActiveAll(false);
            m_ModelItem10000.SetActiveAll(false);
        }

        //-----------------------------------------------------------------------//
        protected virtual GameObject GetModel(int _Column, ItemBase.ModelType _ModelType)
        {
            GameObject Res = null;
            ModelItem M = null;
            // Columns 0 to 3 pick their own group, and any column from 4 up uses the last one; a
            // negative column leaves M null, and the variant lookup then throws.
            if (_Column == 0)
            {
                M = m_ModelItem1;
            }

            if (_Column == 1)
            {
                M = m_ModelItem10;
            }

            if (_Column == 2)
            {
                M = m_ModelItem100;
            }

            if (_Column == 3)
            {
                M = m_ModelItem1000;
            }
            
            if (_Column >= 4)
            {
                M = m_ModelItem10000;
            }

            if (_ModelType == ItemBase.ModelType.Positiv)
            {
                Res = M.m_Base;
            }

            if (_ModelType == ItemBase.ModelType.Negativ)
            {
                Res = M.m_Neg;
            }

            if (_ModelType == ItemBase.ModelType.Zero)
            {
                Res = M.m_Zero;
            }

            if (_ModelType == ItemBase.ModelType.Trace)
            {
                Res = M.m_Trace;
            }

            // A null result is only logged, and callers receive null.
            if (Res == null)
            {
                Debug.Log("model non trouvé");
            }

            return Res;
        }

        //-----------------------------------------------------------------------//
        public Sprite GetSpritePlus()
        {
            return m_SpritePlus;
        }

        //-----------------------------------------------------------------------//
        public virtual GameObject CreateIcon(int column = 0)
        {
            // Templates are loaded on the first icon request, detected by the first icon still
            // being null.
            if (m_ModelIcon1 == null)
            {
                FindModel(GetModelPath());
            }

            // Columns 1 and 2 select the larger icons; 0 and any other value give the basic icon.
            if (column == 1)
            {
                return GameObject.Instantiate(m_ModelIcon10);
            }

            if (column == 2)
            {
                return GameObject.Instantiate(m_ModelIcon100);
            }

            return GameObject.Instantiate(m_ModelIcon1);
        }

        //-----------------------------------------------------------------------//
        protected virtual GameObject InstantiateModel(int _Column, ItemBase.ModelType _ModelType)
        {
            // The clone is activated because the templates were deactivated in FindModel. The
            // templates must already be loaded, for example by an earlier CreateIcon call, or the
            // template passed in is null.
            GameObject GO = GameObject.Instantiate(GetModel(_Column, _ModelType));
            GO.SetActive(true);
            return GO;
        }
        //-----------------------------------------------------------------------//
        //-----------------------------------------------------------------------//
        //-----------------------------------------------------------------------//

        public virtual ItemBase CreateItem(GameObject _Parent, Vector3 Pos, int _Column, ItemBase.ModelType _ModelType)
        {
            GameObject GO = InstantiateModel(_Column, _ModelType);
            ItemBase IB = GO.GetComponent<ItemBase>();
            IB.m_GO = GO;
            // The parent is set before the local position, so Pos is taken in _Parent's space.
            IB.m_GO.transform.parent = _Parent.transform;
            IB.m_GO.transform.localPosition = Pos;
            IB.m_Pos = Pos;
            IB.m_IsInBasket = false;
            IB.m_IsInHand = false;
            IB.m_Column = _Column;
            IB.m_ModelType = _ModelType;
            IB.m_ModelName = m_ModelName;

            // The value starts from BkTrayMgr.ColumnBase10 for the column; negative items negate
            // it, zero items force 0, and Positiv and Trace keep it.
            IB.m_Value = BkTrayMgr.ColumnBase10(_Column);
            if (_ModelType == ItemBase.ModelType.Negativ)
            {
                IB.m_Value = -IB.m_Value;
            }

            if (_ModelType == ItemBase.ModelType.Zero)
            {
                IB.m_Value = 0;
            }

            return IB;
        }

        //-----------------------------------------------------------------------//
        public virtual void SetValue(ItemBase _item, float V)
        {
        }

        //-----------------------------------------------------------------------//
        public virtual Vector3 GetItemSize(int _Column)
        {
            // The size is the local scale of the positive template; when none is found,
            // Vector2.one widens to (1, 1, 0).
            GameObject ItemModel = GetModel(_Column, ItemBase.ModelType.Positiv);
            if (ItemModel == null)
            {
                return Vector2.one;
            }

            return ItemModel.transform.localScale;
        }

        //-----------------------------------------------------------------------//
        public virtual Vector3 GetSeparationAtScaleOne(int Column)
        {
            // Returns the same spacing for every column unless a subclass overrides it.
            return new Vector3(0.2f, 0.2f, 0);
        }

        //-----------------------------------------------------------------------//
        //-----------------------------------------------------------------------//
        //-----------------------------------------------------------------------//
    }
}
