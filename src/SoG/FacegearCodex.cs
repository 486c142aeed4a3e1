/*
 * Builds the equipment description for a face item. GetHatInfo maps an item type to a FacegearInfo
 * carrying its sprite folder and resource name, per-direction draw offsets, over-hair flags, stat
 * changes, special effects and four direction textures. A single if/else chain picks the branch,
 * and ItemTypes.Null or any unlisted type returns null. After the branch, each texture slot still
 * null is loaded from the content manager as sAssetPath plus Up, Right, Down or Left, in slots 0
 * to 3. A branch opts out of loading a direction by placing RenderMaster.txNullTex in that slot
 * first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Holds no instance state; each call that passes the first null check builds a new
    /// FacegearInfo and loads through the game's shared content manager.
    /// </summary>
    public class FacegearCodex
    {
        public static FacegearInfo GetHatInfo(ItemCodex.ItemTypes enType)
        {
            // Null is rejected before any allocation or content access.
            if (enType == ItemCodex.ItemTypes.Null)
            {
                return null;
            }

            FacegearInfo xThis = new FacegearInfo(enType);
            xThis.enItemType = enType;

            // The manager is fetched before the type is matched, so even unlisted types reach
            // Program.GetTheGame() before returning null.
            Microsoft.Xna.Framework.Content.ContentManager cmContent = Program.GetTheGame().Content;
            // Each branch appends its own subfolder with a trailing slash so the final loads can
            // append a file name directly. For example, Glasses gives
            // Sprites/Equipment/Facegear/Glasses/ and then
            // Sprites/Equipment/Facegear/Glasses/Right.
            string sAssetPath = "Sprites/Equipment/Facegear/";
            #region Highest vestment order visuals

            #region DoNothing
            // None of the three blindfold branches sets a texture slot, so all four direction
            // sprites are loaded from their folders. Each blindfold is also marked over hair in
            // all four directions.
            if (enType == ItemCodex.ItemTypes._Facegear_Blindfold)
            {
                sAssetPath = sAssetPath + "Blindfold/";
                xThis.sResourceName = "Blindfold";
                // Offsets use the same index order as the textures: 0 Up, 1 Right, 2 Down, 3 Left.
                // The integer literals mixed in among the float ones convert to float.
                xThis.av2RenderOffsets[0] = new Vector2(2f, -1);
                xThis.av2RenderOffsets[1] = new Vector2(5, -3);
                xThis.av2RenderOffsets[2] = new Vector2(3f, -5f);
                xThis.av2RenderOffsets[3] = new Vector2(2f, -1f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = true;
                xThis.abOverHair[2] = true;
                xThis.abOverHair[3] = true;

                #region Stat Bonuses
                // Each indexed assignment sets one stat change for this item. Branches without a
                // stat region, such as BlindfoldWhite, add none here.
                xThis.deniStatChanges[EquipmentInfo.StatEnum.Willpower] = 10;
                #endregion
                
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_BlindfoldWhite)
            {
                sAssetPath = sAssetPath + "BlindfoldWhite/";
                xThis.sResourceName = "BlindfoldWhite";
                xThis.av2RenderOffsets[0] = new Vector2(2f, 0f);
                xThis.av2RenderOffsets[1] = new Vector2(6f, -3f);
                xThis.av2RenderOffsets[2] = new Vector2(3f, -5f);
                xThis.av2RenderOffsets[3] = new Vector2(1f, -1f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = true;
                xThis.abOverHair[2] = true;
                xThis.abOverHair[3] = true;
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_SpectralBlindfold)
            {
                // The folder and resource name are spelled out per branch and need not match the
                // enum name; SpectralBlindfold loads from BlindfoldPink.
                sAssetPath = sAssetPath + "BlindfoldPink/";
                xThis.sResourceName = "BlindfoldPink";
                xThis.av2RenderOffsets[0] = new Vector2(2f, -1f);
                xThis.av2RenderOffsets[1] = new Vector2(5, -3);
                xThis.av2RenderOffsets[2] = new Vector2(3f, -5f);
                xThis.av2RenderOffsets[3] = new Vector2(2f, -1f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = true;
                xThis.abOverHair[2] = true;
                xThis.abOverHair[3] = true;

                #region Stat Bonuses
                // SpectralBlindfold stacks three stat changes: Willpower 15, Defense 10 and
                // CriticalChance 10.
                xThis.deniStatChanges[EquipmentInfo.StatEnum.Willpower] = 15;
                xThis.deniStatChanges[EquipmentInfo.StatEnum.Defense] = 10;
                xThis.deniStatChanges[EquipmentInfo.StatEnum.CriticalChance] = 10;
                #endregion

                #region Special Effects
                // Special effects are appended to a list, so an item could carry several. In this
                // method only SpectralBlindfold and GasMask add one.
                xThis.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.GhostBody);
                #endregion
            }
            #endregion

            #region Glasses

            else if (enType == ItemCodex.ItemTypes._Facegear_Glasses)
            {
                // Glasses mark only the Up direction as over hair, and that is also the direction
                // whose sprite is replaced below.
                sAssetPath = sAssetPath + "Glasses/";
                xThis.sResourceName = "Glasses";
                xThis.av2RenderOffsets[0] = new Vector2(2f, -1f);
                xThis.av2RenderOffsets[1] = new Vector2(-1f, -7f);
                xThis.av2RenderOffsets[2] = new Vector2(2f, -6f);
                xThis.av2RenderOffsets[3] = new Vector2(-1, -5f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = false;
                xThis.abOverHair[2] = false;
                xThis.abOverHair[3] = false;
                // Filling slot 0 here is what stops the final check from loading Glasses/Up.
                // Without this line, that asset would be required.
                xThis.atxTextures[0] = RenderMaster.txNullTex;

                #region Stat Bonuses
                xThis.deniStatChanges[EquipmentInfo.StatEnum.MagicDamagePercent] = 12;
                #endregion
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_Beard)
            {
                sAssetPath = sAssetPath + "Beard/";
                xThis.sResourceName = "Beard";

                xThis.av2RenderOffsets[0] = new Vector2(2f, -1);
                xThis.av2RenderOffsets[1] = new Vector2(0f, -8f);
                xThis.av2RenderOffsets[2] = new Vector2(1f, -10f);
                xThis.av2RenderOffsets[3] = new Vector2(0f, -6f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = false;
                xThis.abOverHair[2] = false;
                xThis.abOverHair[3] = false;
                // Like most facegear branches, Beard fills only slot 0 with the null texture, so
                // its Right, Down and Left sprites still come from the Beard folder.
                xThis.atxTextures[0] = RenderMaster.txNullTex; 

                #region Stat Bonuses
                xThis.deniStatChanges[EquipmentInfo.StatEnum.Defense] = 5;
                #endregion
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_SpinsectFeelers)
            {
                // The folder and resource name contain a space, which the content path keeps as
                // written, giving Spinsect Mask/Up and so on.
                sAssetPath = sAssetPath + "Spinsect Mask/";
                xThis.sResourceName = "Spinsect Mask";
                xThis.av2RenderOffsets[0] = new Vector2(-6f, -8);
                xThis.av2RenderOffsets[1] = new Vector2(-7f, -9f);
                xThis.av2RenderOffsets[2] = new Vector2(0f, -10f);
                xThis.av2RenderOffsets[3] = new Vector2(3f, -7f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = false;
                xThis.abOverHair[2] = false;
                xThis.abOverHair[3] = false; 
                xThis.atxTextures[0] = RenderMaster.txNullTex;

                #region Stat Bonuses
                // Spinsect Feelers sets two stats: MagicDamagePercent 20 and Defense 10.
                xThis.deniStatChanges[EquipmentInfo.StatEnum.MagicDamagePercent] = 20;
                xThis.deniStatChanges[EquipmentInfo.StatEnum.Defense] = 10;
                #endregion
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_GasMask)
            {
                sAssetPath = sAssetPath + "Gas Mask/";
                xThis.sResourceName = "Gas Mask";
                xThis.av2RenderOffsets[0] = new Vector2(-4f, -3);
                xThis.av2RenderOffsets[1] = new Vector2(-4f, -3f);
                xThis.av2RenderOffsets[2] = new Vector2(1f, -2f);
                xThis.av2RenderOffsets[3] = new Vector2(5f, -1f);
                // Gas Mask is marked over hair in all four directions even though its Up slot is
                // filled with the null texture below rather than a loaded sprite.
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = true;
                xThis.abOverHair[2] = true;
                xThis.abOverHair[3] = true; 
                xThis.atxTextures[0] = RenderMaster.txNullTex;

                #region Stat Bonuses
                xThis.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 5;
                #endregion

                #region Special Effects
                xThis.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.PoisonProof);
                #endregion
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_NohMask)
            {
                sAssetPath = sAssetPath + "Noh Mask/";
                xThis.sResourceName = "Noh Mask";
                xThis.av2RenderOffsets[0] = new Vector2(5f, -1);
                xThis.av2RenderOffsets[1] = new Vector2(-5f, -1f);
                xThis.av2RenderOffsets[2] = new Vector2(1f, -1f);
                xThis.av2RenderOffsets[3] = new Vector2(2f, 0f);
                // The Noh mask is under hair only for Up and over hair for Right, Down and Left.
                xThis.abOverHair[0] = false;
                xThis.abOverHair[1] = true;
                xThis.abOverHair[2] = true;
                xThis.abOverHair[3] = true; 
                xThis.atxTextures[0] = RenderMaster.txNullTex;

                #region Stat Bonuses
                xThis.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 5;
                #endregion
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_OniMask)
            {
                // Unlike the Noh mask, the Oni mask leaves slot 0 empty, so its Up sprite is
                // loaded from Oni Mask/Up along with the other three.
                sAssetPath = sAssetPath + "Oni Mask/";
                xThis.sResourceName = "Oni Mask";
                xThis.av2RenderOffsets[0] = new Vector2(3f, 7); //Wonky but ok
                xThis.av2RenderOffsets[1] = new Vector2(-5f, 5f);
                xThis.av2RenderOffsets[2] = new Vector2(4f, 5f);
                xThis.av2RenderOffsets[3] = new Vector2(6f, 7f);
                xThis.abOverHair[0] = false;
                xThis.abOverHair[1] = true;
                xThis.abOverHair[2] = true;
                xThis.abOverHair[3] = true;

                #region Stat Bonuses
                xThis.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 5;
                #endregion
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_MonkeyEars)
            {
                // Monkey Ears sets no texture slot, so all four sprites load from Monkey Ears/.
                sAssetPath = sAssetPath + "Monkey Ears/";
                xThis.sResourceName = "Monkey Ears";
                xThis.av2RenderOffsets[0] = new Vector2(6f, -1);
                xThis.av2RenderOffsets[1] = new Vector2(5f, -2f);
                xThis.av2RenderOffsets[2] = new Vector2(7f, -2f);
                xThis.av2RenderOffsets[3] = new Vector2(-8f, -1f);
                // Hair and hat flags alternate by direction: over both for Right and Left, under
                // both for Up and Down. This is the only branch that sets abOverHat; every other
                // item keeps the values FacegearInfo starts with.
                xThis.abOverHair[0] = false;
                xThis.abOverHair[1] = true;
                xThis.abOverHair[2] = false;
                xThis.abOverHair[3] = true;

                //These might break a bit, but hopefully not
                xThis.abOverHat[0] = false;
                xThis.abOverHat[1] = true;
                xThis.abOverHat[2] = false;
                xThis.abOverHat[3] = true;

                #region Stat Bonuses
                // Monkey Ears gives Speed 5 and DamagePercent 5.
                xThis.deniStatChanges[EquipmentInfo.StatEnum.Speed] = 5;
                xThis.deniStatChanges[EquipmentInfo.StatEnum.DamagePercent] = 5;
                #endregion
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_HybridGlasses)
            {
                // Hybrid Glasses shares the Glasses layout of over hair only for Up, with Up
                // filled by the null texture, but uses different offsets and stats.
                sAssetPath = sAssetPath + "Hybrid Glasses/";
                xThis.sResourceName = "Hybrid Glasses";
                xThis.av2RenderOffsets[0] = new Vector2(2f, -1);
                xThis.av2RenderOffsets[1] = new Vector2(0f, -7f);
                xThis.av2RenderOffsets[2] = new Vector2(1f, -7f);
                xThis.av2RenderOffsets[3] = new Vector2(1f, -5f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = false;
                xThis.abOverHair[2] = false;
                xThis.abOverHair[3] = false;
                xThis.atxTextures[0] = RenderMaster.txNullTex;

                #region Stat Bonuses
                // Hybrid Glasses gives SwingSpeed 20 and MagicDamagePercent 20.
                xThis.deniStatChanges[EquipmentInfo.StatEnum.SwingSpeed] = 20;
                xThis.deniStatChanges[EquipmentInfo.StatEnum.MagicDamagePercent] = 20;
                #endregion

            }
            else if (enType == ItemCodex.ItemTypes._Facegear_Promo || enType == ItemCodex.ItemTypes._Facegear_PromoLocked)
            {
                // Promo and PromoLocked share this branch, so both get identical visuals and the
                // same Willpower change. The result's enItemType still records which of the two
                // was requested.
                sAssetPath = sAssetPath + "Gaming Glasses/";
                xThis.sResourceName = "Gaming Glasses";
                xThis.av2RenderOffsets[0] = new Vector2(2f, -1);
                xThis.av2RenderOffsets[1] = new Vector2(2f, -5f);
                xThis.av2RenderOffsets[2] = new Vector2(3f, -4f);
                xThis.av2RenderOffsets[3] = new Vector2(1f, -3f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = false;
                xThis.abOverHair[2] = false;
                xThis.abOverHair[3] = false;
                xThis.atxTextures[0] = RenderMaster.txNullTex;

                #region Stat Bonuses
                xThis.deniStatChanges[EquipmentInfo.StatEnum.Willpower] = 1;
                #endregion
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_FunnyMask)
            {
                sAssetPath = sAssetPath + "FunnyMask/";
                xThis.sResourceName = "FunnyMask";

                // FunnyMask and the EyeMask branch below are both marked over hair in every
                // direction, while their Up slot still gets the null texture.
                xThis.av2RenderOffsets[0] = new Vector2(-5f, 0); //Wonky but ok
                xThis.av2RenderOffsets[1] = new Vector2(-5f, -1f);
                xThis.av2RenderOffsets[2] = new Vector2(1f, -1f);
                xThis.av2RenderOffsets[3] = new Vector2(1f, 1f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = true;
                xThis.abOverHair[2] = true;
                xThis.abOverHair[3] = true;
                xThis.atxTextures[0] = RenderMaster.txNullTex;

                #region Stat Bonuses
                xThis.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 1;
                #endregion
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_EyeMask)
            {
                // The EyeMask type loads from the EvilEye folder; the enum name and folder name
                // differ.
                sAssetPath = sAssetPath + "EvilEye/";
                xThis.sResourceName = "EvilEye";

                xThis.av2RenderOffsets[0] = new Vector2(-5f, 0); //Wonky but ok
                xThis.av2RenderOffsets[1] = new Vector2(-5f, 0f);
                xThis.av2RenderOffsets[2] = new Vector2(2f, 0f);
                xThis.av2RenderOffsets[3] = new Vector2(1f, 2f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = true;
                xThis.abOverHair[2] = true;
                xThis.abOverHair[3] = true;
                xThis.atxTextures[0] = RenderMaster.txNullTex;

                #region Stat Bonuses
                // EyeMask gives SwingSpeed 15 and Speed 20.
                xThis.deniStatChanges[EquipmentInfo.StatEnum.SwingSpeed] = 15;
                xThis.deniStatChanges[EquipmentInfo.StatEnum.Speed] = 20;
                #endregion
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_SkiGoggles)
            {
                // Ski Goggles and Santa Beard set no stats or effects in this method; they only
                // provide visuals.
                sAssetPath = sAssetPath + "Ski Glasses/";
                xThis.sResourceName = "Ski Glasses";
                xThis.av2RenderOffsets[0] = new Vector2(2f, -2);
                xThis.av2RenderOffsets[1] = new Vector2(3f, -4f);
                xThis.av2RenderOffsets[2] = new Vector2(1f, -4f);
                xThis.av2RenderOffsets[3] = new Vector2(1f, -2f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = true;
                xThis.abOverHair[2] = true;
                xThis.abOverHair[3] = true;
                xThis.atxTextures[0] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_SantaBeard)
            {
                // The Beard Santa folder is separate from the Beard and Beard 2 folders, so each
                // beard variant needs its own Right, Down and Left files.
                sAssetPath = sAssetPath + "Beard Santa/";
                xThis.sResourceName = "Beard Santa";
                xThis.av2RenderOffsets[0] = new Vector2(3f, -9f);
                xThis.av2RenderOffsets[1] = new Vector2(-3f, -9f);
                xThis.av2RenderOffsets[2] = new Vector2(2f, -9f);
                xThis.av2RenderOffsets[3] = new Vector2(2f, -7f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = false;
                xThis.abOverHair[2] = false;
                xThis.abOverHair[3] = false;
                xThis.atxTextures[0] = RenderMaster.txNullTex;
            }
            #endregion
            #region Hats

            #region Empty hats
            else if (enType == ItemCodex.ItemTypes._Hat_PumpkinMask)
            {
                // The listed hat types fill all four slots with the null texture, so nothing is
                // loaded, sAssetPath stays at the base folder, and no resource name, offsets, hair
                // flags or stats are set. They still return a non-null info, which sets them apart
                // from unlisted types that return null.
                xThis.atxTextures[0] = RenderMaster.txNullTex;
                xThis.atxTextures[1] = RenderMaster.txNullTex;
                xThis.atxTextures[2] = RenderMaster.txNullTex;
                xThis.atxTextures[3] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Hat_Phaseface)
            {
                xThis.atxTextures[0] = RenderMaster.txNullTex;
                xThis.atxTextures[1] = RenderMaster.txNullTex;
                xThis.atxTextures[2] = RenderMaster.txNullTex;
                xThis.atxTextures[3] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Hat_GoblinHat)
            {
                xThis.atxTextures[0] = RenderMaster.txNullTex;
                xThis.atxTextures[1] = RenderMaster.txNullTex;
                xThis.atxTextures[2] = RenderMaster.txNullTex;
                xThis.atxTextures[3] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Hat_Paperbag)
            {
                xThis.atxTextures[0] = RenderMaster.txNullTex;
                xThis.atxTextures[1] = RenderMaster.txNullTex;
                xThis.atxTextures[2] = RenderMaster.txNullTex;
                xThis.atxTextures[3] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Hat_SeasonKnight_Winter)
            {
                xThis.atxTextures[0] = RenderMaster.txNullTex;
                xThis.atxTextures[1] = RenderMaster.txNullTex;
                xThis.atxTextures[2] = RenderMaster.txNullTex;
                xThis.atxTextures[3] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Hat_SeasonKnight_Autumn)
            {
                xThis.atxTextures[0] = RenderMaster.txNullTex;
                xThis.atxTextures[1] = RenderMaster.txNullTex;
                xThis.atxTextures[2] = RenderMaster.txNullTex;
                xThis.atxTextures[3] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Hat_SeasonKnight_Summer)
            {
                xThis.atxTextures[0] = RenderMaster.txNullTex;
                xThis.atxTextures[1] = RenderMaster.txNullTex;
                xThis.atxTextures[2] = RenderMaster.txNullTex;
                xThis.atxTextures[3] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Hat_BoarHat)
            {
                xThis.atxTextures[0] = RenderMaster.txNullTex;
                xThis.atxTextures[1] = RenderMaster.txNullTex;
                xThis.atxTextures[2] = RenderMaster.txNullTex;
                xThis.atxTextures[3] = RenderMaster.txNullTex; 
            }
            else if (enType == ItemCodex.ItemTypes._Hat_StatueMask)
            {
                xThis.atxTextures[0] = RenderMaster.txNullTex;
                xThis.atxTextures[1] = RenderMaster.txNullTex;
                xThis.atxTextures[2] = RenderMaster.txNullTex;
                xThis.atxTextures[3] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Hat_PeckoHat)
            {
                xThis.atxTextures[0] = RenderMaster.txNullTex;
                xThis.atxTextures[1] = RenderMaster.txNullTex;
                xThis.atxTextures[2] = RenderMaster.txNullTex;
                xThis.atxTextures[3] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Hat_HoodOfDarkness)
            {
                xThis.atxTextures[0] = RenderMaster.txNullTex;
                xThis.atxTextures[1] = RenderMaster.txNullTex;
                xThis.atxTextures[2] = RenderMaster.txNullTex;
                xThis.atxTextures[3] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Hat_CrabHelm)
            {
                // A hat handled this way needs all four slots set. Any slot left null would be
                // loaded from the base folder, for example Sprites/Equipment/Facegear/Up.
                xThis.atxTextures[0] = RenderMaster.txNullTex;
                xThis.atxTextures[1] = RenderMaster.txNullTex;
                xThis.atxTextures[2] = RenderMaster.txNullTex;
                xThis.atxTextures[3] = RenderMaster.txNullTex;
            }
            #endregion
            #endregion

            #region Misc
            else if (enType == ItemCodex.ItemTypes._Facegear_Cigarr)
            {
                // The misc items each use their own folder, fill only the Up slot with the null
                // texture, and set no stats or effects.
                sAssetPath = sAssetPath + "Cigarr/";
                xThis.sResourceName = "Cigarr";
                xThis.av2RenderOffsets[0] = new Vector2(2f, -1);
                xThis.av2RenderOffsets[1] = new Vector2(-7f, -13);
                xThis.av2RenderOffsets[2] = new Vector2(-3f, -12f);
                xThis.av2RenderOffsets[3] = new Vector2(2f, -10f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = false;
                xThis.abOverHair[2] = false;
                xThis.abOverHair[3] = false;
                xThis.atxTextures[0] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_Masque)
            {
                sAssetPath = sAssetPath + "Masque/";
                xThis.sResourceName = "Masque";
                xThis.av2RenderOffsets[0] = new Vector2(2f, -1);
                xThis.av2RenderOffsets[1] = new Vector2(-6f, -5);
                xThis.av2RenderOffsets[2] = new Vector2(1f, -5f);
                xThis.av2RenderOffsets[3] = new Vector2(1f, -3f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = false;
                xThis.abOverHair[2] = false;
                xThis.abOverHair[3] = false;
                xThis.atxTextures[0] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_ScreamMask)
            {
                // ScreamMask is over hair in every direction, unlike the other misc items.
                sAssetPath = sAssetPath + "ScreamMask/";
                xThis.sResourceName = "ScreamMask";
                xThis.av2RenderOffsets[0] = new Vector2(2f, -1);
                xThis.av2RenderOffsets[1] = new Vector2(-5f, -2f);
                xThis.av2RenderOffsets[2] = new Vector2(1f, -2f);
                xThis.av2RenderOffsets[3] = new Vector2(2f, 0f);
                xThis.abOverHair[0] = true;
                xThis.abOverHair[1] = true;
                xThis.abOverHair[2] = true;
                xThis.abOverHair[3] = true;
                xThis.atxTextures[0] = RenderMaster.txNullTex;
            } 
            else if (enType == ItemCodex.ItemTypes._Facegear_Scar)
            {
                // Scar, Eyebrow Angry and Beard 2 mark abOverHair false in every direction, so
                // they are never flagged over hair, not even for Up.
                sAssetPath = sAssetPath + "Scar/";
                xThis.sResourceName = "Scar";
                xThis.av2RenderOffsets[0] = new Vector2(2f, -1);
                xThis.av2RenderOffsets[1] = new Vector2(-10f, -7);
                xThis.av2RenderOffsets[2] = new Vector2(-4f, -5f);
                xThis.av2RenderOffsets[3] = new Vector2(0f, -4f);
                xThis.abOverHair[0] = false;
                xThis.abOverHair[1] = false;
                xThis.abOverHair[2] = false;
                xThis.abOverHair[3] = false;
                xThis.atxTextures[0] = RenderMaster.txNullTex;
            } 
            else if (enType == ItemCodex.ItemTypes._Facegear_EyebrowsAngry)
            {
                sAssetPath = sAssetPath + "Eyebrow Angry/";
                xThis.sResourceName = "Eyebrow Angry";
                xThis.av2RenderOffsets[0] = new Vector2(2f, -1);
                xThis.av2RenderOffsets[1] = new Vector2(-7f, -6);
                xThis.av2RenderOffsets[2] = new Vector2(-1f, -6f);
                xThis.av2RenderOffsets[3] = new Vector2(-1f, -4f);
                xThis.abOverHair[0] = false;
                xThis.abOverHair[1] = false;
                xThis.abOverHair[2] = false;
                xThis.abOverHair[3] = false;
                xThis.atxTextures[0] = RenderMaster.txNullTex;
            }
            else if (enType == ItemCodex.ItemTypes._Facegear_FancyBeard)
            {
                // FancyBeard loads from the Beard 2 folder, separate from the plain Beard branch.
                sAssetPath = sAssetPath + "Beard 2/";
                xThis.sResourceName = "Beard 2";
                xThis.av2RenderOffsets[0] = new Vector2(2f, -1);
                xThis.av2RenderOffsets[1] = new Vector2(-4f, -10f);
                xThis.av2RenderOffsets[2] = new Vector2(-1f, -10f);
                xThis.av2RenderOffsets[3] = new Vector2(0f, -8f);
                xThis.abOverHair[0] = false;
                xThis.abOverHair[1] = false;
                xThis.abOverHair[2] = false;
                xThis.abOverHair[3] = false;
                xThis.atxTextures[0] = RenderMaster.txNullTex;
            }
            #endregion
            #endregion
            else
            {
                // Unlisted types return here before any texture load.
                return null;
            }

            // This fills only the slots still empty, so textures set by a branch take precedence.
            // Each null slot loads from sAssetPath plus its direction name; for Blindfold that
            // gives Blindfold/Up, Blindfold/Right, Blindfold/Down and Blindfold/Left.
            // ContentManager.Load throws on a missing asset, so each folder must hold a file for
            // every slot its branch leaves null.
            if (xThis.atxTextures[0] == null)
                xThis.atxTextures[0] = cmContent.Load<Texture2D>(sAssetPath + "Up");
            if (xThis.atxTextures[1] == null)
                xThis.atxTextures[1] = cmContent.Load<Texture2D>(sAssetPath + "Right");
            if (xThis.atxTextures[2] == null)
                xThis.atxTextures[2] = cmContent.Load<Texture2D>(sAssetPath + "Down");
            if (xThis.atxTextures[3] == null)
                xThis.atxTextures[3] = cmContent.Load<Texture2D>(sAssetPath + "Left");
            

            // Each returned info has all four texture slots filled, either with loaded sprites or
            // with RenderMaster.txNullTex.
            return xThis;
        }

    }
}
