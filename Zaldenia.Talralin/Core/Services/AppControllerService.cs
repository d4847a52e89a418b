using Zaldenia.Core.Services;

namespace Zaldenia.Talralin.Core.Services;

/// <summary>Tells the app's modules (the hub connection) when the app goes to the background and comes back.</summary>
public class AppControllerService : AppService;
