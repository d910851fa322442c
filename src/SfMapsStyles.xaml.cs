/*
 * Code-behind for a XAML resource dictionary; the constructor loads its declared entries.
 */
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.Maps
{
    public partial class SfMapsStyles : ResourceDictionary
    {
        public SfMapsStyles()
        {
            // Without this call, the dictionary stays empty.
            InitializeComponent();
        }
    }
}
