/*
 * Runs the boss room of the first ghost-ship floor. OnAdd preloads textures, builds three arena
 * colliders and registers an invisible full-screen white overlay. Numbered instructions then drive
 * the battle and its ending: they start the fight, play the sheet-fall sequence, switch boss
 * animations, clear other enemies, set camera shake, start light fades, raise or lower the spear
 * fences, and start or stop a looping sound. Update only advances the timers those instructions
 * set: spear raising, periodic shake and overlay fading. Every instruction except 8, 12, 13 and 14
 * reads xCaptainBones, so it must be assigned before those instructions arrive.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class GhostShip_F1_BossBagman : Bagman
    {
        /// <summary>
        /// Arena-sealing colliders. OnAdd adds three and SealTopRight adds a fourth. Instruction 1
        /// registers any that are not yet registered, and instruction 10 only clears their
        /// bIsActive flag.
        /// </summary>
        public List<Collider> lcolFightColliders = new List<Collider>();
        /// <summary>
        /// Every spear effect spawned here is kept, so that instruction 10 can switch all of them
        /// to animation 2 at once.
        /// </summary>
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();

        private int iCounter = 0;

        public Boss xCaptainBones;

        /// <summary>
        /// 0 means no shake. 1 calls SetShake(20) and 2 calls SetShake(25), each every 10th tick.
        /// Instruction 8 sets this from afParams[0], and any other non-zero value counts ticks but
        /// never shakes.
        /// </summary>
        public int iCameraShakeState = 0;
        public int iCameraShakeCounter = 0;

        /// <summary>
        /// 0 means idle. Instruction 1 sets it to 1 and Update then increments it every tick until
        /// the last row of spears is placed.
        /// </summary>
        private int iSpearCounter = 0;

        /// <summary>
        /// Handle to the looping light sound started by instruction 13. Instructions 14 and 11 stop
        /// it and null it.
        /// </summary>
        public SoundSystem.CueWrapper cueDeathLightLoop = null;

        /// <summary>
        /// White overlay driven by iFadeLightCounter. Instruction 11 forces its alpha back to 0.
        /// </summary>
        public RectangleRenderComponent rcWhiteAboveAll;
        /// <summary>
        /// Positive values mean fading in and count up to 75. Negative values mean fading out and
        /// count down past -90. 0 means the overlay is left as it is.
        /// </summary>
        private int iFadeLightCounter = 0;

        public override void OnAdd()
        {
            // Loads the fall sheet and the death-light texture in advance. Instruction 2 loads the
            // Fall sheet again by the same path when it builds its animation.
            CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Sheet/Fall");
            CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Death/Light"); 
            this.lcolFightColliders.Add(new BoxCollider(50, 266, 122, 71));
            this.lcolFightColliders.Add(new BoxCollider(50, 446, 122, 71));
            this.lcolFightColliders.Add(new BoxCollider(468, 446, 122, 71));

            // Covers 640x360 from the origin and has its own Camera object. Alpha 0 keeps it
            // invisible until a fade counter changes it.
            rcWhiteAboveAll = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), new Color(255, 255, 255));
            rcWhiteAboveAll.fAlpha = 0f;
            rcWhiteAboveAll.xCamera = new Camera();
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcWhiteAboveAll);
        }

        /// <summary>
        /// Closes the top-right gap ahead of the fight. It adds a fourth collider and seven spears
        /// at x 471, y 300 to 330 in steps of 5, and registers that collider at once. The
        /// bIsRegistered check in instruction 1 then skips it instead of registering it twice.
        /// </summary>
        public void SealTopRight()
        {
            BoxCollider newCollider = new BoxCollider(468, 278, 122, 71);
            this.lcolFightColliders.Add(newCollider);
            for (int i = 0; i < 7; i++)
            {
                this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(471, 300 + 5 * i),
                    SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            }
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(newCollider);
        }

        public override void Update()
        {
            // Raises three spear columns at once, one row every 6 ticks. The counter reaches 6 at
            // position 0, 12 at position 1, and 48 at position 7. That gives 8 rows per column, 24
            // spears in all, with y growing from 300 or 471 to 335 or 506.
            if (this.iSpearCounter > 0)
            {
                this.iSpearCounter++;
                if (this.iSpearCounter % 6 == 0)
                {
                    int position = this.iSpearCounter / 6 - 1;
                    this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(166, 300 + 5 * position),
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                    this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(166, 471 + 5 * position),
                        SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                    this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(471, 471 + 5 * position),
                        SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                    // Position 7 is the eighth row. Resetting to 0 stops the block from running
                    // again.
                    if (position >= 7)
                    {
                        this.iSpearCounter = 0;
                    }
                }
            }

            if (this.iCameraShakeState > 0)
            {
                // The counter is only reset by instruction 8, so the first shake after it lands 10
                // ticks later.
                this.iCameraShakeCounter++;
                if (this.iCameraShakeState == 1)
                {
                    if (this.iCameraShakeCounter % 10 == 0)
                    {
                        CAS.Camera.SetShake(20);
                    }
                }
                else if (this.iCameraShakeState == 2)
                {
                    if (this.iCameraShakeCounter % 10 == 0)
                    {
                        CAS.Camera.SetShake(25);
                    }
                }
            }

            if (this.iFadeLightCounter > 0)
            {
                // Fade in: counter 1 gives alpha 1/75. The counter stops at 75, where alpha is
                // 1.0, and stays there until instruction 6, 11 or 12 changes it.
                float fMax = 75f;
                this.rcWhiteAboveAll.fAlpha = this.iFadeLightCounter / fMax;
                if (this.iFadeLightCounter < fMax)
                {
                    this.iFadeLightCounter++;
                }
            }
            else if (this.iFadeLightCounter < 0)
            {
                float fMax = 90f;
                // Fade out starts from almost full alpha whatever the overlay showed before.
                // Counter -1 gives 1 - 1/90, and -90 gives 0.
                this.rcWhiteAboveAll.fAlpha = 1 -(-this.iFadeLightCounter / fMax);
                this.iFadeLightCounter--;
                // The counter reaches -91 one tick after alpha hits 0. It is then set to 0 so the
                // overlay stays at alpha 0.
                if (this.iFadeLightCounter < -fMax)
                {
                    this.iFadeLightCounter = 0;
                }
            }
        }

        public override void OnTwilightShift(bool bIntoTwilight)
        {
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Instruction 1 starts the battle. It begins the spear fences, makes the boss show
            // damage numbers, become targetable and take combat hits, enters battle, notifies the
            // AI, and registers the arena colliders.
            if (byInstructionID == 1)
            {
                this.iSpearCounter = 1;
                this.xCaptainBones.bDisplayDamageNumbers = true;  
                this.xCaptainBones.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                this.xCaptainBones.xBaseStats.bUntargetable = false;
                this.xCaptainBones.EnterBattle();
                (this.xCaptainBones.xBehaviour as Behaviours.CaptainBonesAI).OnBattleStart();

                foreach (Collider col in this.lcolFightColliders)
                {
                    if (!col.bIsRegistered)
                    {
                        Program.game.xCollisionMaster.RegisterStaticCollider_Outline(col);
                    }
                }
            }
            else if (byInstructionID == 2)
            {
                // Instruction 2 plays the sheet-fall sequence. It builds a 7-frame looping
                // animation from the Fall sheet with a frame delay of 4, plus three events keyed
                // to frame 21: two spawn effects at the feet and one lowers alpha by 0.025.
                int iTextureParameter = 0;
                int iTextureIndex = 0;
                Texture2D texSheet = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Sheet/Fall");
                // Works out to a draw offset of (58, 109).
                Vector2 v2SheetDrawOffset = new Vector2(-41 + 99, 7 + 102);
                int iFrameDelay = 4;
                int iFrameCountX = 21;
                int iTextureOffsetX = 82;
                int iTextureOffsetY = 114;
                int iTextureOffsetXOffset = 0;
                int iTextureOffsetYOffset = 0;
                int iTotalFrames = 7;
                int startFrame = 1;
                int loopSettings = (int)Animation.LoopSettings.Loop;
                int cancelOptions = (int)Animation.CancelOptions.NoCancel;
                bool bUseMasterFrameCounter = true;
                bool playNow = true;
                AnimationInstruction[] aInstructions = new AnimationInstruction[]
                {
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 21), 
                                new AnimInsEvent(AnimInsEvent.EventType.SpawnEffectAtFeet, 60, 0)),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 21), 
                                new AnimInsEvent(AnimInsEvent.EventType.AdjustAlpha, -0.025f)),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 21), 
                                new AnimInsEvent(AnimInsEvent.EventType.SpawnEffectAtFeet, 40, 0))
                };

                Animation thisAnimation = new Animation((ushort)iTextureParameter,
                                                            (byte)iTextureIndex,
                                                            texSheet,
                                                            v2SheetDrawOffset, iFrameDelay, iFrameCountX, iTextureOffsetX, iTextureOffsetY, iTextureOffsetXOffset, iTextureOffsetYOffset,
                                                            iTotalFrames, (Animation.LoopSettings)loopSettings, (Animation.CancelOptions)cancelOptions, bUseMasterFrameCounter,
                                                            playNow, aInstructions);

                // The falling-sheet effect starts at the boss position with velocity (-0.5, -4)
                // and scale 0.8.
                _Effect_MovingAnimated newEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xCaptainBones.xTransform.v2Pos, thisAnimation, new Vector2(-0.5f, -4f), 500, 0,
                    new Vector2(0.8f, 0.8f), RenderMaster.SubRenderLayer.Unregistered));
                // Starts at virtual height 20, which the AdjustVirtualHeight watcher added next
                // then changes over time.
                newEffect.xRenderComponent.fVirtualHeight = 20f;

                Program.game._EntityMaster_AddWatcher(new Watchers.AdjustVirtualHeight(newEffect.xRenderComponent, 2, 20f,
                    0f, 35), true); 

                (this.xCaptainBones.xBehaviour as Behaviours.CaptainBonesAI).SwitchAnimationInAll(205, false);
                (this.xCaptainBones.xBehaviour as Behaviours.CaptainBonesAI).UpdateHeadAndSword();
                // The upset emote shares the boss transform, so it follows the boss at an offset
                // of (13, -74).
                SortedAnimated emote =
                   Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xCaptainBones.xTransform.v2Pos,
                        SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
                emote.xRenderComponent.xTransform = this.xCaptainBones.xTransform;
                emote.xRenderComponent.v2OffsetRenderPos = new Vector2(13, -74);
                // Closes the boss speech bubble unless there is none or it is already marked for
                // destruction.
                var messageBubble = (this.xCaptainBones.xBehaviour as Behaviours.CaptainBonesAI).xActiveBubble;
                if (messageBubble != null && !messageBubble.bToBeDestroyed)
                {
                    messageBubble.Close();
                }

                Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Event_GhostShip_Castaways_StartCaptainBonesFight);

                // Only the server relays instruction 2, so each client plays the sequence once and
                // never sends it back.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    this.SendNetworkInstruction(2);
                }
                Program.game.xSoundSystem.PlayCue("CapBones_GettingHitInSheet", this.xCaptainBones.xTransform);

            }
            else if (byInstructionID == 3)
            {
                // Instruction 3: afParams[0] is the animation id, truncated to ushort.
                ushort iAnimation = (ushort)afParams[0];
                (this.xCaptainBones.xBehaviour as Behaviours.CaptainBonesAI).SwitchAnimationInAll(iAnimation, false);
            }
            else if (byInstructionID == 4)
            {
                // Instruction 4 puts the boss on animation 302 and its death effect on animation
                // 1. The AI's xDeathEffect must already exist.
                this.xCaptainBones.xRenderComponent.SwitchAnimation(302);
                ((this.xCaptainBones.xBehaviour as Behaviours.CaptainBonesAI).xDeathEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);
            }
            else if (byInstructionID == 5)
            {
                (this.xCaptainBones.xBehaviour as Behaviours.CaptainBonesAI).SwitchAnimationInAll(1, false);
                // Instruction 5 places the boss at (441, 313).
                this.xCaptainBones.xTransform.v2Pos = new Vector2(1081 - 640, 673 - 360);
            }
            else if (byInstructionID == 6)
            {
                (this.xCaptainBones.xBehaviour as Behaviours.CaptainBonesAI).xDeathEffect.bToBeDestroyed = true;
                // Instruction 6 removes the death effect and starts the overlay fade-out.
                iFadeLightCounter = -1;
            }
            else if (byInstructionID == 7)
            {
                // Kill steps
                foreach (DynamicEnvironment dEnv in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    // Instruction 7 clears the room. Only TelekineticThing entries with a phase
                    // are affected.
                    if (dEnv is TelekineticThing)
                    {
                        TelekineticThing tThing = dEnv as TelekineticThing;
                        if (tThing.xAtPhase != null)
                        {
                            tThing.xAtPhase.UnregisterCurrent();
                        }
                    }
                }

                // kill skullheads
                foreach (Enemy enem in Program.game.xEntityMaster.lxActiveEnemies)
                {
                    // Death effects are spawned from each living skull's position before the
                    // enemies are destroyed below, so the positions are still readable.
                    if (enem.enType == EnemyCodex.EnemyTypes.GhostShip_LivingSkull)
                    {
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(
                            enem.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.LivingSkullDeath, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                }
                // Removes every enemy except the boss, including the skulls handled above.
                Program.game._EntityMaster_DestroyAllEnemiesExcept(this.xCaptainBones);

                foreach (PlayerView view in Program.game.dixPlayers.Values)
                {
                    // Player combat colliders stay off until instruction 10 turns them back on.
                    view.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                }
            }
            else if (byInstructionID == 8)
            {
                // Instruction 8 changes the shake mode and restarts its tick count.
                this.iCameraShakeState = (int)afParams[0];
                this.iCameraShakeCounter = 0;
            }
            else if (byInstructionID == 9)
            {
                (this.xCaptainBones.xBehaviour as Behaviours.CaptainBonesAI).SpawnBridge();
            }
            else if (byInstructionID == 10)
            {
                foreach (Collider col in this.lcolFightColliders)
                {
                    // Instruction 10 reopens the arena. It only clears the flag on the fight
                    // colliders and leaves them registered.
                    col.bIsActive = false;
                }

                foreach (PlayerView view in Program.game.dixPlayers.Values)
                {
                    view.xEntity.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                }

                foreach (SortedAnimated spear in this.lxSpears)
                {
                    spear.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }

                // Moves the boss far off-screen to (0, -1000) with SetBoth.
                this.xCaptainBones.xTransform.SetBoth(new Vector2(0, -1000));
            }
            else if (byInstructionID == 11)
            {
                // Instruction 11 shuts everything down. It stops the shake and fade timers,
                // removes the death effect if there is one, parks and deactivates the boss, stops
                // the light loop, and hides the overlay.
                this.iCameraShakeState = 0;
                this.iFadeLightCounter = 0;
                if ((xCaptainBones.xBehaviour as Behaviours.CaptainBonesAI).xDeathEffect != null)
                    (xCaptainBones.xBehaviour as Behaviours.CaptainBonesAI).xDeathEffect.bToBeDestroyed = true;
                xCaptainBones.xTransform.v2Pos = new Vector2(-1000, -1000);
                (xCaptainBones.xBehaviour as Behaviours.CaptainBonesAI).UpdateHeadAndSword();
                xCaptainBones.xBehaviour.bActive = false;

                if (cueDeathLightLoop != null)
                {
                    cueDeathLightLoop.Stop();
                    cueDeathLightLoop = null;
                }

                // Needed because zeroing iFadeLightCounter leaves the overlay at whatever alpha it
                // last had.
                rcWhiteAboveAll.fAlpha = 0f;

            }
            else if (byInstructionID == 12)
            {
                // Instruction 12 starts the fade-in that Update carries up to full white.
                iFadeLightCounter = 1;
            }
            else if (byInstructionID == 13)
            {
                // Instruction 13 keeps the cue so that instruction 14 or 11 can stop it.
                cueDeathLightLoop = Program.game.xSoundSystem.PlayTrackableInterfaceCue("CapBones_Death_LightLoop");
            }
            else if (byInstructionID == 14)
            {
                if (cueDeathLightLoop != null)
                {
                    cueDeathLightLoop.Stop();
                    cueDeathLightLoop = null;
                }
            }
        }
    }
}
