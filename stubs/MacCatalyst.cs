// Stand-ins for the Mac-only Foundation and WebKit types that MainPage.xaml.cs names.
// Plain types so the file compiles; on this host the web view is never a WKWebView.
namespace Foundation
{
    public class NSObject
    {
        public static NSObject FromObject(object value) => new NSObject();

        public void SetValueForKey(NSObject value, NSString key)
        {
        }
    }

    public class NSString : NSObject
    {
        public NSString(string value)
        {
        }
    }
}

namespace WebKit
{
    public class WKWebView : Foundation.NSObject
    {
    }
}
