// Stand-in for an Android phone with Talralin installed. It plays Android's part and no more: it starts the app's process
// (MainApplication) on the stand-in device and taps its icon (SplashActivity), prints each screen shown (its type and view tree with
// texts) and each screen closed (with the result its view model hands back), and reads the user's moves from stdin until EOF:
//   screen | tap <text> | back | swipe <text> <dx> <dy> | open <ViewModel> [parameter] | quit
// "open" navigates through the app's navigation service, as the screens that open Talralin's screens (missing here) would.
// The app talks to the server its settings name (Settings.Json, or TALRALIN_SERVER); unless one answers there, the Talralin server
// stand-in starts in this process at that address.
using System.Net.Sockets;
using Android.App;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Newtonsoft.Json;
using Zaldenia.Core.Services;
using Zaldenia.Talralin.Android;
using Zaldenia.Talralin.Core;

var server = await Answers(Settings.ServerUrl) ? null : await TalralinServer.Server.Start(Settings.ServerUrl);
Console.WriteLine(server == null ? "Talralin server at " + Settings.ServerUrl : "Talralin server stand-in started at " + server.Url);

var events = new List<string>();
var device = StandInDevice.Start<MainApplication>();
var navigation = Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
navigation.DidNavigate += (sender, e) => { lock (events) events.Add("Shown " + Screen(e.ViewModel)); };
navigation.DidClose += (sender, e) => { lock (events) events.Add("Closed " + Screen(e.ViewModel) + Result(e.ViewModel)); };
device.Launch<SplashActivity>();
lock (events)
    events.Add("Shown " + Screen(((SplashActivity)device.Current).ViewModel));
await Report();

while (Console.ReadLine() is { } line)
{
    var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    var rest = words.Length > 1 ? words[1] : "";
    switch (words.FirstOrDefault())
    {
        case null:
            continue;
        case "screen":
            Console.Write(device.Screen());
            break;
        case "tap":
            if (!device.Tap(rest))
                Console.WriteLine("Nothing to tap shows \"" + rest + "\"");
            break;
        case "back":
            device.Back();
            break;
        case "swipe":
            var parts = rest.Split(' ');
            var view = parts.Length >= 3 ? device.Find(v => v is Android.Widget.TextView t && t.Text == string.Join(' ', parts[..^2])) : null;
            if (view == null)
                Console.WriteLine("Usage: swipe <text shown> <dx> <dy>");
            else
                device.Swipe(view, float.Parse(parts[^2]), float.Parse(parts[^1]));
            break;
        case "open":
            await Open(rest);
            break;
        case "quit":
            return await Quit();
        default:
            Console.WriteLine("Moves: screen | tap <text> | back | swipe <text> <dx> <dy> | open <ViewModel> [parameter] | quit");
            continue;
    }
    await Report();
}
return await Quit();

// Prints what was shown and closed since the last move, once the app has settled: the screens' view models have loaded and
// the screen stays the same for a moment.
async Task Report()
{
    var loading = navigation.Stack.OfType<Zaldenia.Core.ViewModels.ViewModel>().Select(vm => vm.LoadTask ?? Task.CompletedTask);
    await Task.WhenAny(Task.WhenAll(loading), Task.Delay(10000));
    var (screen, until) = (device.Screen(), DateTime.UtcNow.AddSeconds(10));
    do
    {
        await Task.Delay(400);
    } while (device.Screen() is var now && now != screen && (screen = now) != null && DateTime.UtcNow < until);
    string[] happened;
    lock (events)
    {
        happened = events.ToArray();
        events.Clear();
    }
    foreach (var e in happened)
        Console.WriteLine("== " + e);
    if (happened.Any(e => e.StartsWith("Shown ")))
        Console.Write(device.Screen());
}

// Opens the view model through the app's navigation service, with the parameter it takes (an enum value or a date) when one is given.
async Task Open(string text)
{
    var words = text.Split(' ', 2);
    var (name, value) = (words[0], words.ElementAtOrDefault(1));
    var type = typeof(App).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && !t.IsAbstract && typeof(IMvxViewModel).IsAssignableFrom(t));
    if (type == null)
    {
        Console.WriteLine("No view model " + name);
        return;
    }
    var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(type);
    var resultType = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxViewModelResult<>));
    resultType?.GetProperty("CloseCompletionSource")!.SetValue(viewModel, new TaskCompletionSource<object>());
    var parameterType = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxViewModel<>))?.GetGenericArguments()[0];
    if (value == null || parameterType == null)
        await navigation.Navigate(viewModel);
    else
    {
        var parameter = parameterType.IsEnum ? Enum.Parse(parameterType, value, true) : Convert.ChangeType(value, parameterType);
        var navigate = typeof(IMvxNavigationService).GetMethods().Single(m => m.Name == nameof(IMvxNavigationService.Navigate) && m.IsGenericMethod
            && m.GetParameters() is [{ ParameterType.IsGenericType: true }, _, _, _] && m.GetParameters()[0].ParameterType.GetGenericTypeDefinition() == typeof(IMvxViewModel<>));
        await (Task)navigate.MakeGenericMethod(parameterType).Invoke(navigation, [viewModel, parameter, null, default(CancellationToken)])!;
    }
}

static string Screen(IMvxViewModel viewModel) =>
    Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(viewModel.GetType()).Name + " (" + viewModel.GetType().Name + ")";

static string Result(IMvxViewModel viewModel) =>
    viewModel.GetType().GetProperty("CloseCompletionSource")?.GetValue(viewModel) is TaskCompletionSource<object> { Task.IsCompletedSuccessfully: true } result
        ? " with " + JsonConvert.SerializeObject(result.Task.Result)
        : "";

async Task<int> Quit()
{
    if (server != null)
        await server.DisposeAsync();
    return 0;
}

static async Task<bool> Answers(string url)
{
    var uri = new Uri(url);
    using var client = new TcpClient();
    try
    {
        await client.ConnectAsync(uri.Host, uri.Port).WaitAsync(TimeSpan.FromSeconds(2));
        return true;
    }
    catch (Exception)
    {
        return false;
    }
}
