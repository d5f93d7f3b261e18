/*
 * Contract for running queries step by step, then sending a report.
 */
namespace DependDB.HealthMonitor
{
    public interface IHealthMonitor
    {
        bool ExecuteNext();
        void SendReport();
    }
}
