/*
 * Shows the title screen: a centred title over a cloud backdrop, a row of five ship sprites, and
 * whatever surfaces are registered, drawn last. The constructor places the central ship once.
 * EnterScreen clears the surfaces and narrows the menu commands. Draw places the other four ships
 * by fixed offsets from that central position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MidaRo.ScXnaLib;
using MidaRo.ScLib;

namespace MidaRo.DelusReach
{
    public class IntroScreen : BaseScreen
    {
        public static string CLASS_NAME = typeof(IntroScreen).Name;
        public const string TITLE = "Delus Reach";
        private Vector2 mShipLoc;

        public IntroScreen()
        {
            SpriteFont arialBold = Utility.GetArialBoldFont(6);
            Vector2 measure = arialBold.MeasureString(IntroScreen.TITLE);
            int featureX = (int)((ScreenDimensions.mClientWidth - measure.X) / 2);
            Title title = new Title(arialBold, ScreenDimensions.mClientWidth, 100, IntroScreen.TITLE, Color.Blue);
            base.LoadUnder(title, Utility.mTextureList.GetTexture2D("mcloud"));

            Texture2D aShip = Utility.mTextureList.GetTexture2D("introship");
            // Centres the ship horizontally and sets it 100 pixels below vertical centre. For
            // example, a 1920-wide client and a 200-wide texture give X = 860.
            featureX = (ScreenDimensions.mClientWidth - aShip.Width) / 2;
            int featureY = (ScreenDimensions.mClientHeight - aShip.Height) / 2 + 100;
            mShipLoc = new Vector2(featureX, featureY);

        }

        public override void EnterScreen()
        {
            // Clears any surfaces left from an earlier visit, then hands the five intro command
            // names and the debug-view flag to the menu utility.
            mSurfaces.Clear();
            Utility.OnlyActiveCommands(Globals.CreateStringList("load", "newscen",
                "exit", "about", "instruc"),
                Utility.mAllowDebugView);
        }

        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
        {
            base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

            // The outer pair uses introship3 and the inner pair uses introship2. The side ships
            // sit at fixed Y values, not at mShipLoc.Y.
            aSpriteBatch.Draw(Utility.mTextureList.GetTexture2D("introship3"), new Vector2(mShipLoc.X - 500, 250), Color.White);
            aSpriteBatch.Draw(Utility.mTextureList.GetTexture2D("introship2"), new Vector2(mShipLoc.X - 300, 230), Color.White);
            aSpriteBatch.Draw(Utility.mTextureList.GetTexture2D("introship"), mShipLoc, Color.White);
            aSpriteBatch.Draw(Utility.mTextureList.GetTexture2D("introship2"), new Vector2(mShipLoc.X + 450, 230), Color.White);
            aSpriteBatch.Draw(Utility.mTextureList.GetTexture2D("introship3"), new Vector2(mShipLoc.X + 800, 250), Color.White);

            base.DrawSurfaces(gameTime, aSpriteBatch);
        }
    }
}
