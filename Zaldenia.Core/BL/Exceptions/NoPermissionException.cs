/*
 * Parameterless exception type for reporting a missing permission.
 */
using System;
namespace Zaldenia.Core.BL.Exceptions
{
	public class NoPermissionException : Exception
	{
        public NoPermissionException()
        {
        }
	}
}
