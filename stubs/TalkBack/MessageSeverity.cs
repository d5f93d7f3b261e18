// Stand-in for the TalkBack messaging library (no registry serves it). DependDB's callers spell the
// severities three ways (Verbose/Information, Debug/Info, ERROR/WARNING); the extra spellings are aliases
// of the same four values.
namespace TalkBack
{
    public enum MessageSeverity
    {
        Verbose = 0,
        Information = 1,
        Warning = 2,
        Error = 3,

        Debug = Verbose,
        Info = Information,
        WARNING = Warning,
        ERROR = Error
    }
}
