// Stand-in for CommunityToolkit.Maui.Storage's file saver (the package is not served here).
// SaveAsync shows zenity's save dialog, writes the stream to the chosen path and returns it.

namespace CommunityToolkit.Maui.Storage;

public interface IFileSaver
{
    Task<FileSaverResult> SaveAsync(string initialPath, Stream stream, CancellationToken cancellationToken);
}

public record FileSaverResult(string FilePath, Exception Exception)
{
    public bool IsSuccessful => Exception is null;
}

public class FileSaver : IFileSaver
{
    public static IFileSaver Default { get; } = new FileSaver();

    public async Task<FileSaverResult> SaveAsync(string initialPath, Stream stream, CancellationToken cancellationToken)
    {
        var path = await Microsoft.Maui.Storage.FilePicker.RunZenity(cancellationToken, "--save", "--confirm-overwrite", "--filename=" + initialPath);
        if (path is null)
        {
            return new FileSaverResult(null, new OperationCanceledException("No file was chosen."));
        }

        using (var file = File.Create(path))
        {
            await stream.CopyToAsync(file, cancellationToken);
        }
        return new FileSaverResult(path, null);
    }
}
