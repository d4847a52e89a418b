/*
 * Tracks a single active GPS session for one ILocationViewModel and raises OnRequest so a listener
 * can start or stop location updates. Start records the view model, mode and started flag, and
 * Stop clears them for the matching view model; both run under a one-slot semaphore so concurrent
 * calls cannot both start. Location fixes arrive through DoLocationUpdate, which stores the last
 * location, forwards it to the current view model and stops the session after the first fix in
 * Once mode.
 */
using Zaldenia.Core.BL;
using Zaldenia.Core.ViewModels.Contracts;

namespace Zaldenia.Core.Services.Locations
{
    public class GpsService : BaseService, IGpsService
    {
        public event EventHandler<GpsRequestEventArgs> OnRequest;

        public bool Started { get; private set; }
        public GpsType State { get; private set; }
        public ILocationViewModel CurrentViewModel { get; private set; }
        public Location LastLocation { get; private set; }

        /// <summary>
        /// Throws when no session is active, so fixes that arrive after Stop surface as exceptions.
        /// It runs without the gate because Stop acquires the gate itself, and the semaphore is not
        /// reentrant.
        /// </summary>
        public void DoLocationUpdate(Location gpsLocation)
        {
            if (Started && CurrentViewModel is { } viewModel)
            {
                LastLocation = gpsLocation;
                viewModel.UpdateLocation(gpsLocation);
                if (State == GpsType.Once)
                    Stop(viewModel);
            }
            else
                throw new InvalidOperationException("Not started...");
        }

        /// <summary>
        /// A second Start while a session is active throws instead of replacing the view model.
        /// OnRequest runs while the gate is held, so a handler that synchronously calls Start or
        /// Stop would block.
        /// </summary>
        public void Start(ILocationViewModel viewModel, GpsType type, LocationAccuracy accuracy, int interval)
        {
            gate.Wait();
            try
            {
                if (!Started)
                {
                    CurrentViewModel = viewModel;
                    State = type;
                    Started = true;
                    OnRequest?.Invoke(this, new GpsRequestEventArgs(type, viewModel, accuracy, interval));
                }
                else
                    throw new InvalidOperationException("Cannot start twice");
            }
            finally
            {
                gate.Release();
            }
        }

        public void Start(ILocationViewModel viewModel, GpsType type) => Start(viewModel, type, LocationAccuracy.Medium, 1000);

        /// <summary>
        /// A view model that does not own the session is ignored silently, so one view model cannot
        /// stop another's updates.
        /// </summary>
        public void Stop(ILocationViewModel viewModel)
        {
            gate.Wait();
            try
            {
                if (Started && CurrentViewModel == viewModel)
                {
                    CurrentViewModel = null;
                    State = default;
                    Started = false;
                    OnRequest?.Invoke(this, new GpsRequestEventArgs(GpsType.Stopped, viewModel));
                }
            }
            finally
            {
                gate.Release();
            }
        }

        private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
    }
}
