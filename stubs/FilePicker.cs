// Stand-ins for Microsoft.Maui.Storage's FilePicker, PickOptions and FilePickerFileType: on plain
// net10.0 the portable Essentials throws for them. PickAsync shows zenity's open dialog.
using System.Diagnostics;

namespace Microsoft.Maui.Storage;

public class FilePickerFileType
{
    public static readonly FilePickerFileType Videos = new FilePickerFileType("*.mp4", "*.mov", "*.m4v", "*.avi", "*.mkv", "*.wmv", "*.webm", "*.mpg", "*.mpeg", "*.3gp");

    public FilePickerFileType(params string[] patterns)
    {
        Value = patterns;
    }

    public IEnumerable<string> Value { get; }
}

public class PickOptions
{
    public string PickerTitle { get; set; }

    public FilePickerFileType FileTypes { get; set; }
}

public static class FilePicker
{
    // What PickAsync does; a test replaces it with its own pick.
    public static Func<PickOptions, Task<FileResult>> Pick { get; set; } = ShowOpenDialog;

    public static Task<FileResult> PickAsync(PickOptions options) => Pick(options);

    private static async Task<FileResult> ShowOpenDialog(PickOptions options)
    {
        var path = await RunZenity(CancellationToken.None, "--title=" + options.PickerTitle,
            "--file-filter=Videos | " + string.Join(" ", options.FileTypes.Value));
        return path is null ? null : new FileResult(path);
    }

    // Runs zenity's file dialog and gives the chosen path, or null when it is cancelled.
    internal static async Task<string> RunZenity(CancellationToken cancellationToken, params string[] arguments)
    {
        var info = new ProcessStartInfo("zenity") { RedirectStandardOutput = true };
        info.ArgumentList.Add("--file-selection");
        foreach (var argument in arguments)
        {
            info.ArgumentList.Add(argument);
        }

        using var process = Process.Start(info);
        var path = (await process.StandardOutput.ReadToEndAsync(cancellationToken)).Trim();
        await process.WaitForExitAsync(cancellationToken);
        return process.ExitCode == 0 && path.Length > 0 ? path : null;
    }
}
