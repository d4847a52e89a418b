using System;

namespace Zaldenia.Core.Services
{
    /// <summary>Tells when the app goes to the background and comes back.</summary>
    public interface IAppControllerService
    {
        event EventHandler<EventArgs> OnEnteredForeground;
        event EventHandler<EventArgs> OnEnteredBackground;
    }
}
