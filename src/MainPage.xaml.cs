/*
 * Hosts the app's Blazor web view and, once the page has loaded, turns on the "inspectable" key of
 * the native WKWebView through key-value coding, so the web content can be inspected with Safari's
 * developer tools.
 */
using Foundation;
using VideoJoiner.Classes;
using VideoJoiner.Views;
using WebKit;


namespace VideoJoiner
{
    public partial class MainPage : ContentPage
    {

        public MainPage()
        {
            InitializeComponent();

            // The handler and its native view are only reached once the page is loaded, not in the
            // constructor.
            Loaded += MainPage_Loaded;

        }

        private void MainPage_Loaded(object sender, EventArgs e) 
        {
            // Access the native WKWebView
            var nativeWebView = blazorWebView.Handler.PlatformView as WKWebView;
            if (nativeWebView != null)
            {
                // Enable inspector
                nativeWebView.SetValueForKey(NSObject.FromObject(true), new NSString("inspectable"));
            }
        }

    }

}
