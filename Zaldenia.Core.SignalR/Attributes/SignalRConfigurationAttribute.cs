/*
 * Class-level attribute that carries a hub URL, which the constructor requires, plus an optional
 * service type, startup-connect, lifecycle and ping-delay settings.
 */
using System;

namespace Zaldenia.Core.SignalR.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SignalRConfigurationAttribute : Attribute
    {
        public Type? SignalRServiceType { get; set; }
        public string HubUrl { get; set; }

        public bool ConnectAtStartup { get; set; }

        public bool AttachLifeCycleEvents { get; set; }
        /// <summary>
        /// Defaults to 6000 unless the attribute usage sets it.
        /// </summary>
        public int PingDelay { get; set; } = 6000;

        public SignalRConfigurationAttribute(string hubUrl)
        {
            HubUrl = hubUrl;
        }
    }
}
