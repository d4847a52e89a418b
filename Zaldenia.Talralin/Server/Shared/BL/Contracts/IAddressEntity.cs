/*
 * Read-only access to an entity's address identifier string.
 */
namespace Zaldenia.Talralin.Server.Shared.BL.Contracts
{
    public interface IAddressEntity
    {
        string AddressId { get; }
    }
}
