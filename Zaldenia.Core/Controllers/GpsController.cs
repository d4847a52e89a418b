/*
 * Hands out the GPS service through the static Instance property, which asks the dependency
 * resolver for an IGpsService. Every other member is marked obsolete as an error and does nothing.
 */
using System;
using Zaldenia.Core.BL;
using Zaldenia.Core.Services;
using Zaldenia.Core.ViewModels.Contracts;

namespace Zaldenia.Core.Controllers
{
    public class GpsController
    {
        
        /// <summary>
        /// Expression-bodied, so each read calls the resolver again and this class stores nothing.
        /// </summary>
        public static IGpsService Instance => Modules.DependencyResolver.Resolve<IGpsService>();
        #region Properties
        /// <summary>
        /// Because the Obsolete error flag is true, any code that uses these members fails to
        /// compile.
        /// </summary>
        [Obsolete("Use DiResolver", true)] public bool Started { get; private set; }
        [Obsolete("Use DiResolver", true)] public GpsType State { get; private set; }
        [Obsolete("Use DiResolver", true)] public ILocationViewModel CurrentViewModel { get; private set; }
        [Obsolete("Use DiResolver", true)] public Location LastLocation { get; private set; }
        
        #endregion

        /// <summary>
        /// Any call fails to compile, and the method body is empty.
        /// </summary>
        [Obsolete("Use DiResolver",true)]
        public virtual void Start(ILocationViewModel viewModel, GpsType type)
        {
            
        }

        [Obsolete("Use DiResolver", true)]
        public virtual void Stop(ILocationViewModel viewModel)
        {
           
        }

        [Obsolete("Use DiResolver", true)]
        public virtual void DoLocationUpdate(Location gpsLocation)
        {
        }
    }
}
