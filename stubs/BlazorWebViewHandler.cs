// Stand-in for the BlazorWebView's platform handler (a WKWebView on Mac Catalyst): a
// WebViewManager that serves HostPage on 127.0.0.1, carries blazor.webview.js's messages over a
// WebSocket and shows the page in a Chromium window.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Extensions.FileProviders;
using Microsoft.Maui.Handlers;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

public class BlazorWebViewHandler : ViewHandler<BlazorWebView, object>
{
    private readonly Action _windowClosed;
    private HostWebViewManager _manager;

    /// <summary>
    /// Unlike the library's handler, this one takes a callback, handed on to the manager, which
    /// runs when the browser process exits; Program uses it to end Main.
    /// </summary>
    public BlazorWebViewHandler(Action windowClosed) : base(ViewMapper)
    {
        _windowClosed = windowClosed;
    }

    /// <summary>
    /// A plain object, where the library's handler creates the platform web view (a WKWebView on
    /// Mac Catalyst); here the page is shown by the browser that NavigateCore starts.
    /// </summary>
    protected override object CreatePlatformView() => new object();

    protected override void ConnectHandler(object platformView)
    {
        var contentRoot = Path.Combine(AppContext.BaseDirectory, Path.GetDirectoryName(VirtualView.HostPage));
        var fileProvider = new PhysicalFileProvider(Directory.Exists(contentRoot) ? contentRoot : AppContext.BaseDirectory);
        _manager = new HostWebViewManager(MauiContext.Services, fileProvider, Path.GetFileName(VirtualView.HostPage), _windowClosed);
        foreach (var component in VirtualView.RootComponents)
        {
            _ = _manager.Dispatcher.InvokeAsync(() => _manager.AddRootComponentAsync(component.ComponentType, component.Selector, ParameterView.Empty));
        }
        _manager.Navigate("/");
    }

    protected override void DisconnectHandler(object platformView)
    {
        _manager.Close();
    }
}

internal class HostWebViewManager : WebViewManager
{
    // Stands in for the web view's own window.external, which blazor.webview.js talks through.
    private const string Bridge = """
        <script>
        (function () {
            var socket = new WebSocket('ws://' + location.host + '/'), waiting = [], receive;
            window.external = {
                sendMessage: function (message) { socket.readyState === 1 ? socket.send(message) : waiting.push(message); },
                receiveMessage: function (callback) { receive = callback; }
            };
            socket.onopen = function () { waiting.forEach(function (message) { socket.send(message); }); waiting = []; };
            socket.onmessage = function (e) { receive(e.data); };
        })();
        </script>
        """;

    private readonly HttpListener _listener = new HttpListener();
    private readonly object _sending = new object();
    private readonly Action _windowClosed;
    private readonly Uri _baseUri;
    private WebSocket _socket;
    private Process _browser;
    private DirectoryInfo _profile;

    public HostWebViewManager(IServiceProvider services, IFileProvider fileProvider, string hostPage, Action windowClosed)
        : this(services, fileProvider, hostPage, windowClosed, FreeAddress())
    {
    }

    private HostWebViewManager(IServiceProvider services, IFileProvider fileProvider, string hostPage, Action windowClosed, Uri baseUri)
        : base(services, Dispatcher.CreateDefault(), baseUri, fileProvider, new JSComponentConfigurationStore(), hostPage)
    {
        _baseUri = baseUri;
        _windowClosed = windowClosed;
        _listener.Prefixes.Add(baseUri.AbsoluteUri);
        _listener.Start();
        _ = Task.Run(Serve);
    }

    private static Uri FreeAddress()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return new Uri($"http://127.0.0.1:{port}/");
    }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Answer(context));
        }
    }

    private async Task Answer(HttpListenerContext context)
    {
        try
        {
            if (context.Request.IsWebSocketRequest)
            {
                await Receive((await context.AcceptWebSocketAsync(null)).WebSocket);
                return;
            }

            TryGetResponseContent(context.Request.Url.AbsoluteUri, true, out int status, out _, out Stream content, out IDictionary<string, string> headers);
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = headers["Content-Type"];
            if (response.ContentType.StartsWith("text/html"))
            {
                var page = await new StreamReader(content).ReadToEndAsync();
                content = new MemoryStream(Encoding.UTF8.GetBytes(page.Replace("</head>", Bridge + "</head>")));
            }
            await content.CopyToAsync(response.OutputStream);
            response.Close();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error answering " + context.Request.Url + ": " + ex.Message);
        }
    }

    private async Task Receive(WebSocket socket)
    {
        _socket = socket;
        var buffer = new byte[65536];
        var message = new MemoryStream();
        while (socket.State == WebSocketState.Open)
        {
            var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                return;
            }
            message.Write(buffer, 0, result.Count);
            if (result.EndOfMessage)
            {
                MessageReceived(_baseUri, Encoding.UTF8.GetString(message.ToArray()));
                message.SetLength(0);
            }
        }
    }

    protected override void SendMessage(string message)
    {
        // A WebSocket takes one send at a time.
        lock (_sending)
        {
            _socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Where the library navigates its embedded web view, this starts a new Chromium process in app
    /// mode, with a new temporary profile on every call.
    /// </summary>
    protected override void NavigateCore(Uri absoluteUri)
    {
        // Chromium's own log is read and dropped.
        var info = new ProcessStartInfo("chromium") { RedirectStandardError = true };
        _profile = Directory.CreateTempSubdirectory("videojoiner-chromium");
        foreach (var argument in new[] { "--no-sandbox", "--no-first-run", "--disable-background-networking", "--disable-component-update", "--disable-sync",
            "--user-data-dir=" + _profile.FullName, "--app=" + absoluteUri })
        {
            info.ArgumentList.Add(argument);
        }
        _browser = new Process { StartInfo = info, EnableRaisingEvents = true };
        _browser.Exited += (sender, e) => _windowClosed();
        _browser.Start();
        _browser.BeginErrorReadLine();
    }

    public void Close()
    {
        _listener.Stop();
        if (_browser != null && !_browser.HasExited)
        {
            _browser.Kill(true);
        }
        _browser?.WaitForExit();
        _profile?.Delete(true);
    }
}
