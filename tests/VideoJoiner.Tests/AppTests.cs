/*
 * Checks that the app's window, taken through creation, a stop and resume, and destruction, ends
 * by deleting the files in the Thumbnails and ConvertedVideos folders and by ending the process
 * held in Utility._ffmpegProcess.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Handlers;
using VideoJoiner.Classes;

namespace VideoJoiner.Tests;

public class AppTests
{
    [Fact]
    public void ClosingTheWindowAfterSleepAndResumeEmptiesTheTempFoldersAndKillsFfmpeg()
    {
        // TestMedia moves the app data folder to a temp folder.
        var folders = new[] { "Thumbnails", "ConvertedVideos" }.Select(name => Path.Combine(TestMedia.Folder, "config", "Valtevia", "VideoJoiner_2", name)).ToArray();
        var files = folders.Select(folder => Path.Combine(Directory.CreateDirectory(folder).FullName, "clip.jpg")).ToArray();
        Array.ForEach(files, file => File.WriteAllText(file, ""));
        // The assertion only asks whether the process stored in Utility._ffmpegProcess has ended,
        // so any long-running process serves; its 30 seconds outlast the 5-second wait below.
        using var running = Utility._ffmpegProcess = Process.Start("sleep", "30");

        var mauiApp = MauiProgram.CreateMauiApp();
        var app = (App)mauiApp.Services.GetRequiredService<IApplication>();
        var webView = new NoWebViewHandler();
        webView.SetMauiContext(new MauiContext(mauiApp.Services));
        app.MainPage.FindByName<BlazorWebView>("blazorWebView").Handler = webView;
        IWindow window = ((IApplication)app).CreateWindow(null);
        window.Created();
        // Stopped and Resumed run before Destroying, so the cleanup is checked after a sleep and
        // resume cycle.
        window.Stopped();
        window.Resumed();
        window.Destroying();

        Assert.All(files, file => Assert.False(File.Exists(file)));
        // WaitForExit(5000) gives false if the process still runs after 5 seconds.
        Assert.True(running.WaitForExit(5000));
    }

    /// <summary>
    /// The web view's handler, which MainPage reads when it gets its window, with no page shown.
    /// </summary>
    private class NoWebViewHandler() : ViewHandler<BlazorWebView, object>(ViewMapper)
    {
        protected override object CreatePlatformView() => new object();
    }
}
