/*
 * Contract for entities linked to a club through a settable ClubId.
 */
namespace Zaldenia.Talralin.Server.Shared.BL.Contracts
{
    public interface IClub
    {
        string ClubId { get; set; }
    }
}
