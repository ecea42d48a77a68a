/*
 * Base string adapter for dragging; swapElements forwards to swapItems, which each subclass
 * implements to reorder its items.
 */
using Android.Widget;

namespace AndroidLibs {
    public abstract class BaseDragableAdapter : BaseAdapter<string>, IDragableAdapter {
        public void swapElements(int indexOne, int indexTwo) {
            swapItems(indexOne, indexTwo);
        }

        public abstract void swapItems(int indexOne, int indexTwo);
    }
}
