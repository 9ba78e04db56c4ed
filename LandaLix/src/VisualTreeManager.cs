/*
 * Static helpers that search the WPF visual tree through VisualTreeHelper. FindVisualParent climbs
 * from a node to its nearest ancestor of type T. The FindVisualChild pair walk down depth first
 * and return the first descendant of type T, one of them also requiring a matching Name. Every
 * search leaves out the start node and returns null when nothing matches.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LandaLix
{
	public class VisualTreeManager
	{
		/// <summary>
		/// Recurses upward one parent at a time and returns null once the root, which has no
		/// parent, is passed without a match.
		/// </summary>
		public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
		{
			DependencyObject parent = VisualTreeHelper.GetParent(child);
			if(parent == null)
				return null;
			T parentControl = parent as T;
			if(parentControl != null)
				return parentControl;
			return FindVisualParent<T>(parent);
		}
		public static T FindVisualChild<T>(DependencyObject child) where T : DependencyObject
        {
            if (child != null) 
            { 
                // Depth first: child i and all its descendants are searched before child i plus
                // one, so a match deep in an early branch wins over a direct child further along.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(child); i++) 
                { 
                    DependencyObject contentPresenter = VisualTreeHelper.GetChild(child, i); 
                    if (contentPresenter != null && contentPresenter is T) 
                    {
                        return (T)contentPresenter;
                    } 
                    else 
                    {
                        T result = FindVisualChild<T>(contentPresenter);
                        if (result != null)
                            return result;
                    } 
                } 
            }
            return null;
        }
        public static T FindVisualChild<T>(DependencyObject child, string name) where T : DependencyObject
        {
            if (child != null) 
            { 
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(child); i++) 
                { 
                    DependencyObject contentPresenter = VisualTreeHelper.GetChild(child, i); 
                    // A T with another name is not returned, but its subtree is still searched.
                    if (contentPresenter != null && contentPresenter is T && (contentPresenter as FrameworkElement).Name == name) 
                    {
                        return (T)contentPresenter;
                    } 
                    else 
                    {
                        T result = FindVisualChild<T>(contentPresenter, name);
                        if (result != null)
                        	return result;
                    } 
                } 
            }
            return null;
        }
	}
}
