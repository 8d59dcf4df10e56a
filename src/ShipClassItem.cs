/*
 * Describes one ship class: a name, a side colour, attack/defense/movement ratings, a torpedo
 * count, and the derived maximum hit points and payload. It also builds left- and right-facing
 * textures. Images come from one of two paths: three module strips cut from sprite sheets and
 * recoloured by rating tier and side, or a fleet icon placed onto a background. The SetDerived
 * overloads run after side and ratings are set, because image building and the HP/payload formulas
 * read them. XML serialization skips textures, MaxHp and MaxPayload, so a deserialized item needs
 * SetDerived again before those values are usable.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using rXmlSerializer = System.Xml.Serialization.XmlSerializer;
using NLog;

using MidaRo.ScLib;

namespace MidaRo.DelusReach
{
    [Serializable]
    public class ShipClassItem
    {
        #region ======== CLASS METHODS/VARIABLES =============
        #region --- static vars ---
        public static string CLASS_NAME = typeof(ShipClassItem).ToString();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion
        #endregion

        #region --- enums for this class ---
        public enum ModuleType { ATK, DEF, MOVE }
        #endregion

        #region ======== INSTANCE VARIABLES =============
        #region --- constants ---
        public const int DEFT_ATTACK = 5;
        public const int DEFT_DEFENSE = 5;
        public const int DEFT_MOVEMENT = 5;
        public const int DEFT_MAXHP = 100;
        /// <summary>
        /// DEFT_MAXTORP is the torpedo count given by the rating-only constructor; BASE_HP and
        /// BASE_PAYLOAD are the flat starting amounts in SetMaxHp and SetMaxPayload.
        /// </summary>
        public const int DEFT_MAXTORP = 29;

        public const int BASE_HP = 50;
        public const int BASE_PAYLOAD = 15;
        #endregion

        #region --- member variables ---
        private string mShipClass;
        private Player.SideColor mSide;
        /// <summary>
        /// The strip textures and sprite sheets for the attack, defense and movement modules are
        /// private fields without properties, so XmlSerializer never writes them. They are filled
        /// only by the rating-only constructor or the seven-argument SetDerived.
        /// </summary>
        private Texture2D mAtkTx = null;
        private SpriteSheetList mAtkSheet = null;
        private Texture2D mDefTx = null;
        private SpriteSheetList mDefSheet = null;
        private Texture2D mMoveTx = null;
        private SpriteSheetList mMoveSheet = null;
        private Texture2D mRShipImage;
        private Texture2D mLShipImage;
        private int mAttack;
        private int mDefense;
        private int mMovement;
        private int mMaxTorp;
        private int mMaxHp;
        private int mMaxPayload;
        #endregion

        #region --- properties ---
        public Player.SideColor Side { get { return mSide; } set { mSide = value; } }

        [System.Xml.Serialization.XmlIgnore]
        public Texture2D RShipImage { get { return mRShipImage; } set { mRShipImage = value; } }

        [System.Xml.Serialization.XmlIgnore]
        public Texture2D LShipImage { get { return mLShipImage; } set { mLShipImage = value; } }

        public string ShipClass { get { return mShipClass; } set { mShipClass = value; } }
        public int Attack { get { return mAttack; } set { mAttack = value; } }
        public int Defense { get { return mDefense; } set { mDefense = value; } }
        public int Movement { get { return mMovement; } set { mMovement = value; } }

        /// <summary>
        /// MaxHp and MaxPayload are excluded from XML because SetMaxHp and SetMaxPayload can
        /// recompute them from the serialized ratings.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int MaxHp { get { return mMaxHp; } set { mMaxHp = value; } }
        [System.Xml.Serialization.XmlIgnore]
        public int MaxPayload { get { return mMaxPayload; } set { mMaxPayload = value; } }

        public int MaxTorp { get { return mMaxTorp; } set { mMaxTorp = value; } }
        #endregion

        #region --- contructors/destructors ---
        //-------- CONSTRUCTORS ----------------
        public ShipClassItem()
        {
            Reset();
            /* end public ShipClassItem ctor() */
        }

        public ShipClassItem(string aShipClass, Player.SideColor aSide,
                             Texture2D aLShipImage, Texture2D aRShipImage,
                             int aAttack, int aDefense, int aMovement,
                             int aMaxHp, int aMaxTorp, int aMaxPayload)
        {
            Set(aShipClass, aSide, aLShipImage, aRShipImage,
                aAttack, aDefense, aMovement,
                aMaxHp, aMaxTorp, aMaxPayload);
            /* end public ShipClassItem ctor() */
        }

        public ShipClassItem(string aShipClass, Player.SideColor aSide,
                             int aAttack, int aDefense, int aMovement)
        {
            // A null class name is replaced by a generated one from the shared class list, so
            // every class built this way has a name.
            if (aShipClass == null)
            {
                aShipClass = Utility.mClassList.UniqueClassName();
            }
            // HP and payload are passed as 0 here only as placeholders; the SetDerived call at the
            // end overwrites both.
            Set(aShipClass, aSide, null, null, 
                 aAttack, aDefense, aMovement,
                 0, ShipClassItem.DEFT_MAXTORP, 0);
            mAtkTx = Utility.mTextureList.GetTexture2D("ShipFrontStrip");
            mAtkSheet = Utility.mShipFrontSheet;
            // The canvas width is three times the width of the first front-sheet frame, one slot
            // per module. Its height is the height of the attack strip texture.
            int xWidth = Utility.mShipFrontSheet.GetItem(0).Rect.Width;

            mDefTx = Utility.mTextureList.GetTexture2D("ShipCenterStrip");
            mDefSheet = Utility.mShipCenterSheet;

            mMoveTx = Utility.mTextureList.GetTexture2D("ShipBackStrip");
            mMoveSheet = Utility.mShipBackSheet;

            Rectangle inR = new Rectangle(0, 0, xWidth * 3, mAtkTx.Height);
            Texture2D inImage = MyGraphics.CopyTexture2D(Utility.mTextureList.GetTexture2D("transparent"), inR);
            // Composites the three recoloured modules onto the transparent canvas for both
            // facings, then computes HP and payload.
            SetDerived(inImage);
            /* end public ShipClassItem ctor(shipClass,side,atk,def,move) */
        }

        public ShipClassItem(ShipClassItem aItem)
        {
            // The copy shares the same Texture2D references, and its module strip and sheet fields
            // stay null. Regenerating module images on a copy therefore needs the seven-argument
            // SetDerived first.
            Set(aItem);
            /* end public ShipClassItem copy ctor() */
        }

        public void Reset()
        {
            // The -1 values mark ratings and HP as unset. mMaxPayload and the module strip and
            // sheet fields are left as they were, so after the default constructor they keep their
            // field defaults.
            mShipClass = "";
            mSide = Player.SideColor.INVALID;
            mLShipImage = null;
            mRShipImage = null;
            mAttack = -1;
            mDefense = -1;
            mMovement = -1;
            mMaxHp = -1;
            mMaxTorp = -1;
        }
        public void Set(string aShipClass, Player.SideColor aSide,
                        Texture2D aLShipImage, Texture2D aRShipImage,
                        int aAttack, int aDefense, int aMovement,
                        int aMaxHp, int aMaxTorp, int aMaxPayload)
        {
            mShipClass = aShipClass;
            mSide = aSide;
            mLShipImage = aLShipImage;
            mRShipImage = aRShipImage;
            mAttack = aAttack;
            mDefense = aDefense;
            mMovement = aMovement;
            mMaxHp = aMaxHp;
            mMaxTorp = aMaxTorp;
            mMaxPayload = aMaxPayload;
        }

        public void Set(ShipClassItem from)
        {
            mShipClass = from.mShipClass;
            mSide = from.mSide;
            mLShipImage = from.mLShipImage;
            mRShipImage = from.mRShipImage;
            mAttack = from.mAttack;
            mDefense = from.mDefense;
            mMovement = from.mMovement;
            mMaxHp = from.mMaxHp;
            mMaxTorp = from.mMaxTorp;
            // Reads the MaxPayload property rather than the field; the property returns the same
            // field, so the result is identical.
            mMaxPayload = from.MaxPayload;
        }

        public static string ToStringP(ShipClassItem aValue)
        {
            if (aValue == null)
            {
                return "null";
            }
            else
            {
                return aValue.ToString();
            }
            /* end static public string ToStringP */
        }

        public override string ToString()
        {
            // Each image shows as its (width,height) or as null. MaxTorp is not part of this text.
            string xLStr = "null";
            if (mLShipImage != null)
            {
                xLStr = "(" + mLShipImage.Width + "," + mLShipImage.Height + ")";
            }
            string xRStr = "null";
            if (mRShipImage != null)
            {
                xRStr = "(" + mRShipImage.Width + "," + mRShipImage.Height + ")";
            }
            return ("ShipClass=" + mShipClass + ", Side=" + mSide
                  + ", ShipLImage=" + xLStr + ", ShipRImage=" + xRStr + ", Attack=" + mAttack
                  + ", Defense=" + mDefense + ", Move=" + mMovement + ", MaxHP=" + mMaxHp
                  + ", MaxPayload=" + mMaxPayload);
            /* end public override string ToString() */
        }

        public string ToSummaryString()
        {
            return (mShipClass + " (A" + mAttack + ", D" + mDefense + ", M" + mMovement + ")");
            /* end public string ToSummaryString() */
        }
        #endregion

        #region --- Logit --- 
        /*-----------------------------------------------
         * --              LOGGING METHODS              - *
         * ----------------------------------------------*/
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            String tStr = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, tStr);
            /* end public void Logit */
        }

        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // Builds nothing and returns an empty string when IdLibrary.WithinLoggerLevel reports
            // that the level is not within this class's logger. This avoids formatting text that
            // would be discarded.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }
            StringBuilder tSB = new StringBuilder();
            // MINIMUM depth gives a single line built from ToString; any other depth gives a
            // four-line block that ends with a closing marker line.
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
            {
                tSB.Append(aIndent + aHeader + " " + ToString());
                return (tSB.ToString());
            }

            string tLStr = "null";
            if (mLShipImage != null)
            {
                tLStr = "(" + mLShipImage.Width + "," + mLShipImage.Height + ")";
            }
            string tRStr = "null";
            if (mRShipImage != null)
            {
                tRStr = "(" + mRShipImage.Width + "," + mRShipImage.Height + ")";
            }
            tSB.AppendLine(aIndent + aHeader + " ShipClassItem (" + aDepth + "):");
            tSB.AppendLine(aIndent + "    ShipClass=" + mShipClass + ", Side=" + mSide
                                   + ", MaxPayload=" + mMaxPayload + ", MaxHp=" + mMaxHp);
            tSB.AppendLine(aIndent + "    ShipLImage=" + tLStr + ", ShipRImage=" + tRStr
                                   + ", Attack=" + mAttack + ", Defense=" + mDefense + ", Move=" + mMovement);
            tSB.AppendLine(aIndent + "    End of ShipClassItem");
            return (tSB.ToString());
            /* end public string LogitDetailToString */
        }
        #endregion

        #region --- ToXML/FromXML ---
        /// <summary>
        /// Serialize ShipClassItem into XML
        /// </summary>
        /// <returns></returns>
        public string ToXML()
        {
            try
            {
                // A new XmlSerializer is created on every call. Any failure is logged and rethrown
                // wrapped in an exception whose message names this method.
                rXmlSerializer xSerializer = new rXmlSerializer(typeof(ShipClassItem));
                StringWriter xSW = new StringWriter();
                xSerializer.Serialize(xSW, this);
                return (xSW.ToString());
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ".ToXML: Exception '" + e + "'");
                throw new System.Exception((CLASS_NAME + ".ToXML"), e);
            }
            /* end public string ToXML() */
        }

        /// <summary>
        /// Deserialize ShipClassItem from XML, returns item
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public ShipClassItem FromXML(string xml)
        {
            ShipClassItem xOut = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    rXmlSerializer xSerializer = new rXmlSerializer(typeof(ShipClassItem));
                    xOut = (ShipClassItem)xSerializer.Deserialize(new System.IO.StringReader(xml));
                }
                catch (System.Exception e)
                {
                    logger.Error(CLASS_NAME + ".FromXML: Got exception '" + e + "'");
                    throw new System.Exception((CLASS_NAME + ".FromXML"), e);
                }
            }
            return (xOut);
            /* end public ShipClassItem FromXML() */
        }
        #endregion

        #region --- other methods ---
        /// <summary>
        /// Only the right-facing image is replaced; the left-facing image is untouched.
        /// </summary>
        public void SetShipImage(Texture2D aNewImage)
        {
            mRShipImage = aNewImage;
        }

        /// <summary>
        /// Player-ship path: both facings place a side-coloured fleet icon onto the background
        /// image. A facing gets null when no icon matches.
        /// </summary>
        internal void SetDerived(Texture2D aBackImage, Texture2D aFleetStrip, SpriteSheetList aFleetSheet)
        {
            mLShipImage = GeneratePlayerShipImage(mSide, aBackImage, aFleetSheet, aFleetStrip, Fleet.Facing.L);
            mRShipImage = GeneratePlayerShipImage(mSide, aBackImage, aFleetSheet, aFleetStrip, Fleet.Facing.R);
            SetMaxHp();
            SetMaxPayload();
        }

        /// <summary>
        /// Recomputes only HP and payload from the current ratings and leaves images alone. This
        /// fits items restored from XML.
        /// </summary>
        public void SetDerived()
        {
            SetMaxHp();
            SetMaxPayload();
        }

        /// <summary>
        /// Reuses the module strips and sheets already stored on this instance, so they must have
        /// been set earlier, as the rating-only constructor does.
        /// </summary>
        internal void SetDerived(Texture2D aTransImage)
        {
            mLShipImage = GenerateModuleShipImage(aTransImage, Fleet.Facing.L);
            mRShipImage = GenerateModuleShipImage(aTransImage, Fleet.Facing.R);
            SetMaxHp();
            SetMaxPayload();
        }

        public void SetDerived(Texture2D aTransImage,
                               Texture2D aAtkStrip, SpriteSheetList aAtkSheet,
                               Texture2D aDefStrip, SpriteSheetList aDefSheet,
                               Texture2D aMovStrip, SpriteSheetList aMovSheet)
        {
            mAtkTx = aAtkStrip;
            mAtkSheet = aAtkSheet;
            mDefTx = aDefStrip;
            mDefSheet = aDefSheet;
            mMoveTx = aMovStrip;
            mMoveSheet = aMovSheet;
            mLShipImage = GenerateModuleShipImage(aTransImage, Fleet.Facing.L);
            mRShipImage = GenerateModuleShipImage(aTransImage, Fleet.Facing.R);
            SetMaxHp();
            SetMaxPayload();
        }

        public void SetMaxHp()
        {
            // Defense counts roughly quadratically through a multiplier of half the defense, with
            // a floor of 1. For A=5, D=5, M=5 the multiplier is 2, so HP = 50 + (5 + 10*(5*2) +
            // 5*3) = 170. For D=1 the multiplier rises from 0 to 1, so defense adds 10.
            int xDmult = mDefense / 2;
            if (xDmult < 1)
            {
                xDmult = 1;
            }
            mMaxHp = (ShipClassItem.BASE_HP + (mAttack + (10 * (mDefense * xDmult)) + (mMovement * 3)));
        }
        public void SetMaxPayload()
        {
            // Same scheme for attack: a multiplier of half the attack, with a floor of 1. A=5
            // gives 15 + 5*2*3 = 45, and A=1 gives 15 + 1*1*3 = 18. Payload depends only on
            // attack.
            int xAmult = mAttack / 2;
            if (xAmult < 1)
            {
                xAmult = 1;
            }
            mMaxPayload = (ShipClassItem.BASE_PAYLOAD + (mAttack * xAmult * 3));
        }

        public Texture2D GenerateModuleShipImage(Texture2D aTransImage, Fleet.Facing aFacing)
        {
            Texture2D xPart;
            xPart = GenerateModulePartImage(ModuleType.ATK);
            // The attack, defense and movement parts go in at fixed x offsets 0, 30 and 60 on the
            // top row, whatever canvas width the caller computed. The result of each
            // PlaceOntoImage call is carried into the next call.
            aTransImage = MyGraphics.PlaceOntoImage(aTransImage, xPart, 0, 0);

            xPart = GenerateModulePartImage(ModuleType.DEF);
            aTransImage = MyGraphics.PlaceOntoImage(aTransImage, xPart, 30, 0);

            xPart = GenerateModulePartImage(ModuleType.MOVE);
            aTransImage = MyGraphics.PlaceOntoImage(aTransImage, xPart, 60, 0);

            // The image is always composed left-facing; the right-facing version is that composite
            // flipped.
            if (aFacing == Fleet.Facing.R)
            {
                aTransImage = MyGraphics.FlipImage(aTransImage);
            }
            return (aTransImage);
        }

        public Texture2D GenerateModulePartImage(ModuleType aType)
        {
            Texture2D atx;
            SpriteSheetList asheet;
            int amult;
            switch (aType)
            {
                case ModuleType.ATK:
                    amult = mAttack;
                    atx = mAtkTx;
                    asheet = mAtkSheet;
                    break;
                case ModuleType.DEF:
                    amult = mDefense;
                    atx = mDefTx;
                    asheet = mDefSheet;
                    break;
                case ModuleType.MOVE:
                default:
                    amult = mMovement;
                    atx = mMoveTx;
                    asheet = mMoveSheet;
                    break;
            }
            // The rating picks one of three sheet frames in a repeating cycle: ratings 1, 2, 3 use
            // frames 0, 1, 2, and rating 4 uses frame 0 again. Ratings of 0 or below use frame 0.
            // The rating also sets the colour tier, so ratings 1 and 4 share a shape but differ in
            // colour.
            int ix = 0;
            if (amult > 0)
            {
                ix = (amult - 1) % 3;
            }
            Rectangle aRect = asheet.GetItem(ix).Rect;
            List<Color> afromlist, atolist;
            // The same rating that picked the frame sets the colour tier used to recolour the
            // cut-out frame.
            BuildColorAdjustmentList(out afromlist, out atolist, amult);
            Texture2D tPart = MyGraphics.CopyTexture2D(atx, aRect, afromlist, atolist);
            return (tPart);
        }

        private void BuildColorAdjustmentList(out List<Color> fromColorList, out List<Color> toColorList, int aTechLevel)
        {
            // Four source colours are replaced by four target colours. The first two targets come
            // from the tech tier and the last two from the side colour, so both lists always hold
            // four entries.
            fromColorList = new List<Color>();
            fromColorList.Add(new Color(192, 192, 192));
            fromColorList.Add(new Color(128, 128, 128));
            fromColorList.Add(new Color(0, 128, 255));
            fromColorList.Add(new Color(0, 64, 128));
            toColorList = new List<Color>();
            // The tier is (level-1)/3+1 with C# integer division truncating toward zero. Levels 1
            // to 3 give tier 1, 4 to 6 tier 2, and so on up to 16 to 18 for tier 6. Level 0 also
            // gives tier 1, since -1/3 is 0. Level 19 and above, or -3 and below, fall to the
            // default pair.
            int xxx = ((aTechLevel - 1) / 3) + 1;
            switch (xxx)
            {
                case 1:
                    toColorList.Add(new Color(224, 160, 160));
                    toColorList.Add(new Color(192, 96, 96));
                    break;
                case 2:
                    toColorList.Add(new Color(224, 64, 0));
                    toColorList.Add(new Color(160, 48, 0));
                    break;
                case 3:
                    toColorList.Add(new Color(224, 160, 32));
                    toColorList.Add(new Color(160, 128, 24));
                    break;
                case 4:
                    toColorList.Add(new Color(48, 192, 48));
                    toColorList.Add(new Color(32, 160, 32));
                    break;
                case 5:
                    toColorList.Add(new Color(160, 160, 255));
                    toColorList.Add(new Color(96, 96, 160));
                    break;
                case 6:
                    toColorList.Add(new Color(160, 96, 224));
                    toColorList.Add(new Color(75, 0, 130));
                    break;
                default:
                    toColorList.Add(new Color(160, 160, 160));
                    toColorList.Add(new Color(96, 96, 96));
                    break;
            }
            // The side colour supplies the last two targets. INVALID and any side not listed get
            // the default pair.
            switch (mSide)
            {
                case Player.SideColor.BLUE:
                    toColorList.Add(Color.DodgerBlue);
                    toColorList.Add(new Color(16, 128, 192));
                    break;
                case Player.SideColor.BROWN:
                    toColorList.Add(Color.Brown);
                    toColorList.Add(new Color(128, 16, 32));
                    break;
                case Player.SideColor.YELLOW:
                    toColorList.Add(Color.Yellow);
                    toColorList.Add(Color.Yellow);
                    break;
                case Player.SideColor.PURPLE:
                    toColorList.Add(Color.Violet);
                    toColorList.Add(Color.Purple);
                    break;
                case Player.SideColor.CYAN:
                    toColorList.Add(Color.Cyan);
                    toColorList.Add(Color.DarkCyan);
                    break;
                case Player.SideColor.GRAY:
                    toColorList.Add(Color.Gray);
                    toColorList.Add(new Color(96, 96, 96));
                    break;
                case Player.SideColor.GREEN:
                    toColorList.Add(Color.Green);
                    toColorList.Add(new Color(0, 96, 0));
                    break;
                case Player.SideColor.RED:
                    toColorList.Add(Color.Red);
                    toColorList.Add(new Color(192, 0, 0));
                    break;
                case Player.SideColor.WHITE:
                    toColorList.Add(Color.White);
                    toColorList.Add(new Color(224, 224, 224));
                    break;
                default:
                    toColorList.Add(new Color(192, 64, 0));
                    toColorList.Add(new Color(128, 64, 0));
                    break;
            }
            /* end private void BuildColorAdjustmentList */
        }

        public Texture2D GeneratePlayerShipImage(Player.SideColor aSide, Texture2D aTransImage, SpriteSheetList aFleetSheet,
                                                   Texture2D aFleetStrip, Fleet.Facing aFacing)
        {
            // The icon index is looked up in the shared fleet sheet for this side, the small size
            // and this facing, but its rectangle is read from the aFleetSheet argument. A negative
            // index means no icon was found, and null is returned.
            int xi = Fleet.FindFleetIcon(Utility.mFleetSheet, aSide, false, Fleet.FSize.SML, aFacing);
            if (xi < 0)
            {
                return (null);
            }
            Rectangle xRect = aFleetSheet.GetItem(xi).Rect;
            Texture2D xFleetTx = MyGraphics.CopyTexture2D(aFleetStrip, xRect, 3);

            Texture2D xTx = MyGraphics.CopyTexture2D(aTransImage);
            // The fleet icon goes onto a copy of the background at offset (12,12).
            xTx = MyGraphics.PlaceOntoImage(xTx, xFleetTx, 12, 12);
            return (xTx);
        }

        public int GetPower()
        {
            // A plain sum of the three ratings; for example 5, 5, 5 gives 15.
            int xPower = mAttack + mDefense + mMovement;
            return (xPower);
        }

        public int GetCost()
        {
            // Each rating is raised by 5 and the three are averaged with truncating integer
            // division. Ratings 5, 5, 5 cost (10+10+10)/3 = 10, and ratings 1, 2, 3 cost (6+7+8)/3
            // = 7.
            int xA = mAttack + 5;
            int xD = mDefense + 5;
            int xM = mMovement + 5;
            int xCost = (xA + xD + xM) / 3;
            return (xCost);
        }

        /// <summary>
        /// Each rating must not exceed the current level of the matching technology, checked in the
        /// order attack, defense, movement. The first rating that is too high, or a technology
        /// missing from the list, returns false.
        /// </summary>
        public bool CanBuild(TechnologyList aTechList)
        {
            TechnologyItem xItem = aTechList.GetTechType(TechDefItem.TechType.ATK);
            if (xItem == null || xItem.CurLevelValue < mAttack)
            {
                return (false);
            }
            xItem = aTechList.GetTechType(TechDefItem.TechType.DEF);
            if (xItem == null || xItem.CurLevelValue < mDefense)
            {
                return (false);
            }
            xItem = aTechList.GetTechType(TechDefItem.TechType.MOVE);
            if (xItem == null || xItem.CurLevelValue < mMovement)
            {
                return (false);
            }
            return (true);
        }
        #endregion

        #endregion /* end of Instance Methods */
    }
}
