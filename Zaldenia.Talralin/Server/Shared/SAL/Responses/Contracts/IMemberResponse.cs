/*
 * Response contract carrying a settable Member from the BL namespace.
 */
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Server.Shared.SAL.Responses.Contracts
{
    public interface IMemberResponse
    {
        Member Member { get; set; }
    }
}
