/*
 * Describes one GraphQL operation to send: its name, parameter text, mutation flag, headers, cache
 * settings, and filters deciding which types or inline groups are included. ResultType, which is
 * set internally, drives ShadowFetch through ShadowFetchAttribute. It also names the type reported
 * by OnDataChanged, which falls back to the name of TResult when ResultType is null.
 */
using Zaldenia.Core.ApiBase.BL.Contracts;
using Zaldenia.Core.ApiBase.BL;
using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.SAL.Response;
using System.Reflection;

namespace Zaldenia.Core.GraphQl.BL.Helpers;

public class GraphQLInput : IGraphQLInput
{
    public string? QueryName { get; set; }
    public string? ResultName { get; set; }
    public string? Parameters { get; set; }
    public bool IsMutation { get; set; }
    public bool RetryCall { get; set; }
    public Func<Type, bool>? DoSkipType { get; set; }
    public string[]? AllowedInlineQueryGroups { get; set; }
    public bool RaiseDataChangedEvent { get; set; }
    public Dictionary<string, string> Headers { get; } = new ();

    internal Type? ResponseType { get; set; }
    internal Type? ResultType { get; set; }
    public bool ShadowFetch => ResultType?.GetCustomAttribute<ShadowFetchAttribute>() != null;
    public string Endpoint => QueryName;
    public CacheSettings? CacheSettings { get; set; }
    /// <summary>
    /// By default, every group is allowed.
    /// </summary>
    public Func<GraphQLInput, Type, string?, bool> IsGroupAllowed { get; set; } = (i, t, s) => true;

    public void OnDataChanged<TResult>(TResult result)
        where TResult : IResponse, new()
    {
        GraphQl.InvokeDataChanged(new DataChangedEventArgs(ResultType?.Name ?? typeof(TResult).Name, this, result));
    }
}
