// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// DropMenuBar: the menu bar across the top of the window. Each DropMenuList is a title on the bar with the
// DropMenuItems that drop down under it while the pointer is on the title or in the open list. Items carry
// a command string; inactive items are drawn grey and give no command. A title without items but with a
// command of its own (e.g. "End Turn") is clickable itself.
//
// Mouse encoding (GetMouseArea, NewMouseLoc, ClearExisting, GetCommand):
//   x = index of the list (title) in the order added, y = -1 for the title itself,
//   y = index of the item in the open list of title x;
//   x = -2, y = -1 on the bar but on no title; x = -1, y = -1 neither on the bar nor on the open list.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NLog;

namespace MidaRo.ScXnaLib {
    public class DropMenuItem {
        internal string mText;
        internal string mCommand;
        internal bool mActive;
        internal Rectangle mArea;

        /// aCommand is the string handed back by DropMenuBar.GetCommand; empty for a plain title.
        public DropMenuItem(string aText, string aCommand, bool aActive) {
            mText = aText;
            mCommand = aCommand;
            mActive = aActive;
            mArea = Rectangle.Empty;
        }

        public override string ToString() {
            return "'" + mText + "' cmd='" + mCommand + "' " + (mActive ? "active" : "inactive") + " " + mArea;
        }
    }

    public class DropMenuList {
        internal DropMenuItem mTitle;
        internal List<DropMenuItem> mItems;
        internal Rectangle mArea;

        public DropMenuList(DropMenuItem aTitle) {
            mTitle = aTitle;
            mItems = new List<DropMenuItem>();
            mArea = Rectangle.Empty;
        }

        public void AddItem(DropMenuItem aItem) {
            mItems.Add(aItem);
        }
    }

    public class DropMenuBar : SurfaceItem {
        private const int NOT_ON_BAR = -1;
        private const int NO_TITLE = -2;

        private const int TEXT_PAD = 10;
        private const int BAR_PAD = 3;
        private const int ITEM_PAD = 2;

        // Drawn over every screen (they use layer depth 0) in Game1's FrontToBack batch.
        private const float BAR_DEPTH = 0.90f;
        private const float BAR_LINE_DEPTH = 0.91f;
        private const float BAR_HIGH_DEPTH = 0.92f;
        private const float BAR_TEXT_DEPTH = 0.93f;
        private const float LIST_BORDER_DEPTH = 0.95f;
        private const float LIST_DEPTH = 0.96f;
        private const float LIST_HIGH_DEPTH = 0.97f;
        private const float LIST_TEXT_DEPTH = 1.0f;

        private Texture2D mBack;
        private Texture2D mFore;
        private SpriteFont mFont;
        private Color mColor;
        private int mWidth;
        private int mItemHeight;
        private List<DropMenuList> mLists;

        private int mOpenIdx;
        private int mHighX;
        private int mHighY;

        /// aFore fills the bar and the lists, aBack draws their edges and the highlight under the pointer,
        /// aColor is the text colour; the bar is aWidth wide at the top of the window.
        public DropMenuBar(Texture2D aBack, Texture2D aFore, SpriteFont aFont, Color aColor, int aWidth)
            : base("menubar", Rectangle.Empty) {
            mBack = aBack;
            mFore = aFore;
            mFont = aFont;
            mColor = aColor;
            mWidth = aWidth;
            mLists = new List<DropMenuList>();
            mOpenIdx = -1;
            mHighX = -1;
            mHighY = -1;
            int lLine = (mFont != null) ? mFont.LineSpacing : 0;
            mItemHeight = lLine + 2 * ITEM_PAD;
            ScreenAreaValue = new Rectangle(0, 0, mWidth, lLine + 2 * BAR_PAD);
        }

        public void AddItem(DropMenuList aList) {
            mLists.Add(aList);
        }

        /// Lays the titles out left to right across the bar and each list under its title.
        public void Propagate() {
            Rectangle lBar = ScreenAreaValue;
            int lX = 0;
            foreach (DropMenuList list in mLists) {
                int lTitleWidth = TextWidth(list.mTitle.mText) + 2 * TEXT_PAD;
                list.mTitle.mArea = new Rectangle(lX, lBar.Y, lTitleWidth, lBar.Height);

                int lListWidth = lTitleWidth;
                foreach (DropMenuItem item in list.mItems) {
                    lListWidth = Math.Max(lListWidth, TextWidth(item.mText) + 2 * TEXT_PAD);
                }
                // A list that would run off the right edge is moved left.
                int lListX = Math.Max(0, Math.Min(lX, mWidth - lListWidth));
                list.mArea = new Rectangle(lListX, lBar.Bottom, lListWidth, list.mItems.Count * mItemHeight + 2);
                for (int j = 0; j < list.mItems.Count; j++) {
                    list.mItems[j].mArea = new Rectangle(lListX + 1, lBar.Bottom + 1 + j * mItemHeight,
                        lListWidth - 2, mItemHeight);
                }
                if (list.mItems.Count == 0) {
                    list.mArea = Rectangle.Empty;
                }
                lX += lTitleWidth;
            }
        }

        /// newX/newY per the encoding at the top of this file. When the pointer is neither on the bar nor
        /// on the open list, the list is closed.
        public void GetMouseArea(MouseState aMouseState, out int newX, out int newY) {
            int lX = aMouseState.X;
            int lY = aMouseState.Y;
            newY = -1;
            if (mOpenIdx >= 0) {
                DropMenuList lOpen = mLists[mOpenIdx];
                if (lOpen.mArea.Contains(lX, lY)) {
                    newX = mOpenIdx;
                    // The 1-pixel edge counts as the nearest item.
                    newY = Math.Max(0, Math.Min(lOpen.mItems.Count - 1, (lY - lOpen.mArea.Y - 1) / mItemHeight));
                    return;
                }
            }
            if (ScreenAreaValue.Contains(lX, lY)) {
                newX = NO_TITLE;
                for (int i = 0; i < mLists.Count; i++) {
                    if (mLists[i].mTitle.mArea.Contains(lX, lY)) {
                        newX = i;
                        break;
                    }
                }
                return;
            }
            newX = NOT_ON_BAR;
            mOpenIdx = -1;
            mHighX = -1;
            mHighY = -1;
        }

        /// The pointer is now at aX/aY: the title (or item) there is highlighted and the title's list opens.
        public void NewMouseLoc(int aX, int aY) {
            if ((aX < 0) || (aX >= mLists.Count)) {
                mOpenIdx = -1;
                mHighX = -1;
                mHighY = -1;
                return;
            }
            mHighX = aX;
            mHighY = aY;
            mOpenIdx = (mLists[aX].mItems.Count > 0) ? aX : -1;
        }

        /// The pointer has left aX/aY: its highlight goes and the list closes (NewMouseLoc reopens it when
        /// the pointer is still on that title or list).
        public void ClearExisting(int aX, int aY) {
            mOpenIdx = -1;
            mHighX = -1;
            mHighY = -1;
        }

        /// Closes every list and clears every highlight.
        public void ClearAllExisting() {
            mOpenIdx = -1;
            mHighX = -1;
            mHighY = -1;
        }

        /// The command of the active item at aX/aY (an item of the open list, or the title itself for
        /// aY = -1); null for an inactive item, an empty command or no item.
        public string GetCommand(int aX, int aY) {
            if ((aX < 0) || (aX >= mLists.Count)) {
                return null;
            }
            DropMenuList lList = mLists[aX];
            DropMenuItem lItem = null;
            if (aY < 0) {
                lItem = lList.mTitle;
            } else if ((mOpenIdx == aX) && (aY < lList.mItems.Count)) {
                lItem = lList.mItems[aY];
            }
            if ((lItem == null) || !lItem.mActive || string.IsNullOrEmpty(lItem.mCommand)) {
                return null;
            }
            return lItem.mCommand;
        }

        /// Every title and item with command aCommand becomes active (aActive) or inactive.
        public void MakeCommandActive(string aCommand, bool aActive) {
            foreach (DropMenuList list in mLists) {
                if (list.mTitle.mCommand == aCommand) {
                    list.mTitle.mActive = aActive;
                }
                foreach (DropMenuItem item in list.mItems) {
                    if (item.mCommand == aCommand) {
                        item.mActive = aActive;
                    }
                }
            }
        }

        public override string GetDerivedType() {
            return "DropMenuBar";
        }

        /// The bar with its titles and, when one is open, the list under its title.
        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch) {
            Rectangle lBar = ScreenAreaValue;
            DrawRect(aSpriteBatch, mFore, lBar, BAR_DEPTH);
            DrawRect(aSpriteBatch, mBack, new Rectangle(lBar.X, lBar.Bottom - 1, lBar.Width, 1), BAR_LINE_DEPTH);
            for (int i = 0; i < mLists.Count; i++) {
                DropMenuItem lTitle = mLists[i].mTitle;
                bool lHigh = (i == mHighX) && lTitle.mActive;
                if (lHigh) {
                    DrawRect(aSpriteBatch, mBack, lTitle.mArea, BAR_HIGH_DEPTH);
                }
                DrawText(aSpriteBatch, lTitle, lHigh, BAR_TEXT_DEPTH);
            }
            if (mOpenIdx < 0) {
                return;
            }
            DropMenuList lOpen = mLists[mOpenIdx];
            Rectangle lArea = lOpen.mArea;
            DrawRect(aSpriteBatch, mBack, lArea, LIST_BORDER_DEPTH);
            DrawRect(aSpriteBatch, mFore, new Rectangle(lArea.X + 1, lArea.Y + 1, lArea.Width - 2, lArea.Height - 2), LIST_DEPTH);
            for (int j = 0; j < lOpen.mItems.Count; j++) {
                DropMenuItem lItem = lOpen.mItems[j];
                bool lHigh = (mHighX == mOpenIdx) && (j == mHighY) && lItem.mActive;
                if (lHigh) {
                    DrawRect(aSpriteBatch, mBack, lItem.mArea, LIST_HIGH_DEPTH);
                }
                DrawText(aSpriteBatch, lItem, lHigh, LIST_TEXT_DEPTH);
            }
        }

        public void Logit(string aIndent, string aHeader, LogLevel aLevel) {
            logger.Log(aLevel, aIndent + aHeader + " DropMenuBar area=" + ScreenAreaValue + " lists=" + mLists.Count
                + " open=" + mOpenIdx + " high=" + mHighX + "," + mHighY);
            for (int i = 0; i < mLists.Count; i++) {
                logger.Log(aLevel, aIndent + "  [" + i + "] " + mLists[i].mTitle + " list=" + mLists[i].mArea);
                for (int j = 0; j < mLists[i].mItems.Count; j++) {
                    logger.Log(aLevel, aIndent + "    [" + i + "," + j + "] " + mLists[i].mItems[j]);
                }
            }
        }

        private int TextWidth(string aText) {
            return (mFont != null) ? (int)Math.Ceiling(mFont.MeasureString(aText).X) : 0;
        }

        private void DrawRect(SpriteBatch aSpriteBatch, Texture2D aTx, Rectangle aRect, float aDepth) {
            aSpriteBatch.Draw(aTx, aRect, null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, aDepth);
        }

        /// Text at the left of its area, centred vertically: grey when inactive, in the fill colour
        /// (inverted) when highlighted.
        private void DrawText(SpriteBatch aSpriteBatch, DropMenuItem aItem, bool aHigh, float aDepth) {
            Color lColor = mColor;
            if (!aItem.mActive) {
                lColor = Color.Gray;
            } else if (aHigh) {
                lColor = Color.White;
            }
            Vector2 lSize = mFont.MeasureString(aItem.mText);
            Vector2 lLoc = new Vector2(aItem.mArea.X + TEXT_PAD, (int)(aItem.mArea.Y + (aItem.mArea.Height - lSize.Y) / 2));
            aSpriteBatch.DrawString(mFont, aItem.mText, lLoc, lColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, aDepth);
        }
    }
}
