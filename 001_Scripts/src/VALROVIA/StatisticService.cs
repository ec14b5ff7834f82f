/*
 * Analytics hooks: start-up, play and quit notices, custom metrics with or without a value, and
 * purchases.
 */
namespace VALROVIA
{
    public interface StatisticService
    {
        void Init();

        void NotifyGamePlay();

        void NotifyGameQuit();

        void NotifyCustomMetric(string _Metric, string _Group);

        void NotifyCustomMetricValue(string _Metric, string _Group, float _Value);

        void NotifyBuyEvent(string currency, int amount, string itemId);
    }
}
