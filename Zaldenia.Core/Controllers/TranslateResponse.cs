/*
 * A response envelope with an error code, a message and a typed list of items.
 */
using System.Collections.Generic;

namespace Zaldenia.Core.Controllers
{
    public class TranslateResponse<T>
    {
        public string Errorcode { get; set; }
        public string Message { get; set; }
        public List<T> List { get; set; }
    }
}
