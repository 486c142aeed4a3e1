/*
 * Fills in the attack-phase table for the "Troll" enemy. It keys four AttackPhaseLoader entries by
 * phase number (4/5 for slam, 24/25 for slam jump). Each pair is a right-facing and a left-facing
 * version that differ only in direction override and mirrored X offsets. All four share the same
 * knockback and breaking values, copied in through CopyStats, and carry hit spheres only on frames
 * 9 and 10. They target standard enemy targets plus the DynamicEnvironment layer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Lidgren.Network;

namespace SoG
{
  public partial class AttackPhaseCollection
  {
    private void InitEnemyAttackPhases_BossTroll()
    {
      Dictionary<ushort, AttackPhaseLoader> mastertemplist = new Dictionary<ushort, AttackPhaseLoader>();
      AttackPhaseLoader cur;

      // Template stats copied into each loader, with the knockback owner flag off and shield
      // redistribution disabled.
      AttackStats xSlam = new AttackStats();
      xSlam.fKnockBack = 50f;
      xSlam.fKnockBackOnPerfectGuard = 20f;
      xSlam.iBreakingPower = 5;
      xSlam.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
      xSlam.bKnockBackOwner = false;

      #region Slam
      cur = new AttackPhaseLoader();
      // The phase number is the dictionary key; a repeated key makes Dictionary.Add throw.
      mastertemplist.Add(4, cur);
      cur.xAttackStats.CopyStats(xSlam);
      cur.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
      // Sizes the collider table so frames 9 and 10 each have slots 0 and 1.
      cur.FillEmptyList(20, 2);
      // An inner sphere of radius 23 at X 22 and an outer one of radius 20 at X 41. Together they
      // reach about 61 units forward along X (41 + 20).
      cur.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(22, -1), 23);
      cur.llxAllColliders[9][1] = SphereCollider.CreateShell(new Vector2(41, -1), 20);
      cur.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(22, -1), 23);
      cur.llxAllColliders[10][1] = SphereCollider.CreateShell(new Vector2(41, -1), 20);
      AddStandardEnemyTargets(cur);
      // Besides the standard targets, the slam can also hit the DynamicEnvironment layer.
      cur.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

      cur = new AttackPhaseLoader();
      mastertemplist.Add(5, cur);
      cur.xAttackStats.CopyStats(xSlam);
      // The left-facing mirror of phase 4: the direction is (-1, 0) and every X offset is negated.
      cur.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
      cur.FillEmptyList(20, 2);
      cur.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-22, -1), 23);
      cur.llxAllColliders[9][1] = SphereCollider.CreateShell(new Vector2(-41, -1), 20);
      cur.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-22, -1), 23);
      cur.llxAllColliders[10][1] = SphereCollider.CreateShell(new Vector2(-41, -1), 20);
      AddStandardEnemyTargets(cur);
      cur.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
      #endregion

      #region SlamJump
      // A fresh AttackStats with the same values, so the slam-jump phases copy from their own
      // template.
      xSlam = new AttackStats();
      xSlam.fKnockBack = 50f;
      xSlam.fKnockBackOnPerfectGuard = 20f;
      xSlam.iBreakingPower = 5;
      xSlam.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
      xSlam.bKnockBackOwner = false;

      cur = new AttackPhaseLoader();
      // Uses the same geometry and stats as phase 4, under key 24.
      mastertemplist.Add(24, cur);
      cur.xAttackStats.CopyStats(xSlam);
      cur.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
      cur.FillEmptyList(20, 2);
      cur.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(22, -1), 23);
      cur.llxAllColliders[9][1] = SphereCollider.CreateShell(new Vector2(41, -1), 20);
      cur.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(22, -1), 23);
      cur.llxAllColliders[10][1] = SphereCollider.CreateShell(new Vector2(41, -1), 20);
      AddStandardEnemyTargets(cur);
      cur.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

      cur = new AttackPhaseLoader();
      mastertemplist.Add(25, cur);
      cur.xAttackStats.CopyStats(xSlam);
      cur.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
      cur.FillEmptyList(20, 2);
      cur.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-22, -1), 23);
      cur.llxAllColliders[9][1] = SphereCollider.CreateShell(new Vector2(-41, -1), 20);
      cur.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-22, -1), 23);
      cur.llxAllColliders[10][1] = SphereCollider.CreateShell(new Vector2(-41, -1), 20);
      AddStandardEnemyTargets(cur);
      cur.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
      #endregion
      // Registers the finished table under the name "Troll".
      xMasterList.Add("Troll", mastertemplist);
    }
  }
}
