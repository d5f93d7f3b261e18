// Stand-in for OpenPop.NET's POP3 exceptions (no registry serves it): holds the namespace
// OpenPop.Pop3.Exceptions that 004's PopDataProvider imports. Nothing throws it; a refused login
// fails with MailKit's AuthenticationException.
using System;

namespace OpenPop.Pop3.Exceptions
{
    public class InvalidLoginException : Exception
    {
    }
}
