/*
 * Runs one build-processing pass as a console entry point and returns 0 on success or after
 * printing help, and 1 on any failure. Main loads the XML configuration, parses the command-line
 * options and merges both into BuildProcessorSettings, with command-line values winning. Run then
 * checks that the input paths exist and composes MEF plugins from the executable's assembly and
 * the ReportGenerators folder. It runs each configured report generator in configuration order,
 * bundles their reports into a DependencyPackage and hands that package to each configured sender.
 * Plugins are looked up by metadata name, given their configured parameters, and can log through
 * the exported message sender and output channel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using DependDB.BuildProcessor.Base;
using DependDB.BuildProcessor.Base.ReportGenerators;
using DependDB.BuildProcessor.Base.Senders;
using DependDB.BuildProcessor.Exceptions;
using DependDB.BuildProcessor.Parameterized;
using DependDB.Util;
using DependDB.Xml;
using DependDB.Xml.Builders;
using DependDB.Xml.BuildProcessorConfig;
using DependDB.Xml.Package;
using DependDB.Xml.Report;
using DependDB.Xml.Util;
using TalkBack;
using TalkBack.Brokers;
using TalkBack.Brokers.Delegate;
using BuildProcessorConfiguration = DependDB.Xml.BuildProcessorConfig.BuildProcessorConfiguration;
using ReportGenerator = DependDB.Xml.BuildProcessorConfig.ReportGenerator;
using Sender = DependDB.Xml.BuildProcessorConfig.Sender;
using Parameter = DependDB.Xml.BuildProcessorConfig.Parameter;
using Assembly = System.Reflection.Assembly;
using log4net;
using log4net.Config;
using Mono.Options;

namespace DependDB.BuildProcessor
{
    /// <summary>
    /// Instance state exists only for composition: the exports and import lists live on the Program
    /// object that Run composes into, while Main's setup work is static.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Wires both exported services to the shared static logger, so plugin messages and part
        /// output land in the same log as the host's own entries.
        /// </summary>
        private Program()
        {
            Sender = new DelegateMessageBroker(OnMessage);
            Out    = new OutputChannel(s_log);
        }

        /// <summary>
        /// Exported so that composed parts importing IMessageSender receive this broker, whose
        /// messages are routed to OnMessage.
        /// </summary>
        [Export(typeof(IMessageSender))]
        public IMessageSender Sender { get; private set; }

        [Export(typeof(IOutputChannel))]
        public IOutputChannel Out { get; private set; }

        /// <summary>
        /// Filled during ComposeMefParts. Lazy keeps each plugin uninstantiated until its Value is
        /// read, so only senders named in the configuration are created. The metadata Name is what
        /// configured sender entries are matched against.
        /// </summary>
        [ImportMany(typeof(ISender), AllowRecomposition = true)]
        private readonly IList<Lazy<ISender, IBuildProcessorPartMetadata>> _importedSenders = new List<Lazy<ISender, IBuildProcessorPartMetadata>>();
        /// <summary>
        /// Uses the same scheme for report generators, which ExecuteReportGenerators matches by
        /// metadata Name.
        /// </summary>
        [ImportMany(typeof(IReportGenerator), AllowRecomposition = true)]
        private readonly IList<Lazy<IReportGenerator, IBuildProcessorPartMetadata>> _importedTasks = new List<Lazy<IReportGenerator, IBuildProcessorPartMetadata>>();

        /// <summary>
        /// Translates broker messages to log4net levels: Verbose goes to Debug and every other
        /// listed severity goes to the level of the same name; any other severity value throws.
        /// </summary>
        private void OnMessage(Message message)
        {
            switch (message.Severity)
            {
                case MessageSeverity.Verbose:
                    s_log.Debug(message.Text);
                    break;
                case MessageSeverity.Information:
                    s_log.Info(message.Text);
                    break;
                case MessageSeverity.Warning:
                    s_log.Warn(message.Text);
                    break;
                case MessageSeverity.Error:
                    s_log.Error(message.Text);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The exit code is 0 after a normal run or when help was printed, and 1 after any failure;
        /// a failure is logged as fatal rather than thrown.
        /// </summary>
        private static int Main(string[] args)
        {
            string currentDirectoryBackup = Environment.CurrentDirectory;
            // Switches to the executable's folder so that the relative config.xml default and the
            // ReportGenerators folder resolve there. The caller's folder is kept to resolve a
            // given config path and to be restored afterwards.
            Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Loads the log4net setup from the application's configuration before the first s_log
            // call.
            XmlConfigurator.Configure();

            bool configFileGiven = false;
            string configFilePath = c_configFile;
            // The first argument is taken as the config path only if that file exists; otherwise
            // it is parsed as an ordinary option. A relative path is taken from the caller's folder.
            if (args.Length > 0 && File.Exists(Path.Combine(currentDirectoryBackup, args[0])))
            {
                configFilePath = Path.Combine(currentDirectoryBackup, args[0]);
                configFileGiven = true;
            }
            else
            {
                s_log.InfoFormat("No configuration file path was supplied. Using '{0}' as configuration instead!", c_configFile);
            }

            BuildProcessorConfiguration configuration;
            try
            {
                configuration = LoadConfiguration(configFilePath);
            }
            catch (Exception e)
            {
                s_log.Fatal("Error while loading the configuration file", e);
                return 1;
            }

            CommandLineArguments commandLineArguments;
            try
            {
                // When the first argument was consumed as the config path, it is skipped here. A
                // null result means help was printed, which counts as success.
                commandLineArguments = ParseCommandLineArgs(configFileGiven ? args.Skip(1) : args);
                if (commandLineArguments == null)
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                // The project name is taken from the configuration because the command-line value
                // could not be read; the raw arguments are logged alongside it.
                string message = string.Format("Error while parsing the command line arguments for project '{0}': '{1}'", configuration.Settings.ProjectName, args.Join(" "));
                s_log.Fatal(message, e);
                return 1;
            }

            BuildProcessorSettings settings;
            try
            {
                // Merging can fail with MissingSettingsValueException when a required value is
                // absent from both sources.
                settings = BuildSettings(configuration, commandLineArguments);
            }
            catch (Exception e)
            {
                string message = "Error while building the settings";
                s_log.Fatal(message, e);
                return 1;
            }

            try
            {
                // A fresh Program instance holds the MEF imports for this run; the configured
                // generator and sender lists come straight from the XML.
                new Program().Run(settings, configuration.ReportGenerators, configuration.Senders);
            }
            catch (Exception e)
            {
                string message = string.Format("Error while processing the project '{0}' on branch '{1}' version '{2}'",
                                               settings.ProjectName, settings.ProjectBranch, settings.ProjectVersion);

                s_log.Fatal(message, e);
                return 1;
            }
            finally
            {
                // Restores the caller's working directory whether Run succeeds or throws.
                Environment.CurrentDirectory = currentDirectoryBackup;
            }

            Environment.CurrentDirectory = currentDirectoryBackup;
            return 0;
        }

        /// <summary>
        /// The order matters: paths are checked before any plugin is loaded, and senders run only
        /// after every report generator has produced its report, since the package bundles all
        /// reports.
        /// </summary>
        private void Run(BuildProcessorSettings settings, IEnumerable<ReportGenerator> reportGenerators, IEnumerable<Sender> senders)
        {
            IEnumerable<FileInfo> projectAssemblyFiles            = ValidateProjectAssemblies(settings);
            IEnumerable<DirectoryInfo> referencedAssemblyPaths = ValidateReferencedAssemblyDirectories(settings);

            ComposeMefParts();

            IEnumerable<DependencyReport> reports = ExecuteReportGenerators(_importedTasks, reportGenerators, projectAssemblyFiles, referencedAssemblyPaths, settings.SourceDirectoryRoot);

            // The package carries the reports together with the notification addresses, and is
            // then resolved against the project's assemblies and source root.
            DependencyPackage package = BuildDependencyPackage(CreateProject(settings),
                                                               reports,
                                                               settings.ToEmailAddresses,
                                                               settings.CcEmailAddresses,
                                                               settings.ProjectAssemblyFiles,
                                                               settings.ReferencedAssemblyDirectories,
                                                               settings.SourceDirectoryRoot);

            ExecuteSenders(package, _importedSenders, senders);
        }
        
        /// <summary>
        /// Copies the merged settings into the serializable Project record; the URL template is
        /// stored as given, without filling in its placeholder.
        /// </summary>
        private Project CreateProject(BuildProcessorSettings settings)
        {
            // retentionTimeInDaysSpecified is set so that XmlSerializer emits retentionTimeInDays;
            // without the flag the value would be left out even when it is non-zero.
            var project = new Project
            {
                name                 = settings.ProjectName, 
                branch               = settings.ProjectBranch, 
                version              = settings.ProjectVersion, 
                retentionTimeInDays  = settings.RetentionTime,
                retentionTimeInDaysSpecified = true,
                sourceControlUrl     = settings.SourceControlUrlTemplate,
            };
            return project;
        }

        /// <summary>
        /// Each value is taken from the command line first, then from the configuration file. A
        /// string that is null, empty or only whitespace counts as missing, and a missing required
        /// value throws. For example, -n Core with a configured name Legacy gives ProjectName Core,
        /// while a blank -n "  " falls back to Legacy.
        /// </summary>
        private static BuildProcessorSettings BuildSettings(BuildProcessorConfiguration configuration, CommandLineArguments commandLineArguments)
        {
            var settings = new BuildProcessorSettings();

            if (!string.IsNullOrWhiteSpace(commandLineArguments.ProjectName))
            {
                settings.ProjectName = commandLineArguments.ProjectName;
            }
            else if (!string.IsNullOrWhiteSpace(configuration.Settings.ProjectName))
            {
                settings.ProjectName = configuration.Settings.ProjectName;
            }
            else
            {
                throw new MissingSettingsValueException("ProjectName");
            }

            if (!string.IsNullOrWhiteSpace(commandLineArguments.ProjectBranch))
            {
                settings.ProjectBranch = commandLineArguments.ProjectBranch;
            }
            else if (!string.IsNullOrWhiteSpace(configuration.Settings.ProjectBranch))
            {
                settings.ProjectBranch = configuration.Settings.ProjectBranch;
            }
            else
            {
                throw new MissingSettingsValueException("ProjectBranch");
            }

            if (!string.IsNullOrWhiteSpace(commandLineArguments.ProjectVersion))
            {
                settings.ProjectVersion = commandLineArguments.ProjectVersion;
            }
            else if (!string.IsNullOrWhiteSpace(configuration.Settings.ProjectVersion))
            {
                settings.ProjectVersion = configuration.Settings.ProjectVersion;
            }
            else
            {
                throw new MissingSettingsValueException("ProjectVersion");
            }

            // Retention has no missing case: without the option, the configuration value is used
            // as it is, even when that value is 0.
            if (commandLineArguments.RetentionTime != null)
            {
                settings.RetentionTime = commandLineArguments.RetentionTime.Value;
            }
            else
            {
                settings.RetentionTime = configuration.Settings.RetentionTime;
            }

            if (!string.IsNullOrWhiteSpace(commandLineArguments.SourceDirectoryRoot))
            {
                settings.SourceDirectoryRoot = commandLineArguments.SourceDirectoryRoot;
            }
            else if (!string.IsNullOrWhiteSpace(configuration.Settings.SourceDirectoryRoot))
            {
                settings.SourceDirectoryRoot = configuration.Settings.SourceDirectoryRoot;
            }
            else
            {
                throw new MissingSettingsValueException("SourceDirectoryRoot");
            }

            if (!string.IsNullOrWhiteSpace(commandLineArguments.SourceControlUrlTemplate))
            {
                settings.SourceControlUrlTemplate = commandLineArguments.SourceControlUrlTemplate;
            }
            else if (!string.IsNullOrWhiteSpace(configuration.Settings.SourceControlUrlTemplate))
            {
                settings.SourceControlUrlTemplate = configuration.Settings.SourceControlUrlTemplate;
            }
            else
            {
                throw new MissingSettingsValueException("SourceControlUrlTemplate");
            }

            // Lists are replaced as a whole, not merged: any command-line assembly wins over all
            // configured ones. Configured paths become FileInfo objects lazily, on each
            // enumeration.
            if (commandLineArguments.ProjectAssemblyFiles.Any())
            {
                settings.ProjectAssemblyFiles = commandLineArguments.ProjectAssemblyFiles;
            }
            else if (configuration.Settings.ProjectAssemblyFiles.Any())
            {
                settings.ProjectAssemblyFiles = configuration.Settings.ProjectAssemblyFiles.Select(paf => new FileInfo(paf));
            }
            else
            {
                throw new MissingSettingsValueException("ProjectAssemblyFiles");
            }

            // Referenced directories are optional: if neither source sets them, the empty sequence
            // from the settings constructor remains and no exception is thrown.
            if (commandLineArguments.ReferencedAssemblyDirectories.Any())
            {
                settings.ReferencedAssemblyDirectories = commandLineArguments.ReferencedAssemblyDirectories;
            }
            else if (configuration.Settings.ReferencedAssemblyDirectories.Any())
            {
                settings.ReferencedAssemblyDirectories = configuration.Settings.ReferencedAssemblyDirectories.Select(rad => new DirectoryInfo(rad));
            }

            // Notification addresses come only from the configuration: To becomes a one-element
            // list, and an absent Cc list becomes empty.
            settings.ToEmailAddresses = new[] { configuration.Settings.NotificationAddresses.To};
            string[] cc = configuration.Settings.NotificationAddresses.Cc ?? new string[0];
            settings.CcEmailAddresses = cc;

            return settings;
        }

        /// <summary>
        /// Throws DirectoryNotFoundException on the first missing directory and otherwise returns
        /// the same sequence; an empty sequence passes.
        /// </summary>
        private static IEnumerable<DirectoryInfo> ValidateReferencedAssemblyDirectories(BuildProcessorSettings settings)
        {
            foreach (DirectoryInfo referencedAssemblyDirectory in settings.ReferencedAssemblyDirectories.Where(referencedAssemblyDirectory => !referencedAssemblyDirectory.Exists))
            {
                throw new DirectoryNotFoundException(string.Format("The referenced assembly directory '{0}' was not found", referencedAssemblyDirectory.FullName));
            }

            return settings.ReferencedAssemblyDirectories;
        }

        /// <summary>
        /// Makes the same check for assemblies, reporting the first missing file's full path
        /// through FileNotFoundException.FileName.
        /// </summary>
        private static IEnumerable<FileInfo> ValidateProjectAssemblies(BuildProcessorSettings settings)
        {
            foreach (FileInfo projectAssembly in settings.ProjectAssemblyFiles.Where(projectAssembly => !projectAssembly.Exists))
            {
                throw new FileNotFoundException("The project assembly file was not found", projectAssembly.FullName);
            }

            return settings.ProjectAssemblyFiles;
        }

        /// <summary>
        /// Runs the configured generators in configuration order, each producing one report. The
        /// first failure stops the loop, so later generators never run and no partial list is
        /// returned.
        /// </summary>
        private static IEnumerable<DependencyReport> ExecuteReportGenerators(IList<Lazy<IReportGenerator, IBuildProcessorPartMetadata>> importedReportGenerators, IEnumerable<ReportGenerator> configuredReportGenerators, IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories, string projectRoot)
        {
            var reports = new List<DependencyReport>();

            foreach (ReportGenerator configuredTask in configuredReportGenerators)
            {
                // SingleOrDefault also throws InvalidOperationException if two imported generators
                // share the configured name; no match at all throws a plain Exception.
                Lazy<IReportGenerator, IBuildProcessorPartMetadata> reportGenerator = importedReportGenerators.SingleOrDefault(l => l.Metadata.Name == configuredTask.name);
                if (reportGenerator == null)
                {
                    throw new Exception(string.Format("The configured report generator '{0}' could not be found", configuredTask.name));
                }

                // Reading Value creates the plugin. The accessor is built and the configured
                // parameters are set before Execute, and Name is set to the configured name so
                // that errors identify the part.
                ParameterizedAccessor parameterizedAccessor = ParameterizedAccessorBuilder.ValidateAndBuildAccessor(reportGenerator.Value);

                IDictionary<string, object> parameters = BuildParameters(configuredTask.Items);

                parameterizedAccessor.SetParameters(parameters);
                reportGenerator.Value.Name = configuredTask.name;

                try
                {
                    s_log.InfoFormat("Starting report generator '{0}'...", configuredTask.name);
                    Stopwatch watch = Stopwatch.StartNew();
                    reports.Add(reportGenerator.Value.Execute(projectAssemblies, referencedAssemblyDirectories, projectRoot));
                    watch.Stop();
                    s_log.InfoFormat("Report generator '{0}' finished. (Took {1})", configuredTask.name, watch.Elapsed);
                }
                catch (Exception e)
                {
                    // Errors already wrapped as PartExecutionException are rethrown unchanged so
                    // they are not wrapped twice; anything else is wrapped together with the
                    // failing part.
                    if (e is PartExecutionException)
                    {
                        throw;
                    }

                    throw new PartExecutionException(reportGenerator.Value, e);
                }
            }

            return reports;
        }

        /// <summary>
        /// Mirrors ExecuteReportGenerators for senders: look up by name, set parameters, then call
        /// SendResults with the finished package, stopping at the first failure.
        /// </summary>
        private static void ExecuteSenders(DependencyPackage package, IList<Lazy<ISender, IBuildProcessorPartMetadata>> importedSenders, IEnumerable<Sender> configuredSenders)
        {
            foreach (Sender configuredSender in configuredSenders)
            {
                Lazy<ISender, IBuildProcessorPartMetadata> sender = importedSenders.SingleOrDefault(l => l.Metadata.Name == configuredSender.name);
                if (sender == null)
                {
                    throw new Exception(string.Format("The configured sender '{0}' could not be found", configuredSender.name));
                }

                ParameterizedAccessor parameterizedAccessor = ParameterizedAccessorBuilder.ValidateAndBuildAccessor(sender.Value);

                IDictionary<string, object> parameters = BuildParameters(configuredSender.Items);

                parameterizedAccessor.SetParameters(parameters);
                sender.Value.Name = configuredSender.name;

                try
                {
                    sender.Value.SendResults(package);
                }
                catch (Exception e)
                {
                    if (e is PartExecutionException)
                    {
                        throw;
                    }

                    throw new PartExecutionException(sender.Value, e);
                }
            }
        }

        /// <summary>
        /// Maps each configured parameter name to its value. ToDictionary throws ArgumentException
        /// if a name appears twice, and an empty list gives an empty dictionary.
        /// </summary>
        private static IDictionary<string, object> BuildParameters(IEnumerable<Parameter> parameterDefinitions)
        {
            return parameterDefinitions.ToDictionary(parameterDefinition => parameterDefinition.name, parameterDefinition => parameterDefinition.GetValue());
        }

        /// <summary>
        /// The relative ReportGenerators path resolves against the executable's folder set by Main.
        /// Composition is built from this assembly plus the *.dll files in that folder and fills
        /// this object's imports.
        /// </summary>
        private void ComposeMefParts()
        {
            if (!Directory.Exists("ReportGenerators"))
            {
                throw new DirectoryNotFoundException("The 'ReportGenerators' directory could not be found!");
            }

            var mef = Mef.NewComposition()
                .WithAssemblies(Assembly.GetExecutingAssembly())
                .WithDirectory("ReportGenerators", "*.dll");

            mef.Compose(this);
        }

        /// <summary>
        /// Returns null when help was requested, after writing the option list to the console, and
        /// turns Mono.Options parse errors into CommandLineArgumentException. Arguments that match
        /// no option are returned by Parse and ignored here.
        /// </summary>
        private static CommandLineArguments ParseCommandLineArgs(IEnumerable<string> args)
        {
            var options = new CommandLineArguments();
            OptionSet optionSet = BuildOptionSet(options);
            try
            {
                optionSet.Parse(args);
            }
            catch (OptionException e)
            {
                throw new CommandLineArgumentException("Invalid command line arguments", e);
            }

            if (options.Help)
            {
                optionSet.WriteOptionDescriptions(Console.Out);
                return null;
            }

            return options;
        }

        /// <summary>
        ///     Loads the build processor configuration from an XML file
        /// </summary>
        /// <param name="configPath">File path of the configuration XML file</param>
        /// <returns>The configuration</returns>
        private static BuildProcessorConfiguration LoadConfiguration(string configPath)
        {
            // A missing file is reported with its full path before any attempt to open it.
            if (!File.Exists(configPath))
            {
                throw new MissingConfigurationException(configPath);
            }

            BuildProcessorConfiguration configuration;

            using (FileStream fileStream = File.OpenRead(configPath))
            {
                // The validator passes schema validation messages to this callback, which logs
                // each one as a warning.
                configuration = SerializationHelper.DeserializeWithValidation<BuildProcessorConfiguration>(fileStream,
                                                                                                           SchemaType.BuildProcessorConfig,
                                                                                                           msg => s_log.WarnFormat("in XML schema: {0}", msg));
            }

            return configuration;
        }

        /// <summary>
        /// Each option has a short and a long name, both taking a value through the '=' suffix, and
        /// a callback that writes into the given CommandLineArguments; repeating an option
        /// overwrites the earlier value.
        /// </summary>
        private static OptionSet BuildOptionSet(CommandLineArguments cmdLineArgs)
        {
            var optionSet = new OptionSet(null);

            optionSet.Add("n=|project-name=", "project name", v =>
                {
                    cmdLineArgs.ProjectName = v;
                });

            optionSet.Add("b=|project-branch=", "project branch", v =>
                {
                    cmdLineArgs.ProjectBranch = v;
                });

            optionSet.Add("v=|project-version=", "project version", v =>
                {
                    cmdLineArgs.ProjectVersion = v;
                });

            optionSet.Add("t=|retention-time=", "the amount of days an old project version stays in the database after a new one has been inserted", v =>
                {
                    // A non-integer value makes int.Parse throw, which Main reports as a fatal
                    // argument error with exit code 1.
                    cmdLineArgs.RetentionTime = int.Parse(v);
                });

            optionSet.Add("r=|source-root=", "root directory of the source directory structure", v =>
                {
                    cmdLineArgs.SourceDirectoryRoot = v;
                });

            optionSet.Add("s=|source-control-template=", "source control url template (has to include a placeholder for the source file name in the following format: '{0}')", v =>
                {
                    cmdLineArgs.SourceControlUrlTemplate = v;
                });

            optionSet.Add("a=|project-assembly-files=", "project assembly files (file paths separated by commas)", v =>
                {
                    // Paths are split on commas only, so -a a.dll,b.dll gives two files. Relative
                    // paths resolve against the executable's folder, because Main has made it the
                    // working directory.
                    cmdLineArgs.ProjectAssemblyFiles = v.Split(',').Select(f => new FileInfo(f));
                });
            optionSet.Add("l=|referenced-assembly-dirs=", "referenced assembly directories (directory paths separated by commas)", v =>
                {
                    cmdLineArgs.ReferencedAssemblyDirectories = v.Split(',').Select(d => new DirectoryInfo(d));
                });

            // Without '=' this option is a flag; Mono.Options passes a non-null value when it is
            // given, so Help becomes true.
            optionSet.Add("h|?|help", "show this message and exit", v => 
                {
                    cmdLineArgs.Help = (v != null);
                });

            return optionSet;
        }

        /// <summary>
        /// Builds the XML package from the project, reports and addresses, and groups its
        /// dependencies by referenced item. It then returns the package produced by
        /// SourceLocator.Locate from the assembly files, reference directories and source root.
        /// </summary>
        private static DependencyPackage BuildDependencyPackage(Project project,
                                                                IEnumerable<DependencyReport> dependencyReports,
                                                                IEnumerable<string> toAddresses,
                                                                IEnumerable<string> ccAddresses,
                                                                IEnumerable<FileInfo> projectAssemblyFiles,
                                                                IEnumerable<DirectoryInfo> referencesPaths,
                                                                string projectRoot)
        {
            var builder = new DependencyPackageBuilder(project);

            builder.AddReports(dependencyReports);
            builder.AddToAddresses(toAddresses);
            builder.AddCcAddresses(ccAddresses);

            DependencyPackage package = builder.ToXml();

            package.GroupDependenciesByReferenced();

            return SourceLocator.SourceLocator.Locate(package, projectAssemblyFiles, referencesPaths, projectRoot);
        }

        /// <summary>
        /// The default configuration file name, resolved against the executable's folder once Main
        /// has changed the working directory.
        /// </summary>
        private const string c_configFile = "config.xml";
        /// <summary>
        /// Shared by the static Main helpers and by the instance services, so all output goes to
        /// one logger.
        /// </summary>
        private static readonly ILog s_log = LogManager.GetLogger(typeof(Program));
    }
}
