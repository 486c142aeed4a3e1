/*
 * Draws one frame of the in-game skills page from the state in xInGameMenu.xSkillView and the
 * local player's xViewStats. _InGameMenu_RenderSkills uses bInDetailsHehe to choose between two
 * views, each drawn inside its own stencil: the trees or talent grid of enSelectedCategory, or the
 * detail view of xSelectedSpell. It then draws the point counters, the item information window
 * with any open popup, the category list, and the cycle and level popups. Focus sets brightness:
 * MenuLevel values are compared with <=, >= and ==, so the comparisons assume MenuLevel orders
 * Category before Tree and Tree before InTree, and parts out of focus take the gray tint. Besides
 * drawing, it writes the left info panel title, text and override on xInGameMenu, and later
 * assignments in the same frame win.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Render
        /// <summary>
        /// Draws the whole skills page for one frame: skill trees or talent grids, or the detail
        /// view of the selected skill, then the point counters, the option popup, the category list
        /// and any cycle or level popups. Later draws land on top of earlier ones, so the popups
        /// and category list come last to stay above the trees.
        /// </summary>
        public void _InGameMenu_RenderSkills(float fScale, float fAlpha)
        {
            // sCol0 is the gray tint for anything out of focus and never changes; sCol1 is
            // reassigned before each group of draws to hold the current frame or icon tint.
            Color sCol0 = Color.Gray;
            // This white starting value is overwritten by the level check below before anything is
            // drawn with it.
            Color sCol1 = Color.White;

            // The selected spell's level.
            int iSkillLevel = xLocalPlayer.xViewStats.GetSkillLevel(xInGameMenu.xSkillView.xSelectedSpell.enSpellType);

            // The left info panel shows the generic skills text only at the category level or
            // shallower; deeper levels overwrite these IDs further down.
            if (xInGameMenu.xSkillView.enMenuLevel <= InGameMenu.SkillView.MenuLevel.Category)
            {
                // These two keys are written each frame at category level or above. The detail
                // view replaces them further down, and this method does not set them at plain Tree
                // level.
                xInGameMenu.sLeftInfoTitleID = "InGameMenu_SkillsTitle";
                // Set together with the title, so the heading and body at this level come from the
                // same pair of keys.
                xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_SkillsInfo";
            }

            // The main content window is dimmed until focus reaches a tree.
            if (xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree)
            {
                // At Tree or InTree the window is drawn untinted white.
                sCol1 = Color.White;
            }
            else
            {
                // Above tree level the window takes the gray tint, while focus is still in the
                // category list or higher.
                sCol1 = sCol0;
            }

            // The window's origin is its texture centre, so it sits centred on (413, 203) and
            // fScale grows or shrinks it around that point. Multiplying the colour by fAlpha
            // scales all four channels, which fades it with the menu.
            spriteBatch.Draw(InGameMenu.txWindow_MainContent, new Vector2(413, 203), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txWindow_MainContent.Bounds.Center), fScale, SpriteEffects.None, 0);
            // iSide is read only when placing the popup anchor for magic skills, where it converts
            // the scroll offset into pixels; 86 is also the vertical gap between the upper and
            // lower trees.
            int iSide = 86;
            // The tree and talent view is used only while the details view is closed; the else
            // branch draws the detail view instead.
            if (xInGameMenu.xSkillView.bInDetailsHehe == false)
            {
                // The stencil clips the tree drawing to the content window, so scrolled support
                // rows do not spill out.
                _RenderMaster_BeginStencil(new Rectangle(246, 55, 340, 222));

                // Skill selection
                float fHighlight = xInGameMenu.fPulseAlpha * 0.5f;
                // The melee category shows two stacked trees, one-handed above and two-handed
                // below, each with five skill icons in one row; iSelectedTree 0 is the upper tree
                // and 1 the lower.
                if (xInGameMenu.xSkillView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.MeleeSkills)
                {
                    // fX is the shared left edge. Icon frames are placed at fX + 20, 72, 124, 176
                    // and 228, 52 pixels apart, so they run from x = 310 to x = 518.
                    float fX = 290;
                    // One-Handed Skills
                    sCol1 = _BoolBasedColorChange(Color.White, sCol0, (xInGameMenu.xSkillView.iSelectedTree == 0 && xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree));
                    // Tree frames are anchored at their bottom-left corner (origin at texture
                    // height), so fY is the bottom edge. The upper one-handed tree sits 86 pixels
                    // above the two-handed one at 255.
                    float fY = 255 - 86;
                    // The one-handed frame is drawn 7 pixels left of fX, while the two-handed
                    // frame below uses fX itself. The origin at the texture height puts this
                    // frame's bottom edge on fY = 169.
                    spriteBatch.Draw(InGameMenu.txSkills_Frame_OneHanded, new Vector2(fX - 7, fY), null, sCol1 * fAlpha, 0.0f, new Vector2(0, InGameMenu.txSkills_Frame_OneHanded.Height), fScale, SpriteEffects.None, 0);
                    // The title is placed 140 pixels right and 60 up from the frame anchor. It is
                    // drawn at a fixed scale of 1.0, so it does not follow fScale like the frame
                    // does.
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_OneHandedTitle, new Vector2(fX, fY) + new Vector2(140, -60), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_OneHandedTitle), 1.0f, SpriteEffects.None, 0);

                    // The skill icons sit 49 pixels above the frame's bottom edge and 52 pixels
                    // apart.
                    fY = fY - 49;

                    // 1. Stinger
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(fX + 20, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_OneHanded_Stinger) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Skill_OneHanded_Stinger);
                    // The first two icons are highlighted by tree position; the later ones by the
                    // selected spell type.
                    if (xInGameMenu.xSkillView.iInTreePosition == 0 && xInGameMenu.xSkillView.iSelectedTree == 0 && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        // The shine goes at the frame position plus (16, 15), with the bronze
                        // frame's centre as origin, so it lands centred over the icon; the bronze
                        // texture only supplies that size. Its tint is White * fHighlight, half
                        // the pulse alpha, and is not multiplied by fAlpha.
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(fX + 20, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }
                    // 2. Million Stabs
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(fX + 72, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_OneHanded_MillionStabs) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Skill_OneHanded_MillionStabs);
                    // Position 1 is Million Stabs. Like Stinger, it also needs tree 0, so the same
                    // in-tree index in the two-handed tree does not light this icon.
                    if (xInGameMenu.xSkillView.iInTreePosition == 1 && xInGameMenu.xSkillView.iSelectedTree == 0 && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(fX + 72, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }
                    // 3. SpiritSlash
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(fX + 124, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash);
                    // From the third icon on, the shine follows the selected spell type. Only the
                    // icon whose type equals xSelectedSpell can shine, whatever the tree index.
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(fX + 124, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }
                    // 4. ShadowClone
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(fX + 176, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone);
                    // Same rule for Shadow Clone at fX + 176, the fourth slot.
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(fX + 176, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // 5. QuickCounter
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(fX + 228, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_OneHanded_QuickCounter) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Skill_OneHanded_QuickCounter);
                    // Quick Counter takes the fifth slot at fX + 228, which is x = 518.
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_OneHanded_QuickCounter && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(fX + 228, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // Shine
                    if (xInGameMenu.xSkillView.iSelectedTree == 0 && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.Tree)
                    {
                        // The frame shine appears only at exactly Tree level, when the tree itself
                        // and not one of its icons has focus. fY was already lowered by 49 for the
                        // icons, so the shine's bottom edge is at 169 - 49 + 22 = 142.
                        spriteBatch.Draw(InGameMenu.txSkills_Frame_OneHandedShine, new Vector2(fX - 5, fY + 22), null, Color.White * fHighlight, 0.0f, new Vector2(0, InGameMenu.txSkills_Frame_OneHanded.Height), fScale, SpriteEffects.None, 0);
                    }

                    // Two-Handed Skills
                    sCol1 = _BoolBasedColorChange(Color.White, sCol0, (xInGameMenu.xSkillView.iSelectedTree == 1 && xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree));
                    // The two-handed frame's bottom edge is y = 255, the same edge the lower magic
                    // trees use.
                    fY = 255;
                    // Drawn at fX with no horizontal shift, unlike the one-handed frame above.
                    spriteBatch.Draw(InGameMenu.txSkills_Frame_TwoHanded, new Vector2(fX, fY), null, sCol1 * fAlpha, 0.0f, new Vector2(0, InGameMenu.txSkills_Frame_TwoHanded.Height), fScale, SpriteEffects.None, 0);
                    // Same title offset and fixed 1.0 scale as the one-handed title, measured from
                    // this frame's anchor.
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_TwoHandedTitle, new Vector2(fX, fY) + new Vector2(140, -60), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_TwoHandedTitle), 1.0f, SpriteEffects.None, 0);
                    // The two-handed icon row therefore sits at y = 206, 86 pixels below the
                    // one-handed row at 120.
                    fY = fY - 49;

                    // 1. Overhead
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(fX + 20, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_TwoHanded_Overhead) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Skill_TwoHanded_Overhead);
                    // In the two-handed tree, the first two icons use >= InTree, so they also
                    // shine at any deeper menu level; every other icon requires exactly InTree.
                    if (xInGameMenu.xSkillView.iInTreePosition == 0 && xInGameMenu.xSkillView.iSelectedTree == 1 && xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(fX + 20, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }
                    // 2. Spin
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(fX + 72, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_TwoHanded_Spin) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Skill_TwoHanded_Spin);
                    // Position 1 in tree 1 is Spin at fX + 72.
                    if (xInGameMenu.xSkillView.iInTreePosition == 1 && xInGameMenu.xSkillView.iSelectedTree == 1 && xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(fX + 72, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }
                    // 3. Throw
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(fX + 124, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_TwoHanded_Throw) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Skill_TwoHanded_Throw);
                    // From Throw on, the highlight again depends on the selected spell type and on
                    // exactly InTree.
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_TwoHanded_Throw && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(fX + 124, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }
                    // 4. Smash
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(fX + 176, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_TwoHanded_Smash) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Skill_TwoHanded_Smash);
                    // Smash takes the fourth slot at fX + 176.
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_TwoHanded_Smash && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(fX + 176, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // 5. BerserkMode
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(fX + 228, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode);
                    // Berserk Mode takes the fifth slot at x = 518.
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(fX + 228, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // Shine
                    if (xInGameMenu.xSkillView.iSelectedTree == 1 && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.Tree)
                    {
                        // The two-handed frame shine sits only 1 pixel below the icon row, giving
                        // a bottom edge of 206 + 1 = 207, while the upper tree's shine used +22.
                        spriteBatch.Draw(InGameMenu.txSkills_Frame_TwoHandedShine, new Vector2(fX - 5, fY + 1), null, Color.White * fHighlight, 0.0f, new Vector2(0, InGameMenu.txSkills_Frame_TwoHanded.Height), fScale, SpriteEffects.None, 0);
                    }
                }
                else if (xInGameMenu.xSkillView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.MagicSkills)
                {
                    // Magic trees form a 2x2 grid: Fire and Ice on the upper row, Earth and Wind
                    // at y = 255, in columns fX1 and fX2.
                    float fX1 = 279;
                    // fX2 is 152 pixels right of fX1, so each row holds two trees side by side.
                    float fX2 = 431;
                    // fX starts in the left column and is switched between fX1 and fX2 before each
                    // tree.
                    float fX = fX1; // Displacement variable
                    // fYEditor is added to every magic tree's fY. At 0, the upper row's bottom
                    // edge is 169 and the lower row's is 255, the same edges as the melee trees.
                    float fYEditor = 0;
                    // Fire is tree index 0. sCol1 is white only when Fire is the selected tree and
                    // focus is at Tree or deeper.
                    sCol1 = _BoolBasedColorChange(Color.White, sCol0, (xInGameMenu.xSkillView.iSelectedTree == 0 && xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree));

                    // Fire frame.
                    float fY = 255 - 86 + fYEditor;
                    // The Fire frame's bottom edge is at y = 169 in the left column at x = 279.
                    spriteBatch.Draw(InGameMenu.txSkills_Frame_Fire, new Vector2(fX, fY), null, sCol1 * fAlpha, 0.0f, new Vector2(0, InGameMenu.txSkills_Frame_Fire.Height), fScale, SpriteEffects.None, 0);
                    // Magic titles sit 73 right and 59 up from the frame anchor, again at fixed
                    // scale 1.0.
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_FireTitle, new Vector2(fX, fY) + new Vector2(73, -59), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_FireTitle), 1.0f, SpriteEffects.None, 0);

                    // Fire Fireball
                    Vector2 xSkillPos = new Vector2(fX + 26, fY - 34);
                    // xSkillPos is the icon centre. The frame is drawn at xSkillPos - (16, 15),
                    // its top-left corner, while the shine below uses xSkillPos with a centred
                    // origin. For Fireball, xSkillPos is (279 + 26, 169 - 34) = (305, 135), and
                    // the frame goes to (289, 120).
                    _InGameMenu_RenderSkills_RenderSkillFrame(xSkillPos - new Vector2(16, 15), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Fire_Fireball) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Magic_Fire_Fireball);
                    // Fireball and Meteor shine by in-tree position together with tree 0; the
                    // third Fire icon shines by spell type.
                    if (xInGameMenu.xSkillView.iInTreePosition == 0 && xInGameMenu.xSkillView.iSelectedTree == 0 && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, xSkillPos, null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // Fire Meteor
                    xSkillPos = new Vector2(fX + 26 + 48, fY - 34);
                    // Each magic icon is 48 pixels right of the previous one, so Meteor's centre
                    // is (353, 135).
                    _InGameMenu_RenderSkills_RenderSkillFrame(xSkillPos - new Vector2(16, 15), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Fire_Meteor) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Magic_Fire_Meteor);
                    if (xInGameMenu.xSkillView.iInTreePosition == 1 && xInGameMenu.xSkillView.iSelectedTree == 0 && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, xSkillPos, null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // Fire Flamethrower
                    xSkillPos = new Vector2(fX + 26 + 96, fY - 34);
                    // Flamethrower's centre is at x = fX + 122 = 401.
                    _InGameMenu_RenderSkills_RenderSkillFrame(xSkillPos - new Vector2(16, 15), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Fire_Flamethrower) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Magic_Fire_Flamethrower);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Fire_Flamethrower && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, xSkillPos, null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }


                    // Each later tree reassigns fX and sCol1 first, so every frame and its icons
                    // use that tree's own column and highlight.
                    fX = fX2;
                    // Ice is tree index 1, placed in the right column at x = 431.
                    sCol1 = _BoolBasedColorChange(Color.White, sCol0, (xInGameMenu.xSkillView.iSelectedTree == 1 && xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree));

                    // Ice frame.
                    fY = 255 - 86 + fYEditor;
                    // The Ice frame shares the upper row's bottom edge of 169.
                    spriteBatch.Draw(InGameMenu.txSkills_Frame_Ice, new Vector2(fX, fY), null, sCol1 * fAlpha, 0.0f, new Vector2(0, InGameMenu.txSkills_Frame_Ice.Height), fScale, SpriteEffects.None, 0);
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_IceTitle, new Vector2(fX, fY) + new Vector2(73, -59), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_IceTitle), 1.0f, SpriteEffects.None, 0);

                    // Ice IceSpikes
                    xSkillPos = new Vector2(fX + 26, fY - 34);
                    // Ice Spikes' centre is (431 + 26, 135) = (457, 135).
                    _InGameMenu_RenderSkills_RenderSkillFrame(xSkillPos - new Vector2(16, 15), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Ice_IceSpikes) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Magic_Ice_IceSpikes);
                    // All three Ice icons shine by selected spell type; none of them uses the
                    // in-tree position.
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Ice_IceSpikes && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, xSkillPos, null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // Ice Icenova
                    xSkillPos = new Vector2(fX + 26 + 48, fY - 34);
                    // Ice Nova sits 48 pixels further right, at (505, 135).
                    _InGameMenu_RenderSkills_RenderSkillFrame(xSkillPos - new Vector2(16, 15), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Ice_IceNova) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Magic_Ice_IceNova);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Ice_IceNova && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, xSkillPos, null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // Ice Frostyfriend
                    xSkillPos = new Vector2(fX + 26 + 96, fY - 34);
                    // Frosty Friend's centre is (553, 135), the last icon in the upper row.
                    _InGameMenu_RenderSkills_RenderSkillFrame(xSkillPos - new Vector2(16, 15), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, xSkillPos, null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // Back to the left column for Earth, the first tree of the lower row.
                    fX = fX1;
                    // Earth is tree index 2.
                    sCol1 = _BoolBasedColorChange(Color.White, sCol0, (xInGameMenu.xSkillView.iSelectedTree == 2 && xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree));

                    // Earth frame.
                    fY = 255 + fYEditor;
                    // The lower row's bottom edge is 255, 86 pixels below the upper row, so its
                    // icon centres sit at y = 221.
                    spriteBatch.Draw(InGameMenu.txSkills_Frame_Earth, new Vector2(fX, fY), null, sCol1 * fAlpha, 0.0f, new Vector2(0, InGameMenu.txSkills_Frame_Earth.Height), fScale, SpriteEffects.None, 0);
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_EarthTitle, new Vector2(fX, fY) + new Vector2(73, -59), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_EarthTitle), 1.0f, SpriteEffects.None, 0);

                    // Earth Earthspike
                    xSkillPos = new Vector2(fX + 26, fY - 34);
                    // Earth Spike's centre is (305, 221) and its frame's top-left is (289, 206).
                    _InGameMenu_RenderSkills_RenderSkillFrame(xSkillPos - new Vector2(16, 15), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Earth_EarthSpike) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Magic_Earth_EarthSpike);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Earth_EarthSpike && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, xSkillPos, null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // Earth SummonPlant
                    xSkillPos = new Vector2(fX + 26 + 48, fY - 34);
                    // Summon Plant's centre is (353, 221).
                    _InGameMenu_RenderSkills_RenderSkillFrame(xSkillPos - new Vector2(16, 15), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Earth_SummonPlant) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Magic_Earth_SummonPlant);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Earth_SummonPlant && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, xSkillPos, null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // Earth InsectSwarm
                    xSkillPos = new Vector2(fX + 26 + 96, fY - 34);
                    // Insect Swarm's centre is (401, 221).
                    _InGameMenu_RenderSkills_RenderSkillFrame(xSkillPos - new Vector2(16, 15), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Earth_InsectSwarm) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Magic_Earth_InsectSwarm);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Earth_InsectSwarm && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, xSkillPos, null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // Right column again for the fourth tree.
                    fX = fX2;
                    // Wind is tree index 3; its frame and title use the Air textures.
                    sCol1 = _BoolBasedColorChange(Color.White, sCol0, (xInGameMenu.xSkillView.iSelectedTree == 3 && xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree));

                    // Wind frame.
                    fY = 255 + fYEditor;
                    // The Wind frame's bottom edge is 255 at x = 431.
                    spriteBatch.Draw(InGameMenu.txSkills_Frame_Air, new Vector2(fX, fY), null, sCol1 * fAlpha, 0.0f, new Vector2(0, InGameMenu.txSkills_Frame_Air.Height), fScale, SpriteEffects.None, 0);
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_AirTitle, new Vector2(fX, fY) + new Vector2(73, -59), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_AirTitle), 1.0f, SpriteEffects.None, 0);

                    // Wind ChainLightning
                    xSkillPos = new Vector2(fX + 26, fY - 34);
                    // Chain Lightning's centre is (457, 221).
                    _InGameMenu_RenderSkills_RenderSkillFrame(xSkillPos - new Vector2(16, 15), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Wind_ChainLightning) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Magic_Wind_ChainLightning);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Wind_ChainLightning && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, xSkillPos, null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // Wind SummonCloud
                    xSkillPos = new Vector2(fX + 26 + 48, fY - 34);
                    // Summon Cloud's centre is (505, 221).
                    _InGameMenu_RenderSkills_RenderSkillFrame(xSkillPos - new Vector2(16, 15), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Magic_Wind_SummonCloud);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, xSkillPos, null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    // Wind StaticTouch
                    xSkillPos = new Vector2(fX + 26 + 96, fY - 34);
                    // Static Touch's centre is (553, 221), the last magic icon drawn.
                    _InGameMenu_RenderSkills_RenderSkillFrame(xSkillPos - new Vector2(16, 15), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Wind_StaticTouch) ? sCol1 : sCol0, fScale, SpellCodex.SpellTypes._Magic_Wind_StaticTouch);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == SpellCodex.SpellTypes._Magic_Wind_StaticTouch && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, xSkillPos, null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }
                }
                else if (xInGameMenu.xSkillView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.SupportSkills)
                {
                    // All support rows are shifted right by this amount.
                    float fX1 = 16;

                    // iRowIndex holds a row's position after scrolling and is recomputed before
                    // the second and third rows.
                    int iRowIndex = 0;

                    // Top left frame.
                    sCol1 = _BoolBasedColorChange(Color.White, sCol0, (xInGameMenu.xSkillView.iSelectedTree == 0 && xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree));
                    // The first row is measured from 93 and moves up 65 pixels per scroll step.
                    // Offset 0 gives fY = 93; offset 1 gives 28, above the stencil top at y = 55,
                    // so that row is partly or wholly clipped.
                    float fY = 93 - xInGameMenu.xSkillView.iScrollOffset * 65;
                    // The frame's bottom edge is at fY + 53 and its left edge at 309 + 16 = 325;
                    // with no scroll, that bottom edge is y = 146.
                    spriteBatch.Draw(InGameMenu.txSkills_Frame_SupportOffensive, new Vector2(309 + fX1, fY + 47 + 6), null, sCol1 * fAlpha, 0.0f, new Vector2(0, InGameMenu.txSkills_Frame_SupportOffensive.Height), fScale, SpriteEffects.None, 0);
                    // The title is placed 98 right and 61 up from the frame anchor, at fixed
                    // scale.
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_UtilityOffensiveTitle, new Vector2(309 + fX1, fY + 47 + 6) + new Vector2(98, -61), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_UtilityOffensiveTitle), 1.0f, SpriteEffects.None, 0);

                    // enSpell is reused for each support icon, so the colour test, the frame and
                    // the shine all refer to the same spell.
                    SpellCodex.SpellTypes enSpell = SpellCodex.SpellTypes._Magic_Support_DeathMark;
                    // Support icon frames are 50 pixels apart at x = 358, 408 and 458, with fY as
                    // their top edge; the shine adds (16, 15) to reach the centre.
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(342 + fX1, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell) ? sCol1 : sCol0, fScale, enSpell);
                    // Every support icon shines by selected spell type at exactly InTree; none
                    // uses the in-tree position.
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(342 + fX1, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    enSpell = SpellCodex.SpellTypes._Magic_Support_Stasis;
                    // Second slot, at x = 408.
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(392 + fX1, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell) ? sCol1 : sCol0, fScale, enSpell);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(392 + fX1, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    enSpell = SpellCodex.SpellTypes._Magic_Support_Taunt;
                    // Third slot, at x = 458.
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(442 + fX1, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell) ? sCol1 : sCol0, fScale, enSpell);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(442 + fX1, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }
                    // Each row after the first sits 65 pixels lower and moves up with the scroll
                    // offset; scrolling by 1 brings the centre row to y = 95.
                    iRowIndex = 1 - xInGameMenu.xSkillView.iScrollOffset;


                    // Center frame.
                    sCol1 = _BoolBasedColorChange(Color.White, sCol0, (xInGameMenu.xSkillView.iSelectedTree == 1 && xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree));
                    // With no scroll, iRowIndex is 1 and the centre row is at 95 + 65 = 160. Its
                    // base of 95 is 2 pixels lower than the first row's 93.
                    fY = 95 + iRowIndex * 65; // Moving down
                    // This frame is nudged 7 pixels left and 4 up from the shared anchor, while
                    // its title below still uses the unshifted anchor.
                    spriteBatch.Draw(InGameMenu.txSkills_Frame_SupportDefensive, new Vector2(309 + fX1 - 7, fY - 4 + 47 + 6), null, sCol1 * fAlpha, 0.0f, new Vector2(0, InGameMenu.txSkills_Frame_SupportDefensive.Height), fScale, SpriteEffects.None, 0);
                    // The title offset is (99, -62) from the unshifted anchor.
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_UtilityDefensiveTitle, new Vector2(309 + fX1, fY + 47 + 6) + new Vector2(99, -62), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_UtilityDefensiveTitle), 1.0f, SpriteEffects.None, 0);

                    enSpell = SpellCodex.SpellTypes._Magic_Support_Blink;
                    // Blink takes the first slot.
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(342 + fX1, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell) ? sCol1 : sCol0, fScale, enSpell);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(342 + fX1, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    enSpell = SpellCodex.SpellTypes._Magic_Support_Focus;
                    // Focus takes the second slot.
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(392 + fX1, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell) ? sCol1 : sCol0, fScale, enSpell);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(392 + fX1, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    enSpell = SpellCodex.SpellTypes._Magic_Support_Barrier;
                    // Barrier takes the third slot.
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(442 + fX1, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell) ? sCol1 : sCol0, fScale, enSpell);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(442 + fX1, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }
                    // The third row is two rows down: no scroll gives 95 + 130 = 225, and scroll 1
                    // gives 160.
                    iRowIndex = 2 - xInGameMenu.xSkillView.iScrollOffset;


                    // Bottom left frame.
                    sCol1 = _BoolBasedColorChange(Color.White, sCol0, (xInGameMenu.xSkillView.iSelectedTree == 2 && xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree));
                    fY = 95 + iRowIndex * 65; // Moving down
                    // This frame is shifted 3 pixels left and 1 up from the anchor.
                    spriteBatch.Draw(InGameMenu.txSkills_Frame_SupportBuffs, new Vector2(309 + fX1 - 3, fY - 1 + 47 + 6), null, sCol1 * fAlpha, 0.0f, new Vector2(0, InGameMenu.txSkills_Frame_SupportBuffs.Height), fScale, SpriteEffects.None, 0);
                    // The title offset is (102, -62).
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_UtilityBuffsTitle, new Vector2(309 + fX1, fY + 47 + 6) + new Vector2(102, -62), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txInGameMenu_Skills_UtilityBuffsTitle), 1.0f, SpriteEffects.None, 0);

                    enSpell = SpellCodex.SpellTypes._Magic_Support_BuffATK;
                    // The attack buff takes the first slot.
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(342 + fX1, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell) ? sCol1 : sCol0, fScale, enSpell);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(342 + fX1, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    enSpell = SpellCodex.SpellTypes._Magic_Support_BuffSPD;
                    // The speed buff takes the second slot.
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(392 + fX1, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell) ? sCol1 : sCol0, fScale, enSpell);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(392 + fX1, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }

                    enSpell = SpellCodex.SpellTypes._Magic_Support_BuffDEF;
                    // The defence buff takes the third slot and is the last support icon.
                    _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(442 + fX1, fY), (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell) ? sCol1 : sCol0, fScale, enSpell);
                    if (xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell && xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Shine, new Vector2(442 + fX1, fY) + new Vector2(16, 15), null, Color.White * fHighlight, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                    }
                }
                else if (xInGameMenu.xSkillView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.GeneralTalents)
                {
                    // fX and fYdiff stay 0 and only feed the box position, so the box centre is
                    // (429, fY).
                    float fX = 0, fY = 0, fYdiff = 0;

                    // The general box is centred at y = 171; the melee and magic boxes use 177 and
                    // 178.
                    fY = 171;

                    // The talent boxes are centred using the size of the general box, even for the
                    // melee and magic boxes.
                    spriteBatch.Draw(InGameMenu.txSkills_Talents_BoxGeneral, new Vector2(429 + fX, fY + fYdiff), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_Talents_BoxGeneral), fScale, SpriteEffects.None, 0);
                    // The last argument lights the grid only when focus is at tree level or
                    // deeper.
                    _InGameMenu_RenderSkills_RenderTalents(xInGameMenu.xSkillView.lenGeneralTalentDisplayOrder, InGameMenu.SkillView.CategorySorting.GeneralTalents, xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree, fAlpha, fScale);
                }
                else if (xInGameMenu.xSkillView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.MeleeTalents)
                {
                    // Same zero offsets as the general branch.
                    float fX = 0, fY = 0, fYdiff = 0;
                    // The melee box centre is at y = 177.
                    fY = 177;

                    // sCol1 here is still the main window tint chosen above, white at Tree or
                    // deeper and gray otherwise, so the box dims together with the window.
                    spriteBatch.Draw(InGameMenu.txSkills_Talents_BoxMelee, new Vector2(429 + fX, fY + fYdiff), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_Talents_BoxGeneral), fScale, SpriteEffects.None, 0);
                    // The melee display order list decides which talents fill the grid; the grid
                    // lights up only at Tree or deeper.
                    _InGameMenu_RenderSkills_RenderTalents(xInGameMenu.xSkillView.lenMeleeTalentDisplayOrder, InGameMenu.SkillView.CategorySorting.MeleeTalents, xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree, fAlpha, fScale);
                }
                else if (xInGameMenu.xSkillView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.MagicTalents)
                {
                    // Same zero offsets as the other talent branches.
                    float fX = 0, fY = 0, fYdiff = 0;

                    // The magic box centre is at y = 178.
                    fY = 178;

                    // Same centring on the general box size, and the same window tint.
                    spriteBatch.Draw(InGameMenu.txSkills_Talents_BoxMagic, new Vector2(429 + fX, fY + fYdiff), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txSkills_Talents_BoxGeneral), fScale, SpriteEffects.None, 0);
                    // Magic talents use their own display order with the same focus rule.
                    _InGameMenu_RenderSkills_RenderTalents(xInGameMenu.xSkillView.lenMagicTalentDisplayOrder, InGameMenu.SkillView.CategorySorting.MagicTalents, xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree, fAlpha, fScale);
                }
                // Closes the stencil opened before the category branches. All branches share this
                // one call, so a category that matches no branch still leaves the stencil
                // balanced.
                _RenderMaster_EndStencil();
            }
            else
            {
                // The detail view's clip rectangle is wider and taller than the tree view's and
                // starts 20 pixels lower, at y = 75.
                _RenderMaster_BeginStencil(new Rectangle(246, 75, 400, 257));

                // Local alias for the selected spell, used by the font, name and description code;
                // the tier and picture code below read xSelectedSpell directly.
                SpellDescription xDescription = xInGameMenu.xSkillView.xSelectedSpell;

                // Reg7 is the default body font for the description and tier boxes.
                SpriteFont xFont = FontManager.GetFont(FontManager.FontType.Reg7);
                // When the spell has a flavour translation, the category font for long
                // descriptions replaces the default; the wrapped text is measured with the chosen
                // font, so the box heights follow it.
                if (CAS.TranslationExists("Spells", xDescription.sFlavorLibraryHandle))
                {
                    xFont = FontManager.GetFontByCategory("LongDescription", FontManager.FontType.Reg7);
                }

                // Text is wrapped to 220 pixels, which fits inside the 235-pixel textbox middle
                // piece.
                string sLine = Utility.String_CutToSize(xDescription.sDetailedDescription, 220, xFont);

                // The scroll track background sits at (571, 79), drawn with sCol1, which still
                // holds the main window tint.
                spriteBatch.Draw(InGameMenu.txMainContentScroll_BackgroundLong, new Vector2(571, 79), null, sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                // iSize is the wrapped description's pixel height, truncated to an int. It sizes
                // the first textbox and seeds the tier loop's fY.
                int iSize = (int)xFont.MeasureString(sLine).Y;

                // iLolspot is a local copy of the content height, used only for the thumb scale.
                int iLolspot = xInGameMenu.xSkillView.iLolHeight;
                // This is the thumb scale: the 225-pixel track over the total content height
                // iLolHeight. With a height of 450, fHow is 0.5, so the thumb is about 127 pixels
                // tall and moves half as far as the content scrolls. A zero height would make this
                // divide by zero.
                float fHow = 225 / (float)iLolspot;
                // fPix, the length of the thumb's middle piece, is 255 scaled by fHow. At a
                // content height of 255 the scale is 225 / 255, about 0.88, so the middle piece is
                // 225 pixels long.
                float fPix = fHow * 255;
                // fCom moves the thumb by the same ratio as the content: a content offset of 100
                // with fHow 0.5 moves the thumb 50 pixels.
                float fCom = fHow * xInGameMenu.xSkillView.iScrollOffsetDetailContent;

                // The scrollbar is built from a top cap, a middle stretched to fPix by the source
                // rectangle, and a bottom cap placed right under the middle, so all three must
                // share the same fCom offset.
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 79 + 8 + fCom), null, sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                // The middle piece starts 2 pixels below the top cap. Its source rectangle is 9
                // pixels wide and fPix tall, so at scale 1 its drawn height equals fPix.
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 79 + 10 + fCom), new Rectangle(0, 0, 9, (int)fPix), sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                // The bottom cap goes at 89 + (int)fPix + fCom, directly under the stretched
                // middle piece.
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 79 + 10 + (int)fPix + fCom), null, sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);

                // Everything in the detail view is shifted up by the scroll offset; drawing inside
                // the stencil clips the parts scrolled out of the window.
                float fYPosShizz = -xInGameMenu.xSkillView.iScrollOffsetDetailContent;

                // The name bar at (286, 79) moves with the scroll, like everything drawn after it.
                spriteBatch.Draw(InGameMenu.txJournal_Enemycontent_Namebar, new Vector2(286, 79 + fYPosShizz), null, sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);

                // Bold8Spacing1 is the default font for the spell name.
                SpriteFont xFontSum = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                // When a translated name exists, the name font comes from the "SmallTitle"
                // category instead, with the default passed as the second argument.
                if (CAS.TranslationExists("Spells", xDescription.sNameLibraryHandle))
                {
                    xFontSum = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                }
                // The name is centred on (424, 91): its origin is half its measured size passed
                // through Vector2_ToInts. The outline is black at 40 percent.
                _RenderMaster_RenderTextWithOutline(xFontSum, xDescription.sFullName, new Vector2(424, 91 + fYPosShizz), Utility.Vector2_ToInts(xFontSum.MeasureString(xDescription.sFullName) / 2), fScale, sCol1 * fAlpha, Color.Black * 0.4f, false);

                // The top cap sits 6 pixels above the middle piece at 190, so the box starts at y
                // = 184 before scrolling.
                spriteBatch.Draw(InGameMenu.txSkills_Details_TextboxTop, new Vector2(307, 184) + new Vector2(0, fYPosShizz), null, sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                // The middle piece is stretched to the measured height of the wrapped description,
                // and the bottom cap is placed right under it at 190 + iSize.
                spriteBatch.Draw(InGameMenu.txSkills_Details_TextboxMid, new Vector2(307, 190) + new Vector2(0, fYPosShizz), new Rectangle(0, 0, 235, iSize), sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                // With a description 40 pixels tall, the bottom cap lands at y = 230.
                spriteBatch.Draw(InGameMenu.txSkills_Details_TextboxBot, new Vector2(307, 190 + iSize) + new Vector2(0, fYPosShizz), null, sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);

                // The TextBatch is built from the wrapped lines in white; the menu tint sCol1 and
                // fAlpha are not passed to it.
                TextBatch xBatch = new TextBatch(xFont, sLine, Color.White);
                // The text starts at x = 314, 7 pixels inside the box's left edge at 307, and at y
                // = 190, the top of the stretched middle piece.
                xBatch.Render(this.spriteBatch, new Vector2(314, 190) + new Vector2(0, fYPosShizz), 1.0f, TextBatch.TextAlignment.TopLeft, fScale);

                // Tier boxes stack under the main description. Each one adds 13 pixels of gap,
                // then 26 plus the text height, so fY always marks the bottom of the box drawn
                // last.
                float fY = 190 + iSize;
                // Boxes are drawn one per tier description, in list order; an empty list leaves
                // only the main box.
                for (int iPos = 0; iPos < xInGameMenu.xSkillView.xSelectedSpell.lxTierDescriptions.Count; iPos++)
                {
                    fY += 13;
                    Texture2D txTag = InGameMenu.txSkills_Details_ChargeFinal;
                    // The tier's icon value picks the tag texture for that box.
                    if (xInGameMenu.xSkillView.xSelectedSpell.lxTierDescriptions[iPos].enIcon == SpellDescription.TierDescription.Icon.Bronze)
                    {
                        txTag = InGameMenu.txSkills_Details_ChargeBronze;
                    }
                    else if (xInGameMenu.xSkillView.xSelectedSpell.lxTierDescriptions[iPos].enIcon == SpellDescription.TierDescription.Icon.Silver)
                    {
                        txTag = InGameMenu.txSkills_Details_ChargeSilver;
                    }
                    else if (xInGameMenu.xSkillView.xSelectedSpell.lxTierDescriptions[iPos].enIcon == SpellDescription.TierDescription.Icon.Gold)
                    {
                        txTag = InGameMenu.txSkills_Details_ChargeGold;
                    }
                    else
                    {
                        // Tier entries whose icon is none of Bronze, Silver or Gold are skipped
                        // entirely; they still add their 13-pixel gap, because fY is advanced
                        // before this check.
                        continue;
                    }

                    // sLine and iSize are reused, so after the loop they hold the last tier's text
                    // and height rather than the main description's.
                    sLine = Utility.String_CutToSize(xInGameMenu.xSkillView.xSelectedSpell.lxTierDescriptions[iPos].sDescription, 220, xFont);
                    // Height of the wrapped tier text, which stretches this tier's box.
                    iSize = (int)xFont.MeasureString(sLine).Y;

                    // Tier boxes use the same top, middle and bottom pieces, at the same x = 307,
                    // as the main description box.
                    spriteBatch.Draw(InGameMenu.txSkills_Details_TextboxTop, new Vector2(307, fY) + new Vector2(0, fYPosShizz), null, sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                    // The middle piece is stretched by the source-rectangle height (text height
                    // plus 20) to make room for the tier tag above the text; the bottom cap at fY
                    // + 26 + iSize closes it exactly.
                    spriteBatch.Draw(InGameMenu.txSkills_Details_TextboxMid, new Vector2(307, fY + 6) + new Vector2(0, fYPosShizz), new Rectangle(0, 0, 235, iSize + 20), sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                    spriteBatch.Draw(InGameMenu.txSkills_Details_TextboxBot, new Vector2(307, fY + 26 + iSize) + new Vector2(0, fYPosShizz), null, sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);

                    // The tag is centred at x = 424, 10 pixels below the box top, inside the 20
                    // extra pixels of the middle piece.
                    spriteBatch.Draw(txTag, new Vector2(424, fY + 10) + new Vector2(0, fYPosShizz), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(txTag.Bounds.Center), fScale, SpriteEffects.None, 0);

                    // A new TextBatch for the tier text, again white and without the menu tint.
                    xBatch = new TextBatch(xFont, sLine, Color.White);
                    // The tier text starts 20 pixels below the box top, under the tag.
                    xBatch.Render(this.spriteBatch, new Vector2(314, fY + 20) + new Vector2(0, fYPosShizz), 1.0f, TextBatch.TextAlignment.TopLeft, fScale);
                    // For example, a main description 40 pixels tall gives fY = 230. The first
                    // tier adds 13 to reach 243, and tier text 24 pixels tall closes its box at
                    // 243 + 26 + 24 = 293.
                    fY = fY + 26 + iSize;
                }


                // Spells with an empty picture name show only the frame; a texture the queue
                // cannot return yet is skipped for this frame.
                if (xInGameMenu.xSkillView.xSelectedSpell.sPictureName != "")
                {
                    // The picture path is the folder "GUI/InGameMenu/Skills/Skillpics/" plus the
                    // spell's picture name, loaded through the menu's content queue.
                    Texture2D txSource = InGameMenu.xQueueContent.GetTextureOrLoad("GUI/InGameMenu/Skills/Skillpics/" + xInGameMenu.xSkillView.xSelectedSpell.sPictureName);
                    // A null result is skipped, and the frame below is still drawn without its
                    // picture.
                    if (txSource != null)
                    {
                        // The picture's top-left corner sits 4 pixels right of and below the
                        // frame's corner at (334, 104).
                        spriteBatch.Draw(txSource, new Vector2(338, 108) + new Vector2(0, fYPosShizz), null, sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                    }
                }

                // The frame is drawn after the picture so it overlaps the picture's edges.
                spriteBatch.Draw(InGameMenu.txSkills_Details_PictureFrame, new Vector2(334, 104) + new Vector2(0, fYPosShizz), null, sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                // Closes the detail stencil; the left panel drawing that follows is outside the
                // clip area.
                _RenderMaster_EndStencil();

                // In the detail view the left panel shows the summary title. These assignments run
                // after the category-level ones at the top, so they take effect in the same frame.
                xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_SummaryTitle";
                xInGameMenu.sLeftInfoTextID = "";

                // Tags are 16 pixels apart and the block is centred vertically on y = 261; three
                // tags give a height of 48 and start at y = 237.
                float fDescHeight = 16 * xInGameMenu.xSkillView.xSelectedSpell.lenDescriptionTags.Count;
                // The tag block's left edge is x = 90, and its top is half the block height above
                // y = 261.
                Vector2 xDescriptionPos = Utility.Vector2_ToInts(new Vector2(90, 261 - fDescHeight / 2));
                // The tag shadow sits under the last tag, so it is drawn only when at least one
                // tag exists.
                if (xInGameMenu.xSkillView.xSelectedSpell.lenDescriptionTags.Count > 0)
                {
                    // With n tags, the shadow sits at a y offset of 16n - 1, one pixel above where
                    // another tag would start.
                    spriteBatch.Draw(InGameMenu.txSkills_Skillinfo_TagShadow, xDescriptionPos + new Vector2(0, fDescHeight - 1), null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                }
                for (int iDescPos = 0; iDescPos < xInGameMenu.xSkillView.xSelectedSpell.lenDescriptionTags.Count; iDescPos++)
                {
                    // Each tag goes 16 pixels below the previous one, matching the 16 per tag
                    // counted in fDescHeight.
                    _InGameMenu_RenderSkills_RenderSkillTag(xDescriptionPos + new Vector2(0, 16 * iDescPos), fAlpha, fScale, xInGameMenu.xSkillView.xSelectedSpell.lenDescriptionTags[iDescPos]);
                }

                // The cost label comes from the "Menus" library under the key
                // "InGameMenu_Skills_Cost".
                string sCostText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_Cost");

                Texture2D txCostFrame = InGameMenu.txSkills_Skillinfo_CostSilver;
                // The cost frame turns gold once the skill reaches the Final level or above; below
                // that it stays silver.
                if (iSkillLevel >= (int)SpellDescription.SkillLevel.Final)
                {
                    txCostFrame = InGameMenu.txSkills_Skillinfo_CostGold;
                }
                // The cost frame is drawn at (132, 309) in plain white with fAlpha, whatever the
                // focus.
                spriteBatch.Draw(txCostFrame, new Vector2(132, 309), null, Color.White * fAlpha, 0.0f, Utility.PointToVector2(txCostFrame), fScale, SpriteEffects.None, 0);
                // The label is centred on (126, 310), 6 pixels left of and 1 below the frame's
                // anchor, in white with a dark brown outline scaled by fAlpha.
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sCostText, new Vector2(126, 310), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sCostText) / 2), fScale, Color.White * fAlpha, new Color(57, 17, 3) * fAlpha * 1.0f, false);
            }

            // The point counter box is dimmed only when focus is above the category level.
            if (xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Category)
            {
                // At Category or deeper the point box is untinted.
                sCol1 = Color.White;
            }
            else
            {
                // The box dims only above Category level.
                sCol1 = sCol0;
            }

            // The point box has its top-left corner at (195, 180).
            spriteBatch.Draw(InGameMenu.txSkills_SkillpointBox, new Vector2(195, 180), null, sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
            // The silver skill point count goes at (230, 206), drawn with the silver digit
            // textures.
            _RenderMaster_RenderArbitraryTextureNumbers(new Vector2(230, 206), xLocalPlayer.xViewStats.iSkillPointsSilver, InGameMenu.atxSilverPointNumbers, 1, sCol1, fAlpha, fScale);
            // Gold skill points go 21 pixels lower, with the gold digits.
            _RenderMaster_RenderArbitraryTextureNumbers(new Vector2(230, 227), xLocalPlayer.xViewStats.iSkillPointsGold, InGameMenu.atxGoldPointNumbers, 1, sCol1, fAlpha, fScale);
            // Talent points go at (234, 255), with the talent digits.
            _RenderMaster_RenderArbitraryTextureNumbers(new Vector2(234, 255), xLocalPlayer.xViewStats.iTalentPoints, InGameMenu.atxTalentPointNumbers, 1, sCol1, fAlpha, fScale);

            // The point icons take turns on a 160-frame cycle split into four 40-frame windows:
            // silver in 0-39, gold in 40-79, talent in 80-119, and none in 120-159. For example,
            // at frame 1000, 1000 % 160 = 40, so the gold window starts and iInternalFrame is 0.
            int iFrameFade = iTrueFrameUpdates % 160;
            // The position inside the current 40-frame window picks the animation frame;
            // iInternalFrame / 4 gives sheet frames 0 to 9, and only 0 to 7 are drawn, so each
            // icon plays eight frames and then holds for eight frames.
            int iInternalFrame = iFrameFade % 40;

            // The point animations are drawn only at full scale, so they stay hidden while the
            // menu scales in or out.
            if (fScale == 1)
            {
                // Silver uses the 0 to 39 window, and only when the player has at least one silver
                // point; with none, the window passes with no icon.
                if (iFrameFade < 40 && xLocalPlayer.xViewStats.iSkillPointsSilver > 0)
                {
                    // Silver sheet frames are 21 by 30 pixels.
                    int iWidth = 21;
                    int iHeight = 30;
                    // Each sheet frame lasts four game frames; at iInternalFrame 37, 37 / 4 = 9,
                    // which is past the eighth frame, so nothing is drawn.
                    int iFrame = iInternalFrame / 4;
                    // iFrame reaches at most 9, since iInternalFrame stays below 40; frames 8 and
                    // 9 are the hold.
                    if (iFrame < 8)
                    {
                        // The source rectangle steps across a horizontal strip of 21-pixel-wide
                        // frames; frame 3 starts at x = 63.
                        spriteBatch.Draw(InGameMenu.txSkills_Animation_SilverPoint, new Vector2(214, 195), new Rectangle(iWidth * iFrame, 0, iWidth, iHeight), sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                    }
                }
                else if (iFrameFade >= 40 && iFrameFade < 80 && xLocalPlayer.xViewStats.iSkillPointsGold > 0)
                {
                    // Gold sheet frames are 21 by 29 pixels and are drawn at (211, 217).
                    int iWidth = 21;
                    int iHeight = 29;
                    int iFrame = iInternalFrame / 4;
                    // Same eight-frame limit as silver.
                    if (iFrame < 8)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_Animation_GoldPoint, new Vector2(211, 217), new Rectangle(iWidth * iFrame, 0, iWidth, iHeight), sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                    }
                }
                else if (iFrameFade >= 80 && iFrameFade < 120 && xLocalPlayer.xViewStats.iTalentPoints > 0)
                {
                    // Talent sheet frames are 26 by 27 pixels, wider than the point icons, and are
                    // drawn at (212, 245).
                    int iWidth = 26;
                    int iHeight = 27;
                    int iFrame = iInternalFrame / 4;
                    // Same eight-frame limit.
                    if (iFrame < 8)
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_Animation_TalentPoint, new Vector2(212, 245), new Rectangle(iWidth * iFrame, 0, iWidth, iHeight), sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                    }
                }
            }

            // Tint for the item information window: white at Tree or deeper.
            if (xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Tree)
            {
                sCol1 = Color.White;
            }
            else
            {
                // Gray above Tree level.
                sCol1 = sCol0;
            }

            // The item information window, the popups and the left panel updates below are all
            // skipped in the detail view.
            if (xInGameMenu.xSkillView.bInDetailsHehe == false)
            {
                // The window is centred at (413, 306), below the main content window centred at
                // (413, 203).
                spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(413, 306), null, sCol1 * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txWindow_ItemInformation.Bounds.Center), fScale, SpriteEffects.None, 0);
                // The spell details renderer gets the same tint, so it dims together with the
                // window.
                _InGameMenu_RenderSpellDetails(fScale, fAlpha, sCol1, xInGameMenu.xSkillView.xSelectedSpell);


                // A negative popup variant means no popup is open. Variants 0 to 4 pick between
                // the option list, the more-info popup, the upgrade popup, the refund popup and
                // the refund option.
                if (xInGameMenu.xSkillView.xPopup.iPopupVariant >= 0)
                {
                    // xPos receives the popup anchor; the vectors below are base points for the
                    // magic cases.
                    Vector2 xPos = Vector2.Zero;
                    // The Fire anchor is (374, 139). The Fire cases add 0, 48 and 96, matching the
                    // 48-pixel icon spacing.
                    Vector2 xPosFire = new Vector2(374, 139);
                    // The Ice anchor is 87 pixels below Fire, at (374, 226); the Earth and Wind
                    // cases use it.
                    Vector2 xPosIce = xPosFire + new Vector2(0, 87);
                    // The air anchor is offset from the fire anchor by 570 and 306 pixels.
                    Vector2 xPosAir = xPosFire + new Vector2(570, 306);

                    // This is the fallback anchor for any spell type not listed in the switch
                    // below.
                    xPos = new Vector2(498, 244);

                    // Skill selection
                    switch (xInGameMenu.xSkillView.xSelectedSpell.enSpellType)
                    {
                        // Melee
                        case SpellCodex.SpellTypes._Skill_OneHanded_Stinger: { xPos = new Vector2(395, 138); break; }
                        // One-handed anchors sit at y = 138 and step 52 pixels like the icons;
                        // Quick Counter uses x = 465.
                        case SpellCodex.SpellTypes._Skill_OneHanded_MillionStabs: { xPos = new Vector2(447, 138); break; }
                        case SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash: { xPos = new Vector2(499, 138); break; }
                        case SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone: { xPos = new Vector2(551, 138); break; }
                        case SpellCodex.SpellTypes._Skill_OneHanded_QuickCounter: { xPos = new Vector2(465, 138); break; }
                        // Two-handed anchors sit at y = 224, 86 below the one-handed ones.
                        case SpellCodex.SpellTypes._Skill_TwoHanded_Overhead: { xPos = new Vector2(395, 224); break; }
                        case SpellCodex.SpellTypes._Skill_TwoHanded_Spin: { xPos = new Vector2(447, 224); break; }
                        case SpellCodex.SpellTypes._Skill_TwoHanded_Throw: { xPos = new Vector2(499, 224); break; }
                        case SpellCodex.SpellTypes._Skill_TwoHanded_Smash: { xPos = new Vector2(551, 224); break; }
                        case SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode: { xPos = new Vector2(465, 224); break; }
                        // Magic
                        // Fire
                        case SpellCodex.SpellTypes._Magic_Fire_Fireball: { xPos = xPosFire + new Vector2(0, 0); break; }
                        // The Fire anchors are Fireball (374, 139), Meteor (422, 139) and
                        // Flamethrower (470, 139).
                        case SpellCodex.SpellTypes._Magic_Fire_Meteor: { xPos = xPosFire + new Vector2(48, 0); break; }
                        case SpellCodex.SpellTypes._Magic_Fire_Flamethrower: { xPos = xPosFire + new Vector2(96, 0); break; }
                        // Ice
                        case SpellCodex.SpellTypes._Magic_Ice_IceSpikes: { xPos = xPosFire + new Vector2(152, 0); break; }
                        // Ice anchors are taken from xPosFire at +152, +200 and +110, so Ice
                        // Nova's anchor is (574, 139).
                        case SpellCodex.SpellTypes._Magic_Ice_IceNova: { xPos = xPosFire + new Vector2(200, 0); break; }
                        case SpellCodex.SpellTypes._Magic_Ice_FrostyFriend: { xPos = xPosFire + new Vector2(110, 0); break; }
                        // Earth
                        case SpellCodex.SpellTypes._Magic_Earth_EarthSpike: { xPos = xPosIce + new Vector2(0, 0); break; }
                        // Earth anchors use xPosIce with +0, +48 and +96.
                        case SpellCodex.SpellTypes._Magic_Earth_SummonPlant: { xPos = xPosIce + new Vector2(48, 0); break; }
                        case SpellCodex.SpellTypes._Magic_Earth_InsectSwarm: { xPos = xPosIce + new Vector2(96, 0); break; }
                        // Wind
                        case SpellCodex.SpellTypes._Magic_Wind_ChainLightning: { xPos = xPosIce + new Vector2(152, 0); break; }
                        // Wind anchors use xPosIce with +152, +200 and +110.
                        case SpellCodex.SpellTypes._Magic_Wind_SummonCloud: { xPos = xPosIce + new Vector2(200, 0); break; }
                        case SpellCodex.SpellTypes._Magic_Wind_StaticTouch: { xPos = xPosIce + new Vector2(110, 0); break; }
                        // Wind Slice is the only case that reads xPosAir, which is (944, 445).
                        case SpellCodex.SpellTypes._Magic_Wind_WindSlice: { xPos = xPosAir + new Vector2(0, 0); break; }
                        // Support
                        // Offensive
                        case SpellCodex.SpellTypes._Magic_Support_DeathMark: { xPos = new Vector2(445, 111); break; }
                        // Offensive support anchors sit at y = 111, with x stepping by 50 like the
                        // icons.
                        case SpellCodex.SpellTypes._Magic_Support_Stasis: { xPos = new Vector2(495, 111); break; }
                        case SpellCodex.SpellTypes._Magic_Support_Taunt: { xPos = new Vector2(545, 111); break; }
                        // Defense
                        case SpellCodex.SpellTypes._Magic_Support_Blink: { xPos = new Vector2(445, 111 + 65); break; }
                        // Defensive row anchors are 65 pixels lower, at y = 176.
                        case SpellCodex.SpellTypes._Magic_Support_Focus: { xPos = new Vector2(495, 111 + 65); break; }
                        case SpellCodex.SpellTypes._Magic_Support_Barrier: { xPos = new Vector2(545, 111 + 65); break; }
                        // Buff
                        case SpellCodex.SpellTypes._Magic_Support_BuffATK: { xPos = new Vector2(445, 111 + 65 + 65); break; }
                        // Buff row anchors sit at y = 241.
                        case SpellCodex.SpellTypes._Magic_Support_BuffSPD: { xPos = new Vector2(495, 111 + 65 + 65); break; }
                        // Support anchors ignore iScrollOffset; only the magic category adjusts
                        // for scroll below.
                        case SpellCodex.SpellTypes._Magic_Support_BuffDEF: { xPos = new Vector2(545, 111 + 65 + 65); break; }
                    }

                    // The scroll correction applies only to the MagicSkills category.
                    if (xInGameMenu.xSkillView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.MagicSkills)
                    {
                        // Magic trees scroll in steps of iSide (86 pixels), so the popup anchor
                        // moves up by the same amount to stay beside the icon.
                        xPos.Y = xPos.Y - iSide * xInGameMenu.xSkillView.iScrollOffset;
                    }

                    // Talent categories ignore the switch result above and take their position
                    // from the grid, so this block must run after the switch.
                    if (xInGameMenu.xSkillView.enSelectedCategory >= InGameMenu.SkillView.CategorySorting.GeneralTalents)
                    {
                        // Melee and magic talent grids are 5 columns wide.
                        int iRowLength = 5;
                        if (xInGameMenu.xSkillView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.GeneralTalents)
                        {
                            // The general talent grid is 7 columns wide.
                            iRowLength = 7;
                        }

                        // Base anchor before the column and side adjustments.
                        int iSX = 323;
                        // Rows are counted down from y = 144.
                        int iSY = 144;

                        // Column spacing for the melee and magic talents.
                        int iSpc = 53;
                        if (xInGameMenu.xSkillView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.GeneralTalents)
                        {
                            // General talent columns are 38 pixels apart.
                            iSpc = 38;
                            // The general grid starts 8 pixels further left, at 315.
                            iSX -= 8;
                        }

                        // The popup is placed to the right of the talent cell, but for the last
                        // column of a row it flips to the left so it stays inside the window. For
                        // example, with 7 columns, position 13 gives 13 % 7 = 6 >= 6, so it goes
                        // to the left.
                        if (xInGameMenu.xSkillView.iInTreePosition % iRowLength >= iRowLength - 1)
                        {
                            // Left placement: 68 pixels back from the base.
                            iSX -= 53 + 15;
                        }
                        else
                        {
                            // Right placement: 70 pixels on from the base. For general index 3, 3
                            // % 7 = 3, so iSX = 315 + 70 = 385 and the anchor is (385 + 38 * 3,
                            // 144) = (499, 144).
                            iSX += 53 + 17;
                        }

                        // The grid cell comes from the in-tree index: column = index % row length,
                        // row = index / row length, with 51 pixels per row. For example, melee
                        // index 7 gives column 2 and row 1, so x = 323 + 70 + 106 = 499 and y =
                        // 195.
                        xPos = new Vector2(iSX + iSpc * (xInGameMenu.xSkillView.iInTreePosition % iRowLength), iSY + 51 * (xInGameMenu.xSkillView.iInTreePosition / iRowLength));
                    }

                    // Variant 0 is the option list built from lxOptionsToShow.
                    if (xInGameMenu.xSkillView.xPopup.iPopupVariant == 0)
                    {
                        // lxOptionsToShow is copied to an array on each frame for this call;
                        // iPopupFade and iPopupPosition are passed through unchanged.
                        _InGameMenu_RenderPopupA(xPos, fScale, fAlpha, xInGameMenu.xSkillView.xPopup.iPopupFade, xInGameMenu.xSkillView.xPopup.iPopupPosition, xInGameMenu.xSkillView.xPopup.lxOptionsToShow.ToArray());
                    }
                    else if (xInGameMenu.xSkillView.xPopup.iPopupVariant == 1)
                    {
                        // Variant 1 passes two options: the default Options value and MoreInfo.
                        _InGameMenu_RenderPopupA(xPos, fScale, fAlpha, xInGameMenu.xSkillView.xPopup.iPopupFade, xInGameMenu.xSkillView.xPopup.iPopupPosition, default(InGameMenu.PopupA.Options), InGameMenu.PopupA.Options.MoreInfo);
                    }
                    else if (xInGameMenu.xSkillView.xPopup.iPopupVariant == 2)
                    {
                        // Variant 2 draws the upgrade popup with a fixed last argument of 3.
                        _InGameMenu_RenderPopupUpgrade(xPos, fScale, fAlpha, xInGameMenu.xSkillView.xPopup.iPopupFade, xInGameMenu.xSkillView.xPopup.iPopupPosition, 3);
                    }
                    else if (xInGameMenu.xSkillView.xPopup.iPopupVariant == 3)
                    {
                        // Variant 3 draws the refund popup with no option list.
                        _InGameMenu_RenderPopupRefund(xPos, fScale, fAlpha, xInGameMenu.xSkillView.xPopup.iPopupFade, xInGameMenu.xSkillView.xPopup.iPopupPosition);
                    }
                    else if (xInGameMenu.xSkillView.xPopup.iPopupVariant == 4)
                    {
                        // Variant 4 matches variant 1 with Refund in place of MoreInfo. A variant
                        // above 4 draws no popup here.
                        _InGameMenu_RenderPopupA(xPos, fScale, fAlpha, xInGameMenu.xSkillView.xPopup.iPopupFade, xInGameMenu.xSkillView.xPopup.iPopupPosition, default(InGameMenu.PopupA.Options), InGameMenu.PopupA.Options.Refund);
                    }
                }


                // Location text here.
                if (xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.InTree)
                {
                    // Talents show a skill-up preview in the left panel, titled 'acquire' at the
                    // Std level and 'upgrade preview' otherwise, with the talent cost frame. Other
                    // spells show their summary only when bImplemented is set.
                    if (SpellCodex.IsTalent(xInGameMenu.xSkillView.xSelectedSpell.enSpellType))
                    {
                        // At the Std level the title asks to acquire the talent; any other level
                        // shows an upgrade preview.
                        if (iSkillLevel == (int)SpellDescription.SkillLevel.Std)
                        {
                            xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_AcquireSkillTitle";
                        }
                        else
                        {
                            xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_UpgradePreviewTitle";
                        }
                        // The override text comes from GetSkillupPreview for the local player at
                        // the current skill level.
                        xInGameMenu.sLeftInfoTextOverride = xInGameMenu.xSkillView.xSelectedSpell.GetSkillupPreview(xLocalPlayer, iSkillLevel);

                        // Same cost label key as in the detail view.
                        string sCostText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_Cost");

                        // Talents use the talent cost frame whatever their level.
                        Texture2D txCostFrame = InGameMenu.txSkills_Skillinfo_CostTalent;

                        // Drawn at (132, 309), like the skill cost frames.
                        spriteBatch.Draw(txCostFrame, new Vector2(132, 309), null, Color.White * fAlpha, 0.0f, Utility.PointToVector2(txCostFrame), fScale, SpriteEffects.None, 0);
                        // Centred on (126, 310) with the same dark brown outline.
                        _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sCostText, new Vector2(126, 310), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sCostText) / 2), fScale, Color.White * fAlpha, new Color(57, 17, 3) * fAlpha * 1.0f, false);
                    }
                    else if (xInGameMenu.xSkillView.xSelectedSpell.bImplemented == true)
                    {
                        // Implemented spells that are not talents show the summary title, as in
                        // the detail view.
                        xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_SummaryTitle";
                        xInGameMenu.sLeftInfoTextID = "";

                        // The tag block is built as in the detail view: 16 pixels per tag, centred
                        // on y = 261.
                        float fDescHeight = 16 * xInGameMenu.xSkillView.xSelectedSpell.lenDescriptionTags.Count;
                        Vector2 xDescriptionPos = Utility.Vector2_ToInts(new Vector2(90, 261 - fDescHeight / 2));

                        // The shadow is skipped when the spell has no tags.
                        if (xInGameMenu.xSkillView.xSelectedSpell.lenDescriptionTags.Count > 0)
                        {
                            spriteBatch.Draw(InGameMenu.txSkills_Skillinfo_TagShadow, xDescriptionPos + new Vector2(0, fDescHeight - 1), null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                        }
                        // Tags are stacked 16 pixels apart from the block's top.
                        for (int iPos = 0; iPos < xInGameMenu.xSkillView.xSelectedSpell.lenDescriptionTags.Count; iPos++)
                        {
                            _InGameMenu_RenderSkills_RenderSkillTag(xDescriptionPos + new Vector2(0, 16 * iPos), fAlpha, fScale, xInGameMenu.xSkillView.xSelectedSpell.lenDescriptionTags[iPos]);
                        }

                        string sCostText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_Cost");

                        // Silver cost frame below the Final level.
                        Texture2D txCostFrame = InGameMenu.txSkills_Skillinfo_CostSilver;
                        // At the Final level or above, the frame becomes gold.
                        if (iSkillLevel >= (int)SpellDescription.SkillLevel.Final)
                        {
                            txCostFrame = InGameMenu.txSkills_Skillinfo_CostGold;
                        }
                        // Same position and label as in the detail view.
                        spriteBatch.Draw(txCostFrame, new Vector2(132, 309), null, Color.White * fAlpha, 0.0f, Utility.PointToVector2(txCostFrame), fScale, SpriteEffects.None, 0);
                        _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sCostText, new Vector2(126, 310), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sCostText) / 2), fScale, Color.White * fAlpha, new Color(57, 17, 3) * fAlpha * 1.0f, false);
                    }
                }
            }

            // sColB1 is the bright header colour used when the category list has focus.
            Color sColB1 = new Color(239, 197, 158);
            // sColB0 is the darker header colour used when focus is elsewhere.
            Color sColB0 = new Color(126, 101, 71);
            // sCol is replaced in both branches below before it is used.
            Color sCol = Color.White;

            // The category box and its headers are bright only while the category list itself has
            // focus.
            if (xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.Category)
            {
                // The box is white and the headers bright only at exactly Category level.
                sCol1 = Color.White;
                sCol = sColB1;
            }
            else
            {
                // At any other level the box is gray and the headers dark.
                sCol1 = sCol0;
                sCol = sColB0;
            }

            // The category box's top-left corner is at (210, 79).
            spriteBatch.Draw(InGameMenu.txSkills_CategoryBox, new Vector2(210, 79), null, sCol1 * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);

            // The page title is looked up by key from the "Menus" library.
            string sTitle = MiscTextLibrary_GetText("Menus", "InGameMenu_SkillsTitle");
            // While a small-title category font is loaded, the English title text is used instead
            // of the localized one.
            if (FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
            {
                // English text for the same key.
                sTitle = MiscTextLibrary_GetText_English("Menus", "InGameMenu_SkillsTitle");
            }

            // Each header string comes from the key shown.
            string sSkillsDesc = MiscTextLibrary_GetText("Menus", "InGameMenu_Skills_CategoryTalents");
            string sTalentsDesc = MiscTextLibrary_GetText("Menus", "InGameMenu_Skills_CategoryPoints");

            // All three headers are centred on x = 241, with a black outline at half strength
            // scaled by fAlpha; the title goes at y = 89.
            _RenderMaster_RenderTextWithOutline(FontManager.Verdana8, sTitle, new Vector2(241, 89), Utility.Vector2_ToInts(FontManager.Verdana8.MeasureString(sTitle) / 2), fScale, sCol * fAlpha, Color.Black * 0.5f * fAlpha, false);
            // The first category header goes at y = 137, above the combat, magic and support rows.
            _RenderMaster_RenderTextWithOutline(FontManager.Verdana8, sSkillsDesc, new Vector2(241, 137), Utility.Vector2_ToInts( FontManager.Verdana8.MeasureString(sSkillsDesc) / 2), fScale, sCol * fAlpha, Color.Black * 0.5f * fAlpha, false);
            // The talents header turns bright again at any level from category down, so once
            // inside a tree it stays bright while the box and the skills header dim.
            if (xInGameMenu.xSkillView.enMenuLevel >= InGameMenu.SkillView.MenuLevel.Category)
            {
                sCol = sColB1;
            }
            // The second header goes at y = 193, above the three talent rows.
            _RenderMaster_RenderTextWithOutline(FontManager.Verdana8, sTalentsDesc, new Vector2(241, 193), Utility.Vector2_ToInts(FontManager.Verdana8.MeasureString(sTalentsDesc) / 2), fScale, sCol * fAlpha, Color.Black * 0.5f * fAlpha, false);

            // Render category list.
            float fRowX = 269;

            // Find the furthest length for padding.
            float fLongestPad = 0;
            // Each label's width is measured with Reg7 and the widest is kept.
            fLongestPad = (float)System.Math.Max(fLongestPad, FontManager.Reg7.MeasureString(MiscTextLibrary_GetText("Menus", "InGameMenu_Skills_CategoryCombat")).X);
            fLongestPad = (float)System.Math.Max(fLongestPad, FontManager.Reg7.MeasureString(MiscTextLibrary_GetText("Menus", "InGameMenu_Skills_CategoryMagic")).X);
            fLongestPad = (float)System.Math.Max(fLongestPad, FontManager.Reg7.MeasureString(MiscTextLibrary_GetText("Menus", "InGameMenu_Skills_CategorySupport")).X);
            // Only the four distinct labels are measured, since the talent rows reuse the combat
            // and magic labels.
            fLongestPad = (float)System.Math.Max(fLongestPad, FontManager.Reg7.MeasureString(MiscTextLibrary_GetText("Menus", "InGameMenu_Skills_CategoryGeneral")).X);
            // The label padding is the widest of the four category names, capped at 50 pixels, so
            // all rows share one right-aligned edge.
            fLongestPad = (float)System.Math.Min(fLongestPad, 50);

            // fRowRight is the shared edge passed to every row. With the 50-pixel cap reached it
            // is 269 - 50 - 1 = 218; a widest label of 40 gives 228.
            float fRowRight = fRowX - fLongestPad - 1;
            // yPos is the first row; the skill rows are 11 pixels apart at 100, 111 and 122.
            int yPos = 100;

            // Skills ==============

            _InGameMenu_RenderSkillCategorySelect(fScale, fAlpha, fRowRight, yPos, MiscTextLibrary_GetText("Menus", "InGameMenu_Skills_CategoryCombat"), InGameMenu.SkillView.CategorySorting.MeleeSkills, sCol1);
            // The magic skills row is at y = 111.
            _InGameMenu_RenderSkillCategorySelect(fScale, fAlpha, fRowRight, yPos + 11, MiscTextLibrary_GetText("Menus", "InGameMenu_Skills_CategoryMagic"), InGameMenu.SkillView.CategorySorting.MagicSkills, sCol1);
            // The support skills row is at y = 122.
            _InGameMenu_RenderSkillCategorySelect(fScale, fAlpha, fRowRight, yPos + 22, MiscTextLibrary_GetText("Menus", "InGameMenu_Skills_CategorySupport"), InGameMenu.SkillView.CategorySorting.SupportSkills, sCol1);


            // Talents ==============

            _InGameMenu_RenderSkillCategorySelect(fScale, fAlpha, fRowRight, yPos + 48, MiscTextLibrary_GetText("Menus", "InGameMenu_Skills_CategoryGeneral"), InGameMenu.SkillView.CategorySorting.GeneralTalents, sCol1);
            // The melee and magic talent rows reuse the combat and magic labels; only the category
            // value tells them apart.
            _InGameMenu_RenderSkillCategorySelect(fScale, fAlpha, fRowRight, yPos + 48 + 11, MiscTextLibrary_GetText("Menus", "InGameMenu_Skills_CategoryCombat"), InGameMenu.SkillView.CategorySorting.MeleeTalents, sCol1);
            // The talent rows start 48 pixels below yPos, at 148, 159 and 170.
            _InGameMenu_RenderSkillCategorySelect(fScale, fAlpha, fRowRight, yPos + 48 + 22, MiscTextLibrary_GetText("Menus", "InGameMenu_Skills_CategoryMagic"), InGameMenu.SkillView.CategorySorting.MagicTalents, sCol1);


            if (xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.Category)
            {
                // The box shine pulses with fPulseAlpha at 40 percent over the box tint.
                spriteBatch.Draw(InGameMenu.txSkills_CategoryBox_Shine, new Vector2(210, 79), null, sCol1 * fAlpha * xInGameMenu.fPulseAlpha * 0.4f, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
            }

            // The cycle and level popups are drawn last so they stay above the whole page.
            if (xInGameMenu.iEquippedCycle > 0)
            {
                // The cycle popup is drawn whenever iEquippedCycle is positive, and it takes only
                // fScale.
                _InGameMenu_RenderPopupCycle(fScale);
            }

            if (xInGameMenu.xSkillView.iChargeUnlocked > 0)
            {
                // The level popup is drawn whenever iChargeUnlocked is positive. It comes after
                // the cycle popup, so it lands on top when both show.
                _InGameMenu_RenderSkillLevelPopup(fScale);
            }
        }
        #endregion
    }
}
