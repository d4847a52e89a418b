/*
 * Update records name a table and an edit date; Update and UpdateDevice differ only by contract
 * interface, and both save through FileBase's cache.
 */
using System;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.DL;

namespace Zaldenia.Core.BL
{
    public abstract class BaseUpdate: IEntity
    {
        public string Table { get; set; }

        /// <summary>
        /// Each new instance gets a fresh GUID string as its Id unless a caller overwrites it.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public DateTime EditDate { get; set; }

    }

    public class Update : BaseUpdate,IUpdateEntity
    {
        public void Save()
        {
            FileBase.AsCache().SaveItem(this);
        }
    }

    public class UpdateDevice : BaseUpdate, IUpdateDeviceEntity
    {
        public void Save()
        {
            FileBase.AsCache().SaveItem(this);
        }
    }
}
