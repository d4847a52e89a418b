using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.BL.Contracts;

namespace Zaldenia.Talralin.Server.Shared.BL;

public class Club : IQlEntity
{
    [Queryable] public string Id { get; set; }
    [Queryable] public string Name { get; set; }
}

/// <summary>The rides of one month of a club's calendar.</summary>
public class RideCalendar : IQlEntity
{
    [Queryable] public DateTime Month { get; set; }
    /// <summary>
    /// Empty unless the server sets Rides.
    /// </summary>
    [Queryable] public BaseRide[] Rides { get; set; } = [];
}

/// <summary>A point of interest on the map.</summary>
public class Poi;
