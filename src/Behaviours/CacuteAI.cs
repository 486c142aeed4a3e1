/*
 * Runs a hopping enemy that fires projectiles in fixed compass directions while it jumps. On any
 * role but client, OnUpdate counts frames, and once the counter reaches 60 during an idle
 * animation (0–3), it picks a hop target and calls JumpTo. JumpTo fills liNextIDs and lbyNextDirs,
 * sets the per-update step, switches to a move animation (4–7) and, on a server, sends message
 * type 2, which clients replay in OnAdvancedNetworkMessage. The projectiles are spawned later by
 * an animation callback that reads those two lists, so JumpTo or message 2 must run first. Kill
 * and the destroy callback handle death.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;

namespace Behaviours
{
    /// <summary>
    /// Indicator sprites fade in, turn and fade out to show the coming shot directions, driven by
    /// iIndicatorSpinCounter.
    /// </summary>
    public class CacuteAI : EnemyBehaviour
    {
        /// <summary>
        /// Frames since the last hop; a hop starts once it reaches 60, so negative values act as a
        /// delay.
        /// </summary>
        public int iCounter;
        public float fAggroDistance = 200f;

        private bool bGonnaDie;
        private Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Projectile IDs and matching direction indices (0–7) for the next shot; entry i of each
        /// list belongs to the same projectile.
        /// </summary>
        public List<ushort> liNextIDs = new List<ushort>();
        public List<byte> lbyNextDirs = new List<byte>();

        private int iCurrentSpeed;

        /// <summary>
        /// "Wait" makes OnUpdate return early, before the server position is synced, until iCounter
        /// is no longer negative.
        /// </summary>
        public string sSubAction = "";

        public CacuteAI.Action enCurrentAction;

        public List<StaticRenderComponent> lrcIndicators = new List<StaticRenderComponent>();
        /// <summary>
        /// Starts at 100, above the 50 limit in OnUpdate, so indicators stay hidden until JumpTo or
        /// message 2 sets it to 0.
        /// </summary>
        public int iIndicatorSpinCounter = 100;

        /// <summary>
        /// Picks the base shot direction in JumpTo and, for elites, whether the hop stays in place.
        /// </summary>
        private int iShotsFired;

        public SoundSystem.CueWrapper cueShoot;

        /// <summary>
        /// Frames left of raised aggression; while above zero, hops skip the extra random delays in
        /// OnUpdate.
        /// </summary>
        public int iAnnoyed;

        public CacuteAI(Enemy xEnemy)
		{
			this.xOwner = xEnemy;
            // In RogueLike mode the aggro distance starts at the same 1000 that MakeAgressive
            // sets.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                this.fAggroDistance = 1000f;
            }
		}

        public override void MakeAgressive()
        {
            this.fAggroDistance = 1000f;
        }
        public override void OnCreation()
        {
            #region Indicators
            // One indicator always exists; it starts invisible with alpha 0 and sits 100 units
            // above the owner.
            StaticRenderComponent srcTemp = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Cacute/Projectile/indicator"), this.xOwner.xTransform);
            Program.game.xRenderMaster.RegisterSortedRenderComponent(srcTemp);
            srcTemp.fVirtualHeight = -100f;
            srcTemp.cColor = Color.White * 0.7f;
            this.lrcIndicators.Add(srcTemp);
            srcTemp.fAlpha = 0f;

            // Random start in 0..3 so that groups of these enemies do not all shoot in the same
            // directions.
            this.iShotsFired = CAS.RandomInLogic.Next(4);

            // A random start in -29..0 staggers the first hop: it comes after 60 to 89 updates.
            this.iCounter = -CAS.RandomInLogic.Next(30);
            // The second indicator matches the four shot directions that JumpTo uses under the
            // same condition.
            if (CAS.DifficultySetting >= 3 || this.bIsElite)
            {
                srcTemp = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Cacute/Projectile/indicator"), this.xOwner.xTransform);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(srcTemp);
                srcTemp.fVirtualHeight = -100f;
                srcTemp.cColor = Color.White * 0.7f;
                this.lrcIndicators.Add(srcTemp);
                srcTemp.fAlpha = 0f;
            }
            #endregion
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only a non-client decides the death; ID 0 is what InstructionsFromServer handles by
            // calling Kill.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2KnockbackDir = Utility.Normalize(this.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fKnockbackFactor = xKillingAP.xStats.fDamageModifier;
                if (fKnockbackFactor > 1.5f)
                {
                    fKnockbackFactor = 1.5f;
                }
                v2KnockbackDir *= fKnockbackFactor;
                
                Kill();
                this.SendClientInstruction(0);
            }
        }

        /// <summary>
        /// Unregisters every indicator, including ones Kill has handed to a fade watcher.
        /// </summary>
        public override void OnRemoval()
        {
            if (this.lrcIndicators != null)
            {
                foreach (var rendComp in this.lrcIndicators)
                {
                    rendComp.Unregister();
                }
            }
        }

        public void Kill()
        {
            // bGonnaDie makes Kill run only once, whether it is reached locally or by the server
            // instruction.
            if (this.bGonnaDie)
            {
                return;
            }

            // Visible indicators fade from their current alpha to 0; hidden ones are unregistered
            // at once.
            for (int i = 0; i < lrcIndicators.Count; i++)
            {
                if (lrcIndicators[i].fAlpha > 0)
                {
                    Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(this.lrcIndicators[i], 8, lrcIndicators[i].fAlpha, 0), true);
                }
                else
                {
                    lrcIndicators[i].Unregister();
                }
            }

            // The body stops dealing and taking hits, becomes a ghost for movement and drops any
            // running attack.
            this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            this.xOwner.xAttackPhase.CancelPhase();

            // Network sync and the automatic hit animation are turned off so that animation 100
            // plays without being replaced.
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;
            this.xOwner.bAutoSwitchToHitAnimation = false;
            this.bGonnaDie = true;
            xOwner.xRenderComponent.SwitchAnimation(100);
        }

        /// <summary>
        /// Clears sSubAction, so a caller that wants a sub-action must set it after this call, as
        /// message 1 does.
        /// </summary>
        private void ChangeAction(CacuteAI.Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            this.sSubAction = "";
        }

        /// <summary>
        /// Writes message type 1 as action int, sub-action string and reset flag, the order that
        /// OnAdvancedNetworkMessage reads back.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = this.CreateMessage(false);
                msg.Write((byte)1);
                msg.Write((int)this.enCurrentAction);
                msg.Write(this.sSubAction);
                msg.Write(bResetCounter);
                this.SendMessage(msg);
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Shielded hits and games with effects turned off get no impact spark.
            if (xAtColData.bShielded == false)
            {
                if (Program.game.bEffectsOn)
                {
                    var effect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    effect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                    // The spark follows the transform of the one that was hit, drawn 10 units
                    // above it.
                    effect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    effect.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Attacks with negative breaking power pass through the base handler but do not annoy
            // the enemy.
            if (xAtPhase.xStats.iBreakingPower < 0)
            {
                return;
            }
            // Annoyance lasts 300 frames plus 60 per difficulty step, for example 420 at
            // difficulty 2.
            this.iAnnoyed = 300 + CAS.DifficultySetting * 60;
            // A hit while the indicators are shown (counter 1–39) skips straight to the fade-out
            // at 40, and clients are told to do the same.
            if (iIndicatorSpinCounter > 0 && iIndicatorSpinCounter < 40)
            {
                iIndicatorSpinCounter = 40;
                this.SendClientInstruction(1);
            }
            fAggroDistance = Math.Max(fAggroDistance, 500f);
            // With the counter at -20 the next hop comes at least 80 updates later.
            iCounter = -20;
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byHeld = msg.ReadByte();
            if (byHeld == 0)
            {
                // A lost lock-on sends the enemy back to Chillin with a fresh counter.
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byHeld == 1)
            {
                // Reads the fields in the order SendAction writes them; the sub-action is set
                // after ChangeAction clears it.
                Action enDo = (Action)msg.ReadInt32();
                this.ChangeAction(enDo);
                this.sSubAction = msg.ReadString();
                if (msg.ReadBoolean() == true)
                {
                    iCounter = 0;
                }
            }
            else if (byHeld == 2)
            {
                // The client snaps to the server's start position so that the step below matches
                // the host's.
                Vector2 v2Original = msg.ReadCompressedVector2();
                this.xOwner.xTransform.SetBoth(v2Original);

                Vector2 v2Target = msg.ReadCompressedVector2();

                // Same step as in JumpTo: a twentieth of the distance to the target for each
                // moving update.
                this.v2RandMoveDir = Utility.Normalize(v2Target - this.xOwner.xTransform.v2Pos) * (Vector2.Distance(v2Target, this.xOwner.xTransform.v2Pos) / 20f);
                xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)),
                    Animation.CancelOptions.RestartIfPlaying);

                // Gives the client 75% of its delay in frames as extra catch-up updates, for
                // example 6 for a delay of 8.
                this.iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.75f);

                // The count byte comes before all IDs and then all directions, as JumpTo writes
                // them.
                byte quantity = msg.ReadByte();
                this.liNextIDs.Clear();
                this.lbyNextDirs.Clear();
                for (int i = 0; i < quantity; i++)
                {
                    this.liNextIDs.Add(msg.ReadUInt16());
                }
                for (int i = 0; i < quantity; i++)
                {
                    this.lbyNextDirs.Add(msg.ReadByte());
                }

                // The base direction sets indicator rotations exactly as JumpTo does.
                byte direction = msg.ReadByte();
                this.lrcIndicators[0].fRotation = direction * MathHelper.PiOver4 + MathHelper.PiOver4;
                this.iIndicatorSpinCounter = 0;

                if (this.lrcIndicators.Count > 1)
                {
                    this.lrcIndicators[1].fRotation = direction * MathHelper.PiOver4 - MathHelper.PiOver4;
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // ID 0 kills and ID 1 starts the indicator fade-out, mirroring what OnDeathOverride
            // and OnHitByAttack send.
            if (byInstructionID == 0)//Kill
            {
                this.Kill();
            }
            else if (byInstructionID == 1)//Shield
            {
                if (iIndicatorSpinCounter > 0 && iIndicatorSpinCounter < 40)
                {
                    iIndicatorSpinCounter = 40;
                }
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The callback's first alterable value picks the action: 0 destroys, 1 shoots, 2
            // starts the shot sound, 3 may cancel it.
            if (xIns.xEvent.afAlterableValues[0] == 0)//Destroy self
            {
                xOwner.bToBeDestroyed = true;
                xOwner.bDefeated = true;
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos,
                    SortedAnimated.SortedAnimatedEffects.PoofEffectH_Cacute)).xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)//Shoot projectiles
            {
                Animation xEff = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Cacute/Move/Effect"),
                            new Vector2(27, 24), 4, 7, 55, 41, 0, 0, 21, Animation.LoopSettings.Clamp);

                SortedAnimated effIncarnation = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, xEff));
                effIncarnation.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight - 4f;

                // Spawns one projectile for each ID reserved by JumpTo or received in message 2,
                // so clients use the same IDs as the host.
                for (int i = 0; i < this.liNextIDs.Count; ++i)
                {
                    byte direction = this.lbyNextDirs[i];

                    // Direction index d turns the upward vector (0,-1) by d·π/4, so index 0 always
                    // fires up the screen.
                    Vector2 v2Direction = Utility.RotateDirectionVector(new Vector2(0f, -1f), MathHelper.PiOver4 * direction);
                    // The spawn point is 9 units out, squashed to 0.56 vertically; straight up
                    // gives an offset of (0,-5.04).
                    var ecp = (_EnemySpells_CacuteProjectile)Program.game._EntityMaster_AddSpellInstance(this.liNextIDs[i],
                        SpellCodex.SpellTypes._EnemySpells_CacuteProjectile, this.xOwner, this.xOwner.xTransform.v2Pos +
                        v2Direction * 9f * new Vector2(1f, 0.56f));

                    ecp.v2Direction = v2Direction;

                    // Speed is 2 plus 0.35 per difficulty step, plus 1 for elites; difficulty 3
                    // gives 3.05, or 4.05 for an elite.
                    ecp.fVelocity = 2f + (CAS.DifficultySetting * 0.35f);
                    if (this.bIsElite)
                    {
                        ++ecp.fVelocity;
                    }
                    ecp.xRenderComponent.SwitchAnimation(direction);
                    ecp.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -6f);

                    // Both attack phases use the owner's current collider layer, so the projectile
                    // meets only things on that layer.
                    ecp.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    ecp.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    ecp.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                    ecp.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    // Damage comes from the owner's ATK, and knockback uses the projectile's
                    // flight direction.
                    ecp.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK;
                    ecp.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Direction;

                    xEff = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Cacute/Projectile/Launch"),
                        new Vector2(6, 6), 4, 5, 13, 13, 0, 0, 21, Animation.LoopSettings.Clamp);
                    
                    effIncarnation = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(ecp.xTransform.v2Pos, xEff));
                    effIncarnation.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight;
                    effIncarnation.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -6f);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)//Risk playing sound
            {
                this.cueShoot = Program.game.xSoundSystem.PlayCue("CacuteShoot", this.xOwner.xTransform.v2Pos);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)//Unplay shot sound
            {
                // If the animation is still before rendered frame 6, the cue started by value 2 is
                // stopped and dropped.
                if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame < 6)
                {
                    if (this.cueShoot != null && this.cueShoot.IsPlaying)
                    {
                        this.cueShoot.Stop();
                    }
                    this.cueShoot = null;
                }
            }
        }

        public void JumpTo(Vector2 v2Target)
        {
            // Two directions by default; four at difficulty 3 and above or for elites.
            int directionsToShootAt = 2;
            if (CAS.DifficultySetting >= 3 || this.bIsElite)
            {
                directionsToShootAt = 4;
            }

            // The base direction cycles with iShotsFired: mod 4 for two shots and mod 2 for four.
            // With two shots and iShotsFired 5, the base is 1 and the shots go to 1 and 5.
            byte direction = (byte)(this.iShotsFired % (8 / directionsToShootAt));
            // Indicators start a quarter turn either side of the base; the spin in OnUpdate adds
            // π/4 more, ending at (base+2)·π/4 and base·π/4.
            this.lrcIndicators[0].fRotation = direction * MathHelper.PiOver4 + MathHelper.PiOver4;
            this.iIndicatorSpinCounter = 0;
            if (this.lrcIndicators.Count > 1)
            {
                this.lrcIndicators[1].fRotation = direction * MathHelper.PiOver4 - MathHelper.PiOver4;
            }

            this.lbyNextDirs.Clear();
            this.liNextIDs.Clear();
            // Each shot takes a new ID from the shared pool; directions are spread evenly, for
            // example 1, 3, 5 and 7 for four shots at base 1.
            for (int i = 0; i < directionsToShootAt; ++i)
            {
                this.liNextIDs.Add(ISpellInstance.iIDPool++);
                this.lbyNextDirs.Add((byte)((direction + i * (8 / directionsToShootAt)) % 8));
            }
            ++this.iShotsFired;

            // Moves a twentieth of the distance per moving update, so a target 40 units away gives
            // a step of 2 units.
            v2RandMoveDir = Utility.Normalize(v2Target - this.xOwner.xTransform.v2Pos) * (Vector2.Distance(v2Target, this.xOwner.xTransform.v2Pos)/20f);
            xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)),
                Animation.CancelOptions.RestartIfPlaying);

            // Message 2 carries the start, the target, the IDs, the directions and the base
            // direction, in the order the client reads them.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = this.CreateMessage(false);
                msg.Write((byte)2);
                msg.WriteCompressed(xOwner.xTransform.v2Pos);
                msg.WriteCompressed(v2Target);
                msg.Write((byte)this.liNextIDs.Count);
                for (int i = 0; i < this.liNextIDs.Count; i++)
                {
                    msg.Write(this.liNextIDs[i]);
                }
                for (int i = 0; i < this.lbyNextDirs.Count; i++)
                {
                    msg.Write(this.lbyNextDirs[i]);
                }
                msg.Write(direction);
                this.SendMessage(msg);
            }
        }

        public override void OnClientUpdate()
        {
            // The normal update runs first; the catch-up step below adds at most one more.
            OnUpdate();

            // The flag bInCatchUpUpdate stops the extra OnUpdate from nesting. Each client frame runs at most
            // one catch-up step and uses up one frame of delay.
            if (this.iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                xOwner.xRenderComponent.Update();
                OnUpdate();
                --this.iClientDelayToCover;
                bInCatchUpUpdate = false;
            }
        }

        public override void OnUpdate()
        {
            if (bActive == false)
            {
                return;
            }

            // The counter still increases while dying, but nothing else runs after death.
            this.iCounter++;

            if (this.bGonnaDie)
            {
                return;
            }

            // Indicator animation runs for counter values 0–49 and then stops until the counter is
            // reset.
            if (iIndicatorSpinCounter < 50)
            {
                for (int i = 0; i < this.lrcIndicators.Count; ++i)
                {
                    // Counter values 5 to 14 are ten updates of π/40 each, one quarter turn in
                    // all.
                    if (iIndicatorSpinCounter >= 5 && iIndicatorSpinCounter < 15)
                    {
                        this.lrcIndicators[i].fRotation += MathHelper.PiOver4 / 10;
                    }
                    // Fades in over counter 0–10: alpha equals the counter divided by 10.
                    if (iIndicatorSpinCounter <= 10)
                    {
                        this.lrcIndicators[i].fAlpha = iIndicatorSpinCounter / 10f;
                    }
                    // Fades out from 40 to 49: alpha falls from 0.9 to 0.
                    if (iIndicatorSpinCounter >= 40)
                    {
                        this.lrcIndicators[i].fAlpha = 1 - (iIndicatorSpinCounter - 39) / 10f;
                    }
                }
                iIndicatorSpinCounter++;
            }

            if (iAnnoyed > 0)
            {
                iAnnoyed--;
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Hops start only from idle animations 0–3, so a new jump cannot begin during a
                // move animation.
                if (this.iCounter >= 60 && Utility.IsWithinRange(this.xOwner.xRenderComponent.iActiveAnimation, 0, 3))
                {
                    // Looks for a target within 210 units and ignores it when it shares no
                    // collider layer bits with the owner.
                    WorldActor xTarget = Program.game._Enemy_GetClosestTarget(this, false, 130 + 80);
                    if (xTarget != null &&
                        (xTarget.xCollisionComponent.ibitCurrentColliderLayer & this.xOwner.xCollisionComponent.ibitCurrentColliderLayer) == 0)
                    {
                        xTarget = null;
                    }
                    // The default hop goes 10 to 29 units in a random direction.
                    Vector2 v2Target = this.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (10 + CAS.RandomInLogic.Next(20));
                    if (xTarget != null)
                    {
                        float fDist = Vector2.Distance(xTarget.xTransform.v2Pos, this.xOwner.xTransform.v2Pos);
                        // Targets farther than 115 units are approached by 30 to 44 units; closer
                        // than 65, the enemy backs off 20 units; in between it hops at random.
                        if (fDist > 115)
                        {
                            v2Target = this.xOwner.xTransform.v2Pos + Utility.Normalize(xTarget.xTransform.v2Pos - this.xOwner.xTransform.v2Pos) * (30 + CAS.RandomInLogic.Next(15));
                        }
                        else if (fDist < 65)
                        {
                            v2Target = this.xOwner.xTransform.v2Pos - Utility.Normalize(xTarget.xTransform.v2Pos - this.xOwner.xTransform.v2Pos) * 20f;
                        }
                    }

                    // Checked before JumpTo increments iShotsFired: an elite with an even count
                    // fires without moving.
                    if (this.bIsElite && this.iShotsFired % 2 == 0)
                    {
                        v2Target = this.xOwner.xTransform.v2Pos;
                    }

                    this.JumpTo(v2Target);
                    // Next delay is 10 per difficulty step minus 0–19. When not annoyed, a further
                    // 0–74 is taken off, and 60 more one time in four. Difficulty 2 with rolls 5
                    // and 30 gives -15, so the next hop comes 75 updates later.
                    iCounter = CAS.DifficultySetting * 10;
                    iCounter -= CAS.RandomInLogic.Next(20);
                    if (this.iAnnoyed == 0)
                    {
                        iCounter -= CAS.RandomInLogic.Next(75);
                        if (CAS.RandomInLogic.Next(4) == 0)
                        {
                            iCounter -= 60;
                        }
                    }
                    // Checked after the increment: an elite's moving hop sets the counter to 40,
                    // so 20 updates later comes the standing shot.
                    if (this.bIsElite && iShotsFired % 2 == 0)
                    {
                        iCounter = 40;
                    }
                }
            }

            // Movement is applied only during move animations 4–7 and before their fifth rendered
            // frame.
            if (Utility.IsWithinRange(this.xOwner.xRenderComponent.iActiveAnimation, 4, 7) &&
                this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame < 5)
            {
                this.xOwner.xTransform.v2Pos += this.v2RandMoveDir;
            }

            if (this.sSubAction == "Wait")
            {
                if (iCounter >= 0)
                {
                    this.sSubAction = "";
                }
                else
                {
                    return;
                }
            }

            // The server position is copied last, after any "Wait" early return.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack
        }
    }
}
