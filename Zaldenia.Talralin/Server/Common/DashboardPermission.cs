/*
 * Dashboard permissions grouped by area. Most areas have a base value followed by Write and Delete
 * variants, and Members also has Approve and Permissions.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum DashboardPermission
{
    Dashboard,
    Profile,
    ProfileWrite,

    Members,
    MembersWrite,
    MembersDelete,
    MembersApprove,
    MembersPermissions,

    Settings,
    SettingsWrite,

    Rides,
    RidesWrite,
    RidesDelete,

    News,
    NewsWrite,
    NewsDelete,

    Events,
    EventsWrite,
    EventsDelete,

    Groups,
    GroupsWrite,
    GroupsDelete,

    Locations,
    LocationsWrite,
    LocationsDelete,

    Parcels,
    ParcelsWrite,
    ParcelsDelete,

    Sponsors,
    SponsorsWrite,
    SponsorsDelete,

    Pages,
    PagesWrite,
    PagesDelete,

    GpxLibrary,
    GpxLibraryWrite,
    GpxLibraryDelete,
    
    Ads,
    AdsWrite,
    AdsDelete,
    
    /// <summary>
    /// Ranking is the last value, 40. Every value is implicit, so inserting a member anywhere above
    /// it renumbers it and every member after the insertion point.
    /// </summary>
    Ranking
}
