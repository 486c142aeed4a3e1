/*
 * Adds elevator platform records, a typewriter-style centred message, a cutscene step for the
 * mimic fight, mirror-shard particle spawning, and helpers to look up elevators and draw the
 * message. CenterTextDisplay strips inline [pN] pause markers from its string in the constructor.
 * Its Update reveals one more character every iMessageSpeed ticks, and Render draws the text once
 * iCenterMessageTextState reaches 2. Elevators are kept in lxElevatorExtentions and found by byID.
 * MimicJumpsFinished needs the elevator with ID 35 to exist, because it pins the fake bag's sprite
 * to that elevator.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public partial class EndGame_TowerBaseBagman : Bagman
    {
        /// <summary>
        /// Per-elevator data. v2Dir is the unit vector from the render component's position at
        /// construction toward the target. rcSecondary is a second component that reuses the same
        /// texture.
        /// </summary>
        public class ElevatorExtention
        {
            public SoG.StaticRenderComponent rc, rcSecondary;
            public Vector2 v2TargetPosition;
            public byte byID;
            public int iState;
            public int iCounter;
            public Vector2 v2Dir;
            public int iV3WaitDelay;
            public bool bPlayedSound;

            /// <summary>
            /// Moves the target by a delta and switches to enter variant 2. v2Dir is not
            /// recomputed, so the direction set in the constructor is kept.
            /// </summary>
            public void Disengage(Vector2 v2TargetDelta)
            {
                iEnterVariant = 2;
                v2TargetPosition += v2TargetDelta;
            }

            public float fSpeedFactor = 1f;
            public int iEnterVariant = 1;
            public ElevatorExtention(Vector2 v2TargetPosition, SoG.StaticRenderComponent rc, byte byID, float fSpeedFactor = 1f,
                                     int iEnterVariant = 1, int iV3WaitDelay = 0)
            {
                this.rc = rc;
                // The secondary component sits at rc's position plus the texture's centre, so a
                // 64x32 texture gives an offset of (32,16).
                this.rcSecondary = new StaticRenderComponent(rc.txTexture, new TransformComponent(rc.xTransform.v2Pos + Utility.PointToVector2(rc.txTexture.Bounds.Center)));
                this.v2TargetPosition = v2TargetPosition;
                this.byID = byID;
                this.fSpeedFactor = fSpeedFactor;
                this.iEnterVariant = iEnterVariant;
                this.iV3WaitDelay = iV3WaitDelay;
                v2Dir = Utility.Normalize(v2TargetPosition - rc.xTransform.v2Pos);
            }
        }

        public static NPCCodex.NPCTypes enWhoTouchedMirror = NPCCodex.NPCTypes.NULL;

        /// <summary>
        /// World-space origins of room areas. The force field and collider in MimicJumpsFinished
        /// are placed relative to FirstBattlesOffset.
        /// </summary>
        public static Vector2 StartRoomOffset = new Vector2(0f, 1100f);
        public static Vector2 FirstBattlesOffset = new Vector2(74f, 1275f);
        public static Vector2 PuzzleFloorOffset = new Vector2(1f, 960f);

        public class CenterTextDisplay
        {
            public TextBatch xTextBatch;
            public bool bTranslated;
            public int iCounter;
            public int iCurrentWait;
            public int iTextPosition;
            public bool bAtEnd;

            public int iMessageSpeed = 4;
            public Dictionary<int, int> diiPauseAt = new Dictionary<int, int>();

            public CenterTextDisplay(string sSourceString, bool bTranslated)
            {
                this.bTranslated = bTranslated;
                int iSquareOpen, iSquareClose;
                // Each pass takes the first "[p" and the first "]" in the string as it stands,
                // records the pause, and removes the marker. For "Hi[p30] there", the key is 2,
                // the wait is 30 and the text becomes "Hi there". Key 2 is now the index of the
                // character after the marker. Text that isn't a number is removed without adding a
                // pause, and markers at the same index keep the last value.
                for (iSquareOpen = sSourceString.IndexOf("[p"), iSquareClose = sSourceString.IndexOf("]");
                     iSquareOpen >= 0 && iSquareClose >= 0;
                     iSquareOpen = sSourceString.IndexOf("[p"), iSquareClose = sSourceString.IndexOf("]"))
                {
                    string sBetween = sSourceString.Substring(iSquareOpen + 2, iSquareClose - (iSquareOpen + 2));
                    int iWait;
                    if (int.TryParse(sBetween, out iWait))
                    {
                        diiPauseAt[iSquareOpen] = iWait;
                    }
                    sSourceString = sSourceString.Remove(iSquareOpen, iSquareClose - iSquareOpen + 1);
                }

                SpriteFont spFont;

                // Translated text uses the "Dialogue" category font, otherwise the default Reg7
                // font.
                if (bTranslated)
                {
                    spFont = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Reg7);
                }
                else
                {
                    spFont = FontManager.GetFont(FontManager.FontType.Reg7);
                }


                xTextBatch = new TextBatch(spFont, sSourceString, Color.White, -1);
                xTextBatch.MakeTextCentered(240);
                // Starts the reveal at position 0, the same value as iTextPosition, so Update can
                // advance both together.
                xTextBatch.OverridePosition(0);
            }

            /// <summary>
            /// Called once per tick. A pending pause is counted down first. Otherwise, at the
            /// default speed of 4, one character is revealed every 4 ticks. A pause at key 2
            /// therefore starts after 8 ticks. A key of 0 never fires, because the position is
            /// increased before the lookup. After bAtEnd is set nothing changes.
            /// </summary>
            public void Update()
            {
                if (iCurrentWait > 0)
                {
                    iCurrentWait--;
                    return;
                }
                if (!bAtEnd)
                {

                    iCounter++;

                    if (iCounter >= iMessageSpeed)
                    {
                        iCounter = 0;
                        iTextPosition++;

                        xTextBatch.OverridePosition(iTextPosition);

                        if (diiPauseAt.ContainsKey(iTextPosition))
                        {
                            iCurrentWait = diiPauseAt[iTextPosition];
                        }

                        if (xTextBatch.IsPositionAtEnd())
                        {
                            bAtEnd = true;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Moves the cutscene to state 71 and puts up a 356x243 force-field outline. It replaces
        /// the push-in colliders and attaches the fake bag's sprite to elevator 35. If that
        /// elevator is missing, eeStart is null and an exception is thrown.
        /// </summary>
        public void MimicJumpsFinished()
        {
            iCutsceneState = 71;
            iCutsceneCounter = 0;

            rcForceField = new RectangleOutlineRenderComponent(new Rectangle((int)(FirstBattlesOffset.X + 144f), (int)(FirstBattlesOffset.Y + 92f), 356, 243), new Color(55, 207, 223), 2);
            rcForceField.fAlpha = 0.75f;
            Program.game.xRenderMaster.RegisterShadowLayer(rcForceField, 120);

            lcolPushInColliders.Clear();
            // The box runs from Y+29 with a height of 63, so it ends at Y+92, where the top edge
            // of the force field begins.
            lcolPushInColliders.Add(new BoxCollider(new Rectangle((int)(FirstBattlesOffset.X + 144f), (int)(FirstBattlesOffset.Y + 29f), 356, 63)));
            lcolPushInColliders[0].ibitLayers = Utility.CreateIntMask(1, 30);
            foreach (var collider in lcolPushInColliders)
            {
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(collider);
            }

            // Removes the sprite from its current list so it can be reinserted at a chosen index.
            xMimicFakeBag.xOwner.xRenderComponent.Unregister();

            ElevatorExtention eeStart = GetElevatorExtensionWithID(35);
            // Inserts the sprite just after the elevator's component, so it draws immediately
            // after it. If that component isn't in the list, IndexOf returns -1 and the sprite
            // goes to index 0.
            Program.game.xRenderMaster.RegisterBelowSorted(xMimicFakeBag.xOwner.xRenderComponent, Program.game.xRenderMaster.lxBelowSorted.IndexOf(eeStart.rc) + 1);
            // The offset is taken before the render component takes the elevator's transform. The
            // bag therefore keeps its on-screen place and moves with the elevator.
            Vector2 v2RelevantPos = xMimicFakeBag.xOwner.xTransform.v2Pos - eeStart.rc.xTransform.v2Pos;
            xMimicFakeBag.xOwner.xRenderComponent.xTransform = eeStart.rc.xTransform;
            xMimicFakeBag.xOwner.xRenderComponent.v2OffsetRenderPos = v2RelevantPos;
            Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(eeStart.rc, xMimicFakeBag.xOwner.xRenderComponent, v2RelevantPos));
        }

        /// <summary>
        /// Uses the enemy's approximate midpoint as the burst centre, its Y position as the floor
        /// and its render height as the base height.
        /// </summary>
        public static void CreateMirrorDeathParticle(Enemy xEnemy, Vector2 v2Pos, byte byType = 1)
        {
            Enemy en = xEnemy;
            Vector2 v2CenterOfEnemy = en.xTransform.v2Pos + en.xEnemyDescription.v2ApproximateOffsetToMid;
            CreateMirrorDeathParticle(v2CenterOfEnemy, en.xTransform.v2Pos.Y, en.xRenderComponent.fVirtualHeight, v2Pos, byType);
        }
        /// <summary>
        /// Spawns one shard at floor level and raises it visually by v2Pos.Y minus the floor. Its
        /// sideways direction points away from the centre, and its Y component is replaced by 1 -
        /// |X|. For example, (0.6,-0.8) becomes (0.6,0.4). Speed is that direction times a random
        /// 0.3 to 0.9.
        /// </summary>
        public static void CreateMirrorDeathParticle(Vector2 v2CenterOfEnemy, float fFloorY, float fVirtualHeight, Vector2 v2Pos, byte byType = 1, float fYVelocityGrade = 1f)
        {
            float fHeightOfParticle = (v2Pos.Y - fFloorY);
            Vector2 v2Diff = Utility.Normalize(v2Pos - v2CenterOfEnemy);
            v2Diff.Y = 1f - Math.Abs(v2Diff.X);
            // Type 0 is an ice particle. Types 1 and above are mirror shards, and types 2 and 3
            // are also scaled down.
            if (byType == 0)
            {
                _Effect_MovingAnimated eff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(v2Pos.X, fFloorY),
                    SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_IceParticle, v2Diff * (0.3f + 0.6f * (float)CAS.RandomInVisual.NextDouble())));
                eff.xRenderComponent.fVirtualHeight = fVirtualHeight + 1;
                if (v2Diff.X < 0)
                {
                    // Particles moving left are flipped to face their direction.
                    eff.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                }
                eff.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + 0.3f * (float)CAS.RandomInVisual.NextDouble();
                if (v2Diff.Y < 0)
                {
                    eff.xTransform.v2Pos.Y -= 1;
                }
                eff.xRenderComponent.v2OffsetRenderPos.Y = fHeightOfParticle;

                string sPath = "Effects/Freeze/Particles/ShardCShadow";
                // The vertical value is random between -1 and -2 and is multiplied by
                // fYVelocityGrade. Only this branch applies the grade.
                Watchers.ArbitraryRenderComponentKnockup meltProj = new Watchers.ArbitraryRenderComponentKnockup(eff.xRenderComponent, (-1f - (float)CAS.RandomInVisual.NextDouble() * 1f) * fYVelocityGrade, 0.1f, 0f, 0f, sPath);
                meltProj.iAnimationOnLanding = 1;
                meltProj.bSpawnTrails = false;
                Program.game._EntityMaster_AddWatcher(meltProj);
            }
            else if (byType >= 1)
            {
                // Picks one of five sprite sheets with equal chance: A, B, C, FatA or FatB.
                int iVariant = Program.GetTheGame().randomInVisual.Next(5);
                string sVariant = "A";
                if (iVariant == 1)
                {
                    sVariant = "B";
                }
                else if (iVariant == 2)
                {
                    sVariant = "C";
                }
                else if (iVariant == 3)
                {
                    sVariant = "FatA";
                }
                else if (iVariant == 4)
                {
                    sVariant = "FatB";
                }

                Dictionary<ushort, Animation> dusxAnimations = new Dictionary<ushort, Animation>();
                dusxAnimations[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Shadow Slime/MirrorBreak/Shard" + sVariant),
                    new Vector2(14f, 19f), 4, 8, 29, 39, 0, 0, 8, Animation.LoopSettings.Looping,
                    Animation.CancelOptions.UseAnimationDefault, true, true);

                // Animation 1 is clamped and has an end-of-animation ToBeDestroyed instruction.
                // Its ID matches the iAnimationOnLanding value set below.
                dusxAnimations[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Effects/Freeze/Particles/ShardA"),
                    new Vector2(12f, 3f), 4, 5, 23, 16, 115, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.ToBeDestroyed, 1f)));
                _Effect_MovingAnimated eff = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(new Vector2(v2Pos.X, fFloorY),
                    0, dusxAnimations, v2Diff * (0.3f + 0.6f * (float)CAS.RandomInVisual.NextDouble())));

                // Keeps the looping animation 0 from removing the effect, so removal is left to
                // animation 1's instruction.
                eff.bDestroyAtEnd = false;

                eff.xRenderComponent.fVirtualHeight = fVirtualHeight + 1;
                if (v2Diff.X < 0)
                {
                    eff.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                }
                eff.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + 0.3f * (float)CAS.RandomInVisual.NextDouble();
                if (v2Diff.Y < 0)
                {
                    eff.xTransform.v2Pos.Y -= 1;
                }
                eff.xRenderComponent.v2OffsetRenderPos.Y = fHeightOfParticle;

                string sPath = "Effects/Freeze/Particles/ShardCShadow";
                Watchers.ArbitraryRenderComponentKnockup meltProj = new Watchers.ArbitraryRenderComponentKnockup(eff.xRenderComponent, -1f - (float)CAS.RandomInVisual.NextDouble() * 1f, 0.1f, 0f, 0f, sPath);
                meltProj.iAnimationOnLanding = 1;
                meltProj.bSpawnTrails = false;
                Program.game._EntityMaster_AddWatcher(meltProj);


                // Type 2 is drawn at 72% size and type 3 at 50%. Type 1, and any type from 4 up,
                // keeps full size.
                if (byType == 2)
                {
                    eff.xRenderComponent.fScale = 0.72f;
                }
                else if (byType == 3)
                {
                    eff.xRenderComponent.fScale = 0.5f;
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first elevator with a matching ID, or null if there is
        /// none.
        /// </summary>
        public ElevatorExtention GetElevatorExtensionWithID(byte byID)
        {
            for (int i = 0; i < lxElevatorExtentions.Count; i++)
            {
                if (lxElevatorExtentions[i].byID == byID)
                {
                    return lxElevatorExtentions[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Draws nothing until iCenterMessageTextState is 2.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            if (iCenterMessageTextState < 2)
            {
                return;
            }

            // Text is doubled in size unless it is translated and a "Dialogue" category font is
            // loaded, in which case it is drawn at scale 1.
            float fScale = 2f;
            if (xCenterTextDisplay.bTranslated)
            {
                if (SoG.FontManager.dsxCategoryFonts.ContainsKey("Dialogue"))
                {
                    fScale = 1f;
                }
            }
            int iHeightOfText = xCenterTextDisplay.xTextBatch.iTextHeight;
            // Centred horizontally at X 320 with top-middle alignment, and vertically around Y
            // 190. A height of 25 gives 25/2 = 12, so the text starts at Y 178.
            Vector2 v2PosForText = new Vector2(320f, 190 - iHeightOfText / 2);
            if (iCenterMessageTextState >= 2)
            {
                if (!bCenterDisplayHasOtherFont)
                {
                    xCenterTextDisplay.xTextBatch.Render(spriteBatch, v2PosForText, fCenterMessageAlpha, TextBatch.TextAlignment.TopMid, fScale, Color.White);
                }
                else
                {
                    // When bCenterDisplayHasOtherFont is set, the text is drawn 20 pixels lower.
                    xCenterTextDisplay.xTextBatch.Render(spriteBatch, v2PosForText + new Vector2(0f, 20f), fCenterMessageAlpha, TextBatch.TextAlignment.TopMid, fScale, Color.White);
                }
            }
        }
    }
}
