// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served here): the BlazorWebView
// control and its RootComponent as MainPage.xaml sets them, and AddMauiBlazorWebView. The
// handler that shows the page is BlazorWebViewHandler beside this file.
using System.Collections.ObjectModel;
using Microsoft.Extensions.DependencyInjection;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui;

public class BlazorWebView : View
{
    public string HostPage { get; set; }

    public ObservableCollection<RootComponent> RootComponents { get; } = new ObservableCollection<RootComponent>();
}

public class RootComponent
{
    public string Selector { get; set; }

    public Type ComponentType { get; set; }
}

public static class BlazorWebViewServiceCollectionExtensions
{
    public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
    {
        return services.AddBlazorWebView();
    }
}
