/*
 * Draws a player character from layered sprites and drives its animation events. PreRender
 * composes weapon, shield, body, hair, hats, facegear and overlays, each in the order its
 * direction and flags select, into a 150x150 offscreen frame centred at (75,75). It then runs that
 * frame through the post-process chain of VFX links and copies the result to rt2dEndTarget. Render
 * and ReflectionRender draw the cached rt2dCurrentFrameFinal at the player's screen position,
 * adding overlay tint and glow passes. Update advances fPassedTicks, fires the active animation's
 * instructions whose criteria match, and ParseInstruction applies each event to this component or
 * the owning PlayerEntity. SwitchAnimation resets per-animation render state and fires interrupt
 * and start instructions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoG
{
    /// <summary>
    /// Render and animation component for a PlayerEntity. Its state is shared across the draw
    /// methods: Update and SwitchAnimation decide what the render passes draw, and PreRender must
    /// fill the frame targets before Render can show anything.
    /// </summary>
    public class PlayerRenderComponent : RenderComponent
    {
        /// <summary>
        /// The entity this component draws. Through its Owner the code reads equipment, view stats
        /// and ping, and ParseInstruction writes cancel flags, shield state, surface and position
        /// back into it.
        /// </summary>
        public PlayerEntity xOwnerObject;
        /// <summary>
        /// Animations keyed by animation id. iActiveAnimation must always be a key here, because
        /// most methods index this dictionary directly and would throw otherwise. SwitchAnimation
        /// silently ignores ids that are not present.
        /// </summary>
        public Dictionary<ushort, PlayerAnimation> dixAnimations = new Dictionary<ushort, PlayerAnimation>();
        /// <summary>
        /// Key into dixAnimations for the animation that Update advances and the render passes
        /// draw. Change it through SwitchAnimation so that cancel flags, ticks and instructions
        /// stay consistent.
        /// </summary>
        public ushort iActiveAnimation;
        /// <summary>
        /// Ticks since the active animation started. Update adds fAnimationTimeWarp to it each
        /// call. SwitchAnimation sets it to 0, GoToFrame and SwitchAnimation events overwrite it,
        /// FreezeFrame subtracts from it, and SkipFrameFractions adds to it.
        /// </summary>
        public float fPassedTicks;
        /// <summary>
        /// Glow settings for the body silhouette. Render draws rt2dCurrentFrameOpaquePlayerShape
        /// through the Glow effect only while bIsActive is set.
        /// </summary>
        public GlowParameters xGlow = new GlowParameters();
        /// <summary>
        /// Glow settings for the weapon silhouette. Render uses them with
        /// rt2dCurrentFrameOpaqueWeaponShape in the same way as xGlow.
        /// </summary>
        public GlowParameters xWeaponGlow = new GlowParameters();
        /// <summary>
        /// When false, RenderSword returns at once in every pass. SwitchAnimation sets it back to
        /// true, and SetRenderWeapon events can clear it for part of an animation.
        /// </summary>
        public bool bRenderWeapon;
        /// <summary>
        /// When false, PreRender skips hair and RenderHat draws nothing. SwitchAnimation sets it
        /// back to true, and SetRenderHat events can change it.
        /// </summary>
        public bool bRenderHat;
        /// <summary>
        /// Controls weapon layering. 0 lets the direction decide: direction 0 draws the weapon
        /// before the body, any other direction draws it after. -1 forces it before the body and 1
        /// forces it after. SetWeaponRenderOrder events set -1 or 1, and SwitchAnimation puts it
        /// back to 0.
        /// </summary>
        public int iWeaponRenderOrderOverride;
        /// <summary>
        /// Rotation for the hair, facegear and RenderHat sprites. OverrideHatRotation events set it
        /// and SwitchAnimation zeroes it.
        /// </summary>
        public float fHatRotation;
        /// <summary>
        /// Number of extra catch-up Update steps still owed. SetClientCompensationOnServer fills
        /// it, Update spends one at a time, and SwitchAnimation zeroes it.
        /// </summary>
        public int iClientSkipFrames;
        /// <summary>
        /// Set while Update runs a nested catch-up step, so that the nested call does not start
        /// another catch-up of its own.
        /// </summary>
        bool bInSkipFrame;
        /// <summary>
        /// Counts Update calls while catch-up steps are pending; the count decides which calls run
        /// an extra step.
        /// </summary>
        int iSkipFrameCounter;
        /// <summary>
        /// When non-zero, the player is hidden for iBlinking frames out of every 3*iBlinking
        /// in-game frames. For example, with 2 the cycle is 6 frames: frames where the counter mod
        /// 6 is 0 or 1 are skipped, and 2 to 5 are drawn.
        /// </summary>
        public int iBlinking;
        /// <summary>
        /// Tint for the body, hair, hats and facegear that PreRender draws into the frame. The
        /// final on-screen draw uses cColor instead.
        /// </summary>
        public Color cBaseColor = Color.White;
        /// <summary>
        /// Starts with zero alpha, so Render skips the overlay pass until a colour with non-zero
        /// alpha is assigned.
        /// </summary>
        public Color cOverlayColor = Color.White * 0.0f;
        /// <summary>
        /// Ticks added per Update, so 0.5 needs two Updates per tick and 2 advances two ticks per
        /// Update. SwitchAnimation sets it and caps it at 4.
        /// </summary>
        public float fAnimationTimeWarp = 1f;
        /// <summary>
        /// Direction index for the hat, hair and facegear texture arrays. The value 4 means the
        /// active animation's own direction is used. OverrideHatDirection events set other values,
        /// and SwitchAnimation puts it back to 4.
        /// </summary>
        public byte byHatDirectionOverride = 4;
        /// <summary>
        /// Direction added by PlayAnimationOfWantedQuad events. The value 4 means the owner's
        /// current direction is used instead. SwitchAnimation puts it back to 4.
        /// </summary>
        public byte byWantedNextDirection = 4;

        //List of VFX to apply to this player.
        private List<VFXChainLink> lxPostProcessChain = new List<VFXChainLink>();

        /// <summary>
        /// Offset of the head for the active animation and its rendered frame. It is fetched once
        /// at the start of PreRender and PreGlowRender, so that hats, hair, facegear and the
        /// special weapon and shield cases all line up on the same frame.
        /// </summary>
        private Vector2 v2HatOffsetThisPrerender = Vector2.Zero;

        /// <summary>
        /// Offscreen frame that PreRender draws all layers into, and the first input of the
        /// post-process chain. It has a depth-stencil buffer because the water pass inside
        /// PreRender uses stencil calls on this target.
        /// </summary>
        public RenderTarget2D rt2dCurrentFramePreRender;
        /// <summary>
        /// Default end target, which SetSupposedFinalTarget picks for a null argument. Render and
        /// ReflectionRender always draw this texture, so it changes only when rt2dEndTarget points
        /// at it.
        /// </summary>
        public RenderTarget2D rt2dCurrentFrameFinal;

        /// <summary>
        /// Body silhouette that Render's glow pass draws through the Glow effect at the same origin
        /// as the frame.
        /// </summary>
        public RenderTarget2D rt2dCurrentFrameOpaquePlayerShape;
        /// <summary>
        /// Weapon silhouette that Render's weapon glow pass draws, in the same way as the body
        /// silhouette.
        /// </summary>
        public RenderTarget2D rt2dCurrentFrameOpaqueWeaponShape;
        /// <summary>
        /// Target that the last step of PreRender clears and copies the finished composite into.
        /// SetSupposedFinalTarget sets it, and it keeps that value until the next call.
        /// </summary>
        public RenderTarget2D rt2dEndTarget;


        /// <summary>
        /// Replacement palette for the ColorReplace shader, built by RefreshColorShader. PreRender
        /// writes the displayed weapon's four palette entries into slots 32 to 35, so the array
        /// needs at least 36 entries whenever a weapon is drawn.
        /// </summary>
        public Vector4[] av4ClothingColors;
        /// <summary>
        /// Hair palette that PreRender loads into the ColorReplace shader just before drawing the
        /// hairdo.
        /// </summary>
        public Vector4[] av4HairdoColors;

        //METHODS ++++++++++++++++++++
        public List<VFXChainLink> GetVFXChain() { return lxPostProcessChain; }
        /// <summary>
        /// Adds a post-process link. Any link with the same sID is removed and disposed first, so
        /// ids stay unique in the chain. The default index of -1 appends; any other index inserts
        /// at that position, and List.Insert throws for an index outside 0..Count. List order is
        /// the order in which PreRender applies the links.
        /// </summary>
        public void AddVFXChainLink(VFXChainLink xAdd, int iIndex = -1)
        {
            // Removing first also disposes the old link's output target and marks it disposed.
            RemoveVFXChainLink(xAdd.sID);
            if (iIndex == -1)
            {
                lxPostProcessChain.Add(xAdd);
            }
            else
            {
                lxPostProcessChain.Insert(iIndex, xAdd);
            }
        }
        /// <summary>
        /// Removes the first link whose sID matches; when there is no match, nothing changes. The
        /// removed link is marked bDisposed and its rt2dOutput is disposed, so it must not be
        /// reused afterwards.
        /// </summary>
        public void RemoveVFXChainLink(string sID)
        {
            for (int i = 0; i < lxPostProcessChain.Count; ++i)
            {
                // Stopping at the first match is enough, because AddVFXChainLink never leaves two
                // links with the same id.
                if (lxPostProcessChain[i].sID == sID) { lxPostProcessChain[i].bDisposed = true; lxPostProcessChain[i].rt2dOutput.Dispose(); lxPostProcessChain.RemoveAt(i); break; }
            }
        }
        /// <summary>
        /// Linear search by id; returns false for an empty chain.
        /// </summary>
        public bool HasVFXChainLink(string sID)
        {
            for (int i = 0; i < lxPostProcessChain.Count; ++i)
            {
                if (lxPostProcessChain[i].sID == sID) { return true; }
            }
            return false;
        }
        /// <summary>
        /// Marks every link disposed, disposes each output target, then empties the list.
        /// </summary>
        public void ClearVFXChain() { for (int i = 0; i < lxPostProcessChain.Count; ++i) { lxPostProcessChain[i].bDisposed = true; lxPostProcessChain[i].rt2dOutput.Dispose(); } lxPostProcessChain.Clear(); }

        //CONSTRUCTORS
        public PlayerRenderComponent(PlayerEntity p_xOwnerObject)
        {
            // Stores the owner before the targets are built; the render methods reach equipment
            // and stats through it.
            xOwnerObject = p_xOwnerObject;
            enType = ComponentType.PlayerRenderComponent;

            // Every frame target is 150x150, and (75,75), its centre, is the anchor that all
            // prerender drawing and the final on-screen origin use.
            rt2dCurrentFramePreRender = new RenderTarget2D(Program.GetTheGame().GraphicsDevice,
                150, 150, false,
                SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dCurrentFrameFinal = new RenderTarget2D(Program.GetTheGame().GraphicsDevice,
                150, 150, false,
                SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            // The silhouette targets need no depth or stencil, unlike the prerender and final
            // targets.
            rt2dCurrentFrameOpaquePlayerShape = new RenderTarget2D(Program.GetTheGame().GraphicsDevice,
                150, 150, false,
                SurfaceFormat.Color, DepthFormat.None);
            rt2dCurrentFrameOpaqueWeaponShape = new RenderTarget2D(Program.GetTheGame().GraphicsDevice,
                150, 150, false,
                SurfaceFormat.Color, DepthFormat.None);
        }


        //METHODS ++++++++++++++++++++
        public override void SnatchRender(SnatchRenderComponent snatch, GraphicsDevice Device, SpriteBatch spriteBatch)
        {
            // Renders the current player frame into a snatch component's target. A new target the
            // size of rt2dCurrentFrameFinal is created only when the previous snatch was not a
            // player, so consecutive player snatches reuse the same target.
            int iWidth = rt2dCurrentFrameFinal.Width;
            int iHeight = rt2dCurrentFrameFinal.Height;
            // Whenever the last snatch was not "Player", a new 150x150 target is made, because the
            // existing one may have another size.
            if (snatch.sJustSnatched != "Player")
            {
                snatch.rt2dRenderTarget = new RenderTarget2D(Device, iWidth, iHeight, false,
                SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            }
            snatch.sJustSnatched = "Player";

            // Sends PreRender's last copy to the snatch target. rt2dEndTarget stays pointed there
            // after this method returns until SetSupposedFinalTarget is called again.
            SetSupposedFinalTarget(snatch.rt2dRenderTarget);

            //Set Target, Clear it and populate it
            Program.game.GraphicsDevice.SetRenderTarget(snatch.rt2dRenderTarget);
            // The clear matters when PreRender returns early for blinking, because the snatch
            // target is then left fully transparent.
            Program.game.GraphicsDevice.Clear(Color.Transparent);

            // PreRender changes the device's render target itself and ends by drawing into
            // rt2dEndTarget, which is the snatch target set above.
            PreRender(spriteBatch);

            snatch.bSnatchedSuccessful = true;
            // The offset is the frame centre, matching the (75,75) origin used when the frame is
            // drawn.
            snatch.v2Offset = new Vector2(75f, 75f);
        }
        /// <summary>
        /// Draws the player's shape in two flat colours through the OpaqueOnlyNoB0 effect:
        /// cWeaponColor for the weapon and cRestColor for everything else. It draws into whatever
        /// render target is current and does not clear it. It returns without drawing when the
        /// owner is dead. cColor is swapped while drawing and restored at the end.
        /// </summary>
        public void PreGlowRender(SpriteBatch spriteBatch, Color cWeaponColor, Color cRestColor)
        {
            if (xOwnerObject.Owner.xViewStats.bIsDead) { return; }

            // Drawing is in frame coordinates, so the anchor is the frame centre, not the world
            // position.
            Vector2 v2TruPos = new Vector2(75f, 75f);
            PlayerAnimation xAnim = dixAnimations[iActiveAnimation];
            Effect fxPreRender = Program.GetTheGame().dsxEffects["OpaqueOnlyNoB0"].xEffect;

            // cColor is borrowed as the paint colour for this pass, so the caller's value is saved
            // here and restored after End.
            Color cCurrentFramePreRenderBG = cColor;
            cColor = cRestColor;

            // Fetched again here, because this pass can run without a preceding PreRender for the
            // same frame.
            v2HatOffsetThisPrerender = HatAnimation.GetOffsetSafely(iActiveAnimation, GetCurrentAnimation().iRenderedFrame);


            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                DepthStencilState.Default, null, fxPreRender);

            // Same layering rule as PreRender: the weapon goes before the body for direction 0
            // with no override, or when the override is -1.
            if ((xAnim.byAnimationDirection == 0 && iWeaponRenderOrderOverride == 0) || iWeaponRenderOrderOverride == -1)
            {
                cColor = cWeaponColor;
                // bGlowPass true keeps RenderSword from switching to the ColorReplace batch, so
                // the weapon is drawn through this pass's effect in cWeaponColor.
                RenderSword(spriteBatch, xAnim, v2TruPos, SpriteEffectWrapper.RenderSpan.None, true);
                cColor = cRestColor;
            }
            if (xAnim.byAnimationDirection == 0)
            {
                // For direction 0 the shield goes before the body, as in PreRender.
                RenderShield(spriteBatch, xAnim, v2TruPos, SpriteEffectWrapper.RenderSpan.None);
            }

            #region Render body, hairdo, hats and facegeared
            //Render body
            spriteBatch.Draw(dixAnimations[iActiveAnimation].xTextureSet.txBase,
                v2TruPos,
                dixAnimations[iActiveAnimation].recCurrentFrame,
                cColor, fRotation,
                dixAnimations[iActiveAnimation].v2PositionOffset, fScale, enSpriteEffect, 0);


            FacegearInfo xFacegear = xOwnerObject.Owner.xEquipment.DisplayFacegear;
            HatInfo xHat = xOwnerObject.Owner.xEquipment.DisplayHat;
            // Facegear that is not marked over hair for this direction is drawn before the hair.
            // It is skipped when the equipment hides facegear.
            if (xFacegear != null && !xFacegear.abOverHair[GetCurrentAnimation().byAnimationDirection]
                && !xOwnerObject.Owner.xEquipment.bHideFacegear)
            {
                RenderFacegear(spriteBatch);
            }

            // The value 4 means no override, so the active animation's direction indexes the hat
            // and hair texture arrays.
            byte byRealHatOverride = byHatDirectionOverride;
            if (byHatDirectionOverride == 4)
                byRealHatOverride = GetCurrentAnimation().byAnimationDirection;

            // Hair is drawn when a hairdo exists and there is either no hat, a hat that does not
            // hide hair, or a hat hidden by bHideHat.
            if (xOwnerObject.Owner.xEquipment.xHairdo != null && (xHat == null || !xHat.bHideHair || xOwnerObject.Owner.xEquipment.bHideHat))
            {
                HairdoInfo xHairdo = xOwnerObject.Owner.xEquipment.xHairdo;
                // Hair placement needs a HatAnimation entry for the active animation, and texture
                // sets flagged bIgnoreHatStuff skip all head gear.
                if (!dixAnimations[iActiveAnimation].xTextureSet.bIgnoreHatStuff && HatAnimation.dixLibrary.ContainsKey(iActiveAnimation))
                {

                    // Anchor minus the frame origin plus the scaled head offset. Example: anchor
                    // (75,75), v2PositionOffset (12,30), head offset (1,-2) and fScale 1 give
                    // (64,43), which is then snapped to integers.
                    Vector2 v2Pos = v2TruPos - dixAnimations[iActiveAnimation].v2PositionOffset +
                        (v2HatOffsetThisPrerender * fScale);
                    v2Pos = Utility.Vector2_ToInts(v2Pos);

                    Texture2D xTextureUse = xHairdo.atxTextures[byRealHatOverride];

                    //Alternates use.
                    if (xHat != null)
                    {
                        // Obstructed alternates exist per direction. The top/sides texture wins
                        // when the hat covers the top, or when the hairdo has no top and the hat
                        // covers the sides. Otherwise the bottom texture is used when the hat
                        // covers the bottom. A null alternate keeps the normal texture.
                        if (xHairdo.atxObstructedAlternatesTopSides[byRealHatOverride] != null
                            && (xHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType).bObstructsTop ||
                            (xOwnerObject.Owner.xEquipment.xHairdo.bNoTop && xHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType).bObstructsSides)))
                        {
                            xTextureUse = xHairdo.atxObstructedAlternatesTopSides[byRealHatOverride];
                        }
                        else if (xHairdo.atxObstructedAlternatesBot[byRealHatOverride] != null &&
                            xHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType).bObstructsBottom)
                        {
                            xTextureUse = xHairdo.atxObstructedAlternatesBot[byRealHatOverride];
                        }
                    }

                    //Render!
                    spriteBatch.Draw(xTextureUse, v2Pos, null, cColor,
                        fHatRotation, xHairdo.av2RenderOffsets[byRealHatOverride],
                        fScale, SpriteEffects.None, 0);
                }
            }

            // Facegear marked over hair goes after the hair so that it covers it.
            if (xFacegear != null && xFacegear.abOverHair[GetCurrentAnimation().byAnimationDirection]
                && !xOwnerObject.Owner.xEquipment.bHideFacegear)
            {
                RenderFacegear(spriteBatch);
            }
            // In this pass the hat always uses its default visual set and no rotation, while
            // PreRender picks the set for the current hairdo type.
            if (xHat != null && !xOwnerObject.Owner.xEquipment.bHideHat)
            {
                HatInfo.VisualSet xHatUse = xHat.xDefaultSet;
                if (!dixAnimations[iActiveAnimation].xTextureSet.bIgnoreHatStuff && HatAnimation.dixLibrary.ContainsKey(iActiveAnimation))
                {
                    Vector2 v2Pos = v2TruPos - dixAnimations[iActiveAnimation].v2PositionOffset +
                        (v2HatOffsetThisPrerender * fScale);
                    v2Pos = Utility.Vector2_ToInts(v2Pos);

                    spriteBatch.Draw(xHatUse.atxTextures[byRealHatOverride], v2Pos, null, cColor,
                        0f, xHatUse.av2RenderOffsets[byRealHatOverride], fScale, SpriteEffects.None, 0);
                }
            }
            #endregion

            //Render Shield
            if (xAnim.byAnimationDirection != 0)
            {
                RenderShield(spriteBatch, xAnim, v2TruPos, SpriteEffectWrapper.RenderSpan.None);
            }

            //Render weapon
            if ((xAnim.byAnimationDirection != 0 && iWeaponRenderOrderOverride != -1) || iWeaponRenderOrderOverride == 1)
            {
                cColor = cWeaponColor;
                RenderSword(spriteBatch, xAnim, v2TruPos, SpriteEffectWrapper.RenderSpan.None, true);
                cColor = cRestColor;
            }

            // The caller's cColor comes back only after End, because every draw in the batch used
            // the borrowed colours.
            spriteBatch.End();


            cColor = cCurrentFramePreRenderBG;
        }
        /// <summary>
        /// Chooses where PreRender's final copy lands: null selects rt2dCurrentFrameFinal, and
        /// anything else is used as given. The choice persists across frames.
        /// </summary>
        public void SetSupposedFinalTarget(RenderTarget2D rt2d)
        {
            if (rt2d == null)
            {
                rt2dEndTarget = rt2dCurrentFrameFinal;
            }
            else
            {
                rt2dEndTarget = rt2d;
            }
        }
        /// <summary>
        /// Builds the player's current frame. It clears rt2dCurrentFramePreRender, draws the layers
        /// in direction-dependent order through several SpriteBatch begin/end pairs, passes the
        /// result through each post-process link in list order, then clears rt2dEndTarget and
        /// copies the last output into it. It expects to be called outside an active SpriteBatch,
        /// because it begins its own batches and switches render targets.
        /// </summary>
        public void PreRender(SpriteBatch spriteBatch)
        {
            // Progress markers kept in DebugKing's extra error info, so that an error report shows
            // how far the prerender got. The blink early return leaves these entries in place; the
            // normal path removes them at the end.
            DebugKing.dssExtraErrorInfo["playerprerender"] = "in";
            DebugKing.dssExtraErrorInfo["playerprerender_who"] = CAS.LocalPlayer == xOwnerObject.Owner ? "localplayer" : "otherplayer";

            // The caller's render target is replaced here; when the method returns normally, the
            // device is left on rt2dEndTarget.
            Program.game.GraphicsDevice.SetRenderTarget(rt2dCurrentFramePreRender);
            Program.game.GraphicsDevice.Clear(Color.Transparent);

            // Read once per prerender, so every head-aligned layer below uses the same offset.
            v2HatOffsetThisPrerender = HatAnimation.GetOffsetSafely(iActiveAnimation, GetCurrentAnimation().iRenderedFrame);

            if (iBlinking != 0)
            {
                // A hidden blink frame returns after only clearing the prerender target, so
                // rt2dEndTarget keeps its previous contents.
                if (Program.GetTheGame().xStateMaster.iInGameFrameUpdates % (iBlinking * 3) < iBlinking) { return; }
            }

            if (xEffectWrapper != null)
            {
                // Each float parameter is pushed to the wrapper's effect. Any failure, such as a
                // name the effect lacks, is caught and ignored, so unknown keys are skipped.
                foreach (KeyValuePair<string, float> kvp in dsfFloatShaderParameters)
                {
                    try
                    {
                        xEffectWrapper.xEffect.Parameters[kvp.Key].SetValue(kvp.Value);
                    }
                    catch
                    { }
                }
            }

            DebugKing.dssExtraErrorInfo["playerprerender"] = "before_weaponcolors";

            // Copies the displayed weapon's four palette colours into clothing palette slots 32 to
            // 35, so that the ColorReplace pass recolours the weapon sprite.
            if (bRenderWeapon && xOwnerObject.Owner.xEquipment.DisplayWeapon != null)
            {
                av4ClothingColors[32] = xOwnerObject.Owner.xEquipment.DisplayWeapon.av4WeaponPalette[0];
                av4ClothingColors[33] = xOwnerObject.Owner.xEquipment.DisplayWeapon.av4WeaponPalette[1];
                av4ClothingColors[34] = xOwnerObject.Owner.xEquipment.DisplayWeapon.av4WeaponPalette[2];
                av4ClothingColors[35] = xOwnerObject.Owner.xEquipment.DisplayWeapon.av4WeaponPalette[3];
            }

            DebugKing.dssExtraErrorInfo["playerprerender"] = "after_weaponcolors";

            FacegearInfo xFacegear = xOwnerObject.Owner.xEquipment.DisplayFacegear;
            HatInfo xHat = xOwnerObject.Owner.xEquipment.DisplayHat;
            SpriteEffectWrapper.RenderSpan enEffectSpan = SpriteEffectWrapper.RenderSpan.None;

            // The frame is drawn in local coordinates, so the world-to-screen value computed here
            // is replaced on the next line by the frame centre.
            Vector2 v2TruPos = Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - xCamera.v2TopLeft;

            v2TruPos = new Vector2(75f, 75f);

            // The wrapper's span decides whether RenderShield swaps in the wrapper effect around
            // shield draws.
            if (xEffectWrapper != null) { enEffectSpan = xEffectWrapper.enCase; }

            PlayerAnimation xAnim = dixAnimations[iActiveAnimation];

            //====================PRE-RENDER FILE
            DebugKing.dssExtraErrorInfo["playerprerender"] = "begin";
            // The first batch has no effect; it holds the weapon, shield and the head gear that
            // sits behind the body.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                DepthStencilState.Default, null);

            #region Render Weapon behind Body(false)
            //Render Weapon
            if ((xAnim.byAnimationDirection == 0 && iWeaponRenderOrderOverride == 0) || iWeaponRenderOrderOverride == -1)
            {
                RenderSword(spriteBatch, xAnim, v2TruPos, enEffectSpan);
            }

            //Render Shield
            if (xAnim.byAnimationDirection == 0)
            {
                RenderShield(spriteBatch, xAnim, v2TruPos, enEffectSpan);
            }
            #endregion

            #region Render body, hairdo, hats and facegears
            {
                // The value 4 means the animation's own direction is used to index hat and hair
                // arrays in this block.
                byte byRealHatOverride = byHatDirectionOverride;
                if (byHatDirectionOverride == 4)
                    byRealHatOverride = GetCurrentAnimation().byAnimationDirection;

                DebugKing.dssExtraErrorInfo["playerprerender_dir"] = byRealHatOverride.ToString();
                //Render "under" facegear and hats first
                DebugKing.dssExtraErrorInfo["playerprerender"] = "before_hatsnfacegears1";
                // Facegear flagged as behind the character for this direction is drawn before the
                // body. This check does not look at bHideFacegear.
                if (!dixAnimations[iActiveAnimation].xTextureSet.bIgnoreHatStuff && xFacegear != null && xFacegear.abBehindCharacter[GetCurrentAnimation().byAnimationDirection])
                {
                    RenderFacegear(spriteBatch);
                }
                // Hats flagged as behind the character go before the body. GetCurrentSet reads the
                // hairdo's item type, so a hairdo must exist whenever a hat is shown.
                if (!dixAnimations[iActiveAnimation].xTextureSet.bIgnoreHatStuff && xHat != null && xHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType).abBehindCharacter[byRealHatOverride])
                {
                    RenderHat(spriteBatch, v2TruPos, byRealHatOverride);
                }
                DebugKing.dssExtraErrorInfo["playerprerender"] = "after_hatsnfacegears1";
                // The batch ends here so that the clothing palette can be loaded into the
                // ColorReplace effect before the body is drawn with it.
                spriteBatch.End();

                RenderMaster.ChangeClothingSetInShader(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, av4ClothingColors);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

                //Render body
                spriteBatch.Draw(dixAnimations[iActiveAnimation].xTextureSet.txBase,
                    v2TruPos,
                    dixAnimations[iActiveAnimation].recCurrentFrame,
                    cBaseColor, fRotation,
                    dixAnimations[iActiveAnimation].v2PositionOffset, fScale, enSpriteEffect, 0);


                #region Stencil Bullshit
                // On water, the body is drawn a second time between the two stencil calls, and a
                // teal rectangle of 20x10 at 0.6 alpha, starting 10 px left and 4 px above the
                // frame centre, is drawn after the second call. Both go into the depth-stencil
                // buffer of the prerender target.
                if (xOwnerObject.enCurrentSurface == PlayerEntity.EnvironmentSurface.Water)
                {
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                        DepthStencilState.Default, null);
                    Program.game._RenderMaster_BeginStencil_CustomPartA();
                    //Render body
                    spriteBatch.Draw(dixAnimations[iActiveAnimation].xTextureSet.txBase,
                        v2TruPos,
                        dixAnimations[iActiveAnimation].recCurrentFrame,
                        cBaseColor, fRotation,
                        dixAnimations[iActiveAnimation].v2PositionOffset, fScale, enSpriteEffect, 0);

                    Program.game._RenderMaster_BeginStencil_CustomPartB(null);
                    spriteBatch.Draw(RenderMaster.txNoTex, v2TruPos - new Vector2(10, 4), new Rectangle(0, 0, 20, 10), Color.Teal * 0.6f,
                        fRotation, Vector2.Zero, fScale, enSpriteEffect, 0);

                    Program.game._RenderMaster_EndStencil();
                }
                #endregion

                // Back to a plain batch for head gear that needs no palette swap.
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, null);

                #region RenderFacegears and hats2
                DebugKing.dssExtraErrorInfo["playerprerender"] = "before_hatsnfacegears2";

                // Facegear not flagged over hair goes before the hair.
                if (!dixAnimations[iActiveAnimation].xTextureSet.bIgnoreHatStuff && xFacegear != null && !xFacegear.abOverHair[GetCurrentAnimation().byAnimationDirection])
                {
                    RenderFacegear(spriteBatch);
                }
                // Hats flagged under hair, and not already drawn as behind the character, go
                // before the hair.
                if (!dixAnimations[iActiveAnimation].xTextureSet.bIgnoreHatStuff && xHat != null &&
                    xHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType).abUnderHair[byRealHatOverride] &&
                    !xHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType).abBehindCharacter[byRealHatOverride])
                {
                    RenderHat(spriteBatch, v2TruPos, byRealHatOverride);
                }
                DebugKing.dssExtraErrorInfo["playerprerender"] = "after_hatsnfacegears2";
                #endregion

                //Render hair
                if (!dixAnimations[iActiveAnimation].xTextureSet.bIgnoreHatStuff && xOwnerObject.Owner.xEquipment.xHairdo != null)
                {
                    if (xHat == null || !xHat.bHideHair)
                    {
                        if (bRenderHat)
                        {
                            HairdoInfo xHairdo = xOwnerObject.Owner.xEquipment.xHairdo;
                            DebugKing.dssExtraErrorInfo["playerprerender_hair"] = ((int)xHairdo.enItemType).ToString();
                            if (HatAnimation.dixLibrary.ContainsKey(iActiveAnimation))
                            {
                                Vector2 v2Pos = v2TruPos - dixAnimations[iActiveAnimation].v2PositionOffset +
                                    (v2HatOffsetThisPrerender * fScale);
                                DebugKing.dssExtraErrorInfo["playerprerender"] = "after_fetchoffset";

                                v2Pos = Utility.Vector2_ToInts(v2Pos);

                                // The batch is restarted with the hair palette in the shared
                                // ColorReplace effect. That palette stays on the effect until
                                // something sets ReplacementPalette again.
                                spriteBatch.End();
                                Program.GetTheGame().dsxEffects["ColorReplace"].xEffect.Parameters["ReplacementPalette"].SetValue(av4HairdoColors);
                                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                                    DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

                                // Same alternate texture choice as in PreGlowRender: top/sides
                                // first, then bottom, and only when the alternate exists for this
                                // direction.
                                Texture2D xTextureUse = xHairdo.atxTextures[byRealHatOverride];

                                DebugKing.dssExtraErrorInfo["playerprerender"] = "after_fetchtorender";

                                //Alternates use.
                                if (xHat != null)
                                {
                                    DebugKing.dssExtraErrorInfo["playerprerender"] = "before_hatalterations";

                                    if (xHairdo.atxObstructedAlternatesTopSides[byRealHatOverride] != null
                                        && (xHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType).bObstructsTop ||
                                        (xOwnerObject.Owner.xEquipment.xHairdo.bNoTop && xHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType).bObstructsSides)))
                                    {
                                        xTextureUse = xHairdo.atxObstructedAlternatesTopSides[byRealHatOverride];
                                    }
                                    else if (xHairdo.atxObstructedAlternatesBot[byRealHatOverride] != null &&
                                        xHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType).bObstructsBottom)
                                    {
                                        xTextureUse = xHairdo.atxObstructedAlternatesBot[byRealHatOverride];
                                    }

                                    DebugKing.dssExtraErrorInfo["playerprerender"] = "after_hatalterations";
                                }

                                DebugKing.dssExtraErrorInfo["playerprerender"] = "after_hatalterations2";

                                //Render!
                                spriteBatch.Draw(xTextureUse, v2Pos, null, cBaseColor,
                                    fHatRotation, xHairdo.av2RenderOffsets[byRealHatOverride],
                                    fScale, SpriteEffects.None, 0);

                                DebugKing.dssExtraErrorInfo["playerprerender"] = "after_hairdorender";
                                // A plain batch is reopened so that the following head gear is not
                                // recoloured with the hair palette.
                                spriteBatch.End();
                                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                                    DepthStencilState.Default, null);
                            }
                        }
                    }
                }

                #region FacegearHat3
                // Facegear flagged over hair but not over hat lands between hair and hat, unless
                // it is hidden.
                DebugKing.dssExtraErrorInfo["playerprerender"] = "before_hatsnfacegears3";
                if (!dixAnimations[iActiveAnimation].xTextureSet.bIgnoreHatStuff && xFacegear != null && xFacegear.abOverHair[GetCurrentAnimation().byAnimationDirection] &&
                    !xFacegear.abOverHat[GetCurrentAnimation().byAnimationDirection]
                    && !xOwnerObject.Owner.xEquipment.bHideFacegear)
                {
                    RenderFacegear(spriteBatch);
                }

                // Hats that are neither under hair nor behind the character are drawn over the
                // hair.
                if (!dixAnimations[iActiveAnimation].xTextureSet.bIgnoreHatStuff && xHat != null &&
                    !xHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType).abUnderHair[byRealHatOverride] &&
                    !xHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType).abBehindCharacter[byRealHatOverride])
                {
                    RenderHat(spriteBatch, v2TruPos, byRealHatOverride);
                }


                // Facegear flagged over hat is drawn last among the head layers, unless it is
                // hidden.
                if (!dixAnimations[iActiveAnimation].xTextureSet.bIgnoreHatStuff && xFacegear != null && xFacegear.abOverHat[GetCurrentAnimation().byAnimationDirection] &&
                    !xOwnerObject.Owner.xEquipment.bHideFacegear)
                {
                    RenderFacegear(spriteBatch);
                }
                #endregion

                #region Render Weapon and Shield again
                // Front weapon layer: used for non-zero directions unless forced behind, or
                // whenever the override is 1.
                if ((xAnim.byAnimationDirection != 0 && iWeaponRenderOrderOverride != -1) || iWeaponRenderOrderOverride == 1)
                {
                    RenderSword(spriteBatch, xAnim, v2TruPos, enEffectSpan);
                }

                // For non-zero directions the shield sits above everything drawn so far.
                if (xAnim.byAnimationDirection != 0)
                {
                    RenderShield(spriteBatch, xAnim, v2TruPos, enEffectSpan);
                }
                #endregion

                DebugKing.dssExtraErrorInfo["playerprerender"] = "after_hatsnfacegears3";

                spriteBatch.End();

                #endregion

                // Extra textures of the texture set are drawn on top with the body's frame
                // rectangle and origin, through ColorReplace with whatever palette the effect
                // currently holds.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

                #region Render Over things, like bosslike auras
                foreach (Texture2D txOver in GetCurrentAnimation().xTextureSet.ltxRenderOnTop)
                {
                    spriteBatch.Draw(txOver,
                    v2TruPos,
                    dixAnimations[iActiveAnimation].recCurrentFrame,
                    cColor, fRotation,
                    dixAnimations[iActiveAnimation].v2PositionOffset, fScale, enSpriteEffect, 0);
                }
                #endregion

                spriteBatch.End();


                #region Post Process Chain
                {
                    // Each link reads the previous output, starting with the prerender target, and
                    // draws it through its own effect into its own output. Example: a chain [A, B]
                    // runs prerender to A.rt2dOutput to B.rt2dOutput to rt2dEndTarget. An empty
                    // chain copies the prerender target straight to the end target.
                    RenderTarget2D rtCurrentNude = rt2dCurrentFramePreRender;

                    for (int i = 0; i < lxPostProcessChain.Count; ++i)
                    {
                        VFXChainLink xLink = lxPostProcessChain[i];
                        // Disposed links are dropped while iterating. The i-- keeps the next link
                        // from being skipped after RemoveAt.
                        if (xLink.bDisposed) { lxPostProcessChain.RemoveAt(i--); continue; }
                        xLink.Update();
                        xLink.Prepare();
                        Program.game.GraphicsDevice.SetRenderTarget(xLink.rt2dOutput);
                        Program.game.GraphicsDevice.Clear(Color.Transparent);
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                            DepthStencilState.Default, null, xLink.xEffect.xEffect);
                        // The link's colour scaled by its alpha tints the whole frame it passes
                        // on.
                        spriteBatch.Draw(rtCurrentNude, Vector2.Zero, null, xLink.cColor * xLink.fAlpha);
                        spriteBatch.End();

                        rtCurrentNude = xLink.rt2dOutput;
                    }

                    // Whatever rtCurrentNude ends on is copied unchanged, with no effect, to the
                    // chosen end target.
                    Program.game.GraphicsDevice.SetRenderTarget(rt2dEndTarget);
                    Program.game.GraphicsDevice.Clear(Color.Transparent);
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                            DepthStencilState.Default, null, null);
                    spriteBatch.Draw(rtCurrentNude, Vector2.Zero, Color.White);
                    spriteBatch.End();
                }
                #endregion


                // Clears the progress markers, so a later unrelated error does not report a stale
                // prerender state.
                DebugKing.dssExtraErrorInfo.Remove("playerprerender");
                DebugKing.dssExtraErrorInfo.Remove("playerprerender_who");
                DebugKing.dssExtraErrorInfo.Remove("playerprerender_hair");
                DebugKing.dssExtraErrorInfo.Remove("playerprerender_dir");
            }
        }
        /// <summary>
        /// Draws the cached frame in world space. The origin (75,75) puts the frame centre on the
        /// transform position plus render offset, minus the camera's top left. It expects an active
        /// SpriteBatch and leaves a plain batch running after any pass that swaps effects.
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            if (iBlinking != 0)
            {
                if (Program.GetTheGame().xStateMaster.iInGameFrameUpdates % (iBlinking * 3) < iBlinking) { return; }
            }

            // Unlike PreRender, parameters are set only when the effect has any, and failures are
            // still ignored.
            if (xEffectWrapper != null)
            {
                foreach (KeyValuePair<string, float> kvp in dsfFloatShaderParameters)
                {
                    try
                    {
                        if (xEffectWrapper.xEffect.Parameters.Count > 0)
                        {
                            xEffectWrapper.xEffect.Parameters[kvp.Key].SetValue(kvp.Value);
                        }
                    }
                    catch
                    { }
                }
            }

            // The position is snapped to whole pixels before the camera offset is subtracted.
            Vector2 v2TruPos = Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - xCamera.v2TopLeft;

            SpriteEffectWrapper.RenderSpan enEffectSpan = SpriteEffectWrapper.RenderSpan.None;
            if (xEffectWrapper != null) { enEffectSpan = xEffectWrapper.enCase; }

            // With a Whole span, the batch is swapped to the wrapper's effect for the single frame
            // draw, then back to a plain batch.
            if (enEffectSpan == SpriteEffectWrapper.RenderSpan.Whole)
            {
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, null, xEffectWrapper.xEffect);
            }
            PlayerAnimation xAnim = dixAnimations[iActiveAnimation];

            //Render the prerenderer target for the player.
            spriteBatch.Draw(rt2dCurrentFrameFinal, v2TruPos,
                null, cColor * fAlpha, fRotation, new Vector2(75f, 75f), fScale, SpriteEffects.None, 0);

            if (enEffectSpan == SpriteEffectWrapper.RenderSpan.Whole)
            {
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, null);
            }

            // The overlay is the same frame drawn again through the RenderAsColor effect in
            // cOverlayColor. It is skipped when the overlay has zero alpha or the player is fully
            // transparent.
            if (cOverlayColor.A != 0 && fAlpha > 0)
            {
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, null, Program.game.dsxEffects["RenderAsColor"].xEffect);

                spriteBatch.Draw(rt2dCurrentFrameFinal, v2TruPos,
                null, cOverlayColor, fRotation, new Vector2(75f, 75f), fScale, SpriteEffects.None, 0);

                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, null);

            }

            // Dead players get no glow passes.
            if (xOwnerObject.Owner.xViewStats.bIsDead) { return; }

            // The body glow uses xGlow's parameters on the shared Glow effect, drawn in white
            // scaled by fAlpha.
            if (xGlow.bIsActive)
            {
                if (rt2dCurrentFrameOpaquePlayerShape != null) // Part 2 of rendering glows. See PreGlowRender for part 1.
                {
                    spriteBatch.End();
                    Effect xGlowEffect = Program.GetTheGame().dsxEffects["Glow"].xEffect;
                    xGlow.SetEffectParameters(xGlowEffect);
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                        DepthStencilState.Default, null, xGlowEffect);
                    //Draw the actual thing to glow on
                    spriteBatch.Draw(rt2dCurrentFrameOpaquePlayerShape, v2TruPos,
                        null, Color.White * fAlpha, fRotation, new Vector2(75f, 75f), fScale, SpriteEffects.None, 0);
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                        DepthStencilState.Default, null);
                }

            }

            // The weapon glow writes xWeaponGlow's parameters into the same shared Glow effect, so
            // they replace the body glow's values for this draw.
            if (xWeaponGlow.bIsActive)
            {
                if (rt2dCurrentFrameOpaqueWeaponShape != null) // Part 2 of rendering glows. See PreGlowRender for part 1.
                {
                    spriteBatch.End();
                    Effect xGlowEffect = Program.GetTheGame().dsxEffects["Glow"].xEffect;
                    xWeaponGlow.SetEffectParameters(xGlowEffect);
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                        DepthStencilState.Default, null, xGlowEffect);
                    //Draw the actual thing to glow on
                    spriteBatch.Draw(rt2dCurrentFrameOpaqueWeaponShape, v2TruPos,
                        null, Color.White * fAlpha, fRotation, new Vector2(75f, 75f), fScale, SpriteEffects.None, 0);
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                        DepthStencilState.Default, null);
                }
            }
        }
        /// <summary>
        /// Draws the cached frame flipped vertically at the same anchor for reflections. It honours
        /// blinking, but draws no overlay or glow.
        /// </summary>
        public override void ReflectionRender(SpriteBatch spriteBatch)
        {
            if (iBlinking != 0)
            {
                if (Program.GetTheGame().xStateMaster.iInGameFrameUpdates % (iBlinking * 3) < iBlinking) { return; }
            }
            Vector2 v2TruPos = Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - xCamera.v2TopLeft;
            PlayerAnimation xAnim = dixAnimations[iActiveAnimation];

            //Render the prerenderer target for the player.
            spriteBatch.Draw(rt2dCurrentFrameFinal, v2TruPos + new Vector2(0, 0),
                null, cColor * fAlpha, fRotation, new Vector2(75f, 75f), fScale, SpriteEffects.FlipVertically, 0);

            if (xOwnerObject.Owner.xViewStats.bIsDead) { return; }
        }
        /// <summary>
        /// Draws the weapon layer. A disposed weapon texture is swapped first through the weapon
        /// asset loader. Outside the glow pass, drawing is wrapped in a ColorReplace batch loaded
        /// with the clothing palette, including weapon slots 32 to 35, and the method ends on a
        /// plain batch. In the glow pass the caller's batch and effect are kept.
        /// </summary>
        void RenderSword(SpriteBatch spriteBatch, PlayerAnimation xAnim, Vector2 v2TruPos, SpriteEffectWrapper.RenderSpan enEffectSpan, bool bGlowPass = false)
        {
            if (!bRenderWeapon) { return; }

            if (dixAnimations[iActiveAnimation].xTextureSet.txWeapon.IsDisposed)
            {
                WeaponAssets.WeaponAssetLoader.SetPRCWeaponToNullTex(this);
            }


            #region Render Weapon
            //Render Weapon
            if (!bGlowPass) { spriteBatch.End(); RenderMaster.ChangeClothingSetInShader(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, av4ClothingColors); spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect); }

            // Animations 101 and 103 with the fan weapon use a horizontal strip of 46x48 cells
            // indexed by rendered frame; for example, frame 3 starts at x = 138. Animation 101
            // also shifts the origin 7 px.
            if (xOwnerObject.Owner.xEquipment.DisplayWeapon != null && xOwnerObject.Owner.xEquipment.DisplayWeapon.enItemType == ItemCodex.ItemTypes._OneHanded_AncientFan
                && (xAnim.iID == 101 || xAnim.iID == 103))
            {
                int iFrame = GetCurrentAnimation().iRenderedFrame;
                Rectangle theRect = new Rectangle(iFrame * 46, 0, 46, 48);
                spriteBatch.Draw(dixAnimations[iActiveAnimation].xTextureSet.txWeapon,
                    v2TruPos,
                    theRect,
                    Color.White, fRotation,
                    dixAnimations[iActiveAnimation].v2PositionOffset + new Vector2(xAnim.iID == 101 ? 7 : 0, 0), fScale, enSpriteEffect, 0);
            }
            else if (xAnim.xTextureSet.txWeapon != RenderMaster.txNullTex)
            {
                spriteBatch.Draw(dixAnimations[iActiveAnimation].xTextureSet.txWeapon,
                 v2TruPos,
                 dixAnimations[iActiveAnimation].recCurrentFrame,
                 Color.White, fRotation,
                 dixAnimations[iActiveAnimation].v2PositionOffset, fScale, enSpriteEffect, 0);
            }
            else if (Utility.IsWithinRange(xAnim.iID, 570, 573))
            {
                if (HatAnimation.dixLibrary.ContainsKey(iActiveAnimation))
                {
                    // Here the head offset is added unscaled and v2OffsetRenderPos is added as
                    // well, unlike the head gear positions.
                    Vector2 v2Pos = v2TruPos + v2OffsetRenderPos - dixAnimations[iActiveAnimation].v2PositionOffset +
                     (v2HatOffsetThisPrerender);
                    Rectangle rect = new Rectangle();
                    if (xOwnerObject.byAnimationDirection == 0) { rect = new Rectangle(0, 0, 30, 36); }
                    else if (xOwnerObject.byAnimationDirection == 2) { rect = new Rectangle(0, 0, 28, 38); }
                    else { rect = new Rectangle(0, 0, 31, 37); }

                    int iAnimUse = 554 + GetCurrentAnimation().byAnimationDirection;
                    spriteBatch.Draw(dixAnimations[(ushort)(iAnimUse)].xTextureSet.txWeapon, Utility.Vector2_ToInts(v2Pos), rect,
                        cColor, 0, WeaponInfo.av2OneHandedOffsets[GetCurrentAnimation().byAnimationDirection], fScale, enSpriteEffect, 0);
                }
            }
            else if (Utility.IsWithinRange(xAnim.iID, 662, 665))
            {
                if (HatAnimation.dixLibrary.ContainsKey(iActiveAnimation))
                {
                    Vector2 v2Pos = v2TruPos + v2OffsetRenderPos - dixAnimations[iActiveAnimation].v2PositionOffset +
                     (v2HatOffsetThisPrerender);
                    Rectangle rect = new Rectangle();
                    if (xOwnerObject.byAnimationDirection == 0) { rect = new Rectangle(0, 0, 60, 36); }
                    else if (xOwnerObject.byAnimationDirection == 2) { rect = new Rectangle(0, 0, 67, 42); }
                    else { rect = new Rectangle(0, 0, 50, 37); }

                    int iAnimUse = 658 + GetCurrentAnimation().byAnimationDirection;
                    spriteBatch.Draw(dixAnimations[(ushort)(iAnimUse)].xTextureSet.txWeapon, Utility.Vector2_ToInts(v2Pos), rect,
                        cColor, 0, WeaponInfo.av2TwoHandedOffsets[GetCurrentAnimation().byAnimationDirection], fScale, enSpriteEffect, 0);
                }
            }

            // Restores a plain batch so later layers are not drawn through ColorReplace.
            if (!bGlowPass) { spriteBatch.End(); spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null); }

            #endregion

        }
        /// <summary>
        /// Draws the shield layer. With a ShieldOnly span, each shield draw gets its own batch with
        /// the wrapper's effect and a plain batch afterwards.
        /// </summary>
        void RenderShield(SpriteBatch spriteBatch, PlayerAnimation xAnim, Vector2 v2TruPos, SpriteEffectWrapper.RenderSpan enEffectSpan)
        {
            if (xAnim.xTextureSet.txShield != RenderMaster.txNullTex)
            {
                if (enEffectSpan == SpriteEffectWrapper.RenderSpan.ShieldOnly) { spriteBatch.End(); spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                    SamplerState.PointClamp, DepthStencilState.Default, null, xEffectWrapper.xEffect); }
                spriteBatch.Draw(dixAnimations[iActiveAnimation].xTextureSet.txShield,
                 v2TruPos,
                 dixAnimations[iActiveAnimation].recCurrentFrame,
                 Color.White, fRotation,
                 dixAnimations[iActiveAnimation].v2PositionOffset, fScale, enSpriteEffect, 0);
                if (enEffectSpan == SpriteEffectWrapper.RenderSpan.ShieldOnly) { spriteBatch.End(); spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                    SamplerState.PointClamp, DepthStencilState.Default, null); }
            }
            else if (Utility.IsWithinRange(xAnim.iID, 28, 31)
                || Utility.IsWithinRange(xAnim.iID, 32, 35))
            {
                if (HatAnimation.dixLibrary.ContainsKey(iActiveAnimation))
                {
                    Vector2 v2Pos = v2TruPos + v2OffsetRenderPos - dixAnimations[iActiveAnimation].v2PositionOffset +
                            (v2HatOffsetThisPrerender);

                    Vector2 add = new Vector2();
                    if (xOwnerObject.byAnimationDirection == 0) { add = new Vector2(0, 1); }
                    else if (xOwnerObject.byAnimationDirection == 1) { add = new Vector2(6, 2); }
                    else if (xOwnerObject.byAnimationDirection == 2) { add = new Vector2(2, -7); }
                    else { add = new Vector2(1, 2); }

                    // Rendered frame 0 of ids 32 to 35 moves the shield one more pixel. Example:
                    // direction 1 starts at (6,2), and X drops by 1, giving (5,2).
                    if (Utility.IsWithinRange(xAnim.iID, 32, 35) && xAnim.iRenderedFrame == 0)
                    {
                        if (xOwnerObject.byAnimationDirection == 0) { add.Y += 1; }
                        else if (xOwnerObject.byAnimationDirection == 1) { add.X -= 1; }
                        else if (xOwnerObject.byAnimationDirection == 2) { add.Y -= 1; }
                        else { add.X += 1; }
                    }


                    int iAnimUse = 20 + GetCurrentAnimation().byAnimationDirection;
                    if (enEffectSpan == SpriteEffectWrapper.RenderSpan.ShieldOnly) { spriteBatch.End(); spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffectWrapper.xEffect); }
                    spriteBatch.Draw(dixAnimations[(ushort)(iAnimUse)].xTextureSet.txShield, Utility.Vector2_ToInts(v2Pos + add), null, cColor, 0,
                        WeaponInfo.av2OneHandedOffsets[GetCurrentAnimation().byAnimationDirection], fScale, enSpriteEffect, 0);
                    if (enEffectSpan == SpriteEffectWrapper.RenderSpan.ShieldOnly) { spriteBatch.End(); spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null); }
                }

            }
        }
        /// <summary>
        /// Draws the displayed facegear at the frame centre plus the head offset, whatever position
        /// the caller uses. Callers check for null facegear first, and any exception thrown by the
        /// draw is caught and the layer is skipped.
        /// </summary>
        void RenderFacegear(SpriteBatch spriteBatch)
        {
            //Get corrected animation.
            FacegearInfo xFacegear = xOwnerObject.Owner.xEquipment.DisplayFacegear;

            byte byRealHatOverride = byHatDirectionOverride;
            if (byHatDirectionOverride == 4)
                byRealHatOverride = GetCurrentAnimation().byAnimationDirection;

            // Clamps override values above 3 so that the four-entry texture arrays stay in range.
            if (byRealHatOverride > 3) { byRealHatOverride = 3; }

            if (HatAnimation.dixLibrary.ContainsKey(iActiveAnimation))
            {
                try
                {
                    Vector2 v2Pos = new Vector2(75f, 75f) -
                        dixAnimations[iActiveAnimation].v2PositionOffset + (v2HatOffsetThisPrerender * fScale);

                    spriteBatch.Draw(xFacegear.atxTextures[byRealHatOverride], Utility.Vector2_ToInts(v2Pos), null, cBaseColor,
                        fHatRotation, xFacegear.av2RenderOffsets[byRealHatOverride], fScale, SpriteEffects.None, 0);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Draws the displayed hat's set for the current hairdo type, using the given direction
        /// index for its textures and offsets. It draws only when the active animation has a
        /// HatAnimation entry and bRenderHat is set.
        /// </summary>
        void RenderHat(SpriteBatch spriteBatch, Vector2 v2TruPos, byte byLol)
        {
            HatInfo xHat = xOwnerObject.Owner.xEquipment.DisplayHat;
            HatInfo.VisualSet xHatUse = xHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType);

            if (HatAnimation.dixLibrary.ContainsKey(iActiveAnimation) && bRenderHat)
            {
                Vector2 v2Pos = v2TruPos - dixAnimations[iActiveAnimation].v2PositionOffset +
                        (v2HatOffsetThisPrerender * fScale);
                v2Pos = Utility.Vector2_ToInts(v2Pos);

                spriteBatch.Draw(xHatUse.atxTextures[byLol], v2Pos, null, cBaseColor,
                    fHatRotation, xHatUse.av2RenderOffsets[byLol], fScale, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Rebuilds both palettes from a clothing set. It must have run before PreRender indexes
        /// av4ClothingColors, and again after the player's colours change.
        /// </summary>
        public void RefreshColorShader(PlayerPalette.ClothingSet xSet)
        {
            av4ClothingColors = RenderMaster.CreateRecolorArray(xSet);
            av4HairdoColors = PlayerPalette.denHairPalettes[xSet.enHairColor].av4Palette;
        }

        /// <summary>
        /// Throws if iActiveAnimation is not a key of dixAnimations.
        /// </summary>
        public PlayerAnimation GetCurrentAnimation()
        {
            return dixAnimations[iActiveAnimation];
        }
        /// <summary>
        /// Advances the animation by one call. Ticks are added, instructions matching their
        /// criteria fire, the logic frame is brought up to date, the base update runs, and pending
        /// catch-up steps may run one extra Update.
        /// </summary>
        public override void Update()
        {
            fPassedTicks += 1f * fAnimationTimeWarp;
            // The animation works out its rendered frame from the new tick count before any
            // instruction is checked.
            dixAnimations[iActiveAnimation].Update(fPassedTicks);

            // If an instruction switches animation, this loop keeps walking the old animation's
            // list, while GetCurrentAnimation and animActive then refer to the new one.
            foreach (AnimationInstruction ins in dixAnimations[iActiveAnimation].lxAnimationInstructions)
            {
                Animation animActive = dixAnimations[iActiveAnimation];
                // End triggers fire on every Update for which the animation reports bAtEnd.
                if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtEnd && animActive.bAtEnd)
                {
                    ParseInstruction(ins);
                    continue;
                }
                // Frame triggers fire on the Update where the rendered frame has reached X-1
                // (zero-based) while the logic frame still lags at X-2. Example: X = 5 fires when
                // the rendered frame is 4 and the logic frame is 3. For X = 1, the second test
                // catches the wrap, with rendered frame 0 and the logic frame one before
                // iEndFrame.
                if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtFrameX
                    || ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerONCEAtFrameX
                    || ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerYTimesAtFrameX)
                {
                    //Consider the case where the action is to ALWAYS happen at frame 1.
                    //If we're going to frame zero (for which there is no spot), we peek at the end of the animation immediately to autopush it to frame 1.
                    if ((GetCurrentAnimation().iRenderedFrame + 1 == ins.xCriteria.afAlterableValues[0] &&
                        GetCurrentAnimation().iLogicFrame + 2 == ins.xCriteria.afAlterableValues[0])
                        || (ins.xCriteria.afAlterableValues[0] == 1 && animActive.iRenderedFrame + 1 == 1 &&
                        GetCurrentAnimation().iLogicFrame + 1 == GetCurrentAnimation().iEndFrame))
                    {
                        if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerONCEAtFrameX)
                        {
                            // For TriggerONCEAtFrameX, slot 1 is the fired flag. Once set, the
                            // instruction stays silent until Reset clears it when the animation
                            // starts again; loops and backward GoToFrame jumps keep it.
                            if (ins.xCriteria.afAlterableValues[1] > 0) { continue; }
                            else { ins.xCriteria.afAlterableValues[1] = 1; }
                        }
                        // For counted triggers, slot 1 is the allowed count and slot 2 the number
                        // fired so far. With a limit of 2, the third matching pass is skipped
                        // until Reset clears the counter.
                        if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerYTimesAtFrameX)
                        {
                            if (ins.xCriteria.afAlterableValues[2] >= ins.xCriteria.afAlterableValues[1]) { continue; }
                            else { ++ins.xCriteria.afAlterableValues[2]; }
                        }

                        ParseInstruction(ins);
                    }
                }
                else if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtFramesXtoY)
                {
                    if (GetCurrentAnimation().iRenderedFrame >= ins.xCriteria.afAlterableValues[0] - 1
                            && GetCurrentAnimation().iRenderedFrame <= ins.xCriteria.afAlterableValues[1] - 1)
                    {
                        if ((int)(fPassedTicks / GetCurrentAnimation().iTicksPerFrame) == (int)((fPassedTicks - (fAnimationTimeWarp)) / GetCurrentAnimation().iTicksPerFrame) + 1)
                        {
                            ParseInstruction(ins);
                        }
                    }
                }
            }

            // The logic frame is advanced only after the instructions, so the lag that the frame
            // triggers test for holds on the crossing Update.
            dixAnimations[iActiveAnimation].CheckLogicFrame(fPassedTicks);

            base.Update();

            {
                // Catch-up pacing: while more than one step is owed, every second call runs an
                // extra full Update; with one owed, every fourth call does. Example: 3 owed gives
                // extra steps on calls 2, 4 and then 8 of the counter.
                if (!bInSkipFrame && iClientSkipFrames > 0)
                {
                    ++iSkipFrameCounter;
                    int iSkip = 4;
                    if (iClientSkipFrames > 1) { iSkip = 2; }
                    if (iSkipFrameCounter % iSkip == 0)
                    {
                        bInSkipFrame = true;
                        --iClientSkipFrames;
                        // The nested Update runs instructions and the base update again;
                        // bInSkipFrame stops it from starting another catch-up step.
                        Update();
                        bInSkipFrame = false;
                    }

                }
            }
        }
        /// <summary>
        /// Sets the catch-up steps to 0.35 times the owner's reported ping, truncated and capped at
        /// iMaxDelay. Example: ping 6 gives 2, and ping 100 gives 35, capped to 3.
        /// </summary>
        public void SetClientCompensationOnServer(int iMaxDelay = 3)
        {
            int iReport = Math.Min(iMaxDelay, (int)(0.35f * xOwnerObject.Owner.iReportedPing));
            iClientSkipFrames = iReport;
        }
        /// <summary>
        /// Applies one instruction's event. afAlterableValues carries the event's arguments, read
        /// by position for each event type, and sCustomScript carries a name where one is needed.
        /// </summary>
        private void ParseInstruction(AnimationInstruction ins)
        {
            if (ins.xEvent.enEventType == AnimInsEvent.EventType.SwitchAnimation)
            {
                // Always restarts the target, even if it is already playing, which runs the old
                // animation's interrupt and the new animation's start instructions.
                SwitchAnimation((ushort)ins.xEvent.afAlterableValues[0], Animation.CancelOptions.RestartIfPlaying);
                if (ins.xEvent.afAlterableValues.Length >= 2)
                {
                    // An optional second value starts the new animation at that tick count instead
                    // of 0.
                    fPassedTicks = ins.xEvent.afAlterableValues[1];
                    GetCurrentAnimation().Update(fPassedTicks);
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.RunDelegate)
            {
                if (ins.xEvent.xDelegateFunction != null)
                {
                    ins.xEvent.xDelegateFunction();
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.FreezeFrame)
            {
                //afAlteradbleValues[0]: How many frames should the FreezeFrame last.
                //afAlterableValues[1]: How many frames have been passed.
                if (ins.xEvent.afAlterableValues[1] < ins.xEvent.afAlterableValues[0])
                {
                    // Each firing rolls back this Update's tick step and moves the logic frame
                    // back one, holding the pose until slot 1 reaches slot 0.
                    ++ins.xEvent.afAlterableValues[1];
                    fPassedTicks -= fAnimationTimeWarp;
                    this.GetCurrentAnimation().iLogicFrame -= 1;
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.AddSmoothPush)
            {
                // Skipped when the current animation disables animation-driven movement; otherwise
                // the push accumulates on the owner's transform.
                if (!GetCurrentAnimation().bDisableAnimationMovement)
                { xOwnerObject.xTransform.v2SmoothPush += new Vector2(ins.xEvent.afAlterableValues[0], ins.xEvent.afAlterableValues[1]); }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetWeaponRenderOrder)
            {
                // 0 sends the weapon behind the body and any other value brings it in front, until
                // the next SwitchAnimation resets the override.
                if (ins.xEvent.afAlterableValues[0] == 0)
                {
                    this.iWeaponRenderOrderOverride = -1;
                }
                else
                {
                    this.iWeaponRenderOrderOverride = 1;
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetRenderWeapon)
            {
                if (ins.xEvent.afAlterableValues[0] == 0)
                {
                    this.bRenderWeapon = false;
                }
                else
                {
                    this.bRenderWeapon = true;
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetRenderHat)
            {
                if (ins.xEvent.afAlterableValues[0] == 0)
                {
                    this.bRenderHat = false;
                }
                else
                {
                    this.bRenderHat = true;
                }
            }
            else if(ins.xEvent.enEventType == AnimInsEvent.EventType.SetMoveCancel)
            {
                // 1 and 0 set move-cancel directly. 2 needs an active spell charge: if the charge
                // allows direction changes the move becomes cancelable, otherwise flash and attack
                // cancel are enabled instead. Other values change nothing.
                if (ins.xEvent.afAlterableValues[0] == 1) { xOwnerObject.bMoveCancelable = true; }
                else if (ins.xEvent.afAlterableValues[0] == 0) { xOwnerObject.bMoveCancelable = false; }
                else if(ins.xEvent.afAlterableValues[0] == 2 && xOwnerObject.xCurrentSpellCharge != null)
                {
                    if (xOwnerObject.xCurrentSpellCharge.bChangeDirectionAllowed)
                    {
                        xOwnerObject.bMoveCancelable = true;
                    }
                    else
                    {
                        xOwnerObject.bFlashCancelable = true;
                        xOwnerObject.bAttackCancelable = true;
                    }
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.AdjustPosition)
            {
                // Both the local and server positions move by the same amount, so the offset
                // between them is unchanged.
                Vector2 v2Adjust = new Vector2(ins.xEvent.afAlterableValues[0], ins.xEvent.afAlterableValues[1]);
                xOwnerObject.xTransform.v2Pos += v2Adjust;
                xOwnerObject.xTransform.v2ServerPos += v2Adjust;
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetFlashCancel)
            {
                // Only the value 1 enables flash cancel; every other value disables it.
                if (ins.xEvent.afAlterableValues[0] == 1) { xOwnerObject.bFlashCancelable = true; }
                else { xOwnerObject.bFlashCancelable = false; }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.AttackCancelTrue)
            {
                xOwnerObject.bAttackCancelable = true;
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SpellCancelTrue)
            {
                xOwnerObject.bSpellCancelable = true;
                // Also clears the base spell of the current charge when slot 0 is 2 and a charge
                // exists.
                if (ins.xEvent.afAlterableValues.Length > 0 && ins.xEvent.afAlterableValues[0] == 2 && xOwnerObject.xCurrentSpellCharge != null)
                {
                    xOwnerObject.xCurrentSpellCharge.enBaseSpell = SpellCodex.SpellTypes.NULL;
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetKnockbackResistance)
            {
                // The value is truncated toward zero when stored as an int.
                xOwnerObject.xBaseStats.iKnockbackResistance = (int)ins.xEvent.afAlterableValues[0];
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SpecialClass)
            {
                ins.xEvent.RunSpecialEvent();
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.GoToFrame)
            {
                // Jumps to one-based frame X within the current loop. The loop count is read
                // before any reset, and the current index is the logic frame plus one.
                int iLoopsWillBe = GetCurrentAnimation().iLoops;
                int iFrameCurrentIndex = GetCurrentAnimation().iLogicFrame + 1;
                int iFrameGotoIndex = (int)ins.xEvent.afAlterableValues[0];

                //If this is a shortcut, reset all ins's affected by the teleport back.
                if (iFrameGotoIndex < iFrameCurrentIndex)
                {
                    // On a backward jump, instructions keyed to the frames being replayed (from
                    // the target up to the frame just left) are reset, so frame and counted
                    // triggers can fire again, as on a loop. Once-only triggers stay spent.
                    foreach (AnimationInstruction xInstruction in GetCurrentAnimation().lxAnimationInstructions)
                    {
                        // Example: at logic frame 6 (index 7), jumping to frame 3 resets
                        // instructions keyed to frames 3 to 6. A range trigger is reset if either
                        // of its ends falls in that span.
                        if (
                            (xInstruction.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtFrameX
                            && Utility.IsWithinRange(xInstruction.xCriteria.afAlterableValues[0], iFrameGotoIndex, iFrameCurrentIndex - 1))
                            || (xInstruction.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtFramesXtoY && (
                            Utility.IsWithinRange(xInstruction.xCriteria.afAlterableValues[0], iFrameGotoIndex, iFrameCurrentIndex - 1)
                            || Utility.IsWithinRange(xInstruction.xCriteria.afAlterableValues[1], iFrameGotoIndex, iFrameCurrentIndex - 1)))
                            || (xInstruction.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerYTimesAtFrameX
                            && Utility.IsWithinRange(xInstruction.xCriteria.afAlterableValues[0], iFrameGotoIndex, iFrameCurrentIndex - 1))
                        )
                        {
                            xInstruction.Reset();
                        }
                    }
                }
                // Start tick of frame X in the current loop: tpf*X - tpf + loops*tpf*iEndFrame.
                // Example: tpf 5, X 3, 1 loop and iEndFrame 8 give 15 - 5 + 40 = 50.
                fPassedTicks = GetCurrentAnimation().iTicksPerFrame * ins.xEvent.afAlterableValues[0] - GetCurrentAnimation().iTicksPerFrame + (iLoopsWillBe
                    * GetCurrentAnimation().iTicksPerFrame * GetCurrentAnimation().iEndFrame);

                GetCurrentAnimation().Update(fPassedTicks);
                // bAtEnd is cleared so that end triggers do not fire from the state before the
                // jump.
                GetCurrentAnimation().bAtEnd = false;
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.PlayEffect)
            {
                // Spawns a copy of the event's effect at the owner. Slot 2 picks the mode: absent
                // or 0 adds the offset to the world position; non-zero stores it as a render
                // offset; 2 also shares the owner's transform object, so the effect follows the
                // player. Slot 3 equal to 1 copies the player's palette colours into the effect.
                IEffect xEffect = ins.xEvent.xEffect.Clone();
                xEffect.xRenderComponent.xTransform.v2Pos = xOwnerObject.xTransform.v2Pos;
                if (ins.xEvent.afAlterableValues.Length < 3 || ins.xEvent.afAlterableValues[2] == 0)
                {
                    xEffect.xRenderComponent.xTransform.v2Pos += new Vector2(ins.xEvent.afAlterableValues[0], ins.xEvent.afAlterableValues[1]);
                }
                else
                {
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(ins.xEvent.afAlterableValues[0], ins.xEvent.afAlterableValues[1]);
                    if (ins.xEvent.afAlterableValues[2] == 2)
                    {
                        xEffect.xRenderComponent.xTransform = xOwnerObject.xTransform;
                    }
                }
                bool bPaletteEffect = false;
                if (ins.xEvent.afAlterableValues.Length > 3 && ins.xEvent.afAlterableValues[3] == 1) { bPaletteEffect = true; }
                if (bPaletteEffect)
                {
                    Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(xOwnerObject.Owner, xEffect.xRenderComponent as AnimatedRenderComponent);
                }
                // The effect's virtual height is raised by this component's, so it appears at the
                // same height as the player.
                xEffect.xRenderComponent.fVirtualHeight += fVirtualHeight;
                Program.GetTheGame()._EffectMaster_AddEffect(xEffect);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetShield)
            {
                // Slot 0 selects the shield state: 0 lowers it and ends perfect guard; 1 raises it
                // and opens a timed perfect-guard window; any other value raises it with perfect
                // guard and no cancel timer.
                if (ins.xEvent.afAlterableValues[0] == 0)
                {
                    xOwnerObject.bShieldUp = false;
                    xOwnerObject.xBaseStats.bPerfectGuard = false;
                }
                else if (ins.xEvent.afAlterableValues[0] == 1)
                {
                    xOwnerObject.bShieldUp = true;
                    if (xOwnerObject.Owner.xEquipment.HasBadge(PinCodex.PinType.BasicAttacksAddWindupChargesThatDetonate))
                    {
                        xOwnerObject.DetonateWindupCharges();
                    }
                    // Window frames: round(8 * QuickReflexes level * percent / 100), plus a
                    // quarter of ping / 16. Example: level 2 and 50 percent give 8, and ping 64
                    // adds 1, making 9. An active shield shrine buff replaces the whole total with
                    // its fixed value. A total of zero or less turns perfect guard off instead of
                    // setting the timer.
                    int iCancelIn = (int)Math.Round(8 * xOwnerObject.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_QuickReflexes)
                            * (SpellVariable.Get(SpellVariable.Handle.Talent_QuickReflexes_ProlongPercentPL) / 100f));
                    int iCancelInPing = iCancelIn + (int)(((xOwnerObject.Owner.iReportedPing) / 16) * 0.25f);
                    if (xOwnerObject.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.ShrineBuffShield))
                    {
                        iCancelInPing = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_ShieldPerfectGuardWindowIncreaseInFrames);
                    }
                    if (iCancelInPing > 0)
                    {
                        xOwnerObject.iCancelPerfectGuardIn = iCancelInPing;
                    }
                    else
                    {
                        xOwnerObject.xBaseStats.bPerfectGuard = false;
                    }
                }
                else
                {
                    // Windup charges detonate here only when the shield was not already up.
                    if (!xOwnerObject.bShieldUp && xOwnerObject.Owner.xEquipment.HasBadge(PinCodex.PinType.BasicAttacksAddWindupChargesThatDetonate))
                    {
                        xOwnerObject.DetonateWindupCharges();
                    }
                    xOwnerObject.iCancelPerfectGuardIn = 0;
                    xOwnerObject.bShieldUp = true;
                    xOwnerObject.xBaseStats.bPerfectGuard = true;
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetBow)
            {
                // Values other than 0 and 1 leave the bow state unchanged.
                if (ins.xEvent.afAlterableValues[0] == 0) { xOwnerObject.bBowReady = false; }
                else if (ins.xEvent.afAlterableValues[0] == 1) { xOwnerObject.bBowReady = true; }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.CallBackAnimation)
            {
                // Slot 0 selects a callback family, and most families read slot 1 as a sub-option.
                if (ins.xEvent.afAlterableValues[0] == 0)
                {
                    if (xOwnerObject.xCurrentSpellActivation != null)
                    {
                        xOwnerObject.xCurrentSpellActivation.AnimationActivationCallback(ins.xEvent.sCustomScript);
                    }
                }
                else if (ins.xEvent.afAlterableValues[0] == 1)
                {
                    Program.GetTheGame()._TreasureMap_UncoverTreasure(xOwnerObject.Owner);
                }
                else if (ins.xEvent.afAlterableValues[0] == 2)
                {
                    // sCustomScript chooses the collider group, with All as the default when it
                    // matches neither name; slot 1 equal to 0 deactivates it and anything else
                    // activates it.
                    CollisionComponent.ColliderGroup enGroup = CollisionComponent.ColliderGroup.All;
                    if (ins.xEvent.sCustomScript == "Movement") { enGroup = CollisionComponent.ColliderGroup.Movement; }
                    else if (ins.xEvent.sCustomScript == "Combat") { enGroup = CollisionComponent.ColliderGroup.Combat; }

                    if (ins.xEvent.afAlterableValues[1] == 0)
                    {
                        xOwnerObject.xCollisionComponent.DeactivateGroup(enGroup);
                    }
                    else
                    {
                        xOwnerObject.xCollisionComponent.ActivateGroup(enGroup);
                    }
                }
                else if (ins.xEvent.afAlterableValues[0] == 3)
                {
                    // Slot 1 equal to 0 releases the charge if the button is up and either this is
                    // not a client or the charge does not hold release back for clients; otherwise
                    // only the startup is marked over. Slot 1 equal to 1 runs the spell callback,
                    // and 2 passes the instruction to the charge.
                    if (ins.xEvent.afAlterableValues[1] == 0)
                    {
                        if (xOwnerObject.xCurrentSpellCharge != null)
                        {
                            if (xOwnerObject.xCurrentSpellCharge.bButtonReleased 
                                && (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client 
                                || !xOwnerObject.xCurrentSpellCharge.bStopReleaseForClients))
                            { xOwnerObject.xCurrentSpellCharge.Release(); }
                            else
                            { xOwnerObject.xCurrentSpellCharge.bStartupOver = true; }
                        }
                    }
                    else if (ins.xEvent.afAlterableValues[1] == 1)
                    {
                        if (xOwnerObject.xCurrentSpellCharge != null)
                        {
                            xOwnerObject.xCurrentSpellCharge.ExecuteSpellCallback();
                        }
                    }
                    else if (ins.xEvent.afAlterableValues[1] == 2)
                    {
                        if (xOwnerObject.xCurrentSpellCharge != null)
                        {
                            xOwnerObject.xCurrentSpellCharge.OnAnimationCallback(ins);
                        }
                    }
                }
                else if (ins.xEvent.afAlterableValues[0] == 4)
                {
                    if (ins.xEvent.afAlterableValues[1] == 0)
                    {
                        return;
                    }
                }
                else if (ins.xEvent.afAlterableValues[0] == 5)
                {
                    // Slot 1 selects: 0 plays a one-handed swing sound, 1 a two-handed one, 2
                    // samples the surface and plays footstep feedback, 3 samples only, and 4
                    // resets to Normal. Both swing cues need a buffer weapon and pick the laser
                    // sound by weapon type.
                    if (ins.xEvent.afAlterableValues[1] == 0)
                    {
                        if (xOwnerObject.Owner.xEquipment.xBufferWeapon == null) { return; }
                        ItemCodex.ItemTypes enWeapon = xOwnerObject.Owner.xEquipment.DisplayWeapon.enItemType;
                        if (enWeapon == ItemCodex.ItemTypes._OneHanded_LaserSword || enWeapon == ItemCodex.ItemTypes._OneHanded_RedLaserSword)
                        {
                            Program.GetTheGame().xSoundSystem.PlayCue("1HSwingLaser01", xOwnerObject);
                        }
                        else
                        {
                            Program.GetTheGame().xSoundSystem.PlayCue("1HSwing02", xOwnerObject);
                        }
                    }
                    else if (ins.xEvent.afAlterableValues[1] == 1)
                    {
                        if (xOwnerObject.Owner.xEquipment.xBufferWeapon == null) { return; }
                        ItemCodex.ItemTypes enWeapon = xOwnerObject.Owner.xEquipment.DisplayWeapon.enItemType;
                        if (enWeapon == ItemCodex.ItemTypes._TwoHanded_LaserClaymore)
                        {
                            Program.GetTheGame().xSoundSystem.PlayCue("1HSwingLaser01", xOwnerObject);
                        }
                        else
                        {
                            Program.GetTheGame().xSoundSystem.PlayCue("TwohandedSwing", xOwnerObject);
                        }
                    }
                    else if (ins.xEvent.afAlterableValues[1] == 2)
                    {
                        // A transparent surface map point means Normal. Blue 0, or the
                        // TimeTown_Map02 zone with virtual height above -40, also means Normal.
                        // Otherwise red 255 means Snow, then blue 255 Water, then blue 200 Wet;
                        // any other colour leaves the surface as it was.
                        Color cCheckO = Program.game.xLevelMaster.xCurrentLevel.xSurfaceMap.GetPoint(xTransform.v2Pos);
                        if (cCheckO != Color.Transparent)
                        {
                            if (cCheckO.B == 0 || (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.TimeTown_Map02 &&
                            fVirtualHeight > -40))
                            {
                                xOwnerObject.enCurrentSurface = PlayerEntity.EnvironmentSurface.Normal;
                            }
                            else
                            {
                                if (cCheckO.R == 255) { xOwnerObject.enCurrentSurface = PlayerEntity.EnvironmentSurface.Snow; }
                                else if (cCheckO.B == 255) { xOwnerObject.enCurrentSurface = PlayerEntity.EnvironmentSurface.Water; }
                                else if (cCheckO.B == 200) { xOwnerObject.enCurrentSurface = PlayerEntity.EnvironmentSurface.Wet; }
                            }
                        }
                        else
                        {
                            xOwnerObject.enCurrentSurface = PlayerEntity.EnvironmentSurface.Normal;
                        }

                        // Sticky ground replaces the surface footstep. The spawn point is nudged
                        // for animations 4 to 7, with one offset on rendered frame 3 and another
                        // on all other frames.
                        bool bShit = xOwnerObject.xRunningInShit.IsRunningInShit;
                        if (bShit)
                        {
                            Vector2 v2Extra = xOwnerObject.xTransform.v2Pos;
                            if (iActiveAnimation == 4)
                            {
                                if (GetCurrentAnimation().iRenderedFrame == 3)
                                    v2Extra += new Vector2(1, 1);
                                else
                                    v2Extra += new Vector2(-2, 1);
                            }
                            else if (iActiveAnimation == 5)
                            {
                                if (GetCurrentAnimation().iRenderedFrame == 3)
                                    v2Extra += new Vector2(0, -2);
                                else
                                    v2Extra += new Vector2(0, 1);
                            }
                            else if (iActiveAnimation == 6)
                            {
                                if (GetCurrentAnimation().iRenderedFrame == 3)
                                    v2Extra += new Vector2(-2, 1);
                                else
                                    v2Extra += new Vector2(1, 1);
                            }
                            else if (iActiveAnimation == 7)
                            {
                                if (GetCurrentAnimation().iRenderedFrame == 3)
                                    v2Extra += new Vector2(0, -2);
                                else
                                    v2Extra += new Vector2(0, 1);
                            }
                            // Slime spawns three particles, a big one first and then two small.
                            // Red slime moves the effect enum two members further. Each particle
                            // gets a random unit direction with speed 0.5 to 1.0, a first count of
                            // 35 to 59, and a time warp of 0.7 to 1.3.
                            if (xOwnerObject.xRunningInShit.iRunningInGreenSlime + xOwnerObject.xRunningInShit.iRunningInRedSlime > 0)
                            {
                                Random rand = CAS.RandomInVisual;
                                for (int i = 0; i < 3; ++i)
                                {
                                    Vector2 randPush = new Vector2(-1f + ((float)rand.NextDouble() * 2), -1f + ((float)rand.NextDouble() * 2));
                                    // A zero vector cannot be normalised, so it is replaced with
                                    // (1,0) first.
                                    if (randPush == Vector2.Zero) { randPush = new Vector2(1, 0); }
                                    randPush = randPush.SafeNormalized();

                                    SortedAnimated.SortedAnimatedEffects enUse = SortedAnimated.SortedAnimatedEffects.GreenSlimeStepBig;
                                    if (i >= 1) { enUse = SortedAnimated.SortedAnimatedEffects.GreenSlimeStepSmall; }
                                    if (xOwnerObject.xRunningInShit.iRunningInRedSlime > 0)
                                    {
                                        enUse += 2;
                                    }

                                    float rand2 = (float)rand.NextDouble();
                                    SortedAnimated xEff = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Extra, enUse, randPush * (0.5f +
                                        (float)(Program.GetTheGame().randomInVisual.NextDouble() * 0.5f)),
                                        35 + (int)(25 * rand2), 25, 0.9f));

                                    xEff.xRenderComponent.fVirtualHeight += fVirtualHeight;
                                    (xEff.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + rand2 * 0.6f;
                                }
                                Program.GetTheGame().xSoundSystem.PlayCue("RunHoney", xOwnerObject);
                            }
                            else if (xOwnerObject.xRunningInShit.iRunningInHoney > 0)
                            {
                                // Honey uses the same three-particle pattern with honey effects,
                                // and no colour shift.
                                Random rand = CAS.RandomInVisual;
                                for (int i = 0; i < 3; ++i)
                                {
                                    Vector2 randPush = new Vector2(-1f + ((float)rand.NextDouble() * 2), -1f + ((float)rand.NextDouble() * 2));
                                    if (randPush == Vector2.Zero) { randPush = new Vector2(1, 0); }
                                    randPush = randPush.SafeNormalized();

                                    SortedAnimated.SortedAnimatedEffects enUse = SortedAnimated.SortedAnimatedEffects.HoneyStepBig;
                                    if (i >= 1) { enUse = SortedAnimated.SortedAnimatedEffects.HoneyStepSmall; }
                                    float rand2 = (float)rand.NextDouble();
                                    SortedAnimated xEff = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Extra, enUse, randPush * (0.5f +
                                        (float)(Program.GetTheGame().randomInVisual.NextDouble() * 0.5f)),
                                        35 + (int)(25 * rand2), 25, 0.9f));

                                    xEff.xRenderComponent.fVirtualHeight += fVirtualHeight;
                                    (xEff.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + rand2 * 0.6f;
                                }
                                Program.GetTheGame().xSoundSystem.PlayCue("RunHoney", xOwnerObject);

                            }
                        }
                        else
                        {
                            // Without sticky ground, the surface chooses the feedback: Normal
                            // plays only a sound, while Snow, Water and Wet also place a step
                            // effect at a nudged position.
                            if (xOwnerObject.enCurrentSurface == PlayerEntity.EnvironmentSurface.Normal)
                            {
                                Program.GetTheGame().xSoundSystem.PlayCue("Footstep", xOwnerObject);
                            }
                            else if (xOwnerObject.enCurrentSurface == PlayerEntity.EnvironmentSurface.Snow)
                            {
                                Vector2 v2Extra = xOwnerObject.xTransform.v2Pos;
                                Program.GetTheGame().xSoundSystem.PlayCue("RunSnow", xOwnerObject);
                                if (iActiveAnimation == 4)
                                {
                                    if (GetCurrentAnimation().iRenderedFrame == 3)
                                        v2Extra += new Vector2(1, 1);
                                    else
                                        v2Extra += new Vector2(-2, 1);
                                }
                                else if (iActiveAnimation == 5)
                                {
                                    if (GetCurrentAnimation().iRenderedFrame == 3)
                                        v2Extra += new Vector2(0, -2);
                                    else
                                        v2Extra += new Vector2(0, 1);
                                }
                                else if (iActiveAnimation == 6)
                                {
                                    if (GetCurrentAnimation().iRenderedFrame == 3)
                                        v2Extra += new Vector2(-2, 1);
                                    else
                                        v2Extra += new Vector2(1, 1);
                                }
                                else if (iActiveAnimation == 7)
                                {
                                    if (GetCurrentAnimation().iRenderedFrame == 3)
                                        v2Extra += new Vector2(0, -2);
                                    else
                                        v2Extra += new Vector2(0, 1);
                                }

                                SortedAnimated.SortedAnimatedEffects enUse = SortedAnimated.SortedAnimatedEffects.SnowStepUp;
                                // Directions 0 and 2 use the up-facing snow print; all others use
                                // the right-facing one.
                                if (xOwnerObject.byAnimationDirection != 0 && xOwnerObject.byAnimationDirection != 2)
                                {
                                    enUse = SortedAnimated.SortedAnimatedEffects.SnowStepRight;
                                }

                                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Extra, enUse));
                            }
                            else if (xOwnerObject.enCurrentSurface == PlayerEntity.EnvironmentSurface.Water)
                            {
                                Vector2 v2Extra = xOwnerObject.xTransform.v2Pos;
                                Program.GetTheGame().xSoundSystem.PlayCue("RunWater", xOwnerObject);
                                if (iActiveAnimation == 4)
                                {
                                    if (GetCurrentAnimation().iRenderedFrame == 3)
                                        v2Extra += new Vector2(1, 1);
                                    else
                                        v2Extra += new Vector2(-2, 1);
                                }
                                else if (iActiveAnimation == 5)
                                {
                                    if (GetCurrentAnimation().iRenderedFrame == 3)
                                        v2Extra += new Vector2(0, -2);
                                    else
                                        v2Extra += new Vector2(0, -1);
                                }
                                else if (iActiveAnimation == 6)
                                {
                                    if (GetCurrentAnimation().iRenderedFrame == 3)
                                        v2Extra += new Vector2(-2, 0);
                                    else
                                        v2Extra += new Vector2(1, 0);
                                }
                                else if (iActiveAnimation == 7)
                                {
                                    if (GetCurrentAnimation().iRenderedFrame == 3)
                                        v2Extra += new Vector2(0, -2);
                                    else
                                        v2Extra += new Vector2(0, -1);
                                }

                                // The water step copies this component's virtual height, unlike
                                // the snow step.
                                SortedAnimated xAdd = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Extra, SortedAnimated.SortedAnimatedEffects.WaterStep));
                                xAdd.xRenderComponent.fVirtualHeight = fVirtualHeight;
                            }
                            else if (xOwnerObject.enCurrentSurface == PlayerEntity.EnvironmentSurface.Wet)
                            {
                                Vector2 v2Extra = xOwnerObject.xTransform.v2Pos;
                                Program.GetTheGame().xSoundSystem.PlayCue("RunWater", xOwnerObject);
                                if (iActiveAnimation == 4)
                                {
                                    if (GetCurrentAnimation().iRenderedFrame == 3)
                                        v2Extra += new Vector2(1, 1);
                                    else
                                        v2Extra += new Vector2(-2, 1);
                                }
                                else if (iActiveAnimation == 5)
                                {
                                    if (GetCurrentAnimation().iRenderedFrame == 3)
                                        v2Extra += new Vector2(0, -2);
                                    else
                                        v2Extra += new Vector2(0, -1);
                                }
                                else if (iActiveAnimation == 6)
                                {
                                    if (GetCurrentAnimation().iRenderedFrame == 3)
                                        v2Extra += new Vector2(-2, 0);
                                    else
                                        v2Extra += new Vector2(1, 0);
                                }
                                else if (iActiveAnimation == 7)
                                {
                                    if (GetCurrentAnimation().iRenderedFrame == 3)
                                        v2Extra += new Vector2(0, -2);
                                    else
                                        v2Extra += new Vector2(0, -1);
                                }

                                // Wet ground uses leaf rings that play three times faster,
                                // squashed to 60 percent height.
                                SortedAnimated xAdd = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Extra, SortedAnimated.SortedAnimatedEffects.WaterLeafRings));
                                (xAdd.xRenderComponent as AnimatedRenderComponent).fPersistentTimeWarp = 3;
                                xAdd.xRenderComponent.v2Scale = new Vector2(1, 0.6f);
                            }
                        }
                    }
                    else if (ins.xEvent.afAlterableValues[1] == 3)
                    {
                        // Sampling only: Snow and Water are set and the method returns, a
                        // transparent point sets Normal, and other colours, including the wet
                        // value, keep the current surface.
                        Color cCheck = Program.game.xLevelMaster.xCurrentLevel.xSurfaceMap.GetPoint(xTransform.v2Pos);
                        if (cCheck != Color.Transparent)
                        {
                            if (cCheck.B == 0 || (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.TimeTown_Map02 &&
                            fVirtualHeight > -40))
                            {
                                xOwnerObject.enCurrentSurface = PlayerEntity.EnvironmentSurface.Normal;
                            }
                            else
                            {
                                if (cCheck.R == 255) { xOwnerObject.enCurrentSurface = PlayerEntity.EnvironmentSurface.Snow; return; }
                                else if (cCheck.B == 255) { xOwnerObject.enCurrentSurface = PlayerEntity.EnvironmentSurface.Water; return; }
                            }
                        }
                        else
                        {
                            xOwnerObject.enCurrentSurface = PlayerEntity.EnvironmentSurface.Normal;
                            return;
                        }
                    }
                    else if (ins.xEvent.afAlterableValues[1] == 4)
                    {
                        xOwnerObject.enCurrentSurface = PlayerEntity.EnvironmentSurface.Normal;
                        return;
                    }
                }
                else if (ins.xEvent.afAlterableValues[0] == 6)
                {
                    // Only sub-option 0 with an active attack phase doubles the damage modifier
                    // and sets knockback to 30.
                    if (ins.xEvent.afAlterableValues[1] == 0 && xOwnerObject.xAttackPhase != null)
                    {
                        xOwnerObject.xAttackPhase.xStats.fDamageModifier *= 2;
                        xOwnerObject.xAttackPhase.xStats.fKnockBack = 30;
                    }
                }
                else if (ins.xEvent.afAlterableValues[0] == 7)
                {
                    // Run-stop dust is skipped on water. Each direction 0 to 3 has its own offset
                    // and effect, and any other direction spawns nothing.
                    if (xOwnerObject.enCurrentSurface == PlayerEntity.EnvironmentSurface.Water) { return; }

                    SortedAnimated xBoomBoom = null;
                    if (xOwnerObject.byAnimationDirection == 0)
                    {
                        xBoomBoom = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerObject.xTransform.v2Pos + new Vector2(0, -7), SortedAnimated.SortedAnimatedEffects.RunStopUp));
                    }
                    else if (xOwnerObject.byAnimationDirection == 1)
                    {
                        xBoomBoom = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerObject.xTransform.v2Pos + new Vector2(5, 1), SortedAnimated.SortedAnimatedEffects.RunStopRight));
                    }
                    else if (xOwnerObject.byAnimationDirection == 2)
                    {
                        xBoomBoom = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerObject.xTransform.v2Pos + new Vector2(0, 7), SortedAnimated.SortedAnimatedEffects.RunStopRight));
                    }
                    else if (xOwnerObject.byAnimationDirection == 3)
                    {
                        xBoomBoom = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerObject.xTransform.v2Pos + new Vector2(-3, 1), SortedAnimated.SortedAnimatedEffects.RunStopRight));
                    }

                    if (xBoomBoom != null)
                    {
                        xBoomBoom.xRenderComponent.fVirtualHeight = fVirtualHeight;
                    }
                }
                else if (ins.xEvent.afAlterableValues[0] == 8)
                {
                    // Only when the owner has barrier HP and an active barrier instance is found.
                    if (xOwnerObject.xBaseStats.iBarrierHP > 0)
                    {
                        _Spells_BarrierInstance xBarr = _Spells_BarrierInstance.GetActiveInstanceOfPlayer(xOwnerObject.Owner);
                        if (xBarr != null) { xBarr.Wobble(); }
                    }
                }
                else if (ins.xEvent.afAlterableValues[0] == 9)
                {
                    // Needs a buffer weapon whose auto-attack spell is set, or the badge that
                    // gives every weapon wand projectiles; otherwise nothing is queued.
                    if (xOwnerObject.Owner.xEquipment.xBufferWeapon == null 
                        || (xOwnerObject.Owner.xEquipment.xBufferWeapon.enAutoAttackSpell == WeaponInfo.AutoAttackSpell.None
                        && !xOwnerObject.Owner.xEquipment.HasBadge(PinCodex.PinType.AllWeaponsFireWandProjectiles))) { return; }
                    xOwnerObject.iTryWandProjectileSpawnIn = 1;
                }
                else if (ins.xEvent.afAlterableValues[0] == 10)
                {
                    // Off the client, the potion activates when one is queued and is usable, or
                    // when the owner is not the local player. On a client, the local player gets
                    // only a 30-frame drink cooldown.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        if (xOwnerObject.xPotionToDrink != null && (xOwnerObject.xPotionToDrink.CanUse || CAS.LocalPlayer != xOwnerObject.Owner))
                        {            
                            Program.game._Player_ActivatePotion(xOwnerObject.Owner, xOwnerObject.xPotionToDrink.enType);
                        }
                    }
                    else
                    {
                        if (xOwnerObject == CAS.LocalPlayer.xEntity)
                        {
                            xOwnerObject.iClientDrinkCooldown = 30;
                        }
                    }
                }
                else if (ins.xEvent.afAlterableValues[0] == 11)
                {
                    // Same split as option 10, but it always activates a health potion off the
                    // client.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Program.game._Player_ActivatePotion(xOwnerObject.Owner, ItemCodex.ItemTypes._Consumable_HealthPotion);
                    }
                    else
                    {
                        if (xOwnerObject == CAS.LocalPlayer.xEntity)
                        {
                            xOwnerObject.iClientDrinkCooldown = 30;
                        }
                    }
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.PlaySound)
            {
                // Slot 0 equal to 1 makes the cue positional; sCustomScript names the cue.
                bool bPositional = false;
                if (ins.xEvent.afAlterableValues[0] == 1) { bPositional = true; }
                Program.GetTheGame().xSoundSystem.PlayCue(ins.xEvent.sCustomScript, xOwnerObject, bPositional, false);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetAlpha)
            {
                // fAlpha scales the frame and glow draws in Render and ReflectionRender.
                fAlpha = ins.xEvent.afAlterableValues[0];
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetMoveColliderWeight)
            {
                // The owner's movement collider weight is overwritten with slot 0.
                xOwnerObject.xCollisionComponent.xMovementCollider.fWeight = ins.xEvent.afAlterableValues[0];
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetMovementSpeed)
            {
                // The owner's base movement speed is overwritten, and nothing here restores it.
                xOwnerObject.xBaseStats.fMovementSpeed = ins.xEvent.afAlterableValues[0];
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.CreateGhostImage)
            {
                // The ghost image is skipped entirely when effects are off; slot 0, if present,
                // sets how fast it fades.
                if (Program.GetTheGame().bEffectsOn)
                {
                    VFX_PlayerGhostImage xGhost = new VFX_PlayerGhostImage(this.xOwnerObject.Owner);
                    Program.GetTheGame()._EffectMaster_AddEffect(xGhost);
                    if (ins.xEvent.afAlterableValues.Length > 0)
                    {
                        xGhost.fAlphaChange = ins.xEvent.afAlterableValues[0];
                    }
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetCameraShake)
            {
                // Shake is applied only when the local player is within 600 units of this player.
                if (Vector2.Distance(Program.GetTheGame().xLocalPlayer.xEntity.xTransform.v2Pos, xOwnerObject.xTransform.v2Pos) < 600.0f)
                {
                    this.xCamera.SetShake((int)ins.xEvent.afAlterableValues[0]);
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SkipFrameFractions)
            {
                // Adds a fraction of a frame, capped at one frame minus one warp step so no whole
                // frame is skipped. Example: tpf 6, warp 1 and value 10 give min(10, 5) = 5.
                fPassedTicks += Math.Min(ins.xEvent.afAlterableValues[0] * fAnimationTimeWarp, GetCurrentAnimation().iTicksPerFrame - fAnimationTimeWarp);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.OverrideHatDirection)
            {
                // Slot 0 is cast to a byte, and 4 restores the animation's own direction.
                byHatDirectionOverride = (byte)ins.xEvent.afAlterableValues[0];
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.OverrideHatRotation)
            {
                // Persists until SwitchAnimation zeroes it.
                fHatRotation = ins.xEvent.afAlterableValues[0];
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.ClearAttackphaseHitlist)
            {
                if (xOwnerObject.xAttackPhase != null)
                {
                    xOwnerObject.xAttackPhase.lxHitEntities.Clear();
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.PlayAnimationOfWantedQuad)
            {
                // Plays slot 0 plus a direction: byWantedNextDirection, or the owner's direction
                // when that is 4. Example: base 100 with direction 2 gives 102. IgnoreIfPlaying
                // keeps a running animation from restarting.
                ushort iAnim = (ushort)ins.xEvent.afAlterableValues[0];
                if (byWantedNextDirection == 4)
                {
                    iAnim += xOwnerObject.byAnimationDirection;
                }
                else
                {
                    iAnim += byWantedNextDirection;
                }
                SwitchAnimation(iAnim, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }
        /// <summary>
        /// Switches with IgnoreIfPlaying and time warp 1.
        /// </summary>
        public void SwitchAnimation(ushort iID)
        {
            SwitchAnimation(iID, Animation.CancelOptions.IgnoreIfPlaying, 1);
        }
        /// <summary>
        /// Switches with the given cancel option and time warp 1.
        /// </summary>
        public void SwitchAnimation(ushort iID, Animation.CancelOptions enCancelOptions)
        {
            SwitchAnimation(iID, enCancelOptions, 1);
        }
        /// <summary>
        /// Makes iID the active animation. Unknown ids return with nothing changed, and time warp
        /// is capped at 4. The old animation's interrupt instructions run, the owner's cancel flags
        /// and direction are taken from the new animation, ticks restart at 0, and the new
        /// animation's start instructions run last.
        /// </summary>
        public void SwitchAnimation(ushort iID, Animation.CancelOptions enCancelOptions, float p_fTimeWarp)
        {
            if (!dixAnimations.ContainsKey(iID)) { return; }
            if (p_fTimeWarp > 4) { p_fTimeWarp = 4; }

            // These resets happen before the same-animation check, so even an ignored switch
            // restores weapon, hat and hat rotation and drops pending catch-up steps.
            bRenderWeapon = true;
            bRenderHat = true;
            fHatRotation = 0;
            iClientSkipFrames = 0; iSkipFrameCounter = 0; bInSkipFrame = false;
            // UseDefault takes the active animation's own cancel option, or RestartIfPlaying if
            // the active id is not in the dictionary.
            if (enCancelOptions == Animation.CancelOptions.UseDefault)
            {
                if (dixAnimations.ContainsKey(iActiveAnimation))
                {
                    enCancelOptions = dixAnimations[iActiveAnimation].enCancelOptions;
                }
                else
                {
                    enCancelOptions = Animation.CancelOptions.RestartIfPlaying;
                }
            }
            if (iActiveAnimation == iID && enCancelOptions == Animation.CancelOptions.IgnoreIfPlaying)
            {
                return;
            }

            // Interrupt instructions run while the old animation is still active, including when
            // the same animation restarts.
            if (dixAnimations.ContainsKey(iActiveAnimation))
            {
                foreach (AnimationInstruction ins in dixAnimations[iActiveAnimation].lxAnimationInstructions)
                {
                    if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtInterrupt)
                    {
                        ParseInstruction(ins);
                    }
                }
            }

            // The owner's cancel flags are loaded from the new animation; the later assignment
            // sets bAttackCancelable from bIsAttackCancellable.
            xOwnerObject.bMoveCancelable
                = xOwnerObject.bAttackCancelable = dixAnimations[iID].bIsMoveCancellable;
            xOwnerObject.bSpellCancelable = dixAnimations[iID].bIsSpellCancellable;
            xOwnerObject.bAttackCancelable = dixAnimations[iID].bIsAttackCancellable;
            xOwnerObject.bFlashCancelable = dixAnimations[iID].bIsFlashCancellable;
            xOwnerObject.byAnimationDirection = dixAnimations[iID].byAnimationDirection;
            iActiveAnimation = iID;
            // Reset and a zero-tick Update put the new animation on its first frame before start
            // instructions read it.
            fPassedTicks = 0;
            dixAnimations[iID].Reset();
            dixAnimations[iID].Update(fPassedTicks);
            // Time warp, weapon order and direction overrides are reset before start instructions,
            // so those instructions can set them again.
            fAnimationTimeWarp = p_fTimeWarp;
            iWeaponRenderOrderOverride = 0;
            byHatDirectionOverride = 4;
            byWantedNextDirection = 4;

            enSpriteEffect = dixAnimations[iID].enSpriteEffect;
            // Rotation changes only when the new animation overrides it; otherwise the previous
            // fRotation is kept.
            if (dixAnimations[iID].bOverrideRotation)
            {
                fRotation = dixAnimations[iID].fRotation;
            }

            // Start instructions fire last, after all state for the new animation is in place.
            foreach (AnimationInstruction ins in dixAnimations[iActiveAnimation].lxAnimationInstructions)
            {
                if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtStart)
                {
                    ParseInstruction(ins);
                }
            }
        }
        /// <summary>
        /// True only for ids 100 to 999; for example, 99 and 1000 give false and 100 gives true.
        /// </summary>
        public static bool IsAnimationTimeWarpRelevant(ushort iAnimation)
        {
            if (iAnimation >= 100 && iAnimation < 1000) { return true; }

            return false;
        }
    }
}
