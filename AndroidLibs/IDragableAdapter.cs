/*
 * Adapter contract for swapping two elements by their indices.
 */
namespace AndroidLibs
{
    public interface IDragableAdapter
    {
        void swapElements(int indexOne, int indexTwo);
    }
}
