/*
 * Drives the Home page in bUnit against real ffmpeg runs on TestMedia files. Picks come from the
 * app's FilePicker, whose settable Pick the extern alias reaches, and saves go to a fixed path
 * through the SaverTo service. Clip lists can also be put straight into Utility.Videos. That list
 * is static, so the constructor, which xUnit runs before each test, clears it.
 */
extern alias app;

using System.Reflection;
using Bunit;
using CommunityToolkit.Maui.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using VideoJoiner.Classes;
using VideoJoiner.Views.Pages;
using FilePicker = app::Microsoft.Maui.Storage.FilePicker;

namespace VideoJoiner.Tests;

public class HomeTests : BunitContext
{
    /// <summary>
    /// ffmpeg work runs in the background, so WaitForAssertion retries for up to this long before
    /// failing.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(60);
    private readonly string _output = Path.Combine(TestMedia.Folder, "joined.mp4");

    public HomeTests()
    {
        Utility.Videos.Clear();
        Services.AddSingleton<IFileSaver>(new SaverTo(_output));
    }

    private IRenderedComponent<Home> RenderAndAdd(params string[] paths)
    {
        var picks = new Queue<string>(paths);
        // Each click dequeues the next path, so files are picked in the given order; a click past
        // the last path would throw from Dequeue.
        FilePicker.Pick = options => Task.FromResult(new FileResult(picks.Dequeue()));
        var home = Render<Home>();
        foreach (var path in paths)
        {
            var count = Utility.Videos.Count;
            home.Find(".btn-add-video").Click();
            // The wait ends when a clip is added or a modal is shown, so a file that fails to
            // load, as in the no-video test, ends it too instead of running out the time.
            home.WaitForAssertion(() => Assert.True(Utility.Videos.Count > count || home.FindAll(".modal.show").Count > 0), Wait);
        }
        return home;
    }

    private static IRenderedComponent<Home> WithClips(IRenderedComponent<Home> home, params string[] titles)
    {
        Utility.Videos.AddRange(titles.Select(title => new Video { Title = title }));
        // Re-rendering makes the page show the clips that were added to the list directly.
        home.Render();
        return home;
    }

    private static string Titles(IRenderedComponent<Home> home) => string.Join(" ", home.FindAll(".stream-item > div > span").Select(span => span.TextContent));

    private static string ShownModals(IRenderedComponent<Home> home) => string.Join("|", home.FindAll(".modal.show").Select(modal => modal.TextContent));

    [Fact]
    public void AddShowsTitleAndDurationAndConvertsOtherFormatsToMp4()
    {
        var home = RenderAndAdd(TestMedia.WithSound, TestMedia.Silent);

        Assert.Equal("sound.mp4 silent.avi", Titles(home));
        Assert.Equal(new[] { "00:00:02", "00:00:01" }, home.FindAll(".vid_dur_stream").Select(span => span.TextContent));
        Assert.All(home.FindAll(".stream-item img.w-100"), img => Assert.StartsWith("data:image/jpeg;base64,", img.GetAttribute("src")));
        Assert.Equal(TestMedia.WithSound, Utility.Videos[0].VideoPath);
        // The .avi is re-encoded to an .mp4 in the ConvertedVideos folder, while the .mp4 keeps
        // its own path.
        Assert.EndsWith(Path.Combine("ConvertedVideos", "silent.mp4"), Utility.Videos[1].VideoPath);
        Assert.True(File.Exists(Utility.Videos[1].VideoPath));
    }

    [Fact]
    public void PickingAFileWithNoVideoShowsTheErrorModal()
    {
        var home = RenderAndAdd(TestMedia.NoVideo);

        Assert.Empty(Utility.Videos);
        Assert.Contains("No video stream found in tone.wav", ShownModals(home));
    }

    [Fact]
    public void RemoveTakesOutThatClip()
    {
        var home = WithClips(Render<Home>(), "A", "B", "C");

        home.FindAll(".btn-remove")[1].Click();

        Assert.Equal("A C", Titles(home));
    }

    [Fact]
    public void DroppingAClipOnAnotherMovesItToThatPlace()
    {
        var home = WithClips(Render<Home>(), "A", "B", "C");

        // The dragged item is taken out and put in at the target's index: from A B C, moving index
        // 2 to 0 gives C A B, and then moving index 0 to 2 takes C out (A B) and puts it at 2,
        // giving A B C.
        home.FindAll(".sortable-item")[2].DragStart();
        home.FindAll(".sortable-item")[0].Drop();
        Assert.Equal("C A B", Titles(home));

        home.FindAll(".sortable-item")[0].DragStart();
        home.FindAll(".sortable-item")[2].Drop();
        Assert.Equal("A B C", Titles(home));
    }

    [Fact]
    public async Task StartJoinsTheClipsIntoTheSavedFile()
    {
        var home = RenderAndAdd(TestMedia.WithSound, TestMedia.Silent);

        home.FindAll("button").Single(button => button.TextContent.Contains("Start")).Click();

        home.WaitForAssertion(() => Assert.Contains("Concatenation Complete", ShownModals(home)), Wait);
        var joined = await Utility.GetVideoInfo(_output);
        Assert.Equal((320, 240), (joined.Width, joined.Height));
        // The clips last about 2 and 1 seconds, as the durations asserted above show, so the join
        // should be near 3 seconds. The join scales every clip to the first clip's size, which
        // must be 320x240 here.
        Assert.InRange(joined.Duration.TotalSeconds, 2.9, 3.2);
        Assert.Equal(100, Utility._currentVideoStreamingPercentage);

        // A page that is gone leaves no progress handler on Utility's static event.
        await DisposeComponentsAsync();
        // A field-like event keeps its handlers in a private field of the same name; null there
        // means every handler was removed.
        Assert.Null(typeof(Utility).GetField(nameof(Utility.OnConcatProgressChange), BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
    }

    [Fact]
    public void CancellingARunningJoinShowsTheErrorModal()
    {
        var home = RenderAndAdd(TestMedia.Long);

        home.FindAll("button").Single(button => button.TextContent.Contains("Start")).Click();
        // Only the join call is given -filter_complex, so this waits until the probes are past and
        // the join's ffmpeg is running before cancelling.
        home.WaitForAssertion(() => Assert.Contains("-filter_complex", Utility._ffmpegProcess.StartInfo.ArgumentList), Wait);
        home.FindAll(".modal")[0].QuerySelector(".modal-footer button").Click();
        // These indices are positions in the page's list of .modal elements, so changing the order
        // of Home's modals changes what these clicks press.
        home.FindAll(".modal")[3].QuerySelectorAll(".modal-footer button").Last().Click();

        home.WaitForAssertion(() => Assert.Contains("Concatenation Error", ShownModals(home)), Wait);
        // Both of Utility's checks, after a probe and after the join, word a killed ffmpeg this
        // way.
        Assert.Contains("ffmpeg stopped with exit code", ShownModals(home));
    }

    [Fact]
    public void ExitConfirmedQuitsTheApplication()
    {
        var mauiApp = MauiProgram.CreateMauiApp();
        var app = (App)mauiApp.Services.GetRequiredService<IApplication>();
        var quit = false;
        // The handler maps the "Terminate" command to this callback, so quit turns true only when
        // Application.Quit reaches it.
        var handler = new HostApplicationHandler(() => quit = true);
        handler.SetMauiContext(new MauiContext(mauiApp.Services));
        app.Handler = handler;
        var home = Render<Home>();

        home.FindAll("button").First(button => button.TextContent.Contains("Exit")).Click();
        // The Exit button alone does not quit; the confirmation below must be pressed as well.
        Assert.False(quit);
        home.FindAll(".modal")[5].QuerySelectorAll(".modal-footer button").Last().Click();

        Assert.True(quit);
    }
}
