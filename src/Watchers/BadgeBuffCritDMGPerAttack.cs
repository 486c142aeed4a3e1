/*
 * Builds up a critical damage buff for one player: OnOwnerAttackHit matches the AttackHit event it
 * is detached from in OnRemove, and each hit adds one to the stack and re-applies the status
 * effect under the same badge source. OnRemove strips that status effect.
 */
using System;

using SoG;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Watchers {
    public class BadgeBuffCritDMGPerAttack : Watcher {
        public PlayerView xPlayer;
        public int iCurrentBuff;
        public BadgeBuffCritDMGPerAttack(PlayerView xPlayer) {
            this.xPlayer = xPlayer;
        }

        public void OnOwnerAttackHit(AttackCollisionData xAtColData, BaseStats xTargetBaseStats, EventArgs e) {
            this.iCurrentBuff++;
            this.RefreshBuff();
        }

        public void RefreshBuff() {
            // Each call re-adds the effect under the same source with a very long duration,
            // carrying the current stack count as its CritDMG value; after three hits the value is
            // 3.
            xPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Badge_CritDMGAfterBasicAttack, 
                new BaseStats.EBuffFloat(100000, iCurrentBuff, EquipmentInfo.StatEnum.CritDMG, false), true);
        }

        public override void OnRemove() {
            xPlayer.xEntity.AttackHit -= OnOwnerAttackHit;
            xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_CritDMGAfterBasicAttack);
        }
    }
}
