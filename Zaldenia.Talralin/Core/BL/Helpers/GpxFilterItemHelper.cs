/*
 * Filter item over GpxFile that keeps, beside the base filter function, an action that is applied
 * to a GpxFilesFilterInput.
 */
using Zaldenia.Talralin.Core.SAL.Inputs;
using Zaldenia.Talralin.Core.ViewModels;
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Core.BL.Helpers;

public class GpxFilterItemHelper : FilterItemHelper<GpxFile>
{
    public Action<GpxFilesFilterInput> CreateApiFilterAction { get; }

    public GpxFilterItemHelper(AppViewModel parentViewModel, string id, string title, Func<IEnumerable<GpxFile>, IEnumerable<GpxFile>> filterFunc, Action<GpxFilesFilterInput> createApiFilterAction) : base(parentViewModel, id, title, filterFunc)
    {
        // Stored as given; null is not checked here.
        CreateApiFilterAction = createApiFilterAction;
    }
}
