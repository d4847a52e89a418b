/*
 * Batches several GraphQLInput operations into one request. Each Register call appends a
 * QueryRegistration holding the input and its expected return type. The combined QueryName and
 * Parameters join the parts with "$", and Execute hands the whole batch to an IGraphQLClient. The
 * generic Register overloads return the Query for chaining. The non-generic overloads return the
 * registration, so that WithCallBack can set a typed callback and then return to the Query.
 */
using Zaldenia.Core.ApiBase.BL;
using Zaldenia.Core.ApiBase.BL.Contracts;
using Zaldenia.Core.GraphQl.SAL;
using Zaldenia.Core.GraphQl.SAL.Response;

namespace Zaldenia.Core.GraphQl.BL.Helpers;

public class Query : IGraphQLInput
{
    private const string DollarSign = "$";

    public Dictionary<string, string> Headers { get; set; } = new ();

    public bool WarningIsError { get; set; } = true;

    internal List<QueryRegistration> Queries { get; } = new ();

    public Query() { }

    public Query(CacheSettings cacheSettings)
        => CacheSettings = cacheSettings;

    public static Query Create() => new Query();
    public static Query Create(CacheSettings cacheSettings) => new Query(cacheSettings);

    /// <summary>
    /// The batch counts as a mutation if any one of its registrations is a mutation.
    /// </summary>
    public bool IsMutation => Queries.Any(i => i.Input.IsMutation);
    /// <summary>
    /// Example: the queries "users" and "orders" give the name "users$orders"; Parameters are
    /// joined the same way, and null entries become empty strings.
    /// </summary>
    public string QueryName => string.Join(DollarSign, Queries.Select(i => i.Input.QueryName));
    public string? Parameters => string.Join(DollarSign, Queries.Select(i => i.Input.Parameters));
    public bool RaiseDataChangedEvent { get; set; }
    bool IGraphQLInput.ShadowFetch => CacheSettings?.ShadowFetchEnabled ?? false;
    public CacheSettings? CacheSettings { get; set; }

    public QueryRegistration Register(GraphQLInput input)
    {
        // Uniqueness is checked on name and parameter text together, so the same query can be
        // registered again with different parameters.
        if (Queries.Any(q => q.Input.QueryName + q.Input.Parameters == input.QueryName + input.Parameters))
            throw new InvalidOperationException($"Query {input.QueryName + input.Parameters} is a duplicate");

        var q = new QueryRegistration
        {
            ReturnType = typeof(object),
            Parent = this,
            Input = input
        };
        Queries.Add(q);
        return q;
    }

    public Query Register<TResult>(GraphQLInput input)
    {
        var q = Register(input);
        q.ReturnType = typeof(TResult);
        return this;
    }

    public QueryRegistration Register(string query, string? parameters = null) =>
        Register(new GraphQLInput
        {
            QueryName = query,
            Parameters = parameters,
        });

    public Query Register<TResult>(string query, string? parameters = null) =>
        Register<TResult>(new GraphQLInput
        {
            QueryName = query,
            Parameters = parameters,
        });

    public async Task<QueryResponse?> Execute(object? client) =>
        await ((client as IGraphQLClient)?.ExecuteQuery(this) ?? Task.FromResult((QueryResponse?) null));

    public void OnDataChanged<TResult>(TResult result)
        where TResult : IResponse, new()
    {
        // Raises one event per part response, each named after that part's result type.
        if (result is QueryResponse response)
            response.Responses
                .ForEach(response =>
                {
                    GraphQl.InvokeDataChanged(new DataChangedEventArgs(response.ResultType.Name, this, response.result));
                });
    }

    public string Endpoint => QueryName;
}

public class QueryRegistration
{
    public Query Parent { get; internal set; }
    public Type ReturnType { get; internal set; }
    public GraphQLInput Input { get; internal set; }
    public Action<object?> Callback { get; private set; }

    public Query WithCallBack<TResult>(Action<TResult> callback)
    {
        ReturnType = typeof(TResult);
        // The untyped result is cast to TResult, so a result of any other type throws when the
        // callback runs.
        Callback = p => callback((TResult)p);
        return Parent;
    }
}
