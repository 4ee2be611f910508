using System.Diagnostics;
using CommunityToolkit.Maui.Storage;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VideoJoiner.Tests;

/// <summary>
/// The app data folder moved to a temp folder, ffmpeg unpacked there as App does at start, and
/// clips made by ffmpeg's lavfi.
/// </summary>
public static class TestMedia
{
    public static readonly string Folder = Directory.CreateTempSubdirectory("videojoiner-tests").FullName;
    public static readonly string WithSound;
    public static readonly string Silent;
    public static readonly string Long;
    public static readonly string NoVideo;

    static TestMedia()
    {
        // GetFolderPath gives "" for a folder that does not exist.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Folder, "config")).FullName);
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(Folder, true);
        App.CopyFfmpegToAppDataFolder().GetAwaiter().GetResult();
        WithSound = Make("sound.mp4", "-f lavfi -i testsrc=size=320x240:rate=25:duration=2 -f lavfi -i sine=duration=2 -c:v libx264 -pix_fmt yuv420p");
        Silent = Make("silent.avi", "-f lavfi -i testsrc=size=160x120:rate=30:duration=1 -c:v mpeg4");
        Long = Make("long.mp4", "-f lavfi -i testsrc=size=320x240:rate=25:duration=60 -c:v mpeg4");
        NoVideo = Make("tone.wav", "-f lavfi -i sine=duration=1");
    }

    private static string Make(string name, string arguments)
    {
        var path = Path.Combine(Folder, name);
        var info = new ProcessStartInfo("ffmpeg", "-v error -y " + arguments + " " + path);
        using var process = Process.Start(info);
        process.WaitForExit();
        return path;
    }
}

/// <summary>
/// The save dialog answered with a fixed path.
/// </summary>
public class SaverTo(string path) : IFileSaver
{
    public async Task<FileSaverResult> SaveAsync(string initialPath, Stream stream, CancellationToken cancellationToken)
    {
        using var file = File.Create(path);
        await stream.CopyToAsync(file, cancellationToken);
        return new FileSaverResult(path, null);
    }
}
