/*
 * Adds a hit test to PathF that reports whether a point lies inside any of its sub-paths, each
 * checked as a separate polygon.
 */
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents the extension for path f.
    /// </summary>
    internal static class PathExtension
    {
        #region Internal Methods

        internal static bool Contains(this PathF path, PointF point)
        {
           var subPath = path.Separate();

            // Returns true at the first containing sub-path.
            for (var j = 0; j < path.SubPathCount; j++)
            {
                if(Utility.IsPointInsidePolygon(subPath[j].Points.ToArray(), point))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
