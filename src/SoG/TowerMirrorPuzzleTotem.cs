/*
 * Drives two hit-driven environment objects whose state is replicated over the network. The totem
 * bobs on a 100-frame sine wave. A hit counts only when every player is within gathering range of
 * it. Each counted hit runs WasHit, which shakes the camera, adds screen-wide crack art and
 * sprinkles falling particles along hard-coded line segments. The host sends the hit index, the
 * trigger and a sound-only case to peers as numbered instructions. The prison holds a player in
 * animations 70 to 72 and loses HP every frame and on every shake. It takes over the local
 * player's input until it is destroyed, and clients forward their button presses to the host as
 * shake requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Bagmen;
using Lidgren.Network;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public class TowerMirrorPuzzleTotem : TriggerCrateArchetype
    {
        /// <summary>
        /// Number of particles each HitEffect call spawns.
        /// </summary>
        private int iHitParticles = 3;
        /// <summary>
        /// Frames left in the shake jitter after a hit. Update decrements it every frame, so it
        /// runs negative until WasHit resets it to 8.
        /// </summary>
        private int iShakeCounter;
        /// <summary>
        /// Update counts this down. A value above zero makes OnHitByAttack ignore hits, which gives
        /// 24 frames of immunity after each counted hit.
        /// </summary>
        private int iHitCooldown;
        private StaticRenderComponent rcShadow;
        /// <summary>
        /// Created only by WasHit(0). WasHit(1) and OnDestroy rely on that first call having
        /// happened.
        /// </summary>
        private StaticRenderComponent rcCracks;

        public TowerMirrorPuzzleTotem(int p_iTimesToHitBeforeDestroy)
            : base(p_iTimesToHitBeforeDestroy)
        {
        }
        public void HitEffect()
        {
            // A 16x32 box standing above the totem's base point; each particle starts at a random
            // spot inside it.
            Rectangle xRect = new Rectangle((int)(xTransform.v2Pos.X - 8), (int)(xTransform.v2Pos.Y - 32), 16, 32);
            for (int i = 0; i < iHitParticles; i++)
            {
                EndGame_TowerBaseBagman.CreateMirrorDeathParticle(xTransform.v2Pos, xTransform.v2Pos.Y + xRenderComponent.v2OffsetRenderPos.Y, 0.0f, Utility.RandomizePositionInsideRectangle(xRect, CAS.RandomInVisual), 3, 1.0f);
            }
        }

        public override void Setup()
        {
            base.Setup();

            rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow"), xTransform);
            rcShadow.fAlpha = 0.7f;
            rcShadow.fScale = 0.6f;
            // Update overrides this 0.6 scale on its first frame with a value from 0.35 to 0.45.
            Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);
        }
        public override void Update()
        {
            if (iHitCooldown > 0)
            {
                --iHitCooldown;
            }

            int iAmplitude = 100;
            // The frame counter modulo 100 gives one full sine period every 100 frames. The Y
            // offset therefore swings between -17 and -13 and the shadow scale between 0.35 and
            // 0.45.
            float fShakeRateMod = (float)Math.Sin(MathHelper.TwoPi * (Program.game.xStateMaster.iInGameFrameUpdates % iAmplitude) / iAmplitude);
            xRenderComponent.v2OffsetRenderPos.Y = -15 + fShakeRateMod * 2;

            rcShadow.fScale = 0.4f + fShakeRateMod * 0.05f;

            // The post-decrement gives seven jitter frames (counter 7 down to 1) after WasHit sets
            // 8, then a settle frame when it reaches 0.
            if (iShakeCounter-- > 0)
            {
                if (iShakeCounter == 0)
                {
                    xRenderComponent.v2OffsetRenderPos.X = 0;
                    // By the time the shake settles the hit has already been counted, so after the
                    // first counted hit the totem rests tilted at -0.2 and otherwise at 0.2.
                    if (iTimesHit == 1)
                    {
                        xRenderComponent.fRotation = -0.2f;
                    }
                    else
                    {
                        xRenderComponent.fRotation = 0.2f;
                    }
                }
                else
                {
                    // Offset -2 for two frames, then +2 for two frames.
                    xRenderComponent.v2OffsetRenderPos.X = 2 * (iShakeCounter % 4 < 2 ? -1 : 1);
                    // The random factor 2r-2 lies in [-2, 0), so the tilt is never positive and
                    // shrinks as the counter falls. For example, at counter 4 it lies between -1
                    // and 0.
                    xRenderComponent.fRotation = ((float)iShakeCounter / 8) * (-1 + 2 * (-0.5f + 1 * (float)CAS.RandomInVisual.NextDouble()));
                }
            }

            base.Update();
        }
        public override void OnDestroy()
        {
            if (rcShadow != null)
            {
                rcShadow.Unregister();
            }

            HitEffect();
            HitEffect();
            // Zoom centre is the totem's position relative to the camera's top-left corner.
            Program.game.xRenderMaster.xCoolZoomControls.Enter(xTransform.v2Pos - Program.game.xCamera.v2TopLeft, 30, 5, 50, 2, 0.3f, 0.1f, 0);
            Program.game._EffectMaster_AddEffect(new _Effect_ScreenShatter());
            CAS.SoundSystem.PlayInterfaceCue("ScreenwideCracksShatter");

            // Needs rcCracks to exist, which only happens after WasHit(0).
            rcCracks.Unregister();

            base.OnDestroy();
        }

        /// <summary>
        /// A hit is rejected and only answered with a shake and a sound if any player is farther
        /// than fGatherFriends from the totem. Otherwise it always plays WasHit effects and starts
        /// the cooldown. It is counted only when the attack deals damage and is not a ShadowClone
        /// attack.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            IEntity xOwner = xAtPhase.xOwner.GetTrueOwner();
            {
                if (iHitCooldown > 0)
                {
                    return;
                }
                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    // A single far-away player is enough to reject the hit; instruction 4 makes
                    // peers play only the hit sound.
                    if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, this.xTransform.v2Pos) > fGatherFriends)
                    {
                        this.Shake();
                        if (sOnHitSound != "")
                        {
                            Program.GetTheGame().xSoundSystem.PlayCue(sOnHitSound, xTransform.v2Pos);
                        }
                        this.SendNetworkInstruction(4);
                        return;
                    }
                }
                // Cooldown and effects are applied before the damage checks, so a no-damage or
                // clone hit still cracks the screen and blocks hits for 24 frames.
                iHitCooldown = 24;
                // Passes the count before this hit is added, so the first counted hit plays
                // WasHit(0) and peers receive the same index in instruction 2.
                WasHit(iTimesHit);
                SendNetworkInstruction(2f, iTimesHit);
                if (xAtPhase != null && !xAtPhase.xStats.bCanHitDynamicButDealsNoDamage)
                {
                    // Clone hits return here, so they skip the destroy check and the final
                    // animation switch as well as the count.
                    if (xAtPhase.xStats.sAttackHandle.Contains("ShadowClone"))
                    {
                        return;
                    }
                    else
                    {
                        ++iTimesHit;
                    }
                }
            }

            
            // Peers receive instruction 3 and fire the same trigger flag on their side.
            if (iTimesHit >= iTimesToHitBeforeDestroy)
            {
                Destroy();
                Program.GetTheGame()._Trigger_HandleTriggerEvent(enFlag);
                SendNetworkInstruction(3);
            }
            else
            {
                if (xRenderComponent.iActiveAnimation < 10)
                {
                    xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                }
                
                if (sOnHitSound != "")
                {
                    Program.GetTheGame().xSoundSystem.PlayCue(sOnHitSound, xTransform.v2Pos);
                }
                if (bShakeOnHit)
                {
                    this.Shake();
                }

            }
            // A threshold above 1000 makes the hit count restart at 0 after every hit.
            if (iTimesToHitBeforeDestroy > 1000)
            {
                iTimesHit = 0;
            }
            // The animation index follows the hit count, for example animation 2 after two counted
            // hits.
            xRenderComponent.SwitchAnimation((ushort)iTimesHit);
        }
        /// <summary>
        /// Effects for hit index iHit: an 8-frame shake, camera shake and particles. Index 0
        /// creates and registers the crack overlay. Index 1 swaps in the second crack texture and
        /// spaces particles 17 apart instead of 10. Any other index adds no crack lines.
        /// </summary>
        private void WasHit(int iHit)
        {
            iShakeCounter = 8;
            HitEffect();
            Program.game.xCamera.SetShake(35);

            var xLines = new List<KeyValuePair<Vector2, Vector2>>();
            float fParticleDistance = 10;
            if (iHit == 0)
            {
                rcCracks = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/TransitionShards/Cracks01"), new TransformComponent(Vector2.Zero));
                // Gives the overlay its own camera and a zero offset, so it ignores the world
                // camera.
                rcCracks.xCamera = new Camera();
                rcCracks.v2Offset = Vector2.Zero;
                Program.game.xRenderMaster.RegisterAboveSorted(rcCracks);
                CAS.SoundSystem.PlayInterfaceCue("ScreenwideCracks");

                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(83, 105), new Vector2(104, 101)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(104, 101), new Vector2(121, 88)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(104, 101), new Vector2(114, 111)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(302, 180), new Vector2(365, 152)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(348, 159), new Vector2(384, 172)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(365, 152), new Vector2(366, 125)));
            }
            else if (iHit == 1)
            {
                fParticleDistance = 17;
                rcCracks.txTexture = CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/TransitionShards/Cracks02");
                CAS.SoundSystem.PlayInterfaceCue("ScreenwideCracks");

                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(63, 109), new Vector2(104, 101)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(104, 101), new Vector2(143, 70)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(104, 101), new Vector2(133, 124)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(143, 131), new Vector2(164, 143)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(164, 143), new Vector2(175, 134)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(164, 142), new Vector2(151, 187)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(168, 163), new Vector2(186, 181)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(125, 250), new Vector2(144, 238)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(143, 241), new Vector2(158, 256)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(273, 194), new Vector2(365, 153)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(349, 160), new Vector2(432, 190)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(366, 112), new Vector2(365, 152)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(367, 111), new Vector2(407, 100)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(461, 0), new Vector2(454, 43)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(515, 133), new Vector2(537, 147)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(490, 283), new Vector2(494, 268)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(125, 250), new Vector2(146, 232)));
                xLines.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(142, 240), new Vector2(157, 255)));
            }

            var xPoints = new List<Vector2>();
            foreach (var xPair in xLines)
            {
                Vector2 v2current = xPair.Key;
                Vector2 v2NormDir = Utility.Normalize(xPair.Value - xPair.Key);
                // Walks each segment in steps of fParticleDistance, placing one point a random 1/4
                // to 3/4 of a step ahead. For (83,105) to (104,101), about 21.4 long with step 10,
                // this yields two points before the remaining 1.4 stops the loop.
                while (Vector2.Distance(v2current, xPair.Value) > fParticleDistance)
                {
                    xPoints.Add(v2current + v2NormDir * (fParticleDistance / 4 + (float)CAS.RandomInVisual.NextDouble() * (fParticleDistance / 2)));
                    v2current += fParticleDistance * v2NormDir;
                }
                // The segment's end point gets a particle on half of the calls.
                if (CAS.RandomInVisual.Next(2) == 0)
                {
                    xPoints.Add(xPair.Value);
                }
            }
            foreach (var v2Pos in xPoints)
            {
                CreateFallingParticle(v2Pos, 0);
            }

        }
        /// <summary>
        /// Spawns one long-lived (600) slow-fall particle from a random direction. Its Y velocity
        /// is forced to zero or below and doubled, and its speed is scaled by 0.3 to 0.9. It is
        /// flipped when moving left, and it is drawn above everything through the static camera.
        /// </summary>
        public static void CreateFallingParticle(Vector2 v2Position, int iVariant)
        {
            Vector2 v2Vel = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
            if (v2Vel.Y > 0)
            {
                v2Vel.Y *= -1;
            }
            v2Vel.Y *= 2;

            _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._HitEffect_IceParticle, v2Vel * (0.3f + 0.6f * (float)CAS.RandomInVisual.NextDouble()), 600));
            // Picks one of the four slow-fall versions, 106 to 109.
            xEffect.iSlowFallVersion = 106 + CAS.RandomInVisual.Next(4);
            if (v2Vel.X < 0)
            {
                xEffect.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
            }
            xEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + 0.3f * (float)CAS.RandomInVisual.NextDouble();
            if (v2Vel.Y < 0)
            {
                xEffect.xTransform.v2Pos.Y -= 1;
            }
            // Takes the render component out of its existing registration before adding it to the
            // above-all layer, so it is drawn through the static camera in that layer.
            xEffect.xRenderComponent.Unregister();
            xEffect.xRenderComponent.xCamera = CAS.StaticCamera;
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xEffect.xRenderComponent);
            if (iVariant == 0)
            {
                xEffect.xRenderComponent.fScale = 0.5f;
            }
        }

        /// <summary>
        /// Instruction codes: 2 replays WasHit with the host's hit index without changing the local
        /// count, 3 fires the trigger, and 4 plays only the hit sound. Other codes go to the base
        /// class.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 2)
            {
                WasHit((int)p_af[1]);
            }
            else if (p_af[0] == 3)
            {
                Program.GetTheGame()._Trigger_HandleTriggerEvent(enFlag);
            }
            else if (p_af[0] == 4)
            {
                if (sOnHitSound != "")
                {
                    Program.GetTheGame().xSoundSystem.PlayCue(sOnHitSound, xTransform.v2Pos);
                }
            }
            else
            {
                base.OnNetworkInstruction(p_af);
            }
        }
    }

    /// <summary>
    /// Holds one player for at most 450 host updates. HP drains by 1 per update, 40 per accepted
    /// shake, 100 per instruction 2, and by 100 + 50 × breaking power per attack.
    /// </summary>
    public class ShadowSlimePrison : DynamicEnvironment, ICanHazInput_ReleaseOnZone
    {
        public PlayerEntity xStuckPlayer;
        public int iCounter;
        /// <summary>
        /// Player HP when trapped. Any later drop below it frees the player early.
        /// </summary>
        public int iHpAtStartLol;
        /// <summary>
        /// Value of iCounter at the last accepted shake, used to space shakes at least 31 updates
        /// apart on the host.
        /// </summary>
        public int iCounterAtLastShake;
        public int iShakeCountDown;

        public ShadowSlimePrison()
        {
        }

        public void SetPlayer(PlayerEntity xEntity)
        {
            // Does not restart the trapped animation if the player is already in any of 70 to 72.
            if (!Utility.IsWithinRange(xEntity.xRenderComponent.iActiveAnimation, 70, 72))
            {
                xEntity.xRenderComponent.SwitchAnimation(70, Animation.CancelOptions.IgnoreIfPlaying);
            }
            iHpAtStartLol = xEntity.xBaseStats.iHP;
            xStuckPlayer = xEntity;

            xEntity.bShieldUp = false;
            xEntity.bIsPushing = false;
            // Only the local player's input is taken over; ProcessInput then receives it.
            if (xEntity == Program.game.xLocalPlayer.xEntity)
            {
                Program.game.xStolenInput = this;
            }
            // The host tells clients which connection's player this prison holds; the clients'
            // OnAdvancedNetworkMessage type 0 looks that player up and calls SetPlayer.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage outmsg = Program.game._Network_CreateMessage();
                outmsg.Write((byte)NetworkMessageType.CreateWithParent);
                outmsg.Write(this.iID);
                outmsg.Write(xEntity.Owner.iConnectionIdentifier);
                outmsg.Write((UInt16)this.enType);

                Program.game._Network_SendMessage(outmsg, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
            }
        }
        public override void Update()
        {
            var xGame = Program.GetTheGame();
            // All lifetime logic runs on the host; clients only react to instructions and
            // messages.
            if (bToBeDestroyed || xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            iCounter++;      
                              
            xBaseStats.iHP--;
            // Whichever comes first ends the prison: HP reaching 0 or the 450th update.
            if (xBaseStats.iHP <= 0 || iCounter >= 450)
            {
                bToBeDestroyed = true;
                if (xGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xStuckPlayer.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    // A remote player's own client is told to switch to animation 2; the local
                    // player's animation is already set just above.
                    if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server
                        && xStuckPlayer != xGame.xLocalPlayer.xEntity)
                    {
                        OutMessage omsg = Program.game._Network_CreateMessage();
                        omsg.Write(NetworkMessage.MessageTypes.PlayerCutsceneAnimationChange);
                        omsg.Write((UInt16)2);
                        xGame._Network_SendMessage(omsg, xStuckPlayer.Owner, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
            else if (iHpAtStartLol > xStuckPlayer.xBaseStats.iHP)
            {
                // The player was damaged while trapped, so the prison ends without the animation
                // message sent above.
                bToBeDestroyed = true;
            }
        }
        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
            var xGame = Program.GetTheGame();
            bToBeDestroyed = true;
            if (xGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xStuckPlayer.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server
                    && xStuckPlayer != xGame.xLocalPlayer.xEntity)
                {
                    OutMessage omsg = Program.game._Network_CreateMessage();
                    // Unlike the message in Update, this one is prefixed with the CUTSCENEIMMUNE
                    // value.
                    omsg.Write(NetworkHelperInterface.CUTSCENEIMMUNE);
                    omsg.Write(NetworkMessage.MessageTypes.PlayerCutsceneAnimationChange);
                    omsg.Write((UInt16)2);
                    xGame._Network_SendMessage(omsg, xStuckPlayer.Owner, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                }
            }
        }
        /// <summary>
        /// Codes: 0 destroys the copy, 1 mirrors a host shake (clients accept it regardless of
        /// timing), and 2 removes 100 HP.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                bToBeDestroyed = true;
            }
            else if (p_af[0] == 1)
            {
                Shake();
            }
            else if (p_af[0] == 2)
            {
                xBaseStats.iHP -= 100;
            }

        }
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte bType = msg.ReadByte();
            // Type 0 means different things by role. On a client it carries the trapped player's
            // id; on the host it is a client's escape button press.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (bType == 0)
                {
                    long lUID = msg.ReadInt64();
                    if (!Program.game.dixPlayers.ContainsKey(lUID))
                    {
                        // Unknown ids are ignored and no player is attached.
                        return;
                    }
                    PlayerView xView = Program.game.dixPlayers[lUID];
                    SetPlayer(xView.xEntity);
                }
            }
            else
            {
                if (bType == 0)
                {
                    if (Shake())
                    {
                        SendNetworkInstruction(1f);
                    }
                }
            }
        }
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (Shake())
            {
                SendNetworkInstruction(1f);
            }
            // Breaking power 0 removes 100 HP and breaking power 2 removes 200, on top of the 40 a
            // successful shake takes.
            xBaseStats.iHP -= 50 + (50 * (xAtPhase.xStats.iBreakingPower + 1));
        }

        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            var xGame = Program.game;
            // If the entity table no longer maps this id to this object, the prison is gone, so
            // input is handed back and the player's trapped animation is cleared.
            if (!xGame.xEntityMaster.dixDynamicEnvironment.ContainsKey(iID) || xGame.xEntityMaster.dixDynamicEnvironment[iID] != this)
            {
                xGame.xStolenInput = null;
                if (Utility.IsWithinRange(xStuckPlayer.xRenderComponent.iActiveAnimation, 70, 72))
                {
                    xStuckPlayer.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                }
                if (CAS.DebugAssert())
                {
                    CAS.AddChatMessage("Stolen input lost in spacetime");
                }
                return;
            }
            if (CAS.PlayingReplay != null)
            {
                CAS.PlayingReplay.UpdatePlayback(xMenuInput, true);
                
            }            
            // Attack or any direction counts as a struggle press.
            if (xMenuInput.Attack.bPressed || xMenuInput.Left.bPressed || xMenuInput.Up.bPressed || xMenuInput.Down.bPressed || xMenuInput.Right.bPressed)
            {
                if (CAS.RecordingReplay != null)
                {
                    CAS.RecordingReplay.RecordActionButtonPressed();
                }
                // Clients only ask the host to shake and return early, which also skips
                // UpdateRecording for that frame.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    OutMessage omsg = CreateMessage();
                    omsg.Write((byte)0);
                    SendMessage(omsg);
                    return;
                }
                else
                {
                    if (Shake())
                    {
                        SendNetworkInstruction(1f);
                    }
                }
            }
            if (CAS.RecordingReplay != null)
            {
                CAS.RecordingReplay.UpdateRecording();
            }
        }
        public bool Shake()
        {
            if (bToBeDestroyed)
            {
                return false;
            }
            // Clients always accept, because the host already applied the timing. On the host the
            // last shake must be more than 30 updates back: with the last shake at 100, update 131
            // passes and 130 does not. The first shake needs iCounter above 30.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client || iCounterAtLastShake < iCounter - 30)
            {
                xBaseStats.iHP -= 40;
                iCounterAtLastShake = iCounter;
                iShakeCountDown = 10;
                xStuckPlayer.xRenderComponent.SwitchAnimation(72, Animation.CancelOptions.IgnoreIfPlaying);

                for (int i = 0; i < 6; i++)
                {
                    var random = Program.GetTheGame().randomInVisual;

                    Vector2 v2Pos = xTransform.v2Pos;
                    Vector2 v2Vel = new Vector2((-1 + 2 * (float)random.NextDouble()), (-1 + 2 * (float)random.NextDouble()));
                    if (v2Vel == Vector2.Zero)
                    {
                        v2Vel = new Vector2(1, 0);
                    }
                    v2Vel.Normalize();
                    float fMod = (float)random.NextDouble();

                    SortedAnimated xHitAnim = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos,
                         SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle, v2Vel * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2),
                    35 + (int)(25f * fMod), 25, 0.9f));

                    xHitAnim.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                    ((AnimatedRenderComponent)xHitAnim.xRenderComponent).fAnimationTimeWarp = 0.7f + (fMod * 0.6f);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Releases input and the trapped animation and plays the end effect. On the host it sends
        /// instruction 0 so client copies also destroy themselves.
        /// </summary>
        public override void OnDestroy()
        {          
            if (Program.game.xStolenInput == this)
            {
                Program.game.xStolenInput = null;
            }
            // Leaves other animations alone, such as animation 2 already set by Update.
            if (Utility.IsWithinRange(xStuckPlayer.xRenderComponent.iActiveAnimation, 70, 72))
            {
                xStuckPlayer.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
            }

            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
                SortedAnimated.SortedAnimatedEffects.ShadowSlimePrisonEnd));
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                float[] af = { 0 };
                SendNetworkInstruction(af);
            }
        }
    }
}
