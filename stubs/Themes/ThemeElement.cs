// Stand-in for the outside theme support: applies the application's implicit style for an
// element's type to elements that MAUI's implicit styles never reach.
namespace Syncfusion.Maui.Themes
{
    /// <summary>
    /// An element that hears when the theme changes.
    /// </summary>
    public interface IThemeElement
    {
        /// <summary>Called when the common theme changes.</summary>
        void OnCommonThemeChanged(string oldTheme, string newTheme);

        /// <summary>Called when the control's theme changes.</summary>
        void OnControlThemeChanged(string oldTheme, string newTheme);
    }

    /// <summary>
    /// Applies theme styles.
    /// </summary>
    public static class ThemeElement
    {
        /// <summary>
        /// Applies the implicit style for the element's type found in the application's resources
        /// (merged dictionaries included), keeping its dynamic resources dynamic. Does nothing when
        /// there is no application or no such style.
        /// </summary>
        public static void InitializeThemeResources(this IThemeElement element, string controlKey)
        {
            if (element is not Element target || Application.Current == null)
            {
                return;
            }

            if (Application.Current.Resources.TryGetValue(target.GetType().FullName, out var value) && value is Style style)
            {
                foreach (var setter in style.Setters)
                {
                    if (setter.Value is Microsoft.Maui.Controls.Internals.DynamicResource dynamicResource)
                    {
                        // The value is set now, and again whenever the key changes in the tree the
                        // element joins.
                        if (Application.Current.Resources.TryGetValue(dynamicResource.Key, out var resource))
                        {
                            target.SetValue(setter.Property, resource);
                        }

                        target.SetDynamicResource(setter.Property, dynamicResource.Key);
                    }
                    else if (setter.Value is not Element)
                    {
                        // An element value (a nested label style) would be shared by every
                        // element styled, so only plain values are set.
                        target.SetValue(setter.Property, setter.Value);
                    }
                }
            }
        }
    }
}
