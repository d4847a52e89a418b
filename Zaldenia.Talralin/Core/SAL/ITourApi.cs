/*
 * Declares a single call, CanOpenTourPage for a shell id. It uses the same GenerateQueries setup
 * as IMemberApi, with BaseGraphQlApi and ITokenHolder as types.
 */
using System.Diagnostics.CodeAnalysis;
using Zaldenia.Talralin.Core.SAL.Implementations;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Talralin.Core.Services.Contracts;
using Zaldenia.Talralin.Server.Shared.SAL.Requests;

namespace Zaldenia.Talralin.Core.SAL;

[GenerateQueries(null, typeof(BaseGraphQlApi), typeof(ITokenHolder))]
public interface ITourApi
{
    Task<bool> CanOpenTourPage(Guid shellId);
}
