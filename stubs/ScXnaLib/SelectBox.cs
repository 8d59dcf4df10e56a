// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// SelectBox: a list of text rows inside a rectangle, optionally with a check box per row (single choice),
// laid out in up to aColumns columns and scrolled line by line with an up and a down arrow when the rows
// do not fit. SelectItem: one row.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace MidaRo.ScXnaLib {
    public class SelectItem {
        private string mDesc;
        private Rectangle mRect;
        private Vector2 mULText;
        private MyImageButton mCheckBox;

        /// The row's text.
        public string Desc {
            get { return mDesc; }
            set { mDesc = value; }
        }

        /// The row's hit area on the screen (empty while the row is scrolled out of view).
        public Rectangle Rect {
            get { return mRect; }
            set { mRect = value; }
        }

        /// Upper-left corner of the row's text.
        public Vector2 ULText {
            get { return mULText; }
            set { mULText = value; }
        }

        /// The row's own check box (IsHighlighted = checked); null for a row without one.
        public MyImageButton CheckBox {
            get { return mCheckBox; }
            set { mCheckBox = value; }
        }

        public SelectItem(string aDesc, MyImageButton aCheckBox) {
            mDesc = aDesc;
            mRect = Rectangle.Empty;
            mULText = Vector2.Zero;
            mCheckBox = aCheckBox;
        }
    }

    public class SelectBox : SurfaceItem {
        /// GetMouseIndex codes besides a row index: nothing, the up arrow, the down arrow.
        private const int NO_PIECE = -1;
        private const int UP_ARROW = -2;
        private const int DOWN_ARROW = -3;

        private const int CHECK_GAP = 5;
        private const int ROW_GAP = 4;
        private const int COLUMN_GAP = 20;
        private const int ARROW_GAP = 5;
        private const float TEXT_DEPTH = 0.1f;

        private List<SelectItem> mList;
        private MyImageButton mUpArrow;
        private MyImageButton mDownArrow;
        private MyImageButton mCheckBox;
        private SpriteFont mFont;
        private Color mTextColor;
        private Color mHighlightColor;
        private int mColumns;
        private int mCurIdx;

        // layout, set by Place
        private int mUsedColumns;
        private int mColumnWidth;
        private int mRowHeight;
        private int mVisibleLines;
        private int mTopLine;
        private bool mScrolling;
        private int mPlacedCount;

        /// Index of the current row: the checked one, or the last one clicked; -1 when none.
        public int CurIdx {
            get {
                PlaceIfChanged();
                return mCurIdx;
            }
        }

        public List<SelectItem> TheList {
            get { return mList; }
        }

        /// Only a placeholder: no rows, no area, draws nothing.
        public SelectBox() : base() {
            mList = new List<SelectItem>();
            mUpArrow = null;
            mDownArrow = null;
            mCheckBox = null;
            mFont = null;
            mColumns = 1;
            mCurIdx = -1;
            Place();
        }

        /// aUpArrow, aDownArrow and aCheckBox are copied, so one set of buttons can serve several boxes;
        /// aCheckBox may be null (no check boxes).
        public SelectBox(string aName, MyImageButton aUpArrow, MyImageButton aDownArrow, int aColumns,
                MyImageButton aCheckBox, SpriteFont aFont, Color aTextColor, Color aHighlightColor,
                Rectangle aArea) : base(aName, aArea) {
            mList = new List<SelectItem>();
            mUpArrow = (aUpArrow != null) ? new MyImageButton(aUpArrow) : null;
            mDownArrow = (aDownArrow != null) ? new MyImageButton(aDownArrow) : null;
            mCheckBox = aCheckBox;
            mFont = aFont;
            mTextColor = aTextColor;
            mHighlightColor = aHighlightColor;
            mColumns = Math.Max(1, aColumns);
            mCurIdx = -1;
            Place();
        }

        /// Adds a row. aChecked makes it the current row (its check box checked, every other one cleared);
        /// aCheckable gives it its own copy of the box's check box (when the box has one).
        public void AddNewItem(string aText, bool aChecked, bool aCheckable) {
            MyImageButton lBox = null;
            if (aCheckable && (mCheckBox != null)) {
                lBox = new MyImageButton(mCheckBox);
                lBox.IsHighlighted = false;
            }
            mList.Add(new SelectItem(aText, lBox));
            if (aChecked) {
                SetCurrent(mList.Count - 1);
            }
            Place();
        }

        public int GetCount() {
            return mList.Count;
        }

        /// The row at aIdx, null when there is none.
        public SelectItem GetItem(int aIdx) {
            if ((aIdx < 0) || (aIdx >= mList.Count)) {
                return null;
            }
            return mList[aIdx];
        }

        public void ClearAllCheckBoxes() {
            foreach (SelectItem item in mList) {
                if (item.CheckBox != null) {
                    item.CheckBox.IsHighlighted = false;
                }
            }
            mCurIdx = -1;
        }

        /// Pixel width of the widest row: check box, gap and text.
        public int FindLongestLine() {
            int lLongest = 0;
            foreach (SelectItem item in mList) {
                int lWidth = RowWidth(item);
                if (lWidth > lLongest) {
                    lLongest = lWidth;
                }
            }
            return lLongest;
        }

        /// Puts the box into aArea and lays its pieces out again.
        public void MoveBorderBox(Rectangle aArea) {
            ScreenAreaValue = aArea;
            Place();
        }

        /// Descending by text (newest first for "yyyy-MM-dd HH:mm ..." lines).
        public void SortAlphaDown() {
            mList.Sort(delegate(SelectItem a, SelectItem b) { return string.CompareOrdinal(b.Desc, a.Desc); });
            mCurIdx = FindChecked(mCurIdx);
            Place();
        }

        /// Lays out arrows, rows and check boxes in their final positions; a checked row becomes the
        /// current row.
        public void PlacePieces() {
            mCurIdx = FindChecked(mCurIdx);
            Place();
        }

        /// aX is the piece code that GetMouseIndex gave for the mouse position: an arrow scrolls one line,
        /// a row becomes the current row (its check box checked, all others cleared). Returns the row
        /// index, or -1 when no row was clicked.
        public int MouseClick(int aX) {
            PlaceIfChanged();
            if (aX == UP_ARROW) {
                if (mScrolling && (mTopLine > 0)) {
                    mTopLine--;
                    Place();
                }
                return -1;
            }
            if (aX == DOWN_ARROW) {
                if (mScrolling && (mTopLine < LineCount() - mVisibleLines)) {
                    mTopLine++;
                    Place();
                }
                return -1;
            }
            if ((aX < 0) || (aX >= mList.Count)) {
                return -1;
            }
            SetCurrent(aX);
            return aX;
        }

        /// The piece under the mouse: a row index, UP_ARROW, DOWN_ARROW or NO_PIECE; newY is always 0.
        public override void GetMouseIndex(int aX, int aY, out int newX, out int newY) {
            PlaceIfChanged();
            newY = 0;
            newX = NO_PIECE;
            if (mScrolling) {
                if ((mUpArrow != null) && mUpArrow.LocInButton(aX, aY)) {
                    newX = UP_ARROW;
                    return;
                }
                if ((mDownArrow != null) && mDownArrow.LocInButton(aX, aY)) {
                    newX = DOWN_ARROW;
                    return;
                }
            }
            for (int i = 0; i < mList.Count; i++) {
                if (mList[i].Rect.Contains(aX, aY)) {
                    newX = i;
                    return;
                }
            }
        }

        /// Visible rows (check box, then text; the current row in the highlight colour) and, when the
        /// rows do not fit, the arrows.
        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch) {
            PlaceIfChanged();
            if (mFont == null) {
                return;
            }
            for (int i = 0; i < mList.Count; i++) {
                SelectItem item = mList[i];
                if (item.Rect.IsEmpty) {
                    continue;
                }
                if (item.CheckBox != null) {
                    item.CheckBox.Draw(gameTime, aSpriteBatch);
                }
                Color lColor = (i == mCurIdx) ? mHighlightColor : mTextColor;
                aSpriteBatch.DrawString(mFont, item.Desc, item.ULText, lColor, 0f, Vector2.Zero, 1f,
                    SpriteEffects.None, TEXT_DEPTH);
            }
            if (mScrolling) {
                if (mUpArrow != null) {
                    mUpArrow.Draw(gameTime, aSpriteBatch);
                }
                if (mDownArrow != null) {
                    mDownArrow.Draw(gameTime, aSpriteBatch);
                }
            }
        }

        public void Logit(string aIndent, string aHeader, LogLevel aLevel) {
            logger.Log(aLevel, aIndent + aHeader + " SelectBox '" + NameValue + "' area=" + ScreenAreaValue
                + " rows=" + mList.Count + " curIdx=" + mCurIdx + " columns=" + mUsedColumns + "/" + mColumns
                + " visibleLines=" + mVisibleLines + " topLine=" + mTopLine + " scrolling=" + mScrolling);
            for (int i = 0; i < mList.Count; i++) {
                SelectItem item = mList[i];
                string lCheck = (item.CheckBox == null) ? "-" : (item.CheckBox.IsHighlighted ? "X" : "_");
                logger.Log(aLevel, aIndent + "  [" + i + "] " + lCheck + " rect=" + item.Rect + " '" + item.Desc + "'");
            }
        }

        /// aIdx becomes the current row; with check boxes it is the only one checked.
        private void SetCurrent(int aIdx) {
            for (int i = 0; i < mList.Count; i++) {
                if (mList[i].CheckBox != null) {
                    mList[i].CheckBox.IsHighlighted = (i == aIdx);
                }
            }
            mCurIdx = aIdx;
        }

        /// The first checked row; aDefault when no row is checked and the box has check boxes on no row
        /// at all, otherwise -1.
        private int FindChecked(int aDefault) {
            bool lAnyBox = false;
            for (int i = 0; i < mList.Count; i++) {
                if (mList[i].CheckBox != null) {
                    lAnyBox = true;
                    if (mList[i].CheckBox.IsHighlighted) {
                        return i;
                    }
                }
            }
            if (lAnyBox || (aDefault >= mList.Count)) {
                return -1;
            }
            return aDefault;
        }

        private int RowWidth(SelectItem aItem) {
            int lWidth = (mFont != null) ? (int)Math.Ceiling(mFont.MeasureString(aItem.Desc).X) : 0;
            if (aItem.CheckBox != null) {
                lWidth += aItem.CheckBox.Width + CHECK_GAP;
            }
            return lWidth;
        }

        private int LineCount() {
            return (mList.Count + mUsedColumns - 1) / mUsedColumns;
        }

        /// Rows removed straight from TheList are noticed here: the layout and the current row follow.
        private void PlaceIfChanged() {
            if (mPlacedCount != mList.Count) {
                mCurIdx = FindChecked(mCurIdx);
                Place();
            }
        }

        /// Columns: as many of aColumns as fit side by side at the widest row's width. Lines: as many as
        /// fit in the height; the rest scroll, with the arrows at the right edge (top and bottom).
        private void Place() {
            Rectangle lArea = ScreenAreaValue;
            int lArrowWidth = 0;
            if (mUpArrow != null) {
                lArrowWidth = mUpArrow.Width;
            }
            if ((mDownArrow != null) && (mDownArrow.Width > lArrowWidth)) {
                lArrowWidth = mDownArrow.Width;
            }
            int lRowsWidth = lArea.Width - lArrowWidth - ARROW_GAP;

            mRowHeight = (mFont != null) ? mFont.LineSpacing : 0;
            if ((mCheckBox != null) && (mCheckBox.Height > mRowHeight)) {
                mRowHeight = mCheckBox.Height;
            }
            mRowHeight = Math.Max(1, mRowHeight + ROW_GAP);

            int lLongest = FindLongestLine();
            mUsedColumns = 1;
            if (mColumns > 1) {
                mUsedColumns = Math.Max(1, Math.Min(mColumns, (lRowsWidth + COLUMN_GAP) / (lLongest + COLUMN_GAP)));
            }
            mColumnWidth = (mUsedColumns > 1) ? lLongest + COLUMN_GAP : Math.Max(lRowsWidth, 0);

            mVisibleLines = Math.Max(1, lArea.Height / mRowHeight);
            int lLines = LineCount();
            mScrolling = lLines > mVisibleLines;
            mTopLine = Math.Max(0, Math.Min(mTopLine, lLines - mVisibleLines));

            for (int i = 0; i < mList.Count; i++) {
                SelectItem item = mList[i];
                int lLine = (i / mUsedColumns) - mTopLine;
                if ((lLine < 0) || (lLine >= mVisibleLines)) {
                    item.Rect = Rectangle.Empty;
                    item.ULText = new Vector2(-1000, -1000);
                    if (item.CheckBox != null) {
                        item.CheckBox.MoveTo(-1000, -1000);
                    }
                    continue;
                }
                int lX = lArea.X + (i % mUsedColumns) * mColumnWidth;
                int lY = lArea.Y + lLine * mRowHeight;
                item.Rect = new Rectangle(lX, lY, Math.Max(mColumnWidth, 1), mRowHeight);
                int lTextX = lX;
                if (item.CheckBox != null) {
                    item.CheckBox.MoveTo(lX, lY + (mRowHeight - item.CheckBox.Height) / 2);
                    lTextX += item.CheckBox.Width + CHECK_GAP;
                }
                int lFontHeight = (mFont != null) ? mFont.LineSpacing : 0;
                item.ULText = new Vector2(lTextX, lY + (mRowHeight - lFontHeight) / 2);
            }

            if (mUpArrow != null) {
                mUpArrow.MoveTo(lArea.Right - mUpArrow.Width, lArea.Y);
            }
            if (mDownArrow != null) {
                mDownArrow.MoveTo(lArea.Right - mDownArrow.Width, lArea.Bottom - mDownArrow.Height);
            }
            mPlacedCount = mList.Count;
        }
    }
}
