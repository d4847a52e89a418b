/*
 * Names the GPS modes carried by GpsRequestEventArgs and IGpsService.State.
 */
namespace Zaldenia.Core
{
    public enum GpsType
    {
        None = 0,
        Once,
        Geo,
        Stopped
    }
}
