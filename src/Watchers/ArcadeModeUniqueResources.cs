/*
 * Defines Watcher subclasses that carry out short timed behaviours through a per-frame Update and,
 * for some, OnAdd and OnRemove hooks. Most count frames in a field and set bToBeDestroyed when
 * done, leaving actual removal to whatever holds the watcher. Several move an entity along a
 * straight ground line while lifting its drawn sprite by an arc curve and scaling a shadow
 * registered underneath it. Others delay a collider change, rotate or track a render offset, spawn
 * effects inside a rectangle, or draw a new-fish banner. One offers a choice between Chaos upgrade
 * plates that the local player picks by standing on one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using SoG;

namespace Watchers
{
    /// <summary>
    /// Watcher to create choice between Choas upgrades
    /// </summary>
    public class ArcadeModeChaosUpgradeChoice : Watcher
    {
        /// <summary>
        /// Parallel lists: index i of lxPlates, lrecPlate and lxEffectMos describe the same choice,
        /// so entries are added only through AddUpgradeChoice to keep them aligned.
        /// </summary>
        public List<RogueLikeMode.Chaos_UpgradePlate> lxPlates = new List<RogueLikeMode.Chaos_UpgradePlate>();
        public List<Rectangle> lrecPlate = new List<Rectangle>();
        public List<SortedAnimated> lxEffectMos = new List<SortedAnimated>();

        /// <summary>
        /// Applies the chosen plate to the local player and marks every other choice's effect for
        /// destruction, leaving the picked one alone. It then retires the watcher so no second
        /// plate can fire. iMos must be a valid index into all three lists.
        /// </summary>
        public void Activate(int iMos)
        {
            RogueLikeMode.Chaos_UpgradePlate xPlate = lxPlates[iMos];
            RogueLikeMode.Chaos_UpgradePlate.Activate(xPlate, CAS.LocalPlayer);

            for (int iCounter = 0; iCounter < lxEffectMos.Count; iCounter++)
            { if(iMos != iCounter) lxEffectMos[iCounter].bToBeDestroyed = true; }

            bToBeDestroyed = true;
        }

        public void AddUpgradeChoice(RogueLikeMode.Chaos_UpgradePlate xPlate, Rectangle recSpace, SortedAnimated xEffect)
        {
            lxPlates.Add(xPlate);
            lrecPlate.Add(recSpace);
            lxEffectMos.Add(xEffect);
        }

        /// <summary>
        /// Tests the local player's position, converted to a point, against each plate rectangle in
        /// insertion order. The first rectangle that contains it wins, and returning right after
        /// Activate stops later plates from also firing in the same frame.
        /// </summary>
        public override void Update()
        {
            Vector2 v2PlayerPos = CAS.LocalPlayer.xEntity.xTransform.v2Pos;
            for (int iCounter = 0; iCounter < lrecPlate.Count; iCounter++)
            {
                if (lrecPlate[iCounter].Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                {
                    Activate(iCounter); return;
                }
            }
        }
    }

    /// <summary>
    /// Shows a timed GUI banner for a newly obtained fish: a frame, a localized header, and the
    /// item's name and image. A brief white flash plays at the start and a fade runs near the end,
    /// and iCounter drives both the animation and the lifetime.
    /// </summary>
    public class NewFishInAquariumWatcher : Watcher
    {
        public DelegateRenderComponent delRender;
        public int iCounter = 0;
        public ItemDescription xItemDesc;


        /// <summary>
        /// The item description is fetched once here and reused on every Render for the name, the
        /// font lookup and the image.
        /// </summary>
        public NewFishInAquariumWatcher(ItemCodex.ItemTypes enType)
        {
            xItemDesc = ItemCodex.GetItemDescription(enType);
        }

        /// <summary>
        /// Registers Render as a GUI render delegate, which OnRemove unregisters. The pickup cue
        /// plays once when the watcher is added.
        /// </summary>
        public override void OnAdd()
        {
            delRender = new DelegateRenderComponent(Render);
            Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);

            Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Itempickup");
        }

        public void Render(SpriteBatch spriteBatch)
        {
            int iTimeBeforeDiminish = 8;
            int iTimeToDiminish = 4;
            int iStayTime = 180;
            int iFadeTime = 30;
            float fScale = 1f + (1f - (iCounter / (float)(iTimeBeforeDiminish))) * 0.1f;
            float fWhiteShader = 1f - ((iCounter - iTimeBeforeDiminish) / (float)(iTimeToDiminish));
            if (fWhiteShader > 1f) fWhiteShader = 1f;

            fScale = 1f;
            // The flash strength falls linearly with the frame count: 1 at frame 0, 0.5 at frame 4
            // and 0 at frame 8, after which the white pass below is skipped.
            fWhiteShader = 1f - (iCounter / (float)(iTimeBeforeDiminish));

            Vector2 v2DepictingPos = new Vector2(212, 291);
            // The same vector is added to the base position and passed as the origin when drawing
            // this texture. At scale 1 the two cancel, so the texture's top-left lands exactly on
            // v2DepictingPos.
            Vector2 v2TextureCenter = v2DepictingPos + Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_NewFish);
            if (iCounter >= 0)
            {
                float fFade = 1f;
                // Full opacity until frame 180, then a linear fade over 30 frames. fFade is 0.5 at
                // frame 195 and 0 at frame 210, well before Update ends the watcher at 300.
                if (iCounter >= iStayTime) fFade = 1f - (iCounter - iStayTime) / (float)(iFadeTime);

                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_NewFish, v2TextureCenter, null, Color.White * fFade, 0f, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_NewFish), 1f, SpriteEffects.None, 0f);

                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_NewFish, v2DepictingPos + new Vector2(127, 15), null, Color.White*fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_NewFish), 1f, SpriteEffects.None, 0f);
                SpriteFont sfFont = CAS.GetAppropriateFont("Items",xItemDesc.sNameLibraryHandle, FontManager.FontType.Bold8Spacing1);

                #region Draw Strings
                Vector2 v2TextPos = v2DepictingPos + new Vector2(127, 34);

                // The drop shadow is drawn first: the same string one pixel down-right in 40%
                // black, with the white text on top. Both use half the measured size, converted to
                // whole numbers, as the origin, so the name is centred on v2TextPos.
                spriteBatch.DrawString(sfFont, xItemDesc.sFullName, v2TextPos + new Vector2(1, 1), Color.Black * 0.4f*fFade, 0f, (sfFont.MeasureString(xItemDesc.sFullName) / 2f).Vector2_ToInts(), 1, SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(sfFont, xItemDesc.sFullName, v2TextPos, Color.White * fFade, 0f, (sfFont.MeasureString(xItemDesc.sFullName) / 2f).Vector2_ToInts(), 1, SpriteEffects.None, 0.0f);
                
                spriteBatch.Draw(xItemDesc.txDisplayImage, v2DepictingPos + new Vector2(28, 26), null, Color.White*fFade, 0f, Utility.PointToVector2(xItemDesc.txDisplayImage), 1f, SpriteEffects.None, 0f);
                #endregion
            }

            if (fWhiteShader > 0)
            {
                // The RenderAsWhite effect can only be applied when a batch begins, so the current
                // batch is ended and restarted with it. The frame texture is then drawn again with
                // alpha fWhiteShader to tint it white. A new batch is begun without the effect
                // afterwards so later GUI drawing continues normally.
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsWhite"].xEffect);

                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_NewFish, v2TextureCenter, null, Color.White*fWhiteShader, 0f, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_NewFish), fScale, SpriteEffects.None, 0);
                
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
            }

        }

        public override void OnRemove()
        {
            if (delRender != null)
                delRender.Unregister();
        }

        public override void Update()
        {
            // Advances one frame per update, and Render only reads the counter, so all of the
            // banner's timing follows updates. The watcher ends at frame 300.
            iCounter++;
            if (iCounter >= 300) this.bToBeDestroyed = true;
        }
    }

    /// <summary>
    /// Waits a given number of updates, then moves a collision component to another collider layer.
    /// When running as server it also sends that change over the network.
    /// </summary>
    public class ChangeColliderLayerInXFrames : Watcher
    {
        private CollisionComponent xComponent;
        private int iTimer;
        private int ibitLayer;
        private bool bSend;

        public ChangeColliderLayerInXFrames(CollisionComponent xComponent, int iTimer, int ibitLayer, bool bSend = false)
        {
            this.xComponent = xComponent;
            this.iTimer = iTimer;
            this.ibitLayer = ibitLayer;
            this.bSend = bSend;
        }

        public override void Update()
        {
            // The timer is checked after it is decremented. A start value of 1 or less therefore
            // fires on the first update, and a value of 5 fires on the fifth.
            iTimer--;
            if (iTimer <= 0)
            {
                bToBeDestroyed = true;
                xComponent.ChangeColliderLayer(ibitLayer);

                // The collider's owner is mapped to a kind code (0 enemy, 1 NPC, 2 dynamic
                // environment) plus its ID. Any other owner type leaves iType at -1, and no
                // message is sent.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    if (xComponent.xMovementCollider != null)
                    {
                        int iType = -1; ushort iID = 0;
                        if (xComponent.xMovementCollider.xOwnerObject is Enemy) { iType = 0; iID = (xComponent.xMovementCollider.xOwnerObject as Enemy).iID; }
                        if (xComponent.xMovementCollider.xOwnerObject is NPC) { iType = 1; iID = (xComponent.xMovementCollider.xOwnerObject as NPC).iID; }
                        if (xComponent.xMovementCollider.xOwnerObject is DynamicEnvironment) { iType = 2; iID = (xComponent.xMovementCollider.xOwnerObject as DynamicEnvironment).iID; }

                        if (iType != -1)
                        {
                            // Message layout: message type byte, kind byte, ushort ID, then the
                            // int layer. It is sent on channel 11 as reliable ordered, so
                            // receivers get layer changes in the order they were sent.
                            OutMessage xMessage = Program.game._Network_CreateMessage();
                            xMessage.Write((byte)NetworkMessageType.EntityColliderLayerChange);
                            xMessage.Write((byte)iType);
                            xMessage.Write(iID);
                            xMessage.Write(ibitLayer);
                            Program.game._Network_SendMessage(xMessage, 11, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same countdown as the layer watcher but sets a collider property on a group
    /// instead. It sends no network message.
    /// </summary>
    public class ChangeColliderPropertyInXFrames : Watcher
    {
        private CollisionComponent xComponent;
        private CollisionComponent.ColliderGroup enGroup;
        private CollisionComponent.ColliderProperty enProperty;
        private int iTimer;

        public ChangeColliderPropertyInXFrames(CollisionComponent xComponent, CollisionComponent.ColliderGroup enGroup, CollisionComponent.ColliderProperty enProperty, int iTimer)
        {
            this.xComponent = xComponent;
            this.enGroup = enGroup;
            this.enProperty = enProperty;
            this.iTimer = iTimer;
        }

        public override void Update()
        {
            iTimer--;
            if (iTimer <= 0)
            {
                bToBeDestroyed = true;
                xComponent.SetPropertyInGroup(enGroup, enProperty);
            }
        }
    }

    /// <summary>
    /// Flies a dynamic environment object from v2Origin to v2Target over iTravelTime updates,
    /// lifting its sprite along an arc and scaling its shadow. On landing it can switch animation,
    /// clear effects and set a final virtual height.
    /// </summary>
    public class DynamicEnvironmentFlyingInArcWatcher : Watcher
    {
        public DynamicEnvironment xEn;
        public Vector2 v2Origin;
        public Vector2 v2Target;
        public float fMaxHeight;
        public int iTravelTime;

        /// <summary>
        /// An fVirtualHeightOnEnd of -100 and an iAnimationOnLand of ushort.MaxValue are sentinels
        /// meaning leave that property unchanged. Callers set these public fields after
        /// construction to turn the behaviour on.
        /// </summary>
        public float fVirtualHeightAtStart;
        public float fVirtualHeightOnEnd = -100;
        public ushort iAnimationOnLand = ushort.MaxValue;
        public bool bClearShadersOnLand = true;
        public float fBaseShadowSize = 1f;

        public bool bUpdateRenderComponent;

        public Utility.BaseFunction delUpdateDelegate = null;
        public int iCounter = 0;
        public StaticRenderComponent xShadowRC;

        public DynamicEnvironmentFlyingInArcWatcher(DynamicEnvironment xEn, Vector2 v2Origin, Vector2 v2Target, float fMaxHeight, int iTravelTime, ushort iAnimationOnLand = ushort.MaxValue, float fBaseShadowSize = 1f, bool bUpdateRenderComponent = true)
        {
            this.xEn = xEn;

            this.iAnimationOnLand = iAnimationOnLand;
            this.v2Origin = v2Origin;
            this.v2Target = v2Target;
            this.fMaxHeight = fMaxHeight;
            this.iTravelTime = iTravelTime;
            this.fBaseShadowSize = fBaseShadowSize;
            this.bUpdateRenderComponent = bUpdateRenderComponent;

            // Captured at construction so the virtual-height interpolation starts from the value
            // the object had before the flight.
            fVirtualHeightAtStart = xEn.xRenderComponent.fVirtualHeight;
        }

        public override void OnAdd()
        {
            // The shadow follows the entity's transform and is offset by its texture's bounds
            // centre. Targeting and all collider groups are switched off for the flight. Only the
            // landing branch of Update turns them back on, since OnRemove only unregisters the
            // shadow.
            xShadowRC = new StaticRenderComponent(Program.GetTheGame().Content.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Spawn/smallshadow"), xEn.xTransform);
            xShadowRC.v2Offset = Utility.PointToVector2(xShadowRC.txTexture.Bounds.Center);
            xShadowRC.fAlpha = 1;
            xShadowRC.fScale = fBaseShadowSize;
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xShadowRC);

            xEn.xBaseStats.bUntargetable = true;
            xEn.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
        }

        public override void OnRemove()
        {
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xShadowRC);
        }

        public override void Update()
        {
            iCounter++;

            if(bUpdateRenderComponent) xEn.xRenderComponent.Update();
            if (delUpdateDelegate != null) delUpdateDelegate();

            // fPercent climbs from 1/iTravelTime to 1 over the flight. The ground position is a
            // straight lerp, while the curve value of that percent, times fMaxHeight, sets how far
            // the sprite is drawn above the ground.
            float fPercent = iCounter / (float)iTravelTime;
            float fCurveCounter = Utility.Percent_RealAndragrad(fPercent);
            xEn.xTransform.v2Pos = Vector2.Lerp(v2Origin, v2Target, fPercent);
            xEn.xRenderComponent.v2OffsetRenderPos.Y = -fCurveCounter * fMaxHeight;

            // Alpha drops from the 1 set in OnAdd to 0.4 once flight starts. The scale maps a
            // curve value c to 1.4 - 0.5c, so c of 0 gives 1.4 and c of 1 gives 0.9, then
            // multiplied by fBaseShadowSize.
            xShadowRC.fAlpha = 0.4f;
            xShadowRC.fScale = (1f-fCurveCounter) * 0.5f + 0.9f;
            xShadowRC.fScale *= fBaseShadowSize;

            if (fVirtualHeightOnEnd != -100)
                xEn.xRenderComponent.fVirtualHeight = MathHelper.Lerp(fVirtualHeightAtStart, fVirtualHeightOnEnd, fPercent);

            // Equality is enough because iCounter rises by exactly one per update, so landing
            // happens on the update that reaches iTravelTime.
            if (iCounter == iTravelTime)
            {
                if (iAnimationOnLand != ushort.MaxValue)
                    xEn.xRenderComponent.SwitchAnimation(iAnimationOnLand, Animation.CancelOptions.RestartIfPlaying);


                if (bClearShadersOnLand)
                    xEn.xRenderComponent.ClearEffect();

                if (fVirtualHeightOnEnd != -100)
                    xEn.xRenderComponent.fVirtualHeight = fVirtualHeightOnEnd;

                xEn.xBaseStats.bUntargetable = false;
                bToBeDestroyed = true;
                xEn.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
            }
        }
    }

    /// <summary>
    /// Each update sets a render component's offset to its starting offset plus the enemy's current
    /// render offset and damage-number offset. It never sets bToBeDestroyed itself.
    /// </summary>
    public class TrackRenderOffsetWithEnemy : Watcher
    {
        Vector2 v2StartOffset;
        Enemy xEnemy;
        RenderComponent rcTracking;

        public TrackRenderOffsetWithEnemy(RenderComponent rcTracking, Enemy xEn)
        {
            this.rcTracking = rcTracking;
            this.xEnemy = xEn;
            this.v2StartOffset = rcTracking.v2OffsetRenderPos;
        }

        public override void Update()
        {
            rcTracking.v2OffsetRenderPos = v2StartOffset + xEnemy.xRenderComponent.v2OffsetRenderPos + xEnemy.v2AnimationSpecificDamageNumberPosOffset;
        }
    }

    /// <summary>
    /// Turns a render component by fRotationPerStep every iTimePerRotation updates; with 4 frames
    /// per step the rotation changes on updates 4, 8 and 12. iTimePerRotation must be nonzero
    /// because it is the modulus divisor.
    /// </summary>
    public class RotateInSteps : Watcher
    {
        public RenderComponent rc;
        public float fRotationPerStep;
        public int iTimePerRotation;

        public bool bRestoreRotationOnDestroy;

        private int iCounter = 0;
        public int iDestroyAt = -1;

        public RotateInSteps(RenderComponent rc, float fRotationPerStep, int iTimePerRotation, int iDestroyAt = -1, bool bRestoreRotationOnDestroy = true)
        {
            this.rc = rc;
            this.fRotationPerStep = fRotationPerStep;
            this.iTimePerRotation = iTimePerRotation;

            this.iDestroyAt = iDestroyAt;

            this.bRestoreRotationOnDestroy = bRestoreRotationOnDestroy;
        }

        public override void Update()
        {
            iCounter++;
            if (iCounter % iTimePerRotation == 0) rc.fRotation += fRotationPerStep;

            // The counter starts at 1 on the first update, so the default iDestroyAt of -1 is not
            // matched by the rising counter and rotation continues. Restoring sets the rotation to
            // 0, not to the value it had before.
            if (iCounter == iDestroyAt)
            {
                bToBeDestroyed = true;
                if (bRestoreRotationOnDestroy) rc.fRotation = 0;
            }
        }
    }

    /// <summary>
    /// Spawns one visual effect at a random spot in recInWorld each interval for iDuration updates.
    /// The interval scales from iBaseInterval toward iBaseInterval times
    /// fIntensityChangeOverDuration as time passes.
    /// </summary>
    public class CreateContinuousEffectsWithinArea : Watcher
    {
        public Microsoft.Xna.Framework.Rectangle recInWorld;
        public int iBaseInterval;
        public int iDuration;
        public float fIntensityChangeOverDuration;
        public SortedAnimated.SortedAnimatedEffects enEffect;
        public float fVirtualHeight;

        private int iCounter = 0;
        private int iPart = 0;

        public CreateContinuousEffectsWithinArea(SortedAnimated.SortedAnimatedEffects enEffect, Rectangle recInWorld, int iBaseInterval, int iDuration, float fIntensityChangeOverDuration = 1f, float fVirtualHeight = 0)
        {
            this.fVirtualHeight = fVirtualHeight;
            this.enEffect = enEffect;

            this.recInWorld = recInWorld;
            this.iBaseInterval = iBaseInterval;
            this.iDuration = iDuration;
            this.fIntensityChangeOverDuration = fIntensityChangeOverDuration;
        }

        public override void Update()
        {
            float fCurrentPercent = iCounter / (float)iDuration;
            // With a base of 10 and a change of 0.5, the interval is 10 at the start, 7 halfway
            // (7.5 truncated) and near 5 at the end. The Max keeps it at least 1, and a factor
            // above 1 makes spawns sparser over time.
            int iCurrentInterval = Math.Max((int)(iBaseInterval * MathHelper.Lerp(1f, fIntensityChangeOverDuration, fCurrentPercent)), 1);

            // iPart starts at 0 and resets only on a spawn, so the first effect appears after a
            // full interval rather than on the first update.
            if (iPart >= iCurrentInterval)
            {
                // The position uses the visual random source. The effect is built with an
                // unregistered layer and an unloaded region, handed to the effect master, then
                // given the configured virtual height.
                Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recInWorld, CAS.RandomInVisual);
                SortedAnimated xFire = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xFire.xRenderComponent.fVirtualHeight = fVirtualHeight;
                iPart = 0;
            }

            iCounter++; iPart++;

            if (iCounter >= iDuration)
                bToBeDestroyed = true;
        }
    }

    /// <summary>
    /// Arc flight for any IEntity. It can start partway up the arc and can make one extra, shorter
    /// and lower hop. At the end it either destroys itself or just stops, and can call delRunOnEnd.
    /// </summary>
    public class WhateverFlyingInArcWatcher : Watcher
    {
        public IEntity xWhatever;
        public RenderComponent xRenderComponent;

        public Vector2 v2Origin;
        public Vector2 v2Target;
        public float fMaxHeight;
        public float fStartHeightInProgress;
        public int iTravelTime;

        public float fSecondLoopFraction;
        public int iBounces;
        public Utility.BaseFunction delRunOnEnd;
        public bool bEnded;

        public float fVirtualHeightAtStart;
        public float fVirtualHeightOnEnd = -100;
        public ushort iAnimationOnLand = ushort.MaxValue;
        public bool bClearShadersOnLand = true;
        public float fBaseShadowSize = 1f;

        public bool bDestroyAtEnd = true;

        public Utility.BaseFunction delUpdateDelegate = null;
        public int iCounter = 0;
        public StaticRenderComponent xShadowRC;

      public WhateverFlyingInArcWatcher(IEntity xWhatever, Vector2 v2Origin, Vector2 v2Target, float fMaxHeight, int iTravelTime, ushort iAnimationOnLand = ushort.MaxValue, float fBaseShadowSize = 1f, float fStartHeight = 0f)
        {
            this.xWhatever = xWhatever;
            // The render component may be null; offset and virtual-height updates check for that
            // and skip it.
            if(xWhatever.GetRenderComponentIfAny() != null)
            this.xRenderComponent = xWhatever.GetRenderComponentIfAny();
            if (this.xRenderComponent != null) fVirtualHeightAtStart = this.xRenderComponent.fVirtualHeight;

            this.iAnimationOnLand = iAnimationOnLand;
            this.v2Origin = v2Origin;
            this.v2Target = v2Target;
            this.fMaxHeight = fMaxHeight;
            this.iTravelTime = iTravelTime;
            this.fBaseShadowSize = fBaseShadowSize;

            // Finds the first frame fraction at which the arc's height reaches fStartHeight, so
            // the flight begins at that point of the curve. If no frame reaches it, the fraction
            // stays 0 and the flight starts at the curve's beginning.
            for (int iCounter = 0; iCounter < iTravelTime; iCounter++)
            {
                float fPercent = iCounter / (float)iTravelTime;
                float fCurveCounter = Utility.Percent_RealAndragrad(fPercent);
                if (fCurveCounter * fMaxHeight >= fStartHeight)
                {
                    fStartHeightInProgress = fPercent;
                    break;
                }
            }
        }

        public override void OnAdd()
        {
            xShadowRC = new StaticRenderComponent(Program.GetTheGame().Content.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Spawn/smallshadow"), xWhatever.xTransform);
            xShadowRC.v2Offset = Utility.PointToVector2(xShadowRC.txTexture.Bounds.Center);
            xShadowRC.fAlpha = 1;
            xShadowRC.fScale = fBaseShadowSize;
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xShadowRC);
        }

        public override void OnRemove()
        {
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xShadowRC);
        }

        public override void Update()
        {
            // A watcher that has ended without being destroyed stays in place but does nothing
            // more.
            if (bEnded) return;

            iCounter++;

            if (delUpdateDelegate != null) delUpdateDelegate();

            float fPercent = iCounter / (float)iTravelTime;
            // Curve progress is remapped from 0..1 to fStartHeightInProgress..1. With a start
            // fraction of 0.4, halfway through the flight samples the curve at 0.7. The ground
            // position still lerps across the full origin-to-target span.
            float fCurveCounter = Utility.Percent_RealAndragrad(fStartHeightInProgress + (1f-fStartHeightInProgress) * fPercent);
            xWhatever.xTransform.v2Pos = Vector2.Lerp(v2Origin, v2Target, fPercent);
            if (xRenderComponent != null) xRenderComponent.v2OffsetRenderPos.Y = -fCurveCounter * fMaxHeight;

            xShadowRC.fAlpha = 0.4f;
            xShadowRC.fScale = (1f - fCurveCounter) * 0.5f + 0.9f;
            xShadowRC.fScale *= fBaseShadowSize;

            if (fVirtualHeightOnEnd != -100 && xRenderComponent != null)
                xRenderComponent.fVirtualHeight = MathHelper.Lerp(fVirtualHeightAtStart, fVirtualHeightOnEnd, fPercent);

            if (iCounter == iTravelTime)
            {
                if (iAnimationOnLand != ushort.MaxValue)
                    xRenderComponent.AsAnimated().SwitchAnimation(iAnimationOnLand, Animation.CancelOptions.RestartIfPlaying);

                if (fVirtualHeightOnEnd != -100 && xRenderComponent != null)
                    xRenderComponent.fVirtualHeight = fVirtualHeightOnEnd;

                // The first landing starts a second hop when fSecondLoopFraction is positive. Its
                // duration is scaled by the fraction, its height is quartered, and it continues in
                // the flight direction by half the fraction times the first distance. For example,
                // origin (0,0), target (100,0), fraction 0.5 and 60 frames give a 30-frame hop
                // from (100,0) to (125,0).
                iBounces++;
                if (iBounces == 1 && fSecondLoopFraction > 0f)
                {
                    iCounter = 0;
                    iTravelTime = (int)(iTravelTime * fSecondLoopFraction);
                    fStartHeightInProgress = 0f;
                    fMaxHeight /= 4f; 
                    Vector2 v2NewEnd = v2Target + Utility.Normalize(v2Target - v2Origin) * Vector2.Distance(v2Target, v2Origin) * (fSecondLoopFraction / 2f);
                    v2Origin = v2Target;
                    v2Target = v2NewEnd;
                }
                else
                {
                    if (bDestroyAtEnd) bToBeDestroyed = true;
                    else bEnded = true;

                    // Runs only on the final landing, not after the first hop.
                    if (delRunOnEnd != null) delRunOnEnd();
                }
            }
        }
    }

    /// <summary>
    /// The same arc flight as the dynamic environment version, applied to an enemy, which also sets
    /// bCompleteDisable for the duration of the flight.
    /// </summary>
    public class EnemyFlyingInArcWatcher : Watcher
    {
        public Enemy xEn;
        public Vector2 v2Origin;
        public Vector2 v2Target;
        public float fMaxHeight;
        public int iTravelTime;

        public float fVirtualHeightAtStart;
        public float fVirtualHeightOnEnd = -100;
        public ushort iAnimationOnLand = ushort.MaxValue;
        public bool bClearShadersOnLand = true;
        public float fBaseShadowSize = 1f;

        public bool bUpdateRenderComponent;

        public Utility.BaseFunction delUpdateDelegate = null;
        public int iCounter = 0;
        public StaticRenderComponent xShadowRC;

        public EnemyFlyingInArcWatcher(Enemy xEn, Vector2 v2Origin, Vector2 v2Target, float fMaxHeight, int iTravelTime, ushort iAnimationOnLand = ushort.MaxValue, float fBaseShadowSize = 1f, bool bUpdateRenderComponent = true)
        {
            this.xEn = xEn;

            this.iAnimationOnLand = iAnimationOnLand;
            this.v2Origin = v2Origin;
            this.v2Target = v2Target;
            this.fMaxHeight = fMaxHeight;
            this.iTravelTime = iTravelTime;
            this.fBaseShadowSize = fBaseShadowSize;
            this.bUpdateRenderComponent = bUpdateRenderComponent;

            fVirtualHeightAtStart = xEn.xRenderComponent.fVirtualHeight;
        }

        public override void OnAdd()
        {
            xShadowRC = new StaticRenderComponent(Program.GetTheGame().Content.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Spawn/smallshadow"), xEn.xTransform);
            xShadowRC.v2Offset = Utility.PointToVector2(xShadowRC.txTexture.Bounds.Center);
            xShadowRC.fAlpha = 1;
            xShadowRC.fScale = fBaseShadowSize;
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xShadowRC);

            // The disable flag, untargetability and colliders are restored only by the landing
            // branch of Update; OnRemove just unregisters the shadow.
            xEn.bCompleteDisable = true;
            xEn.xBaseStats.bUntargetable = true;
            xEn.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
        }

        public override void OnRemove()
        {
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xShadowRC);
        }

        public override void Update()
        {
            iCounter++;

            if (bUpdateRenderComponent) xEn.xRenderComponent.Update();
            if (delUpdateDelegate != null) delUpdateDelegate();

            float fPercent = iCounter / (float)iTravelTime;
            float fCurveCounter = Utility.Percent_RealAndragrad(fPercent);
            xEn.xTransform.v2Pos = Vector2.Lerp(v2Origin, v2Target, fPercent);
            xEn.xRenderComponent.v2OffsetRenderPos.Y = -fCurveCounter * fMaxHeight;

            xShadowRC.fAlpha = 0.4f;
            xShadowRC.fScale = (1f - fCurveCounter) * 0.5f + 0.9f;
            xShadowRC.fScale *= fBaseShadowSize;

            if (fVirtualHeightOnEnd != -100)
                xEn.xRenderComponent.fVirtualHeight = MathHelper.Lerp(fVirtualHeightAtStart, fVirtualHeightOnEnd, fPercent);

            if (iCounter == iTravelTime)
            {
                if (iAnimationOnLand != ushort.MaxValue)
                    xEn.xRenderComponent.SwitchAnimation(iAnimationOnLand, Animation.CancelOptions.RestartIfPlaying);


                if (bClearShadersOnLand)
                    xEn.xRenderComponent.ClearEffect();

                if (fVirtualHeightOnEnd != -100)
                    xEn.xRenderComponent.fVirtualHeight = fVirtualHeightOnEnd;

                // All flags are cleared and colliders reactivated in the same update that marks
                // the watcher destroyed, so the enemy is fully active again as the flight ends.
                xEn.bCompleteDisable = false;
                xEn.xBaseStats.bUntargetable = false;
                bToBeDestroyed = true;
                xEn.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
            }
        }
    }
}
