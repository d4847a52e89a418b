/*
 * The result of LoginService's fetchData query, which reads the member's Id and Language from
 * Member.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.BL.Contracts;
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Server.SAL.Responses;

/// <summary>The signed-in member's account.</summary>
public class AccountResponse : IQlEntity
{
    [Queryable] public Member Member { get; set; }
}
