/*
 * Renders a Router over this assembly's routable components, whose Found template wraps each
 * matched route's data in a RouteView that shows that page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace VideoJoiner.Views;

/// <summary>
/// The root component that MainPage's BlazorWebView names: routes this assembly's pages.
/// </summary>
public class Routes : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Router>(0);
        builder.AddAttribute(1, "AppAssembly", typeof(Routes).Assembly);
        // The inner builder's sequence numbers go on from 3 so that each source position keeps its
        // own fixed number.
        builder.AddAttribute(2, "Found", (RenderFragment<RouteData>)(routeData => routeBuilder =>
        {
            routeBuilder.OpenComponent<RouteView>(3);
            routeBuilder.AddAttribute(4, "RouteData", routeData);
            routeBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
