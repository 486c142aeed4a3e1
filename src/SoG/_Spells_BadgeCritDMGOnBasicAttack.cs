/*
 * Tracks one player's stacking critical-damage buff from a badge. Init resolves the owning player
 * and marks the instance for destruction if there is none. AddStack raises the stack count, and
 * RefreshBuff, on non-client roles, applies a crit-damage status effect worth three per stack. It
 * then sends the count to clients as instruction 0. Kill, a hit, RefreshPersistent and OnDestroy
 * all remove the buff; Kill also tells clients to drop the instance through instruction 2.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_BadgeCritDMGOnBasicAttack : ISpellInstance
    {
        public PlayerView xOwningPlayer;
        /// <summary>
        /// Stack count; each stack is worth 3 critical damage in RefreshBuff.
        /// </summary>
        public int iCurrentBuff;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // The first init float is the owning player's number. If no player is found, Created
            // marks the instance for destruction.
            byte byPlayer = (byte)p_afInitFloats[0];
            xOwningPlayer = Program.game._Player_GetPlayerViewByNumber(byPlayer, true);
            Created();
        }

        public static _Spells_BadgeCritDMGOnBasicAttack GetInstanceOwnedByPlayer(PlayerView xView)
        {
            // Linear scan over active spell instances, returning the first one owned by the given
            // player, or null.
            foreach (ISpellInstance xInst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInst is _Spells_BadgeCritDMGOnBasicAttack)
                {
                    if ((xInst as _Spells_BadgeCritDMGOnBasicAttack).xOwningPlayer == xView)
                    {
                        return xInst as _Spells_BadgeCritDMGOnBasicAttack;
                    }
                }
            }
            return null;
        }

        public void AddStack()
        {
            iCurrentBuff += 1;
            RefreshBuff();
        }

        public void Created()
        {
            if (xOwningPlayer == null)
            {
                bToBeDestroyed = true;
                return;
            }
        }

        public void RefreshBuff()
        {
            float fBuffPer = 3f;

            // Only non-client roles apply the buff and sync it; on a client, RefreshBuff leaves
            // just the stored count changed.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (iCurrentBuff > 0)
                {
                    // The orbit particle watcher is reused if one already exists for this player
                    // and badge, otherwise it is created. Its override value shows the current
                    // stack count.
                    Watchers.BadgeOrbitParticleEffectWatcher xSubWatch = Watchers.BadgeOrbitParticleEffectWatcher.GetAssociated(xOwningPlayer, PinCodex.PinType.IncreaseCritDMGPerBasicAttackForRestOfRoom);
                    if (xSubWatch == null)
                    {
                        xSubWatch = (Watchers.BadgeOrbitParticleEffectWatcher)(Program.game._EntityMaster_AddWatcher(new Watchers.BadgeOrbitParticleEffectWatcher(xOwningPlayer, PinCodex.PinType.IncreaseCritDMGPerBasicAttackForRestOfRoom), true));
                    }
                    xSubWatch.SetOverrideValue(iCurrentBuff);
                }

                // The buff value is stacks × 3, so 4 stacks give 12 critical damage. It is
                // re-added under the same source each refresh, with a duration of 1000000.
                xOwningPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Badge_CritDMGAfterBasicAttack, new BaseStats.EBuffFloat(1000000, iCurrentBuff * fBuffPer, EquipmentInfo.StatEnum.CritDMG, false), true);
                SendClientInstruction(0, new float[] { iCurrentBuff });
            }
        }
        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (xOwningPlayer == null)
            {
                return;
            }

        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        public void Kill()
        {
            // Instruction 2 tells clients to destroy their copy; the buff is then removed on this
            // side.
            this.SendClientInstruction_ThroughCutscene(2, new float[0]);
            bToBeDestroyed = true;
            xOwningPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_CritDMGAfterBasicAttack);
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                iCurrentBuff = (int)afParams[0];
                RefreshBuff();
            }
            else if (byInstructionID == 1)
            {

            }
            else if (byInstructionID == 2)
            {
                bToBeDestroyed = true;
            }
        }

        #region AttackCollisions

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
            // Any attack hit marks the instance for destruction, whether or not it hit something
            // with stats.
            bToBeDestroyed = true;
        }
        #endregion

        public override void RefreshPersistent()
        {
            // Resets the stacks to zero and removes the buff, leaving the instance alive.
            iCurrentBuff = 0;
            if (xOwningPlayer != null)
            {
                xOwningPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_CritDMGAfterBasicAttack);
            }
        }

        public override void OnDestroy()
        {
            // The player may be null when Created rejected the instance, so removal is guarded.
            if (xOwningPlayer != null)
            {
                xOwningPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_CritDMGAfterBasicAttack);
            }
            base.OnDestroy();
        }
    }
}
