// Stand-in for OpenPop.NET's POP3 exceptions (no registry serves it), written from DependDB's callers:
// thrown by Pop3Client.Authenticate when the server refuses the user name or password.
using System;

namespace OpenPop.Pop3.Exceptions
{
    public class InvalidLoginException : Exception
    {
        public InvalidLoginException(Exception innerException)
            : base("The POP3 server refused the login: " + innerException.Message, innerException)
        {
        }
    }
}
