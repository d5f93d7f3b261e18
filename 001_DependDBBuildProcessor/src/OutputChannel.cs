/*
 * Lets plugin parts report progress through a log4net logger. Each method prefixes the message
 * with the part's type and name and writes it at the matching level.
 */
using DependDB.BuildProcessor.Base;
using log4net;

namespace DependDB.BuildProcessor
{
    public class OutputChannel : IOutputChannel
    {
        public OutputChannel(ILog log)
        {
            _log = log;
        }

        public void Info(IPart part, string message)
        {
            // A part whose Type prints as Gen and whose Name is Cycles produces "in Gen 'Cycles':
            // message"; Warn and Error use the same shape.
            _log.Info(string.Format("in {0} '{1}': {2}",
                                    part.Type,
                                    part.Name,
                                    message));
        }

        public void Warn(IPart part, string message)
        {
            _log.Warn(string.Format("in {0} '{1}': {2}",
                                    part.Type,
                                    part.Name,
                                    message));
        }

        public void Error(IPart part, string message)
        {
            _log.Error(string.Format("in {0} '{1}': {2}",
                                     part.Type,
                                     part.Name,
                                     message));
        }

        private readonly ILog _log;
    }
}
