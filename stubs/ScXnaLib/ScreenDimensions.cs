// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// ScreenDimensions: picks the window's client size from the display (at most 1280x1024) and keeps it.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace MidaRo.ScXnaLib {
    public static class ScreenDimensions {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public const int MAX_WIDTH = 1280;
        public const int MAX_HEIGHT = 1024;

        public static int mClientWidth = MAX_WIDTH;
        public static int mClientHeight = MAX_HEIGHT;
        public static Rectangle mClientArea = new Rectangle(0, 0, MAX_WIDTH, MAX_HEIGHT);

        /// Sets the back buffer to the display size capped at 1280x1024 and records that client size.
        public static void InitDisplay(GraphicsDeviceManager aGraphics) {
            DisplayMode lMode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            mClientWidth = Math.Min(lMode.Width, MAX_WIDTH);
            mClientHeight = Math.Min(lMode.Height, MAX_HEIGHT);
            mClientArea = new Rectangle(0, 0, mClientWidth, mClientHeight);

            aGraphics.PreferredBackBufferWidth = mClientWidth;
            aGraphics.PreferredBackBufferHeight = mClientHeight;
            try {
                aGraphics.ApplyChanges();
            } catch (Exception ex) {
                // The sizes still apply when the device is created.
                logger.Warn("InitDisplay: ApplyChanges failed '" + ex.Message + "'");
            }
            logger.Info("InitDisplay: display (" + lMode.Width + "," + lMode.Height + "), client ("
                + mClientWidth + "," + mClientHeight + ")");
        }
    }
}
