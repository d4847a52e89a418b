/*
 * Exception for a failed REST call that either wraps another exception, keeping its message, or
 * records status code, response content and action.
 */
using System.Net;

namespace Zaldenia.Core.RestApi.BL.Exceptions;

public class RestException : Exception
{
    public RestException(Exception parent) : base(parent.Message, parent)
    {
    }

    public RestException(HttpStatusCode statusCode, string content, string action)
    {
        StatusCode = statusCode;
        Content = content;
        Action = action;
    }

    /// <summary>
    /// Stays null when the exception was built by wrapping another one.
    /// </summary>
    public HttpStatusCode? StatusCode { get; }
    public string Content { get; }
    public string Action { get; }
}
