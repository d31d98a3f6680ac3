/*
 * Runs a touch paint program on a 240x320 RGB565 picture. The mouse handlers record one finger.
 * Each Show_Frame copies the picture into the VsGraph buffer, lets the zone methods claim the
 * touch, paints what is left, draws tabs and panels on top and displays the buffer. The picture,
 * Data[0], changes only when Show_Painter_Zone copies the buffer back, and that happens before any
 * panel is drawn, so panels never land in it. Zones and panels mark a touch as taken through
 * Zone_jump and the *_Windows_jump flags. Show_Screen both displays the frame and pumps input, so
 * the handlers run inside it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace vspainter
{
    // The painter's state, its touch input, its frame and the drawing of the picture and panels.
    public partial class Form1
    {
        // Tabs on the bottom row, panel sizes and the W4 panel's buttons (relative to the panel).
        internal const int PPOS_Axis_Min_X = 0, PPOS_Axis_Min_Y = 305, PPOS_Axis_Win_Size_X = 46, PPOS_Axis_Win_Size_Y = 82;
        internal const int PPOS_Stamp_Min_X = 48, PPOS_Stamp_Min_Y = 305, PPOS_Stamp_Win_Size_X = 60, PPOS_Stamp_Win_Size_Y = 82;
        internal const int PPOS_Dist_Min_X = 96, PPOS_Dist_Min_Y = 305;
        internal const int PPOS_Pal_Min_X = 144, PPOS_Pal_Min_Y = 305, PPOS_Pal_Win_Size_X = 54, PPOS_Pal_Win_Size_Y = 64;
        internal const int PPOS_Color_Min_X = 192, PPOS_Color_Min_Y = 305, PPOS_Color_Win_Size_X = 72, PPOS_Color_Win_Size_Y = 86;
        internal const int PPOS_Color_Win_Lum_X1 = 4, PPOS_Color_Win_Lum_Y1 = 18, PPOS_Color_Win_Lum_X2 = 50, PPOS_Color_Win_Lum_Y2 = 30;
        internal const int PPOS_Color_Win_Cont_X1 = 4, PPOS_Color_Win_Cont_Y1 = 33, PPOS_Color_Win_Cont_X2 = 50, PPOS_Color_Win_Cont_Y2 = 45;
        internal const int PPOS_Color_Win_RGB_X1 = 4, PPOS_Color_Win_RGB_Y1 = 48, PPOS_Color_Win_RGB_X2 = 50, PPOS_Color_Win_RGB_Y2 = 60;

        // mx, my is the finger (-1 once its release is handled); old_mx, old_my the stroke's last point.
        internal int i_exit, squared_y, Zoom_Windows_Nothing, fclick, Zone_jump;
        internal int mx = -1, my = -1, old_mx, old_my, x1, y1, x2, y2;
        internal bool mouseoff = true, fullscreen_mode;
        /// <summary>
        /// The picture itself: 240x320 and white from the constructor. Show_Adjust replaces this
        /// element with a new sprite, so code must read Data[0] each time rather than hold on to
        /// the sprite.
        /// </summary>
        internal Sprite[] Data = { new Sprite(240, 320) };
        /// <summary>
        /// Graphics by slot: 0..4 are the tabs, 5..8 the axis, stamp, palette and colour panels,
        /// and 13 and 14 the buttons Show_Adjust draws at x 200 and 160. Slots 9, 10 and 12 stay
        /// null here.
        /// </summary>
        internal Sprite[] GData = new Sprite[15];
        /// <summary>
        /// Slots 1..6 match the six buttons framed in the stamp panel. A slot stays null until
        /// Show_Stamp_Select_Location fills it, and Paint_Brush draws nothing for a null slot.
        /// </summary>
        internal Sprite[] Stamp = new Sprite[7];
        internal int CurrentBrush, Stamp_used, Pickup_color;

        /// <summary>
        /// Each panel keeps its *_Set at 1 while only its tab shows and at 2 while it is open at
        /// *_Windows_X, *_Windows_Y.
        /// </summary>
        internal int Axis_Set = 1, Axis_Windows_X = 4, Axis_Windows_Y = 20, Axis_Windows_Move_X, Axis_Windows_Move_Y, Axis_Windows_jump;
        internal int Axis_X = 120, Axis_Y;
        internal bool Axis_SX, Axis_SY;
        internal int W3_Set = 1, W3_Windows_X = 56, W3_Windows_Y = 20, W3_Windows_Move_X, W3_Windows_Move_Y, W3_Windows_jump;
        internal int W4_Set = 1, W4_Windows_X = 122, W4_Windows_Y = 20, W4_Windows_Move_X, W4_Windows_Move_Y, W4_Windows_jump;
        internal int W5_Set = 1, W5_Windows_X = 160, W5_Windows_Y = 120, W5_Windows_Move_X, W5_Windows_Move_Y, W5_Windows_jump;
        /// <summary>
        /// RV1..RV3 hold the colour panel's slider values, 0..31. Palette_Win indexes a three-entry
        /// offset table in Show_Windows, so it must stay 0..2. Rvalue is the result
        /// Value_RGB_Windows leaves for its caller.
        /// </summary>
        internal int Palette_Win, RC1, RV1, RV2, RV3, Rvalue;

        // The distortion grid: 9x9 points, their rest positions and the 8x8 cells cut from the picture.
        internal int dd_z;
        internal int[] dd_x = new int[81], dd_y = new int[81], dd_x_t = new int[81], dd_y_t = new int[81];
        internal Sprite[] DistSpr = new Sprite[64];

        /// <summary>
        /// Display copy of the buffer in 32-bit RGB, reused every frame by Show_Screen.
        /// </summary>
        private readonly Bitmap screen = new Bitmap(240, 320, PixelFormat.Format32bppRgb);

        public Form1()
        {
            Text = "vspainter";
            ClientSize = new Size(240, 320);
            // On a 240-high screen the bottom 80 rows do not show, so every bottom-row control
            // moves up by squared_y.
            if (Screen.PrimaryScreen.Bounds.Height == 240)
            {
                squared_y = 80;
            }
            // Puts the horizontal mirror line in the middle of the visible height: 160 on a tall
            // screen, 120 on a square one.
            Axis_Y = (320 - squared_y) / 2;
            for (int i = 0; i < Data[0].Pixels.Length; i++)
            {
                // 0xFFFF is white in RGB565, so painting starts on a white picture.
                Data[0].Pixels[i] = 0xFFFF;
            }
            // The art is missing: blank placeholders stand for the tabs, panels and buttons.
            for (int i = 0; i < 5; i++)
            {
                GData[i] = Placeholder(32, 14);
            }
            GData[5] = Placeholder(PPOS_Axis_Win_Size_X, PPOS_Axis_Win_Size_Y);
            GData[6] = Placeholder(PPOS_Stamp_Win_Size_X, PPOS_Stamp_Win_Size_Y);
            GData[7] = Placeholder(PPOS_Pal_Win_Size_X, PPOS_Pal_Win_Size_Y);
            GData[8] = Placeholder(PPOS_Color_Win_Size_X, PPOS_Color_Win_Size_Y);
            GData[11] = Placeholder(36, 12);
            GData[13] = Placeholder(40, 19);
            GData[14] = Placeholder(36, 19);
        }

        // A flat grey box with a dark 1-pixel edge.
        private static Sprite Placeholder(int width, int height)
        {
            Sprite s = new Sprite(width, height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    bool edge = (x == 0) || (y == 0) || (x == width - 1) || (y == height - 1);
                    s.Pixels[y * width + x] = edge ? 0x4208 : 0xC618;
                }
            }
            return s;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            mx = e.X;
            my = e.Y;
            mouseoff = false;
            // Each press starts unclaimed. A flag that is set during the stroke keeps
            // Show_Painter_Zone from painting until it is cleared.
            Axis_Windows_jump = W3_Windows_jump = W4_Windows_jump = W5_Windows_jump = Zone_jump = 0;
            // The stroke's first segment runs from the press point to itself, so a tap paints a
            // single dot.
            old_mx = mx;
            old_my = my;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Moves with no button pressed are ignored, so mx stays -1 between strokes.
            if (!mouseoff)
            {
                mx = e.X;
                my = e.Y;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            mx = e.X;
            my = e.Y;
            // mx and my keep the release point for one frame, so zones that act on release can see
            // it; Show_Screen then sets them to -1.
            mouseoff = true;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            i_exit = 1;
        }

        // One frame: the zones read the finger on the clean picture, then the drawing area, the
        // tabs and the open panels.
        internal void Show_Frame()
        {
            // Each frame starts from the committed picture, so the previous frame's tabs, panels
            // and frames vanish.
            VsGraph.VsRawToBuffer(Data[0]);
            Show_Axis_Zone();
            Show_Stamp_Zone();
            Show_Distorsion_Zone();
            Show_Color_Zone();
            Show_Palette_Zone();
            // Painting runs after every zone, so any claim on the touch is already known.
            // Show_Windows runs after painting, so panels are drawn over the committed picture,
            // not into it.
            Show_Painter_Zone();
            Show_Windows();
            Show_Screen();
        }

        // Puts the buffer in the window, hands a release on once and reads the input.
        private void Show_Screen()
        {
            int[] rgb = new int[VsGraph.Buffer.Length];
            for (int i = 0; i < rgb.Length; i++)
            {
                int c = VsGraph.Buffer[i];
                // Each 5- or 6-bit channel is scaled to 0..255. For 0xF800, red 31 becomes 255 and
                // green and blue stay 0, giving 0xFF0000.
                rgb[i] = ((c >> 11) * 255 / 31 << 16) | (((c >> 5) & 63) * 255 / 63 << 8) | ((c & 31) * 255 / 31);
            }
            BitmapData bits = screen.LockBits(new Rectangle(0, 0, 240, 320), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
            Marshal.Copy(rgb, 0, bits.Scan0, rgb.Length);
            screen.UnlockBits(bits);
            using (Graphics g = CreateGraphics())
            {
                g.DrawImage(screen, 0, 0);
            }
            // Clearing here, after the frame's zones have run, limits a release to exactly one
            // frame; a held finger keeps its position.
            if (mouseoff)
            {
                mx = -1;
                my = -1;
            }
            // Input arrives only here: the mouse and close handlers run inside DoEvents, so any
            // loop that wants new touches must keep calling Show_Screen.
            Application.DoEvents();
            if (i_exit != 0)
            {
                // The process ends at once, from inside whichever loop called Show_Screen,
                // including a modal screen's loop.
                System.Environment.Exit(0);
            }
            System.Threading.Thread.Sleep(10);
        }

        private void Check_Zone(int x1, int y1, int x2, int y2)
        {
            // Bounds are inclusive at both ends. Only a hit writes Zone_jump and a miss leaves it
            // as it was, so several checks in one frame combine as an OR.
            if ((mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
            {
                Zone_jump = 1;
            }
        }

        private void Check_Zone_Windows(int x1, int y1, int x2, int y2)
        {
            Check_Zone(x1, y1, x2, y2);
        }

        private void WriteToPainterScreen()
        {
            // Commits the buffer as the picture, so it must run before Show_Windows draws panels
            // over the buffer.
            System.Array.Copy(VsGraph.Buffer, Data[0].Pixels, VsGraph.Buffer.Length);
        }

        // The outline of top-left, top-right, bottom-left and bottom-right in red.
        private void Rect4point(int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4)
        {
            VsGraph.VsDrawLine(x1, y1, x2, y2, 0xF800);
            VsGraph.VsDrawLine(x2, y2, x4, y4, 0xF800);
            VsGraph.VsDrawLine(x4, y4, x3, y3, 0xF800);
            VsGraph.VsDrawLine(x3, y3, x1, y1, 0xF800);
        }

        // The drawing area: a touch that no tab, panel or button took draws with the brush, again
        // mirrored across each axis that is on.
        private void Show_Painter_Zone()
        {
            // An mx below 0 means there is no finger this frame.
            if ((mx < 0) || (Axis_Windows_jump + W3_Windows_jump + W4_Windows_jump + W5_Windows_jump + Zone_jump != 0))
            {
                return;
            }
            // A point mirrors to 2 * axis - p. With Axis_X 60, x 30 maps to 90; with Axis_Y 160, y
            // 150 maps to 170.
            int ax = 2 * Axis_X, ay = 2 * Axis_Y;
            Paint_Brush(old_mx, old_my, mx, my);
            if (Axis_SX)
            {
                Paint_Brush(ax - old_mx, old_my, ax - mx, my);
            }
            if (Axis_SY)
            {
                Paint_Brush(old_mx, ay - old_my, mx, ay - my);
            }
            // With both axes on, this fourth copy sits opposite the point through the crossing of
            // the axes, which completes the four-way symmetry.
            if (Axis_SX && Axis_SY)
            {
                Paint_Brush(ax - old_mx, ay - old_my, ax - mx, ay - my);
            }
            // The next frame's segment starts here, so consecutive frames join into one line.
            old_mx = mx;
            old_my = my;
            WriteToPainterScreen();
        }

        // Brushes below 80 draw a line from the last point; 80..85 stamp their slot on the finger.
        private void Paint_Brush(int fromX, int fromY, int x, int y)
        {
            if (CurrentBrush < 80)
            {
                // With Pickup_color at its default of 0, the line is black.
                VsGraph.VsDrawLine(fromX, fromY, x, y, Pickup_color);
            }
            else if (Stamp[Stamp_used] != null)
            {
                // Centres a 32x32 stamp on the finger. fromX and fromY are not used, so a stamp
                // lands at each frame's point and not along the segment.
                VsGraph.VsSprite(Stamp[Stamp_used], x - 16, y - 16);
            }
        }

        // The tabs of the collapsed panels and the open panels, with a frame on what is on or chosen.
        private void Show_Windows()
        {
            // Tabs sit on row 305 of a tall screen and on row 225 when squared_y is 80.
            int tab_y = PPOS_Axis_Min_Y - squared_y;
            if (Axis_Set == 1)
            {
                VsGraph.VsSpriteAlphaChannel(GData[0], PPOS_Axis_Min_X, tab_y);
            }
            if (W3_Set == 1)
            {
                VsGraph.VsSpriteAlphaChannel(GData[1], PPOS_Stamp_Min_X, tab_y);
            }
            // The distortion tab has no _Set field, so it is drawn every frame.
            VsGraph.VsSpriteAlphaChannel(GData[2], PPOS_Dist_Min_X, tab_y);
            if (W4_Set == 1)
            {
                VsGraph.VsSpriteAlphaChannel(GData[3], PPOS_Pal_Min_X, tab_y);
            }
            if (W5_Set == 1)
            {
                VsGraph.VsSpriteAlphaChannel(GData[4], PPOS_Color_Min_X, tab_y);
            }
            if (Axis_Set == 2)
            {
                VsGraph.VsSpriteAlphaChannel(GData[5], Axis_Windows_X, Axis_Windows_Y);
                if (Axis_SX)
                {
                    Mark(Axis_Windows_X + 6, Axis_Windows_Y + 45);
                }
                if (Axis_SY)
                {
                    Mark(Axis_Windows_X + 22, Axis_Windows_Y + 45);
                }
            }
            if (W3_Set == 2)
            {
                VsGraph.VsSpriteAlphaChannel(GData[6], W3_Windows_X, W3_Windows_Y);
                if (Stamp_used > 0)
                {
                    // Slots 1..6 map to three columns and two rows. Slot 5 gives column offset 22
                    // and row offset 41 + 25 = 66.
                    Mark(W3_Windows_X + new int[] { 7, 22, 38 }[(Stamp_used - 1) % 3], W3_Windows_Y + 41 + (Stamp_used - 1) / 3 * 25);
                }
            }
            if (W4_Set == 2)
            {
                VsGraph.VsSpriteAlphaChannel(GData[7], W4_Windows_X, W4_Windows_Y);
            }
            if (W5_Set == 2)
            {
                VsGraph.VsSpriteAlphaChannel(GData[8], W5_Windows_X, W5_Windows_Y);
                Mark(W5_Windows_X + new int[] { 6, 21, 37 }[Palette_Win], W5_Windows_Y + 28);
                // The sliders sit 14 pixels apart, so their bars fall at y + 50, y + 64 and y + 78
                // of the panel.
                Show_Slider(W5_Windows_X, W5_Windows_Y, RV1);
                Show_Slider(W5_Windows_X, W5_Windows_Y + 14, RV2);
                Show_Slider(W5_Windows_X, W5_Windows_Y + 28, RV3);
            }
        }

        // The frame on a 13x13 button.
        private void Mark(int x, int y)
        {
            Rect4point(x, y, x + 13, y, x, y + 13, x + 13, y + 13);
        }

        // The bar of a Value_RGB_Windows slider and its knob at v.
        private void Show_Slider(int x, int y, int v)
        {
            VsGraph.VsDrawLine(x + 6, y + 50, x + 68, y + 50, 0);
            // The knob moves 2 pixels per step from the bar's left end: v 0 at x + 6, v 16 at x +
            // 38, v 31 at x + 68. This matches how Value_RGB_Windows reads the finger back.
            VsGraph.VsDrawLine(x + 6 + v * 2, y + 45, x + 6 + v * 2, y + 55, 0xF800);
        }
    }
}
