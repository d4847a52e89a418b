/*
 * Lists the biometric kinds a device can offer: none, touch, face, or face or touch.
 */
namespace Zaldenia.Android.Base.Abstractions.Modules.Biometrics
{
    public enum BiometricType
    {
        None,
        Touch,
        Face,
        FaceOrTouch
    }
}
