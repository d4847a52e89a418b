/*
 * Flags for what a picker allows; Camera and Library reuse Image's and Video's bits.
 */
using System;

namespace Zaldenia.Core
{
    [Flags]
    public enum MediaPickType
    {
        None = 0,
        Image = 1,
        Camera = Image,
        Video = 2,
        Library = Video,
        Service = 4
    }
}
