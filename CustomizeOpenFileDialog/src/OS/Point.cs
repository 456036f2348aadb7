using System.Drawing;

namespace CustomizeOpenFileDialog.OS
{
    /// <summary>  os point structure</summary>
    public struct POINT
    {
        /// <summary>  the point x value</summary>
        public int x;
        /// <summary> the point y value</summary>
        public int y;

        /// <summary> Default point structure constractor</summary>
        /// <param name="x">x pos</param>
        /// <param name="y">y pos</param>
        public POINT(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary> Default point structure constractor</summary>
        public POINT(System.Drawing.Point point)
        {
            // Copies X and Y unchanged, field for field.
            x = point.X;
            y = point.Y;
        }
    }
}
