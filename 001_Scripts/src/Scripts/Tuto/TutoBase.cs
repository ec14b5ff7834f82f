using UnityEngine;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Utilities;

using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Core.UI;
using TalreLin.BigNumbers.Core.Progression;


/// <summary>
/// Base des Tutos : permet de gerer le lancement, et l'etablissement de la sequence d'actions pour guider le joueur.
/// 
/// 
/// </summary>
public class TutoBase : MonoBehaviour
{
    // set by TutoManager
    public GameObject m_Hand;  // la main a animer pour guider l'action...

    // Base class
    protected ActionManager MActManager = new ActionManager();
    public float m_TimeToWait = 10f;
    public float m_TimeRepeat = 2f;

    protected float m_Timer = 0;
    protected float m_TimeStamp;
    public static int m_NbClic = 0; // Careful static !
    public float m_LastClicTime;

    public bool isLaunched;

    /// <summary>
    /// La classe est propre au tuto, donc c'est bon de la declarer dans la classe.
    /// </summary>
    public class Logic : PersistantData_Base
    {
        public bool m_IsUnderstood;
    }

    public Logic m_PersitantData = new Logic();

    //---- Methods -------------------------------------------------------------
    private void Start()
    {
        m_Hand = TutoManager.Instance.m_Hand;
        MActManager.Start();
        m_TimeStamp = Time.time;
        m_Timer = m_TimeToWait;

        TutoManager.Instance.Register(this);
    }

    /// <summary>
    /// The hand is shown only while fewer than 2 clicks are counted for all tutos, the wait has
    /// elapsed, IsLaunchable holds and more than 8 s passed since the last click or launch.
    /// </summary>
    private void Update()
    {
        if (m_PersitantData.m_IsUnderstood || (ScTreasure.Inst != null && ScTreasure.Inst.m_StartWithEditorParams) )
            return;

        MActManager.Update();
        //--- Au bout de 2 clic, c'est compris :)        
        if (m_NbClic < 2)
        {
            if (!IsLaunchable())
                ResetLastClicTime(); // A chaque fois qu'on est tuto on actualise l'heure du dernier clic (evite de faire overflowé la main about billes)

            var l_TimeSinceLastAction = Time.time - m_LastClicTime;

            // Example: the first launch comes no sooner than m_TimeToWait (10 s) after Start;
            // after a reset the wait is m_TimeRepeat (2 s), but the 8 s gap still applies.
            if ((Time.time - m_TimeStamp > m_Timer) && IsLaunchable() && l_TimeSinceLastAction > 8)
            {
                m_Hand.gameObject.SetActive(true);

                m_LastClicTime = Time.time;
                // Makes the base IsLaunchable false until the sequence's last step clears it, so
                // the sequence is not queued twice.
                isLaunched = true;

                MActManager.Add(ComputeAction());
            }

        }
    }

    public virtual ActionBase ComputeAction()
    {
        return null;
    }

    public virtual bool IsLaunchable()
    {
        if (m_PersitantData.m_IsUnderstood || (ScTreasure.Inst != null && ScTreasure.Inst.m_StartWithEditorParams))
            return false;
        return !isLaunched;
    }

    /// <summary>
    /// Restarts both clocks: the next launch needs m_TimeRepeat elapsed and more than 8 s from now.
    /// </summary>
    public void ResetLastClicTime()
    {
        m_LastClicTime = Time.time;
        m_Timer = m_TimeRepeat;
        m_TimeStamp = Time.time;
    }

    public bool GetUnderstood()
    {
        return m_PersitantData.m_IsUnderstood;
    }

    /// <summary>
    /// Once true the flag is final. Calling with false before that only restarts the timers.
    /// </summary>
    public void SetUnderstood(bool b)
    {
        if (m_PersitantData.m_IsUnderstood)
        {
            // Tuto should never unset this string
            return;
        }

        m_PersitantData.m_IsUnderstood = b;

        ResetLastClicTime();
        if (m_PersitantData.m_IsUnderstood)
        {
            m_Hand.gameObject.SetActive(false);
        }
    }
}
