/*
 * Item model for stones. Besides the base item templates, it loads a second "Item1Bis" set of
 * templates from the same scene object. When a positive column-0 stone is requested, it picks one
 * of the two sets at random. Every non-trace stone it creates is tinted by lowering one random
 * color channel by 0.2 to 0.4 from white, so stones vary in both shape and hue.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Stones
{
    public class StModelStone : ModelBase
    {
        protected ModelItem m_ModelItem1Bis = new ModelItem();
        // pour afficher le sprite1 ou le sprite1Bis, tout est déjà codé, il suffit de briser la pierre et elle réapparait différente

        public StModelStone() : base()
        {
            m_ModelName = Model.Stone;
            // The name is set before FindModel, which runs here with the "TypeModel/Stone" path.
            FindModel(GetModelPath());
        }

        public override Color GetColor()
        {
            return new Color(0.6f, 0.6f, 0.6f);
        }

        public override string GetModelPath()
        {
            return "TypeModel/Stone";
        }

        protected override void FindModel(string _PathName)
        {
            base.FindModel(_PathName);

            GameObject goItem1Bis = GameObject.Find(_PathName);
            m_ModelItem1Bis.m_Base = goItem1Bis.transform.Find("Items/Item1Bis/Item1").gameObject;
            m_ModelItem1Bis.m_Neg = goItem1Bis.transform.Find("Items/Item1Bis/ItemNeg1").gameObject;
            m_ModelItem1Bis.m_Zero = goItem1Bis.transform.Find("Items/Item1Bis/ItemZero1").gameObject;
            m_ModelItem1Bis.m_Trace = goItem1Bis.transform.Find("Items/Item1Bis/Trace").gameObject;
            // The Bis templates are hidden because they serve only as sources for copies.
            m_ModelItem1Bis.SetActiveAll(false);
        }

        protected override GameObject GetModel(int _Column, ItemBase.ModelType _ModelType)
        {
            // Only positive column-0 requests get the random choice; every other column or type
            // uses the base lookup.
            if ((_Column != 0) || (_ModelType != ItemBase.ModelType.Positiv)) return base.GetModel(_Column, _ModelType);
            GameObject goPrefab = null;

            ModelItem m_Model = null;
            // Random.Range with ints excludes the upper bound, so this is a 50/50 choice between
            // the two template sets.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                m_Model = m_ModelItem1;
            }
            else
            {
                m_Model = m_ModelItem1Bis;
            }

            if (_ModelType == ItemBase.ModelType.Positiv)
            {
                goPrefab = m_Model.m_Base;
            }
            if (_ModelType == ItemBase.ModelType.Negativ)
            {
                goPrefab = m_Model.m_Neg;
            }
            if (_ModelType == ItemBase.ModelType.Zero)
            {
                goPrefab = m_Model.m_Zero;
            }
            if (_ModelType == ItemBase.ModelType.Trace)
            {
                goPrefab = m_Model.m_Trace;
            }
            if (goPrefab == null) Debug.Log("model non trouvé");
            return goPrefab;
        }

        /// <summary>
        /// Channel index 0, 1 or 2 selects red, green or blue; any other value leaves the color
        /// unchanged.
        /// </summary>
        void DecreaseOneColour(ref Color col, int which, float howMuchMin, float howMuchMax) {
            if (which == 0)
            {
                col.r -= UnityEngine.Random.Range(howMuchMin, howMuchMax);
            }
            if (which == 1)
            {
                col.g -= UnityEngine.Random.Range(howMuchMin, howMuchMax);
            }
            if (which == 2) {
                col.b -= UnityEngine.Random.Range(howMuchMin, howMuchMax);
            }
        }

        protected override GameObject InstantiateModel(int _Column, ItemBase.ModelType _ModelType)
        {
            GameObject goPrefab = base.InstantiateModel(_Column, _ModelType);
            SpriteRenderer spriteRenderer = goPrefab.GetComponentInChildren<SpriteRenderer>();
            // Traces keep their own color; other stones get a tint. For example, which = 2 with a
            // 0.3 reduction gives (1, 1, 0.7).
            if (_ModelType != ItemBase.ModelType.Trace) {
                var col = Color.white;
                int which = UnityEngine.Random.Range(0, 3);
                DecreaseOneColour(ref col, which, .2f, .4f);

                spriteRenderer.color = col;
            }
            return goPrefab;
        }
    }
}
