/*
 * Adds a self-sustaining ping loop and missed-message recovery to the base SignalR service.
 * MapFunctions routes the hub's "Ping" and "FetchLastRequests" calls to handlers. Each ping reply
 * reaches OnPingReceived, which waits or resubscribes and then calls Ping again, so the loop keeps
 * itself going. When a ping reply seen by OnResponseReceived reports missed messages, recent
 * requests are fetched from the API. A single-slot semaphore keeps Ping calls from overlapping.
 */
using System.Linq;
using Zaldenia.Core.SignalR.Common;
using Zaldenia.Core.SignalR.Data;

namespace Zaldenia.Core.SignalR.Services
{
    public abstract class BaseSignalRService<TPingRequest, TPingResponse, TFetchLastRequestsResponse> : BaseSignalRService
            where TPingRequest : IPingRequest, new()
            where TPingResponse : IPingResponse
            where TFetchLastRequestsResponse : IFetchLastRequestsResponse
    {
        protected override void MapFunctions()
        {
            try
            {
                base.MapFunctions();
                MapFunction<TPingResponse>("Ping", OnPingReceived);
                MapFunction<TFetchLastRequestsResponse>("FetchLastRequests", OnFetchLastRequests);
            }
            catch (ArgumentNullException)
            {
                // An ArgumentNullException raised while there is no connection is ignored, and the
                // functions stay unmapped; any other occurrence is rethrown.
                if (Connection == null)
                {
                    return;
                }

                throw;
            }
        }

        public override async void OnResponseReceived(ISignalRMessage message)
        {
            base.OnResponseReceived(message);
            if (message is TPingResponse response)
            {
                if (response.ClientMissedMessages)
                {
                    try
                    {
                        await FetchLastRequestsFromApi();
                    }
                    catch (Exception ex)
                    {
                        Modules.AppCenter?.TrackError(ex);
                    }
                }
            }
        }

        protected virtual async void OnFetchLastRequests(TFetchLastRequestsResponse response)
        {
            try
            {
                var messages = response.Messages.ToMessages().ToArray();
                await OnFetchLastRequests(messages).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                try
                {
                    // GroupBy keeps the first Item2 for each Item1, so duplicate keys cannot make
                    // ToDictionary throw; if building these properties still fails, the error is
                    // reported without them.
                    Modules.AppCenter?.TrackError(ex, response.Messages?.GroupBy(m => m.Item1).ToDictionary(t => t.Key, t => t.First().Item2));
                }
                catch (Exception)
                {
                    Modules.AppCenter?.TrackError(ex);
                }
            }
        }

        protected virtual async void OnPingReceived(TPingResponse response)
        {
            try
            {
                if (response.HasError)
                {
                    Modules.AppCenter?.TrackEvent("On ping error: " + response.Error + ", resubscribing");
                    // After resubscribing, the code goes straight on to Ping, skipping the
                    // five-second wait of the success path.
                    await Subscribe();
                }
                else
                {
                    LastPingReceived = DateTime.Now;
                    // wait befor re init
                    await Task.Delay(5000);
                }

                await Ping();
            }
            catch (Exception ex)
            {
                Modules.AppCenter?.TrackError(ex);
            }
        }

        private SemaphoreSlim PingGate { get; } = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        public override async Task Ping()
        {
            // If the gate is not free within 7.5 seconds, this ping is skipped without any error.
            if (await PingGate.WaitAsync(millisecondsTimeout: 7500))
            {
                try
                {
                    // Awaiting the delay alongside the send holds the gate for at least PingDelay.
                    // For example, with a PingDelay of 2000 ms and a send taking 100 ms, the next
                    // ping can start no sooner than 2 seconds later.
                    await Task.WhenAll(Task.Delay(Configuration.PingDelay), Send(nameof(Ping), new TPingRequest()
                    {
                        LastKnownMessageDateTime = LastMessageTimeStamp
                    }));
                }
                finally
                {
                    PingGate.Release();
                }
            }
        }
    }
}
