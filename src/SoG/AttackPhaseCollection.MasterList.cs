/*
 * Builds a table of attack hit data per attacker name in xMasterList, mapping each name to a
 * dictionary from a ushort key to an AttackPhaseLoader. The constructor calls one Init method per
 * name. Each Init method builds a template AttackStats, creates loaders that take those stats, and
 * gives each loader a direction override, a set of collision layers and sphere shells placed at
 * chosen indices of llxAllColliders. It then adds its dictionary under the name.
 * AddStandardEnemyTargets supplies the Players and Neutrals layers that every loader shown here
 * receives.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class AttackPhaseCollection
    {
        /// <summary>
        /// Builds four directional phases, keyed 8 to 11, each with one 12-radius shell on each of
        /// indices 6, 7 and 8, sweeping an arc on the facing side. Phase 8 runs (-6,-7), (-4,-14),
        /// (6,-7), which crosses above the attacker from left to right. Phase 10 negates both
        /// coordinates of each of those points. Phase 11 negates only the x of phase 9, so (7,6)
        /// becomes (-7,6).
        /// </summary>
        private void InitEnemyAttackPhases_FrostlingRogue()
        {
            Dictionary<ushort, AttackPhaseLoader> xEnemyList = new Dictionary<ushort, AttackPhaseLoader>();

            AttackPhaseLoader xAP;


            // Template shared by the four phases below. Each loader copies it with CopyStats and
            // only afterwards sets its own direction override, so the copy cannot overwrite that
            // override.
            AttackStats xMasterStats = new AttackStats();
            xMasterStats.fKnockBack = 25f;

            xAP = new AttackPhaseLoader();
            // Dictionary.Add throws on a key that is already present, so each key may appear only
            // once per name.
            xEnemyList.Add(8, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            // In XNA screen coordinates y grows downward, so (0,-1) points up. That matches the
            // negative-y shell offsets below.
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            // The writes that follow use indices up to 8 and slot 0 only, so this list needs at
            // least 9 entries with one slot each. Entries that are not written keep whatever
            // FillEmptyList put there.
            xAP.FillEmptyList(13, 1);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-6, -7), 12f);
            xAP.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(-4, -14), 12f);
            xAP.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(6, -7), 12f);
            // Appends Players and Neutrals after DynamicEnvironment, giving the layer order
            // DynamicEnvironment, Players, Neutrals.
            AddStandardEnemyTargets(xAP);

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(9, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(13, 1);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(7, 6), 12f);
            xAP.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(14, -4), 12f);
            xAP.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(7, -6), 12f);
            AddStandardEnemyTargets(xAP);

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(10, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(13, 1);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(6, 7), 12f);
            xAP.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(4, 14), 12f);
            xAP.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(-6, 7), 12f);
            AddStandardEnemyTargets(xAP);


            xAP = new AttackPhaseLoader();
            xEnemyList.Add(11, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(13, 1);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-7, 6), 12f);
            xAP.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(-14, -4), 12f);
            xAP.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(-7, -6), 12f);
            AddStandardEnemyTargets(xAP);

            // Registers the phases under "FrostlingRogue". A second Add with the same name would
            // throw ArgumentException during construction.
            xMasterList.Add("FrostlingRogue", xEnemyList);
        }

        /// <summary>
        /// Builds four directional phases, keyed 4 to 7, each with a single 8-radius shell on index
        /// 6, placed 6 units out along the attack direction. For example, key 5 has direction (1,0)
        /// and its shell sits at (6,0).
        /// </summary>
        private void InitEnemyAttackPhases_Shroom()
        {
            Dictionary<ushort, AttackPhaseLoader> xEnemyList = new Dictionary<ushort, AttackPhaseLoader>();

            AttackPhaseLoader xAP;


            AttackStats xMasterStats = new AttackStats();
            xMasterStats.fKnockBack = 17;

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(4, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            xAP.FillEmptyList(8, 1);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(0, -6), 8f);
            AddStandardEnemyTargets(xAP);
            // Here DynamicEnvironment is added after the standard targets, so the layer order is
            // Players, Neutrals, DynamicEnvironment, the reverse of the FrostlingRogue phases.
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(5, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xAP.FillEmptyList(8, 1);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(6, 0), 8f);
            AddStandardEnemyTargets(xAP);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(6, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            xAP.FillEmptyList(8, 1);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(0, 6), 8f);
            AddStandardEnemyTargets(xAP);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);


            xAP = new AttackPhaseLoader();
            xEnemyList.Add(7, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xAP.FillEmptyList(8, 1);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-6, 0), 8f);
            AddStandardEnemyTargets(xAP);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xMasterList.Add("Shroom", xEnemyList);
        }

        /// <summary>
        /// Builds four phases, keyed 4 to 7, with identical contents. Each has a 10-radius shell at
        /// (-1,-3) on indices 10 to 16, a null entry at index 17, and no direction override.
        /// </summary>
        private void InitEnemyAttackPhases_OrangeSlime()
        {
            Dictionary<ushort, AttackPhaseLoader> xEnemyList = new Dictionary<ushort, AttackPhaseLoader>();

            AttackPhaseLoader xAP;


            AttackStats xMasterStats = new AttackStats();
            xMasterStats.fKnockBack = 15;

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(4, xAP);
            // Assigned directly instead of through CopyStats, and no direction override is set
            // afterwards.
            xAP.xAttackStats = xMasterStats;            
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(23, 1);
            // The loop runs from i = 10 through i = 16, filling seven entries, and stays below the
            // 23 entries requested above.
            for(int i = 10; i < 17; i++)
                xAP.llxAllColliders[i][0] = SphereCollider.CreateShell(new Vector2(-1, -3), 10f);
            // Replaces the whole entry at index 17 with null, not only its slot 0. Any code that
            // walks llxAllColliders must therefore cope with a null entry at this index.
            xAP.llxAllColliders[17] = null;
            AddStandardEnemyTargets(xAP);


            xAP = new AttackPhaseLoader();
            xEnemyList.Add(5, xAP);
            xAP.xAttackStats = xMasterStats;
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(23, 1);
            for (int i = 10; i < 17; i++)
                xAP.llxAllColliders[i][0] = SphereCollider.CreateShell(new Vector2(-1, -3), 10f);
            xAP.llxAllColliders[17] = null;
            AddStandardEnemyTargets(xAP);


            xAP = new AttackPhaseLoader();
            xEnemyList.Add(6, xAP);
            xAP.xAttackStats = xMasterStats;
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(23, 1);
            for (int i = 10; i < 17; i++)
                xAP.llxAllColliders[i][0] = SphereCollider.CreateShell(new Vector2(-1, -3), 10f);
            xAP.llxAllColliders[17] = null;
            AddStandardEnemyTargets(xAP);


            xAP = new AttackPhaseLoader();
            xEnemyList.Add(7, xAP);
            xAP.xAttackStats = xMasterStats;
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(23, 1);
            for (int i = 10; i < 17; i++)
                xAP.llxAllColliders[i][0] = SphereCollider.CreateShell(new Vector2(-1, -3), 10f);
            xAP.llxAllColliders[17] = null;
            AddStandardEnemyTargets(xAP);            

            xMasterList.Add("OrangeSlime", xEnemyList);
        }

        /// <summary>
        /// Appends the Players and Neutrals layers to the loader's lenLayers. It does not add
        /// DynamicEnvironment; each caller shown adds that separately, some before this call and
        /// some after it.
        /// </summary>
        public void AddStandardEnemyTargets(AttackPhaseLoader xAP)
        {
            xAP.lenLayers.Add(Collider.ColliderLayers.Players);
            xAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
        }

        /// <summary>
        /// Outer key is the attacker name passed by each Init method; inner key is the ushort used
        /// with xEnemyList.Add. The field initializer runs before the constructor body, so the
        /// dictionary already exists when the Init calls below add to it.
        /// </summary>
        public Dictionary<string, Dictionary<ushort, AttackPhaseLoader>> xMasterList = new Dictionary<string, Dictionary<ushort, AttackPhaseLoader>>();

        /// <summary>
        /// Each call adds one named dictionary to xMasterList, so the names used across all these
        /// calls must be distinct. An exception thrown inside any Init method stops construction at
        /// that point.
        /// </summary>
        public AttackPhaseCollection()
        {
            InitPlayerAttackPhases_ShortSword();
            InitPlayerAttackPhases_TwoHanded();
            InitEnemyAttackPhases_GreenSlime();
            InitEnemyAttackPhases_GreenSlimeAlly();
            InitEnemyAttackPhases_BlueSlime();
            InitEnemyAttackPhases_BlueSlimeAlly();
            InitEnemyAttackPhases_OrangeSlime();
            InitEnemyAttackPhases_OrangeSlimeAlly();
            InitEnemyAttackPhases_Gift();
            InitEnemyAttackPhases_Rabbi();
            InitEnemyAttackPhases_Boar();
            InitEnemyAttackPhases_Pumpkin();
            InitEnemyAttackPhases_Ghosty();
            InitEnemyAttackPhases_Freddi();
            InitEnemyAttackPhases_Vilya();
            InitEnemyAttackPhases_Bee();
            InitEnemyAttackPhases_QueenBee();
            InitEnemyAttackPhases_Blomma();
            InitEnemyAttackPhases_Terrorweed();
            InitEnemyAttackPhases_PapaSlime();
            InitEnemyAttackPhases_Scarecrow();
            InitEnemyAttackPhases_TrickTreat();
            InitEnemyAttackPhases_BrawlerBot();
            InitEnemyAttackPhases_FrostlingRogue();
            InitEnemyAttackPhases_FrostlingBoss();
            InitEnemyAttackPhases_SnowGolem();
            InitEnemyAttackPhases_Marino();
            InitEnemyAttackPhases_Yeti();
            InitEnemyAttackPhases_SummerKnight();
            InitEnemyAttackPhases_AutumnKnight();
            InitEnemyAttackPhases_LivingPuzzleBlock();
            InitEnemyAttackPhases_CrystalBeetle();
            InitEnemyAttackPhases_Shroom();
            InitEnemyAttackPhases_WinterKnight();
            InitEnemyAttackPhases_RedCrystalBeetle();
            InitEnemyAttackPhases_RegularStatue();
            InitEnemyAttackPhases_Monkey();
            InitEnemyAttackPhases_MimicA();
            InitEnemyAttackPhases_DesertBird();
            InitEnemyAttackPhases_DesertSolem();
            InitEnemyAttackPhases_GhostShipCrabby();
            InitEnemyAttackPhases_LivingSkull();
            InitEnemyAttackPhases_BossTroll();
            InitEnemyAttackPhases_Bishop();
        }
    }
    public partial class AttackPhaseCollection
    {
        /// <summary>
        /// Builds three groups of phases. Keys 8 to 11 hold directional strikes on indices 6 and 7.
        /// Keys 28 to 31 repeat the same offsets and directions on indices 5 and 6. Key 44 holds a
        /// centred area hit with stronger stats.
        /// </summary>
        private void InitEnemyAttackPhases_AutumnKnight()
        {
            Dictionary<ushort, AttackPhaseLoader> xEnemyList = new Dictionary<ushort, AttackPhaseLoader>();

            AttackPhaseLoader xAP;


            // Template for keys 8 to 11. It sets higher knockback than the enemies above, a
            // separate value for a perfect guard, no shield redistribution, no knockback on the
            // owner, and breaking power 6.
            AttackStats xMasterStats = new AttackStats();
            xMasterStats.fKnockBack = 35;
            xMasterStats.fKnockBackOnPerfectGuard = 10;
            xMasterStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
            xMasterStats.bKnockBackOwner = false;
            xMasterStats.iBreakingPower = 6;

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(8, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(16, 1);
            // Two 15-radius shells sweep above the attacker from (8,-14) to (-8,-14), that is,
            // from right to left.
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(8, -14), 15);
            xAP.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(-8, -14), 15);
            AddStandardEnemyTargets(xAP);
            
            xAP = new AttackPhaseLoader();
            xEnemyList.Add(9, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(16, 1);
            // The right-facing pair is not a rotation of the up pair: it goes from (16,8), below
            // and ahead, to (18,-15), above and ahead.
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(16, 8), 15);
            xAP.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(18, -15), 15);
            AddStandardEnemyTargets(xAP);

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(10, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(16, 1);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-15, 11), 15);
            xAP.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(13, 13), 15);
            AddStandardEnemyTargets(xAP);
            
            xAP = new AttackPhaseLoader();
            xEnemyList.Add(11, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(16, 1);
            // The left-facing phase negates the x of the right-facing one, so (16,8) becomes
            // (-16,8) and (18,-15) becomes (-18,-15).
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-16, 8), 15);
            xAP.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(-18, -15), 15);
            AddStandardEnemyTargets(xAP);


            // A fresh template with the same five values as the first one, used for keys 28 to 31.
            xMasterStats = new AttackStats();
            xMasterStats.fKnockBack = 35;
            xMasterStats.fKnockBackOnPerfectGuard = 10;
            xMasterStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
            xMasterStats.bKnockBackOwner = false;
            xMasterStats.iBreakingPower = 6;

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(28, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(16, 1);
            // Same offsets as key 8, but on indices 5 and 6, so this shell is placed one index
            // earlier than in key 8.
            xAP.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(8, -14), 15);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-8, -14), 15);
            AddStandardEnemyTargets(xAP);

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(29, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(16, 1);
            xAP.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(16, 8), 15);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(18, -15), 15);
            AddStandardEnemyTargets(xAP);

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(30, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(16, 1);
            xAP.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(-15, 11), 15);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(13, 13), 15);
            AddStandardEnemyTargets(xAP);
            
            xAP = new AttackPhaseLoader();
            xEnemyList.Add(31, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(16, 1);
            xAP.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(-16, 8), 15);
            xAP.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-18, -15), 15);
            AddStandardEnemyTargets(xAP);


            // Third template, for key 44. It sets redistribution to Always, breaking power 8 and
            // damage modifier 2, and leaves the perfect-guard knockback and owner knockback unset.
            xMasterStats = new AttackStats();
            xMasterStats.fKnockBack = 35;
            xMasterStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.Always;
            xMasterStats.iBreakingPower = 8;
            xMasterStats.fDamageModifier = 2;

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(44, xAP);
            // Assigned directly, with no direction override, so this phase's stats keep no facing.
            xAP.xAttackStats = xMasterStats;
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAP.FillEmptyList(16, 1);
            // Four identical 30-radius shells centred on the attacker fill indices 0 to 3,
            // covering every side equally.
            xAP.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(0, 0), 30);
            xAP.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(0, 0), 30);
            xAP.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(0, 0), 30);
            xAP.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(0, 0), 30);
            AddStandardEnemyTargets(xAP);

            xMasterList.Add("AutumnKnight", xEnemyList);
        }

        /// <summary>
        /// Builds four directional phases, keyed 8 to 11, that all place their shells on index 11
        /// only. The up and down phases use a row of three 14-radius shells; the side phases use
        /// one 23-radius shell.
        /// </summary>
        private void InitEnemyAttackPhases_GhostShipCrabby()
        {
            Dictionary<ushort, AttackPhaseLoader> xEnemyList = new Dictionary<ushort, AttackPhaseLoader>();

            AttackPhaseLoader xAP;


            // Template with low knockback, breaking power 1, no shield redistribution and no
            // knockback on the owner. Each phase copies it and then adds its own direction.
            AttackStats xMasterStats = new AttackStats();
            xMasterStats.fKnockBack = 15;
            xMasterStats.fKnockBackOnPerfectGuard = 8;
            xMasterStats.iBreakingPower = 1;
            xMasterStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
            xMasterStats.bKnockBackOwner = false;

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(8, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            // Asks for three slots per entry because index 11 receives three shells below. The
            // side phases ask for one.
            xAP.FillEmptyList(15, 3);
            // A row across the front: the outer shells at (10,-12) and (-10,-12), the middle one
            // closer at (0,-5).
            xAP.llxAllColliders[11][0] = SphereCollider.CreateShell(new Vector2(10, -12), 14f);
            xAP.llxAllColliders[11][1] = SphereCollider.CreateShell(new Vector2(0, -5), 14f);
            xAP.llxAllColliders[11][2] = SphereCollider.CreateShell(new Vector2(-10, -12), 14f);
            AddStandardEnemyTargets(xAP);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(9, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xAP.FillEmptyList(15, 1);
            // One larger 23-radius shell, 17 units to the right, stands in for the three-shell row
            // used when facing up or down.
            xAP.llxAllColliders[11][0] = SphereCollider.CreateShell(new Vector2(17, 0), 23f);
            AddStandardEnemyTargets(xAP);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xAP = new AttackPhaseLoader();
            xEnemyList.Add(10, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            xAP.FillEmptyList(15, 3);
            // Down-facing row, the mirror of key 8: the outer shells at y = 10 and the middle one
            // at (0,3).
            xAP.llxAllColliders[11][0] = SphereCollider.CreateShell(new Vector2(10, 10), 14f);
            xAP.llxAllColliders[11][1] = SphereCollider.CreateShell(new Vector2(0, 3), 14f);
            xAP.llxAllColliders[11][2] = SphereCollider.CreateShell(new Vector2(-10, 10), 14f);
            AddStandardEnemyTargets(xAP);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);


            xAP = new AttackPhaseLoader();
            xEnemyList.Add(11, xAP);
            xAP.xAttackStats.CopyStats(xMasterStats);
            xAP.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xAP.FillEmptyList(15, 1);
            // The left-facing phase negates the x of key 9's shell, giving (-17,0) with the same
            // 23 radius.
            xAP.llxAllColliders[11][0] = SphereCollider.CreateShell(new Vector2(-17, 0), 23f);
            AddStandardEnemyTargets(xAP);
            xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            
            // Registered under "Crabby", not under the method's suffix, so any lookup in
            // xMasterList for these phases must use that exact string.
            xMasterList.Add("Crabby", xEnemyList);
        }

    }
}
