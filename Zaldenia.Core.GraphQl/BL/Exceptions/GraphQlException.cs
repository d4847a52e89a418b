/*
 * Exception carrying the GraphQL errors returned for a request together with the input that
 * produced them, so handlers can inspect both.
 */
using Zaldenia.Core.GraphQl.BL.Helpers;

namespace Zaldenia.Core.GraphQl.BL.Exceptions;
/// <summary>
///     https://spec.graphql.org/June2018/#sec-Errors
/// </summary>

public class GraphQlException : Exception
{
    public Error[] Errors { get; }
    public IGraphQLInput Input { get; }

    public GraphQlException(string message, Error[] errors, IGraphQLInput input)
        : base(message)
    {
        Errors = errors;
        Input = input;
    }
}
