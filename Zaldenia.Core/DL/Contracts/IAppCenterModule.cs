/*
 * Tracking module contract extending IModule with error and event tracking, where each call takes
 * optional string properties and attachments.
 */
using System;
using System.Collections.Generic;
using Zaldenia.Core.Common;

namespace Zaldenia.Core.DL.Contracts
{
  public interface IAppCenterModule : IModule
  {
    #region Old methods
    
    [Obsolete]
    void TrackError(Exception exception,
        IDictionary<string, string> properties = null,
        params object[] attachments);

    [Obsolete]
    void TrackEvent(string eventName,
    IDictionary<string, string> properties = null,
    params object[] attachments);
    
    #endregion
    
    
    /// <summary>
    /// These overloads add a LogLevel, unlike the obsolete versions above, which take no severity.
    /// </summary>
    void TrackError(Exception exception, LogLevel logLevel,
    IDictionary<string, string> properties = null,
    params object[] attachments);

    void TrackEvent(string eventName, LogLevel logLevel,
    IDictionary<string, string> properties = null,
    params object[] attachments);
  }
}
