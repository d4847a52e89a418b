/*
 * Contract for entities tied to a member through a settable MemberId.
 */
namespace Zaldenia.Talralin.Server.Shared.BL.Contracts
{
    public interface IMemberEntity
    {
        string MemberId { get; set; }
    }
}
