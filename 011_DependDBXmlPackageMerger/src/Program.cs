/*
 * Parses the command line into the shared CommandLineArguments singleton, then hands the input and
 * output directories to DependencyPackageMerger.Merge. Returns 0 after a merge and -1 on a parse
 * error, a help request, a missing input directory or any exception, logging each failure.
 */
using System;
using System.IO;

using log4net;
using log4net.Config;

using Mono.Options;
using DependDB.Xml.Merging;

namespace DependDB.Xml.PackageMerger
{
    class Program
    {
        private static readonly ILog s_log = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// Application entry method.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private static Int32 Main(String[] args)
        {
            // Loads log4net settings first so later error logging works.
            XmlConfigurator.Configure();
            CommandLineArguments cmdLineArgs = CommandLineArguments.Instance;
            // Each option callback writes straight into the singleton during Parse.
            OptionSet optionSet = new OptionSet(null)
                .Add("i=|input-directory=", "Input directory path.",
                               p => cmdLineArgs.InDir = new DirectoryInfo(p))
                .Add("o=|output-directory=", "Output directory path.",
                               p => cmdLineArgs.OutDir = new DirectoryInfo(p))
                .Add("h|?|help", "Show this message and exit.",
                               p => cmdLineArgs.Help = p != null);

            try
            {
                optionSet.Parse(args);
            }
            catch (OptionException oEx)
            {
                s_log.Error(oEx.Message);
                return -1;
            }

            // Help is checked before any directory use and also exits with -1.
            if (cmdLineArgs.Help)
            {
                optionSet.WriteOptionDescriptions(Console.Out);
                return -1;
            }

            // An omitted -i or -o leaves its directory null, so the exception is caught below.
            try
            {
                if (!cmdLineArgs.InDir.Exists)
                {
                    s_log.ErrorFormat("Invalid input directory '{0}'", cmdLineArgs.InDir);
                    return -1;
                }
                // Only the output directory is created on demand.
                if (!cmdLineArgs.OutDir.Exists) { cmdLineArgs.OutDir.Create(); }
                DependencyPackageMerger.Merge(cmdLineArgs.InDir, cmdLineArgs.OutDir);
                return 0;
            }
            catch (Exception ex)
            {
                s_log.Error("Error while merging", ex);
                return -1;
            }
        }
    }
}
