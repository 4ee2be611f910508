/*
 * Exercises Utility's ffmpeg-backed helpers on clips that TestMedia generates and on a path that
 * never exists, checking both the parsed values and how failures surface. Utility.Videos is shared
 * static state, so the constructor clears it before each test.
 */
using VideoJoiner.Classes;

namespace VideoJoiner.Tests;

public class UtilityTests
{
    private readonly string _missing = Path.Combine(TestMedia.Folder, "missing.mp4");

    public UtilityTests()
    {
        Utility.Videos.Clear();
    }

    [Fact]
    public async Task GetVideoInfoReadsSizeFrameRateAndDurationOfTheVideoStream()
    {
        // The h264 stream's line names its codec tag 0x31637661 before the size.
        var video = await Utility.GetVideoInfo(TestMedia.WithSound);

        // The frame rate is compared as a double, so 25 fps must parse to exactly 25.0.
        Assert.Equal((320, 240, 25.0), (video.Width, video.Height, video.FrameRate));
        Assert.Equal(TimeSpan.FromSeconds(2), video.Duration);
        // A missing file raises InvalidDataException rather than returning a default Video.
        await Assert.ThrowsAsync<InvalidDataException>(() => Utility.GetVideoInfo(_missing));
    }

    [Fact]
    public async Task ThumbnailAndConversionOfAMissingFileReportFailure()
    {
        Assert.False(await Utility.GetVideoThumbnail(_missing, Path.Combine(TestMedia.Folder, "missing.jpg")));
        Assert.False(await Utility.ConvertToCommonFormat(_missing, Path.Combine(TestMedia.Folder, "converted.mp4")));
    }

    [Fact]
    public void JoinFailsWithNoClipsAndWithFfmpegsErrorForAMissingClip()
    {
        var output = Path.Combine(TestMedia.Folder, "failed.mp4");
        Assert.False(Utility.ConcatenateAndReencodeVideos(output).isSuccess);

        Utility.Videos.Add(new Video { Title = "missing.mp4", VideoPath = _missing, Width = 320, Height = 240, Duration = TimeSpan.FromSeconds(1) });
        var (isSuccess, errorMessage) = Utility.ConcatenateAndReencodeVideos(output);

        Assert.False(isSuccess);
        // The error message carries ffmpeg's own text for the missing input.
        Assert.Contains("No such file or directory", errorMessage);
    }
}
