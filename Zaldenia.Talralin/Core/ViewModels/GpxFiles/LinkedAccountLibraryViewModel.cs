/*
 * Lists a linked account's GPX files page by page; Prepare picks the account's service, and Load
 * fetches the first page into Items.
 */
using Zaldenia.Core.Common;
using Zaldenia.Talralin.Core.Common;
using Zaldenia.Talralin.Core.SAL;
using Zaldenia.Talralin.Core.Services;
using Zaldenia.Talralin.Core.Services.Contracts;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Core.ViewModels.GpxFiles;

/// <summary>The GPX files of a linked account (its parameter: Strava or RWGPS), a page at a time.</summary>
public class LinkedAccountLibraryViewModel : AppViewModel<LinkedAccountType>
{
    /// <summary>
    /// The size of the first page, which the paged collection then reuses for every later page.
    /// </summary>
    private const int PageSize = 20;
    private PagedObservableCollection<GpxFile> _items;
    private ILinkedAccountService _service;

    public PagedObservableCollection<GpxFile> Items
    {
        get => _items;
        private set
        {
            _items = value;
            RaisePropertyChanged();
        }
    }

    public override void Prepare(LinkedAccountType account)
    {
        // Any value other than Strava gets the RWGPS service.
        _service = account == LinkedAccountType.Strava ? new LinkedAccountService(GetService<IStravaApi>()) : new LinkedAccountService(GetService<IRWGPSApi>());
        Title = account.ToDisplayText();
    }

    /// <summary>
    /// _service is only set in Prepare, so Prepare must have run before Load. Setting Items raises
    /// the change that puts the new list in place.
    /// </summary>
    protected override async Task Load() => Items = await _service.FetchGpxFiles(0, PageSize);
}
