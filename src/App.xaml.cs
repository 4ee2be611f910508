/*
 * Sets up the app's single main page, copies an embedded ffmpeg binary into an app data path on
 * start, and cleans up when the window closes. OnStart runs the copy in the background and hooks
 * the window's Destroying event. OnSleep and OnResume unhook and rehook that handler. On close,
 * the handler empties the Thumbnails and ConvertedVideos folders and kills the shared ffmpeg
 * process in Utility. On Windows only, each new window is sized and placed from Globals.FormState,
 * and every later size change writes the window's bounds back into it.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Linq;
using VideoJoiner.Classes;
using static VideoJoiner.Classes.Globals;


namespace VideoJoiner
{
    public partial class App : Application
    {

        /// <summary>
        /// Kept as a field so the lifecycle overrides can reach the page's Window when they add or
        /// remove the Destroying handler.
        /// </summary>
        private MainPage _mainPage;

        public App()
        {
            InitializeComponent();

            _mainPage = new MainPage();
            MainPage = _mainPage;
        }

        //---------------------------------------------------------------------
        //  Copy the embdded to the approrpiate app data
        //---------------------------------------------------------------------
        protected override void OnStart()
        {
            base.OnStart();
            // The copy is not awaited, so OnStart returns at once. Any exception, including a
            // missing resource, is only written to the console and never rethrown.
            Task.Run(async () =>
            {
                try
                {
                    await CopyFfmpegToAppDataFolder(); // Copy the ffmpeg binary to the app resources directory
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error initializing FFmpeg binaries: " + ex.Message);
                }
            });
 
            // If the window does not exist yet, nothing is hooked here, and the cleanup handler is
            // attached only by a later OnResume.
            if (_mainPage.Window != null)
            {
                _mainPage.Window.Destroying += OnWindowDestroying;
            }
        }

        //---------------------------------------------------------------------
        //  Copy embedder resource ffmpeg to appdata folder
        //---------------------------------------------------------------------
        public static async Task<string> CopyFfmpegToAppDataFolder()
        {
            
            // The copy runs only when no file exists at this path. An existing file is reused as
            // it is, with no check of its contents, and no chmod is run on it.
            string destinationPath = Globals.GetFfmpegPath();

            if (!File.Exists(destinationPath))
            {

                string directoryPath = Path.GetDirectoryName(destinationPath);

                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }


                // The manifest resource name must match exactly. A null stream leads to
                // FileNotFoundException, which reaches the catch in OnStart.
                var assembly = typeof(App).GetTypeInfo().Assembly;
                string resourcePath = GetFfmpegResourcePath();

                using (Stream ffmpegStream = assembly.GetManifestResourceStream(resourcePath))
                {
                    if (ffmpegStream != null)
                    {
                        using (FileStream destinationFileStream = File.Create(destinationPath))
                        {
                            await ffmpegStream.CopyToAsync(destinationFileStream);
                        }
                    }
                    else
                    {
                        throw new FileNotFoundException("FFmpeg binary not found in resources: " + resourcePath);
                    }
                }

                // The copied file is not executable until marked so; chmod is awaited, so the
                // returned path is executable.
                var chmodInfo = new ProcessStartInfo("chmod");
                chmodInfo.ArgumentList.Add("+x");
                chmodInfo.ArgumentList.Add(destinationPath);
                using (Process chmod = Process.Start(chmodInfo))
                {
                    await chmod.WaitForExitAsync();
                }
            }

            // The same path is returned whether the file was just copied or was already there.
            return destinationPath; // Return the full path of the copied FFmpeg binary
        }

        //---------------------------------------------------------------------
        //  Get name of ffmpeg embedded resource
        //---------------------------------------------------------------------
        private static string GetFfmpegResourcePath()
        {
            // A fixed resource name. Embedded resource names are the default namespace plus the
            // folder path, joined with dots.
            return "VideoJoiner.Platforms.MacCatalyst.ffmpeg";
        }

        //---------------------------------------------------------------------
        //  On window destroyed, remove temp files and free memory.
        //---------------------------------------------------------------------
        private void OnWindowDestroying(object sender, EventArgs e)
        {

            // Cleanup
            string thumbnailsPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    Globals.COMPANY_NAME,
                    Globals.APP_NAME_WITH_VERSION,
                    "Thumbnails"
                    );

            // Only files directly inside each folder are deleted. Subfolders and their contents
            // stay.
            DeleteAllFilesInFolder(thumbnailsPath);

            string convertedVideosPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    Globals.COMPANY_NAME,
                    Globals.APP_NAME_WITH_VERSION,
                    "ConvertedVideos"
                    );

            DeleteAllFilesInFolder(convertedVideosPath);


            try
            {
                // Utility._ffmpegProcess is shared static state. Kill() with no argument ends only
                // that process, not its children. Any exception from HasExited or Kill is logged
                // and ignored.
                if (Utility._ffmpegProcess != null && !Utility._ffmpegProcess.HasExited)
                {
                    Utility._ffmpegProcess.Kill();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error killing process: " + ex.Message);
            }
        }

        protected override void OnSleep()
        {
            base.OnSleep();

            if (_mainPage.Window != null)
            {
                // OnResume subscribes again, so closing the window after a resume still cleans up.
                _mainPage.Window.Destroying -= OnWindowDestroying; // Unsubscribe when the app sleeps
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (_mainPage.Window != null)
            {
                _mainPage.Window.Destroying += OnWindowDestroying; // Subscribe again when the app resumes
            }
        }

        protected override Window CreateWindow(IActivationState activationState)
        {
            Window window = base.CreateWindow(activationState);
            // Each window created by the app gets its own Created handler, so every window is
            // sized as it appears.
            window.Created += Window_Created;

            return window;
        }

        //---------------------------------------------------------------------
        //  A window is created, set its position and size
        //  https://learn.microsoft.com/en-us/dotnet/communitytoolkit/maui/platforms/windows
        //---------------------------------------------------------------------
        private async void Window_Created(object sender, EventArgs e)
        {
            // On other platforms the window keeps its default size and position, and FormState is
            // neither read nor updated.
            if(OperatingSystem.IsWindows())
            {
                ResizeWindows((Window)sender);
             }
        }

        public void DeleteAllFilesInFolder(string folderPath)
        {

            if(Directory.Exists(folderPath))
            {
                // Each delete has its own try, so a file that is locked or in use is logged and
                // the loop goes on to the next file.
                foreach (var file in Directory.GetFiles(folderPath))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error deleting file " + file + ": " + ex.Message);
                    }
                }
            }
            else
            {
                Console.WriteLine("The folder '" + folderPath + "' does not exist.");
            }

        }

        //---------------------------------------------------------------------
        // Set initial window position and size from the saved form state
        //-- Note: the state is the string "X, Y, Width, Height".  Missing,
        //   malformed or out-of-range values (size < 120 or larger than
        //   1920x1280) are replaced with the initial positional values
        //---------------------------------------------------------------------
        private async void ResizeWindows(Window window)
        {
            // The handler is attached before the size and position are assigned, so if those
            // assignments raise SizeChanged, the values just applied are written straight back
            // into FormState.
            window.SizeChanged += Window_SizeChanged;

            // Get the user's last position and size
            string[] formStateStr = Globals.FormState.Split(',').Select(str => str.Trim()).ToArray();

            // Any string that does not split into exactly four non-blank parts falls back to the
            // defaults. For example, an empty FormState splits into one empty element.
            if (formStateStr.Length != 4 || formStateStr.Any(p => string.IsNullOrWhiteSpace(p)))
            {
                formStateStr = new string[] { "0", "0", "1563", "864" };
            }

            // A part that is not an integer becomes 0. For example, "100, 50, abc, 600" gives a
            // width of 0, which the size check below replaces.
            int[] formState = formStateStr.Select(p => int.TryParse(p, out int x) ? x : 0).ToArray();

            // Position and size are checked separately. "-5, 40, 800, 600" resets only X and Y to
            // 0 and keeps the 800x600 size. Y is also limited to 1920.
            if (formState[0] < 0 || formState[0] > 1920 || formState[1] < 0 || formState[1] > 1920)
            {
                formState[0] = 0;
                formState[1] = 0;
            }


            // "100, 50, 2000, 600" is too wide, so both sides reset to 1563x864 while the position
            // 100,50 stays.
            if (formState[2] > 1920 || formState[2] < 120 || formState[3] > 1280 || formState[3] < 120)
            {
                formState[2] = 1563;
                formState[3] = 864;  
            }

            window.Width = formState[2];
            window.Height = formState[3];
            window.X = formState[0];
            window.Y = formState[1];

            // The title is set here, so windows on other platforms do not get this title.
            window.Title = APP_VERSION;


        }

        private void Window_SizeChanged(object sender, EventArgs e)
        {
            var window = (Window)sender;
            // The casts drop fractions, giving the same "X, Y, Width, Height" integer format that
            // ResizeWindows parses.
            Globals.FormState = $"{(int)window.X}, {(int)window.Y}, {(int)window.Width}, {(int)window.Height}";
        }

    }
}
