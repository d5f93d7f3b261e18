/*
 * Receives info, warning and error messages, each tagged with the part that reports it.
 */
namespace DependDB.BuildProcessor.Base
{
    public interface IOutputChannel
    {
        void Info(IPart part, string message);
        void Warn(IPart part, string message);
        void Error(IPart part, string message);
    }
}
