using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace torneTec.SetupGen.MasterSetup.Helper.Extensions
{
    /// <summary>
    /// Searches below an element in the visual tree, depth first in child order.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The first descendant of type T, or null.
        /// </summary>
        public static T GetChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? child.GetChild<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Every descendant of type T, each before its own descendants.
        /// </summary>
        public static List<T> GetAllChilds<T>(this DependencyObject parent) where T : DependencyObject
        {
            var childs = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                {
                    childs.Add(match);
                }
                childs.AddRange(child.GetAllChilds<T>());
            }
            return childs;
        }

        /// <summary>
        /// The first descendant of type T with this name, or null.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match && (child as FrameworkElement)?.Name == childName)
                {
                    return match;
                }
                T found = child.FindChild<T>(childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
