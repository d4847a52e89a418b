/*
 * Groups the settable text strings that a fingerprint prompt uses: the title, the reason, the
 * button labels and the help messages.
 */
namespace Zaldenia.Android.Base.Abstractions.Modules.Biometrics
{
    public interface IFingerprintAuthenticationInfo
    {
        string Title { get; set; }
        string Reason { get; set; }
        string Cancel { get; set; }
        string Fallback { get; set; } 
        /// <summary>
        /// Each kind of scan problem gets its own separate help string.
        /// </summary>
        string HelpTextPartial { get; set; }
        
        string HelpTextMovedTooFast { get; set; }
        
        string HelpTextDirty { get; set; }
        
        string HelpTextInsufficient { get; set; }
        
        string HelpTextMovedTooSlow { get; set; }
    }
}
