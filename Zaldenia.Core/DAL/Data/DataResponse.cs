/*
 * Carries a response outcome plus a user-facing title and message; it starts as an Error with
 * empty strings.
 */
#nullable enable
using System;
using Zaldenia.Core.Common.Contracts;


namespace Zaldenia.Core.DAL.Data
{
    public class DataResponse
    {
        public DataResponseType Type { get; set; }
        public string MessageTitle { get; set; }
        public string Message { get; set; }

        public DataResponse()
        {
            MessageTitle = "";
            Message = "";
            // Because the default is Error, IsSuccess stays false until a producer sets Type to
            // Succes.
            Type = DataResponseType.Error;
        }

        public bool IsSuccess => this.Type == DataResponseType.Succes;
    }
}
