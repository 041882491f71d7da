using System.Windows;

namespace JalleTo
{
    public static class UIElementHelper
    {
        /// <summary>
        /// The window that holds the element, or null when it is not in a window.
        /// </summary>
        public static Window FindParentWindow(DependencyObject element)
        {
            return Window.GetWindow(element);
        }
    }
}
