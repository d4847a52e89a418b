/*
 * Resizes encoded image bytes asynchronously according to ResizeOptions.
 */
using System.Threading.Tasks;
using Zaldenia.Core.BL.Helpers;

namespace Zaldenia.Core.BL.Contracts
{
    public interface IResizer
    {
        Task<byte[]> ResizeImage(byte[] bytes, ResizeOptions options);
    }
}
