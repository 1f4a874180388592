/*
 * Builds the launcher's borderless window in its constructor. An ember layer fills the client area
 * and holds every other control, so its sparks show behind the transparent top bar. The news text
 * is read once from news.txt beside the executable, and a missing file throws there. Each size
 * change resets the window region to a rounded rectangle.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace L2Launcher {
    // The frameless launcher window: embers behind a draggable top bar, the news panel, the progress bar and Copy
    public class LauncherForm : Form {
        public LauncherForm(){
            Text = "L2Launcher"; FormBorderStyle = FormBorderStyle.None; BackColor = Theme.Back;
            ClientSize = new Size(780, 460); StartPosition = FormStartPosition.CenterScreen;
            var embers = new EmberLayer { Dock = DockStyle.Fill };
            var top = new Panel { Name = "topBar", Dock = DockStyle.Top, Height = 30, BackColor = Color.Transparent };
            // Only a left press starts Native.Drag with the form's handle; other buttons are
            // ignored.
            top.MouseDown += (s, e) => { if (e.Button == MouseButtons.Left) Native.Drag(Handle); };
            var min = new ChromeBtn("\u2013", Theme.Line) { Dock = DockStyle.Right };
            min.Click += delegate { WindowState = FormWindowState.Minimized; };
            var close = new ChromeBtn("\u00D7", Theme.Bad) { Name = "close", Dock = DockStyle.Right };
            close.Click += delegate { Close(); };
            // Docking runs in reverse order of addition, so close, added last, takes the far right
            // edge and min sits to its left.
            top.Controls.Add(min); top.Controls.Add(close);
            var news = new NewsView { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 9f) };
            news.SetText(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "news.txt")));
            var glass = new GlassPanel(Color.FromArgb(170, Theme.Panel)) { Bounds = new Rectangle(24, 50, 732, 330) };
            glass.Controls.Add(news);
            // The launcher's progress bar: nothing drives it yet, so it stands at 0.
            var bar = new SlimBar { Bounds = new Rectangle(24, 436, 732, 6) };
            var copy = new FlatBtn("Copy") { Name = "copy", Bounds = new Rectangle(676, 392, 80, 28) };
            copy.Click += delegate { news.CopyToClipboard(); };
            // The fixed bounds assume the 780 by 460 client size set above and do not follow
            // resizing.
            embers.Controls.AddRange(new Control[] { top, glass, bar, copy });
            Controls.Add(embers);
        }
        protected override void OnSizeChanged(EventArgs e){
            base.OnSizeChanged(e);
            // Rebuilt from the current Width and Height on every size change, passing 14 by 14 as
            // the corner size, so pixel (0, 0) lies outside the region.
            Region = Region.FromHrgn(Native.CreateRoundRectRgn(0, 0, Width, Height, 14, 14));
        }
    }
}
