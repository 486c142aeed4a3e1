using System.Collections.Generic;
using System.Linq;

namespace Behaviours
{
    /// <summary>
    /// Enemy behaviour that builds up damage from certain player attacks and releases it as chain
    /// lightning on every other eligible enemy when recalled, keeping clients in step through
    /// network messages and server instructions.
    /// </summary>
    public class VoodooDollAI : EnemyBehaviour
    {
        /// <summary>
        /// Behaviour states; SendAction writes them as an int and OnAdvancedNetworkMessage casts
        /// them back, so the member order must match on server and clients.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack
        }

        /// <summary>
        /// Increases by one on every active update, even while dying, and is reset to zero by some
        /// network messages.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Set only by Kill; it makes Kill run once and stops OnUpdate right after the counter
        /// step.
        /// </summary>
        private bool bGonnaDie;
        /// <summary>
        /// Sum of actual damage from qualifying hits; Detonate deals this whole amount to each
        /// target, so hits of 10, 15 and 5 give 30 per enemy.
        /// </summary>
        public int iAccumulatedDamage;
        private int iCurrentSpeed;

        private int iHitShake;

        public VoodooDollAI.Action enCurrentAction;

        /// <summary>
        /// Starts at 200, is raised to 1000 in RogueLike mode or by MakeAgressive, and is lifted to
        /// at least 500 when the doll is hit.
        /// </summary>
        public float fAggroDistance = 200f;

        private Microsoft.Xna.Framework.Vector2 v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
        public string sSubAction = "";

        public VoodooDollAI(SoG.Enemy xEnemy)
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

        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            // Only a non-client runs the kill; clients get instruction 0, which marks the doll for
            // destruction and shows the explosion.
            if (SoG.Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                Microsoft.Xna.Framework.Vector2 a = SoG.Utility.Normalize(base.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float num = xKillingAP.xStats.fDamageModifier;
                if (num > 1.5f)
                {
                    num = 1.5f;
                }
                a *= num;
                this.Kill();
                // Instruction 0 tells clients to destroy their copy with the explosion effect.
                base.SendClientInstruction(0, new float[0]);
            }
        }

        public void Kill()
        {
            // Guard so repeated kills do not redo the teardown.
            if (this.bGonnaDie)
            {
                return;
            }
            // Turns off combat colliders so the doll can no longer be hit, makes its movement
            // colliders ghost, cancels its attack, and stops following server animation and
            // position.
            this.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            this.xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            this.xOwner.xAttackPhase.CancelPhase();
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;
            this.bGonnaDie = true;
        }

        private void ChangeAction(VoodooDollAI.Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            // Every action change clears the sub action; the network path sets it again
            // afterwards.
            this.sSubAction = "";
        }

        private void SendAction(bool bResetCounter)
        {
            // Only the server broadcasts; the field order written here must match the reads in
            // branch 1 of OnAdvancedNetworkMessage.
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SoG.OutMessage om = base.CreateMessage(false);
                om.Write((byte)1);
                om.Write((int)this.enCurrentAction);
                om.Write(this.sSubAction);
                om.Write(bResetCounter);
                base.SendMessage(om);
            }
        }

        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            // No hit effect is spawned when the hit was shielded or effects are turned off.
            if (!xAtColData.bShielded && SoG.Program.game.bEffectsOn)
            {
                SoG.IEffect xEffect = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xAtColData.v2PointOfImpact, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                xEffect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                // The effect uses the transform of the stats' owner, so it moves with that entity,
                // drawn 10 units up.
                xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEffect.xRenderComponent.v2OffsetRenderPos = new Microsoft.Xna.Framework.Vector2(0f, -10f);
            }
        }

        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            // Hits are ignored once the doll is marked for destruction.
            if (this.xOwner.bToBeDestroyed)
            {
                return;
            }
            base.OnHitByAttack(xAtColData, xAtPhase); 
            // Max means a hit raises 200 to 500 but leaves 1000 unchanged.
            this.fAggroDistance = System.Math.Max(this.fAggroDistance, 500f);
            string sAttackHandle = xAtPhase.xStats.sAttackHandle;
            if (sAttackHandle != null)
            {
                // These attacks add damage and shake locally and on clients, and return early so
                // the arrow check is skipped.
                if (sAttackHandle == "1HBasic" || sAttackHandle == "2HBasic" || sAttackHandle == "WandProjectile" || sAttackHandle == "ShadowClone" || sAttackHandle == "ShadowCloneX")
                {
                    this.iAccumulatedDamage += xAtColData.iActualDamage;
                    this.iHitShake = 20;
                    base.SendClientInstruction(1, new float[0]);
                    return;
                }
                // An arrow hit queues the doll for recall, at most once because of the Contains
                // check.
                if (sAttackHandle == "Arrow" && !SoG.Program.game.xEntityMaster.lxToRecall.Contains(this.xOwner))
                {
                    SoG.Program.game.xEntityMaster.lxToRecall.Add(this.xOwner);
                }
            }
        }

        public override void Recall()
        {
            // Recall shows the explosion, marks the doll destroyed, detonates, then sends
            // instruction 0 to clients.
            SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(this.xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.ExplosionMossSpore, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            this.xOwner.bToBeDestroyed = true;
            this.Detonate();
            SendClientInstruction(0, new float[0]);
        }

        public void Detonate()
        {
            // Loops over a copied list rather than the live dictionary.
            List<SoG.Enemy> lElectrified = SoG.Program.game.dixEnemyList.Values.ToList<SoG.Enemy>();
            for (int i = 0; i < lElectrified.Count; i++)
            {
                // Skips the doll itself and any enemy that is dead, defeated or untargetable.
                if (lElectrified[i] != xOwner && lElectrified[i].xBaseStats.iHP > 0 && !lElectrified[i].bDefeated && !lElectrified[i].xBaseStats.bUntargetable)
                {
                    SoG._Spells_ChainLightningInstance.SimulateEffect(this.xOwner.xTransform.v2Pos, lElectrified[i].xTransform.v2Pos, false, true, 0f, SoG.SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent);
                    // Each remaining enemy takes the full accumulated amount, not a share of it.
                    SoG.Program.game._Enemy_TakeArbitraryDamage(lElectrified[i], this.iAccumulatedDamage, 0, new SoG.AttackPhase(this.xOwner));
                }
            }
        }

        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            // The first byte picks the message kind: 0 carries the locked-on target and 1 carries
            // an action sync.
            byte b = msg.ReadByte();
            if (b == 0)
            {
                this.xPlayerLockedOnto = SoG.Program.game._EntityMaster_ReadActor(msg);
                // With no target, the doll goes idle and its counter restarts.
                if (base.xPlayerLockedOnto == null)
                {
                    this.ChangeAction(VoodooDollAI.Action.Chillin);
                    this.iCounter = 0;
                    return;
                }
            }
            else if (b == 1)
            {
                VoodooDollAI.Action action = (VoodooDollAI.Action)msg.ReadInt32();
                this.ChangeAction(action);
                // The sub action is read after ChangeAction, because ChangeAction clears it.
                this.sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                {
                    this.iCounter = 0;
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // The instruction ids match those the server sends: 1 starts the hit shake and 0
            // destroys the doll with an explosion.
            if (byInstructionID == 1)
            {
                this.iHitShake = 20;
                return;
            }
            if (byInstructionID == 0)
            {
                this.xOwner.bToBeDestroyed = true;
                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(this.xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.ExplosionMossSpore, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            }
        }

        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            _ = xIns.xEvent.afAlterableValues[0];
        }

        public override void OnClientUpdate()
        {
            this.OnUpdate();
            // This runs one extra update per frame while there are frames of client delay to make
            // up; the bInCatchUpUpdate flag stops the nested OnUpdate from starting another catch-up step.
            if (this.iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                this.bInCatchUpUpdate = true;
                this.xOwner.xRenderComponent.Update();
                this.OnUpdate();
                this.iClientDelayToCover--;
                this.bInCatchUpUpdate = false;
            }
        }

        public override void OnUpdate()
        {
            if (!this.bActive)
            {
                return;
            }
            // The counter advances before the dying check, so it keeps counting during death.
            this.iCounter++;
            if (this.bGonnaDie)
            {
                return;
            }
            // Wait ends once iCounter is no longer negative; a Wait started with the counter at
            // -30 lasts 30 updates.
            if (this.sSubAction == "Wait" && this.iCounter >= 0)
            {
                this.sSubAction = "";
            }
        }
    }
}
