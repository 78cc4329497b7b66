using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;

namespace Lanvinex.Extensions
{
    public static class FormExtensions
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_CLIENTEDGE = 0x200;
        private const int WS_EX_WINDOWEDGE = 0x100;
        private const int WS_BORDER = 0x800000;

        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_FRAMECHANGED = 0x0020;
        private const uint SWP_NOOWNERZORDER = 0x0200;

        [DllImport("user32.dll")]
        internal static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", ExactSpelling = true)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);

        /// <summary>
        /// Gets the window border size for a Form
        /// </summary>
        /// <param name="Form">The form to check</param>
        public static int GetBorderWidth(this Form form)
        {
            // Assumes equal left and right borders, e.g. width 816 with client width 800 gives 8.
            // A null form gives -1.
            if (form != null)
                return (form.Width - form.ClientSize.Width) / 2;

            return -1;
        }

        /// <summary>
        /// Gets the title bar-plus-border size for a Form
        /// </summary>
        /// <param name="Form">The form to check</param>
        public static int GetTitleBarHeight(this Form form)
        {
            if (form != null)
                return form.Height - form.ClientSize.Height - 2 * GetBorderWidth(form);

            return -1;
        }

        /// <summary>
        /// Gets the parent window Handle of a given form.
        /// </summary>
        public static IntPtr GetAncestor(this Form form)
        {
            return GetAncestor(form.Handle, 1 /*GA_PARENT*/);
        }

        /// <summary>
        /// Gets the parent Form of a given form.
        /// </summary>
        public static Form GetAncestorForm(this Form form)
        {
            // Control.FromHandle yields null for windows that are not controls of this process, so
            // a top-level form, whose parent is the desktop, gets null.
            return FromHandle(form.GetAncestor());
        }

        /// <summary>
        /// Turns on or off the bevel affect generated through the CLIENTEDGE flag.
        /// </summary>
        /// <param name="form">The form to check</param>
        /// <param name="show">Whether to show a bevel or not</param>
        /// <returns>True if the operation was successful or False otherwise</returns>
        public static bool SetBevel(this Form form, bool show)
        {
            // loop through and look to see if the form has a MdiClient
            foreach (Control i in form.Controls)
            {
                // Only the first MdiClient is changed; a form without one is left untouched and
                // returns false.
                if (i is MdiClient)
                {
                    // retrieve the windows settings for the mdiclient
                    int windowSettings = NativeMethods.GetWindowLong(i.Handle, GWL_EXSTYLE);

                    if (show)       // add the settings to turn the border on
                        windowSettings |= WS_EX_CLIENTEDGE;
                    else            // remove the settings to hide the border
                        windowSettings &= ~WS_EX_CLIENTEDGE
                            & ~WS_EX_WINDOWEDGE
                            & ~WS_BORDER;

                    // change the setting on the mdiclient
                    NativeMethods.SetWindowLong(i.Handle, GWL_EXSTYLE, windowSettings);

                    // update the mdiclient
                    NativeMethods.SetWindowPos(i.Handle, IntPtr.Zero, 0, 0, 0, 0,
                        SWP_FRAMECHANGED | SWP_NOACTIVATE | SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_NOOWNERZORDER);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shake the form, with the same effect as the windows invalid input alert.
        /// </summary>
        /// <param name="form">The form to shake</param>
        public static void Shake(this Form form)
        {
            if (form.WindowState != FormWindowState.Maximized)
            {
                Point originalLocation = form.Location;
                // A fixed seed gives the same offset sequence on every call.
                var random = new Random(1337);
                const int shake_amplitude = 10;
                for (int i = 0; i < 10; i++)
                {
                    // The upper bound of Next is exclusive, so offsets run from -10 to 9 pixels.
                    form.Location = new Point(originalLocation.X + random.Next(-shake_amplitude, shake_amplitude), originalLocation.Y + random.Next(-shake_amplitude, shake_amplitude));
                    // Ten steps of 20 ms block the calling thread for about 200 ms.
                    Thread.Sleep(20);
                }
                form.Location = originalLocation;
            }
        }

        /// <summary>
        /// Checks if this form is the focused foreground window of the current Windows instance.
        /// </summary>
        public static bool InForeground(this Form form)
        {
            // GetForegroundWindow returns a top-level window, so an MDI child or embedded form
            // does not match.
            return form.Handle == GetForegroundWindow();
        }

        /// <summary>
        /// Gets a Form from its Handle.
        /// </summary>
        public static Form FromHandle(IntPtr handle)
        {
            if (handle != IntPtr.Zero)
            {
                var control = Control.FromHandle(handle);
                if (control is Form)
                    return control as Form;
            }

            return null;
        }
    }
}
