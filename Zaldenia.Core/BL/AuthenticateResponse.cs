/*
 * Entity holding an authentication result (client id, public key and timestamp) that persists
 * itself by passing itself to FileBase's cache.
 */
using System;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.DL;

namespace Zaldenia.Core.BL
{
    public class AuthenticateResponse : IEntity, IAuthenticateResponse
    {
        public void Save()
        {
            FileBase.AsCache().SaveItem(this);
        }

        public int Internalid { get; set; }

        public Guid ClientId { get; set; }

        public string PublicKey { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
