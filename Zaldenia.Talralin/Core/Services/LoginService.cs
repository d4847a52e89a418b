using MvvmCross;
using Zaldenia.Core;
using Zaldenia.Core.GraphQl.BL.Helpers;
using Zaldenia.Core.GraphQl.SAL;
using Zaldenia.Core.GraphQl.SAL.Response;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Platform;
using Zaldenia.Talralin.Core.DAL;
using Zaldenia.Talralin.Core.Services.Contracts;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Server.SAL.Responses;

namespace Zaldenia.Talralin.Core.Services;

/// <summary>
/// The signed-in member: the account that the server names, loaded at start, and the language the app shows.
/// Signing in itself is the server's part.
/// </summary>
public class LoginService(IGraphQLClient client) : IAccountDataContainer
{
    private string _deviceLanguageCode;

    public event EventHandler OnLanguageChange;

    public AccountResponse? Data { get; private set; }

    public bool HasData => Data != null;

    public LoginData LoginData { get; } = new();

    /// <summary>The member's language; before the account has loaded the device's, if the app has texts in it, else the app's default.</summary>
    public string LanguageCode => LoginData.LanguageCode ?? DeviceLanguageCode;

    /// <summary>
    /// Worked out once and cached: the device language when some translation has that code, else
    /// App's default. A null from the platform also gives the default.
    /// </summary>
    private string DeviceLanguageCode => _deviceLanguageCode ??= Mvx.IoCProvider.Resolve<IPlatformService>().GetDeviceLanguageCode() is { } device
        && Mvx.IoCProvider.Resolve<ITranslationService>().GetTranslations().Any(t => t.LanguageCode == device)
            ? device
            : ((App)Mvx.IoCProvider.Resolve<IZaldeniaApplication>()).DefaultLanguageCode;

    /// <summary>Loads the signed-in member's account; the app's texts follow the member's language.</summary>
    public async Task Load()
    {
        // A failed fetch throws and leaves Data and LoginData as they were.
        var response = await client.ExecuteQuery<Response<AccountResponse>, AccountResponse>(new GraphQLInput { QueryName = "fetchData" });
        if (!response.Success)
            throw response.Exception ?? new InvalidOperationException(response.Message);

        // Read before LoginData changes: until then LanguageCode is the device one, so the event
        // fires only when the member's language differs from what was shown.
        var previous = LanguageCode;
        Data = response.Result;
        LoginData.MemberId = Data.Member.Id;
        // Dutch gives nl, Frysian fy, and any other language en.
        LoginData.LanguageCode = Data.Member.Language switch
        {
            Server.Common.LanguageCode.Dutch => "nl",
            Server.Common.LanguageCode.Frysian => "fy",
            _ => "en"
        };

        if (LoginData.LanguageCode != previous)
            OnLanguageChange?.Invoke(this, EventArgs.Empty);
    }
}
