// Stand-in for the vendor's visual-tree helper (ChildrenOfType<T>, Telerik.Windows.Controls).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public static class ChildrenOfTypeExtensions
    {
        /// <summary>
        /// Every visual descendant of the element that is a T, depth first.
        /// </summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            if (!(element is Visual) && !(element is System.Windows.Media.Media3D.Visual3D)) yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match) yield return match;
                foreach (var descendant in ChildrenOfType<T>(child))
                    yield return descendant;
            }
        }
    }
}
