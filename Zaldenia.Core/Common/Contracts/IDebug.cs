/*
 * Debug sink contract: WriteLine accepts IDebugEntity records, and Log is read-only text.
 */
namespace Zaldenia.Core.Common.Contracts
{
    public interface IDebug
    {
        string Log { get; }
        void WriteLine(IDebugEntity entity);
    }
}
