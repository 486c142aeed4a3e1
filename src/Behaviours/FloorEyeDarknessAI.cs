/*
 * Runs a floor eye minion that an animation event activates. Once active it joins the eye boss's
 * darkness list, pulses a flash overlay and emits darkness particles. The server owns death:
 * OnDeathOverride calls Kill and sends instruction 0 so clients call Kill too, while action
 * changes travel as advanced network messages. The flash overlay is created in OnCreation and
 * unregistered on death or removal, and clients run OnUpdate through OnClientUpdate with an extra
 * catch-up pass when behind.
 */
namespace Behaviours
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SoG;
    using System;

    public class FloorEyeDarknessAI : EnemyBehaviour
    {
        /// <summary>
        /// Frame counter, reset on activation and by network messages; a negative value lets the
        /// "Wait" sub-action count up to 0.
        /// </summary>
        public int iCounter;
        public Action enCurrentAction;
        /// <summary>
        /// Starts at 200, widens to 1000 in RogueLike or through MakeAgressive, and to at least 500
        /// after a hit.
        /// </summary>
        public float fAggroDistance = 200f;
        /// <summary>
        /// Flash overlay drawn above sorted sprites at the eye's transform; its alpha stays 0 until
        /// activation and is pulsed in NormalAttack.
        /// </summary>
        public StaticRenderComponent rcFlashing;
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Sub-state within the current action. "Wait" holds the per-frame logic until iCounter
        /// reaches 0, and ChangeAction clears it.
        /// </summary>
        public string sSubAction = "";
        /// <summary>
        /// Set once by Kill; it keeps Kill from running twice and stops OnUpdate right after the
        /// counter tick.
        /// </summary>
        private bool bGonnaDie;
        private int iCurrentSpeed;

        public FloorEyeDarknessAI(SoG.Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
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
            this.rcFlashing = new StaticRenderComponent(SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/FloorEyes/Flash"), this.xOwner.xTransform);
            this.rcFlashing.v2Offset = new Vector2(10f, 16f);
            SoG.Program.game.xRenderMaster.RegisterAboveSorted(this.rcFlashing);
            this.rcFlashing.fAlpha = 0f;
        }

        /// <summary>
        /// Non-client only: computes a knockback from the killer's direction with the damage
        /// modifier capped at 1.5, then kills locally and tells clients with instruction 0 to Kill
        /// as well.
        /// </summary>
        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            if (SoG.Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Knockback = this.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos;
                v2Knockback = Utility.Normalize(v2Knockback);
                float fDamageModifier = xKillingAP.xStats.fDamageModifier;
                if (fDamageModifier > 1.5f)
                {
                    fDamageModifier = 1.5f;
                }
                v2Knockback *= fDamageModifier;
                this.Kill();
                this.SendClientInstruction(0);
            }
        }

        /// <summary>
        /// Switches the eye to a dying state exactly once: combat colliders off, movement colliders
        /// made ghost, attack cancelled, animation and position sync stopped, flash removed, death
        /// sound played and owner flagged for destruction.
        /// </summary>
        public void Kill()
        {
            if (!this.bGonnaDie)
            {
                this.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                this.xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
                this.xOwner.xAttackPhase.CancelPhase();
                this.xOwner.bSyncAnimationWithServer = false;
                this.xOwner.bSyncNetworkPosition = false;
                this.bGonnaDie = true;
                this.rcFlashing.Unregister();
                SoG.Program.game.xSoundSystem.PlayCue("EvilEye_FloorEyeDeath", this.xOwner.xTransform);
                this.xOwner.bToBeDestroyed = true;
            }
        }

        private void ChangeAction(Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            this.sSubAction = "";
        }

        /// <summary>
        /// Server only: message type 1 carries the action, the sub-action and a counter-reset flag,
        /// which OnAdvancedNetworkMessage reads back in this order.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SoG.OutMessage om = this.CreateMessage(false);
                om.Write((byte)1);
                om.Write((int)this.enCurrentAction);
                om.Write(this.sSubAction);
                om.Write(bResetCounter);
                this.SendMessage(om);
            }
        }

        /// <summary>
        /// When a hit lands unshielded and effects are on, attaches a spark to the victim's
        /// transform, lifted by the eye's virtual height.
        /// </summary>
        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && SoG.Program.game.bEffectsOn)
            {
                SoG.IEffect item = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xAtColData.v2PointOfImpact, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

                item.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                item.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                item.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
            }
        }

        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            this.fAggroDistance = Math.Max(this.fAggroDistance, 500f);
        }

        /// <summary>
        /// Type 0 sets the locked target from the message and falls back to Chillin with the
        /// counter at 0 when no actor is read. Type 1 applies an action and sub-action, and other
        /// types are ignored.
        /// </summary>
        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            byte byMessageType = msg.ReadByte();
            if (byMessageType != 0)
            {
                if (byMessageType == 1)
                {
                    Action action = (Action)msg.ReadInt32();
                    // ChangeAction clears sSubAction, so the received sub-action is assigned after
                    // it.
                    this.ChangeAction(action);
                    this.sSubAction = msg.ReadString();
                    if (msg.ReadBoolean())
                    {
                        this.iCounter = 0;
                    }
                }
            }
            else
            {
                this.xPlayerLockedOnto = SoG.Program.game._EntityMaster_ReadActor(msg);
                if (this.xPlayerLockedOnto == null)
                {
                    this.ChangeAction(Action.Chillin);
                    this.iCounter = 0;
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.Kill();
            }
        }

        /// <summary>
        /// An event value of 0 activates the eye: it is added once to the boss bagman's darkness
        /// list, removed from the queued list, switched to NormalAttack and shown at full flash.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                Bagmen.Ghostship_F3_EyeBossBagman bagman = SoG.Program.game._EntityMaster_GetBagmanOfType<Bagmen.Ghostship_F3_EyeBossBagman>();
                if (bagman != null)
                {
                    if (!bagman.lxDarknessEnemies.Contains(this.xOwner))
                    {
                        bagman.lxDarknessEnemies.Add(this.xOwner);
                    }
                    bagman.lxQueuedDarknessEnemies.Remove(this.xOwner);
                }
                this.enCurrentAction = Action.NormalAttack;
                this.rcFlashing.fAlpha = 1f;
                this.iCounter = 0;
            }
        }

        /// <summary>
        /// The overlay is null if OnCreation has not run, hence the check.
        /// </summary>
        public override void OnRemoval()
        {
            if (this.rcFlashing != null)
            {
                this.rcFlashing.Unregister();
            }
        }

        public override void OnClientUpdate()
        {
            this.OnUpdate();
            // On clients the update runs a second time while iClientDelayToCover is positive, to
            // catch up. The bInCatchUpUpdate flag stops this from recursing.
            if ((this.iClientDelayToCover > 0) && !this.bInCatchUpUpdate)
            {
                this.bInCatchUpUpdate = true;
                // Advancing the render component first keeps the animation in step with the extra
                // logic frame.
                this.xOwner.xRenderComponent.Update();
                this.OnUpdate();
                this.iClientDelayToCover--;
                this.bInCatchUpUpdate = false;
            }
        }

        /// <summary>
        /// Does nothing while inactive; the counter still ticks while the eye is dying.
        /// </summary>
        public override void OnUpdate()
        {
            if (this.bActive)
            {
                this.iCounter++;
                if (this.bGonnaDie)
                    return;

                // A "Wait" sub-action with a negative counter pauses the rest: for example,
                // iCounter = -30 resumes after 30 updates.
                if (this.sSubAction == "Wait")
                {
                    if (this.iCounter >= 0)
                    {
                        this.sSubAction = "";
                    }
                    else
                        return;
                }
                // The flash alpha pulses between 0.3 and 0.4, with phase (iCounter % 60)/18 of a
                // sine cycle. iCounter 9 gives sin(π) = 0, a wave of 0.5 and an alpha of 0.35, and
                // the phase jumps back when the counter wraps at 60.
                if (this.enCurrentAction == Action.NormalAttack)
                {
                    int iPeriod = 0x12;
                    float fMinAlpha = 0.3f;
                    float fMaxAlpha = 0.4f;
                    float fWave = ((float)Math.Sin((double)((this.iCounter % 60 / ((float)iPeriod)) * 6.28318548f))) * 0.5f + 0.5f;
                    float fAlpha = (fWave * (fMaxAlpha - fMinAlpha)) + fMinAlpha;
                    // Only the first BlindRenderComponent counts. With d as twice the local
                    // player's distance to the eye and r as the blind radius, when d < r the alpha
                    // is scaled by 1 − (r − d)/30 and clamped at 0: r = 100 and d = 85 halve it,
                    // and d ≤ 70 hides it.
                    for (int i = 0; i < SoG.Program.game.xRenderMaster.lxAboveSorted.Count; i++)
                    {
                        if (SoG.Program.game.xRenderMaster.lxAboveSorted[i] is BlindRenderComponent)
                        {
                            BlindRenderComponent component = SoG.Program.game.xRenderMaster.lxAboveSorted[i] as BlindRenderComponent;
                            float fDistance = Vector2.Distance(SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) * 2f;
                            if (!(fDistance < component.xWatcher.fRadius))
                            {
                                break;
                            }
                            fAlpha *= 1f - ((component.xWatcher.fRadius - fDistance) / 30f);
                            if (!(fAlpha < 0f))
                            {
                                break;
                            }
                            fAlpha = 0f;
                            break;
                        }
                    }
                    this.rcFlashing.fAlpha = fAlpha;
                    // Every fourth frame spawns a darkness particle 6 to 12 units from the eye in
                    // a random direction, flattened to 60% vertically.
                    if ((this.iCounter % 4) == 0)
                    {
                        Animation animation = new Animation(0, 1, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/FloorEyes/DarknessParticle"), new Vector2(0f, 0f), 3, 12, 6, 6, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[0]);
                        _Effect_MovingAnimated animated = SoG.Program.game._EffectMaster_AddEffect(SoG._Effect_MovingAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos + (((Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * (6f + (((float)SoG.CAS.RandomInVisual.NextDouble()) * 6f))) * new Vector2(1f, 0.6f))), animation, new Vector2(0f, -0.8f), 100, 0, new Vector2(1f, 0.95f), SoG.RenderMaster.SubRenderLayer.Unregistered));

                        animated.bMoveOffsetNotPosition = true;
                    }
                }
            }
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
