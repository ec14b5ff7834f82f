/*
 * Acts as a statistics backend that sends events nowhere and only writes each one to the Unity
 * console through Logger, with a STATS prefix.
 */
using UnityEngine;
using VALROVIA;

namespace TalreLin.BigNumbers.Analytics
{
    public class DummyStatisticsService : StatisticService
    {
        protected Logger m_Logger = LogManager.getLogger(typeof(DummyStatisticsService));

        public DummyStatisticsService()
        {

        }

        public void Init()
        {
            Log("Using Dummy Statistics Service");
        }

        public void NotifyGamePlay()
        {
            Log("PlayGame");
        }

        public void NotifyGameQuit()
        {
            Log("QuitGame");
        }

        public void NotifyCustomMetric(string _Metric, string _Group)
        {
            Log("{0} : {1}", _Group, _Metric);
        }

        public void NotifyCustomMetricValue(string _Metric, string _Group, float _Value)
        {
            Log("{0} : {1} = {2}", _Group, _Metric, _Value);
        }

        public void NotifyBuyEvent(string currency, int amount, string itemId)
        {
            Log("Achat {0} : {1} for {2}", currency, amount, itemId);
        }

        /// <summary>
        /// The event text is formatted first and then passed as an argument, not as a format
        /// string, so braces inside metric or group names are not parsed again. Example:
        /// NotifyCustomMetric("Play", "Design") logs STATS: Design : Play.
        /// </summary>
        void Log(string _Message, params object[] _Args)
        {
            string l_Message = string.Format(_Message, _Args);
            m_Logger.Debug("STATS: {0}", l_Message);
        }
    }
}
