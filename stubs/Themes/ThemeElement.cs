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
                        SetDynamicResource(target, setter.Property, dynamicResource.Key);
                    }
                    else if (setter.Value is Element nested)
                    {
                        // A nested element (a label style) would be shared by every element
                        // styled, so each gets its own copy with the nested element's dynamic
                        // resources, which MAUI keeps in an internal table.
                        var copy = (Element)Activator.CreateInstance(nested.GetType());
                        var resources = (System.Collections.IDictionary)typeof(Element).GetProperty("DynamicResources", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(nested);
                        foreach (System.Collections.DictionaryEntry resource in resources)
                        {
                            SetDynamicResource(copy, (BindableProperty)resource.Key, (string)((System.Runtime.CompilerServices.ITuple)resource.Value)[0]);
                        }

                        target.SetValue(setter.Property, copy);
                    }
                    else
                    {
                        target.SetValue(setter.Property, setter.Value);
                    }
                }
            }
        }

        // The value is set now, and again whenever the key changes in the tree the element joins.
        private static void SetDynamicResource(Element target, BindableProperty property, string key)
        {
            if (Application.Current.Resources.TryGetValue(key, out var resource))
            {
                target.SetValue(property, resource);
            }

            target.SetDynamicResource(property, key);
        }
    }
}
