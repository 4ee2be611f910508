using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace VideoJoiner.Classes;

/// <summary>
/// The clip list and every ffmpeg call. ffmpeg runs from the path App unpacks it to, and the
/// running process is kept in _ffmpegProcess so that a cancel or the window's close can kill it.
/// </summary>
public static class Utility
{
    public static List<Video> Videos = new List<Video>();

    /// <summary>
    /// Raised each time ffmpeg reports progress while joining; the bar reads
    /// _currentVideoStreamingPercentage (0 to 100).
    /// </summary>
    public static event Action OnConcatProgressChange;
    public static int _currentVideoStreamingPercentage = 0;
    public static Process _ffmpegProcess;

    //---------------------------------------------------------------------
    //  Read duration, size and frame rate from ffmpeg's report of a file
    //---------------------------------------------------------------------
    public static async Task<Video> GetVideoInfo(string path)
    {
        var (_, report) = await Task.Run(() => RunFfmpeg(null, "-hide_banner", "-i", path));

        // The size is the first WxH of two to five digits, so codec tags such as 0x31637661 are
        // passed over.
        var stream = Regex.Match(report, @"Stream #.*: Video: .*? (\d{2,5})x(\d{2,5})\b.*");
        if (!stream.Success)
        {
            throw new InvalidDataException("No video stream found in " + Path.GetFileName(path) + ".");
        }

        var video = new Video
        {
            Width = int.Parse(stream.Groups[1].Value),
            Height = int.Parse(stream.Groups[2].Value)
        };

        var duration = Regex.Match(report, @"Duration: (\d+):(\d{2}):(\d{2}(?:\.\d+)?)");
        if (duration.Success)
        {
            video.Duration = new TimeSpan(int.Parse(duration.Groups[1].Value), int.Parse(duration.Groups[2].Value), 0)
                + TimeSpan.FromSeconds(double.Parse(duration.Groups[3].Value, CultureInfo.InvariantCulture));
        }

        var frameRate = Regex.Match(stream.Value, @"([\d.]+) fps");
        if (frameRate.Success)
        {
            video.FrameRate = double.Parse(frameRate.Groups[1].Value, CultureInfo.InvariantCulture);
        }

        return video;
    }

    //---------------------------------------------------------------------
    //  Write the first frame of a video as a JPEG
    //---------------------------------------------------------------------
    public static async Task<bool> GetVideoThumbnail(string videoPath, string jpgPath)
    {
        var (exitCode, report) = await Task.Run(() => RunFfmpeg(null, "-hide_banner", "-y", "-i", videoPath, "-frames:v", "1", "-q:v", "2", jpgPath));
        return Succeeded("Error getting thumbnail: ", exitCode, report);
    }

    //---------------------------------------------------------------------
    //  Re-encode a video as an H.264/AAC .mp4
    //---------------------------------------------------------------------
    public static async Task<bool> ConvertToCommonFormat(string inputPath, string outputPath)
    {
        var (exitCode, report) = await Task.Run(() => RunFfmpeg(null, "-hide_banner", "-y", "-i", inputPath, "-c:v", "libx264", "-pix_fmt", "yuv420p", "-c:a", "aac", outputPath));
        return Succeeded("Error converting video: ", exitCode, report);
    }

    //---------------------------------------------------------------------
    //  Join Videos in list order into one re-encoded .mp4. Every clip is
    //  scaled (and padded) to the first clip's size and brought to its
    //  frame rate; a clip with no sound gets silence, so that the sound
    //  stays in step with the pictures.
    //---------------------------------------------------------------------
    public static (bool isSuccess, string errorMessage) ConcatenateAndReencodeVideos(string outputPath)
    {
        var clips = Videos.ToList();
        if (clips.Count == 0)
        {
            return (false, "There are no videos to join.");
        }

        var width = clips[0].Width;
        var height = clips[0].Height;
        // Segments of different frame rates make concat's output rate run away; 30 stands in for a
        // rate ffmpeg did not report.
        var frameRate = (clips[0].FrameRate > 0 ? clips[0].FrameRate : 30).ToString(CultureInfo.InvariantCulture);
        var arguments = new List<string> { "-hide_banner", "-y" };
        var silence = new List<string>();
        var silentInputs = 0;
        var filter = new StringBuilder();
        var segments = new StringBuilder();

        for (int i = 0; i < clips.Count; i++)
        {
            arguments.AddRange(new[] { "-i", clips[i].VideoPath });
            filter.Append($"[{i}:v:0]scale={width}:{height}:force_original_aspect_ratio=decrease,pad={width}:{height}:(ow-iw)/2:(oh-ih)/2,setsar=1,fps={frameRate}[v{i}];");

            var (probeExit, report) = RunFfmpeg(null, "-hide_banner", "-i", clips[i].VideoPath);
            // ffmpeg -i with no output file ends with 1; anything else means it was killed (a cancel).
            if (probeExit != 1)
            {
                return (false, $"ffmpeg stopped with exit code {probeExit}.");
            }
            var audio = $"{i}:a:0";
            if (!Regex.IsMatch(report, @"Stream #.*: Audio: "))
            {
                audio = $"{clips.Count + silentInputs++}:a:0";
                silence.AddRange(new[] { "-f", "lavfi", "-t", clips[i].Duration.TotalSeconds.ToString(CultureInfo.InvariantCulture), "-i", "anullsrc=channel_layout=stereo:sample_rate=44100" });
            }
            segments.Append($"[v{i}][{audio}]");
        }

        arguments.AddRange(silence);
        arguments.AddRange(new[]
        {
            "-filter_complex", $"{filter}{segments}concat=n={clips.Count}:v=1:a=1[v][a]",
            "-map", "[v]", "-map", "[a]",
            "-c:v", "libx264", "-pix_fmt", "yuv420p", "-c:a", "aac",
            "-progress", "pipe:1", "-nostats",
            outputPath
        });

        var total = clips.Sum(clip => clip.Duration.TotalMilliseconds);
        _currentVideoStreamingPercentage = 0;
        OnConcatProgressChange?.Invoke();

        var (exitCode, errors) = RunFfmpeg(line =>
        {
            // ffmpeg's progress report gives the time written so far in microseconds.
            if (line.StartsWith("out_time_us=") && long.TryParse(line.Substring(12), out long written) && total > 0)
            {
                _currentVideoStreamingPercentage = (int)Math.Clamp(written / 1000.0 / total * 100, 0, 100);
                OnConcatProgressChange?.Invoke();
            }
        }, arguments.ToArray());

        if (exitCode != 0)
        {
            return (false, $"ffmpeg stopped with exit code {exitCode}. {LastLine(errors)}");
        }

        _currentVideoStreamingPercentage = 100;
        OnConcatProgressChange?.Invoke();
        return (true, "");
    }

    //---------------------------------------------------------------------
    //  Run ffmpeg to its end. Its report (stderr) is returned; each line it
    //  writes to stdout goes to onOutputLine.
    //---------------------------------------------------------------------
    private static (int exitCode, string report) RunFfmpeg(Action<string> onOutputLine, params string[] arguments)
    {
        var info = new ProcessStartInfo(Globals.GetFfmpegPath())
        {
            RedirectStandardError = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        foreach (var argument in arguments)
        {
            info.ArgumentList.Add(argument);
        }

        var report = new StringBuilder();
        // Not disposed: Home and App still ask the last process whether it has exited.
        var process = new Process { StartInfo = info };
        process.ErrorDataReceived += (sender, e) => { if (e.Data != null) { lock (report) { report.AppendLine(e.Data); } } };
        process.OutputDataReceived += (sender, e) => { if (e.Data != null) { onOutputLine?.Invoke(e.Data); } };
        process.Start();
        _ffmpegProcess = process;
        process.BeginErrorReadLine();
        process.BeginOutputReadLine();
        process.WaitForExit();

        lock (report)
        {
            return (process.ExitCode, report.ToString());
        }
    }

    private static bool Succeeded(string what, int exitCode, string report)
    {
        if (exitCode != 0)
        {
            Console.WriteLine(what + LastLine(report));
        }
        return exitCode == 0;
    }

    private static string LastLine(string report)
    {
        return report.Trim().Split('\n').Last().Trim();
    }
}
