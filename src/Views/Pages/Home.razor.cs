/*
 * Runs the root page of a video-joining app, where the user builds an ordered list of clips in the
 * static Utility.Videos collection and then joins them into one output file on a background
 * thread. Adding a clip goes through a file picker and a Utility probe, stores a base64 thumbnail
 * and, for input that is not .mp4, swaps in a converted copy before inserting the clip at the
 * chosen position. Drag and drop, the per-item plus and remove buttons and the trailing add button
 * all edit that same shared list, and the page re-renders from it. Progress reported through the
 * static Utility.OnConcatProgressChange event repaints the progress bar, so the subscription made
 * in OnInitialized has to be undone in Dispose. Each dialog is a block of markup whose visibility
 * comes from one bool field, which the handlers flip before a render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Storage;
using VideoJoiner.Classes;
using VideoJoiner.Views.Components;
using CommunityToolkit.Maui.Storage;
using static VideoJoiner.Classes.Utility;

namespace VideoJoiner.Views.Pages;

/// <summary>
/// The route makes this the page at the app's root address, and the hand-written BuildRenderTree
/// below produces its markup. Blazor calls Dispose when the component is removed, which is where
/// the static event subscription is released.
/// </summary>
[Route("/")]
public class Home:ComponentBase, IDisposable
{
    /// <summary>
    /// Turns on the spinner overlay in the video section. AddVideo sets it before its slow steps
    /// and clears it in its finally block.
    /// </summary>
    private bool _isShowLoading = false;
    /// <summary>
    /// Shows the confirmation dialog for quitting the app. The Exit button sets it, and the
    /// dialog's No and close buttons clear it.
    /// </summary>
    private bool _isShowExitAppModal=false;

    /// <summary>
    /// Each of these four flags drives one concatenation dialog: progress, success, error and the
    /// confirmation to cancel a running job. JoinVideos opens the progress dialog before starting
    /// the work and closes it on the UI thread once a result arrives.
    /// </summary>
    private bool _isShowConcatenationProcessModal=false;
    private bool _isShowConcatenationSuccessModal=false;
    private bool _isShowConcatenationErrorModal = false;
    /// <summary>
    /// The progress dialog's Exit button sets this flag. The confirm dialog's Yes button then calls
    /// ExitConcatenation.
    /// </summary>
    private bool _isShowAskConcatenationExitModal = false;

    /// <summary>
    /// Flag and text for the general error dialog. AddVideo's catch block sets both together, so
    /// the dialog shows the caught exception's own message.
    /// </summary>
    private bool _showErrorModal = false;
    private string _errorMessage = "Something wents wrong, Please try again.";
    /// <summary>
    /// Text placed in the concatenation error dialog's textarea. JoinVideos overwrites it with the
    /// failed run's message each time before it opens that dialog.
    /// </summary>
    private string _concatError = "Concatenation Failed!";

    /// <summary>
    /// Blazor's dependency injection fills this in before the lifecycle methods run. JoinVideos
    /// uses it only to show a save dialog and obtain the output path.
    /// </summary>
    [Inject]
    private IFileSaver FileSave { get; set; }

    #region Life Cycle Methods
    /// <summary>
    /// Runs once when the component is first created. The handler is attached to a static event
    /// that outlives this page, so Dispose must remove the same handler.
    /// </summary>
    protected override void OnInitialized()
    {
        // Each raise of this event re-renders the page. That re-render is how the progress bar
        // width follows Utility._currentVideoStreamingPercentage during a join.
        Utility.OnConcatProgressChange += Home_OnConcatProgressChange;
    }
    #endregion

    #region MutableMethods

    #region Move Items in List
    /// <summary>
    /// Add a new video to the Videos collection at the specified index.
    /// </summary>
    /// <param name="index">The index at which to add the video. (0-based)</param>
    private async Task AddVideo(int index)
    {
        // Any exception from picking, probing, thumbnailing, conversion or insertion ends in the
        // catch block, which shows the general error dialog. The finally block hides the spinner
        // and re-renders in every case, including when the user cancels the picker and result is
        // null.
        try
        {
            // Pick a video file using the FilePicker
            var result = await FilePicker.PickAsync(new PickOptions
            {
                FileTypes = FilePickerFileType.Videos, // Specify the file type for videos
                PickerTitle = "Select a Video"
            });

            // Check if a file was selected
            if (result != null)
            {
                // Blazor does not re-render between the later awaits of an event handler; it
                // renders only at the first yield and again at completion. StateHasChanged is
                // therefore called here, otherwise the overlay would not appear until the whole
                // method had finished.
                _isShowLoading = true;
                // Writes the step text to the shared Globals.LoadingMessage. The overlay markup in
                // this class draws only a spinner and does not read that field.
                ShowLoadingMessage("Getting Video Info..");
                StateHasChanged();

                // Duration, Height, Width and FrameRate from this probe are copied onto the new
                // Video. Its Id is the list size plus one, so with three clips already listed the
                // new clip gets Id 4, whatever index it is inserted at.
                var videoDetails = await Utility.GetVideoInfo(result.FullPath);

                // Create a new video object
                var newVideo = new Video
                {
                    Id = Utility.Videos.Count + 1,
                    Title = result.FileName,
                    VideoPath = result.FullPath,
                    Duration = videoDetails.Duration,
                    Height = videoDetails.Height,
                    Width = videoDetails.Width,
                    FrameRate = videoDetails.FrameRate
                };

                // Picks a whole second in the range from zero up to, but not including, the
                // truncated duration. For a 90.7 s clip the cast gives 90, so values run from 0 to
                // 89. A clip shorter than one second calls Next(0, 0), which returns 0.
                var randomSeconds = new Random().Next(0, (int)videoDetails.Duration.TotalSeconds);
                var time = TimeSpan.FromSeconds(randomSeconds);
                // Thumbnails go under the ApplicationData special folder, in COMPANY_NAME, then
                // APP_NAME_WITH_VERSION, then Thumbnails. Each is named after the source file with
                // a .jpg extension, so picking clips/intro.mov writes intro.jpg.
                string thumbnailPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION, "Thumbnails", Path.GetFileNameWithoutExtension(result.FullPath) + ".jpg");

                // Ensure the directory exists
                var directory = Path.GetDirectoryName(thumbnailPath);
                // Directory.CreateDirectory also creates any missing parent folders, so one call
                // builds the whole folder chain on first use.
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                ShowLoadingMessage("Getting Video Thumbnail..");
                // GetVideoThumbnail reports success as a bool. On false the video is still added
                // and keeps whatever ThumbnailPath a new Video starts with.
                if (await Utility.GetVideoThumbnail(result.FullPath, thumbnailPath))
                {
                    // Convert the thumbnail to a Base64 string
                    var thumbnailBytes = File.ReadAllBytes(thumbnailPath);
                    // The image is embedded as a data URI so the list's img tag can show it
                    // straight from the string, without a URL pointing to the file on disk.
                    var base64Thumbnail = Convert.ToBase64String(thumbnailBytes);
                    newVideo.ThumbnailPath = $"data:image/jpeg;base64,{base64Thumbnail}";
                }

                ShowLoadingMessage("Getting Video Extension..");
                // The comparison is exact and case-sensitive. "clip.mp4" is used as it is, while
                // "clip.MP4", "clip.mov" and a file with no extension all go through conversion.
                if (Path.GetExtension(result.FileName) != ".mp4")
                {
                    ShowLoadingMessage("Converting Video to MP4 formate..");

                    // Converted copies go to a ConvertedVideos folder next to Thumbnails, with the
                    // same base name and a .mp4 extension, so picking clip.mov produces
                    // ConvertedVideos/clip.mp4.
                    var convertedVideoPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION, "ConvertedVideos", Path.GetFileNameWithoutExtension(result.FullPath) + ".mp4");

                    // Ensure the directory exists
                    var convertedVideoDirectory = Path.GetDirectoryName(convertedVideoPath);
                    if (!Directory.Exists(convertedVideoDirectory))
                    {
                        Directory.CreateDirectory(convertedVideoDirectory);
                    }

                    // VideoPath switches to the converted file only when conversion reports
                    // success. If it returns false, the original path is kept and no error is
                    // shown.
                    if (await Utility.ConvertToCommonFormat(result.FullPath, convertedVideoPath))
                    {
                        newVideo.VideoPath = convertedVideoPath;
                    }
                }
                // The clip is inserted through AddVideoAt, which drops it without an error if
                // index lies outside 0 to Count. The per-item plus buttons pass the clicked item's
                // current index, and the add button passes Count.
                ShowLoadingMessage("Success");

                // Add the new video at the specified index
                AddVideoAt(index, newVideo);
            }
        }
        catch (Exception ex)
        {
            // Keeps only the exception's message. If a step throws before AddVideoAt, the list is
            // left unchanged.
            _showErrorModal = true;
            _errorMessage = ex.Message;
        }
        finally
        {
            // Clearing the flag and re-rendering here means a cancelled pick, a success and a
            // failure all leave the page unblocked and showing the current list and dialogs.
            _isShowLoading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Valid indexes run from 0 to Count inclusive, where Count appends. With three videos, 0 puts
    /// the new one first and 3 puts it last, while -1 or 4 leave the list unchanged without an
    /// error.
    /// </summary>
    public void AddVideoAt(int index, Video video)
    {
        if (index >= 0 && index <= Utility.Videos.Count)
        {
            Utility.Videos.Insert(index, video);
        }
    }

    /// <summary>
    /// Remove a video from the Videos collection at the specified index.
    /// </summary>
    /// <param name="index">The index of the video to remove. (0-based)</param>
    public void RemoveVideoAt(int index)
    {
        // Accepts indexes from 0 to Count - 1. Anything else is ignored, including the -1 that
        // IndexOf returns for a video that is no longer in the list.
        if (index >= 0 && index < Utility.Videos.Count)
        {
            Utility.Videos.RemoveAt(index);
        }
    }
    #endregion
    #region Join Videos
    /// <summary>
    /// Join videos after validating their properties.
    /// </summary>
    public async Task JoinVideos()
    {
        using MemoryStream stream = new MemoryStream();
        // The save dialog serves only to choose the output path. An empty MemoryStream is written
        // under the suggested name video.mp4, and the resulting FilePath is handed to the
        // concatenation. If the user cancels, IsSuccessful is false and nothing else happens.
        var pickedFile = await FileSave.SaveAsync("video.mp4", stream, CancellationToken.None);

        if (pickedFile.IsSuccessful)
        {
            if (pickedFile?.FilePath is not null)
            {
                // The progress dialog is opened and rendered before the work starts, so it stays
                // visible for the whole run and its Exit button can reach ExitConcatenation.
                OpenConcatProcessModal();
                await InvokeAsync(StateHasChanged);
                // ConcatenateAndReencodeVideos is called synchronously, so it runs inside Task.Run
                // to keep the UI thread free for progress re-renders and the cancel dialog. Every
                // later change to component state is marshalled back through InvokeAsync.
                await Task.Run(async () =>
                {
                    (bool isSuccess, string errorMessage) concatResponse = (false, "An unknown error occurred.");
                    try
                    {
                        concatResponse = Utility.ConcatenateAndReencodeVideos(pickedFile.FilePath);
                    }
                    catch (Exception ex)
                    {
                        // When the call throws, the error dialog is opened here and then again by
                        // the block below, which also closes the progress dialog. concatResponse
                        // carries the exception message, so both paths show the same text.
                        Console.WriteLine($"Error: {ex.Message}");
                        concatResponse = (false, ex.Message);
                        _concatError = concatResponse.errorMessage;
                        OpenConcatErrorModal();
                        await InvokeAsync(StateHasChanged);
                    }

                    // Runs on the renderer's synchronization context. The progress dialog is
                    // closed, then exactly one of the success or error dialogs is opened depending
                    // on the returned flag, followed by a single re-render.
                    await InvokeAsync(() =>
                    {
                        CloseConcatProcessModal();

                        if (concatResponse.isSuccess)
                        {
                            OpenConcatSuccessModal();
                        }
                        else
                        {
                            _concatError = concatResponse.errorMessage;
                            OpenConcatErrorModal();
                        }

                        StateHasChanged();
                    });
                });
            }
        }
    }
    #endregion
    #region Concatenation Modal
    /// <summary>
    /// Acts only while Utility._ffmpegProcess is set and has not exited. The confirm dialog's flag
    /// is cleared only in that branch, and any exception from Kill is written to the console rather
    /// than shown on the page.
    /// </summary>
    private void ExitConcatenation()
    {
        // Check if there's an ongoing FFmpeg process and terminate it
        if (Utility._ffmpegProcess != null && !Utility._ffmpegProcess.HasExited)
        {
            try
            {
                _isShowAskConcatenationExitModal = false;
                Utility._ffmpegProcess.Kill();
                Console.WriteLine("FFmpeg process was cancelled.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error when cancelling FFmpeg process: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// These six helpers only flip dialog flags and never re-render. Callers rely on Blazor's
    /// automatic render after an event handler, or call StateHasChanged themselves as JoinVideos
    /// does.
    /// </summary>
    private void OpenConcatProcessModal()
    {
        _isShowConcatenationProcessModal = true;
    }

    private void CloseConcatProcessModal()
    {
        _isShowConcatenationProcessModal = false;
    }

    private void OpenConcatSuccessModal()
    {
        _isShowConcatenationSuccessModal = true;
    }

    private void CloseConcatSuccessModal()
    {
        _isShowConcatenationSuccessModal = false;
    }

    private void OpenConcatErrorModal()
    {
        _isShowConcatenationErrorModal = true;
    }
    private void CloseConcatErrorModal()
    {
        _isShowConcatenationErrorModal = false;
    }
    /// <summary>
    /// Declared async void because the event's handler type returns nothing. InvokeAsync moves the
    /// render onto the renderer's context, which is required whenever the event is raised from a
    /// thread other than the UI thread.
    /// </summary>
    private async void Home_OnConcatProgressChange()
    {
        // Ensure UI updates are done on the UI thread
        await InvokeAsync(StateHasChanged);
    }
    /// <summary>
    /// Show message to the user
    /// </summary>
    /// <param name="message">Text to show in loading modal</param>
    public void ShowLoadingMessage(string message)
    {
        // Stores the text in a static shared field rather than on this component.
        Globals.LoadingMessage = message;
    }
    /// <summary>
    /// Unsubscribe to events to free resources
    /// </summary>
    public void Dispose()
    {
        // Must remove the same handler that OnInitialized added. The event is static, so a
        // leftover subscription would keep this instance alive and keep asking it to render after
        // disposal.
        Utility.OnConcatProgressChange -= Home_OnConcatProgressChange;
    }
    #endregion

    // Handler to update your list after a drag & drop operation:
    private void HandleUpdate((int fromIndex, int toIndex) indices)
    {
        // Receives the from and to indexes that SortableList sends through OnUpdate after a drag.
        var (fromIndex, toIndex) = indices;
        // Equal indexes mean nothing moved, so the list is not touched and no render is requested.
        if (fromIndex == toIndex)
            return;

        var videosList = Utility.Videos;
        var item = videosList[fromIndex];
        // Removing first shifts every later item down by one, and toIndex is then applied to the
        // shorter list. With [A, B, C, D], moving 1 to 3 removes B to give [A, C, D]; 3 equals the
        // new Count, so B is appended, giving [A, C, D, B]. Moving 3 to 1 gives [A, D, B, C].
        videosList.RemoveAt(fromIndex);

        // Based on desired insertion behavior, one may need to adjust toIndex.
        // For example, if moving forward, toIndex may be computed after removal.
        if (toIndex < videosList.Count)
            videosList.Insert(toIndex, item);
        else
            videosList.Add(item);

        // The shared list was changed in place, so this re-render makes the displayed order match
        // it.
        StateHasChanged();
    }

    public async Task Exit()
    {
        // Quits the whole MAUI application through the current Application object. The only caller
        // is the Yes button of the app-exit confirmation dialog.
        App.Current.Quit();
    }
    #endregion

    #region Layout
    /// <summary>
    /// Builds the whole page by hand. The integer passed to each builder call is a sequence number
    /// that Blazor's diff uses to match frames between renders, so each number must stay a fixed
    /// literal tied to its place in the code. A block that is not emitted simply skips its numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Page header
        builder.AddMarkupContent(0, "<section><div class=\"container-fluid\"><div class=\"row\"><div class=\"card\"><div class=\"card-body\"><div class=\"d-flex flex-wrap gap-2 align-items-center\"><img src=\"assets/images/play.png\" class=\"top-vid-img\" alt=\"image\">\r\n                        <h2 class=\"mb-0\">\r\n                            Video Joiner\r\n                        </h2></div></div></div></div></div></section>\r\n");

        // Video list section
        builder.OpenElement(1, "section");
        builder.AddAttribute(2, "class", "vid-sec mt-4 px-0 px-md-5");
        // The overlay is emitted only while AddVideo is working. When it is absent, sequence
        // number 3 is skipped and nothing after it shifts.
        if (_isShowLoading)
        {
            builder.AddMarkupContent(3, "<div class=\"overlay-loading\"><div class=\"spinner\"></div></div>");
        }
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "container-fluid");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "card rounded-4");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "card-body ");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "scroll-container");
        // The sortable list is rendered only when there is at least one clip. With an empty list,
        // only the add-video button below appears.
        if (Utility.Videos.Count > 0)
        {
            builder.OpenComponent<SortableList<Video>>(14);
            // Passes the shared collection object itself, so the component displays, and
            // HandleUpdate edits, the same list.
            builder.AddAttribute(15, "Items", Utility.Videos);
            builder.AddAttribute(16, "OnUpdate", EventCallback.Factory.Create<(int, int)>(this, HandleUpdate));
            // The item template draws, for each Video, a plus button that inserts before it, the
            // thumbnail with its duration badge, the title and a remove button. Its sequence
            // numbers belong to the template's own builder.
            builder.AddAttribute(17, "SortableItemTemplate", (RenderFragment<Video>)(video => itemBuilder =>
            {
                itemBuilder.OpenElement(18, "div");
                itemBuilder.AddAttribute(19, "class", "d-flex flex-row main-con-stream align-items-center no-select");

                itemBuilder.OpenElement(20, "div");
                itemBuilder.AddAttribute(21, "class", "position-relative stream-item-plus");
                itemBuilder.OpenElement(22, "button");
                itemBuilder.AddAttribute(23, "class", "btn btn-plus");
                // The index is looked up at click time, not at render time, so after a reorder the
                // new clip still lands directly before this one. AddVideo(i) pushes this video to
                // i + 1.
                itemBuilder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddVideo(Utility.Videos.IndexOf(video))));
                itemBuilder.AddMarkupContent(25, "<img src=\"assets/images/plus.png\" alt=\"image\">");
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
                itemBuilder.AddMarkupContent(26, "\r\n                                        ");

                itemBuilder.OpenElement(27, "div");
                itemBuilder.AddAttribute(28, "class", "position-relative stream-item");
                itemBuilder.OpenElement(29, "div");
                itemBuilder.AddAttribute(30, "class", "position-relative");
                itemBuilder.OpenElement(31, "div");
                itemBuilder.AddAttribute(32, "class", "position-relative");
                itemBuilder.OpenElement(33, "img");
                // Holds the data URI that AddVideo built.
                itemBuilder.AddAttribute(34, "src", video.ThumbnailPath);
                itemBuilder.AddAttribute(35, "class", "w-100");
                itemBuilder.AddAttribute(36, "alt", "image");
                itemBuilder.CloseElement();
                itemBuilder.AddMarkupContent(37, "\r\n                                                    ");
                itemBuilder.OpenElement(38, "span");
                itemBuilder.AddAttribute(39, "class", "vid_dur_stream");
                // The format shows the TimeSpan's hours component, which leaves out whole days.
                // 1:05:09 renders as 01:05:09, while a 26-hour clip shows 02:00:00; the colons are
                // escaped because custom TimeSpan formats require it.
                itemBuilder.AddContent(40, video.Duration.ToString("hh\\:mm\\:ss"));
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
                itemBuilder.AddMarkupContent(41, "\r\n                                                ");
                itemBuilder.OpenElement(42, "span");
                itemBuilder.AddContent(43, video.Title);
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
                itemBuilder.AddMarkupContent(44, "\r\n                                            ");
                itemBuilder.OpenElement(45, "button");
                itemBuilder.AddAttribute(46, "class", "btn btn-transparent p-0 btn-remove");
                // Uses the same click-time lookup as the plus button. If the video is already
                // gone, IndexOf gives -1 and RemoveVideoAt ignores it.
                itemBuilder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { RemoveVideoAt(Utility.Videos.IndexOf(video)); }));
                itemBuilder.AddMarkupContent(48, "<img src=\"assets/images/remove.png\" class=\"stream-cross\" alt=\"image\">");
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();

                itemBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "position-relative stream-item-add");
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "w-100");
        builder.OpenElement(53, "button");
        builder.AddAttribute(54, "class", "btn btn-transparent p-0 w-100 btn-add-video");
        // Passing Count makes AddVideo append the new clip at the end of the list.
        builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddVideo(Utility.Videos.Count)));
        builder.AddMarkupContent(56, "<img src=\"assets/images/add-video.png\" class=\"w-100\" alt=\"image\">");
        builder.CloseElement(); // button
        builder.CloseElement(); // w-100
        builder.CloseElement(); // stream-item-add
        builder.CloseElement(); // scroll-container
        builder.CloseElement(); // card-body
        builder.CloseElement(); // card
        builder.CloseElement(); // row
        builder.AddMarkupContent(57, "\r\n        ");

        // Action buttons
        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "row mt-3");
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "d-flex justify-content-between");
        builder.OpenElement(62, "button");
        builder.AddAttribute(63, "class", "btn btn-cust btn-lg");
        // Opens only the confirmation dialog. Quitting happens in Exit, which that dialog's Yes
        // button calls.
        builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _isShowExitAppModal = true; }));
        builder.AddMarkupContent(65, "<img src=\"assets/images/exit.png\" width=\"28\" class=\"me-1\" alt=\"image\"> Exit");
        builder.CloseElement();
        builder.AddMarkupContent(66, "\r\n                ");
        builder.OpenElement(67, "button");
        builder.AddAttribute(68, "class", "btn btn-cust btn-lg");
        // Starts JoinVideos, whose save dialog appears first. The progress dialog opens only after
        // a path has been chosen.
        builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, JoinVideos));
        builder.AddMarkupContent(70, "<img src=\"assets/images/play-button.png\" width=\"28\" class=\"me-1\" alt=\"image\"> Start");
        builder.CloseElement();
        builder.CloseElement(); // d-flex
        builder.CloseElement(); // row mt-3
        builder.CloseElement(); // container-fluid
        builder.CloseElement(); // section
        builder.AddMarkupContent(71, "\r\n\r\n");
        builder.AddMarkupContent(72, "<div class=\"com-logo-con\"><img src=\"assets/images/logoaboutus.png\" class=\"com-logo\" alt=\"image\"></div>\r\n\r\n");

        // Concatenation progress modal
        builder.OpenElement(73, "div");
        // A dialog is shown by adding "show d-block" to its class while its flag is true; with the
        // flag false only "modal fade" remains and the dialog stays hidden. JoinVideos opens this
        // one and closes it on the UI thread when the run ends.
        builder.AddAttribute(74, "class", "modal fade " + (_isShowConcatenationProcessModal ? "show d-block" : ""));
        builder.AddAttribute(75, "tabindex", "-1");
        builder.AddAttribute(76, "role", "dialog");
        builder.AddAttribute(77, "aria-labelledby", "exampleModal-2Label");
        builder.AddAttribute(78, "aria-hidden", !_isShowConcatenationProcessModal);
        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "modal-dialog modal-dialog-centered modal-lg");
        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "modal-content");
        // The header's close button in this markup has no handler bound, so the dialog is left
        // through the footer's Exit button.
        builder.AddMarkupContent(83, "<div class=\"modal-header\"><h1 class=\"modal-title fs-3 mb-0\" id=\"exampleModal-2Label\"><img src=\"assets/images/play.png\" width=\"35\" class=\"me-2 img-pos\" alt=\"image\">Video Concatenation In Progress</h1>\r\n                <button type=\"button\" class=\"btn btn-transparent\" data-bs-dismiss=\"modal\" aria-label=\"Close\"><img src=\"assets/images/close.png\" width=\"15\" alt=\"image\"></button></div>\r\n            ");
        builder.OpenElement(84, "div");
        builder.AddAttribute(85, "class", "modal-body");
        builder.OpenElement(86, "div");
        builder.AddAttribute(87, "class", "modal-form-sec text-center");
        builder.AddMarkupContent(88, "<img src=\"assets/images/buffering.gif\" width=\"80\" alt=\"image\">\r\n                    ");
        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "pg-con px-md-3 px-2");
        builder.OpenElement(91, "div");
        builder.AddAttribute(92, "class", "pg-bar");
        builder.OpenElement(93, "div");
        builder.AddAttribute(94, "class", "pg-fill");
        // The width is recomputed on every render from Utility._currentVideoStreamingPercentage; a
        // value of 42 gives "width: 42%;". The renders that OnConcatProgressChange requests are
        // what move the bar.
        builder.AddAttribute(95, "style", "width: " + Utility._currentVideoStreamingPercentage.ToString() + "%;");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(96, "\r\n                    ");
        builder.AddMarkupContent(97, "<div class=\"mt-2 text-center h5\">\r\n                        Please wait while your videos are being concatenated. This may take a few moments.\r\n                    </div>");
        builder.CloseElement(); // modal-form-sec
        builder.CloseElement(); // modal-body
        builder.AddMarkupContent(98, "\r\n            ");
        builder.OpenElement(99, "div");
        builder.AddAttribute(100, "class", "modal-footer");
        builder.OpenElement(101, "button");
        builder.AddAttribute(102, "type", "button");
        builder.AddAttribute(103, "class", "btn btn-cust btn-common");
        builder.AddAttribute(104, "data-bs-dismiss", "modal");
        // Stops nothing by itself. It opens the cancel-confirmation dialog, whose Yes button calls
        // ExitConcatenation.
        builder.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _isShowAskConcatenationExitModal = true; }));
        builder.AddMarkupContent(106, "<img src=\"assets/images/exit.png\" width=\"28\" class=\"me-1\" alt=\"image\">Exit");
        builder.CloseElement(); // button
        builder.CloseElement(); // modal-footer
        builder.CloseElement(); // modal-content
        builder.CloseElement(); // modal-dialog
        builder.CloseElement(); // modal
        builder.AddMarkupContent(107, "\r\n\r\n");

        // Concatenation success modal
        builder.OpenElement(108, "div");
        // JoinVideos' UI-thread block opens this dialog on success. Both its close button and its
        // Okay button call CloseConcatSuccessModal.
        builder.AddAttribute(109, "class", "modal fade " + (_isShowConcatenationSuccessModal ? "show d-block" : ""));
        builder.AddAttribute(110, "tabindex", "-1");
        builder.AddAttribute(111, "aria-labelledby", "exampleModal-3Label");
        builder.AddAttribute(112, "aria-hidden", !_isShowConcatenationSuccessModal);
        builder.OpenElement(113, "div");
        builder.AddAttribute(114, "class", "modal-dialog  modal-dialog-centered");
        builder.OpenElement(115, "div");
        builder.AddAttribute(116, "class", "modal-content");
        builder.OpenElement(117, "div");
        builder.AddAttribute(118, "class", "modal-header");
        builder.AddMarkupContent(119, "<h1 class=\"modal-title fs-3 mb-0\" id=\"exampleModal-3Label\"><img src=\"assets/images/play.png\" width=\"35\" class=\"me-2 img-pos\" alt=\"image\">Concatenation Complete</h1>\r\n                ");
        builder.OpenElement(120, "button");
        builder.AddAttribute(121, "type", "button");
        builder.AddAttribute(122, "class", "btn btn-transparent");
        builder.AddAttribute(123, "data-bs-dismiss", "modal");
        builder.AddAttribute(124, "aria-label", "Close");
        builder.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseConcatSuccessModal));
        builder.AddMarkupContent(126, "<img src=\"assets/images/close.png\" width=\"15\" alt=\"image\">");
        builder.CloseElement();
        builder.CloseElement(); // modal-header
        builder.AddMarkupContent(127, "\r\n            ");
        builder.AddMarkupContent(128, "<div class=\"modal-body\"><div class=\"modal-form-sec text-center\"><img src=\"assets/images/correct.png\" width=\"80\" alt=\"image\">\r\n                    <div class=\"mt-2 text-center h5\">\r\n                        All your videos have been successfully concatenated.\r\n                    </div></div></div>\r\n            ");
        builder.OpenElement(129, "div");
        builder.AddAttribute(130, "class", "modal-footer");
        builder.OpenElement(131, "button");
        builder.AddAttribute(132, "type", "button");
        builder.AddAttribute(133, "class", "btn btn-cust btn-set-width");
        builder.AddAttribute(134, "data-bs-dismiss", "modal");
        builder.AddAttribute(135, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseConcatSuccessModal));
        builder.AddContent(136, "Okay");
        builder.CloseElement(); // button
        builder.CloseElement(); // modal-footer
        builder.CloseElement(); // modal-content
        builder.CloseElement(); // modal-dialog
        builder.CloseElement(); // modal
        builder.AddMarkupContent(137, "\r\n\r\n");

        // Concatenation error modal
        builder.OpenElement(138, "div");
        // Displays _concatError, which holds either the message returned by the run or the message
        // of the exception it threw.
        builder.AddAttribute(139, "class", "modal fade " + (_isShowConcatenationErrorModal ? "show d-block" : ""));
        builder.AddAttribute(140, "tabindex", "-1");
        builder.AddAttribute(141, "aria-labelledby", "errorModalLabel");
        builder.AddAttribute(142, "aria-hidden", !_isShowConcatenationErrorModal);
        builder.OpenElement(143, "div");
        builder.AddAttribute(144, "class", "modal-dialog modal-dialog-centered modal-lg");
        builder.OpenElement(145, "div");
        builder.AddAttribute(146, "class", "modal-content");
        builder.OpenElement(147, "div");
        builder.AddAttribute(148, "class", "modal-header");
        builder.AddMarkupContent(149, "<h3 class=\"modal-title fs-3 mb-0\"><img src=\"assets/images/play.png\" width=\"30\" alt=\"image\">Concatenation Error</h3>\r\n                ");
        builder.OpenElement(150, "button");
        builder.AddAttribute(151, "class", "btn btn-transparent py-0 px-0");
        builder.AddAttribute(152, "type", "button");
        builder.AddAttribute(153, "data-bs-dismiss", "modal");
        builder.AddAttribute(154, "aria-label", "Close");
        builder.AddAttribute(155, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseConcatErrorModal));
        builder.AddMarkupContent(156, "<img src=\"assets/images/close.png\" width=\"18\" alt=\"image\">");
        builder.CloseElement();
        builder.CloseElement(); // modal-header
        builder.AddMarkupContent(157, "\r\n            ");
        builder.OpenElement(158, "div");
        builder.AddAttribute(159, "class", "modal-body");
        builder.OpenElement(160, "div");
        builder.OpenElement(161, "div");
        builder.AddAttribute(162, "class", "input-group flatpicker-calender");
        builder.OpenElement(163, "textarea");
        builder.AddAttribute(164, "class", "form-control noresize setmsg-hg");
        // The message is added as text content of the textarea, so it is HTML-encoded rather than
        // read as markup.
        builder.AddContent(165, _concatError);
        builder.CloseElement(); // textarea
        builder.CloseElement(); // input-group
        builder.CloseElement();
        builder.CloseElement(); // modal-body
        builder.AddMarkupContent(166, "\r\n            ");
        builder.OpenElement(167, "div");
        builder.AddAttribute(168, "class", "modal-footer text-start");
        builder.OpenElement(169, "button");
        builder.AddAttribute(170, "type", "button");
        builder.AddAttribute(171, "class", "btn btn-cust btn-set-width");
        builder.AddAttribute(172, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseConcatErrorModal));
        builder.AddContent(173, "Ok");
        builder.CloseElement(); // button
        builder.CloseElement(); // modal-footer
        builder.CloseElement(); // modal-content
        builder.CloseElement(); // modal-dialog
        builder.CloseElement(); // modal
        builder.AddMarkupContent(174, "\r\n\r\n");

        // Confirm cancelling concatenation modal
        builder.OpenElement(175, "div");
        // Cancel-confirmation dialog shown over the progress dialog. No and close only clear the
        // flag, while Yes calls ExitConcatenation.
        builder.AddAttribute(176, "class", "modal fade " + (_isShowAskConcatenationExitModal ? "show d-block" : ""));
        builder.AddAttribute(177, "tabindex", "-1");
        builder.AddAttribute(178, "aria-labelledby", "exampleModal-3Label");
        builder.AddAttribute(179, "aria-hidden", !_isShowAskConcatenationExitModal);
        builder.OpenElement(180, "div");
        builder.AddAttribute(181, "class", "modal-dialog modal-dialog-centered");
        builder.OpenElement(182, "div");
        builder.AddAttribute(183, "class", "modal-content");
        builder.OpenElement(184, "div");
        builder.AddAttribute(185, "class", "modal-header");
        builder.AddMarkupContent(186, "<h1 class=\"modal-title fs-3 mb-0\" id=\"exampleModal-3Label\"><img src=\"assets/images/play.png\" width=\"35\" class=\"me-2 img-pos\" alt=\"image\">Confirm Exit</h1>\r\n                ");
        builder.OpenElement(187, "button");
        builder.AddAttribute(188, "type", "button");
        builder.AddAttribute(189, "class", "btn btn-transparent");
        builder.AddAttribute(190, "data-bs-dismiss", "modal");
        builder.AddAttribute(191, "aria-label", "Close");
        builder.AddAttribute(192, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _isShowAskConcatenationExitModal = false; }));
        builder.AddMarkupContent(193, "<img src=\"assets/images/close.png\" width=\"15\" alt=\"image\">");
        builder.CloseElement();
        builder.CloseElement(); // modal-header
        builder.AddMarkupContent(194, "\r\n            ");
        builder.AddMarkupContent(195, "<div class=\"modal-body\"><div class=\"modal-form-sec text-center\"><img src=\"assets/images/question-mark.png\" width=\"80\" alt=\"image\">\r\n                    <div class=\"mt-2 text-center h5\">\r\n                        Are you sure you want to exit? <br> Any ongoing video concatenation will be lost if you proceed.\r\n                    </div></div></div>\r\n            ");
        builder.OpenElement(196, "div");
        builder.AddAttribute(197, "class", "modal-footer");
        builder.OpenElement(198, "button");
        builder.AddAttribute(199, "type", "button");
        builder.AddAttribute(200, "class", "btn btn-cust btn-set-width");
        builder.AddAttribute(201, "data-bs-dismiss", "modal");
        builder.AddAttribute(202, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _isShowAskConcatenationExitModal = false; }));
        builder.AddContent(203, "No");
        builder.CloseElement();
        builder.AddMarkupContent(204, "\r\n                ");
        builder.OpenElement(205, "button");
        builder.AddAttribute(206, "type", "button");
        builder.AddAttribute(207, "class", "btn btn-cust btn-set-width");
        builder.AddAttribute(208, "data-bs-dismiss", "modal");
        builder.AddAttribute(209, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExitConcatenation));
        builder.AddContent(210, "Yes");
        builder.CloseElement();
        builder.CloseElement(); // modal-footer
        builder.CloseElement(); // modal-content
        builder.CloseElement(); // modal-dialog
        builder.CloseElement(); // modal
        builder.AddMarkupContent(211, "\r\n\r\n");

        // General error modal
        builder.OpenElement(212, "div");
        // General error dialog for failures while adding a clip. Both of its buttons close it by
        // clearing _showErrorModal.
        builder.AddAttribute(213, "class", "modal fade " + (_showErrorModal ? "show d-block" : ""));
        builder.AddAttribute(214, "tabindex", "-1");
        builder.AddAttribute(215, "aria-labelledby", "exampleModal-3Label");
        builder.AddAttribute(216, "aria-hidden", !_showErrorModal);
        builder.OpenElement(217, "div");
        builder.AddAttribute(218, "class", "modal-dialog modal-dialog-centered");
        builder.OpenElement(219, "div");
        builder.AddAttribute(220, "class", "modal-content");
        builder.OpenElement(221, "div");
        builder.AddAttribute(222, "class", "modal-header");
        builder.AddMarkupContent(223, "<h1 class=\"modal-title fs-3 mb-0\" id=\"exampleModal-3Label\"><img src=\"assets/images/play.png\" width=\"35\" class=\"me-2 img-pos\" alt=\"image\">Please Try Again</h1>\r\n                ");
        builder.OpenElement(224, "button");
        builder.AddAttribute(225, "type", "button");
        builder.AddAttribute(226, "class", "btn btn-transparent");
        builder.AddAttribute(227, "data-bs-dismiss", "modal");
        builder.AddAttribute(228, "aria-label", "Close");
        builder.AddAttribute(229, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showErrorModal = false; }));
        builder.AddMarkupContent(230, "<img src=\"assets/images/close.png\" width=\"15\" alt=\"image\">");
        builder.CloseElement();
        builder.CloseElement(); // modal-header
        builder.AddMarkupContent(231, "\r\n            ");
        builder.OpenElement(232, "div");
        builder.OpenElement(233, "div");
        builder.AddAttribute(234, "class", "input-group flatpicker-calender");
        builder.OpenElement(235, "textarea");
        builder.AddAttribute(236, "class", "form-control noresize setmsg-hg");
        // Shows the exception message stored by AddVideo's catch block, encoded as text in the
        // same way as the concatenation error.
        builder.AddContent(237, _errorMessage);
        builder.CloseElement(); // textarea
        builder.CloseElement(); // input-group
        builder.CloseElement();
        builder.AddMarkupContent(238, "\r\n            ");
        builder.OpenElement(239, "div");
        builder.AddAttribute(240, "class", "modal-footer");
        builder.OpenElement(241, "button");
        builder.AddAttribute(242, "type", "button");
        builder.AddAttribute(243, "class", "btn btn-cust btn-set-width");
        builder.AddAttribute(244, "data-bs-dismiss", "modal");
        builder.AddAttribute(245, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showErrorModal = false; }));
        builder.AddContent(246, "Okay");
        builder.CloseElement(); // button
        builder.CloseElement(); // modal-footer
        builder.CloseElement(); // modal-content
        builder.CloseElement(); // modal-dialog
        builder.CloseElement(); // modal
        builder.AddMarkupContent(247, "\r\n\r\n");

        // Confirm exit application modal
        builder.OpenElement(248, "div");
        // App-exit confirmation dialog. No and close clear _isShowExitAppModal, and Yes calls
        // Exit, which quits the application.
        builder.AddAttribute(249, "class", "modal fade " + (_isShowExitAppModal ? "show d-block" : ""));
        builder.AddAttribute(250, "tabindex", "-1");
        builder.AddAttribute(251, "aria-labelledby", "exampleModal-3Label");
        builder.AddAttribute(252, "aria-hidden", !_isShowExitAppModal);
        builder.OpenElement(253, "div");
        builder.AddAttribute(254, "class", "modal-dialog modal-dialog-centered");
        builder.OpenElement(255, "div");
        builder.AddAttribute(256, "class", "modal-content");
        builder.OpenElement(257, "div");
        builder.AddAttribute(258, "class", "modal-header");
        builder.AddMarkupContent(259, "<h1 class=\"modal-title fs-3 mb-0\" id=\"exampleModal-3Label\"><img src=\"assets/images/play.png\" width=\"35\" class=\"me-2 img-pos\" alt=\"image\">Confirm Exit</h1>\r\n                ");
        builder.OpenElement(260, "button");
        builder.AddAttribute(261, "type", "button");
        builder.AddAttribute(262, "class", "btn btn-transparent");
        builder.AddAttribute(263, "data-bs-dismiss", "modal");
        builder.AddAttribute(264, "aria-label", "Close");
        builder.AddAttribute(265, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _isShowExitAppModal = false; }));
        builder.AddMarkupContent(266, "<img src=\"assets/images/close.png\" width=\"15\" alt=\"image\">");
        builder.CloseElement();
        builder.CloseElement(); // modal-header
        builder.AddMarkupContent(267, "\r\n            ");
        builder.AddMarkupContent(268, "<div class=\"modal-body\"><div class=\"modal-form-sec text-center\"><img src=\"assets/images/question-mark.png\" width=\"80\" alt=\"image\">\r\n                    <div class=\"mt-2 text-center h5\">\r\n                        Are you sure you want to exit?\r\n                    </div></div></div>\r\n            ");
        builder.OpenElement(269, "div");
        builder.AddAttribute(270, "class", "modal-footer");
        builder.OpenElement(271, "button");
        builder.AddAttribute(272, "type", "button");
        builder.AddAttribute(273, "class", "btn btn-cust btn-set-width");
        builder.AddAttribute(274, "data-bs-dismiss", "modal");
        builder.AddAttribute(275, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _isShowExitAppModal = false; }));
        builder.AddContent(276, "No");
        builder.CloseElement();
        builder.AddMarkupContent(277, "\r\n                ");
        builder.OpenElement(278, "button");
        builder.AddAttribute(279, "type", "button");
        builder.AddAttribute(280, "class", "btn btn-cust btn-set-width");
        builder.AddAttribute(281, "data-bs-dismiss", "modal");
        builder.AddAttribute(282, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Exit));
        builder.AddContent(283, "Yes");
        builder.CloseElement();
        builder.CloseElement(); // modal-footer
        builder.CloseElement(); // modal-content
        builder.CloseElement(); // modal-dialog
        builder.CloseElement(); // modal
    }
    #endregion
}
