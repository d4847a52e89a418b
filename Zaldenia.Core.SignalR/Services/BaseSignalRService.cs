using System.Linq;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Zaldenia.Core.SignalR.Attributes;
using Zaldenia.Core.SignalR.Data;

namespace Zaldenia.Core.SignalR.Services
{
    /// <summary>
    /// The app's connection to its SignalR hub: maps the hub's messages to handlers and hands replayed messages to the registered services.
    /// </summary>
    public abstract class BaseSignalRService
    {
        /// <summary>
        /// Touched only under lock. Readers take a copy so services run outside it.
        /// </summary>
        private readonly List<ISignalRService> _services = new List<ISignalRService>();

        public HubConnection? Connection { get; private set; }

        public SignalRConfigurationAttribute Configuration => ZaldeniaSignalR.Configuration;

        public bool ConnectionActive => Connection?.State == HubConnectionState.Connected;

        public DateTime LastPingReceived { get; protected set; }

        /// <summary>Time stamp of the last data message received: the hub sends what came after it.</summary>
        public DateTime LastMessageTimeStamp { get; private set; }

        /// <summary>Raised when a service has applied a message to the app's data.</summary>
        public event EventHandler<ISignalRMessage> OnDataUpdate;

        public async Task<bool> Connect()
        {
            // Built once, on the first Connect, with handlers mapped then; later calls reuse it.
            if (Connection == null)
            {
                Connection = new HubConnectionBuilder().WithUrl(Configuration.HubUrl).AddNewtonsoftJsonProtocol().Build();
                MapFunctions();
            }

            // Starts only from Disconnected. While connecting or reconnecting, this just reports
            // the current state.
            if (Connection.State == HubConnectionState.Disconnected)
                await Connection.StartAsync();

            return ConnectionActive;
        }

        public Task Disconnect()
        {
            return Connection?.StopAsync() ?? Task.CompletedTask;
        }

        /// <summary>
        /// Needs Connect to have run, since Connection is null before.
        /// </summary>
        public Task Subscribe()
        {
            return Connection.SendAsync(nameof(Subscribe));
        }

        public abstract Task Ping();

        protected virtual void MapFunctions()
        {
            foreach (var service in GetServices())
                service.MapFunctions();
        }

        public void MapFunction<T>(string name, Action<T> function) where T : ISignalRMessage
        {
            Connection.On<T>(name, message =>
            {
                // The time stamp is recorded before the handler runs.
                OnResponseReceived(message);
                function(message);
            });
        }

        public virtual void OnResponseReceived(ISignalRMessage message)
        {
            // Only data responses move the mark, and only forward, so a replayed older message
            // never rewinds it.
            if (message.IsDataResponse && message.TimeStamp > LastMessageTimeStamp)
                LastMessageTimeStamp = message.TimeStamp;
        }

        public Task Send(string name, object argument)
        {
            return Connection.SendAsync(name, argument);
        }

        /// <summary>Asks the hub for the messages sent after <see cref="LastMessageTimeStamp" />; it answers with "FetchLastRequests".</summary>
        public virtual Task FetchLastRequestsFromApi()
        {
            return Send("FetchLastRequests", LastMessageTimeStamp);
        }

        /// <summary>Replays missed messages, oldest first, to the registered services.</summary>
        public Task OnFetchLastRequests(ISignalRMessage[] messages)
        {
            // Oldest first, so services apply updates in order and the mark ends on the newest.
            foreach (var message in messages.OrderBy(m => m.TimeStamp))
            {
                OnResponseReceived(message);
                foreach (var service in GetServices())
                    service.HandleRequest(message);
            }

            return Task.CompletedTask;
        }

        public void RegisterService(ISignalRService service)
        {
            lock (_services)
                _services.Add(service);

            // Services registered after the connection exists map their handlers at once; earlier
            // ones are mapped by Connect.
            if (Connection != null)
                service.MapFunctions();
        }

        public void InvokeDataUpdate(object sender, ISignalRMessage message)
        {
            OnDataUpdate?.Invoke(sender, message);
        }

        private ISignalRService[] GetServices()
        {
            lock (_services)
                return _services.ToArray();
        }
    }
}
