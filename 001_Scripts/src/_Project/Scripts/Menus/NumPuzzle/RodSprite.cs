/*
 * Draws a number rod from sprites: the value picks a rod sprite and a colour, a tens overlay marks
 * values above 10, and a power sprite shows a power of ten from 1 to 3. The properties route
 * through SetValue, SetPow and SetAlpha, which clamp the input and update the renderers, and
 * OnValidate reapplies all three in the editor. As an IConfigurable it accepts NumConfig or
 * RodConfig and writes back a RodConfig.
 */
using System.Collections.Generic;
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Utilities.Configurable;
using UnityEngine;

namespace TalreLin.BigNumbers.Menus.Common
{
    public class RodSprite : MonoBehaviour, IConfigurable
    {
        [SerializeField] private bool               m_SquareHead;
        [SerializeField] private int                m_TenPow;
        [SerializeField] private int                m_Value;
        [SerializeField] private SpriteRenderer     m_RodSpriteRenderer;
        [SerializeField] private SpriteRenderer     m_Rod10SpriteRenderer;
        [SerializeField] private SpriteRenderer     m_PowSpriteRenderer;
        [SerializeField] private float              m_Alpha = 1.0f;

        /// <summary>
        /// m_LRodSprite, m_LRodSprite2 and m_LColor are indexed by (value - 1) % 10, so each needs
        /// ten entries; m_LPowSprite is indexed by power minus one, so it needs three.
        /// </summary>
        [SerializeField]     private List<Sprite> m_LRodSprite  = new List<Sprite>();
        [SerializeField]     private List<Sprite> m_LRodSprite2 = new List<Sprite>();
        [SerializeField]     private List<Sprite> m_LPowSprite  = new List<Sprite>();
        [SerializeField]     private List<Color> m_LColor;


        public int Value
        {
            set { SetValue(value); }
            get { return m_Value; }
        }

        public bool SquareHead
        {
            set
            {
                m_SquareHead = value;
                // Reapplies the value so the sprite switches between the two rod lists.
                SetValue(m_Value);
            }
            get { return m_SquareHead; }
        }

        public int TenPow
        {
            set { SetPow(value); }
            get { return m_TenPow; }
        }

        public float Alpha
        {
            set { SetAlpha(value); }
            get { return m_Alpha; }
        }

        private void SetPow(int _val)
        {
            // Powers are clamped to 0..3; zero clears the sprite, and 1 to 3 pick entries 0 to 2.
            m_TenPow = Mathf.Clamp(_val, 0, 3);
            
            if (m_TenPow == 0)
            {
                // Remove pow sprite
                m_PowSpriteRenderer.sprite = null;
                return;
            }
            
            m_PowSpriteRenderer.sprite = m_LPowSprite[m_TenPow - 1];
        }

        private void SetValue(int _val)
        {
            // value should be at least 1
            m_Value = Mathf.Max(1, _val);
            
            // Without a tens renderer, only the stored value changes; sprites, flame position and
            // colour stay as they were.
            if(m_Rod10SpriteRenderer == null) return;

            m_Rod10SpriteRenderer.gameObject.SetActive(_val > 10);

            // Example: value 13 gives nuance 2, so the third sprite and colour are used and the
            // tens overlay is shown.
            int nuance = (m_Value - 1) % 10;
            if (m_SquareHead)
            {
                m_RodSpriteRenderer.sprite = m_LRodSprite[nuance];
            }
            else
            {
                m_RodSpriteRenderer.sprite = m_LRodSprite2[nuance];
            }

            ComputeFlammePos();
            ComputePowColor();
        }

        private void ComputeFlammePos()
        {
            // Height follows the value, y = value * 0.5 + 0.2, e.g. 2.2 for value 4; a square head
            // fixes it at 0.7.
            int pow = m_Value;
            if(m_SquareHead) pow = 1;
            
            m_PowSpriteRenderer.transform.localPosition = new Vector3(0, pow*0.5f + 0.2f, 0);
        }
        
        private void ComputePowColor()
        {
            Color col = m_LColor[(m_Value-1)%10];
            // Keeps the power sprite's current alpha so the colour change does not alter its
            // opacity.
            col.a                      = m_PowSpriteRenderer.color.a;
            m_PowSpriteRenderer.color = col;
        }

        private void SetAlpha(float _alpha)
        {
            m_Alpha = Mathf.Clamp(_alpha, 0.0f, 1.0f);

            Color col = m_RodSpriteRenderer.color;
            col.a                     = _alpha;
            m_RodSpriteRenderer.color = col;
            if (m_Rod10SpriteRenderer != null) m_Rod10SpriteRenderer.color = col;

            // The power sprite is always set fully opaque, whatever alpha the rod gets.
            col                    = m_PowSpriteRenderer.color;
            col.a                  = 1.0f;
            m_PowSpriteRenderer.color = col;
        }

        private void OnValidate()
        {
            SetValue(m_Value);
            SetPow(m_TenPow);
            SetAlpha(m_Alpha);
        }

        public bool CanConfig(IConfig _conf)
        {
            return _conf is NumConfig || _conf is RodConfig;
        }

        public void Configure(IConfig _config)
        {
            if (_config is NumConfig)
            {
                ConfigureFromNumCf(_config as NumConfig);
            }

            if (_config is RodConfig)
            {
                ConfigureFromRodCf(_config as RodConfig);
            }
        }

        private void ConfigureFromNumCf(NumConfig _conf)
        {
            var conf = _conf;

            Value                       = conf.Value;
            TenPow                      = conf.TenPower;
            transform.position = _conf.Position;
        }

        private void ConfigureFromRodCf(RodConfig _conf)
        {
            var conf = _conf;

            Value                       = conf.Value;
            TenPow                      = conf.TenPow;
            Alpha                       = conf.Alpha;
            transform.position = _conf.Position;

            // Set last, which reruns SetValue, so the rod sprite matches the configured head
            // shape.
            SquareHead = _conf.SquareHead;
        }

        /// <summary>
        /// Only value, power and alpha are copied; position, prefab, root and head shape keep the
        /// RodConfig defaults.
        /// </summary>
        public IConfig GetConfig() { return new RodConfig {Value = m_Value, TenPow = m_TenPow, Alpha = m_Alpha}; }
    }
}
