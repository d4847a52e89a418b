/*
 * Provides the device location with a cache. GetLocation returns the last fix if it is no older
 * than maxLocationExpiration seconds. Otherwise it requests location permission (the first time,
 * or when forced) or starts GpsService directly, registering itself as the view model that
 * receives fixes. It then polls until UpdateLocation supplies a fix, permission is denied, or a
 * time limit passes. RequestGate lets only one GetLocation run at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Zaldenia.Core.Base.Common;
using Zaldenia.Core.BL;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Common.Contracts;
using Zaldenia.Core.Contracts;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Events;
using Zaldenia.Core.ViewModels.Contracts;
using MvvmCross;

namespace Zaldenia.Core.Base.Services.Locations
{
    public class LocationService : BaseService, ILocationViewModel
    {
        readonly SemaphoreSlim RequestGate = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Null means no answer yet. After a denial this stays false, so later unforced calls
        /// return null at once, until forcePermission asks again.
        /// </summary>
        bool? HasPermission { get; set; } = null;
        public bool HasAskedForPermission { get; private set; } = false;

        IGpsService GpsService => DiResolver.ResolveSingleton<IGpsService>();
        GeoLocationService GeoLocationService => Mvx.IoCProvider.Resolve<GeoLocationService>();

        /// <summary>
        /// Starts as DateTime.MinValue, so the first GetLocation always finds the cache expired.
        /// </summary>
        DateTime LocationRecordedAt { get; set; }
        Location CurrentLocation { get; set; }

        #region LocationContract Implementation

        /// <summary>
        /// Called by GpsService with each fix. Setting CurrentLocation is what ends the wait loop
        /// in GetLocation.
        /// </summary>
        public Task UpdateLocation(Location location)
        {
            CurrentLocation = location;
            LocationRecordedAt = DateTime.UtcNow;
            return Task.CompletedTask;
        }

        public async Task<Location> GetLocation(int maxLocationExpiration = 300, bool forcePermission = false)
        {
            await RequestGate.WaitAsync();
            try
            {
                var now = DateTime.UtcNow;
                // With the default of 300, a fix recorded 300 seconds ago is still returned, and
                // one recorded 301 seconds ago is not.
                if ((DateTime.UtcNow.Subtract(LocationRecordedAt).TotalSeconds > maxLocationExpiration) == false)
                    return CurrentLocation;

                CurrentLocation = null;
                // Reset so the wait loop only counts the 50-second window from a permission grant
                // made during this call.
                PermissionGrantedOn = DateTime.MinValue;
                if (forcePermission || !HasAskedForPermission)
                {
                    HasAskedForPermission = true;
                    HasPermission = null;
                    new RequestPermissionCommand<LocationService>(PermissionType.LocationWhenInUse, this, PermissionCallback)
                        .Execute();
                }
                else
                {
                    // Permission was asked before, so GPS starts without asking again. The stored
                    // HasPermission is still checked in the loop.
                    PermissionGrantedOn = DateTime.UtcNow;
                    if (!GpsService.Started)
                    {
                        GpsService.Start(this, GpsType.Updates);
                    }
                }

                // The wait ends on a fix, 30 seconds after the call began, or 50 seconds after
                // permission was granted, whichever comes first.
                while (CurrentLocation == null
                       && (DateTime.UtcNow.Subtract(now).TotalSeconds < 30) && (PermissionGrantedOn == DateTime.MinValue || DateTime.UtcNow.Subtract(PermissionGrantedOn).TotalSeconds < 50))
                {
                    if (HasPermission.HasValue && !HasPermission.Value)
                        return null;

                    await Task.Delay(50);
                }
                return CurrentLocation;
            }
            finally
            {
                // Runs on every exit, including a denial. When no fix arrived, GPS is released. A
                // successful fix in Updates mode has already stopped it, so Stop then does
                // nothing.
                if (CurrentLocation == null)
                    GpsService.Stop(this);

                RequestGate.Release();
            }
        }

        DateTime PermissionGrantedOn { get; set; }
        private void PermissionCallback(PermissionType permissionType, object objectArgument, RequestPermissionEventArgs requestPermissionEvent)
        {
            // Set even on denial. A result without the LocationWhenInUse flag counts as denied,
            // and the loop then returns null.
            PermissionGrantedOn = DateTime.UtcNow;
            if (permissionType.HasFlag(PermissionType.LocationWhenInUse))
            {
                HasPermission = true;
                if (!GpsService.Started)
                    GpsService.Start(this, GpsType.Updates);
            }
            else
                HasPermission = false;
        }

        public async Task<string> GetLocationName()
        {
            // Any cached location is used regardless of its age. Only a missing one triggers a
            // fresh GetLocation.
            var loc = CurrentLocation ?? (await GetLocation());
            var name = await GeoLocationService.Get(loc);
            return name.Data.City;
        }

        #endregion

        #region IViewModel

        /// <summary>
        /// These IViewModel members exist only to satisfy ILocationViewModel. They throw
        /// NotImplementedException or return false or null.
        /// </summary>
        void IViewModel.Navigate<TViewType, TViewModelType>(object Parameter, object SourceType, object NavigationActions)
        {
            throw new NotImplementedException();
        }

        Task IViewModel.PostLoad()
        {
            throw new NotImplementedException();
        }

        Task IViewModel.Reload()
        {
            throw new NotImplementedException();
        }

        bool IViewModel.IsLoading { get { return false; } set { throw new NotImplementedException(); } }

        Task<bool> IViewModel.LoadTask
        {
            get { return null; }
        }

        string IViewModel.Title
        {
            get { return null; }
        }

        event System.ComponentModel.PropertyChangedEventHandler IViewModel.PropertyChanged
        {
            add
            {
                throw new NotImplementedException();
            }

            remove
            {
                throw new NotImplementedException();
            }
        }
        #endregion
    }
}
