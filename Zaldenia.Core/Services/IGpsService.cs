/*
 * Contract between view models and the platform's location code. Start and Stop carry the
 * requesting ILocationViewModel, and the request args bundle its mode, accuracy and interval.
 * Started, State, CurrentViewModel and LastLocation expose what is running and the latest fix.
 */
using System;
using Zaldenia.Core.BL;
using Zaldenia.Core.ViewModels.Contracts;

namespace Zaldenia.Core.Services
{
    /// <summary>Asks the platform for GPS fixes through OnRequest; the platform hands them back to DoLocationUpdate.</summary>
    public interface IGpsService
    {
        event EventHandler<GpsRequestEventArgs> OnRequest;
        bool Started { get; }
        GpsType State { get; }
        ILocationViewModel CurrentViewModel { get; }
        Location LastLocation { get; }
        void Start(ILocationViewModel viewModel, GpsType type);
        /// <summary>
        /// The short Start overload passes no accuracy or interval; GpsRequestEventArgs defaults
        /// them to Medium and 1000.
        /// </summary>
        void Start(ILocationViewModel viewModel, GpsType type, LocationAccuracy accuracy, int interval);
        void Stop(ILocationViewModel viewModel);
        void DoLocationUpdate(Location gpsLocation);
    }

    /// <summary>
    /// Immutable: every value is set once by the constructor.
    /// </summary>
    public class GpsRequestEventArgs(GpsType type, ILocationViewModel viewModel, LocationAccuracy accuracy = LocationAccuracy.Medium, int interval = 1000) : EventArgs
    {
        public GpsType Type { get; } = type;
        public ILocationViewModel ViewModel { get; } = viewModel;
        public LocationAccuracy Accuracy { get; } = accuracy;
        public int Interval { get; } = interval;
    }
}
