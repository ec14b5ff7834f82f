/*
 * Touchable that closes the gate when released; its collider is enabled only while the gate is
 * open, so it catches touches only then.
 */
namespace TalreLin.BigNumbers.Menus.AgeGate.Scripts
{
    public class AgeGateLocker : Utilities.Touchable
    {
        public AgeGatePopUp m_AgeGate;

        private void Update()
        {
            GetComponent<UnityEngine.Collider>().enabled = m_AgeGate.IsOpened;
        }

        public override void OnTouchUp()
        {
            base.OnTouchUp();
            
            m_AgeGate.Reset();
        }
    }
}
