// Small working replacement for MidaRo.ScLib, a library of the game's maker that is not available.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.ScLib {
    /// <summary>
    /// Texture2D pixel helpers. Every method returns a new texture on the source texture's
    /// GraphicsDevice and leaves its arguments unchanged.
    /// </summary>
    public static class MyGraphics {
        /// <summary>
        /// Copies the aRect part of aTx into a new texture of aRect's size.
        /// </summary>
        public static Texture2D CopyTexture2D(Texture2D aTx, Rectangle aRect) {
            Color[] data = GetPixels(aTx, aRect);
            return MakeTexture(aTx.GraphicsDevice, aRect.Width, aRect.Height, data);
        }

        /// <summary>
        /// Copies the aRect part of aTx and enlarges it aScale times, each source pixel becoming
        /// an aScale by aScale block.
        /// </summary>
        public static Texture2D CopyTexture2D(Texture2D aTx, Rectangle aRect, int aScale) {
            Color[] data = GetPixels(aTx, aRect);
            int w = aRect.Width * aScale;
            int h = aRect.Height * aScale;
            Color[] scaled = new Color[w * h];
            for (int y = 0; y < h; y++) {
                int srcRow = (y / aScale) * aRect.Width;
                for (int x = 0; x < w; x++) {
                    scaled[y * w + x] = data[srcRow + x / aScale];
                }
            }
            return MakeTexture(aTx.GraphicsDevice, w, h, scaled);
        }

        /// <summary>
        /// Copies the aRect part of aTx, replacing every pixel equal to aFromColors[i] with
        /// aToColors[i].
        /// </summary>
        public static Texture2D CopyTexture2D(Texture2D aTx, Rectangle aRect, List<Color> aFromColors, List<Color> aToColors) {
            Color[] data = GetPixels(aTx, aRect);
            int pairs = System.Math.Min(aFromColors.Count, aToColors.Count);
            for (int i = 0; i < data.Length; i++) {
                for (int c = 0; c < pairs; c++) {
                    if (data[i] == aFromColors[c]) {
                        data[i] = aToColors[c];
                        break;
                    }
                }
            }
            return MakeTexture(aTx.GraphicsDevice, aRect.Width, aRect.Height, data);
        }

        /// <summary>
        /// Copies the whole of aTx.
        /// </summary>
        public static Texture2D CopyTexture2D(Texture2D aTx) {
            return CopyTexture2D(aTx, aTx.Bounds);
        }

        /// <summary>
        /// Mirrors aTx left to right.
        /// </summary>
        public static Texture2D FlipImage(Texture2D aTx) {
            int w = aTx.Width;
            int h = aTx.Height;
            Color[] data = GetPixels(aTx, aTx.Bounds);
            Color[] flipped = new Color[w * h];
            for (int y = 0; y < h; y++) {
                for (int x = 0; x < w; x++) {
                    flipped[y * w + (w - 1 - x)] = data[y * w + x];
                }
            }
            return MakeTexture(aTx.GraphicsDevice, w, h, flipped);
        }

        /// <summary>
        /// Returns a copy of aBase with aPart drawn over it, aPart's top-left corner at (aX, aY).
        /// Transparent pixels of aPart leave aBase showing, opaque ones replace it and partly
        /// transparent ones are blended (premultiplied alpha, as the content pipeline builds
        /// textures). Whatever falls outside aBase is cut off.
        /// </summary>
        public static Texture2D PlaceOntoImage(Texture2D aBase, Texture2D aPart, int aX, int aY) {
            int bw = aBase.Width;
            int bh = aBase.Height;
            int pw = aPart.Width;
            int ph = aPart.Height;
            Color[] baseData = GetPixels(aBase, aBase.Bounds);
            Color[] partData = GetPixels(aPart, aPart.Bounds);
            for (int py = 0; py < ph; py++) {
                int by = aY + py;
                if (by < 0 || by >= bh) {
                    continue;
                }
                for (int px = 0; px < pw; px++) {
                    int bx = aX + px;
                    if (bx < 0 || bx >= bw) {
                        continue;
                    }
                    Color src = partData[py * pw + px];
                    if (src.A == 0) {
                        continue;
                    }
                    int i = by * bw + bx;
                    if (src.A == 255) {
                        baseData[i] = src;
                    } else {
                        Color dst = baseData[i];
                        int inv = 255 - src.A;
                        baseData[i] = new Color(Blend(src.R, dst.R, inv), Blend(src.G, dst.G, inv),
                                                Blend(src.B, dst.B, inv), Blend(src.A, dst.A, inv));
                    }
                }
            }
            return MakeTexture(aBase.GraphicsDevice, bw, bh, baseData);
        }

        private static int Blend(byte aSrc, byte aDst, int aInvAlpha) {
            int v = aSrc + (aDst * aInvAlpha + 127) / 255;
            return v > 255 ? 255 : v;
        }

        private static Color[] GetPixels(Texture2D aTx, Rectangle aRect) {
            Color[] data = new Color[aRect.Width * aRect.Height];
            aTx.GetData(0, aRect, data, 0, data.Length);
            return data;
        }

        private static Texture2D MakeTexture(GraphicsDevice aDevice, int aWidth, int aHeight, Color[] aData) {
            Texture2D result = new Texture2D(aDevice, aWidth, aHeight);
            result.SetData(aData);
            return result;
        }
    }
}
