/*
 * Runs a shared trial in which every connected player must return a test projectile to this
 * object, and then opens a linked gate. Setup places the plate, button, four per-player screens
 * and two rows of crystal lights. Update, on the server, watches a floor rectangle to turn the
 * trial on or off, and fires timed animations whose callbacks spawn projectiles and test for
 * completion. Network instructions 0, 1, 5, 6 and 7 replay the same state changes on clients. Once
 * finished, iPhase steps from 1 to 2 and then 3, and a counter-driven light sequence ends in
 * OpenDoor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace SoG
{
    /// <summary>
    /// The object's own render component drives the flow through its animation index and the
    /// callbacks tied to it. Its helper effects must exist before Enable, Disable, InstaComplete or
    /// the Update light sequence use them, so Setup has to run first.
    /// </summary>
    public class Unique_PerfectGuardTrainer : DynamicEnvironment
    {
        /// <summary>
        /// Flag passed to the trigger handler from Finish, so finishing can start other level
        /// events.
        /// </summary>
        public FlagCodex.FlagID enFlagToTriggerOnFinish;
        /// <summary>
        /// Gate opened by OpenDoor; it must be set through LinkGate before the light sequence
        /// reaches tick 90.
        /// </summary>
        public Gate xGateControlled;

        /// <summary>
        /// True while the trial is running; OnHitByAttack counts hits only while it is set.
        /// </summary>
        public bool bEnabled;
        /// <summary>
        /// Floor area in world coordinates; on the server a player whose position point falls
        /// inside it counts as standing on the plate.
        /// </summary>
        public Rectangle recCheckForPlayers;

        /// <summary>
        /// Button effect whose animation 1 marks the plate as pressed and animation 2 as released.
        /// </summary>
        public SortedAnimated xButtonEffect;
        /// <summary>
        /// Light trail along the floor; Enable, Disable and InstaComplete switch it to animations
        /// 1, 2 and 3.
        /// </summary>
        public SortedAnimated xGroundEffect;

        /// <summary>
        /// One screen per player slot, so at most four players are shown; index n belongs to the
        /// (n+1)-th player or the (n+1)-th cleared player.
        /// </summary>
        public SortedAnimated[] axScreens = new SortedAnimated[4];

        /// <summary>
        /// On the server this holds connection identifiers of players who have returned a
        /// projectile. Clients add 0 for each cleared player, so there only its Count carries
        /// meaning.
        /// </summary>
        public List<long> liClearedPlayers = new List<long>();
        /// <summary>
        /// Eight crystals filled in Setup; the order is fixed, because the Update sequence
        /// addresses them by index.
        /// </summary>
        public List<SortedAnimated> lxBigLights = new List<SortedAnimated>();
        /// <summary>
        /// Sixteen smaller crystals, also addressed by index in the Update sequence.
        /// </summary>
        public List<SortedAnimated> lxSmallLights = new List<SortedAnimated>();
        /// <summary>
        /// While true, Update only sends a sync request each tick until OnAdvancedNetworkMessage
        /// gets the server's answer.
        /// </summary>
        public bool bDoClientSynch;
        /// <summary>
        /// Player count seen on the previous Update; a difference tells Update which screen to
        /// light or dim. Setup overwrites the starting value.
        /// </summary>
        int iPlayersLastTick = 1;
        /// <summary>
        /// Ticks left before the plate counts as released. StepOnPlate sets it to 40, and each tick
        /// off the plate takes one away.
        /// </summary>
        int iButtonPress;
        /// <summary>
        /// iPhase is 0 while idle, 1 after Finish, 2 during the light sequence and 3 once the door
        /// is open; iCounter counts Update ticks and is reset by StartEffect.
        /// </summary>
        int iPhase, iCounter;

        public Unique_PerfectGuardTrainer()
            : base()
        {
        }

        /// <summary>
        /// Has to be called before OpenDoor runs, since OpenDoor opens this gate without a null
        /// check.
        /// </summary>
        public void LinkGate(Gate xGateControlled)
        {
            this.xGateControlled = xGateControlled;
        }

        
        /// <summary>
        /// Complete once the cleared count reaches the number of players in the session. For
        /// example, with 3 players and 2 cleared it returns false. With no players at all it
        /// returns true.
        /// </summary>
        public bool CheckCompletion()
        {
            
            // Compares counts rather than identities, so on clients the placeholder zeros in
            // liClearedPlayers work the same way.
            if (liClearedPlayers.Count < Program.game.dixPlayers.Count)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Server half of the sync: two bytes, the player count and then the cleared count.
        /// ReadNetworkInstanceInfo must read them in the same order.
        /// </summary>
        public override void WriteNetworkInstanceInfo(OutMessage om)
        {
            om.Write((byte)Program.game.dixPlayers.Count);
            om.Write((byte)liClearedPlayers.Count);
        }

        /// <summary>
        /// Client half of the sync, which rebuilds the screen state from the two counts written by
        /// WriteNetworkInstanceInfo.
        /// </summary>
        public override void ReadNetworkInstanceInfo(InMessage msg)
        {
            byte iNr = msg.ReadByte();

            // Each occupied player slot, up to the four screens, gets animation 2, the same
            // idle-active state Setup uses.
            for (int i = 0; i < iNr && i < 4; i++)
            {
                (axScreens[i].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
            }

            // Each cleared player marks one screen with animation 4 and adds a placeholder 0, so
            // later instruction-5 updates continue from the right screen index.
            byte iNr2 = msg.ReadByte();
            for (int i = 0; i < iNr2; i++)
            {
                if (i < axScreens.Length)
                    (axScreens[i].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                // Appends to whatever the list already holds, which is why this is read only once,
                // while bDoClientSynch is still set.
                liClearedPlayers.Add(0);
            }
            // Storing the server's player count stops the next Update from treating the count as a
            // change in players.
            iPlayersLastTick = iNr;
        }

        /// <summary>
        /// Dispatches on the first alterable value of the animation event: 0 spawns a projectile, 1
        /// checks for completion, 2 starts the finishing light sequence.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Only the server or a local game acts on callbacks; clients get the results through
            // network instructions 0 and 1, and spawned projectiles are not made here on clients.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            
            // Spawns a non-damaging projectile that flies left from just above and to the left of
            // this object.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                Vector2 v2Direction = new Vector2(-1, 0);
                Vector2 v2ProjectileOffset = new Vector2(-14, -10);
                
                // Speed grows with difficulty; for example, difficulty 2 gives 2.25 + 0.6 = 2.85
                // per step.
                float fSpeed = 2.25f +GameSessionData.iBaseDifficulty*0.3f;

                // The direction scaled by speed, so at difficulty 2 the values passed to the spawn
                // call are (-2.85, 0).
                Vector2 v2GoalPosition = v2Direction * fSpeed;

                _EnemySpells_PGTestGuardableProjectile xProjectile = (_EnemySpells_PGTestGuardableProjectile)Program.GetTheGame()._EntityMaster_AddSpellInstance(
                    SpellCodex.SpellTypes._EnemySpells_PGTestGuardableProjectile, this, xTransform.v2Pos + v2ProjectileOffset,
                        true, v2GoalPosition.X, v2GoalPosition.Y);

                xProjectile.xSpellOwner = this;
 
                xProjectile.fVelocity = fSpeed;
                xProjectile.v2Direction = v2Direction;

                // Collides on this object's own movement layers plus Players and Neutrals, with
                // knockback 10, zero damage and the non-damaging flag set.
                xProjectile.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xCollisionComponent.xMovementCollider.ibitLayers;
                xProjectile.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xProjectile.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xProjectile.xAttackPhasePlayer.xStats.fKnockBack = 10;
                xProjectile.xAttackPhasePlayer.xStats.iBaseDamage = 0;
                xProjectile.xAttackPhasePlayer.xStats.bNonDamaging = true;
                xProjectile.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                xProjectile.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                
                // The projectile is given 200 here as its destroy time.
                xProjectile.iDestroyAt = 200;
                // Adds this object's virtual height so the projectile is drawn at the height of
                // the emitter.
                xProjectile.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;

                xProjectile.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying); 
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // If every player has cleared, the trial ends here and clients are told with
                // instruction 0; otherwise animation 2 resumes the active loop.
                if (CheckCompletion())
                {
                    Finish();
                    SendNetworkInstruction(new float[] { 0 });
                }
                else
                {
                    // Animation 2 is the state in which Update may disable the trial or start a
                    // new firing cycle.
                    xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Starts the light sequence and tells clients with instruction 1, so each peer
                // runs the same timeline from its own Update.
                StartEffect();
                SendNetworkInstruction(new float[] { 1 });
            }
        }

        /// <summary>
        /// Must run before Update or any state change, because it creates every helper effect those
        /// methods use.
        /// </summary>
        public override void Setup()
        {
            // Starts from the current player count, so the first Update sees no change.
            iPlayersLastTick = Program.game.dixPlayers.Count;

            // Loads the floor trail texture through the region content before InstaComplete and
            // StartEffect load it again.
            Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Puzzles/Misc/PerfectGuardCrystal/lighttrail_floor");

            //Bottom lighttrail

            xGroundEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5516, 282),
                SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_PowerLine,
            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xButtonEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5504, 283),
                SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_Button,
            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            // The object's own render component is registered here, next to its helper effects.
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);

            // Four screens in a row at y 187, one per player slot from left to right.
            axScreens[0] = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5486, 187),
                SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_ClearScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            axScreens[1] = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5512, 187), 
                SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_ClearScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            axScreens[2] = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5542, 187), 
                SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_ClearScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            axScreens[3] = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5570, 187), 
                SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_ClearScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            // Occupied slots, up to four, that are still at animation 0 move to animation 2;
            // screens already in another animation are left alone.
            for(int i=0;i<Program.game.dixPlayers.Count && i < 4;i++)
            {
                if (axScreens[i].xRenderComponent.AsAnimated().iActiveAnimation == 0)
                    (axScreens[i].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
            }

            #region Big
            // The offsets all sit on one of two rows, y 247 or 324, at x 5504, 5530, 5555 and
            // 5580. Indices 6 and 7 are the pair at x 5580, the right-most.
            lxBigLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(504, 247), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxBigLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(504, 324), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxBigLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(530, 324), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxBigLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(530, 247), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxBigLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(555, 324), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxBigLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(555, 247), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxBigLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(580, 247), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxBigLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(580, 324), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

            // Small crystals fan out to the left from x 5485 to 5426, two per index pair; Update
            // lights pairs 0-1, 2-3 and so on, moving leftward.
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(485, 250), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(485, 322), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(474, 256), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(474, 316), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(470, 267), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(470, 305), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(470, 292), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(470, 277), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(459, 277), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(459, 292), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(448, 277), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(448, 292), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(437, 277), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(437, 292), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(426, 277), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            lxSmallLights.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(5000, 0) + new Vector2(426, 292), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_MiniMiniCrystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            #endregion
        }

        /// <summary>
        /// Puts everything into its completed look at once: glow trails, every crystal in animation
        /// 2, this object in animation 6, the ground trail in animation 3 and player screens marked
        /// cleared. It does not change iPhase, raise the flag or open the gate.
        /// </summary>
        public void InstaComplete()
        {
            #region Light
            Program.game._EffectMaster_AddEffect(
                new _Effect_GlowTrail(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_rightperfectgiard"),
                    new Vector2(5114, 75), new Color(191, 255, 241), 0.09f, 3, 450));
            Program.game._EffectMaster_AddEffect(
                new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Puzzles/Misc/PerfectGuardCrystal/lighttrail_floor"),
                    new Vector2(5219, 138), new Color(58, 251, 103), 0.16f, 1, 5, 0.8f, 0.15f));
            #endregion

            foreach (SortedAnimated xAnim in lxBigLights)
            {
                (xAnim.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
            }

            foreach (SortedAnimated xAnim in lxSmallLights)
            {
                (xAnim.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
            }

            // Animation 6 is set only here, unlike animation 5 set by Finish.
            xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
            (
            xGroundEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);

            for (int i = 0; i < Program.game.dixPlayers.Count && i < 4; i++)
            {
                (
                axScreens[i].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
            }
            // Clearing the flag stops Update from sending sync requests and makes
            // OnAdvancedNetworkMessage ignore a late server reply.
            bDoClientSynch = false;
        }

        /// <summary>
        /// Turns the trial on: animation 1 on this object and on the ground trail. Later callbacks
        /// are expected to move it into animation 2.
        /// </summary>
        public void Enable()
        {
            bEnabled = true;

            xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            (
            xGroundEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Turns the trial off with animation 7 on this object and animation 2 on the ground trail;
        /// hits are ignored afterwards.
        /// </summary>
        public void Disable()
        {
            bEnabled = false;

            xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
            (
            xGroundEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Ends the trial on every peer; the server reaches it through the completion callback,
        /// clients through instruction 0.
        /// </summary>
        public void Finish()
        {
            xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);

            bEnabled = false;
            // Raises the configured flag once for each call of Finish, through the game's trigger
            // handler.
            Program.GetTheGame()._Trigger_HandleTriggerEvent(enFlagToTriggerOnFinish);
            //Finished, but doing effect

            iPhase = 1;
        }
        /// <summary>
        /// Resets iCounter to 0 so that the tick numbers checked in Update, from 7 up to 90, count
        /// from this call.
        /// </summary>
        public void StartEffect()
        {
            iPhase = 2;
            iCounter = 0;

            // The floor afterglow uses 120 here where InstaComplete passes 5, with the other
            // values the same.
            Program.game._EffectMaster_AddEffect(
                new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Puzzles/Misc/PerfectGuardCrystal/lighttrail_floor"),
                    new Vector2(5219, 138), new Color(58, 251, 103), 0.16f, 1, 120, 0.8f, 0.15f));
        }
        /// <summary>
        /// Called from Update when iCounter reaches 90 in phase 2. Phase 3 then makes Update return
        /// early, so the trial logic stops for good.
        /// </summary>
        public void OpenDoor()
        {
            iPhase = 3;
            Program.GetTheGame().xCamera.SetShake(30);
            // Throws if LinkGate was never called.
            xGateControlled.Open();

            // Same trail as in InstaComplete, but its renderer counter is then set to -300.
            _Effect_GlowTrail xTrail2 =
                   Program.game._EffectMaster_AddEffect(
                       new _Effect_GlowTrail(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_rightperfectgiard"),
                    new Vector2(5114, 75), new Color(191, 255, 241), 0.09f, 3, 450));

            ((xTrail2.xRenderComponent as GlowTrailRenderComponent)).iCounter = -300;
        }

        /// <summary>
        /// Counts a player as cleared when an attack with handle "PGTest" hits while the trial is
        /// enabled. The attack's true owner is cast to a player to get its connection identifier.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xAtPhase == null)
                return;

            if (xAtPhase.xStats.sAttackHandle == "PGTest" && bEnabled)
            {
                // Keying on the connection identifier means a second hit from the same player only
                // replays the hit animation and is not counted again.
                long iSourcePlayerID = (xAtPhase.xOwner.GetTrueOwner() as PlayerEntity).Owner.iConnectionIdentifier;
                if (!liClearedPlayers.Contains(iSourcePlayerID))
                {
                    // The screen index is Count - 1 after adding, so the first cleared player
                    // lights screen 0 with animation 3.
                    liClearedPlayers.Add(iSourcePlayerID);

                    (axScreens[liClearedPlayers.Count - 1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);

                    // Instruction 5 makes each client light its next screen and add a placeholder
                    // entry.
                    SendNetworkInstruction(new float[] { 5 });
                }
                // Animation 4 plays for every counted hit, whether the player is new or not.
                xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// Instruction codes: 0 Finish, 1 StartEffect, 5 one more cleared player, 6 plate pressed,
        /// 7 plate released. They must match the values sent by the server-side code.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
                Finish();
            else if (p_af[0] == 1)
                StartEffect();
            else if (p_af[0] == 5)
            {
                // The client lights the screen at the count before adding, so with two entries
                // already the third clear lights screen 2; past four the screen is skipped but
                // still counted.
                if (liClearedPlayers.Count < axScreens.Length)
                    axScreens[liClearedPlayers.Count].xRenderComponent.AsAnimated().SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                // A placeholder 0 keeps the count right; clients do not know which player cleared.
                liClearedPlayers.Add(0);
            }
            else if (p_af[0] == 6)
                StepOnPlate();
            else if (p_af[0] == 7)
                StepOffPlate();
        }

        /// <summary>
        /// The request/reply pair behind bDoClientSynch: the server answers any advanced message
        /// for this object with its counts.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // The server replies whatever the content of the request, which is a single 0 byte
            // from Update.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage om = CreateMessage();

                WriteNetworkInstanceInfo(om);

                SendMessage(om);
            }
            else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // Only the first reply is used; the flag is cleared right after reading, so
                // repeated replies to the per-tick requests are ignored.
                if (!bDoClientSynch)
                    return;
                ReadNetworkInstanceInfo(msg);
                bDoClientSynch = false;
            }
        }
        /// <summary>
        /// Runs once per tick, in three stages: following player-count changes, the finishing light
        /// timeline, and the plate logic.
        /// </summary>
        public override void Update()
        {
            // While waiting to sync, a client sends one request per tick and skips all other
            // logic, so nothing it shows can drift from its old state until the reply arrives.
            if (bDoClientSynch)
            {
                OutMessage om = CreateMessage();
                om.Write((byte)0);
                SendMessage(om);
            }
            else
            {
                // Handles one step of change per tick; a jump of several players updates only the
                // screen next to the old count.
                if (iPlayersLastTick != Program.game.dixPlayers.Count)
                {
                    // A player left: the screen of the highest old slot plays animation 5. For
                    // example, going from 3 players to 2 dims screen 2.
                    if (iPlayersLastTick > Program.game.dixPlayers.Count)
                    {
                        if (iPlayersLastTick <= 4)
                        {
                            // The check against 4 keeps the index inside the four screens when
                            // more than four players were present.
                            axScreens[iPlayersLastTick - 1].xRenderComponent.AsAnimated().SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);


                            // Only peers that are not clients check completion.
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                CheckCompletion();
                        }
                    }
                    else if (iPlayersLastTick < 4)
                    {
                        // A player joined: the screen of the new slot plays animation 1. For
                        // example, going from 2 players to 3 lights screen 2; a fifth player has
                        // no screen.
                        axScreens[iPlayersLastTick].xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    // Updated only after the screens, because the checks above use the old count.
                    iPlayersLastTick = Program.game.dixPlayers.Count;
                }

                // Counts every tick in every phase; the firing cycle in the plate logic also uses
                // it through iCounter % 150.
                iCounter++;
                if (iPhase == 2)
                {
                    #region tidyingup
                    // The large crystals light in pairs every 5 ticks, from index 7 and 6 at the
                    // right to 1 and 0 at the left.
                    if (iCounter == 7)
                    {
                        (lxBigLights[7].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxBigLights[6].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iCounter == 12)
                    {
                        (lxBigLights[5].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxBigLights[4].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iCounter == 17)
                    {
                        (lxBigLights[3].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxBigLights[2].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iCounter == 22)
                    {
                        (lxBigLights[1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxBigLights[0].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }


                    // The small crystals then light in pairs every 2 ticks from tick 25 to 39,
                    // continuing the sweep leftward.
                    if (iCounter == 25)
                    {
                        (lxSmallLights[1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxSmallLights[0].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                    }
                    if (iCounter == 27)
                    {
                        (lxSmallLights[2].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxSmallLights[3].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                    }
                    if (iCounter == 29)
                    {
                        (lxSmallLights[4].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxSmallLights[5].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                    }
                    if (iCounter == 31)
                    {
                        (lxSmallLights[6].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxSmallLights[7].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                    }
                    if (iCounter == 33)
                    {
                        (lxSmallLights[8].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxSmallLights[9].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                    }
                    if (iCounter == 35)
                    {
                        (lxSmallLights[10].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxSmallLights[11].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                    }
                    if (iCounter == 37)
                    {
                        (lxSmallLights[12].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxSmallLights[13].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                    }
                    if (iCounter == 39)
                    {
                        (lxSmallLights[14].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxSmallLights[15].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                    }
                    #endregion

                    // About 50 ticks after the last crystal the gate opens and iPhase becomes 3.
                    if (iCounter == 90)
                        OpenDoor();
                }
                else if (iPhase == 3)
                {
                    // Once the door is open, the plate logic never runs again.
                    return;
                }

                // Clients do not scan the plate; they follow iButtonPress, which instructions 6
                // and 7 set and decrease through StepOnPlate and StepOffPlate.
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    if (!bEnabled)
                    {
                        if (xRenderComponent.iActiveAnimation == 0 && iButtonPress > 0)
                        {
                            Enable();
                        }
                    }
                    else
                    {
                        // While enabled, the client counts down only while the button effect is
                        // back at animation 0, that is after a release, and disables itself at
                        // zero.
                        if (xButtonEffect.xRenderComponent.AsAnimated().iActiveAnimation == 0 && iButtonPress > 0)
                        {
                            iButtonPress--;
                            if (iButtonPress <= 0)
                            {
                                Disable();
                            }
                        }
                    }
                }
                else
                {
                    // The plate counts as pressed if any player's position, turned into a point,
                    // lies inside recCheckForPlayers.
                    bool bOnPlate = false;
                    foreach (PlayerView pView in Program.game.dixPlayers.Values)
                    {
                        if (recCheckForPlayers.Contains(
                                Utility.Vector2ToPoint(pView.xEntity.xTransform.v2Pos)))
                        {
                            bOnPlate = true;
                            break;
                        }
                    }
                    // Called every tick: StepOnPlate refills iButtonPress, and StepOffPlate lowers
                    // it by one.
                    if (bOnPlate)
                        StepOnPlate();
                    else
                        StepOffPlate();

                
                    // Starts only from the idle animation 0, so a trial in any other animation,
                    // such as after Finish, is not restarted here.
                    if (!bEnabled)
                    {
                        if (xRenderComponent.iActiveAnimation == 0)
                        {
                            // bOnPlate was worked out above, so this enables on the first loop
                            // pass whenever the plate is occupied.
                            foreach (PlayerView pView in Program.game.dixPlayers.Values)
                            {
                                if (bOnPlate)
                                {
                                    Enable();
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Decisions are made only in animation 2, the state set after a callback
                        // that finds the trial still incomplete.
                        if (xRenderComponent.iActiveAnimation == 2)
                        {
                            // After 40 ticks off the plate iButtonPress reaches 0 and the trial
                            // turns off.
                            if (iButtonPress <= 0)
                            {
                                Disable();
                            }
                            else if (iCounter % 150 == 0)
                            {
                                // Every 150 ticks animation 3 starts a new cycle; its callbacks
                                // spawn the next projectile and test for completion.
                                xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sends instruction 6 only when the button changes state, not on every tick spent on the
        /// plate.
        /// </summary>
        public void StepOnPlate()
        {
            if ((xButtonEffect.xRenderComponent as AnimatedRenderComponent).iActiveAnimation != 1)
            {
                (xButtonEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                SendNetworkInstruction(new float[] { 6 });
            }
            // Refilled on every call, so the 40-tick grace period counts from the last tick spent
            // on the plate.
            iButtonPress = 40;
        }
        /// <summary>
        /// Sends instruction 7 only on the change from pressed to released, then counts down the
        /// grace period.
        /// </summary>
        public void StepOffPlate()
        {
            if ((xButtonEffect.xRenderComponent as AnimatedRenderComponent).iActiveAnimation == 1)
            {
                (xButtonEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);

                SendNetworkInstruction(new float[] { 7 });
            }
            // Stops at 0 instead of going negative, so the `<= 0` checks behave the same however
            // long the plate stays empty.
            if (iButtonPress > 0)
                iButtonPress--;
        }

        /// <summary>
        /// Does nothing, so the effects created in Setup are left as they are.
        /// </summary>
        public override void OnDestroy()
        {
        }
    }
}
