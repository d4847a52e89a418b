/*
 * Authentication result holding the client identity, a public key and a timestamp, with a Save
 * operation.
 */
using System;

namespace Zaldenia.Core.BL.Contracts
{
    public interface IAuthenticateResponse
    {
        int Internalid { get; set; }
        Guid ClientId { get; set; }
        string PublicKey { get; set; }

        DateTime TimeStamp { get; set; }

        void Save();
    }
}
