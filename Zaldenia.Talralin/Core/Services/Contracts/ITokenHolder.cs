/*
 * Holds the auth token. It can fetch the token asynchronously, clear it, test expiry and fill it
 * from a TokenResponse. It also returns a string dictionary, optionally given extra values.
 */
using Zaldenia.Talralin.Core.SAL.Responses;

namespace Zaldenia.Talralin.Core.Services.Contracts;

public interface ITokenHolder
{
    Task<string> FetchToken();

    void ClearToken();

    bool IsExpired();

    void ParseTokenResponse(TokenResponse response);

    Dictionary<string, string> GetAppCenterInfo(Dictionary<string, string>? extraValues = null);
}
