using System;

namespace vspainter
{
    // A picture of RGB565 colours with an alpha value (0..255) for each pixel.
    public class Sprite
    {
        public int Width;
        public int Height;
        public int[] Pixels;
        public byte[] Alpha;

        public Sprite(int width, int height)
        {
            Width = width;
            Height = height;
            Pixels = new int[width * height];
            Alpha = new byte[width * height];
            for (int i = 0; i < Alpha.Length; i++)
            {
                Alpha[i] = 255;
            }
        }
    }

    // The graphics library: it owns the 240x320 screen buffer, and every drawing is clipped to it.
    public static class VsGraph
    {
        public const int Width = 240;
        public const int Height = 320;
        public static int[] Buffer = new int[Width * Height];

        public static void VsRawToBuffer(Sprite raw)
        {
            Array.Copy(raw.Pixels, Buffer, Buffer.Length);
        }

        public static int VsGetPixelFromSpriteRaw(Sprite s, int x, int y)
        {
            return s.Pixels[y * s.Width + x];
        }

        public static void VsPutPixel(int x, int y, int c)
        {
            if ((x >= 0) && (x < Width) && (y >= 0) && (y < Height))
            {
                Buffer[y * Width + x] = c;
            }
        }

        public static void VsDrawLine(int x1, int y1, int x2, int y2, int c)
        {
            int n = Math.Max(Math.Max(Math.Abs(x2 - x1), Math.Abs(y2 - y1)), 1);
            for (int i = 0; i <= n; i++)
            {
                VsPutPixel(x1 + (int)Math.Round((double)(x2 - x1) * i / n), y1 + (int)Math.Round((double)(y2 - y1) * i / n), c);
            }
        }

        // Columns x1..x2-1 and rows y1..y2-1 of the buffer; what lies outside it stays 0.
        public static Sprite VsGetSprite(int x1, int y1, int x2, int y2)
        {
            Sprite s = new Sprite(x2 - x1, y2 - y1);
            for (int y = Math.Max(y1, 0); y < Math.Min(y2, Height); y++)
            {
                for (int x = Math.Max(x1, 0); x < Math.Min(x2, Width); x++)
                {
                    s.Pixels[(y - y1) * s.Width + x - x1] = Buffer[y * Width + x];
                }
            }
            return s;
        }

        public static void VsSprite(Sprite s, int x, int y)
        {
            for (int j = 0; j < s.Height; j++)
            {
                for (int i = 0; i < s.Width; i++)
                {
                    VsPutPixel(x + i, y + j, s.Pixels[j * s.Width + i]);
                }
            }
        }

        public static void VsSpriteAlphaChannel(Sprite s, int x, int y)
        {
            for (int j = 0; j < s.Height; j++)
            {
                for (int i = 0; i < s.Width; i++)
                {
                    if ((x + i >= 0) && (x + i < Width) && (y + j >= 0) && (y + j < Height))
                    {
                        int a = s.Alpha[j * s.Width + i];
                        int c = s.Pixels[j * s.Width + i];
                        int d = Buffer[(y + j) * Width + x + i];
                        int blend = 0;
                        // Each channel is blended in place within its own bits.
                        foreach (int mask in new int[] { 0xF800, 0x07E0, 0x001F })
                        {
                            blend |= ((c & mask) * a + (d & mask) * (255 - a)) / 255 & mask;
                        }
                        Buffer[(y + j) * Width + x + i] = blend;
                    }
                }
            }
        }

        // Maps the sprite onto the quad top-left (x1, y1), top-right (x2, y2), bottom-right (x3, y3)
        // and bottom-left (x4, y4), bilinear: each pixel of the quad's box is taken back to (u, v)
        // in 0..1 by solving a + u e + v f + u v g = p, and is drawn if it falls on the sprite.
        public static void VsSpriteDistorsion(int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, Sprite s)
        {
            double ex = x2 - x1, ey = y2 - y1, fx = x4 - x1, fy = y4 - y1;
            double gx = x1 - x2 + x3 - x4, gy = y1 - y2 + y3 - y4;
            for (int y = Math.Min(Math.Min(y1, y2), Math.Min(y3, y4)); y <= Math.Max(Math.Max(y1, y2), Math.Max(y3, y4)); y++)
            {
                for (int x = Math.Min(Math.Min(x1, x2), Math.Min(x3, x4)); x <= Math.Max(Math.Max(x1, x2), Math.Max(x3, x4)); x++)
                {
                    // v solves k2 v^2 + k1 v + k0 = 0: of its two roots, the one that falls on
                    // the sprite is taken.
                    double hx = x - x1, hy = y - y1;
                    double k2 = gx * fy - gy * fx, k1 = ex * fy - ey * fx + hx * gy - hy * gx, k0 = hx * ey - hy * ex;
                    double q = -(k1 + (k1 < 0 ? -1 : 1) * Math.Sqrt(k1 * k1 - 4 * k0 * k2)) / 2;
                    foreach (double v in new double[] { k0 / q, q / k2 })
                    {
                        double du = ex + v * gx, dv = ey + v * gy;
                        double u = Math.Abs(du) > Math.Abs(dv) ? (hx - v * fx) / du : (hy - v * fy) / dv;
                        double i = Math.Round(u * (s.Width - 1)), j = Math.Round(v * (s.Height - 1));
                        if ((i >= 0) && (i < s.Width) && (j >= 0) && (j < s.Height))
                        {
                            VsPutPixel(x, y, s.Pixels[(int)j * s.Width + (int)i]);
                            break;
                        }
                    }
                }
            }
        }

        public static void VsBufferFlipX()
        {
            for (int y = 0; y < Height; y++)
            {
                Array.Reverse(Buffer, y * Width, Width);
            }
        }
    }
}
