// Stand-in for the Mac Catalyst start (its Program and AppDelegate), which this host lacks: it
// builds the app as MauiProgram says, gives it the handlers that the platform would, makes the
// window, and runs until Quit or until the page's window is closed.
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Handlers;

namespace VideoJoiner;

public static class Program
{
    public static void Main(string[] args)
    {
        var mauiApp = MauiProgram.CreateMauiApp();
        var context = new MauiContext(mauiApp.Services);
        var app = (App)mauiApp.Services.GetRequiredService<IApplication>();
        var ended = new TaskCompletionSource();

        var appHandler = new HostApplicationHandler(() => ended.TrySetResult());
        appHandler.SetMauiContext(context);
        app.Handler = appHandler;

        // MainPage reads the web view's handler as soon as the page gets its window.
        var webViewHandler = new BlazorWebViewHandler(() => ended.TrySetResult());
        webViewHandler.SetMauiContext(context);
        app.MainPage.FindByName<BlazorWebView>("blazorWebView").Handler = webViewHandler;

        IWindow window = ((IApplication)app).CreateWindow(null);
        window.Created();

        ended.Task.Wait();
        window.Destroying();
        ((IElementHandler)webViewHandler).DisconnectHandler();
    }
}

/// <summary>
/// The application's handler: Application.Quit reaches its "Terminate" command.
/// </summary>
public class HostApplicationHandler : ApplicationHandler
{
    public HostApplicationHandler(Action terminate)
        : base(null, new CommandMapper<IApplication, ApplicationHandler>(CommandMapper) { ["Terminate"] = (handler, application, args) => terminate() })
    {
    }

    protected override object CreatePlatformElement() => new object();
}
