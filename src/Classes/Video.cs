namespace VideoJoiner.Classes;

/// <summary>
/// One clip in the list: where it is read from, what ffmpeg reported of it, and its thumbnail as
/// a data URI.
/// </summary>
public class Video
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string VideoPath { get; set; }
    public TimeSpan Duration { get; set; }
    public int Height { get; set; }
    public int Width { get; set; }
    public double FrameRate { get; set; }
    public string ThumbnailPath { get; set; }
}
