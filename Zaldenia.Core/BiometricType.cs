/*
 * Biometric kinds with fixed numeric values, from None as 0 to FaceOrTouch as 3.
 */
namespace Zaldenia.Core
{
    public enum BiometricType
    {
        None = 0,
        Touch = 1,
        Face = 2,
        FaceOrTouch = 3
    }
}
