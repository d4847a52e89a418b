/*
 * Exception type, optionally built with a message and the exception that caused it.
 */
namespace Zaldenia.Core.RestApi.BL.Exceptions;

public class NoInternetException : Exception
{
    public NoInternetException()
    {
    }

    public NoInternetException(string message, Exception inner) : base(message, inner)
    {
    }
}
