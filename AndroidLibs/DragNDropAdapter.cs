using Android.Widget;

namespace AndroidLibs
{
    /// <summary>
    /// This is a base adapter that's customized for drag and drop. All the cells should extend this adapter
    /// </summary>
    public interface DragNDropAdapter : IListAdapter, DragNDropListView.OnItemDragNDropListener
    {
        /// <summary>
        /// Implementers supply this int alongside the drag-and-drop listener callbacks inherited
        /// above.
        /// </summary>
        int getDragHandler();
    }
}
