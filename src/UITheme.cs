/*
 * Supplies the dark-and-gold look for a frameless window: a shared palette, several custom-painted
 * controls, and Win32 calls to move the window by dragging and to round its region. The controls
 * share only Theme colors. Each control keeps its own state and redraws by calling Invalidate.
 * EmberLayer runs its own 40 ms timer, which moves the particles and then requests a repaint.
 * NewsView holds a line array, a scroll offset and an inclusive line selection, and SetText resets
 * all three together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Text;

namespace L2Launcher {
    /// <summary>
    /// Shared RGB palette, so the controls reference these fields instead of repeating literal
    /// colors.
    /// </summary>
    internal static class Theme {
        public static readonly Color Back = Color.FromArgb(18,17,15);
        public static readonly Color Panel = Color.FromArgb(28,26,23);
        public static readonly Color Gold = Color.FromArgb(205,182,127);
        public static readonly Color Text = Color.FromArgb(222,218,208);
        public static readonly Color Dim = Color.FromArgb(130,126,118);
        public static readonly Color Line = Color.FromArgb(64,58,46);
        public static readonly Color Ok = Color.FromArgb(120,190,120);
        public static readonly Color Bad = Color.FromArgb(200,110,110);
    }

    // Flat dark button
    public class FlatBtn : Button {
        public FlatBtn(string text){
            Text = text; FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderColor = Theme.Line; FlatAppearance.BorderSize = 1;
            FlatAppearance.MouseOverBackColor = Color.FromArgb(48,43,34);
            FlatAppearance.MouseDownBackColor = Color.FromArgb(60,54,42);
            BackColor = Color.FromArgb(34,31,27); ForeColor = Theme.Gold;
            Font = new Font("Segoe UI", 8.5f);
            Cursor = Cursors.Hand;
            // With this false, the visual style no longer overrides BackColor, so the dark fill
            // above is actually drawn.
            UseVisualStyleBackColor = false;
        }
    }

    // Thin gold progress bar (custom paint)
    public class SlimBar : Control {
        /// <summary>
        /// _max starts at 100 and Maximum keeps it at least 1, so the division in OnPaint never
        /// divides by zero.
        /// </summary>
        private int _value, _max = 100;
        public SlimBar(){ SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true); Height = 6; }
        public int Maximum { get { return _max; } set { _max = value < 1 ? 1 : value; Invalidate(); } }
        /// <summary>
        /// Clamped against the current maximum, so set Maximum before Value; e.g. with Maximum 100,
        /// a Value of 150 is stored as 100.
        /// </summary>
        public int Value { get { return _value; } set { _value = value < 0 ? 0 : (value > _max ? _max : value); Invalidate(); } }
        protected override void OnPaint(PaintEventArgs e){
            e.Graphics.Clear(Color.FromArgb(40,37,32));
            // Fill width in pixels inside the 1 px border; e.g. Width 202, value 25 of 100 gives
            // 200 * 0.25 = 50.
            int w = (int)((Width-2) * ((double)_value/_max));
            // A zero-width rectangle is not valid for a LinearGradientBrush, so an empty bar skips
            // the fill.
            if (w > 0) using (var lg = new LinearGradientBrush(new Rectangle(1,1,w,Height-2), Color.FromArgb(150,128,76), Theme.Gold, LinearGradientMode.Horizontal))
                e.Graphics.FillRectangle(lg, 1, 1, w, Height-2);
            // Drawn after the fill so the border stays on top; the Width-1 and Height-1 keep the
            // right and bottom edges inside the control.
            using (var p = new Pen(Theme.Line)) e.Graphics.DrawRectangle(p, 0, 0, Width-1, Height-1);
        }
    }

    // Floating embers: upward drift + sideways wobble + intensity fade
    public class EmberLayer : Panel {
        /// <summary>
        /// Each spark stores its position, its rise in pixels per tick, its sideways drift, its
        /// diameter, a base opacity from 0 to 1, and a wobble phase in radians.
        /// </summary>
        private class Spark { public float X,Y,Vy,Drift,Size,Alpha,Phase; }
        private readonly Timer _timer;
        private readonly List<Spark> _sparks = new List<Spark>();
        private readonly Random _rnd = new Random();
        public EmberLayer(){
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent; // background shows through
            // A tick every 40 ms gives about 25 steps a second; each tick moves every spark and
            // repaints.
            _timer = new Timer(); _timer.Interval = 40; _timer.Tick += delegate { Step(); }; _timer.Start();
        }
        /// <summary>
        /// With anywhere true, the spark gets a random height so the panel starts already
        /// populated; with false, it spawns 6 px below the bottom edge. The ranges are: rise
        /// 0.25–0.80, drift ±0.18, size 1.2–3.3, opacity 0.25–0.80.
        /// </summary>
        private Spark New(bool anywhere){
            return new Spark {
                X = (float)(_rnd.NextDouble()*Math.Max(1,Width)),
                Y = anywhere ? (float)(_rnd.NextDouble()*Math.Max(1,Height)) : Height + 6,
                Vy = 0.25f + (float)_rnd.NextDouble()*0.55f,
                Drift = -0.18f + (float)_rnd.NextDouble()*0.36f,
                Size = 1.2f + (float)_rnd.NextDouble()*2.1f,
                Alpha = 0.25f + (float)_rnd.NextDouble()*0.55f,
                Phase = (float)(_rnd.NextDouble()*6.28)
            };
        }
        private void Step(){
            // Does nothing while the control has no area, such as before layout.
            if (Width <= 0 || Height <= 0) return;
            // The target count grows with width but never drops below 18; e.g. Width 780 gives 30.
            int want = Math.Max(18, Width/26);
            while (_sparks.Count < want) _sparks.Add(New(_sparks.Count < want/2));
            for (int i=0;i<_sparks.Count;i++){
                Spark s = _sparks[i];
                // Each tick the spark rises by Vy and moves sideways by its drift plus a sine
                // wobble of amplitude 0.25.
                s.Y -= s.Vy; s.Phase += 0.04f; s.X += s.Drift + (float)Math.Sin(s.Phase)*0.25f;
                // A spark that leaves the top or either side by more than 8 px is replaced in the
                // same slot by a new one from the bottom.
                if (s.Y < -8 || s.X < -8 || s.X > Width+8) _sparks[i] = New(false);
            }
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e){
            Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (Spark s in _sparks){
                // fade near the top edge
                float fade = s.Y < Height*0.25f ? Math.Max(0, s.Y/(Height*0.25f)) : 1f;
                // Peak alpha is 0.80 * 210 = 168.
                int a = (int)(s.Alpha * fade * 210);
                if (a <= 2) continue;
                using (var b = new SolidBrush(Color.FromArgb(a, 226,178,108)))
                    g.FillEllipse(b, s.X, s.Y, s.Size, s.Size);
                // Sparks larger than 2.4 px also get a faint halo at quarter alpha, three times
                // the diameter and centered on the spark.
                if (s.Size > 2.4f)
                    using (var h = new SolidBrush(Color.FromArgb(a/4, 226,178,108)))
                        g.FillEllipse(h, s.X - s.Size, s.Y - s.Size, s.Size*3, s.Size*3);
            }
        }
        /// <summary>
        /// The timer is stopped first so that Step no longer fires on a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing){ if (disposing && _timer != null){ _timer.Stop(); _timer.Dispose(); } base.Dispose(disposing); }
    }

    // Floating panel with a semi-transparent dark fill (readable ON the image)
    public class GlassPanel : Panel {
        private readonly Color _fill;
        public GlassPanel(Color fill){
            _fill = fill;
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
        }
        /// <summary>
        /// The base call paints the parent's background through the transparent BackColor, and the
        /// fill is painted over it, so a fill color with alpha lets the image behind show dimmed.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e){
            base.OnPaintBackground(e);
            using (var b = new SolidBrush(_fill)) e.Graphics.FillRectangle(b, ClientRectangle);
        }
    }

    // Native drag support (so the frameless launcher can be moved by its top bar)
    internal static class Native {
        /// <summary>
        /// Sending WM_NCLBUTTONDOWN with HTCAPTION makes Windows treat the press as a title-bar
        /// click and start its own window-move loop.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1, HTCAPTION = 0x2;
        [DllImport("user32.dll")] public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        [DllImport("user32.dll")] public static extern bool ReleaseCapture();
        // Rounded window region
        [DllImport("gdi32.dll")] public static extern IntPtr CreateRoundRectRgn(int left, int top, int right, int bottom, int w, int h);
        /// <summary>
        /// Mouse capture taken by the pressed control is released first, so that Windows can run
        /// the move while the left button is still held.
        /// </summary>
        public static void Drag(IntPtr handle){ ReleaseCapture(); SendMessage(handle, WM_NCLBUTTONDOWN, HTCAPTION, 0); }
    }

    // Slim chrome button: glyph on the top bar, hover = filled with the hot color and a white glyph
    public class ChromeBtn : Control {
        private readonly string _glyph;
        private bool _hot;
        private readonly Color _hotColor;
        public ChromeBtn(string glyph, Color hotColor){
            _glyph = glyph; _hotColor = hotColor;
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Size = new Size(38, 30); Cursor = Cursors.Hand; BackColor = Color.Transparent;
        }
        protected override void OnMouseEnter(EventArgs e){ _hot = true; Invalidate(); }
        protected override void OnMouseLeave(EventArgs e){ _hot = false; Invalidate(); }
        protected override void OnPaint(PaintEventArgs e){
            var g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
            // When the mouse is not over the button, nothing is filled, so the top bar shows
            // through behind the glyph.
            if (_hot) using (var b = new SolidBrush(_hotColor)) g.FillRectangle(b, ClientRectangle);
            using (var f = new Font("Segoe UI", 10f, FontStyle.Regular))
            using (var sf = new StringFormat()) using (var br = new SolidBrush(_hot ? Color.White : Theme.Dim)){
                sf.Alignment = StringAlignment.Center; sf.LineAlignment = StringAlignment.Center;
                g.DrawString(_glyph, f, br, ClientRectangle, sf);
            }
        }
    }

    // Scrollable news/notices panel drawn ON the image, with scrollbar + text selection (copyable)
    public class NewsView : Control {
        /// <summary>
        /// Pad insets text and scrollbar by 10 px; BarWidth is the scrollbar width in pixels.
        /// </summary>
        private const int Pad = 10, BarWidth = 4;
        /// <summary>
        /// Index of the first visible line, kept between 0 and MaxOffset.
        /// </summary>
        private int _offset;
        private bool _dragging;
        private string[] _lines = new string[0];
        /// <summary>
        /// Replaced by Font.Height on each paint; the 14 is only used until the first paint.
        /// </summary>
        private int _lineHeight = 14;
        /// <summary>
        /// -1 means no selection; _selEnd is below _selStart after dragging upward, so readers take
        /// the min and max.
        /// </summary>
        private int _selStart = -1, _selEnd = -1;   // selection in line indices (inclusive)

        public NewsView(){
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            SetStyle(ControlStyles.Selectable, true);
            TabStop = false;
            Cursor = Cursors.IBeam;
        }
        public void SetText(string text){
            // Both CRLF and CR become LF so that Split yields one entry per line; null text gives
            // a single empty line.
            string t = text == null ? "" : text.Replace("\r\n", "\n").Replace("\r", "\n");
            _lines = t.Split('\n');
            // Offset and selection are reset because the old indices may not fit the new lines.
            _offset = 0; _selStart = -1; _selEnd = -1;
            Invalidate();
        }
        public void CopyToClipboard(){
            string sel;
            // With no selection, all lines are copied, joined without a trailing newline; a
            // selected range gets a newline after every line from AppendLine.
            if (_selStart < 0) sel = string.Join(Environment.NewLine, _lines);
            else {
                int a = Math.Min(_selStart,_selEnd), b = Math.Max(_selStart,_selEnd);
                var sb = new System.Text.StringBuilder();
                for (int i=a;i<=b && i<_lines.Length;i++) sb.AppendLine(_lines[i]);
                sel = sb.ToString();
            }
            // The length check avoids handing SetText an empty string, which it rejects; a busy
            // clipboard throws, and that failure is swallowed.
            try { if (sel.Length>0) Clipboard.SetText(sel); } catch { }
        }
        public void SelectAllLines(){ if (_lines.Length>0){ _selStart=0; _selEnd=_lines.Length-1; Invalidate(); } }
        /// <summary>
        /// Subtracts 20 px for the top and bottom padding; e.g. Height 200 and line height 15 gives
        /// 12 lines.
        /// </summary>
        private int VisibleLines(){ return Math.Max(1, (Height-20)/_lineHeight); }
        /// <summary>
        /// E.g. 30 lines with 12 visible gives a maximum offset of 18.
        /// </summary>
        private int MaxOffset(){ return Math.Max(0, _lines.Length - VisibleLines()); }
        private int LineAt(int y){
            // Maps a y coordinate to a line index clamped to the text. With no lines it returns
            // -1, which is why the mouse handlers check _lines.Length first.
            int idx = _offset + (y - Pad)/_lineHeight;
            if (idx<0) idx=0; if (idx>=_lines.Length) idx=_lines.Length-1;
            return idx;
        }
        /// <summary>
        /// Claims every key, arrows and Tab included, so Ctrl+C and Ctrl+A reach OnKeyDown instead
        /// of being used for dialog navigation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData){ return true; }   // receive Ctrl+C
        /// <summary>
        /// Taking focus here lets the keyboard shortcuts reach this control after a click.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e){ base.OnMouseDown(e); Focus();
            if (e.Button==MouseButtons.Left && _lines.Length>0){ _selStart=_selEnd=LineAt(e.Y); _dragging=true; Invalidate(); } }
        protected override void OnMouseMove(MouseEventArgs e){ base.OnMouseMove(e);
            if (_dragging){ int li=LineAt(e.Y); if (li!=_selEnd){ _selEnd=li; Invalidate(); } } }
        protected override void OnMouseUp(MouseEventArgs e){ base.OnMouseUp(e); _dragging=false; }
        protected override void OnKeyDown(KeyEventArgs e){
            base.OnKeyDown(e);
            if (e.Control && e.KeyCode==Keys.C){ CopyToClipboard(); e.Handled=true; }
            else if (e.Control && e.KeyCode==Keys.A){ SelectAllLines(); e.Handled=true; }
        }
        protected override void OnMouseWheel(MouseEventArgs e){
            base.OnMouseWheel(e);
            // Scrolls two lines per wheel event regardless of the Delta size; a positive Delta
            // (wheel up) moves toward the top.
            int n = _offset + (e.Delta>0 ? -2 : 2);
            if (n<0) n=0; if (n>MaxOffset()) n=MaxOffset();
            if (n!=_offset){ _offset=n; Invalidate(); }
        }
        protected override void OnPaint(PaintEventArgs e){
            var g = e.Graphics;
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            if (Font != null) _lineHeight = Font.Height;
            int vis = VisibleLines();
            int y = Pad;
            // E.g. Width 300 gives 300 - 20 - 4 - 4 = 272 px for text.
            int textW = Width - 20 - BarWidth - 4; // right padding for text/scrollbar
            // With no selection both values are -1; the _selStart check below skips the highlight.
            int selA = Math.Min(_selStart,_selEnd), selB = Math.Max(_selStart,_selEnd);
            for (int i = _offset; i < _lines.Length && i < _offset + vis; i++){
                if (_selStart >= 0 && i>=selA && i<=selB)
                    using (var sb = new SolidBrush(Color.FromArgb(60, Theme.Gold)))
                        g.FillRectangle(sb, 7, y, textW + 6, _lineHeight);
                string line = _lines[i];
                // A line is drawn in gold when its third character is '-' (e.g. "ab-cd") or when
                // it starts with four dashes.
                Color c = (line.Length>0 && (line.IndexOf('-')==2 || line.StartsWith("----"))) ? Theme.Gold : Theme.Text;
                using (var br = new SolidBrush(c))
                    g.DrawString(line, Font, br, new RectangleF(Pad, y, textW, _lineHeight+2));
                y += _lineHeight;
            }
            // scrollbar (only if scrollable)
            int max = MaxOffset();
            if (max > 0){
                int x = Width - Pad - BarWidth, top = Pad, barH = Height - 20;
                using (var track = new SolidBrush(Color.FromArgb(70, Theme.Line)))
                    g.FillRectangle(track, x, top, BarWidth, barH);
                // Thumb height is proportional to the visible share, with a minimum of 24 px; e.g.
                // track 180, 12 of 30 lines visible gives 72.
                int thumbH = Math.Max(24, barH * vis / Math.Max(1,_lines.Length));
                // The thumb moves linearly from the top at offset 0 to the bottom at max; e.g.
                // offset 9 of 18 gives 10 + 108*9/18 = 64.
                int thumbY = top + (barH - thumbH) * _offset / max;
                using (var thumb = new SolidBrush(Theme.Gold))
                    g.FillRectangle(thumb, x, thumbY, BarWidth, thumbH);
            }
        }
    }
}
