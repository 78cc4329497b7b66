using System.Drawing;

namespace Lanvinex.Extensions
{
    public static class PointExtensions
    {
        /// <summary>
        /// Retorna a cor do pixel da tela nesta posição
        /// </summary>
        public static Color GetColorAt(this Point location)
        {
            // Copies the single screen pixel at this location, given in screen coordinates, into a
            // 1x1 bitmap.
            using (var bitmap = new Bitmap(1, 1))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                    graphics.CopyFromScreen(location, Point.Empty, new Size(1, 1));

                return bitmap.GetPixel(0, 0);
            }
        }
    }
}
