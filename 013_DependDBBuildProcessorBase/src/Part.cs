/*
 * Base for parts: it holds the name, gets its output channel through a MEF import, and forwards
 * error and warning messages to that channel.
 */
using System;
using System.ComponentModel.Composition;
using TalkBack;

namespace DependDB.BuildProcessor.Base
{
    public abstract class Part : IPart
    {
        public abstract string Type { get; }

        [Import(typeof(IOutputChannel))]
        protected IOutputChannel Out { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Messages of any other severity are dropped, and Out must already be imported.
        /// </summary>
        protected void OnMessage(Message message)
        {
            if (message.Severity == MessageSeverity.ERROR)
                Out.Error(this, message.Text);
            if (message.Severity == MessageSeverity.WARNING)
                Out.Warn(this, message.Text);
        }
    }
}
