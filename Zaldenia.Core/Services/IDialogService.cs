using Zaldenia.Core.Commands;

namespace Zaldenia.Core.Services
{
    public interface IDialogService
    {
        /// <summary>
        /// The commands are a params array, so a dialog may have none or several.
        /// </summary>
        void RaiseDialog(string title, string body, params ZaldeniaCommand[] commands);
    }
}
