/*
 * Keeps an in-memory list of calendar requests that mirrors the data cache, and passes each add,
 * edit or delete on to the interactions service. Init must run first. It loads every stored item
 * of the concrete request type through a generic GetItems method on ICache, closed over that type
 * by reflection. The concrete type is the first type in the loaded assemblies that implements
 * ICalendarRequest. Save and delete then update the list and the store together and report the
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Zaldenia.Core.BL;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Common;
using Zaldenia.Core.DL.Contracts;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Contracts;

namespace Zaldenia.Core.Controllers;

public class CalendarRequestController
{
    public static readonly CalendarRequestController Instance = new CalendarRequestController();

    /// <summary>
    /// Replaced wholesale in Init; within it, items are told apart by
    /// CalendarItemUniqueIndentifier.
    /// </summary>
    List<ICalendarRequest> CalendarItems = new List<ICalendarRequest>();

    CalendarRequestController() { }

    private bool Initialized = false;
    public Task Init()
    {
        if (Cache == null)
        {
            throw new InvalidOperationException("CalendarRequestController needs a database to be initialized");
        }

        Initialized = true;

        // A null method info or a null result leaves the list empty instead of throwing.
        var items = GetItemsMethodInfo?.Invoke(Cache, new object[] {}) as System.Collections.IEnumerable;
        CalendarItems = items?.Cast<ICalendarRequest>().ToList() ?? new List<ICalendarRequest>();

        // Hook for subclasses, run after the list has been loaded.
        DoInit();

        return Task.CompletedTask;
    }

    protected void CheckInitialization()
    {
        if (!Initialized) throw new InvalidOperationException("CalendarRequestController is not initialized");
    }

    public virtual void DoInit() { }


    public virtual bool HasCalendarRequest(string UniqueIdentifier)
    {
        // Matches either the item's own identifier or its platform identifier, so a caller may
        // pass either one.
        return CalendarItems.Count(c => c.CalendarItemUniqueIndentifier == UniqueIdentifier || c.PlatformUniqueIdentifier == UniqueIdentifier) > 0;
    }
    public virtual void SaveCalendarRequest(ICalendarRequest cRequest)
    {
        CheckInitialization();

        // An item already in the list with the same CalendarItemUniqueIndentifier turns the save
        // into an Edit. The incoming object takes over the old one's PlatformUniqueIdentifier and
        // Id, so the stored record is updated rather than duplicated, and it replaces the old
        // object in the list.
        var type = ModificationType.Add;
        if (CalendarItems.Count(c => c.CalendarItemUniqueIndentifier == cRequest.CalendarItemUniqueIndentifier) > 0)
        {
            var existing = CalendarItems.FirstOrDefault(c => c.CalendarItemUniqueIndentifier == cRequest.CalendarItemUniqueIndentifier);
            type = ModificationType.Edit;
            cRequest.PlatformUniqueIdentifier = existing.PlatformUniqueIdentifier;
            cRequest.Id = existing.Id;
            CalendarItems.Remove(existing);
        }
        CalendarItems.Add(cRequest);
        cRequest.Save();

        // Example: saving two objects with the same identifier sends Add first, then Edit.
        InteractionsService.AddToCalendar(this, cRequest, type);
    }

    public virtual void DeleteCalendarRequest(ICalendarRequest cRequest)
    {
        CheckInitialization();

        var calendarItem = CalendarItems.FirstOrDefault(c => c.CalendarItemUniqueIndentifier == cRequest.CalendarItemUniqueIndentifier);
        if (calendarItem == null)
        {
            throw new InvalidOperationException("Unknown calendar request");
        }

        CalendarItems.Remove(calendarItem);

        // The object held in the list is what gets deleted from the cache, while the notification
        // below carries the object the caller passed.
        DeleteItemMethodInfo?.Invoke(Modules.DataCache, new object[]{calendarItem});

        InteractionsService.AddToCalendar(this, cRequest, ModificationType.Delete);
    }

    public ICache Cache
    {
    	get { return Modules.DataCache; }
    }
    /// <summary>
    /// Returns a new array, so callers cannot change the controller's list through it.
    /// </summary>
    public ICalendarRequest[] CurrentItems { get { return CalendarItems.ToArray(); } }
    /// <summary>
    /// Resolved again on every access.
    /// </summary>
    private static IInteractionsService InteractionsService { get { return Modules.DependencyResolver.Resolve<IInteractionsService>(); } }


    public MethodInfo GetItemsMethodInfo
    {
        get
        {
            // Built on first read and then cached; closed over CalendarRequestType.
            return this._getItemsMethodInfo ?? (this._getItemsMethodInfo = typeof(ICache).GetTypeInfo().GetAllMethods().FirstOrDefault(i => i.Name == "GetItems").MakeGenericMethod(new []{ this.CalendarRequestType }));
        }
    }

    public MethodInfo DeleteItemMethodInfo
    {
        get
        {
            return this._DeleteItemMethodInfo ?? (this._DeleteItemMethodInfo = typeof(ICache).GetTypeInfo().GetAllMethods().FirstOrDefault(i => i.Name == "DeleteItem").MakeGenericMethod(new []{ this.CalendarRequestType }));
        }
    }

    public Type CalendarRequestType
    {
        get
        {
            // Cached once a type is found; while none is found, the assembly scan runs again on
            // each read.
            return this._calendarRequestType ?? (this._calendarRequestType = Modules.LoadedAssemblies
                .SelectMany(i => i.DefinedTypes)
                .FirstOrDefault(i => i.ImplementedInterfaces.Contains(typeof(ICalendarRequest)))?.AsType());
        }
    }

    #region Private Fields

    System.Reflection.MethodInfo _getItemsMethodInfo;
    System.Reflection.MethodInfo _DeleteItemMethodInfo;
    Type _calendarRequestType;
    #endregion
}
