using System;

namespace Zaldenia.Core.Attributes
{
    /// <summary>
    /// Abstract to force implementation on particular cms settings
    /// </summary>
    public abstract class BaseCmsConfigurationAttribute : Attribute
    {
        /// <summary>
        /// Sometimes we can ignore certain types of data sources defined in an application
        /// </summary>
        public Type[] DataTypes { get; protected set; }
        /// <summary>
        /// The Database type we should attempt to load
        /// </summary>
        public Type DatabaseType { get; set; }

        /// <summary>
        /// All Debug messages go through this option as well as debug
        /// </summary>
        public Action<string> LogOutput { get; protected set; }

        /// <summary>
        /// Returns an array of data containing the Unique Identifiers to be tested
        /// when checking for Duplicates from newly Created entity.
        /// </summary>
        public Func<string[]> UniqueIdentifiersRetriever { get; protected set; }
        
        /// <summary>
        /// indicate whether to check for duplicate records
        /// </summary>
        public bool CheckForDuplicateRecords { get; set; } = false;
    }
}
