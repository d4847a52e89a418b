/*
 * The accuracy a GPS request asks for; GpsRequestEventArgs defaults to Medium.
 */
namespace Zaldenia.Core
{
    public enum LocationAccuracy
    {
        Lower = 0,
        Medium
    }
}
