/*
 * Describes a GraphQL request input, including whether it is a mutation and its query name.
 */
using Zaldenia.Core.ApiBase.BL.Contracts;
using Zaldenia.Core.GraphQl.Common;

namespace Zaldenia.Core.GraphQl.BL.Helpers
{
    public interface IGraphQLInput : IInput
    {
        bool IsMutation { get; }

        string QueryName { get; }
        bool ShadowFetch { get; }
    }
}
