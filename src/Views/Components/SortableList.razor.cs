using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DragEventArgs = Microsoft.AspNetCore.Components.Web.DragEventArgs;

namespace VideoJoiner.Views.Components;

/// <summary>
/// Renders each item through the template and lets the user reorder them by the browser's own
/// drag and drop. A drop raises OnUpdate with the dragged item's index and the index of the item
/// it was dropped on; the owner moves the item.
/// </summary>
public class SortableList<T> : ComponentBase
{
    private int _dragIndex = -1;

    [Parameter]
    public List<T> Items { get; set; }

    [Parameter]
    public EventCallback<(int fromIndex, int toIndex)> OnUpdate { get; set; }

    [Parameter]
    public RenderFragment<T> SortableItemTemplate { get; set; }

    private async Task Drop(int toIndex)
    {
        // A drop with no drag started here (a file dragged in from outside) changes nothing.
        if (_dragIndex >= 0)
        {
            var fromIndex = _dragIndex;
            _dragIndex = -1;
            await OnUpdate.InvokeAsync((fromIndex, toIndex));
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            var index = i;
            builder.OpenElement(0, "div");
            // The key keeps each item's elements with it when the list is reordered.
            builder.SetKey(Items[i]);
            builder.AddAttribute(1, "class", "sortable-item");
            builder.AddAttribute(2, "draggable", "true");
            builder.AddAttribute(3, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => { _dragIndex = index; }));
            // Without preventDefault on dragover the browser does not allow a drop here.
            builder.AddEventPreventDefaultAttribute(4, "ondragover", true);
            builder.AddAttribute(5, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => Drop(index)));
            builder.AddContent(6, SortableItemTemplate, Items[i]);
            builder.CloseElement();
        }
    }
}
