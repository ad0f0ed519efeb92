/*
 * Wraps any object with a selection flag so that lists can track which items are checked. The
 * one-argument constructor leaves the item unselected.
 */
namespace VisualRadioPlugin.Styles
{
    public class SelectableObject<T>
    {
        public bool IsSelected { get; set; }

        public T ObjectData { get; set; }

        public SelectableObject(T objectData)
        {
            ObjectData = objectData;
        }

        public SelectableObject(T objectData, bool isSelected)
        {
            IsSelected = isSelected;
            ObjectData = objectData;
        }
    }
}
