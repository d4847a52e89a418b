/*
 * Contract for entities exposing a table name, edit date and Save.
 */
using System;

namespace Zaldenia.Core.BL.Contracts
{
    public interface IUpdateEntity
    {
        string Table { get; set; }

        DateTime EditDate { get; set; }

        void Save();
    }
}
