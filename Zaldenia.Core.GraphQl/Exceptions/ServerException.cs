/*
 * Plain exception type with only parameterless and message constructors.
 */
namespace Zaldenia.Core.GraphQl.Exceptions
{
    public class ServerException : Exception
    {
        public ServerException() { }

        public ServerException(string message)
            : base(message)
        { }
    }
}
