using System;

namespace vspainter
{
    // The modal screens that the panels open. Like the distortion screen, each one draws, reads the
    // finger and calls Show_Screen until it is done; it starts with mx, my at -1, so the tap that
    // opened it does not count.
    public partial class Form1
    {
        private void Show_Axis_Select_ZoneX()
        {
            Axis_X = Select_Axis(Axis_X, true);
        }

        private void Show_Axis_Select_ZoneY()
        {
            Axis_Y = Select_Axis(Axis_Y, false);
        }

        // The picture with the axis line, which follows the finger; the release gives its place.
        private int Select_Axis(int axis, bool vertical)
        {
            bool inLoop = true;
            mx = -1;
            my = -1;
            while (inLoop)
            {
                if (mx >= 0)
                {
                    axis = vertical ? mx : my;
                    inLoop = !mouseoff;
                }
                VsGraph.VsRawToBuffer(Data[0]);
                if (vertical)
                {
                    VsGraph.VsDrawLine(axis, 0, axis, 319, 0xF800);
                }
                else
                {
                    VsGraph.VsDrawLine(0, axis, 239, axis, 0xF800);
                }
                Show_Screen();
            }
            return axis;
        }

        // A 32x32 frame follows the finger; the release copies that square of the picture into the
        // chosen stamp slot.
        private void Show_Stamp_Select_Location()
        {
            bool inLoop = Stamp_used > 0;
            mx = -1;
            my = -1;
            while (inLoop)
            {
                VsGraph.VsRawToBuffer(Data[0]);
                if (mx >= 0 && mouseoff)
                {
                    Stamp[Stamp_used] = VsGraph.VsGetSprite(mx - 16, my - 16, mx + 16, my + 16);
                    inLoop = false;
                }
                else if (mx >= 0)
                {
                    Rect4point(mx - 16, my - 16, mx + 15, my - 16, mx - 16, my + 15, mx + 15, my + 15);
                }
                Show_Screen();
            }
        }

        private void Show_Adjust_Lightning()
        {
            Show_Adjust(0, 1);
        }

        private void Show_Adjust_Contrast()
        {
            Show_Adjust(1, 1);
        }

        private void Show_Adjust_RGB()
        {
            Show_Adjust(2, 3);
        }

        // The picture previewed with the change of the sliders (16 changes nothing); OK writes it
        // back, Cancel leaves it.
        private void Show_Adjust(int mode, int sliders)
        {
            int[] v = { 16, 16, 16 };
            bool inLoop = true;
            mx = -1;
            my = -1;
            while (inLoop)
            {
                Sprite preview = Adjusted(mode, v);
                VsGraph.VsRawToBuffer(preview);
                for (int i = 0; i < sliders; i++)
                {
                    Value_RGB_Windows(0, 200 - squared_y + i * 14, v[i]);
                    v[i] = Rvalue;
                    Show_Slider(0, 200 - squared_y + i * 14, v[i]);
                }
                if (mouseoff && (mx >= 202) && (mx <= 239) && (my >= 303 - squared_y) && (my <= 319 - squared_y))
                {
                    Data[0] = preview;
                    inLoop = false;
                }
                if (mouseoff && (mx >= 162) && (mx <= 195) && (my >= 303 - squared_y) && (my <= 319 - squared_y))
                {
                    inLoop = false;
                }
                VsGraph.VsSpriteAlphaChannel(GData[13], 200, 301 - squared_y);
                VsGraph.VsSpriteAlphaChannel(GData[14], 160, 301 - squared_y);
                Show_Screen();
            }
        }

        // Mode 0 adds v-16 to each channel (green twice, as it has twice the steps), mode 1 scales
        // each channel about its middle by v/16, mode 2 scales each channel by its own v/16.
        private Sprite Adjusted(int mode, int[] v)
        {
            int[] max = { 31, 63, 31 };
            int[] shift = { 11, 5, 0 };
            Sprite s = new Sprite(240, 320);
            for (int p = 0; p < s.Pixels.Length; p++)
            {
                for (int k = 0; k < 3; k++)
                {
                    int c = (Data[0].Pixels[p] >> shift[k]) & max[k];
                    int middle = (max[k] + 1) / 2;
                    if (mode == 0)
                    {
                        c += (v[0] - 16) * (max[k] / 31);
                    }
                    else if (mode == 1)
                    {
                        c = middle + (c - middle) * v[0] / 16;
                    }
                    else
                    {
                        c = c * v[k] / 16;
                    }
                    s.Pixels[p] |= Math.Max(0, Math.Min(max[k], c)) << shift[k];
                }
            }
            return s;
        }

        // A slider of 32 steps: a finger on its bar (x+6..x+68, y+45..y+55) gives Rvalue 0..31,
        // otherwise Rvalue keeps v.
        private void Value_RGB_Windows(int x, int y, int v)
        {
            Rvalue = v;
            if ((mx >= x + 6) && (mx <= x + 68) && (my >= y + 45) && (my <= y + 55))
            {
                Rvalue = (mx - x - 6) / 2;
                W5_Windows_jump = 1;
            }
        }
    }
}
