using System;

namespace Zaldenia.Core.Base.BL.Exceptions
{
    /// <summary>
    /// Exception of no permission
    /// </summary>
    public class NoPermissionException : Exception
    {
        /// <summary>
        /// Carries no message or inner exception; the type alone signals the failure.
        /// </summary>
        public NoPermissionException()
        {
        }
    }
}
