using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.IO;

namespace Lanvinex.Extensions
{
    public static class ImageExtensions
    {
        /// <summary>
        /// Converte uma imagem para base64
        /// </summary>
        public static string ImageToBase64(Image image, ImageFormat format)
        {
            // The image is encoded in the given format in memory, so the Base64 text reflects that
            // format, not the image's original file.
            using (var ms = new MemoryStream())
            {
                // Convert Image to byte[]
                image.Save(ms, format);
                byte[] imageBytes = ms.ToArray();

                return Convert.ToBase64String(imageBytes);
            }
        }

        /// <summary>
        /// Converte uma string base64 para imagem
        /// </summary>
        public static Image Base64ToImage(string base64String)
        {
            // Convert Base64 String to byte[]
            var imageBytes = Convert.FromBase64String(base64String);
            var ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
            ms.Write(imageBytes, 0, imageBytes.Length);
            // Invalid Base64 throws FormatException before this line. The stream is left open
            // because GDI+ needs it for the lifetime of the returned Image. The second argument
            // turns on embedded color management.
            return Image.FromStream(ms, true);
        }

        /// <summary>
        /// Captures the entire screen, and creates an Image
        /// </summary>
        /// <returns>Image</returns>
        public static Image CaptureScreen()
        {
            // Uses the desktop window handle, so the capture size is that window's rectangle.
            return CaptureWindow(NativeMethods.GetDesktopWindow());
        }

        /// <summary>
        /// Captures a window and creates an Image
        /// </summary>
        /// <param name="handle">The handle of the window you wish to capture</param>
        /// <returns>Image</returns>
        public static Image CaptureWindow(IntPtr handle)
        {
            // Get the size of the window
            NativeMethods.RECT rect = default(NativeMethods.RECT);
            // The rectangle is in screen coordinates and includes the non-client area, matching
            // the window DC below, which also covers borders and title bar.
            NativeMethods.GetWindowRect(handle, ref rect);

            // Calculate window size
            var width = rect.right - rect.left;
            var height = rect.bottom - rect.top;

            // Get a device context for the window
            IntPtr winDeviceContext = NativeMethods.GetWindowDC(handle);

            // Create a device context we can copy to
            IntPtr memDeviceContext = NativeMethods.CreateCompatibleDC(winDeviceContext);

            // Create a bitmap we can copy it to
            IntPtr bitmapHandle = NativeMethods.CreateCompatibleBitmap(winDeviceContext, width, height);

            // Select the bitmap
            IntPtr oldbitmapHandle = NativeMethods.SelectObject(memDeviceContext, bitmapHandle);

            // Copy the window contents to our memory bitmap
            NativeMethods.BitBlt(memDeviceContext, 0, 0, width, height, winDeviceContext, 0, 0, CopyPixelOperation.SourceCopy);

            // Release
            NativeMethods.SelectObject(memDeviceContext, oldbitmapHandle);
            // The original bitmap was selected back first, so the memory DC is deleted without
            // taking bitmapHandle with it. A DC from CreateCompatibleDC is deleted, while one from
            // GetWindowDC must be released.
            NativeMethods.DeleteDC(memDeviceContext);
            NativeMethods.ReleaseDC(handle, winDeviceContext);

            // Convert to an image and return
            Bitmap image = Image.FromHbitmap(bitmapHandle);
            // FromHbitmap copies the pixels into a managed Bitmap, so the GDI bitmap is deleted at
            // once. The caller owns and must dispose the returned image.
            NativeMethods.DeleteObject(bitmapHandle);

            return image;
        }

        /// <summary>
        /// Captures a window, and saves it to a file
        /// </summary>
        /// <param name="handle">The window's handle</param>
        /// <param name="filename">The name of the file</param>
        /// <param name="format">Image format</param>
        public static void CaptureWindowToFile(IntPtr handle, string filename, ImageFormat format)
        {
            // The captured image is disposed right after saving.
            using (Image img = CaptureWindow(handle))
                img.Save(filename, format);
        }

        /// <summary>
        /// Captures the screen, and save it to a file
        /// </summary>
        /// <param name="filename">The name of the file</param>
        /// <param name="format">Image format</param>
        public static void CaptureScreenToFile(string filename, ImageFormat format)
        {
            using (Image img = CaptureScreen())
                img.Save(filename, format);
        }
    }
}
