using Android.App;
using Zaldenia.Talralin.Core.ViewModels.GpxFiles;

namespace Zaldenia.Talralin.Android.Screens.GpxFiles;

/// <summary>The GPX library of a linked account.</summary>
[Activity]
public class LinkedAccountLibraryActivity : LinkAccountLibraryActivity<LinkedAccountLibraryViewModel>;
