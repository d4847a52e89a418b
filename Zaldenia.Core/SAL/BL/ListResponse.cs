using System.Collections.Generic;

namespace Zaldenia.Core.SAL.BL
{
    /// <summary>
    /// this is a analogues class for the db_contracts.ListResponse, which will have an exact definition for the list
    /// </summary>
    public class ListResponse<T>
    {
        /// <summary>
        /// These properties are all unset by default, so List may be null.
        /// </summary>
        public string Errorcode { get; set; }
        public string Message { get; set; }
        public List<T> List { get; set; }
    }
}
