/*
 * An internal MvvmCross view model contract with a settable IsLoading flag and a callback for a
 * deleted GPX file.
 */
using Zaldenia.Talralin.Server.Shared.BL;
using MvvmCross.ViewModels;

namespace Zaldenia.Talralin.Core.ViewModels.Contracts;

interface IGpxFileProvider : IMvxViewModel
{
    bool IsLoading { get; set; }

    void OnGpxDeleted(GpxFile item);
}
