/*
 * Response formats; Xml selects xml/ query paths, and every other value selects json/.
 */
namespace DependDB.HealthMonitor.Configuration.Queries
{
    public enum ResultType
    {
        Xml,
        Json
    }
}
