namespace ControlTiltEffect
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Generic tree utilities
    /// </summary>
    internal static class TreeHelpers
    {
        /// <summary>
        /// Returns all visual ancestors of a given node.
        /// </summary>
        /// <param name="node">The tree node to start.</param>
        /// <returns>An enumerable of the visual ancestors of the given node.</returns>
        public static IEnumerable<FrameworkElement> GetVisualAncestors(this FrameworkElement node)
        {
            // Starts at the parent, so the node itself is never yielded. The walk stops at the
            // first parent that is null or is not a FrameworkElement.
            var parent = GetVisualParent(node);
            while (parent != null)
            {
                yield return parent;
                parent = GetVisualParent(parent);
            }
        }

        /// <summary>
        /// Gets the visual parent.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>A reference to the visual parent of the element.</returns>
        public static FrameworkElement GetVisualParent(this FrameworkElement node)
        {
            // The "as" cast gives null for a parent that is not a FrameworkElement, which ends an
            // ancestor walk early.
            return VisualTreeHelper.GetParent(node) as FrameworkElement;
        }
    }
}
