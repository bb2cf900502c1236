using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using VelnoLin.Tools.Context;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// Marks a control of the shell as the host of one or more layout regions: <c>LayoutRegion.Categories</c> names
    /// the context categories (separated by blanks or commas) whose registered views the control shows.
    /// </summary>
    public static class LayoutRegion
    {
        public static readonly DependencyProperty CategoriesProperty = DependencyProperty.RegisterAttached(
            "Categories", typeof(string), typeof(LayoutRegion), new PropertyMetadata(null));

        public static string GetCategories(DependencyObject element)
        {
            return (string)element.GetValue(CategoriesProperty);
        }

        public static void SetCategories(DependencyObject element, string value)
        {
            element.SetValue(CategoriesProperty, value);
        }

        /// <summary>
        /// The categories a <c>Categories</c> value names. Throws for a name that is no context category, so a slip
        /// in the shell's markup shows at the start.
        /// </summary>
        public static IList<ContextCategory> ParseCategories(string categories)
        {
            return (categories ?? string.Empty)
                .Split(new[] { ' ', ',', ';', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(name => typeof(ContextCategory).GetField(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as ContextCategory
                    ?? throw new ArgumentException($"'{name}' is no context category.", nameof(categories)))
                .ToList();
        }
    }
}
