/*
 * Declares an asynchronous biometrics module that reports the available biometric type and runs
 * fingerprint authentication.
 */
using System.Threading.Tasks;
using Zaldenia.Core;

namespace Zaldenia.Android.Base.Abstractions.Modules.Biometrics
{
    public interface IBiometrics : IModule
    {
        Task<BiometricType> Biometrics();
        
        Task<bool> AuthenticateWithFingerprint(IFingerprintAuthenticationInfo info, int timeout);
    }
}
