using Zaldenia.Core.SignalR;
using Zaldenia.Talralin.Core.Services;

namespace Zaldenia.Talralin.Core.ViewModels;

/// <summary>Loads the modules and the signed-in member's account, then connects to the hub.</summary>
public class SplashViewModel : Zaldenia.Core.ViewModels.SplashViewModel
{
    protected override async Task DoLoadData()
    {
        await GetService<LoginService>().Load();
        // ParticipateService maps its hub message when it is made (its texts in the member's language): before the hub connects
        GetService<ParticipateService>();
        // Connects last, after the login data and ParticipateService's message mapping are in
        // place.
        await GetService<ZaldeniaSignalR>().Connect();
    }

    /// <summary>
    /// Hands on to no screen: the app's fragments hold no home screen or menu to go to. Talralin's screens open through the
    /// navigation service, as the screens that open them would.
    /// </summary>
    protected override void DoNavigate()
    {
    }
}
