/*
 * Holds process-wide settings. The static constructor builds one shared HttpClient that keeps
 * cookies and does not follow redirects. Fixed name strings are used to build folder paths, and a
 * window-state string is stored through MAUI Preferences.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Microsoft.Maui.Storage;

namespace VideoJoiner.Classes;
internal class Globals
{
    public static HttpClientHandler _clientHandler = new HttpClientHandler();
    public static HttpClient Client;

    /// <summary>
    /// Runs once, before Globals is first used, so every caller of Client shares one handler and
    /// cookie container. With AllowAutoRedirect false, a 3xx reply comes back as is and is not
    /// followed.
    /// </summary>
    static Globals()
    {
        _clientHandler.UseCookies = true;
        _clientHandler.CookieContainer = new CookieContainer();
        _clientHandler.AllowAutoRedirect = false;

        Client = new HttpClient(_clientHandler);
    }


    public static readonly string COMPANY_NAME = "Valtevia";
    public static readonly string APP_NAME = "VideoJoiner_2";
    public static readonly string APP_NAME_WITH_VERSION = "VideoJoiner_2";
    public static readonly string ASSETS = "Assets";
    public static readonly string CONCANATEDVIDEO = "ConcatenatedVideo";
    public static readonly string FFMPEGEXE = "ffmpeg";
    public static string APP_VERSION = "Video Joiner";
    public static string FormState
    {
        // Returns the saved string, or the default when nothing is stored under this key.
        get { return Preferences.Get("FormState", "0, 0, 1563, 864"); }
        set { Preferences.Set("FormState", value); }
    }
    public static string GetFfmpegPath()
    {
        // Builds ApplicationData/COMPANY_NAME/APP_NAME_WITH_VERSION/Assets/ffmpeg. It does not
        // check that the file exists.
        string appDataPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        return Path.Combine(appDataPath, Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION, Globals.ASSETS, Globals.FFMPEGEXE);
    }
    public static string LoadingMessage = "Processing..";
}
