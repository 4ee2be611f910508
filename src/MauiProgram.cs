using CommunityToolkit.Maui.Storage;
using Microsoft.AspNetCore.Components.WebView.Maui;

namespace VideoJoiner;

public static class MauiProgram
{
    //---------------------------------------------------------------------
    //  Build the app with its services: the Blazor web view and the file
    //  saver that Home injects
    //---------------------------------------------------------------------
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        builder.Services.AddMauiBlazorWebView();
        builder.Services.AddSingleton<IFileSaver>(FileSaver.Default);

        return builder.Build();
    }
}
