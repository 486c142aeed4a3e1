/*
 * Runs a three-stage boss room whose level is stacked in vertical bands: stage one below Y 5000,
 * stage two from 5000 to 9999, and stage three from 10000 up. OnInstruction receives numbered
 * instructions that move players between bands, start screen distortion and shader ripples, show
 * the crown, build or lower spear fences, begin the battle and spawn the reward chest. Update runs
 * every frame and advances the counters those instructions start, then resets them to zero when
 * they finish. A client that needs the current state sends instruction 100, and the host answers
 * with a message that OnAdvancedNetworkMessage reads back in the same field order. The ripple
 * effect takes two steps: PreRenderParty copies the playfield into a render target, and
 * RenderRipple then draws that copy through a shader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Watchers;
using Microsoft.Xna.Framework.Graphics;
using static SoG.Level;
using Bagmen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Steamworks;

namespace Bagmen
{
    /// <summary>
    /// Most int counters here follow one pattern: 0 means idle, a positive value means running and
    /// is stepped in Update, and the counter goes back to 0 when its effect ends.
    /// </summary>
    public class TaiMing_MimicBattle : Bagman
    {
        /// <summary>
        /// Once this is true, Update sends a single sync request (instruction 100); the flag below
        /// stops that request from being sent again every frame, because this class never clears
        /// either flag.
        /// </summary>
        public bool bClientAskForSyncMessage;
        public bool bWaitingForSyncMessage;

        /// <summary>
        /// Holds a playfield snapshot for the ripple shader; each ripple instruction disposes the
        /// old target and creates a new 640x360 one.
        /// </summary>
        public RenderTarget2D rt2dSourceForRipple;
        public DelegateRenderComponent rcDelegate;
        /// <summary>
        /// Ripple age in frames: 0 means no ripple, and 1 through iRippleTime means a ripple is
        /// running. Update unregisters the delegate once the count passes iRippleTime, so with 60
        /// it stops on frame 61.
        /// </summary>
        public int iRippleCounter;
        public Vector2 v2RipplePosition;
        /// <summary>
        /// Instruction 41 overwrites this from its parameter, and the value then also applies to
        /// later instruction 40 ripples.
        /// </summary>
        public int iRippleTime = 60;
        public int iRiftCounter;
        /// <summary>
        /// Update treats states 1 and 2 as periodic rift pulses and state 3 as decay only, with no
        /// new pulses.
        /// </summary>
        public int iRiftState = 0;
        public float fDistortGrade;

        /// <summary>
        /// Stays null until Update finds a defeated LivingPuzzleBlock enemy, and all puzzle checks
        /// wait on it.
        /// </summary>
        public Enemy xLivingPuzzleBlock;
        /// <summary>
        /// Frame count of the crown's rise after instruction 43, running from 1 to 17.
        /// </summary>
        public int iPickupZhamlaCrownCounter;

        /// <summary>
        /// A positive value raises a nine-spear fence one spear at a time; a negative value lowers
        /// the spears in lxSpears one at a time; 0 means idle.
        /// </summary>
        public int iFenceCounter = 0;
        /// <summary>
        /// Stage-three fence spears, removed from the front of the list as Update lowers them.
        /// </summary>
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();

        /// <summary>
        /// 0 allows the puzzle to be solved. 1 starts a countdown that spawns the reward item on
        /// frame 13. -1 (set during battle) blocks both the countdown and any further solve.
        /// </summary>
        public int iSpawnItemDelayCounter;

        public SortedAnimated xPainting;
        public StaticEnvironment xBurnedBkg;
        /// <summary>
        /// Set by instruction 46; while it is positive, Update pins mimic3 at (-1000, 0) every
        /// frame.
        /// </summary>
        private int iMoveChestIn;

        public bool bInBattle;
        /// <summary>
        /// Barrier at the stage-three exit, registered when the battle starts and turned off by
        /// instruction 47.
        /// </summary>
        public Collider colExitCollider;
        public Collider colLastStageCollider;
        public StaticRenderComponent rcCrown;
        public StaticRenderComponent rcPaintingSansSword;

        /// <summary>
        /// Builds the stage-three decorations hidden (alpha 0 or unregistered) so later
        /// instructions can reveal them without loading anything.
        /// </summary>
        public override void OnAdd()
        {
            // Both backgrounds are placed at Y 10000, inside the stage-three band.
            if (CAS.GameMode == StateMaster.GameModes.Story)
                xBurnedBkg = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone03_MimicRoomPast3Burned", Vector2.Zero + new Vector2(0, 10000));
            else
                xBurnedBkg = Program.game._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Tai Ming/MimicBkg4", Vector2.Zero + new Vector2(0, 10000));
            // Moving the component from its default registration into the below-sorted layer makes
            // it draw beneath entities; instruction 51 fades it in.
            xBurnedBkg.xRenderComponent.Unregister();
            Program.game.xRenderMaster.RegisterBelowSorted(xBurnedBkg.xRenderComponent);
            xBurnedBkg.xRenderComponent.fAlpha = 0f;

            // The sword painting stays invisible until SolvePuzzle sets its alpha to 1 and
            // restarts its animation.
            xPainting = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(new Vector2(288, 10043),
                    SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SwordPainting,
                    RenderMaster.SubRenderLayer.Unregistered,
                    WorldRegion.NotLoaded));
            xPainting.xRenderComponent.fAlpha = 0f;

            // The crown's transform starts at the origin; instruction 43 moves it to the pickup
            // spot before registering it.
            rcCrown = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Items/DropAppearance/Tai Ming/zhamlacrown"), new TransformComponent(Vector2.Zero));
            // This component is only registered by SolvePuzzle, which draws it under the animated
            // painting.
            rcPaintingSansSword = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone03/Inside/mimicroom_paintingnosword"), new TransformComponent(new Vector2(297, 10043)));
            rcPaintingSansSword.v2Offset = Vector2.Zero;
        }

        /// <summary>
        /// Prerender callback of the ripple delegate: it copies the finished playfield target into
        /// rt2dSourceForRipple. The ripple instructions create that target before they queue the
        /// delegate, so it is never null here.
        /// </summary>
        public void PreRenderParty(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            graphics.SetRenderTarget(rt2dSourceForRipple);
            graphics.Clear(Color.Transparent);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            spriteBatch.Draw(RenderMaster.rt2dPlayfieldTarget, Vector2.Zero, null, Color.White);
            spriteBatch.End();
            // Removing itself from the queue makes the snapshot a one-time copy; instruction 42
            // queues it again to refresh the image.
            Program.game.xRenderMaster.RemoveFromPrerenderQueue(rcDelegate);
        }

        /// <summary>
        /// Draws the snapshot through the ForceFieldRipple shader as an overlay while the ripple
        /// runs.
        /// </summary>
        public void RenderRipple(SpriteBatch spriteBatch)
        {
            Effect ef = Program.game.dsxEffects["ForceFieldRipple"].xEffect;
            Texture2D texture = rt2dSourceForRipple;
            // Fraction of the ripple's lifetime used so far; for example, counter 30 with
            // iRippleTime 60 gives 0.5.
            float progress = iRippleCounter / ((float)iRippleTime);
            // Converts the world position to screen UV in 0..1 over a 640x360 view. A ripple at
            // (320, 10180) with the camera's top-left at (0, 10000) gives (0.5, 0.5).
            Vector2 uv = (v2RipplePosition - rcDelegate.xCamera.v2TopLeft) / new Vector2(640, 360);

            ef.Parameters["progress"].SetValue(progress);
            ef.Parameters["wavewidth"].SetValue(0.3f);
            ef.Parameters["displacement"].SetValue(0.01f);
            ef.Parameters["v2RippleSourceCoord"].SetValue(uv);

            // A shader can only be attached in Begin, so the caller's open batch is ended here and
            // restarted afterwards.
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, ef);
            // Drawn at 70 percent opacity, so the rippled copy blends over the live scene rather
            // than replacing it.
            spriteBatch.Draw(
                texture,
                new Vector2(0, 0),
                new Rectangle(0, 0, 640, 360),
                Color.White * 0.7f,
                0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.End();

            // Opens a batch again so the caller's drawing and its own End call stay paired.
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
        }

        /// <summary>
        /// Called by Update on the host and by instruction 48 on every other peer, so everyone ends
        /// in the same solved state.
        /// </summary>
        public void SolvePuzzle()
        {
            Vector2 v2Goal = new Vector2(524, 10148);
            Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");

            if (xLivingPuzzleBlock != null)
            {
                // Snaps the block exactly onto the goal, switches it to animation 100 and gives it
                // a very large movement weight.
                xLivingPuzzleBlock.xTransform.v2Pos = v2Goal;
                xLivingPuzzleBlock.xRenderComponent.SwitchAnimation(100);
                xLivingPuzzleBlock.xCollisionComponent.xMovementCollider.fWeight = 100000;
            }
            if (!bInBattle)
            {
                // Outside the battle, the solve starts the 12-frame item countdown in Update and
                // plays the painting's sword animation.
                iSpawnItemDelayCounter = 1;
                xPainting.xRenderComponent.fAlpha = 1f;
                xPainting.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            }
            else
            {
                // -1 fails both Update's "> 0" spawn check and its "== 0" solve check, so a solve
                // during battle spawns nothing and cannot fire again.
                iSpawnItemDelayCounter = -1;
                Enemy xBoss = Program.game.xLevelMaster.dsxNamedEntities["mimic3"] as Enemy;
                (xBoss.xBehaviour as Behaviours.MimicStageC_AI).PuzzleSolved();
            }
            // Registered in both branches, so the swordless painting appears whether or not a
            // battle is running.
            Program.game.xRenderMaster.RegisterBelowSorted(rcPaintingSansSword);
        }

        /// <summary>
        /// Client side of the sync reply built by instruction 100. Layout: recipient byte, stage
        /// byte 0 to 3, then for stages 1 to 3 the max HP and HP as Int32, then a sleeping flag for
        /// stages 2 and 3. Reads must follow that write order exactly.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byRecipient = msg.ReadByte();
            // Replies may reach every client, so a client ignores those addressed to another
            // player number.
            if (byRecipient != CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                return;

            Boss xMimic1 = (Boss)Program.game.xLevelMaster.dsxNamedEntities["mimic1"];
            Boss xMimic2 = (Boss)Program.game.xLevelMaster.dsxNamedEntities["mimic2"];
            Boss xMimic3 = (Boss)Program.game.xLevelMaster.dsxNamedEntities["mimic3"];

            byte byWhichOne = msg.ReadByte();

            // Any non-zero stage means the host is already in battle, so this client sets up the
            // same locks, music, fences and colliders that instruction 45 sets up on the host.
            if (byWhichOne != 0)
            {
                Program.game.xLevelMaster.AddTeleportDisableReason("Mimic");
                bInBattle = true;
                if (!Program.game.xSoundSystem.AreTheseMixCuesPlaying("BossBattle01_Mix", "BossBattle01_MusicBox"))
                {
                    Program.game.xSoundSystem.PlayMixCues("BossBattle01_Mix", "BossBattle01_MusicBox");
                    Program.game.xSoundSystem.fMixTrackCrossfade = 0f;
                    Program.game.xSoundSystem.iMixTrackFadeDirection = 0;
                }

                // A counter of 1 makes Update build the stage-one fence at Y 322 one spear at a
                // time, while the loop below places the other two bands' fences at once.
                iFenceCounter = 1;
                // Nine spears 8 units apart, from X 287 to X 351.
                for (int i = 0; i < 9; i++)
                {
                    Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(new Vector2(287 + 8 * i, 5322),
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small,
                            RenderMaster.SubRenderLayer.Unregistered,
                            WorldRegion.NotLoaded));
                    lxSpears.Add(
                        Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(new Vector2(287 + 8 * i, 10322),
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small,
                            RenderMaster.SubRenderLayer.Unregistered,
                            WorldRegion.NotLoaded)));
                }

                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(241, 320, 164, 40));
                // The stage-three barrier is kept in a field so instruction 47 can deactivate it.
                colExitCollider = new BoxCollider(241, 10320, 164, 40);
                Program.game.xCollisionMaster.RegisterStaticCollider(colExitCollider);
            }

            if (byWhichOne == 1)
            {
                // The multiplier is reset to 1 so the received base value becomes the effective
                // maximum, matching the host's iMaxHP.
                xMimic1.xBaseStats.iBaseMaxHP = msg.ReadInt32();
                xMimic1.xBaseStats.fMaxHPMultiplier = 1f;
                xMimic1.xBaseStats.iHP = msg.ReadInt32();
                // Marks the named entity "asd" for destruction.
                Program.game.xLevelMaster.dsxNamedEntities["asd"].bToBeDestroyed = true;

                xMimic1.bDefeated = false;
                xMimic1.EnterBattle();
                xMimic1.xBehaviour.bActive = true;
            }
            else if (byWhichOne == 2)
            {
                xMimic2.xBaseStats.iBaseMaxHP = msg.ReadInt32();
                xMimic2.xBaseStats.fMaxHPMultiplier = 1f;
                xMimic2.xBaseStats.iHP = msg.ReadInt32();

                xMimic2.bDefeated = false;
                xMimic2.xBehaviour.bActive = true;

                // This is the host's "is Sleeping" value. When it is true, the client only sets
                // the music crossfade and skips EnterBattle and the damage change.
                bool bPrankTriggered = msg.ReadBoolean();

                if (bPrankTriggered)
                    Program.game.xSoundSystem.fMixTrackCrossfade = 1f;
                else
                {
                    xMimic2.EnterBattle();
                    xMimic2.xBaseStats.bDamageIneffective = false;
                }

                // A client still in stage one is moved into stage two; for example, Y 300 becomes
                // 5300.
                if (CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y < 5000)
                {
                    CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y += 5000;
                }
            }
            else if (byWhichOne == 3)
            {
                xMimic3.xBaseStats.iBaseMaxHP = msg.ReadInt32();
                xMimic3.xBaseStats.fMaxHPMultiplier = 1f;
                xMimic3.xBaseStats.iHP = msg.ReadInt32();

                xMimic3.bDefeated = false;
                xMimic3.xBehaviour.bActive = true;

                bool bPrankTriggered = msg.ReadBoolean();

                if (bPrankTriggered)
                    Program.game.xSoundSystem.fMixTrackCrossfade = 1f;
                else
                {
                    xMimic3.EnterBattle();
                    xMimic3.xBaseStats.bDamageIneffective = false;
                }

                // Stage three is at Y 10000 and above, so a client still in the first band is
                // moved up two layers and one in the second band is moved up one.
                if (CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y < 10000)
                {
                    CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y += CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y < 5000 ? 10000 : 5000;
                }
            }
        }

        /// <summary>
        /// Number of consecutive frames this client has spent more than 1000 units from the
        /// session's main character.
        /// </summary>
        public int iClientDistantCounter;
        /// <summary>
        /// Checks run in a fixed order each frame: client distance rubber-band, sync request, item
        /// countdown, puzzle block, chest pinning, fence, crown rise, ripple lifetime, then
        /// distortion.
        /// </summary>
        public override void Update()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                float fDist = Vector2.Distance(Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos, CAS.LocalPlayer.xEntity.xTransform.v2Pos);
                if (fDist > 1000f)
                {
                    iClientDistantCounter++;
                    if (iClientDistantCounter >= 60) //they've been isolated for at least a second, something is wrong - rubberband
                    {
                        // Places the client 10 units to the right of the main character, then
                        // enters the partition containing that point so the level bounds follow
                        // the jump.
                        CAS.LocalPlayer.xEntity.xTransform.SetBoth(Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos + new Vector2(10, 0));
                        // The loop has no break, so if partitions overlap the last one containing
                        // the point is the one entered.
                        foreach (LevelPartition loop in Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions)
                        {
                            if (loop.recPhysicalArea.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                            {
                                Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = loop.recPhysicalArea;
                                Program.game._Level_EnterPartition(loop);
                            }
                        }
                    }
                }
                else
                    iClientDistantCounter = 0;
            }

            if (bClientAskForSyncMessage && !bWaitingForSyncMessage)
            {
                // Passes the local player number as afParams[0], which the host uses to address
                // its reply.
                SendNetworkInstruction(100, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                bWaitingForSyncMessage = true;
            }

            if (iSpawnItemDelayCounter > 0)
            {
                // The counter keeps rising after 13, but the equality test spawns the item only
                // once, 12 frames after SolvePuzzle.
                iSpawnItemDelayCounter++;
                if (iSpawnItemDelayCounter == 13)
                {
                    Program.game._EntityMaster_AddItem(
                        60000, ItemCodex.ItemTypes._Special_AngelsThirstPickup,
                        new Vector2(320, 10088), 0f, 1, Vector2.Zero);
                }
            }

            // The puzzle only runs in Story mode, outside battle, and before the completion flag
            // is set.
            if (xLivingPuzzleBlock != null && !bInBattle && !CAS.Flags.Contains(FlagCodex.FlagID._Story_MimicPuzzleCompleted) && CAS.GameMode == StateMaster.GameModes.Story)
            {
                Vector2 v2Goal = new Vector2(524, 10148);
                // Within 1 unit the block counts as placed. Between 1 and 6 units it is pulled 1
                // unit per frame toward the goal, so 3.5 becomes 2.5, then 1.5, then 0.5, and then
                // solves.
                if (Vector2.Distance(v2Goal, xLivingPuzzleBlock.xTransform.v2Pos) < 1f)
                {
                    // SolvePuzzle sets this counter to a non-zero value, so the solve runs at most
                    // once while the counter stays non-zero.
                    if (iSpawnItemDelayCounter == 0
                        )
                    {
                        xLivingPuzzleBlock.xTransform.v2Pos = v2Goal;
                        // Only the host or a local game solves the puzzle; instruction 48 then
                        // makes every other peer run SolvePuzzle too.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            SolvePuzzle();
                            SendNetworkInstruction(48);
                        }
                    }
                }
                else if (Vector2.Distance(v2Goal, xLivingPuzzleBlock.xTransform.v2Pos) < 6f)
                    xLivingPuzzleBlock.xTransform.v2Pos += Utility.Normalize(v2Goal - xLivingPuzzleBlock.xTransform.v2Pos);
            }
            else if (xLivingPuzzleBlock == null)
            {
                // The block is taken only once it is flagged defeated; if several match, the last
                // one in the dictionary is used.
                foreach (Enemy loopEnemies in Program.game.dixEnemyList.Values)
                {
                    if (loopEnemies.enType == EnemyCodex.EnemyTypes.LivingPuzzleBlock)
                        if (loopEnemies.bDefeated)
                            xLivingPuzzleBlock = loopEnemies;
                }
            }

            if (iMoveChestIn > 0)
            {
                Enemy ene = (Enemy)Program.game.xLevelMaster.dsxNamedEntities["mimic3"];
                // This runs every frame while the counter is positive, because Update never
                // changes the counter.
                ene.xTransform.SetBoth(new Vector2(-1000, 0));
            }

            if (iFenceCounter > 0)
            {
                // Spears go down when the counter mod 4 is 1, so counters 1, 5, ... 33 give i from
                // 0 to 8. At 33 the counter is set to -1 and the increment below turns it into 0,
                // which ends the build.
                int i = iFenceCounter / 4;
                if (iFenceCounter % 4 == 1)
                {
                    Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(new Vector2(287 + 8 * i, 322),
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small,
                            RenderMaster.SubRenderLayer.Unregistered,
                            WorldRegion.NotLoaded));
                    if (i >= 8)
                        iFenceCounter = -1;
                }
                iFenceCounter++;
            }
            else if (iFenceCounter < 0)
            {
                // Counting down from -1, a spear is lowered at -4, -8 and so on. When the list is
                // empty the counter is set to 1 and the decrement makes it 0, which ends the
                // phase.
                if ((-iFenceCounter) % 4 == 0)
                {
                    if (lxSpears.Count > 0)
                    {
                        // Animation 2 is applied to the front spear before it leaves the list, so
                        // it is not changed again.
                        lxSpears[0].xRenderComponent.AsAnimated().SwitchAnimation(2);
                        lxSpears.RemoveAt(0);
                    }
                    else
                        iFenceCounter = 1;
                }
                iFenceCounter--;
            }

            if (iPickupZhamlaCrownCounter > 0)
            {
                // Moves 1 pixel per frame while the counter runs from 1 to 17, so the crown rises
                // from offset -13 to -30.
                rcCrown.v2OffsetRenderPos.Y -= 1;
                iPickupZhamlaCrownCounter++;
                if (iPickupZhamlaCrownCounter == 18)
                    iPickupZhamlaCrownCounter = 0;
            }
            if (iRippleCounter > 0)
            {
                iRippleCounter++;
                // On the frame after the last one, the delegate is unregistered and the counter
                // returns to 0, which allows a new ripple.
                if (iRippleCounter > iRippleTime)
                {
                    iRippleCounter = 0;
                    rcDelegate.Unregister();
                }
            }

            if (iRiftState == 3 && Program.game.xRenderMaster.xDistortions != null)
            {
                Program.game.xRenderMaster.xDistortions.fDistortGrade = fDistortGrade;
                if (fDistortGrade > 0)
                {
                    // State 3 only decays, by 7 percent per frame, and snaps to 0 below 0.001 so
                    // no tiny distortion lingers.
                    fDistortGrade *= 0.93f;
                    if (fDistortGrade < 0.001f)
                        fDistortGrade = 0;
                }
            }

            if (iRiftState == 1 || iRiftState == 2)
            {
                if (Program.game.xRenderMaster.xDistortions != null)
                {
                    Program.game.xRenderMaster.xDistortions.fDistortGrade = fDistortGrade;
                    if (fDistortGrade > 0)
                    {
                        fDistortGrade *= 0.9f;
                        if (fDistortGrade < 0.001f)
                            fDistortGrade = 0;
                    }
                    iRiftCounter++;

                    // Pulses fire on frames 10, 40, 130 and 150 of every 600-frame cycle.
                    switch (iRiftCounter % 600)
                    {
                        case 10:
                        case 40:
                        case 130:
                        case 150:
                            {
                                // An extra 0.02 is added until frame 200 and then fades in a
                                // straight line to 0 at frame 400; at counter 300 it is 0.01.
                                // First-cycle pulses therefore fall in 0.02 to 0.04, and later
                                // ones in 0 to 0.02.
                                float fExtraSoftenFactor = 0.02f;
                                if (iRiftCounter > 200)
                                {
                                    float fDistanceMod = (iRiftCounter - 200) / 200.0f;
                                    if (fDistanceMod > 1f)
                                        fDistanceMod = 1f;
                                    fExtraSoftenFactor *= (1f - fDistanceMod);
                                }
                                fDistortGrade = (float)CAS.RandomInVisual.NextDouble() * 0.02f + fExtraSoftenFactor;

                                Program.game.xRenderMaster.xDistortions.fDistortionOffset = (float)CAS.RandomInVisual.NextDouble();
                                // Since the grade reaches 0.035 only in the first cycle, when the
                                // random part exceeds 0.75, later pulses always play the subtle
                                // cue.
                                if (fDistortGrade < 0.035f)
                                    Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip_Subtle");
                                else
                                    Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip");
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public int iArcadeModeDeathState = 0;
        public int iArcadeModeDeathCounter;
        /// <summary>
        /// Numbered instructions, with afParams meaning different things for each ID: 0 to 2 handle
        /// the rift and band transitions, 40 to 42 the ripples, 43 to 51 the crown, battle start
        /// and end, and the puzzle, and 100 answers a client's sync request.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                if (Program.game.xStateMaster.xGameOverControl.iGameOverCounter > 0)//If players are dead -> do no shitstorms
                    return;

                // Starts pulsing from counter 0 with a new distortion control at grade 0, so
                // Update drives every pulse from here on.
                iRiftState = 1;
                iRiftCounter = 0;
                Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
                Program.game.xRenderMaster.xDistortions.fDistortGrade = 0f;
                Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
                Program.game.xRenderMaster.xDistortions.bEffectOn = true;
                // A full-screen black overlay is registered as the haze area of the distortion.
                OverlayRenderComponent oSomething = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(oSomething);
            }
            else if (byInstructionID == 1)
            {
                if (Program.game.xStateMaster.xGameOverControl.iGameOverCounter > 0)//If players are dead -> do no shitstorms
                    return;

                foreach (PlayerView loop in Program.game.dixPlayers.Values)
                {
                    // Input is ignored for 5 frames plus ping/16 after the move; a reported ping
                    // of 80 gives 10.
                    loop.xEntity.iServerIgnoreInput = 5 + loop.iReportedPing / 16;
                    // Only players still in stage one are moved, so a repeated instruction does
                    // not push anyone past stage two.
                    if (loop.xEntity.xTransform.v2Pos.Y < 5000)
                        loop.xEntity.xTransform.v2Pos.Y += 5000;
                    // Partition bounds are per machine, so only the local player's partition is
                    // re-entered.
                    if (loop == CAS.LocalPlayer)
                    {
                        foreach (LevelPartition loop2 in Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions)
                        {
                            if (loop2.recPhysicalArea.Contains(Utility.Vector2ToPoint(loop.xEntity.xTransform.v2Pos)))
                            {
                                Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = loop2.recPhysicalArea;
                                Program.game._Level_EnterPartition(loop2);
                            }
                        }
                    }
                }

                Program.game.xSoundSystem.iMixTrackFadeDirection = 1;
                Program.game.xRenderMaster.xPlayfieldPassTransition = new RenderMaster.PixelationTransition_TimeChange(10, 10, 10, 5000, 0);
                Program.game.xSoundSystem.PlayInterfaceCue("TimeWarpEffect_NoBuildup");
            }
            else if (byInstructionID == 2)
            {
                if (Program.game.xStateMaster.xGameOverControl.iGameOverCounter > 0)//If players are dead -> do no shitstorms
                    return;

                foreach (PlayerView loop in Program.game.dixPlayers.Values)
                {
                    loop.xEntity.iServerIgnoreInput = 5 + loop.iReportedPing / 16;
                    // Anyone below Y 10000 moves up one band; for example, 5300 becomes 10300.
                    if (loop.xEntity.xTransform.v2Pos.Y < 10000)
                        loop.xEntity.xTransform.v2Pos.Y += 5000;
                    if (loop == CAS.LocalPlayer)
                    {
                        foreach (LevelPartition loop2 in Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions)
                        {
                            if (loop2.recPhysicalArea.Contains(Utility.Vector2ToPoint(loop.xEntity.xTransform.v2Pos)))
                            {
                                Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = loop2.recPhysicalArea;
                                Program.game._Level_EnterPartition(loop2);
                            }
                        }
                    }
                }

                Program.game.xSoundSystem.iMixTrackFadeDirection = 1;
                Program.game.xRenderMaster.xPlayfieldPassTransition = new RenderMaster.PixelationTransition_TimeChange(10, 40, 10, 5000, 5000);
                Program.game.xSoundSystem.PlayInterfaceCue("TimeWarpEffect_Standard");
            }
            else if (byInstructionID == 40)
            {
                // Ignored while a ripple is running, so only one delegate and one render target
                // exist at a time.
                if (iRippleCounter > 0)
                    return;
                // The ripple is centered on mimic2, with a tinted hit flash and three drifting
                // particles added around it.
                v2RipplePosition = Program.game.xLevelMaster.dsxNamedEntities["mimic2"].xTransform.v2Pos;

                SortedAnimated saRippleSource =
                    Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(v2RipplePosition,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_Pang2,
                        RenderMaster.SubRenderLayer.AboveSorted,
                        WorldRegion.NotLoaded));
                saRippleSource.xRenderComponent.fScale = 1f;
                saRippleSource.xRenderComponent.fAlpha = 0.8f;
                saRippleSource.xRenderComponent.cColor = Color.Azure;

                // Each particle gets a random direction and a speed between 1 and 2.
                for (int i = 0; i < 3; i++)
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2RipplePosition, SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium,
                        Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(1 + CAS.RandomInVisual.NextDouble()), 30, 5, 0.98f, RenderMaster.SubRenderLayer.AboveSorted));

                // The delegate pairs RenderRipple with the PreRenderParty snapshot callback;
                // increasing the counter from 0 starts the ripple's lifetime.
                rcDelegate = new DelegateRenderComponent(RenderRipple, PreRenderParty);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(rcDelegate);
                iRippleCounter++;
                rcDelegate.xTransform = new TransformComponent(new Vector2(321, 255) + new Vector2(0, 10000));
                // The previous target is disposed before it is replaced, so its graphics memory is
                // released.
                if (rt2dSourceForRipple != null)
                    rt2dSourceForRipple.Dispose();
                rt2dSourceForRipple = new RenderTarget2D(Program.game.GraphicsDevice, 640, 360);
                // Queued so PreRenderParty fills the new target before RenderRipple first samples
                // it.
                Program.game.xRenderMaster.AddToPrerenderQueue(rcDelegate);
            }
            else if (byInstructionID == 41)
            {
                if (iRippleCounter > 0)
                    return;

                // Sets the lifetime from the first parameter and centers the ripple 6 units below
                // mimic3; unlike 40, it registers above the sorted layer.
                iRippleTime = (int)afParams[0];
                v2RipplePosition = Program.game.xLevelMaster.dsxNamedEntities["mimic3"].xTransform.v2Pos + new Vector2(0, 6);

                rcDelegate = new DelegateRenderComponent(RenderRipple, PreRenderParty);
                Program.game.xRenderMaster.RegisterAboveSorted(rcDelegate);
                iRippleCounter++;
                rcDelegate.xTransform = new TransformComponent(new Vector2(321, 255) + new Vector2(0, 10000));
                if (rt2dSourceForRipple != null)
                    rt2dSourceForRipple.Dispose();
                rt2dSourceForRipple = new RenderTarget2D(Program.game.GraphicsDevice, 640, 360);
                Program.game.xRenderMaster.AddToPrerenderQueue(rcDelegate);
            }
            else if (byInstructionID == 42)
            {
                // Requests another snapshot for the active ripple; this relies on rcDelegate
                // already being set by instruction 40 or 41.
                Program.game.xRenderMaster.AddToPrerenderQueue(rcDelegate);
            }
            else if (byInstructionID == 43)
            {
                Program.game.xRenderMaster.RegisterSortedRenderComponent(rcCrown);
                // Parameters 0 and 1 are the crown's world X and Y. The render offset starts at
                // -13 and the rise counter lifts it from there.
                rcCrown.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                rcCrown.fVirtualHeight = 5;
                iPickupZhamlaCrownCounter = 1;
                rcCrown.v2OffsetRenderPos.Y = -13;
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(rcCrown, 10, 1f, 0f, 0), true);
            }
            else if (byInstructionID == 44)
            {
                // Hides the crown and starts the battle music if it is not already playing.
                rcCrown.Unregister();

                if (!Program.game.xSoundSystem.AreTheseMixCuesPlaying("BossBattle01_Mix", "BossBattle01_MusicBox"))
                {
                    Program.game.xSoundSystem.PlayMixCues("BossBattle01_Mix", "BossBattle01_MusicBox");
                    Program.game.xSoundSystem.fMixTrackCrossfade = 0f;
                    Program.game.xSoundSystem.iMixTrackFadeDirection = 0;
                }
            }
            else if (byInstructionID == 45)
            {
                // The host's start of battle. The boss is looked up by NPC type rather than by
                // name, restored to full HP, and its stage A counter is set to -120.
                if (rcCrown != null)
                    rcCrown.Unregister();
                Program.game.xLevelMaster.AddTeleportDisableReason("Mimic");
                bInBattle = true;
                if (!Program.game.xSoundSystem.AreTheseMixCuesPlaying("BossBattle01_Mix", "BossBattle01_MusicBox"))
                {
                    Program.game.xSoundSystem.PlayMixCues("BossBattle01_Mix", "BossBattle01_MusicBox");
                    Program.game.xSoundSystem.fMixTrackCrossfade = 0f;
                    Program.game.xSoundSystem.iMixTrackFadeDirection = 0;
                }
                CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_ExploreTaiMing, true);

                Boss xBoss = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as Boss;
                xBoss.bDefeated = false;
                xBoss.xBaseStats.iHP = xBoss.xBaseStats.iMaxHP;
                xBoss.xBehaviour.bActive = true;
                xBoss.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                (xBoss.xBehaviour as Behaviours.MimicStageA_AI).iCounter = -120;
                xBoss.EnterBattle();
                // The same fence and collider setup as the sync path in OnAdvancedNetworkMessage,
                // with stage one's fence built over time and the stage-three spears kept for
                // lowering.
                iFenceCounter = 1;
                for (int i = 0; i < 9; i++)
                {
                    Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(new Vector2(287 + 8 * i, 5322),
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small,
                            RenderMaster.SubRenderLayer.Unregistered,
                            WorldRegion.NotLoaded));
                    lxSpears.Add(
                        Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(new Vector2(287 + 8 * i, 10322),
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small,
                            RenderMaster.SubRenderLayer.Unregistered,
                            WorldRegion.NotLoaded)));
                }

                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(241, 320, 164, 400));
                colExitCollider = new BoxCollider(241, 10320, 164, 40);
                Program.game.xCollisionMaster.RegisterStaticCollider(colExitCollider);
            }
            else if (byInstructionID == 46)
            {
                // Runs when stage three ends. The ContainsKey check on 60001 makes sure the chest
                // is created only once.
                bInBattle = false;

                Enemy xEnemeh = (Enemy)Program.game.xLevelMaster.dsxNamedEntities["mimic3"];
                if (!Program.game.xEntityMaster.dixDynamicEnvironment.ContainsKey(60001))
                {
                    // Client creation is disabled only for the duration of this one call and
                    // switched back on right after.
                    DynamicEnvironmentCodex.bClientCreationEnabled = false;
                    // The chest appears at mimic3's position offset by (1, 1).
                    BasicChest xChest = (BasicChest)Program.game._EntityMaster_AddDynamicEnvironment(60001, DynamicEnvironmentCodex.ObjectTypes.Chest_Generic_BrassKey, xEnemeh.xTransform.v2Pos + new Vector2(1f, 1f), 0f, 1);
                    DynamicEnvironmentCodex.bClientCreationEnabled = true;
                    if (CAS.GameMode == StateMaster.GameModes.Story)
                    {
                        xChest.enMainDrop = ItemCodex.ItemTypes._KeyItem_ZhamlaCrown;
                        xChest.enFlagID = FlagCodex.FlagID._MainStory_TimeTemple_Zone03OpenMimicAfterBattle;
                        xChest.bGiveToServer = true;
                        xChest.bDoNotRunFlag = true;
                        xChest.fGatherFriends = 300f;
                        xChest.bHideItem = true;
                        // Setting the interact layer mask to 0 matches no layers in the refight
                        // zone.
                        if (CAS.CurrentZone == ZoneEnum.ArenaBossRefightBaseLevel)
                            xChest.colInteractCollider.ibitLayers = 0;
                        colLastStageCollider.bIsActive = false;
                        if (Program.game.xCutsceneMaster.bInCutscene)
                            Program.game.xCutsceneMaster.bBreak = false;
                    }
                    else
                    {
                        xChest.enMainDrop = ((Behaviours.MimicStageC_AI)xEnemeh.xBehaviour).enArcadeModeChestItem;
                    }

                    // Stops the stage C AI and starts pinning mimic3 off-field through
                    // iMoveChestIn.
                    xEnemeh.xBehaviour.bActive = false;
                    iMoveChestIn = 1;
                }

                // The cleanup sits outside the chest check, so a repeated instruction still clears
                // the beam items, crown and overlay.
                Behaviours.MimicStageC_AI bh = xEnemeh.xBehaviour as Behaviours.MimicStageC_AI;
                foreach (NoticeImage loop in bh.lxDeathBeamItems)
                {
                    loop.bToBeDestroyed = true;
                }
                if (bh.rcCrown != null)
                    bh.rcCrown.Unregister();
                if (bh.rcOverlay != null)
                    bh.rcOverlay.Unregister();
                if (bh.xDeathBeam != null)
                    bh.xDeathBeam.bToBeDestroyed = true;

            }
            else if (byInstructionID == 47)
            {
                // Records the defeat, sets the save point and starts lowering the spears. This
                // relies on colExitCollider having been set by instruction 45 or by the sync
                // message.
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Mimic);
                Program.game.xGameSessionData.enSavePoint = SavePoint.SavePointID.TaiMing_AfterChestBeat;

                iFenceCounter = -1;
                colExitCollider.bIsActive = false;
                Program.game.xGameSessionData.hsActiveStringFlags.Add("mimicdefeated");
                Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_DefeatMimic, true);
            }
            else if (byInstructionID == 48)
            {
                // Peers other than the host solve the puzzle here after the host's Update has
                // called SolvePuzzle.
                SolvePuzzle();
            }
            else if (byInstructionID == 49)
            {
                Enemy ene = (Enemy)Program.game.xLevelMaster.dsxNamedEntities["mimic3"];
                Behaviours.MimicStageC_AI bh = ene.xBehaviour as Behaviours.MimicStageC_AI;
                bh.cueDeath.Stop();
            }
            else if (byInstructionID == 50)
            {
                rcCrown.Unregister();
            }
            else if (byInstructionID == 51)
            {
                // Fades in the burned background that OnAdd left at alpha 0.
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xBurnedBkg.xRenderComponent, 120, 1f, 0f, 0), true);
            }
            else if (byInstructionID == 100)
            {
                // The first parameter is the requesting player's number; if no player has that
                // number, no reply is sent.
                PlayerView xClient = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                if (xClient != null)
                {
                    OutMessage msg = CreateMessage(true);

                    Boss xMimic1 = (Boss)Program.game.xLevelMaster.dsxNamedEntities["mimic1"];
                    Boss xMimic2 = (Boss)Program.game.xLevelMaster.dsxNamedEntities["mimic2"];
                    Boss xMimic3 = (Boss)Program.game.xLevelMaster.dsxNamedEntities["mimic3"];

                    msg.Write(xClient.xEntity.byPlayerNumberOnServer);

                    // The stage comes from the host's own Y: below 5000 gives 1, from 5000 to 9999
                    // gives 2, and 10000 or more gives 3. A host at Y 10250 sends 3. Outside
                    // battle the stage is forced to 0.
                    byte whichOne = 1;

                    if (CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y >= 5000)
                    {
                        if (CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y < 10000)
                            whichOne = 2;
                        else
                            whichOne = 3;
                    }

                    if (!bInBattle)
                        whichOne = 0;

                    msg.Write(whichOne);

                    if (whichOne == 1)
                    {
                        // Writes must match OnAdvancedNetworkMessage's reads in order and type:
                        // max HP, then HP, then for stages 2 and 3 whether the mimic is Sleeping.
                        msg.Write(xMimic1.xBaseStats.iMaxHP);
                        msg.Write(xMimic1.xBaseStats.iHP);
                    }
                    else if (whichOne == 2)
                    {
                        msg.Write(xMimic2.xBaseStats.iMaxHP);
                        msg.Write(xMimic2.xBaseStats.iHP);
                        msg.Write((xMimic2.xBehaviour as Behaviours.MimicStageB_AI).enCurrentAction == Behaviours.MimicStageB_AI.Action.Sleeping);
                    }
                    else if (whichOne == 3)
                    {
                        msg.Write(xMimic3.xBaseStats.iMaxHP);
                        msg.Write(xMimic3.xBaseStats.iHP);
                        msg.Write((xMimic3.xBehaviour as Behaviours.MimicStageC_AI).enCurrentAction == Behaviours.MimicStageC_AI.Action.Sleeping);
                    }

                    SendMessage(msg);
                }
            }
        }
    }
}
