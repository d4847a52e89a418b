/*
 * Contract for request types: endpoint and parameters, plus the body and headers to send.
 */
using Zaldenia.Core.ApiBase.BL.Contracts;

namespace Zaldenia.Core.RestApi.SAL.Requests;

public interface IRequest : IInput
{
    string Parameters { get; set; }
    string Endpoint { get; set; }

    Dictionary<string, string> GetContentHeaders();
    HttpContent GetContent();
    Dictionary<string, string> GetHeaders();
}
