/*
 * Exception type that carries no message, data or inner exception.
 */
namespace Zaldenia.Core.RestApi.BL.Exceptions;

public class NoContentException : Exception
{
    public NoContentException()
    {
    }
}
