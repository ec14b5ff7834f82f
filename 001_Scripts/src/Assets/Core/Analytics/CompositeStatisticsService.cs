/*
 * Sends every statistics notification to a list of child services, so callers talk to one
 * StatisticService while several backends receive each event. Children are added with
 * AddStatisticsService. Each call passes its arguments unchanged to every child, in the order the
 * children were added. GamingStatsMgr builds one of these, adds its children, then calls Init once
 * before any event is sent.
 */
using UnityEngine;
using System.Collections.Generic;
using VALROVIA.Helper;
using VALROVIA;

namespace TalreLin.BigNumbers.Analytics
{
    public class CompositeStatisticsService : StatisticService
    {

        /// <summary>
        /// An empty list is allowed, and every notify call then does nothing. A service added twice
        /// receives each event twice.
        /// </summary>
        private List<StatisticService> m_Statistics = new List<StatisticService>();

        public CompositeStatisticsService()
        {

        }

        public void AddStatisticsService(StatisticService ss)
        {
            m_Statistics.Add(ss);
        }

        public void Init()
        {
            foreach (var ss in m_Statistics)
            {
                ss.Init();
            }
        }

        public void NotifyGamePlay()
        {
            foreach (var ss in m_Statistics)
            {
                ss.NotifyGamePlay();
            }
        }

        public void NotifyGameQuit()
        {
            foreach (var ss in m_Statistics)
            {
                ss.NotifyGameQuit();
            }
        }

        public void NotifyCustomMetric(string _Metric, string _Group)
        {
            foreach (var ss in m_Statistics)
            {
                ss.NotifyCustomMetric(_Metric, _Group);
            }
        }

        public void NotifyCustomMetricValue(string _Metric, string _Group, float _Value)
        {
            foreach (var ss in m_Statistics)
            {
                ss.NotifyCustomMetricValue(_Metric, _Group, _Value);
            }
        }

        public void NotifyBuyEvent(string currency, int amount, string itemId)
        {

            foreach (var ss in m_Statistics)
            {
                ss.NotifyBuyEvent(currency, amount, itemId);
            }
        }
    }
}
