/*
 * Holds one static flag, HasLoadedSplash, shared across the process; there is no logic here.
 */
namespace Zaldenia.Core.Services
{
    public class StartUpService
    {
        public static bool HasLoadedSplash { get; set; }
    }
}
