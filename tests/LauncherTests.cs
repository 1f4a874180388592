/*
 * xUnit tests drive the launcher's controls directly rather than through a shown window, except in
 * the first test. Raise calls protected input handlers by reflection to stand in for mouse and
 * keyboard messages. Draw renders a control off screen so that pixels can be sampled. Copy results
 * are read back from the system clipboard, so these tests share that state and need a news.txt
 * beside the test binaries.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using L2Launcher;
using Xunit;

public class LauncherTests {
    // Reaches a protected handler (OnMouseWheel, OnKeyDown, ...) of a control as the window would.
    private static void Raise(Control c, string handler, EventArgs e){
        // The lookup is on Control, so the handler must be declared there; Invoke still dispatches
        // to the control's own override.
        typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
    }
    /// <summary>
    /// The caller owns the returned bitmap and must dispose it.
    /// </summary>
    private static Bitmap Draw(Control c){ var bmp = new Bitmap(c.Width, c.Height); c.DrawToBitmap(bmp, new Rectangle(Point.Empty, c.Size)); return bmp; }
    /// <summary>
    /// The view is 62 pixels high. After the 10-pixel top pad, that leaves 52 pixels, enough for 3
    /// whole 14-pixel lines, which the wheel test relies on.
    /// </summary>
    private static NewsView News(string text){ var v = new NewsView { Size = new Size(300, 62) }; v.SetText(text); return v; }
    private static string Copied(NewsView v){ v.CopyToClipboard(); return Clipboard.GetText(); }
    private static readonly string NL = Environment.NewLine;

    [Fact]
    public void LauncherWindowShowsNewsTxtHasRoundedCornersDragsAndCloses(){
        using (var form = new LauncherForm()){
            // Shows the form and pumps messages so that layout and the region are in place before
            // the checks.
            form.Show(); Application.DoEvents();
            ((Button)form.Controls.Find("copy", true)[0]).PerformClick();
            Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "news.txt")), Clipboard.GetText());
            // The corner pixel lies outside and the centre lies inside, which proves the corners
            // are rounded.
            Assert.False(form.Region.IsVisible(0, 0));
            Assert.True(form.Region.IsVisible(form.Width / 2, form.Height / 2));
            // The drag press at y 10 falls inside the 30-pixel top bar; it only has to run without
            // throwing.
            Raise(form.Controls.Find("topBar", true)[0], "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 200, 10, 0));
            bool closed = false; form.FormClosed += delegate { closed = true; };
            Raise(form.Controls.Find("close", true)[0], "OnClick", EventArgs.Empty);
            Assert.True(closed);
        }
    }

    [Fact]
    public void SlimBarClampsAndPaintsItsShareOfTheInnerWidth(){
        // A Maximum of 0 is raised to 1, and a Value of 5 is clamped down to that Maximum; the
        // next line clamps a negative Value up to 0.
        var bar = new SlimBar { Size = new Size(202, 6), Maximum = 0, Value = 5 };
        Assert.Equal(1, bar.Maximum); Assert.Equal(1, bar.Value);
        bar.Value = -3; Assert.Equal(0, bar.Value);
        bar.Maximum = 100; bar.Value = 25;
        using (var bmp = Draw(bar)){
            int filled = 0;
            // With a 1-pixel edge on each side, the 202-pixel bar has 200 inner pixels, and 25 of
            // 100 fills 50 of them.
            for (int x = 0; x < bmp.Width; x++) if (bmp.GetPixel(x, 3).R >= 150) filled++;
            Assert.Equal(50, filled);
        }
    }

    [Fact]
    public void NewsViewSplitsEveryLineEndingAlikeAndCopiesAllWithoutSelection(){
        // Each of \r\n, a lone \r and a lone \n ends a line. With nothing selected, copying joins
        // all lines with no trailing newline.
        Assert.Equal("a" + NL + "b" + NL + "c" + NL + "d", Copied(News("a\r\nb\rc\nd")));
    }

    [Fact]
    public void NewsViewCtrlASelectsAllAndCtrlCCopiesEachLineWithANewline(){
        var v = News("a\nb");
        Raise(v, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.A));
        Raise(v, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.C));
        // Unlike copying with no selection, a selected copy ends every line with a newline.
        Assert.Equal("a" + NL + "b" + NL, Clipboard.GetText());
    }

    [Fact]
    public void NewsViewMouseDragSelectsJustTheLinesDraggedOver(){
        var v = News("0\n1\n2\n3");
        // Line index is (y - 10) / 14, so y 26 gives 1 and y 40 gives 2.
        Raise(v, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20, 26, 0));   // line 1 (pad 10, 14 px lines)
        Raise(v, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 20, 40, 0));   // line 2
        Raise(v, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 20, 40, 0));
        Assert.Equal("1" + NL + "2" + NL, Copied(v));
    }

    [Fact]
    public void NewsViewWheelScrollsTwoLinesANotchAndStopsAtBothEnds(){
        var v = News("0\n1\n2\n3\n4\n5\n6\n7\n8\n9");   // 3 lines visible, so the last offset is 7
        Func<int, string> topLineAfter = delta => {
            Raise(v, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 20, 12, delta));
            Raise(v, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20, 12, 0));
            Raise(v, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 20, 12, 0));
            return Copied(v).TrimEnd();
        };
        // One notch down moves the offset from 0 to 2. Four more reach 10, which is clamped to 7.
        Assert.Equal("2", topLineAfter(-120));
        for (int i = 0; i < 4; i++) topLineAfter(-120);
        Assert.Equal("7", topLineAfter(-120));
        for (int i = 0; i < 4; i++) topLineAfter(120);
        // Going back up, the offset runs 7, 5, 3, 1 and then is clamped from -1 to 0.
        Assert.Equal("0", topLineAfter(120));
    }

    [Fact]
    public void EmberLayerPaintsSparksOnceItsTimerRunsAndStopsItOnDispose(){
        var layer = new EmberLayer { Size = new Size(260, 200) };
        // A Forms timer ticks only while messages are pumped, so the loop spins for 400 ms.
        var end = DateTime.Now.AddMilliseconds(400);
        while (DateTime.Now < end) Application.DoEvents();
        using (var bmp = Draw(layer)){
            bool lit = false;
            // Any pixel with nonzero alpha counts as a spark.
            for (int x = 0; x < bmp.Width && !lit; x++) for (int y = 0; y < bmp.Height && !lit; y++) lit = bmp.GetPixel(x, y).A > 0;
            Assert.True(lit);
        }
        // The private timer is captured before Dispose so that it can still be checked afterwards.
        var timer = (Timer)typeof(EmberLayer).GetField("_timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(layer);
        layer.Dispose();
        Assert.False(timer.Enabled);
    }

    [Fact]
    public void GlassPanelBlendsItsFillOverTheParentBackground(){
        var parent = new Panel { Size = new Size(40, 40), BackColor = Color.Blue };
        var glass = new GlassPanel(Color.FromArgb(128, Color.Red)) { Size = new Size(40, 40) };
        parent.Controls.Add(glass);
        using (var bmp = Draw(glass)){
            Color c = bmp.GetPixel(20, 20);
            // Both channels above 100 mean the blue parent shows through the half-alpha red fill.
            Assert.True(c.R > 100 && c.B > 100, c.ToString());
        }
    }

    [Fact]
    public void ChromeBtnFillsWithItsHotColourOnHoverAndClearsOnLeave(){
        var btn = new ChromeBtn("x", Color.Red);
        Raise(btn, "OnMouseEnter", EventArgs.Empty);
        // Pixel (2, 2) takes the hot colour only while the mouse is over the button.
        using (var bmp = Draw(btn)) Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(2, 2).ToArgb());
        Raise(btn, "OnMouseLeave", EventArgs.Empty);
        using (var bmp = Draw(btn)) Assert.NotEqual(Color.Red.ToArgb(), bmp.GetPixel(2, 2).ToArgb());
    }
}
