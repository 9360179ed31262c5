using System.Windows;
using System.Windows.Media;

namespace ZalroDex.Operation.Utilities
{
  public class VisualTree
  {
    /// <summary>
    /// Searches direct children only and returns the first match by index, or null.
    /// </summary>
    public static T GetChild<T>(DependencyObject obj) where T : DependencyObject
    {
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
      {
        DependencyObject child = VisualTreeHelper.GetChild(obj, i);

        if (child is T)
          return child as T;
      }

      return null;
    }

    /// <summary>
    /// Depth-first and in child order, so the first match found wins over a shallower match in a
    /// later branch.
    /// </summary>
    public static T GetDecendent<T>(DependencyObject obj) where T : DependencyObject
    {
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
      {
        DependencyObject child = VisualTreeHelper.GetChild(obj, i);

        if (child is T)
          return child as T;
        else if (child != null)
        {
          T decendent = GetDecendent<T>(child);
          if (decendent != null)
            return decendent;
        }
      }

      return null;
    }

    public static T GetNamedDecendent<T>(DependencyObject obj, string name) where T : DependencyObject
    {
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
      {
        DependencyObject child = VisualTreeHelper.GetChild(obj, i);
        // A child of type T that is not a FrameworkElement makes this cast throw.
        if (child is T && ((FrameworkElement)child).Name == name)
          return child as T;
        else if (child != null)
        {
          T decendent = GetNamedDecendent<T>(child, name);
          if (decendent != null)
            return decendent;
        }
      }

      return null;
    }

    /// <summary>
    /// Returns the nearest ancestor of type T, or null once the top is passed.
    /// </summary>
    public static T GetAncestor<T>(DependencyObject obj) where T : DependencyObject
    {
      DependencyObject parent = VisualTreeHelper.GetParent(obj);

      if (parent is T)
        return parent as T;
      else if (parent != null)
      {
        T Ancestor = GetAncestor<T>(parent);
        if (Ancestor != null)
          return Ancestor;
      }

      return null;
    }

    public static T GetNamedAncestor<T>(DependencyObject obj, string name) where T : DependencyObject
    {
      DependencyObject parent = VisualTreeHelper.GetParent(obj);

      // Ancestors of type T with another name are skipped and the walk continues upward.
      if (parent is T && ((FrameworkElement)parent).Name == name)
        return parent as T;
      else if (parent != null)
      {
        T Ancestor = GetNamedAncestor<T>(parent, name);
        if (Ancestor != null)
          return Ancestor;
      }

      return null;
    }

    /// <summary>
    /// Walks the visual tree up to the control "near" the top 
    /// (in fact it seems that the procedure stops when there is 
    /// only one parent - the FrameworkElement is not technically 
    /// the top of the visual tree.
    /// </summary>
    public static FrameworkElement GetLayoutRoot(FrameworkElement obj)
    {
      // Throws if a parent is not a FrameworkElement. Recursion depth equals the tree depth.
      FrameworkElement parent = (FrameworkElement)VisualTreeHelper.GetParent(obj);
      if (parent == null)
      {
        // if we have no parent then we are the root element or not part 
        // of the visual tree yet.
        return obj;
      }
      else
      {
        // continue walking the visual tree
        return GetLayoutRoot(parent);
      }
    }
  }
}
