/*
 * Recipient kinds a notification address entry can be given.
 */
namespace DependDB.HealthMonitor.Configuration.Notification
{
    public enum EmailType
    {
        To,
        Cc
    }
}
