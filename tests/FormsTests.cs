/*
 * Runs the Form, key and screen extensions against real windows on the desktop. Show opens a form
 * at a fixed screen position and pumps messages for about 300 ms so that the window is painted
 * before pixels or focus are checked. ScreenColourChange uses a WinForms timer to repaint the form
 * while the test waits for a pixel to change.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Lanvinex.Extensions;
using Xunit;

namespace Lanvinex.Tests
{
    public class FormsTests
    {
        private static Form Show(Color color)
        {
            // With a manual start position the form's screen location stays known.
            var form = new Form { BackColor = color, StartPosition = FormStartPosition.Manual, Location = new Point(40, 40), Size = new Size(200, 200) };
            form.Show();
            // Ten rounds of DoEvents with 30 ms sleeps let the window appear and paint.
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(30);
            }
            return form;
        }

        [Fact]
        public void FormHelpers()
        {
            using (var form = Show(Color.White))
            {
                Assert.True(form.GetBorderWidth() > 0);
                Assert.True(form.GetTitleBarHeight() > 0);
                Assert.Same(form, FormExtensions.FromHandle(form.Handle));
                Assert.Null(FormExtensions.FromHandle(IntPtr.Zero));

                var location = form.Location;
                form.Shake();
                // Shake leaves the form where it started.
                Assert.Equal(location, form.Location);

                form.FormBorderStyle = FormBorderStyle.None;
                // A form with no border reports zero, and a null form reports -1.
                Assert.Equal(0, form.GetBorderWidth());
            }
            Assert.Equal(-1, ((Form)null).GetBorderWidth());
            Assert.Equal(-1, ((Form)null).GetTitleBarHeight());
        }

        [Fact]
        public void Keys()
        {
            Assert.Equal("a", System.Windows.Forms.Keys.A.ToSendKey());
            Assert.Equal("7", System.Windows.Forms.Keys.D7.ToSendKey());
            Assert.Equal("{ENTER}", System.Windows.Forms.Keys.Return.ToSendKey());
            // The modifiers come before the key in the order shift (+), control (^), alt (%).
            Assert.Equal("+^%{F5}", System.Windows.Forms.Keys.F5.ToSendKey(true, true, true));
            Assert.Equal("^", System.Windows.Forms.Keys.ControlKey.ToSendKey());
            // A key with no mapping gives an empty string.
            Assert.Equal(string.Empty, System.Windows.Forms.Keys.Apps.ToSendKey());
            Assert.Equal("^a", (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A).ToSendKey());
            Assert.Equal(" ", System.Windows.Forms.Keys.Space.ToSendKey());
            Assert.Equal("5", System.Windows.Forms.Keys.NumPad5.ToSendKey());
            Assert.Equal("%", System.Windows.Forms.Keys.Menu.ToSendKey());

            using (var form = Show(Color.White))
            {
                var box = new TextBox();
                form.Controls.Add(box);
                box.Focus();
                SendKeysExtensions.SendWait(System.Windows.Forms.Keys.A);
                // With shift set, the letter is typed as uppercase.
                SendKeysExtensions.SendWait(System.Windows.Forms.Keys.B, true, false, false);
                SendKeysExtensions.SendWait(System.Windows.Forms.Keys.D7);
                SendKeysExtensions.Send(System.Windows.Forms.Keys.C);
                // Send does not wait for the key to be processed, so messages are pumped before
                // the text is read.
                Application.DoEvents();
                Assert.Equal("aB7c", box.Text);
            }
        }

        [Fact]
        public void ScreenColourChange()
        {
            using (var form = Show(Color.Red))
            {
                // Converts a point inside the client area to screen coordinates, which GetColorAt
                // reads.
                var location = form.PointToScreen(new Point(20, 20));
                Assert.Equal(Color.Red.ToArgb(), location.GetColorAt().ToArgb());

                var timer = new Timer { Interval = 300 };
                // After 300 ms the timer stops itself and repaints the form blue.
                timer.Tick += (s, e) => { timer.Stop(); form.BackColor = Color.Blue; };
                timer.Start();
                Assert.True(Process.GetCurrentProcess().WaitForChangeColor(location, new ProcessExtensions.WaitIdleParamsTimer()));
                Assert.Equal(Color.Blue.ToArgb(), location.GetColorAt().ToArgb());
                // At a screen point that does not change, the wait returns false.
                Assert.False(Process.GetCurrentProcess().WaitForChangeColor(Point.Empty, new ProcessExtensions.WaitIdleParamsTimer()));
            }
        }
    }
}
