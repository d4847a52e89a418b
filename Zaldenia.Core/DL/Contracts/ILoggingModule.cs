namespace Zaldenia.Core.DL.Contracts
{
  /// <summary>A module that reports the app's errors and events to a logging service (e.g. Sentry).</summary>
  public interface ILoggingModule : IModule
  {
  }
}
