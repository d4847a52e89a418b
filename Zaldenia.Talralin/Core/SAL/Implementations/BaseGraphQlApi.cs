/*
 * Base of the GraphQL APIs. Query sends a named query or mutation through the client and unwraps
 * the Response, returning Result on success or throwing. Arguments turns an anonymous object into
 * the argument text, with camelCase names and null properties left out. Literal writes each value
 * and recurses into lists and nested objects.
 */
using System.Collections;
using System.Globalization;
using Newtonsoft.Json;
using Zaldenia.Core.GraphQl.BL.Helpers;
using Zaldenia.Core.GraphQl.SAL;
using Zaldenia.Core.GraphQl.SAL.Response;

namespace Zaldenia.Talralin.Core.SAL.Implementations;

/// <summary>Base of the app's GraphQL APIs: a query or mutation on the Talralin server through the GraphQl module's client.</summary>
public abstract class BaseGraphQlApi(IGraphQLClient client)
{
    protected async Task<T> Query<T>(string name, string parameters = null, bool isMutation = false)
    {
        var response = await client.ExecuteQuery<Response<T>, T>(new GraphQLInput { QueryName = name, Parameters = parameters, IsMutation = isMutation });
        // On failure the response's own exception is thrown; when it has none, the message is
        // wrapped in an InvalidOperationException.
        return response.Success ? response.Result : throw response.Exception ?? new InvalidOperationException(response.Message);
    }

    protected Task<T> Mutate<T>(string name, string parameters) => Query<T>(name, parameters, true);

    /// <summary>Arguments as GraphQL writes them: name: value, with null values left out.</summary>
    protected static string Arguments(object arguments) =>
        string.Join(", ", arguments.GetType().GetProperties()
            .Select(p => (p.Name, Value: p.GetValue(arguments)))
            .Where(a => a.Value != null)
            .Select(a => char.ToLowerInvariant(a.Name[0]) + a.Name[1..] + ": " + Literal(a.Value)));

    /// <summary>
    /// Order matters here. String is matched before IEnumerable, and Enum before IFormattable;
    /// otherwise a string would be written as a list of chars and an enum as a number. For example,
    /// new { Skip = 0, Take = 25, Type = FetchType.All } gives skip: 0, take: 25, type: ALL.
    /// </summary>
    private static string Literal(object value) => value switch
    {
        string or Guid => JsonConvert.SerializeObject(value.ToString()),
        DateTime date => JsonConvert.SerializeObject(date.ToString("o", CultureInfo.InvariantCulture)),
        bool flag => flag ? "true" : "false",
        Enum => value.ToString().ToUpperInvariant(),
        IFormattable number => number.ToString(null, CultureInfo.InvariantCulture),
        IEnumerable items => "[" + string.Join(", ", items.Cast<object>().Select(Literal)) + "]",
        _ => "{ " + Arguments(value) + " }"
    };
}
