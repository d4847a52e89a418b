/*
 * Supplies the device location. A fix younger than the caller's expiry is reused; otherwise the
 * service asks for permission, starts the GPS service and waits up to 30 seconds for
 * UpdateLocation to deliver a new fix. Calls to GetLocation are serialised by RequestGate, and the
 * GPS is stopped whenever a call ends without a location. Permission is requested on the first
 * call or when forced; after that, the stored HasPermission answer is reused. Its view-model
 * contract members throw NotSupportedException or return defaults.
 */
using System;
using System.Dynamic;
using System.Threading;
using System.Threading.Tasks;
using Zaldenia.Core.BL;
using Zaldenia.Core.Commands;
using static Zaldenia.Core.Modules;
using Zaldenia.Core.ViewModels.Contracts;
using MvvmCross;
using Microsoft.Maui.Devices;
using DeviceInfo = Microsoft.Maui.Devices.DeviceInfo;


namespace Zaldenia.Core.Services.Locations
{
    public class LocationService : BaseService, ILocationViewModel
    {
        /// <summary>
        /// Null while a permission request is unanswered, then true or false as set by the
        /// callback.
        /// </summary>
        public bool? HasPermission { get; private set; }
        public bool HasAskedForPermission { get; private set; }
        IGpsService GpsService => DependencyResolver.Resolve<IGpsService>();

        private DateTime LocationRecordedAt { get; set; }

        private Location CurrentLocation { get; set; }

        /// <summary>
        /// Stamps the fix with the current UTC time; the wait loop in GetLocation ends when this
        /// sets a location.
        /// </summary>
        public Task UpdateLocation(Location location)
        {
            CurrentLocation = location;
            LocationRecordedAt = DateTime.UtcNow;

            return Task.CompletedTask;
        }

        GeoLocationService GeoLocationService => Mvx.IoCProvider.Resolve<GeoLocationService>();

        public async Task<Location> GetLocation(LocationAccuracy locationAccuracy, int intervalMilliseconds, int maxLocationExpiration = 300, bool forcePermission = false)
        {
				// Only one request runs at a time. A second caller waits, and if the first call
				// succeeded it then finds that fix inside its expiry window.
				await RequestGate.WaitAsync();

				try
				{
					var startedGettingLocationOn = DateTime.UtcNow;
					// Example: a fix recorded 120 s ago with maxLocationExpiration 300 is returned
					// as is. Before any fix, LocationRecordedAt is DateTime.MinValue, so the age
					// is huge and the cache is skipped.
					if (DateTime.UtcNow.Subtract(LocationRecordedAt).TotalSeconds <= maxLocationExpiration)
					{
						return CurrentLocation;
					}
					// Clearing both values lets the wait loop detect a new fix and tell whether
					// the permission clock has started.
					CurrentLocation = null;
					PermissionGrantedOn = DateTime.MinValue;

					// Later calls reuse the earlier answer: if that was a denial, HasPermission
					// stays false and the loop below returns null at once, unless forcePermission
					// is true.
					if (forcePermission || HasAskedForPermission == false)
					{
						HasAskedForPermission = true;
						HasPermission = null;
						new RequestPermissionCommand<LocationService>(PermissionType.Location, this, (permissionType, objectArgument, requestPermissionEvent) =>
						{
							PermissionCallback(locationAccuracy, intervalMilliseconds, permissionType, objectArgument, requestPermissionEvent);
						}).Execute();
					}
					else
					{
						// Permission is treated as settled, so the 50-second permission window
						// starts now.
						PermissionGrantedOn = DateTime.UtcNow;
						if (!GpsService.Started)
						{
							GpsService.Start(this, GpsType.Geo, locationAccuracy, intervalMilliseconds);
						}
					}

					// Waits until a fix arrives, until 30 seconds have passed since the start, or,
					// once permission has been granted, until 50 seconds have passed since the
					// grant.
					while (CurrentLocation == null && (DateTime.UtcNow.Subtract(startedGettingLocationOn).TotalSeconds < 30 && (PermissionGrantedOn == DateTime.MinValue || DateTime.UtcNow.Subtract(PermissionGrantedOn).TotalSeconds < 50)))
					{
						if (HasPermission.HasValue)
						{
							if (HasPermission.Value == false)
							{
								// A denial ends the wait immediately with null.
								return null;
							}
						}

						await Task.Delay(50);
					}

					return CurrentLocation;
				}
				finally
				{
					// This runs after the return value has been taken. The GPS keeps running only
					// when a fix was obtained; after a timeout or a denial it is stopped.
					if (CurrentLocation == null)
					{
						GpsService.Stop(this);
					}
					RequestGate.Release();
				}
        }
        /// <summary>
        /// Uses lower accuracy and a 1000 ms update interval.
        /// </summary>
        public async Task<Location> GetLocation(int maxLocationExpiration = 300, bool forcePermission = false)
        {
            return await GetLocation(LocationAccuracy.Lower, 1000, maxLocationExpiration, forcePermission);
        }

        DateTime PermissionGrantedOn
        {
            get;
            set;
        }

        void PermissionCallback(LocationAccuracy locationAccuracy, int intervalMilliseconds, PermissionType permissionType, object objectArgument, Events.RequestPermissionEventArgs requestPermissionEvent)
        {
            PermissionGrantedOn = DateTime.UtcNow;
            // Any result whose flags include Location counts as a grant; otherwise the request is
            // recorded as denied.
            if (permissionType.HasFlag(PermissionType.Location))
            {
                HasPermission = true;
                if (!GpsService.Started)
                {
                    GpsService.Start(this, GpsType.Geo, locationAccuracy, intervalMilliseconds);
                }
            }
            else
            {
                HasPermission = false;
            }
        }

        public async Task<string> GetLocationName(LocationAccuracy locationAccuracy, int interval)
        {
            // An existing fix is used whatever its age; only when there is none does it go through
            // GetLocation with the default 300-second expiry.
            var location = CurrentLocation ?? await GetLocation(locationAccuracy, interval);
            var locationresult = await GeoLocationService.Get(location);
            return locationresult.Data.City;
        }

        public async Task<string> GetLocationName()
        {
            return await GetLocationName(LocationAccuracy.Lower, 1000);
        }

        #region IViewModel interface, not used
        /// <summary>
        /// None of these contract members does real work: they throw NotSupportedException or
        /// return false or null.
        /// </summary>
        void Common.Contracts.IViewModel.Navigate<TViewType, TViewModelType>(object Parameter, object SourceType, object NavigationActions)
        {
            throw new NotSupportedException();
        }

        Task Common.Contracts.IViewModel.PostLoad()
        {
            throw new NotSupportedException();
        }

        Task Common.Contracts.IViewModel.Reload()
        {
            throw new NotSupportedException();
        }
        bool Common.Contracts.IViewModel.IsLoading
        {
            get { return false; }
            set { throw new NotSupportedException(); }
        }

        string Common.Contracts.IViewModel.Title => null;
        event System.ComponentModel.PropertyChangedEventHandler Common.Contracts.IViewModel.PropertyChanged
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        Task<bool> Common.Contracts.IViewModel.LoadTask => null;
        #endregion
        /// <summary>
        /// The gate belongs to each instance, so requests are serialised only within one
        /// LocationService.
        /// </summary>
        private SemaphoreSlim RequestGate { get; } = new SemaphoreSlim(1, 1);
    }
}
