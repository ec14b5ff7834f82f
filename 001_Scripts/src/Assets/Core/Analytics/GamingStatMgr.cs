using UnityEngine;

using TalreLin.BigNumbers.App;

using VALROVIA;
using VALROVIA.Helper;

namespace TalreLin.BigNumbers.Analytics
{
    /// <summary>
    /// Lazily created singleton on its own GameObject, which survives scene loads.
    /// </summary>
    public class GamingStatsMgr : MonoBehaviour
    {
        private static GamingStatsMgr m_Instance;

        private StatisticService m_StatisticsService;

        private GamingStatsMgr()
        {
        }
        static void Instantiate()
        {
            GameObject l_GoAnalytics = new GameObject("gamingStatsMgr");
            // Without this, the object would be destroyed by the next scene load, and the
            // following GetInstance would build a new manager and init every service again.
            DontDestroyOnLoad(l_GoAnalytics);
            m_Instance = l_GoAnalytics.AddComponent<GamingStatsMgr>();

            // Create and init the statistic services. No need to store a reference as they are reachable by the GamingStatsMgr.
            // Statistics should be inited after the creation, so the Statistics having UnityEngine dependencies can access to it.
            m_Instance.m_StatisticsService = InstantiateStatisticsService();
            m_Instance.m_StatisticsService.Init();
        }

        /// <summary>
        /// Outside the editor the &amp;&amp; short-circuits, so ProfileContextManager is never read
        /// and the composite stays empty. Every notification is then dropped.
        /// </summary>
        static StatisticService InstantiateStatisticsService()
        {
            // A Composite Statistic Service will notify all other Statistics
            CompositeStatisticsService compositeStatisticsService = new CompositeStatisticsService();

            // Dummy must be loaded in the editor
            if (Application.isEditor && ProfileContextManager.Instance.m_AnalyticsMgr.m_ShowDummyAnalytics)
                compositeStatisticsService.AddStatisticsService(new DummyStatisticsService());

            return compositeStatisticsService;
        }

        /// <summary>
        /// Unity's == also reports a destroyed component as null, so a destroyed manager is rebuilt
        /// here.
        /// </summary>
        public static GamingStatsMgr GetInstance()
        {
            if (m_Instance == null)
            {
                Instantiate();

            }

            return m_Instance;
        }

        public void NotifyGamePlay()
        {
            m_StatisticsService.NotifyGamePlay();
        }

        public void LogCustomValue(string _Name, string _Group, float _Value)
        {
            m_StatisticsService.NotifyCustomMetricValue(_Name, _Group, _Value);
        }

        public void LogCustom(string _Name, string _Group)
        {
            m_StatisticsService.NotifyCustomMetric(_Name, _Group);
        }

        public void LogBuyEvent(string currency, int amount, string itemId)
        {
            m_StatisticsService.NotifyBuyEvent(currency, amount, itemId);
        }
    }

}
