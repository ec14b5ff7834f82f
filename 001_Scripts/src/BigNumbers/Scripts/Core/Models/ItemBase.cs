/*
 * Base behaviour for a collectable item. It keeps its visual object in m_GO, along with its
 * column, its sign variant and its numeric value, and offers helpers to move, shake, throw it or
 * send it to a counter. Every position, physics and lifetime helper goes through m_GO, so when
 * Destroy clears it, isAlive and ItemManager.RemoveDestroyedItems can detect the item as gone.
 * Setup comes from ModelBase.CreateItem. SetValue and SendToBasket hand their work to the current
 * basket model, the counter manager and the basket's action queue.
 */
using System;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models
{
    //-----------------------------------------------------------------------------------------------------//
    public abstract class ItemBase : Touchable
    {
        //-----------------------------------------------------------------------------------------------------//
        public enum ModelType
        {
            /// <summary>
            /// Selects which template variant ModelBase clones: base, zero, negative or trace.
            /// </summary>
            Positiv = 0,
            Zero =  1,
            Negativ = 2,
            Trace = 3
        }; // description forme

        //-----------------------------------------------------------------------------------------------------//
        public bool m_IsInBasket = false;
        public bool m_IsInHand = false;

        public bool m_IsInAnimation = false;
        /// <summary>
        /// Column index passed to ModelBase; 0 picks the smallest template, and any value from 4 up
        /// picks the largest.
        /// </summary>
        public int m_Column;
        public ModelType m_ModelType = ModelType.Positiv;
        /// <summary>
        /// Set by ModelBase.CreateItem from the column, negated for negative items and 0 for zero
        /// items.
        /// </summary>
        public float m_Value;
        /// <summary>
        /// Holds a local position after creation or a copy, but a world position after SetPos or
        /// SetLocalPos.
        /// </summary>
        public Vector3 m_Pos = Vector3.zero;
        protected Rigidbody m_Rigidbody;
        public Model m_ModelName;
        /// <summary>
        /// Guard that lets SendToBasket run only once per item.
        /// </summary>
        public bool m_AlreadyClicked = false;
        /// <summary>
        /// Visual object; if it is still null at Start, it is filled from the first SpriteRenderer
        /// found on this object or its children.
        /// </summary>
        public GameObject m_GO = null;
        public GeneratorBase m_ParentGenerator = null;

        public bool m_ApplyCount = false;

        //-----------------------------------------------------------------------------------------------------//
        public abstract Model GetModelName();

        //-----------------------------------------------------------------------------------------------------//
        public static ModelType GetModelType(float Val)
        {
            // The sign decides the type: 3 gives Positiv, -3 gives Negativ and 0 gives Zero; Trace
            // is never returned here.
            if (Val > 0)
                return ModelType.Positiv;
            if (Val < 0)
                return ModelType.Negativ;
            return ModelType.Zero;
        }

        //-----------------------------------------------------------------------------------------------------//
        //-----------------------------------------------------------------------------------------------------//
        public virtual void LogicUpdate(TimeSpan _TS)
        {
        }


        //-----------------------------------------------------------------------//
        public virtual bool CanBeCollected()
        {
            return true;
        }

        //-----------------------------------------------------------------------------------------------------//
        //-----------------------------------------------------------------------------------------------------//
        //-----------------------------------------------------------------------------------------------------//
        void Start()
        {
            if (m_GO == null)
            {
                // Throws if no SpriteRenderer exists on this object or below it, since the result
                // is dereferenced at once.
                m_GO = transform.GetComponentInChildren<SpriteRenderer>().gameObject;
            }

            m_Rigidbody = GetComponent<Rigidbody>();
        }

        //-----------------------------------------------------------------------------------------------------//
        public virtual void Destroy()
        {
            // Object.Destroy takes effect at the end of the frame, but clearing m_GO now makes
            // isAlive false immediately; afterwards the position and physics helpers dereference
            // null.
            UnityEngine.Object.Destroy(m_GO);
            m_GO = null;
        }

        //-----------------------------------------------------------------------------------------------------//
        public bool isAlive()
        {
            return (m_GO != null);
        }

        //-----------------------------------------------------------------------------------------------------//
        public virtual Vector3 GetPos()
        {
            return m_GO.transform.position;
        }

        public virtual Vector3 GetLocalPos()
        {
            return m_GO.transform.localPosition;
        }
        
        //-----------------------------------------------------------------------//
        public virtual void SetPos(Vector3 P)
        {
            m_GO.transform.position = P;
            // m_Pos follows the world position here.
            m_Pos = P;
        }
        
        //-----------------------------------------------------------------------//
        public virtual void SetLocalPos(Vector3 P)
        {
            m_GO.transform.localPosition = P;
            // m_Pos stores the resulting world position, not the local value passed in.
            m_Pos = m_GO.transform.position;
        }
        
        public virtual void SetIsInBasket(bool _b)
        {
            m_IsInBasket = _b;
        }

        //-----------------------------------------------------------------------//
        public virtual void ActivatePhysic(bool _b)
        {
            // The rigidbody is searched under m_GO, and isKinematic is set to the opposite of _b,
            // so disabling physics freezes the body.
            Rigidbody R = m_GO.GetComponentInChildren<Rigidbody>();
            if (R)
            {
                R.isKinematic = !_b;
            }

            // Only this object's non-trigger colliders are toggled; trigger colliders stay enabled
            // whatever _b is.
            var C = base.gameObject.GetComponents<Collider>();
            for (int i = 0; i < C.Length; i++)
            {
                if (!C[i].isTrigger)
                {
                    C[i].enabled = _b;
                }
            }
        }

        //-----------------------------------------------------------------------//
        public virtual void SetValue(float V)
        {
            // The current basket model receives the new value before m_Value changes, so at that
            // point the item still holds its old value.
            BkBasket.Inst.GetCurrentModel().SetValue(this, V);
            m_Value = V;
        }

        //-----------------------------------------------------------------------//
        public virtual ItemBase CopyToZero(ModelBase _Model)
        {
            // Overwrites m_Pos with the local position, then builds a new zero item of the same
            // column under the same parent at that spot. The copy is not added to any ItemManager,
            // and this item is left unchanged.
            m_Pos = m_GO.transform.localPosition;
            ItemBase A = _Model.CreateItem(m_GO.transform.parent.gameObject, m_Pos, m_Column, ModelType.Zero);
            A.gameObject.SetActive(true);
            return A;
        }

        //-----------------------------------------------------------------------//
        public virtual ItemBase CopyToPositiv(ModelBase _model)
        {
            // Same steps as CopyToZero, but the new item is positive, so its value comes from the
            // column instead of being 0.
            m_Pos = m_GO.transform.localPosition;
            ItemBase A = _model.CreateItem(m_GO.transform.parent.gameObject, m_Pos, m_Column, ModelType.Positiv);
            A.gameObject.SetActive(true);
            return A;
        }

        //-----------------------------------------------------------------------//
        public virtual void FX_BasketMove(float Dx)
        {
        }

        //-----------------------------------------------------------------------//
        public virtual void FX_Shake(float t)
        {
            Vector3 Angles = Vector3.zero;
            // Two sine waves multiply into a wobble within -1..1. Cubing keeps the sign but
            // flattens small values, and the factor 15 limits the angle to ±15 degrees; at t = 0
            // the angle is 0. The x and y rotations are reset to 0.
            Angles.z = Mathf.Sin(t * 20.0f) * Mathf.Sin(t * 3.0f);
            Angles.z = 15.0f * Angles.z * Angles.z * Angles.z;
            m_GO.transform.eulerAngles = Angles;
        }

        //-----------------------------------------------------------------------//
        public virtual void SendToBasket()
        {
            if (m_AlreadyClicked) return;
            m_AlreadyClicked = true;

            // Enlarges x and y by 1.5 only while x is below 1.5: a scale of 1 becomes 1.5, and a
            // scale of 1.5 stays as it is. z is kept.
            if (transform.localScale.x < 1.5f)
            {
                transform.localScale = new Vector3(transform.localScale.x * 1.5f, transform.localScale.y * 1.5f,
                    transform.localScale.z);
            }

            // The counter is chosen by this item's model name, and its unknown count for the
            // column is raised before the move action is queued.
            BkCounter C = BkCounterMgr.Inst.GetCounter(GetModelName());
            ActionGoToCounter A = new ActionGoToCounter(this, C, m_ApplyCount, 1);
            C.AddNbUnknown(1, m_Column);
            BkBasket.Inst.MActionManager.Add(A);
        }

        //-----------------------------------------------------------------------//
        public virtual void ThrowIt(Vector2 VMin, Vector2 VMax)
        {
            // Physics is enabled first so the body is not kinematic when velocity is set; the
            // rigidbody is fetched here if Start has not stored it yet.
            ActivatePhysic(true);
            if (m_Rigidbody == null)
            {
                m_Rigidbody = GetComponent<Rigidbody>();
            }

            // x and y are drawn with UnityEngine.Random.Range; z is 0, so the throw stays in the
            // XY plane, and gravity is switched on afterwards.
            m_Rigidbody.velocity = new Vector3(UnityEngine.Random.Range(VMin.x, VMax.x - VMin.x),
                UnityEngine.Random.Range(VMin.y, VMax.y - VMin.y), 0);

            m_Rigidbody.useGravity = true;
        }

        //-----------------------------------------------------------------------//
        //-----------------------------------------------------------------------//
        //-----------------------------------------------------------------------//
    }
}
