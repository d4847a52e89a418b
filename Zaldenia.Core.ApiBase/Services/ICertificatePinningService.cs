/*
 * Contract for checking a host's certificate against an expected subject before running a web
 * action.
 */
using global::System;
using global::System.Threading.Tasks;
namespace Zaldenia.Core.ApiBase.Services;
public interface ICertificatePinningService
{
    Task<bool> Pin(string host, string subject, Func<Task> webAction);
}
