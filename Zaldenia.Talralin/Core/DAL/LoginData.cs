namespace Zaldenia.Talralin.Core.DAL;

/// <summary>Who is signed in, and the language the app shows them; empty before the account has loaded.</summary>
public class LoginData
{
    /// <summary>
    /// LoginService.Load fills both; they stay null until then.
    /// </summary>
    public string MemberId { get; set; }
    public string LanguageCode { get; set; }
}
