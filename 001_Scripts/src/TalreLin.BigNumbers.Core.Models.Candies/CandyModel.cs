/*
 * Candy model. Besides the base template, it loads six extra variants (items 2 to 7) from child
 * paths and switches them off. For a positive item in column 0, GetModel picks one of seven
 * variants at random. Every instantiated model except a trace gets a white tint with one colour
 * channel lowered by 0.2 to 0.4.
 */
using UnityEngine;
using TalreLin.BigNumbers.Utilities;

namespace TalreLin.BigNumbers.Core.Models.Candies
{
    public class CandyModel : ModelBase
    {
        public CandyModel()
        {
            m_ModelName = Model.Candy;
            FindModel(GetModelPath());
        }

        public override Color GetColor()
        {
            return new Color(0.95f, 0.25f, 0.65f);
        }

        public override string GetModelPath()
        {
            return "TypeModel/Candy";
        }

        /// <summary>
        /// Field initializers run before any constructor body, so these objects exist when the
        /// constructor calls FindModel. Together with m_ModelItem1 they are the seven choices in
        /// GetModel.
        /// </summary>
        protected ModelItem m_ModelItem2 = new ModelItem();
        protected ModelItem m_ModelItem3 = new ModelItem();
        protected ModelItem m_ModelItem4 = new ModelItem();
        protected ModelItem m_ModelItem5 = new ModelItem();
        protected ModelItem m_ModelItem6 = new ModelItem();
        protected ModelItem m_ModelItem7 = new ModelItem();


        protected override void FindModel(string _PathName)
        {
            base.FindModel(_PathName);
            // Each Find below dereferences its result, so every Item2 to Item7 child with its
            // Item1, ItemNeg1, ItemZero1 and Trace objects must exist under this path.
            GameObject go = GameObject.Find(_PathName);
            m_ModelItem2.m_Base = go.transform.Find("Items/Item2/Item1").gameObject;
            m_ModelItem2.m_Neg = go.transform.Find("Items/Item2/ItemNeg1").gameObject;
            m_ModelItem2.m_Zero = go.transform.Find("Items/Item2/ItemZero1").gameObject;
            m_ModelItem2.m_Trace = go.transform.Find("Items/Item2/Trace").gameObject;
            m_ModelItem2.SetActiveAll(false);

            m_ModelItem3.m_Base = go.transform.Find("Items/Item3/Item1").gameObject;
            m_ModelItem3.m_Neg = go.transform.Find("Items/Item3/ItemNeg1").gameObject;
            m_ModelItem3.m_Zero = go.transform.Find("Items/Item3/ItemZero1").gameObject;
            m_ModelItem3.m_Trace = go.transform.Find("Items/Item3/Trace").gameObject;
            m_ModelItem3.SetActiveAll(false);

            m_ModelItem4.m_Base = go.transform.Find("Items/Item4/Item1").gameObject;
            m_ModelItem4.m_Neg = go.transform.Find("Items/Item4/ItemNeg1").gameObject;
            m_ModelItem4.m_Zero = go.transform.Find("Items/Item4/ItemZero1").gameObject;
            m_ModelItem4.m_Trace = go.transform.Find("Items/Item4/Trace").gameObject;
            m_ModelItem4.SetActiveAll(false);

            m_ModelItem5.m_Base = go.transform.Find("Items/Item5/Item1").gameObject;
            m_ModelItem5.m_Neg = go.transform.Find("Items/Item5/ItemNeg1").gameObject;
            m_ModelItem5.m_Zero = go.transform.Find("Items/Item5/ItemZero1").gameObject;
            m_ModelItem5.m_Trace = go.transform.Find("Items/Item5/Trace").gameObject;
            m_ModelItem5.SetActiveAll(false);

            m_ModelItem6.m_Base = go.transform.Find("Items/Item6/Item1").gameObject;
            m_ModelItem6.m_Neg = go.transform.Find("Items/Item6/ItemNeg1").gameObject;
            m_ModelItem6.m_Zero = go.transform.Find("Items/Item6/ItemZero1").gameObject;
            m_ModelItem6.m_Trace = go.transform.Find("Items/Item6/Trace").gameObject;
            m_ModelItem6.SetActiveAll(false);

            m_ModelItem7.m_Base = go.transform.Find("Items/Item7/Item1").gameObject;
            m_ModelItem7.m_Neg = go.transform.Find("Items/Item7/ItemNeg1").gameObject;
            m_ModelItem7.m_Zero = go.transform.Find("Items/Item7/ItemZero1").gameObject;
            m_ModelItem7.m_Trace = go.transform.Find("Items/Item7/Trace").gameObject;
            m_ModelItem7.SetActiveAll(false);
        }

        protected override GameObject GetModel(int _Column, ItemBase.ModelType _ModelType)
        {
            if (_Column == 0 && _ModelType == ItemBase.ModelType.Positiv)
            {
                GameObject res = null;
                ModelItem choiceModel = null;
                // The int overload excludes 8, so each of the seven variants is picked with chance
                // 1/7.
                switch (UnityEngine.Random.Range(1, 8))
                {
                    case 1: choiceModel = m_ModelItem1; break;
                    case 2: choiceModel = m_ModelItem2; break;
                    case 3: choiceModel = m_ModelItem3; break;
                    case 4: choiceModel = m_ModelItem4; break;
                    case 5: choiceModel = m_ModelItem5; break;
                    case 6: choiceModel = m_ModelItem6; break;
                    case 7: choiceModel = m_ModelItem7; break;
                }
                // Inside this branch _ModelType is always Positiv, so only this first assignment
                // takes effect.
                if (_ModelType == ItemBase.ModelType.Positiv) res = choiceModel.m_Base;
                if (_ModelType == ItemBase.ModelType.Negativ) res = choiceModel.m_Neg;
                if (_ModelType == ItemBase.ModelType.Zero) res = choiceModel.m_Zero;
                if (_ModelType == ItemBase.ModelType.Trace) res = choiceModel.m_Trace;
                // Logs if the chosen variant has no base object. The null is still returned.
                if (res == null) Debug.Log("model non trouvé");

                return res;
            }
            else
            {
                // Other columns and the negative, zero and trace types use the base model
                // unchanged.
                return base.GetModel(_Column, _ModelType);
            }
        }


        /// <summary>
        /// which 0, 1 and 2 lower red, green and blue respectively. Any other value leaves the
        /// colour unchanged.
        /// </summary>
        void DecreaseOneColour(ref Color col, int which, float howMuchMin, float howMuchMax)
        {
            if (which == 0)
            {
                col.r -= UnityEngine.Random.Range(howMuchMin, howMuchMax);
            }

            if (which == 1)
            {
                col.g -= UnityEngine.Random.Range(howMuchMin, howMuchMax);
            }

            if (which == 2)
            {
                col.b -= UnityEngine.Random.Range(howMuchMin, howMuchMax);
            }
        }

        protected override GameObject InstantiateModel(int _Column, ItemBase.ModelType _ModelType)
        {
            GameObject go = base.InstantiateModel(_Column, _ModelType);
            SpriteRenderer sp = go.GetComponentInChildren<SpriteRenderer>();
            // Traces keep their original colour. Other types get the random tint.
            if (_ModelType != ItemBase.ModelType.Trace)
            {
                Color newCol = Color.white; ;
                int which = UnityEngine.Random.Range(0, 3);
                // Example: which = 1 with a reduction of 0.3 gives (1, 0.7, 1), a light magenta
                // tint.
                DecreaseOneColour(ref newCol, which, 0.2f, 0.4f);
                sp.color = newCol;
            }

            return go;
        }
    }
}
