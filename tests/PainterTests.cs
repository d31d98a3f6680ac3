/*
 * Drives the painter through its mouse handlers and Show_Frame without a real pointer, then checks
 * the picture in Data[0] and the panel state after each gesture. Painter turns a list of points
 * into down, move and up calls with a frame after each. TapModal reaches the modal screens, whose
 * loops only take input through Show_Screen, by queueing touches on a Windows Forms timer. Taps on
 * y 310 hit the bottom tabs at row 305 of a tall screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace vspainter
{
    // The painter touched through its real mouse handlers, a frame after each touch.
    class Painter : Form1
    {
        public Painter()
        {
            Show();
        }

        public int Pixel(int x, int y)
        {
            return Data[0].Pixels[y * 240 + x];
        }

        public void Fill(Func<int, int, int> color)
        {
            for (int i = 0; i < Data[0].Pixels.Length; i++)
            {
                // The callback gets x and y from the row-major index; i 241 gives (1, 1).
                Data[0].Pixels[i] = color(i % 240, i / 240);
            }
        }

        // Down on the first point, moves through the others, up on the last.
        public void Stroke(params int[] xy)
        {
            foreach (Action touch in Touches(xy))
            {
                touch();
                Show_Frame();
            }
            // One more frame, with mx already back at -1, follows the release frame.
            Show_Frame();
        }

        // Taps (x, y), and while the modal screen that it opens runs, a timer plays the strokes
        // there, one touch a tick.
        public void TapModal(int x, int y, params int[][] strokes)
        {
            // All touches are built up front, and each lambda runs later, when the timer fires.
            Queue<Action> touches = new Queue<Action>(strokes.SelectMany(Touches));
            OnMouseDown(Args(x, y));
            Show_Frame();
            // A Windows Forms timer ticks only through the message loop. Its touches are therefore
            // played inside the Application.DoEvents calls of the modal screen's Show_Screen, one
            // per tick, at least 30 ms apart.
            using (Timer timer = new Timer { Interval = 30 })
            {
                timer.Tick += (sender, e) => { if (touches.Count > 0) touches.Dequeue()(); };
                timer.Start();
                // The release frame is the one whose zone opens the modal screen, so Show_Frame
                // returns only after that screen ends.
                OnMouseUp(Args(x, y));
                Show_Frame();
            }
            // If the tap opened no modal screen, or the screen closed before every touch was
            // played, the queue is not empty and the test fails.
            Assert.Empty(touches);
        }

        private IEnumerable<Action> Touches(int[] xy)
        {
            yield return () => OnMouseDown(Args(xy[0], xy[1]));
            for (int i = 2; i < xy.Length; i += 2)
            {
                // Copying i to k gives each deferred lambda its own index. The for variable is
                // shared by all of them and would be past the end by the time they run.
                int k = i;
                yield return () => OnMouseMove(Args(xy[k], xy[k + 1]));
            }
            yield return () => OnMouseUp(Args(xy[xy.Length - 2], xy[xy.Length - 1]));
        }

        private static MouseEventArgs Args(int x, int y)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }
    }

    public class PainterTests
    {
        /// <summary>
        /// The picture as the constructor leaves it: all white.
        /// </summary>
        static readonly int[] White = Enumerable.Repeat(0xFFFF, 240 * 320).ToArray();

        [Fact]
        public void PenStrokeDrawsAndTouchesOnTabsAndPanelsDoNot()
        {
            using (Painter p = new Painter())
            {
                // The brush defaults to a line in colour 0, so the stroke leaves black at its
                // midpoint.
                p.Stroke(20, 200, 60, 200);
                Assert.Equal(0, p.Pixel(40, 200));
                p.Fill((x, y) => 0xFFFF);
                // (10, 310) is on the axis tab, which opens the axis panel at (4, 20). The next
                // stroke falls inside that panel and paints nothing.
                p.Stroke(10, 310);
                p.Stroke(10, 40, 40, 60);
                Assert.Equal(2, p.Axis_Set);
                Assert.Equal(White, p.Data[0].Pixels);
            }
        }

        [Fact]
        public void PanelOpensDragsByItsTitleAndCloses()
        {
            using (Painter p = new Painter())
            {
                // Opens the colour panel at (160, 120). Dragging from (170, 125), near its top,
                // moves it to (94, 200).
                p.Stroke(200, 310);
                Assert.Equal(2, p.W5_Set);
                p.Stroke(170, 125, 130, 160, 100, 205);
                Assert.Equal(new[] { 94, 200 }, new[] { p.W5_Windows_X, p.W5_Windows_Y });
                // (154, 205) is (60, 5) inside the moved panel, the spot that closes it.
                p.Stroke(154, 205);
                Assert.Equal(1, p.W5_Set);
                Assert.Equal(White, p.Data[0].Pixels);
            }
        }

        [Fact]
        public void FlipXMirrorsAndFlipYMirrorsTheTallAndTheSquarePicture()
        {
            using (Painter p = new Painter())
            {
                // The colour differs between neighbouring pixels, so any wrong mirror shows.
                p.Fill((x, y) => (x * 7 + y * 301) & 0xFFFF);
                int[] before = (int[])p.Data[0].Pixels.Clone();
                p.Stroke(10, 310);
                // (16, 92) and (33, 92) are (12, 72) and (29, 72) inside the axis panel: the
                // flip-X and flip-Y buttons.
                p.Stroke(16, 92);
                int[] flippedX = Enumerable.Range(0, before.Length).Select(i => before[i / 240 * 240 + 239 - i % 240]).ToArray();
                Assert.Equal(flippedX, p.Data[0].Pixels);
                p.Stroke(33, 92);
                // Flip Y maps row r to 319 - r over the whole tall picture.
                Assert.Equal(Enumerable.Range(0, before.Length).Select(i => flippedX[(319 - i / 240) * 240 + i % 240]), p.Data[0].Pixels);
                p.Stroke(33, 92);
                Assert.Equal(flippedX, p.Data[0].Pixels);
                // With squared_y at 80, only the top 240 rows, the visible square, are flipped,
                // row r to 239 - r.
                p.squared_y = 80;
                p.Stroke(33, 92);
                Assert.Equal(Enumerable.Range(0, 240 * 240).Select(i => flippedX[(239 - i / 240) * 240 + i % 240]), p.Data[0].Pixels.Take(240 * 240));
            }
        }

        [Fact]
        public void SymmetryRepeatsTheStrokeAcrossTheChosenAxes()
        {
            using (Painter p = new Painter())
            {
                p.Stroke(10, 310);
                // (16, 50) opens the vertical axis screen. The drag ends at x 60, which becomes
                // Axis_X.
                p.TapModal(16, 50, new[] { 50, 150, 60, 150 });
                Assert.Equal(60, p.Axis_X);
                // (16, 71) and (33, 71) are (12, 51) and (29, 51) inside the panel, on the buttons
                // Show_Windows frames for Axis_SX and Axis_SY.
                p.Stroke(16, 71);
                p.Stroke(33, 71);
                p.Stroke(30, 150);
                // With Axis_X 60 and Axis_Y 160, the dot at (30, 150) repeats at x 2 * 60 - 30 =
                // 90 and y 2 * 160 - 150 = 170.
                Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { p.Pixel(30, 150), p.Pixel(90, 150), p.Pixel(30, 170), p.Pixel(90, 170) });
                // Turning Axis_SX off again leaves only the copy across the horizontal axis, at
                // row 180.
                p.Stroke(16, 71);
                p.Stroke(30, 140);
                Assert.Equal(new[] { 0, 0xFFFF, 0 }, new[] { p.Pixel(30, 140), p.Pixel(90, 140), p.Pixel(30, 180) });
            }
        }

        [Fact]
        public void StampSlotIsFilledFromThePictureAndStamped()
        {
            using (Painter p = new Painter())
            {
                // A 15x10 patch of distinct colours, so a wrong copy offset shows.
                p.Fill((x, y) => (x >= 95 && x < 110 && y >= 95 && y < 105) ? x + y : 0xFFFF);
                p.Stroke(60, 310);
                // (84, 67) is (28, 47) inside the stamp panel at (56, 20), on the button
                // Show_Windows frames for slot 2.
                p.Stroke(84, 67);
                // (96, 43) opens the capture screen; the tap at (102, 100) copies the 32x32 square
                // from (86, 84).
                p.TapModal(96, 43, new[] { 102, 100 });
                // The stamp is centred on (150, 200), so the square's corner lands at (134, 184).
                p.Stroke(150, 200);
                for (int y = 0; y < 32; y++)
                {
                    for (int x = 0; x < 32; x++)
                    {
                        Assert.Equal(p.Pixel(86 + x, 84 + y), p.Pixel(134 + x, 184 + y));
                    }
                }
                int[] stamped = (int[])p.Data[0].Pixels.Clone();
                // (85, 92) is (29, 72) in the panel, the slot 5 button. That slot holds no sprite,
                // so the next stroke leaves the picture unchanged.
                p.Stroke(85, 92);
                p.Stroke(150, 260);
                Assert.Equal(stamped, p.Data[0].Pixels);
            }
        }

        [Fact]
        public void DistortionCancelLeavesThePictureAndOkWarpsNearTheMovedPointOnly()
        {
            using (Painter p = new Painter())
            {
                // The drag starts at (60, 80) and moves 15 pixels right and down in steps of 3.
                int[] drag = { 60, 80, 63, 83, 66, 86, 69, 89, 72, 92, 75, 95 };
                p.Fill((x, y) => x % 10 == 0 ? 0 : 0xFFFF);
                int[] before = (int[])p.Data[0].Pixels.Clone();
                // 175 and 220 on the bottom row are the Cancel and OK buttons, the same places
                // Show_Adjust reads.
                p.TapModal(110, 310, drag, new[] { 175, 310 });
                Assert.Equal(before, p.Data[0].Pixels);
                p.TapModal(110, 310, drag, new[] { 220, 310 });
                Assert.Contains(Enumerable.Range(0, before.Length), i => i % 240 >= 40 && i % 240 < 90 && i / 240 >= 60 && i / 240 < 110 && p.Data[0].Pixels[i] != before[i]);
                Assert.All(Enumerable.Range(0, before.Length).Where(i => i % 240 >= 100 || i / 240 >= 130), i => Assert.Equal(before[i], p.Data[0].Pixels[i]));
                // 0xF800 is the red that Rect4point draws, so its absence shows that no on-screen
                // outline was written into the picture.
                Assert.DoesNotContain(0xF800, p.Data[0].Pixels);
            }
        }

        [Fact]
        public void AdjustScreensApplyTheirRuleOnOkAndNothingOnCancel()
        {
            using (Painter p = new Painter())
            {
                // 12, 40 and 20 on channel scales of 31, 63 and 31.
                int grey = (12 << 11) | (40 << 5) | 20;
                // Opens the palette panel at (122, 20). (140, 44) is (18, 24) inside it, on the
                // brightness button; y 59 and y 74 hit the contrast and RGB buttons below it.
                p.Stroke(150, 310);
                p.Fill((x, y) => grey);
                // (68, 250) sets the first slider to (68 - 6) / 2 = 31.
                p.TapModal(140, 44, new[] { 68, 250 }, new[] { 175, 310 });
                Assert.Equal(grey, p.Pixel(0, 0));
                p.TapModal(140, 44, new[] { 68, 250 }, new[] { 220, 310 });
                // Mode 0 adds 31 - 16 = 15: red 12 + 15 = 27, green 40 + 30 clamped to 63, blue 20
                // + 15 clamped to 31.
                Assert.Equal((27 << 11) | (63 << 5) | 31, p.Pixel(0, 0));
                p.Fill((x, y) => grey);
                p.TapModal(140, 59, new[] { 22, 250 }, new[] { 220, 310 });
                // A slider value of 8 halves each channel's distance to its middle: red 16 - 4 / 2
                // = 14, green 32 + 8 / 2 = 36, blue 16 + 4 / 2 = 18.
                Assert.Equal((14 << 11) | (36 << 5) | 18, p.Pixel(0, 0));
                p.Fill((x, y) => grey);
                // The first slider goes to 0 and the third, whose bar spans y 273..283, to (22 -
                // 6) / 2 = 8; green keeps 16.
                p.TapModal(140, 74, new[] { 6, 250 }, new[] { 22, 278 }, new[] { 220, 310 });
                // Red 12 * 0 / 16 = 0, green unchanged, blue 20 * 8 / 16 = 10.
                Assert.Equal((0 << 11) | (40 << 5) | 10, p.Pixel(0, 0));
            }
        }

        [Fact]
        public void ColorSlidersSetThePenColour()
        {
            using (Painter p = new Painter())
            {
                p.Stroke(200, 310);
                // With the colour panel at (160, 120), x 228 puts the first slider at its end, 31,
                // and x 166 puts the second and third at 0.
                p.Stroke(228, 170);
                p.Stroke(166, 184);
                p.Stroke(166, 198);
                // (220, 125) closes the panel, the same spot as in the drag test, so the next
                // stroke reaches the picture.
                p.Stroke(220, 125);
                p.Stroke(20, 250, 100, 250);
                Assert.Equal(0xF800, p.Pickup_color);
                Assert.Equal(0xF800, p.Pixel(60, 250));
            }
        }
    }
}
