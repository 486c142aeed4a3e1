/*
 * Builds per-hairdo rendering data, and holds the values that describe one attack collision.
 * GetHairdoInfo maps a hairdo item type to a HairdoInfo. Each branch appends a subfolder to a
 * shared sprite path, fills four per-direction render offsets and, for some styles, loads extra
 * "02" textures into obstructed-alternate slots or sets bNoTop. Styles that fall through the
 * branch chain then have every main texture slot that is still empty loaded from that folder by
 * direction name. The bald styles and any unrecognised type return early with placeholder textures
 * and load nothing. AttackCollisionData is a plain holder of shield, impact point, damage and crit
 * values; its two constructors differ only in whether an attack phase override is supplied.
 */
using System;

namespace SoG
{
    /// <summary>
    /// HairdoCodex has no state and a single static factory, so each call builds a fresh HairdoInfo
    /// and issues the chosen branch's Content.Load calls again.
    /// </summary>
    public class HairdoCodex
    {
        /// <summary>
        /// Picks a branch by comparing enType against each hairdo item type in turn, and the first
        /// match wins. The game instance and its ContentManager must already exist. Every asset a
        /// branch names must be present, because Content.Load throws when an asset cannot be found.
        /// </summary>
        public static HairdoInfo GetHairdoInfo(ItemCodex.ItemTypes enType)
        {
            // Null is the only input that yields null. Every other value, including types missing
            // from the list below, gets a HairdoInfo through the final else.
            if (enType == ItemCodex.ItemTypes.Null)
                return null;

            // The offset, texture and alternate arrays are indexed by (int)FacingDirection, so the
            // constructor must allocate them with room for all four directions, or the assignments
            // below throw. enItemType is set here whatever the constructor does with enType.
            HairdoInfo hdOutput = new HairdoInfo(enType);
            hdOutput.enItemType = enType;
            // Content is fetched before the chain because several branches load their "02"
            // alternates inside it, ahead of the shared loading at the end. The bald branches
            // fetch it but never use it.
            Microsoft.Xna.Framework.Content.ContentManager Content = Program.GetTheGame().Content;
            // Each branch appends "Male/<folder>/" or "Female/<folder>/" with a trailing slash, so
            // direction names can be concatenated directly. For example, _Hairdo_Ron gives
            // "Sprites/Equipment/Hairdos/Male/Ron/", and its upward texture is loaded as that path
            // plus "Up".
            string spritePath = "Sprites/Equipment/Hairdos/";

            #region Male
            if (enType == ItemCodex.ItemTypes._Hairdo_Gay)
            {
                // This is the only non-bald branch that sets sResourceName. The other folder-based
                // styles keep whatever the HairdoInfo constructor assigned.
                spritePath += "Male/Gay/";
                hdOutput.sResourceName = "Gay";
                // Each style stores four hand-set offsets, one per facing direction, as small
                // integer Vector2 values. Changing a style's art means revisiting all four.
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(2, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 4);
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Ron)
            {
                spritePath += "Male/Ron/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(2, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(3, 4);
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Afro)
            {
                // The folder name contains a hyphen, so the asset names become
                // ".../Male/Afro-ish/Up" and so on. Renaming the content folder requires this
                // string to match exactly.
                spritePath += "Male/Afro-ish/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(3, 6);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(5, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(4, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 6);
                // Afro, Struts, Saiya, Samurai, Buns, Sidetails, Buns02 and Buns02Single load all
                // four "02" textures into atxObstructedAlternatesTopSides. Each of those folders
                // must therefore contain Up02, Right02, Down02 and Left02 as well as the four main
                // textures loaded at the end.
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Up] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Up02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Down] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Down02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Ful)
            {
                spritePath += "Male/Ful/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(1, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(2, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 4);
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Random)
            {
                spritePath += "Male/Random/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(2, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 4);
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Trist)
            {
                spritePath += "Male/Trist/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(1, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(2, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(1, 4);
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Struts)
            {
                spritePath += "Male/Struts/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(2, 7);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(3, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(2, 3);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 6);
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Up] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Up02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Down] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Down02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Saiya)
            {
                spritePath += "Male/Saiya/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(5, 8);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(6, 6);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(6, 6);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 8);
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Up] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Up02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Down] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Down02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Long01)
            {
                spritePath += "Male/Long01/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(2, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(4, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 4);
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Mohawk)
            {
                spritePath += "Male/Mohawk/";
                // Mohawk is the only style with negative x offsets, -3 for Up and -2 for Down,
                // while its Right and Left offsets stay positive.
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(-3, 7);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(5, 5);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(-2, 5);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(4, 7);
                // Three alternate slots here get txNullTex instead of being left unset, so the
                // folder needs only Down02. These slots hold a texture object rather than null.
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Up] = SoG.RenderMaster.txNullTex;
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Right] = SoG.RenderMaster.txNullTex;
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Down] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Down02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Left] = SoG.RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Samurai)
            {
                spritePath += "Male/Samurai/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(1, 7);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(4, 5);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(2, 5);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(1, 7);
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Up] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Up02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Down] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Down02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Baldie)
            {
                // This bald branch appends no folder and sets all four main textures to txNullTex.
                // It then returns before the shared loading block, so no asset is requested. The
                // resource name "Baldie" is shared with the female bald branch and the fallback.
                hdOutput.sResourceName = "Baldie";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(2, 3);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 3);
                hdOutput.atxTextures[(int)FacingDirection.Up] = SoG.RenderMaster.txNullTex;
                hdOutput.atxTextures[(int)FacingDirection.Right] = SoG.RenderMaster.txNullTex;
                hdOutput.atxTextures[(int)FacingDirection.Down] = SoG.RenderMaster.txNullTex;
                hdOutput.atxTextures[(int)FacingDirection.Left] = SoG.RenderMaster.txNullTex;
                return hdOutput;
            }
            #endregion
            #region Female
            else if (enType == ItemCodex.ItemTypes._Hairdo_Sephina)
            {
                // Female styles follow the male pattern under "Female/". Some put their alternates
                // in atxObstructedAlternatesBot instead of, or as well as, the top-sides array.
                spritePath += "Female/Sephina/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(4, 6);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(5, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(5, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 4);
                // Sephina's alternates go only into the Bot array and only for Right and Left. Its
                // Up and Down alternate slots keep whatever the constructor set.
                hdOutput.atxObstructedAlternatesBot[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesBot[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");

            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Ponytail)
            {
                spritePath += "Female/Ponytail/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(2, 6);
                // Ponytail's Right x offset of 9 is the largest horizontal offset in this codex,
                // while its Left offset stays at 2.
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(9, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(3, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 6);
                // Ponytail, and Quistis below, load side-only alternates, Right02 and Left02, into
                // the top-sides array and leave Up and Down untouched.
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Buns)
            {
                spritePath += "Female/Buns/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(5, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(4, 3);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(6, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 5);
                // bNoTop is set only for Buns, Sidetails, Buns02 and Buns02Single. Every other
                // branch leaves the constructor's value.
                hdOutput.bNoTop = true;
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Up] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Up02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Down] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Down02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_FemGay)
            {
                // This folder name contains a space, and that space becomes part of each asset
                // name, such as ".../Female/Female Gay/Up".
                spritePath += "Female/Female Gay/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(3, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(4, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 4);
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Quistis)
            {
                spritePath += "Female/Quistis/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(2, 5);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(5, 3);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(3, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 5);
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Short01)
            {
                spritePath += "Female/Short01/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(3, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(5, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(4, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 4);
                // Short01 splits its alternates across both arrays: Down02 goes to the top-sides
                // array, and Right02 and Left02 go to the Bot array. Short02 below does the same
                // but also loads Up02 into the top-sides array.
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Down] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Down02");
                hdOutput.atxObstructedAlternatesBot[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesBot[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Short02)
            {
                spritePath += "Female/Short02/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(5, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(6, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(6, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 4);
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Up] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Up02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Down] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Down02");
                hdOutput.atxObstructedAlternatesBot[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesBot[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Sidetails)
            {
                spritePath += "Female/Sidetails/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(6, 5);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(5, 3);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(7, 3);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 5);
                hdOutput.bNoTop = true;
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Up] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Up02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Down] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Down02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Short03)
            {
                spritePath += "Female/Short03/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(2, 4);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 4);
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Buns02)
            {
                spritePath += "Female/Buns02/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(6, 8);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(5, 6);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(7, 6);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 8);
                hdOutput.bNoTop = true;
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Up] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Up02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Down] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Down02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_Buns02Single)
            {
                // Buns02Single matches Buns02 except for its folder and its Down x offset, which
                // is 3 instead of 7.
                spritePath += "Female/Buns02Single/";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(6, 8);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(5, 6);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(3, 6);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 8);
                hdOutput.bNoTop = true;
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Up] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Up02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Down] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Down02");
                hdOutput.atxObstructedAlternatesTopSides[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left02");
            }
            else if (enType == ItemCodex.ItemTypes._Hairdo_BaldieFem)
            {
                // This is the same setup as the male bald branch, including the "Baldie" resource
                // name, so the two bald types have identical fields apart from enItemType.
                hdOutput.sResourceName = "Baldie";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(2, 3);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 3);
                hdOutput.atxTextures[(int)FacingDirection.Up] = SoG.RenderMaster.txNullTex;
                hdOutput.atxTextures[(int)FacingDirection.Right] = SoG.RenderMaster.txNullTex;
                hdOutput.atxTextures[(int)FacingDirection.Down] = SoG.RenderMaster.txNullTex;
                hdOutput.atxTextures[(int)FacingDirection.Left] = SoG.RenderMaster.txNullTex;
                return hdOutput;
            }
            #endregion
            else
            {
                // Any type not matched above lands here and gets an exact copy of the bald
                // configuration. An unlisted item type therefore yields a bald HairdoInfo with
                // placeholder textures rather than an error or a failed load.
                hdOutput.sResourceName = "Baldie";
                hdOutput.av2RenderOffsets[(int)FacingDirection.Up] = new Microsoft.Xna.Framework.Vector2(2, 3);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Right] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Down] = new Microsoft.Xna.Framework.Vector2(3, 2);
                hdOutput.av2RenderOffsets[(int)FacingDirection.Left] = new Microsoft.Xna.Framework.Vector2(2, 3);
                hdOutput.atxTextures[(int)FacingDirection.Up] = SoG.RenderMaster.txNullTex;
                hdOutput.atxTextures[(int)FacingDirection.Right] = SoG.RenderMaster.txNullTex;
                hdOutput.atxTextures[(int)FacingDirection.Down] = SoG.RenderMaster.txNullTex;
                hdOutput.atxTextures[(int)FacingDirection.Left] = SoG.RenderMaster.txNullTex;
                return hdOutput;
            }

            // Only the folder-based branches reach this point. Each direction's main texture is
            // loaded from spritePath plus the bare direction name, but only while its slot is
            // still null, so a slot filled earlier is kept. No branch above fills atxTextures, so
            // all four load unless the constructor pre-fills them. For example, _Hairdo_Saiya
            // loads ".../Male/Saiya/Up", then "Right", "Down" and "Left".
            if (hdOutput.atxTextures[(int)FacingDirection.Up] == null)
                hdOutput.atxTextures[(int)FacingDirection.Up] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Up");
            if (hdOutput.atxTextures[(int)FacingDirection.Right] == null)
                hdOutput.atxTextures[(int)FacingDirection.Right] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Right");
            if (hdOutput.atxTextures[(int)FacingDirection.Down] == null)
                hdOutput.atxTextures[(int)FacingDirection.Down] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Down");
            if (hdOutput.atxTextures[(int)FacingDirection.Left] == null)
                hdOutput.atxTextures[(int)FacingDirection.Left] =
                    Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(spritePath + "Left");

            // Every folder-based style returns here, with its offsets, main textures and any
            // alternates in place.
            return hdOutput;
        }
    }

    /// <summary>
    /// All fields are public, mutable and unvalidated. Neither constructor sets bByBarrier, so it
    /// stays false unless a caller assigns it afterwards.
    /// </summary>
    public class AttackCollisionData
    {
        public bool bShielded;
        public bool bByBarrier;
        public Microsoft.Xna.Framework.Vector2 v2PointOfImpact;
        /// <summary>
        /// Only the first constructor sets this field. Instances built with the second keep the
        /// default value of AttackPhase.
        /// </summary>
        public AttackPhase xAttackPhaseOverride;
        /// <summary>
        /// Stored exactly as passed, with no clamping, so a negative value is kept as given. It is
        /// zero when the argument is omitted.
        /// </summary>
        public int iActualDamage;
        public bool bCrit;

        /// <summary>
        /// When omitted, iActualDamage defaults to 0 and bCrit to false. Because
        /// xAttackPhaseOverride is required here, a call with only a bool and a Vector2, or with an
        /// int as its third argument, resolves to the second constructor.
        /// </summary>
        public AttackCollisionData(bool bShielded, Microsoft.Xna.Framework.Vector2 v2PointOfImpact, AttackPhase xAttackPhaseOverride,
            int iActualDamage = 0, bool bCrit = false)
        {
            this.bShielded = bShielded;
            this.v2PointOfImpact = v2PointOfImpact;
            this.xAttackPhaseOverride = xAttackPhaseOverride;
            this.iActualDamage = iActualDamage;
            this.bCrit = bCrit;
        }

        /// <summary>
        /// This matches the first constructor except that the phase override is not taken and stays
        /// at its default.
        /// </summary>
        public AttackCollisionData(bool bShielded, Microsoft.Xna.Framework.Vector2 v2PointOfImpact, int iActualDamage = 0, bool bCrit = false)
        {
            this.bShielded = bShielded;
            this.v2PointOfImpact = v2PointOfImpact;
            this.iActualDamage = iActualDamage;
            this.bCrit = bCrit;
        }
    }
}
