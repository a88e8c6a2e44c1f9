using System;

namespace Renroza.Views
{
    /// <summary>
    /// Maps layout coordinates onto device pixel centres so thin lines land on one pixel row
    /// instead of blurring across two.
    /// </summary>
    public static class PixelSnap
    {
        /// <summary>
        /// Pixeling correction for rendering the score sheet
        /// </summary>
        /// <param name="value">Coordinates of object</param>
        /// <param name="dpiScale">Scale of DPI</param>
        /// <returns>The correctly rounded coordinates of the object</returns>
        public static double SnapCenter(double value, double dpiScale)
            => Math.Round(value * dpiScale) / dpiScale + 0.5 / dpiScale;
    }
}
