using System.IO;

namespace DependDB.Xml.PackageMerger
{
    /// <summary>
    /// Holds the parsed command-line options as a process-wide singleton, filled by the option
    /// callbacks in Main before any of the values are read.
    /// </summary>
    public sealed class CommandLineArguments
    {
        private static readonly object s_syncRoot = new object();
        /// <summary>
        /// Volatile so the unlocked null check in Instance cannot see a reference to a partly
        /// constructed object.
        /// </summary>
        private static volatile CommandLineArguments s_instance;

        /// <summary>
        /// Gets the singleton instance of this class.
        /// </summary>
        /// <value>The instance.</value>
        public static CommandLineArguments Instance
        {
            get
            {
                if (s_instance == null)
                {
                    lock (s_syncRoot)
                    {
                        // Checked again under the lock because another thread may have created the
                        // instance after the first check.
                        if (s_instance == null) { s_instance = new CommandLineArguments(); }
                    }
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Resets the singleton instance of this class.
        /// </summary>
        public static void Reset()
        {
            // The next Instance access creates a fresh object with all properties back at null and
            // false.
            s_instance = null;
        }

        /// <summary>
        /// Gets or sets the directory to read input from.
        /// </summary>
        /// <value>The input directory.</value>
        public DirectoryInfo InDir { get; set; }

        /// <summary>
        /// Gets or sets the directory to write output information into.
        /// </summary>
        /// <value>The output directory.</value>
        public DirectoryInfo OutDir { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show a help message.
        /// </summary>
        /// <value><c>true</c> if help ; otherwise, <c>false</c>.</value>
        public bool Help { get; set; }
    }
}
