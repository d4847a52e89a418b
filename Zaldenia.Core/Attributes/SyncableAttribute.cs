/*
 * Marks a class as a syncable database entity, storing a table name, an update-by-date flag and a
 * unique-identifier flag that are set once by the constructor and read-only afterwards.
 */
using System;

namespace Zaldenia.Core.Attributes
{
    /// <summary>
    /// Used by Runtime Tooling to poulate the database entities
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SyncableAttribute : Attribute
    {
        private string _TableName;
        public string TableName => _TableName;


        private bool _UpdateByDate;
        public bool UpdateByDate => _UpdateByDate;

        public bool HasUniqueIdentifier { get; }

        /// <summary>
        /// An empty or whitespace TableName makes CmsUtils.GetRedefinedTableNameByAttribute fall
        /// back to the lowercased type name.
        /// </summary>
        public SyncableAttribute(string TableName = "", bool UpdateByDate = false, bool hasUniqueIdentifier = false)
        {
            HasUniqueIdentifier = hasUniqueIdentifier;
            _TableName = TableName;
            _UpdateByDate = UpdateByDate;
        }
    }
}
