/*
 * Lets one location view model at a time own the GPS. Start records the owner and mode, then
 * raises OnRequest so a platform handler can start delivering fixes. Each fix arrives through
 * DoLocationUpdate and is forwarded to the owner. Stop releases the GPS only for the current owner
 * and raises OnRequest with GpsType.Stop.
 */
using System;
using System.Threading;
using Zaldenia.Core.BL;
using Zaldenia.Core.Services;
using Zaldenia.Core.ViewModels.Contracts;

namespace Zaldenia.Core.Base.Services.Locations
{
    public class GpsService : BaseService, IGpsService
    {
        /// <summary>
        /// Serializes Start and Stop. OnRequest is raised while the gate is held, and SemaphoreSlim
        /// is not re-entrant, so a handler that calls Start or Stop on the same thread would block.
        /// </summary>
        readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);

        public event EventHandler<GpsRequestEventArgs> OnRequest;

        public bool Started { get; private set; }
        public GpsType State { get; private set; }

        public ILocationViewModel CurrentViewModel { get; private set; }
        public Location LastLocation { get; private set; }

        public void DoLocationUpdate(Location gpsLocation)
        {
            // Throws unless a view model has started the GPS, so fixes that arrive after Stop are
            // rejected, not dropped quietly.
            if (Started && CurrentViewModel is { } viewModel)
            {
                LastLocation = gpsLocation;
                viewModel.UpdateLocation(gpsLocation);

                // In Updates mode the first delivered fix stops the GPS, so each Start in that
                // mode yields a single location. DoLocationUpdate does not hold the gate, so
                // calling Stop here does not block on it.
                if (State == GpsType.Updates)
                    Stop(viewModel);
            }
            else throw new InvalidOperationException("Not started...");
        }

        public void Start(ILocationViewModel viewModel, GpsType type)
        {
            gate.Wait();
            try
            {
                if (Started == false)
                {
                    CurrentViewModel = viewModel;

                    State = type;
                    Started = true;
                    OnRequest?.Invoke(this, new GpsRequestEventArgs(type, viewModel));
                }
                else throw new InvalidOperationException("Cannot start twice");
            }
            finally
            {
                gate.Release();
            }
        }

        public void Stop(ILocationViewModel viewModel)
        {
            gate.Wait();
            try
            {
                // A caller that is not the current owner cannot stop another view model's session.
                // The call simply returns.
                if (!Started || CurrentViewModel != viewModel)
                    return;

                CurrentViewModel = null;

                State = GpsType.None;
                Started = false;
                OnRequest?.Invoke(this, new GpsRequestEventArgs(GpsType.Stop, viewModel));
            }
            finally
            {
                gate.Release();
            }
        }
    }
}
