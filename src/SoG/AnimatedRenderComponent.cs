/*
 * Plays sprite animations for an entity: it stores animations by ushort ID, advances the active
 * one each Update by a time-warped tick count, and fires the instructions whose criteria match.
 * Those instructions are all routed through ParseInstruction. They can switch animation, jump or
 * freeze frames, move or destroy the owner, play sounds and spawn effects. SwitchAnimation runs
 * the old animation's TriggerAtInterrupt instructions, resets the new animation and then runs its
 * TriggerAtStart instructions. Render picks the base, per-pass alternate or twilight texture and
 * draws the current frame rectangle. It may route the draw through a color-replace shader or a
 * custom effect, reopening the caller's sprite batch afterwards. Pending client skip frames are
 * caught up by extra nested Update calls.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Animation-capable render component for buildings, enemies, and other similar things
    /// </summary>
    public class AnimatedRenderComponent : RenderComponent
    {
        /// <summary>
        /// Entity that movement, destruction, callback and enemy-specific instructions act on. It
        /// can be null (FromStatic passes null), so only events that don't touch the owner are
        /// usable then.
        /// </summary>
        public IEntity xOwnerObject;
        /// <summary>
        /// When true, PlaySound and PlayCue events return without playing anything.
        /// </summary>
        public bool bSilent;
        /// <summary>
        /// Animations keyed by ID. Render, Update and ReflectionRender index this directly with
        /// iActiveAnimation, so that ID must be a key or the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<ushort, Animation> dixAnimations = new Dictionary<ushort, Animation>();
        /// <summary>
        /// Texture chosen by the latest Render call; it is recomputed on every call before drawing.
        /// </summary>
        protected Texture2D txToUse;

        //Alternate textures for render pass textures
        public Dictionary<RenderMaster.PlayfieldRenderPass, Dictionary<ushort, Texture2D>> dditxAlternateTextures = new Dictionary<RenderMaster.PlayfieldRenderPass, Dictionary<ushort, Texture2D>>();

        /// <summary>
        /// How fast its animated; does it "twitch"? Default is 1
        /// </summary>
        public float fAnimationTimeWarp = 1f;

        /// <summary>
        /// Does not get reset on animation switch. Default is 1
        /// </summary>
        public float fPersistentTimeWarp = 1f;

        /// <summary>
        /// While true, SwitchAnimation returns at once. This also blocks switches requested by
        /// SwitchAnimation instructions and by SetAndSwitch.
        /// </summary>
        public bool bBlockAnimationSwitches;

        /// <summary>
        /// Number of extra updates still to run to catch up. Default is 0.
        /// </summary>
        public int iClientSkipFrames;
        /// <summary>
        /// Counts Updates while skip frames are pending. Every fourth count, or every second when
        /// more than three are pending, runs one extra Update.
        /// </summary>
        private int iSkipFrameCounter;
        /// <summary>
        /// Set during the nested catch-up Update so that call cannot itself start another catch-up.
        /// </summary>
        private bool bInSkipFrame;

        /// <summary>
        /// Links are kept unique by sID through AddVFXChainLink; removing a link disposes its
        /// rt2dOutput.
        /// </summary>
        private List<VFXChainLink> lxPostProcessChain = new List<VFXChainLink>();

        public ushort iActiveAnimation;
        /// <summary>
        /// Ticks since the active animation started, advanced by fAnimationTimeWarp per Update.
        /// SwitchAnimation sets it to 0, and GoToFrame, FreezeFrame, SkipFrameFractions and
        /// RepeatFromFrameXYTimes rewrite it.
        /// </summary>
        public float fPassedTicks;

        /// <summary>
        /// Keeps TriggerAtEnd instructions from firing again after the Update in which the end was
        /// first reached; SwitchAnimation clears it.
        /// </summary>
        public bool bEndOfEventsDone;

             
        /// <summary>
        /// When non-null, both render paths draw through the ColorReplace effect with these colors,
        /// and xEffectWrapper is ignored.
        /// </summary>
        public Vector4[] av4ColorReplace;

        /// <summary>
        /// The owner may be null; see FromStatic.
        /// </summary>
        public AnimatedRenderComponent(IEntity p_xOwnerObject)
        {
            enType = RenderComponent.ComponentType.AnimatedRenderComponent;
            xOwnerObject = p_xOwnerObject;
        }

        #region One-overs

        /// <summary>
        /// Method to not have to construct the key-value pair of seed and Texture2D
        /// </summary>
        /// <param name="enPass">The render pass in which this texture is rendered (the seeds are PlayfieldRenderPass enumeration values)</param>
        /// <param name="iAnimation">The Animation ID (the actual number, not the animation instruction ID) that this Texture2D replaces</param>
        /// <param name="txTexture">The Texture2D reference to use instead</param>
        public void AddAlternateTexture(RenderMaster.PlayfieldRenderPass enPass, ushort iAnimation, Texture2D txTexture)
        {
            // The inner dictionary for a pass is created on first use. A later call for the same
            // pass and animation ID overwrites the earlier texture.
            if (!dditxAlternateTextures.ContainsKey(enPass))
                dditxAlternateTextures[enPass] = new Dictionary<ushort, Texture2D>();
            
            dditxAlternateTextures[enPass][iAnimation] = txTexture;
        }

        #endregion

        #region Post-Processing Chain System

        /// <summary>
        /// Any link with the same sID is removed and disposed first, so IDs stay unique. An index
        /// of -1 appends; any other index inserts and must lie in 0..Count, counted after that
        /// removal.
        /// </summary>
        public void AddVFXChainLink(VFXChainLink xAdd, int iIndex = -1)
        {
            RemoveVFXChainLink(xAdd.sID);

            if (iIndex == -1)
                lxPostProcessChain.Add(xAdd);
            else
                lxPostProcessChain.Insert(iIndex, xAdd);
        }

        /// <summary>
        /// Stops at the first match, which is enough because AddVFXChainLink never leaves two links
        /// with one sID.
        /// </summary>
        public void RemoveVFXChainLink(string sID)
        {
            for (int i = 0; i < lxPostProcessChain.Count; ++i)
            {
                if (lxPostProcessChain[i].sID == sID)
                {
                    lxPostProcessChain[i].bDisposed = true;
                    // The link is flagged disposed and its output render target is released before
                    // it leaves the list.
                    lxPostProcessChain[i].rt2dOutput.Dispose();
                    lxPostProcessChain.RemoveAt(i);
                    return;
                }
            }
        }

        public bool HasVFXChainLink(string sID)
        {
            for (int i = 0; i < lxPostProcessChain.Count; ++i)
            {
                if (lxPostProcessChain[i].sID == sID)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Flags and disposes every link's output, then empties the list.
        /// </summary>
        public void ClearVFXChain()
        {
            for (int i = 0; i < lxPostProcessChain.Count; ++i)
            {
                lxPostProcessChain[i].bDisposed = true;
                lxPostProcessChain[i].rt2dOutput.Dispose();
            }

            lxPostProcessChain.Clear();
        }
        #endregion

        #region Render stuff

        /// <summary>
        /// Modifies the SnatchRenderComponent. Needed to do an entire render chain, including pre-draws and post-draws
        /// </summary>
        /// <param name="snatch">The SnatchRenderComponent</param>
        /// <param name="Device">The GraphicsDevice</param>
        public override void SnatchRender(SnatchRenderComponent snatch, GraphicsDevice Device, SpriteBatch spriteBatch)
        {
            // Draws only the current frame into a new render target exactly one cell in size, then
            // hands scale and offset to the snatch. GetCurrentAnimation must not return null here.
            int iWidth = GetCurrentAnimation().iCellWidth;
            int iHeight = GetCurrentAnimation().iCellHeight;

            // A new render target is created on every call and stored on the snatch.
            snatch.rt2dRenderTarget = new RenderTarget2D(Device, iWidth, iHeight, false,
                SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            Device.SetRenderTarget(snatch.rt2dRenderTarget);
            Device.Clear(Color.Transparent);
            // This batch is ended at the bottom of the method. Every branch below leaves a batch
            // open so that final End always balances.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

            Texture2D txUsed = dixAnimations[iActiveAnimation].txTexture;

            // Used both as draw position and as origin, so the frame's top-left lands at (0,0) of
            // the target. For example, offset (16,24) gives (16-16, 24-24) = (0,0). Rotation then
            // pivots around that offset point.
            Vector2 v2Offset = dixAnimations[iActiveAnimation].v2PositionOffset;

            //Special parse one - if this is "in a pass" that has alternate textures, then pick the currect one
            if (RenderMaster.enCurrentPass != RenderMaster.PlayfieldRenderPass.Normal && dditxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass) && dditxAlternateTextures[RenderMaster.enCurrentPass].ContainsKey(iActiveAnimation))
            {
                // Alternates apply here only outside the Normal pass; Render also checks the
                // Normal pass.
                txUsed = dditxAlternateTextures[RenderMaster.enCurrentPass][iActiveAnimation];
            }

            //Twilight mode?
            if (CAS.LocalPlayer.xEntity.bInTwilightMode)
            {
                // Twilight here follows the local player's mode, whereas Render follows
                // RenderMaster.NowRenderingTwilight.
                if (dixAnimations[iActiveAnimation].txTwilightTexture != null)
                    txUsed = dixAnimations[iActiveAnimation].txTwilightTexture;
            }

            // With a disposed texture nothing is drawn, but the snatch is still marked successful
            // with a transparent target.
            if (!txUsed.IsDisposed)
            {
                if (av4ColorReplace != null)
                {
                    // An effect can only be bound at Begin, so the batch is ended, the color set
                    // is loaded into ColorReplace, and a new batch is begun with that effect.
                    spriteBatch.End();
                    RenderMaster.ChangeClothingSetInShader_IncompleteSet(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, av4ColorReplace);
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);
                    // Drawn at scale 1 so the frame fits the one-cell target; the component's
                    // scale travels separately in snatch.v2Scale.
                    spriteBatch.Draw(txUsed, v2Offset,
                        dixAnimations[iActiveAnimation].recCurrentFrame,
                        cColor * fAlpha, fRotation, v2Offset, 1.0f,
                        enSpriteEffect, 0f);
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);    //So the stuff below doesn't need to "know" about the end... its end will be called that way
                }
                else if (xEffectWrapper == null)
                    spriteBatch.Draw(txUsed, v2Offset,
                        dixAnimations[iActiveAnimation].recCurrentFrame,
                        cColor * fAlpha, fRotation, v2Offset, 1.0f,
                        enSpriteEffect, 0f);
                else
                {
                    spriteBatch.End();

                    //Load effect file values in
                    foreach (KeyValuePair<string, float> kvpValue in dsfFloatShaderParameters)
                    {
                        // Each stored float is written into the effect parameter of the same name
                        // before Begin binds the effect.
                        xEffectWrapper.xEffect.Parameters[kvpValue.Key].SetValue(kvpValue.Value);
                    }


                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffectWrapper.xEffect);
                    spriteBatch.Draw(txUsed, v2Offset,
                        dixAnimations[iActiveAnimation].recCurrentFrame,
                        cColor * fAlpha, fRotation, v2Offset, 1.0f,
                        enSpriteEffect, 0f);
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);    //So the stuff below doesn't need to "know" about the end... its end will be called that way
                }
            }

            spriteBatch.End();
            // Scale and animation offset are stored for whoever later draws the snatched target.
            snatch.v2Scale = v2Scale;
            snatch.v2Offset = dixAnimations[iActiveAnimation].v2PositionOffset;
            snatch.bSnatchedSuccessful = true;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // The plain null texture skips everything, including delRenderBefore and chained
            // renders. txNullTex_ForceRender is a different reference and passes this check.
            if (dixAnimations[iActiveAnimation].txTexture == RenderMaster.txNullTex) return;

            // Hook that draws before this component, into the same open batch.
            if (delRenderBefore != null)
                delRenderBefore(spriteBatch);

            // Texture priority, last one wins: base texture, then the alternate for the current
            // pass, then the twilight texture.
            txToUse = dixAnimations[iActiveAnimation].txTexture;

            //Special parse - if this is "in a pass" that has alternate textures, then pick the currect one
            if (dditxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass) && dditxAlternateTextures[RenderMaster.enCurrentPass].ContainsKey(iActiveAnimation))
            {
                // Unlike SnatchRender, an alternate registered for the Normal pass is also used
                // here.
                txToUse = dditxAlternateTextures[RenderMaster.enCurrentPass][iActiveAnimation];
            }

            //Twilight mode?
            if (RenderMaster.NowRenderingTwilight && dixAnimations[iActiveAnimation].txTwilightTexture != null)
            {
                txToUse = dixAnimations[iActiveAnimation].txTwilightTexture;
            }

            //Special parse - ColorReplace
            if (av4ColorReplace != null)
            {
                spriteBatch.End();
                RenderMaster.ChangeClothingSetInShader_IncompleteSet(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, av4ColorReplace);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);
                // Screen position is world position plus render offset, minus camera top-left
                // times parallax, each side made whole by Vector2_ToInts. For example, pos
                // (100,50), offset (0,-8), camera (40,20) and parallax (0.5,0.5) give (100,42) -
                // (20,10) = (80,32). The animation offset is the origin, so that point of the
                // frame lands there.
                spriteBatch.Draw(txToUse, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
                    dixAnimations[iActiveAnimation].recCurrentFrame,
                    cColor * fAlpha, fRotation, dixAnimations[iActiveAnimation].v2PositionOffset, v2Scale,
                    enSpriteEffect, 0f);
                spriteBatch.End();
                // Reopens a batch with fixed default settings, so the caller, who must have a
                // batch open on entry, still has one to End.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);    //So the stuff below doesn't need to "know" about the end... its end will be called that way
            }
            //Normal
            else if (xEffectWrapper == null)
                spriteBatch.Draw(txToUse, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
                    dixAnimations[iActiveAnimation].recCurrentFrame,
                    cColor * fAlpha, fRotation, dixAnimations[iActiveAnimation].v2PositionOffset, v2Scale,
                    enSpriteEffect, 0f);
            else    //Apply Effect
            {
                // Ended so the custom effect can be bound by the Begin below.
                spriteBatch.End();

                //Load effect file values in
                foreach (KeyValuePair<string, float> kvpValue in dsfFloatShaderParameters)
                {
                    xEffectWrapper.xEffect.Parameters[kvpValue.Key].SetValue(kvpValue.Value);
                }

                //For cooldown effect, set the sampler state to point clamp
                if (xEffectWrapper == Program.game.dsxEffects["Cooldown"])
                {
                    Program.game.GraphicsDevice.Textures[1] = HudRenderComponent.txCooldownReference_180split;
                    Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;
                }

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffectWrapper.xEffect);
                spriteBatch.Draw(txToUse, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
                    dixAnimations[iActiveAnimation].recCurrentFrame,
                    cColor * fAlpha, fRotation, dixAnimations[iActiveAnimation].v2PositionOffset, v2Scale,
                    enSpriteEffect, 0f);
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);    //So the stuff below doesn't need to "know" about the end... its end will be called that way
            }

            #region Additions (priority given to additions)

            // Chained components are drawn after this sprite in the same deferred batch, so they
            // appear on top.
            for (int i = 0; i < lxChainRender.Count; ++i)
            {
                lxChainRender[i].Render(spriteBatch);
            }
            #endregion
        }

        public override void ReflectionRender(SpriteBatch spriteBatch)
        {
            // Draws the base texture mirrored vertically, ignoring alternates, twilight, color
            // replace and effects.
            if (dixAnimations[iActiveAnimation].txTexture == RenderMaster.txNullTex || bDoNotRenderReflection) return;

            // Render offset is subtracted rather than added, and v2ReflectionOffset shifts the
            // mirror image.
            spriteBatch.Draw(dixAnimations[iActiveAnimation].txTexture, Utility.Vector2_ToInts(xTransform.v2Pos - v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + v2ReflectionOffset,
                dixAnimations[iActiveAnimation].recCurrentFrame,
                cColor * fAlpha, fRotation, new Vector2(dixAnimations[iActiveAnimation].v2PositionOffset.X, dixAnimations[iActiveAnimation].recCurrentFrame.Height - dixAnimations[iActiveAnimation].v2PositionOffset.Y),
                v2Scale,
                enSpriteEffect | SpriteEffects.FlipVertically, 0f);

            // Chained components also draw their reflections.
            for (int i = 0; i < lxChainRender.Count; ++i)
            {
                lxChainRender[i].ReflectionRender(spriteBatch);
            }
        }

        public override Rectangle GetBounds()
        {
            // Top-left is position minus animation offset plus render offset, each cast to int
            // separately; size is one cell. For example, pos (100,50), offset (16,30) and no
            // render offset give (84,20).
            return new Rectangle((int)xTransform.v2Pos.X - (int)GetCurrentAnimation().v2PositionOffset.X + (int)v2OffsetRenderPos.X, (int)xTransform.v2Pos.Y - (int)GetCurrentAnimation().v2PositionOffset.Y + (int)v2OffsetRenderPos.Y,
                GetCurrentAnimation().iCellWidth, GetCurrentAnimation().iCellHeight);
        }

        /// <summary>
        /// Returns null for an ID that isn't a key. Callers in this class that dereference the
        /// result need the active ID to be present.
        /// </summary>
        public Animation GetCurrentAnimation()
        {
            if (dixAnimations.ContainsKey(iActiveAnimation))
                return dixAnimations[iActiveAnimation];

            return null;
        }

        /// <summary>
        /// Order matters: effect timer, tick advance, instructions, end flag, CheckLogicFrame, base
        /// update, chained updates, then catch-up. Frame triggers rely on the logic frame not yet
        /// being advanced during this Update.
        /// </summary>
        public override void Update()
        {
            // Zero means no timed effect. A positive timer counts down one per Update and clears
            // the effect on reaching zero.
            if (iEffectTimer > 0)
            {
                iEffectTimer--;
                if (iEffectTimer == 0)
                    ClearEffect();
            }

            // With warp 0.5 the ticks run 0.5, 1.0, 1.5 and so on, so each frame lasts twice as
            // many Updates.
            fPassedTicks += 1f * fAnimationTimeWarp;
            dixAnimations[iActiveAnimation].Update(fPassedTicks);

            // Captured before the instructions run. If one switches animation, this still refers
            // to the old one, while GetCurrentAnimation calls in the loop return the new one.
            Animation xCurrentAnimation = dixAnimations[iActiveAnimation];

            #region Parse Animation Instructions
            // The foreach walks the list of the animation that was active when the loop started.
            foreach (AnimationInstruction ins in dixAnimations[iActiveAnimation].lxAnimationInstructions)
            {
                // At-end instructions fire only while bEndOfEventsDone is false, which is once per
                // reaching the end.
                if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtEnd && xCurrentAnimation.bAtEnd)
                {
                    if (!bEndOfEventsDone)
                        ParseInstruction(ins);
                }
                else if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtFrameX || ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerONCEAtFrameX || ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerYTimesAtFrameX)
                {
                    // X in values[0] is 1-based. The trigger matches when the rendered frame is
                    // X-1 and the logic frame still lags at X-2, i.e. only on the Update the
                    // rendered frame reaches X. For example, X=3 needs rendered 2 and logic 1. X=1
                    // instead matches rendered 0 with the logic frame on the last frame, after a
                    // wrap.
                    if (GetCurrentAnimation().iRenderedFrame + 1 == ins.xCriteria.afAlterableValues[0] && GetCurrentAnimation().iLogicFrame + 2 == ins.xCriteria.afAlterableValues[0] ||
                        ins.xCriteria.afAlterableValues[0] == 1 && xCurrentAnimation.iRenderedFrame + 1 == 1 && GetCurrentAnimation().iLogicFrame + 1 == GetCurrentAnimation().iEndFrame)
                    {
                        if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerONCEAtFrameX)
                        {
                            // ONCE uses values[1] as a fired flag. The flag stays set on the
                            // instruction object until something resets it.
                            if (ins.xCriteria.afAlterableValues[1] > 0) continue;
                            ins.xCriteria.afAlterableValues[1] = 1;
                        }
                        if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerYTimesAtFrameX)
                        {
                            // YTimes uses values[1] as the limit and values[2] as the count of
                            // firings so far.
                            if (ins.xCriteria.afAlterableValues[2] >= ins.xCriteria.afAlterableValues[1]) continue;
                            ins.xCriteria.afAlterableValues[2]++;

                        }
                        ParseInstruction(ins);
                    }

                }
                else if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtFramesXtoY)
                {
                    // Fires once per frame boundary while the rendered frame lies in X..Y
                    // (1-based). The second test checks that the whole-frame count rose by exactly
                    // one this Update. For example, with 4 ticks per frame and warp 1, ticks 8
                    // gives 2 against 7/4=1 and fires, while ticks 9 gives 2 against 2 and does
                    // not. An Update that jumps two boundaries gives a difference of 2 and does
                    // not fire.
                    if (GetCurrentAnimation().iRenderedFrame >= ins.xCriteria.afAlterableValues[0] - 1 && GetCurrentAnimation().iRenderedFrame <= ins.xCriteria.afAlterableValues[1] - 1 &&
                        (int)(fPassedTicks / GetCurrentAnimation().iTicksPerFrame) == (int)((fPassedTicks - fAnimationTimeWarp) / GetCurrentAnimation().iTicksPerFrame) + 1)
                    {
                        ParseInstruction(ins);
                    }
                }
                else if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerOnceAfterXTicks)
                {
                    // values[1] is the fired flag and values[0] the tick threshold.
                    if (ins.xCriteria.afAlterableValues[1] == 0 && fPassedTicks >= ins.xCriteria.afAlterableValues[0])
                    {
                        ins.xCriteria.afAlterableValues[1] = 1;
                        ParseInstruction(ins);
                    }
                }
                else if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerEveryXTicks)
                {
                    // Uses truncated ticks, so X must be non-zero. With warp 0.5 and X=10, ticks
                    // 10.0 and 10.5 both truncate to 10 and fire twice; a warp above 1 can step
                    // over a multiple.
                    if (((int)fPassedTicks) % ((int)ins.xCriteria.afAlterableValues[0]) == 0)
                        ParseInstruction(ins);
                }
                else if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAlwaysAfterXTicks && (fPassedTicks >= ins.xCriteria.afAlterableValues[0]))
                {
                    // Fires on every Update from tick X onward.
                    ParseInstruction(ins);
                }

            }
            #endregion
            // The end is marked done only if no instruction switched to a different animation
            // during this Update.
            if (xCurrentAnimation.iID == iActiveAnimation && xCurrentAnimation.bAtEnd)
                bEndOfEventsDone = true;

            #region GetCurrentAnimation().CheckLogicFrame()
            // The logic frame is advanced only after the instructions have compared against it.
            GetCurrentAnimation().CheckLogicFrame(fPassedTicks);
            #endregion

            base.Update();

            #region Additions

            // Chained components that unregister are dropped; i-- keeps the loop on the element
            // that moved into the freed slot.
            for (int i = 0; i < lxChainRender.Count; ++i)
            {
                lxChainRender[i].Update();
                if (!lxChainRender[i].bRegistered)
                    lxChainRender.RemoveAt(i--);
            }
            #endregion

            #region Client skip frames (jumps up and down)
            
            // For example, with 2 pending the extra Updates come at counts 4 and 8. With 5 pending
            // the divider is 2 until three remain. The counter is never reset, so the first extra
            // Update can come sooner.
            if (!bInSkipFrame && iClientSkipFrames > 0)
            {
                iSkipFrameCounter++;
                int iDivider = 4;
                if (iClientSkipFrames > 3)
                    iDivider = 2;   //Catch up faster in case the client is far behind

                if (iSkipFrameCounter % iDivider == 0)
                {
                    bInSkipFrame = true;
                    iClientSkipFrames--;
                    // The nested call runs a full Update, instructions included, with bInSkipFrame
                    // blocking further nesting.
                    Update();
                    bInSkipFrame = false;
                }
            }
            #endregion
        }


        /// <summary>
        /// Dispatches one instruction by event type. Several events use their own afAlterableValues
        /// as persistent counters, so their state lives on the instruction object.
        /// </summary>
        private void ParseInstruction(AnimationInstruction ins)
        {
            if (ins.xEvent.enEventType == AnimInsEvent.EventType.SwitchAnimation)
            {
                // values[0] is the target ID. RestartIfPlaying restarts the animation even if it
                // is already active.
                if (ins.xEvent.afAlterableValues.Length < 1) return;

                SwitchAnimation((ushort)ins.xEvent.afAlterableValues[0], Animation.CancelOptions.RestartIfPlaying);

                if (ins.xEvent.afAlterableValues.Length >= 2)
                {
                    // An optional values[1] overrides the starting tick of the new animation. If
                    // the switch was blocked, this tick jump lands on the current animation
                    // instead.
                    fPassedTicks = ins.xEvent.afAlterableValues[1];
                    GetCurrentAnimation().Update(fPassedTicks);
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.RunDelegate)
            {
                if (ins.xEvent.xDelegateFunction != null)
                    ins.xEvent.xDelegateFunction();
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetMoveCancel)
            {
                // Zero clears move-cancel on the current animation; any other value sets it.
                if (ins.xEvent.afAlterableValues[0] == 0)
                    GetCurrentAnimation().bIsMoveCancellable = false;
                else
                    GetCurrentAnimation().bIsMoveCancellable = true;

                if (xOwnerObject.enEntityType == IEntity.EntityType.Enemy) return;
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.FreezeFrame)
            {
                // values[0] is the number of Updates to hold and values[1] the count so far. Each
                // hold undoes this Update's tick advance and steps the logic frame back. For
                // example, {5,0} holds five Updates.
                if (ins.xEvent.afAlterableValues[1] < ins.xEvent.afAlterableValues[0])
                {
                    ins.xEvent.afAlterableValues[1]++;
                    fPassedTicks -= fAnimationTimeWarp;
                    GetCurrentAnimation().iLogicFrame -= 1;
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.FreezeFrameRandomly)
            {
                // -1 marks an unchosen duration, which is then picked once as values[0] plus
                // RandomInVisual.Next of (values[1] - values[0]). values[2] counts the holds.
                if (ins.xEvent.afAlterableValues[3] == -1)
                    ins.xEvent.afAlterableValues[3] = ins.xEvent.afAlterableValues[0] + CAS.RandomInVisual.Next((int)(ins.xEvent.afAlterableValues[1] - ins.xEvent.afAlterableValues[0]));

                if (ins.xEvent.afAlterableValues[2] < ins.xEvent.afAlterableValues[3])
                {
                    ins.xEvent.afAlterableValues[2]++;
                    fPassedTicks -= fAnimationTimeWarp;
                    GetCurrentAnimation().iLogicFrame -= 1;
                }
            }

            //Movements
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.AddSmoothPush)
            {
                // The push is added to the owner's smooth push unless the animation disables
                // movement.
                if (!GetCurrentAnimation().bDisableAnimationMovement)
                    xOwnerObject.xTransform.v2SmoothPush += new Vector2(ins.xEvent.afAlterableValues[0], ins.xEvent.afAlterableValues[1]);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.CallBackAnimation)
            {
                xOwnerObject.OnAnimationCallback(ins);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.AdjustAlpha)
            {
                // Alpha is adjusted by the delta and clamped to 0..1.
                fAlpha += (ins.xEvent.afAlterableValues[0]);

                if (fAlpha > 1)
                {
                    fAlpha = 1;
                }
                else if (fAlpha < 0)
                {
                    fAlpha = 0;
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.AdjustRotation)
            {
                fRotation += ins.xEvent.afAlterableValues[0];
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SpecialClass)
            {
                ins.xEvent.RunSpecialEvent();
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetRotation)
            {
                fRotation = ins.xEvent.afAlterableValues[0];
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.LoopXTimes)
            {
                // Once the loop count reaches values[0], the animation is marked at end, which
                // lets TriggerAtEnd instructions fire.
                if (ins.xEvent.afAlterableValues[0] <= GetCurrentAnimation().iLoops)
                {
                    GetCurrentAnimation().bAtEnd = true;
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SkipFrameFractions)
            {
                // Jumps forward by a fraction of ticks, scaled by the warp, and refreshes the
                // frame.
                fPassedTicks += ins.xEvent.afAlterableValues[0] * fAnimationTimeWarp;
                GetCurrentAnimation().Update(fPassedTicks);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.GoToFrame)
            {
                int iPreviousLoops = GetCurrentAnimation().iLoops;
                // The 1-based frame that is current before CheckLogicFrame runs later in this
                // Update.
                int iCurrBeforeLogicAdvance = GetCurrentAnimation().iLogicFrame + 1;
                int iNewFrame = (int)ins.xEvent.afAlterableValues[0];

                //Reset the skipped triggers on next loop
                if (iNewFrame < iCurrBeforeLogicAdvance)
                {
                    // On a backward jump, frame triggers whose frame lies in new..current-1 are
                    // reset so they can fire again on the replay.
                    foreach (AnimationInstruction anim in GetCurrentAnimation().lxAnimationInstructions)
                    {
                        if ((anim.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtFrameX && Utility.IsWithinRange(anim.xCriteria.afAlterableValues[0],iNewFrame,iCurrBeforeLogicAdvance-1)) ||
                            (anim.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtFramesXtoY && (Utility.IsWithinRange(anim.xCriteria.afAlterableValues[0],iNewFrame,iCurrBeforeLogicAdvance-1) || Utility.IsWithinRange(anim.xCriteria.afAlterableValues[1],iNewFrame,iCurrBeforeLogicAdvance-1))) ||
                            (anim.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerYTimesAtFrameX && Utility.IsWithinRange(anim.xCriteria.afAlterableValues[0],iNewFrame,iCurrBeforeLogicAdvance-1)))
                            anim.Reset();
                    }
                }

                // Ticks become ticksPerFrame*(X-1) plus the ticks of completed loops, so the loop
                // count survives the jump. For example, 4 ticks per frame, X=3, 2 loops and end
                // frame 10 give 8+80=88.
                fPassedTicks = ((GetCurrentAnimation().iTicksPerFrame * ins.xEvent.afAlterableValues[0]) - GetCurrentAnimation().iTicksPerFrame) + (iPreviousLoops * GetCurrentAnimation().iTicksPerFrame * GetCurrentAnimation().iEndFrame);
                GetCurrentAnimation().Update(fPassedTicks);
                // The jump leaves the end state, so at-end handling does not continue after it.
                GetCurrentAnimation().bAtEnd = false;
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.ToBeDestroyed)
            {
                xOwnerObject.bToBeDestroyed = true;
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetDamageNumberOffset)
            {
                (xOwnerObject as Enemy).v2AnimationSpecificDamageNumberPosOffset = new Vector2(ins.xEvent.afAlterableValues[0], ins.xEvent.afAlterableValues[1]);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetCameraShake)
            {
                // values[0] is truncated to int for the shake strength.
                xCamera.SetShake((int)ins.xEvent.afAlterableValues[0]);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.PlaySound)
            {
                //Sound is suspended
                if (bSilent)
                    return;

                //Sound loading is above sound systme. Sound load might not be complete when the animation is in play (eg game startup)
                if (!Program.game.xLevelMaster.bLevelLoaded)
                    return;

                bool bLoop = false;

                // values[0]==1 loops the cue, an optional values[1]==1 registers it as pausable,
                // and an optional values[2]==1 plays it at a fixed position instead of on the
                // owner.
                if (ins.xEvent.afAlterableValues[0] == 1)
                    bLoop = true;

                SoundSystem.CueWrapper xPlayed;

                // With no owner, the cue always plays at this component's position.
                if (xOwnerObject != null && (ins.xEvent.afAlterableValues.Length <= 2 || ins.xEvent.afAlterableValues[2] != 1))
                    xPlayed = Program.GetTheGame().xSoundSystem.PlayCue(ins.xEvent.sCustomScript, xOwnerObject, bLoop, false);
                else
                    xPlayed = Program.GetTheGame().xSoundSystem.PlayCue(ins.xEvent.sCustomScript, xTransform.v2Pos);

                if (ins.xEvent.afAlterableValues.Length > 1 && ins.xEvent.afAlterableValues[1] == 1)
                    Program.GetTheGame().xSoundSystem.RegisterAsPausable(xPlayed);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.PlayCue)
            {
                // Like PlaySound, but always positional and with no loop or pause options.
                if (bSilent || !Program.game.xLevelMaster.bLevelLoaded)
                    return;

                Program.GetTheGame().xSoundSystem.PlayCue(ins.xEvent.sCustomScript, xTransform.v2Pos);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetAlpha)
            {
                fAlpha = ins.xEvent.afAlterableValues[0];
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetScale)
            {
                // One value sets uniform fScale; two values set v2Scale X and Y.
                if (ins.xEvent.afAlterableValues.Length == 1)
                    fScale = ins.xEvent.afAlterableValues[0];
                else
                {
                    v2Scale.X = ins.xEvent.afAlterableValues[0];
                    v2Scale.Y = ins.xEvent.afAlterableValues[1];
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.AdjustPosition)
            {
                Vector2 v2Adjust = new Vector2(ins.xEvent.afAlterableValues[0], ins.xEvent.afAlterableValues[1]);

                // The same delta is applied to both the local and the server position.
                xOwnerObject.xTransform.v2Pos += v2Adjust;
                xOwnerObject.xTransform.v2ServerPos += v2Adjust;
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.AdjustScale)
            {
                if (ins.xEvent.afAlterableValues.Length == 1)
                {
                    fScale += ins.xEvent.afAlterableValues[0];

                    // Scale is clamped at zero in both the uniform and the per-axis form.
                    if (fScale < 0) fScale = 0;
                }
                else
                {
                    v2Scale.X += ins.xEvent.afAlterableValues[0];
                    v2Scale.Y += ins.xEvent.afAlterableValues[1];

                    if (v2Scale.X < 0.0f) v2Scale.X = 0.0f;
                    if (v2Scale.Y < 0.0f) v2Scale.Y = 0.0f;
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetOffsetPosition)
            {
                v2OffsetRenderPos = new Vector2(ins.xEvent.afAlterableValues[0], ins.xEvent.afAlterableValues[1]);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.KillEnemy)
            {
                Enemy xCastedParent = xOwnerObject as Enemy;
                // Starts the enemy's death countdown at 1, unlike KillEnemy_Immediate, which
                // destroys it now.
                xCastedParent.iDeathCountdown = 1;
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.KillEnemy_Immediate)
            {
                Enemy xCastedParent = xOwnerObject as Enemy;
                xCastedParent.bToBeDestroyed = true;
                // Marks the enemy for destruction and then removes it through the entity master.
                Program.game._EntityMaster_DestroyEnemy(xCastedParent.iID, true, false);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetServerAnimationSynchInEnemy)
            {
                Enemy xCastedParent = xOwnerObject as Enemy;
                // Zero turns server animation sync off; any other value turns it on.
                if (ins.xEvent.afAlterableValues[0] == 0)
                    xCastedParent.bSyncAnimationWithServer = false;
                else
                    xCastedParent.bSyncAnimationWithServer = true;
            }
            //Like teleport ghost in bubble boss (horizontal flip)
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.CreateGhostImage)
            {
                // Only when effects are enabled. An optional values[0] is passed to the ghost
                // image with 0.7f and 0f.
                if (Program.GetTheGame().bEffectsOn)
                {
                    if (ins.xEvent.afAlterableValues.Length == 0)
                        Program.GetTheGame()._EffectMaster_AddEffect(
                            new VFX_GenericGhostImage(xTransform.v2Pos, this));
                    else
                        Program.GetTheGame()._EffectMaster_AddEffect(
                            new VFX_GenericGhostImage(xTransform.v2Pos, this, ins.xEvent.afAlterableValues[0], 0.7f, 0f));
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.ChangeTimeWarp)
            {
                // Multiplies, so repeats compound: 1 times 0.5 twice gives 0.25. It is reset to
                // p_fTimeWarp times fPersistentTimeWarp on the next switch.
                fAnimationTimeWarp *= ins.xEvent.afAlterableValues[0];
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.PlayEffect)
            {
                // The template effect is cloned for each play and placed at the owner's position.
                IEffect xAddee = ins.xEvent.xEffect.Clone();

                xAddee.xRenderComponent.xTransform.v2Pos = xOwnerObject.xTransform.v2Pos;

                // If values[2] is absent or 0, the offset moves the effect's position; otherwise
                // it becomes the effect's render offset.
                if (ins.xEvent.afAlterableValues.Length < 3 || ins.xEvent.afAlterableValues[2] == 0)
                    xAddee.xRenderComponent.xTransform.v2Pos += new Vector2(ins.xEvent.afAlterableValues[0], ins.xEvent.afAlterableValues[1]);
                else
                    xAddee.xRenderComponent.v2OffsetRenderPos = new Vector2(ins.xEvent.afAlterableValues[0], ins.xEvent.afAlterableValues[1]);

                // Adds this component's height plus 1 to the clone's own height.
                xAddee.xRenderComponent.fVirtualHeight += fVirtualHeight + 1;

                Program.GetTheGame()._EffectMaster_AddEffect(xAddee);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.RepeatFromFrameXYTimes)
            {
                // values[0] is the frame, values[1] the repeat limit and values[2] the count. For
                // example, frame 3 with 4 ticks per frame sets ticks to 8.
                if (ins.xEvent.afAlterableValues[2] < ins.xEvent.afAlterableValues[1])
                {
                    ins.xEvent.afAlterableValues[2]++;
                    GetCurrentAnimation().iLogicFrame = (int)ins.xEvent.afAlterableValues[0];
                    fPassedTicks = (ins.xEvent.afAlterableValues[0] - 1) * GetCurrentAnimation().iTicksPerFrame;
                }
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.SetVirtualHeight)
            {
                fVirtualHeight = ins.xEvent.afAlterableValues[0];
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.CancelCombo)
            {
                (xOwnerObject as Enemy).ComboEnd(0);
            }
            else if (ins.xEvent.enEventType == AnimInsEvent.EventType.ReleaseTransformFromMount)
            {
                // A new transform at the same position is given to both this component and the
                // owner.
                xOwnerObject.xTransform = (xTransform = new TransformComponent(xTransform.v2Pos));
            }
        }
        #endregion

        /// <summary>
        /// Hides the non-twilight textures of all aiIDs. If aiIDs is empty, all animations are hidden
        /// </summary>
        public void TurnToTwilightOnly(params ushort[] aiIDs)
        {
            //Hide all
            if (aiIDs == null || aiIDs.Length == 0)
            {
                // Every animation's base texture moves into its twilight slot, overwriting any
                // previous twilight texture. txNullTex_ForceRender then takes its place and still
                // passes Render's null check.
                foreach (Animation anim in dixAnimations.Values)
                {
                    anim.txTwilightTexture = anim.txTexture;
                    anim.txTexture = RenderMaster.txNullTex_ForceRender;
                }
                return;
            }
            
            // Each listed ID must be a key, or the indexer throws.
            foreach (ushort anim in aiIDs)
            {
                dixAnimations[anim].txTwilightTexture = dixAnimations[anim].txTexture;
                dixAnimations[anim].txTexture = RenderMaster.txNullTex_ForceRender;
            }
        }

        public void MirrorAllAnimations()
        {
            // Toggles between FlipHorizontally and None; any other flag value becomes
            // FlipHorizontally.
            foreach (Animation anim in dixAnimations.Values)
                anim.enSpriteEffect = (anim.enSpriteEffect == SpriteEffects.FlipHorizontally ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
        }

        public void SwitchAnimation(ushort iID)
        {
            // IgnoreIfPlaying makes repeated calls with the active ID do nothing.
            SwitchAnimation(iID, Animation.CancelOptions.IgnoreIfPlaying, 1f);
        }

        public void SwitchAnimation(ushort iID, Animation.CancelOptions enCancelOptions)
        {
            SwitchAnimation(iID, enCancelOptions, 1f);
        }

        public virtual void SwitchAnimation(ushort iID, Animation.CancelOptions enCancelOptions, float p_fTimeWarp)
        {
            // Blocked switches also skip the interrupt and start instructions.
            if (bBlockAnimationSwitches) return;

            if (xOwnerObject != null && xOwnerObject.enEntityType == IEntity.EntityType.Enemy)
                (xOwnerObject as Enemy).v2AnimationSpecificDamageNumberPosOffset = Vector2.Zero;        //In case some other animation switched it to something

            // UseCurrentAnimation substitutes the cancel option stored on the currently active
            // animation.
            if (enCancelOptions == Animation.CancelOptions.UseCurrentAnimation)
                enCancelOptions = dixAnimations[iActiveAnimation].enCancelOptions;

            // && binds tighter than ||. The method returns if the ID is already active under
            // IgnoreIfPlaying, or if the ID is not a key.
            if (iActiveAnimation == iID && enCancelOptions == Animation.CancelOptions.IgnoreIfPlaying || !dixAnimations.ContainsKey(iID))
                return;

            #region Trigger instructions at interrupt
            if (dixAnimations.ContainsKey(iActiveAnimation))
            {

                // Interrupt instructions run while the old animation is still active, even when
                // restarting the same ID.
                foreach (AnimationInstruction ins in dixAnimations[iActiveAnimation].lxAnimationInstructions)
                {
                    if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtInterrupt)
                    {
                        ParseInstruction(ins);
                    }
                }

            }
            #endregion

            iActiveAnimation = iID;
            fPassedTicks = 0;
            // The warp is reset on each switch; only fPersistentTimeWarp carries over.
            fAnimationTimeWarp = p_fTimeWarp * fPersistentTimeWarp;
            dixAnimations[iID].Reset();
            dixAnimations[iID].Update(fPassedTicks);
            // Pending catch-up frames are dropped because they belonged to the old animation.
            iClientSkipFrames = 0;

            enSpriteEffect = dixAnimations[iID].enSpriteEffect;
            // The animation's rotation is applied only when it overrides rotation; otherwise the
            // current rotation stays.
            if (dixAnimations[iID].bOverrideRotation) fRotation = dixAnimations[iID].fRotation;

            foreach (AnimationInstruction ins in dixAnimations[iActiveAnimation].lxAnimationInstructions)
            {
                if (ins.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtStart)
                {
                    // A start instruction that switches again recurses into this method.
                    ParseInstruction(ins);
                }
            }

            // Cleared after the start instructions, so the new animation's end events can fire.
            bEndOfEventsDone = false;
        }

        public void SkipToEnd()
        {
            Animation pAnim = GetCurrentAnimation();

            // Ticks are set to ticksPerFrame times end frame, e.g. 4*10=40; the next Update then
            // adds the warp on top.
            fPassedTicks = (pAnim.iTicksPerFrame * pAnim.iEndFrame);
            pAnim.Update(fPassedTicks);
        }

        /// <summary>
        /// Sets the only animation and swiches to it immediately
        /// </summary>
        public static void SetAndSwitch(AnimatedRenderComponent xRC, Animation xAnim)
        {
            // Only key 0 is overwritten; other entries stay in the dictionary.
            xRC.dixAnimations[0] = xAnim;
            // RestartIfPlaying resets the animation even if 0 is already active, but
            // bBlockAnimationSwitches still stops it.
            xRC.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
        }

        /// <summary>
        /// An animated component showing the texture of a static one, at the same place and
        /// height, so it can be given animations later.
        /// </summary>
        public static AnimatedRenderComponent FromStatic(StaticRenderComponent xStatic)
        {
            // With no owner, instructions that use the owner cannot be used on this component.
            AnimatedRenderComponent xRC = new AnimatedRenderComponent(null);
            xRC.xTransform = xStatic.xTransform;
            xRC.fVirtualHeight = xStatic.fVirtualHeight;
            // A single animation with ID 0 is built from the static texture and offset.
            SetAndSwitch(xRC, new Animation(0, 0, xStatic.txTexture, xStatic.v2Offset));
            return xRC;
        }
    }
}
