/*
 * Adds the Address object itself alongside the inherited AddressId, both read-only.
 */
namespace Zaldenia.Talralin.Server.Shared.BL.Contracts
{
    public interface IHasAddressEntity : IAddressEntity
    {
        Address Address { get; }
    }
}
