/*
 * Exposes a nullable AccountResponse as Data, alongside a separate HasData flag.
 */
using Zaldenia.Talralin.Server.SAL.Responses;

namespace Zaldenia.Talralin.Core.Services.Contracts;

public interface IAccountDataContainer
{
    AccountResponse? Data { get; }

    bool HasData { get; }
}
