/*
 * Builds the hitbox tables for several enemies' attacks. Each InitEnemyAttackPhases_ method
 * creates a dictionary that maps one of the enemy's FRAMETYPES values, cast to ushort, to an
 * AttackPhaseLoader. For each loader it sets the AttackStats, sizes the [frame][slot] collider
 * grid with FillEmptyList, and places sphere or box colliders on the frames where the attack can
 * hit. It then calls AddStandardEnemyTargets, adds any extra collider layers and finally registers
 * the dictionary in the shared xMasterList under a string name. Stats come from a template inside
 * each method. The template is either copied into the loader's own AttackStats object, so a
 * per-direction override stays local, or assigned by reference, so all four directions share one
 * object. Offsets are relative to the attacker, and the Up phases pair a (0,-1) direction with
 * negative-Y colliders.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class AttackPhaseCollection
    {
        #region Monkey
        //******************************************
        //**************** MONKEY ******************
        //******************************************
        void InitEnemyAttackPhases_Monkey()
        {
            // Dictionary.Add throws on a repeated key, so each Monkey frame type can appear only
            // once in this table.
            Dictionary<ushort, AttackPhaseLoader> xLoaders = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xPhaseLoader;

            // Template for the four shoot phases. It is never handed to a loader itself; each
            // shoot loader copies it and then adds its own direction.
            AttackStats xShootAttackStats = new AttackStats();
            // Knockback 15 here, against 35 for the capture phases further down.
            xShootAttackStats.fKnockBack = 15f;
            xShootAttackStats.bDontTriggerPlayerInvincibility = true;
            xShootAttackStats.bForceShortStunTime = true;

            //Shoot Up
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Monkey.FRAMETYPES.SHOOTUP, xPhaseLoader);

            // CopyStats is called on the loader's own AttackStats object instead of assigning the
            // template. The direction set on the next line therefore lands on this loader and not
            // on xShootAttackStats, which the other three shoot phases still copy from.
            xPhaseLoader.xAttackStats.CopyStats(xShootAttackStats);
            // (0,-1) points up, which matches the negative-Y sphere offsets below.
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);

            // Twelve frame entries with one collider slot each. The indices 7 to 9 used below need
            // at least ten entries, so this call must come before any slot is assigned.
            xPhaseLoader.FillEmptyList(12, 1);
            // The shot can hit only on frames 7, 8 and 9. The radius-10 sphere moves from y -7 to
            // y -15 and stays there on frame 9.
            xPhaseLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(0f, -7f), 10f); //optimal    hit area
            xPhaseLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(0f, -15f), 10f);//extended   hit area
            xPhaseLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(0f, -15f), 10f);//fully extended   hit area
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //Shoot Right
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Monkey.FRAMETYPES.SHOOTRIGHT, xPhaseLoader);

            xPhaseLoader.xAttackStats.CopyStats(xShootAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);

            xPhaseLoader.FillEmptyList(12, 1);
            // Right-facing spheres are smaller (radius 7), sit at y -4 and move out from x 12 to x
            // 15.
            xPhaseLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(12f, -4f), 7f); //optimal    hit area
            xPhaseLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(15f, -4f), 7f);//extended   hit area
            xPhaseLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(15f, -4f), 7f);//fully extended   hit area
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //Shoot Down
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Monkey.FRAMETYPES.SHOOTDOWN, xPhaseLoader);

            xPhaseLoader.xAttackStats.CopyStats(xShootAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);

            xPhaseLoader.FillEmptyList(12, 1);
            // Downward reach is short: y 4, then 6, then 6, compared with -7, -15, -15 for Up.
            xPhaseLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(0f, 4f), 10f); //optimal    hit area
            xPhaseLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(0f, 6f), 10f);//extended   hit area
            xPhaseLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(0f, 6f), 10f);//fully extended   hit area
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //Shoot Left
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Monkey.FRAMETYPES.SHOOTLEFT, xPhaseLoader);

            xPhaseLoader.xAttackStats.CopyStats(xShootAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);

            xPhaseLoader.FillEmptyList(12, 1);
            // The Left offsets run -8, -12, -15, so they do not mirror the Right offsets of 12,
            // 15, 15. Edit both sides together if the reach has to match.
            xPhaseLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(-8f, -4f), 7f); //optimal    hit area
            xPhaseLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(-12f, -4f), 7f);//extended   hit area
            xPhaseLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-15f, -4f), 7f);//fully extended   hit area
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Template for the four capture phases. Only knockback is set, and no direction
            // override is added to it later.
            AttackStats xCaptureAttackStats = new AttackStats();
            xCaptureAttackStats.fKnockBack = 35f;
            

            //Capture Up
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Monkey.FRAMETYPES.ATTACKUP, xPhaseLoader);

            // Assigned by reference, so all four capture loaders point at this single AttackStats
            // object. A change made through any one of their xAttackStats fields shows up in the
            // other three.
            xPhaseLoader.xAttackStats = xCaptureAttackStats;

            // Eighteen frames. The capture hit window is later than the shot's and covers frames
            // 12 to 14.
            xPhaseLoader.FillEmptyList(18, 1);
            // The Up sphere steps through y -2, -7 and -15 over frames 12 to 14.
            xPhaseLoader.llxAllColliders[12][0] = SphereCollider.CreateShell(new Vector2(0f, -2f), 10f); //optimal    hit area
            xPhaseLoader.llxAllColliders[13][0] = SphereCollider.CreateShell(new Vector2(0f, -7f), 10f);//extended   hit area
            xPhaseLoader.llxAllColliders[14][0] = SphereCollider.CreateShell(new Vector2(0f, -15f), 10f);//fully extended   hit area
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //Capture Right
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Monkey.FRAMETYPES.ATTACKRIGHT, xPhaseLoader);

            xPhaseLoader.xAttackStats = xCaptureAttackStats;

            xPhaseLoader.FillEmptyList(18, 1);
            // Right offsets step x 8, 12, 15 at y -4 with radius 7, and the Left block below uses
            // the same distances with the sign flipped.
            xPhaseLoader.llxAllColliders[12][0] = SphereCollider.CreateShell(new Vector2(8f, -4f), 7f); //optimal    hit area
            xPhaseLoader.llxAllColliders[13][0] = SphereCollider.CreateShell(new Vector2(12f, -4f), 7f);//extended   hit area
            xPhaseLoader.llxAllColliders[14][0] = SphereCollider.CreateShell(new Vector2(15f, -4f), 7f);//fully extended   hit area
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //Capture Down
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Monkey.FRAMETYPES.ATTACKDOWN, xPhaseLoader);

            xPhaseLoader.xAttackStats = xCaptureAttackStats;

            xPhaseLoader.FillEmptyList(18, 1);
            // Down moves only from y 2 to y 6, while Up travels from -2 to -15.
            xPhaseLoader.llxAllColliders[12][0] = SphereCollider.CreateShell(new Vector2(0f, 2f), 10f); //optimal    hit area
            xPhaseLoader.llxAllColliders[13][0] = SphereCollider.CreateShell(new Vector2(0f, 4f), 10f);//extended   hit area
            xPhaseLoader.llxAllColliders[14][0] = SphereCollider.CreateShell(new Vector2(0f, 6f), 10f);//fully extended   hit area
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //Capture Left
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Monkey.FRAMETYPES.ATTACKLEFT, xPhaseLoader);

            xPhaseLoader.xAttackStats = xCaptureAttackStats;

            xPhaseLoader.FillEmptyList(18, 1);
            xPhaseLoader.llxAllColliders[12][0] = SphereCollider.CreateShell(new Vector2(-8f, -4f), 7f); //optimal    hit area
            xPhaseLoader.llxAllColliders[13][0] = SphereCollider.CreateShell(new Vector2(-12f, -4f), 7f);//extended   hit area
            xPhaseLoader.llxAllColliders[14][0] = SphereCollider.CreateShell(new Vector2(-15f, -4f), 7f);//fully extended   hit area
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // The table is registered under "Monkey", and that string is the key it is stored
            // under in xMasterList.
            xMasterList.Add("Monkey", xLoaders);
        }//end InitEnemyAttackPhases_Monkey
        #endregion

        #region SummerKnight
        //******************************************
        //*************** SUMMER KNIGHT ************
        //******************************************
        void InitEnemyAttackPhases_SummerKnight()
        {
            // One table holds all twelve SummerKnight loaders: three stat tiers, each with four
            // directions.
            Dictionary<ushort, AttackPhaseLoader> xLoaders = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xPhaseLoader;

            // First-tier template: knockback 35, cut to 10 on a perfect guard, breaking power 6,
            // no knockback on the owner, and the NeverRedistribute shield setting.
            AttackStats xAttackStats = new AttackStats();
            xAttackStats.fKnockBack = 35f;
            xAttackStats.fKnockBackOnPerfectGuard = 10f;
            xAttackStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
            xAttackStats.bKnockBackOwner = false;
            xAttackStats.iBreakingPower = 6;

            //HEAVY ATTACK _ PHASES ONE & TWO
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)SummerKnight.FRAMETYPES.ATTACKUP, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            // caoptimal is subtracted from each rectangle corner so the corner can be written in
            // sprite pixels. Here Rectangle(2-20, 10-38, 30, 18) gives X -18, Y -28, width 30 and
            // height 18, a box spanning x -18..12 and y -28..-10, above the attacker.
            Vector2 caoptimal = new Vector2(20f, 38f);
            // Sixteen frames with one slot each. The same box is placed on two frames in a row, so
            // it hits over a two-frame window.
            xPhaseLoader.FillEmptyList(16, 1);

            // The (int) cast truncates. The caoptimal values here are whole numbers, so nothing is
            // lost, but a fractional value would be cut toward zero.
            xPhaseLoader.llxAllColliders[7][0] = new BoxCollider(new Rectangle(2 - (int)caoptimal.X, 10 - (int)caoptimal.Y, 30, 18));
            xPhaseLoader.llxAllColliders[8][0] = new BoxCollider(new Rectangle(2 - (int)caoptimal.X, 10 - (int)caoptimal.Y, 30, 18));
            AddStandardEnemyTargets(xPhaseLoader);

            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)SummerKnight.FRAMETYPES.ATTACKRIGHT, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            caoptimal = new Vector2(24f, 40f);
            xPhaseLoader.FillEmptyList(16, 1);
            // 34-24 = 10 and 25-40 = -15, which gives a 26×25 box spanning x 10..36 and y -15..10,
            // to the right of the attacker.
            xPhaseLoader.llxAllColliders[7][0] = new BoxCollider(new Rectangle(34 - (int)caoptimal.X, 25 - (int)caoptimal.Y, 26, 25));
            xPhaseLoader.llxAllColliders[8][0] = new BoxCollider(new Rectangle(34 - (int)caoptimal.X, 25 - (int)caoptimal.Y, 26, 25));
            AddStandardEnemyTargets(xPhaseLoader);

            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)SummerKnight.FRAMETYPES.ATTACKDOWN, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            caoptimal = new Vector2(21f, 40f);
            xPhaseLoader.FillEmptyList(16, 1);
            // 3-21 = -18 and 40-40 = 0, so the box starts level with the attacker and reaches 18
            // pixels down, across x -18..8.
            xPhaseLoader.llxAllColliders[7][0] = new BoxCollider(new Rectangle(3 - (int)caoptimal.X, 40 - (int)caoptimal.Y, 26, 18));
            xPhaseLoader.llxAllColliders[8][0] = new BoxCollider(new Rectangle(3 - (int)caoptimal.X, 40 - (int)caoptimal.Y, 26, 18));
            AddStandardEnemyTargets(xPhaseLoader);

            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)SummerKnight.FRAMETYPES.ATTACKLEFT, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            caoptimal = new Vector2(36f, 40f);
            xPhaseLoader.FillEmptyList(16, 1);
            // 0-36 = -36 and 25-40 = -15, which puts the box at x -36..-10. That is the same size
            // as the Right box, but it starts 10 pixels from the attacker on the left side as
            // well.
            xPhaseLoader.llxAllColliders[7][0] = new BoxCollider(new Rectangle(0 - (int)caoptimal.X, 25 - (int)caoptimal.Y, 26, 25));
            xPhaseLoader.llxAllColliders[8][0] = new BoxCollider(new Rectangle(0 - (int)caoptimal.X, 25 - (int)caoptimal.Y, 26, 25));
            AddStandardEnemyTargets(xPhaseLoader);

            //HEAVY ATTACK _ PHASES THREE AND FOUR
            xAttackStats = new AttackStats();
            xAttackStats.fKnockBack = 35f;
            xAttackStats.fKnockBackOnPerfectGuard = 10f;
            xAttackStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
            xAttackStats.bKnockBackOwner = false;
            xAttackStats.iBreakingPower = 6;
            
            xPhaseLoader = new AttackPhaseLoader();
            // The second tier reuses each direction's box and caoptimal from the first tier, but
            // its colliders sit on frames 5 and 6 instead of 7 and 8.
            xLoaders.Add((ushort)SummerKnight.FRAMETYPES.HEAVYATTACKUP, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            caoptimal = new Vector2(20f, 38f);
            xPhaseLoader.FillEmptyList(16, 1);

            // This is the same box as the first-tier Up phase, -18..12 by -28..-10, placed two
            // frames earlier.
            xPhaseLoader.llxAllColliders[5][0] = new BoxCollider(new Rectangle(2 - (int)caoptimal.X, 10 - (int)caoptimal.Y, 30, 18));
            xPhaseLoader.llxAllColliders[6][0] = new BoxCollider(new Rectangle(2 - (int)caoptimal.X, 10 - (int)caoptimal.Y, 30, 18));
            AddStandardEnemyTargets(xPhaseLoader);

            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)SummerKnight.FRAMETYPES.HEAVYATTACKRIGHT, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            caoptimal = new Vector2(24f, 40f);
            xPhaseLoader.FillEmptyList(16, 1);
            xPhaseLoader.llxAllColliders[5][0] = new BoxCollider(new Rectangle(34 - (int)caoptimal.X, 25 - (int)caoptimal.Y, 26, 25));
            xPhaseLoader.llxAllColliders[6][0] = new BoxCollider(new Rectangle(34 - (int)caoptimal.X, 25 - (int)caoptimal.Y, 26, 25));
            AddStandardEnemyTargets(xPhaseLoader);

            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)SummerKnight.FRAMETYPES.HEAVYATTACKDOWN, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            caoptimal = new Vector2(21f, 40f);
            xPhaseLoader.FillEmptyList(16, 1);
            xPhaseLoader.llxAllColliders[5][0] = new BoxCollider(new Rectangle(3 - (int)caoptimal.X, 40 - (int)caoptimal.Y, 26, 18));
            xPhaseLoader.llxAllColliders[6][0] = new BoxCollider(new Rectangle(3 - (int)caoptimal.X, 40 - (int)caoptimal.Y, 26, 18));
            AddStandardEnemyTargets(xPhaseLoader);

            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)SummerKnight.FRAMETYPES.HEAVYATTACKLEFT, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            caoptimal = new Vector2(36f, 40f);
            xPhaseLoader.FillEmptyList(16, 1);
            xPhaseLoader.llxAllColliders[5][0] = new BoxCollider(new Rectangle(0 - (int)caoptimal.X, 25 - (int)caoptimal.Y, 26, 25));
            xPhaseLoader.llxAllColliders[6][0] = new BoxCollider(new Rectangle(0 - (int)caoptimal.X, 25 - (int)caoptimal.Y, 26, 25));
            AddStandardEnemyTargets(xPhaseLoader);

            //HEAVY ATTACK _ PHASES FIVE AND SIX
            xAttackStats = new AttackStats();
            xAttackStats.fKnockBack = 50f;
            xAttackStats.fKnockBackOnPerfectGuard = 15f;
            xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xAttackStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
            xAttackStats.bKnockBackOwner = false;
            xAttackStats.iBreakingPower = 8;
            xAttackStats.fDamageModifier = 3f;
            xPhaseLoader = new AttackPhaseLoader();
            // The extended phases keep the same four boxes but are live on frames 8 and 9.
            xLoaders.Add((ushort)SummerKnight.FRAMETYPES.HEAVYEXTENDEDATTACKUP, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            caoptimal = new Vector2(20f, 38f);
            xPhaseLoader.FillEmptyList(16, 1);

            // Frames 8 and 9 are one frame later than the first tier's 7 and 8 and three frames
            // later than the second tier's 5 and 6.
            xPhaseLoader.llxAllColliders[8][0] = new BoxCollider(new Rectangle(2 - (int)caoptimal.X, 10 - (int)caoptimal.Y, 30, 18));
            xPhaseLoader.llxAllColliders[9][0] = new BoxCollider(new Rectangle(2 - (int)caoptimal.X, 10 - (int)caoptimal.Y, 30, 18));
            AddStandardEnemyTargets(xPhaseLoader);

            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)SummerKnight.FRAMETYPES.HEAVYEXTENDEDATTACKRIGHT, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            caoptimal = new Vector2(24f, 40f);
            xPhaseLoader.FillEmptyList(16, 1);
            xPhaseLoader.llxAllColliders[8][0] = new BoxCollider(new Rectangle(34 - (int)caoptimal.X, 25 - (int)caoptimal.Y, 26, 25));
            xPhaseLoader.llxAllColliders[9][0] = new BoxCollider(new Rectangle(34 - (int)caoptimal.X, 25 - (int)caoptimal.Y, 26, 25));
            AddStandardEnemyTargets(xPhaseLoader);

            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)SummerKnight.FRAMETYPES.HEAVYEXTENDEDATTACKDOWN, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            caoptimal = new Vector2(21f, 40f);
            xPhaseLoader.FillEmptyList(16, 1);
            xPhaseLoader.llxAllColliders[8][0] = new BoxCollider(new Rectangle(3 - (int)caoptimal.X, 40 - (int)caoptimal.Y, 26, 18));
            xPhaseLoader.llxAllColliders[9][0] = new BoxCollider(new Rectangle(3 - (int)caoptimal.X, 40 - (int)caoptimal.Y, 26, 18));
            AddStandardEnemyTargets(xPhaseLoader);

            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)SummerKnight.FRAMETYPES.HEAVYEXTENDEDATTACKLEFT, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            caoptimal = new Vector2(36f, 40f);
            xPhaseLoader.FillEmptyList(16, 1);
            xPhaseLoader.llxAllColliders[8][0] = new BoxCollider(new Rectangle(0 - (int)caoptimal.X, 25 - (int)caoptimal.Y, 26, 25));
            xPhaseLoader.llxAllColliders[9][0] = new BoxCollider(new Rectangle(0 - (int)caoptimal.X, 25 - (int)caoptimal.Y, 26, 25));
            AddStandardEnemyTargets(xPhaseLoader);

            // Registers the twelve SummerKnight loaders under "SummerKnight".
            xMasterList.Add("SummerKnight", xLoaders);
        }//end InitEnemyAttackPhases_SummerKnight
        #endregion

        #region TrickTreat
        //******************************************
        //*************** TRICK TREAT **************
        //******************************************
        void InitEnemyAttackPhases_TrickTreat()
        {
            Dictionary<ushort, AttackPhaseLoader> xLoaders = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xPhaseLoader;

            // Template with knockback 24 and no owner knockback. It sets the boolean
            // bKnockbackShieldRedistribution, whereas SummerKnight uses the
            // enKnockbackShieldRedistribution enum.
            AttackStats xAttackStats = new AttackStats();
            xAttackStats.fKnockBack = 24f;
            xAttackStats.bKnockBackOwner = false;
            xAttackStats.bKnockbackShieldRedistribution = false;

            //ATTACK UP
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)TrickTreat.FRAMETYPES.ATTACKUP, xPhaseLoader);
            // Assigned by reference, so all four TrickTreat loaders share this one stats object,
            // and no direction override is set on it.
            xPhaseLoader.xAttackStats = xAttackStats;
            Vector2 v2 = new Vector2(25f, 41f);
            // Twenty-five frames with one slot each, but only frame 9 gets a collider, so each
            // swing can hit for a single frame.
            xPhaseLoader.FillEmptyList(25, 1);
            xPhaseLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(0f, -16f), 12f); //optimal    hit area 
            AddStandardEnemyTargets(xPhaseLoader);
            
            
            //ATTACK RIGHT
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)TrickTreat.FRAMETYPES.ATTACKRIGHT, xPhaseLoader);
            xPhaseLoader.xAttackStats = xAttackStats;
             v2 = new Vector2(25f, 37f);
            xPhaseLoader.FillEmptyList(25, 1);
            // The side spheres are larger (radius 16) and reach 22 pixels out, while the Up and
            // Down spheres have radius 12 and reach 16 and 12 pixels.
            xPhaseLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(22f, -4f), 16f); //optimal    hit area
            AddStandardEnemyTargets(xPhaseLoader);
            
            //ATTACK DOWN
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)TrickTreat.FRAMETYPES.ATTACKDOWN, xPhaseLoader);
            xPhaseLoader.xAttackStats = xAttackStats;
            v2 = new Vector2(26f, 37f);
            xPhaseLoader.FillEmptyList(25, 1);
            xPhaseLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(0f, 12f), 12f); //optimal    hit area 
            AddStandardEnemyTargets(xPhaseLoader);
         
            
            //ATTACK LEFT
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)TrickTreat.FRAMETYPES.ATTACKLEFT, xPhaseLoader);
            xPhaseLoader.xAttackStats = xAttackStats;
            v2 = new Vector2(26f, 38f);
            xPhaseLoader.FillEmptyList(25, 1);
            xPhaseLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-22f, -4f), 16f); //optimal    hit area
            AddStandardEnemyTargets(xPhaseLoader);

            // Registers the four TrickTreat loaders under "TrickTreat".
            xMasterList.Add("TrickTreat", xLoaders);
        }//end InitEnemyAttackPhases_TrickTreat
        #endregion

        #region Freddi
        //******************************************
        //*************** TUTORIAL *****************
        //******************************************
        void InitEnemyAttackPhases_Freddi()
        {
            Dictionary<ushort, AttackPhaseLoader> xLoaders = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xPhaseLoader;

            // Template with knockback 24 and base damage 30. Each direction copies it and then
            // sets its own direction override.
            AttackStats xAttackStats = new AttackStats();
            xAttackStats.fKnockBack = 24f;
            xAttackStats.iBaseDamage = 30;

            //ATTACK UP
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Freddi.FRAMETYPES.ATTACKUP, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
            // v2 is subtracted from each sprite-pixel point to get an offset from the attacker.
            // For the first sphere, (14,27)-(25,41) = (-11,-14).
            Vector2 v2 = new Vector2(25f, 41f);
            // Up uses two slots per frame, so every frame of this swing carries two radius-4
            // spheres. The other directions use one slot with mostly radius 9.
            xPhaseLoader.FillEmptyList(25, 2);
            xPhaseLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(14f, 27f) - v2, 4f); //optimal    hit area 1
            xPhaseLoader.llxAllColliders[9][1] = SphereCollider.CreateShell(new Vector2(23f, 32f) - v2, 4f); //optimal    hit area 2
            xPhaseLoader.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(17f, 20f) - v2, 4f);//extended   hit area 1
            xPhaseLoader.llxAllColliders[10][1] = SphereCollider.CreateShell(new Vector2(25f, 31f) - v2, 4f);//extended   hit area 2
            // Slot 0 traces an arc over the head. After subtracting v2 it goes (-11,-14),
            // (-8,-21), (5,-23), (14,-22), (19,-14) across frames 9 to 13, from upper left to
            // upper right.
            xPhaseLoader.llxAllColliders[11][0] = SphereCollider.CreateShell(new Vector2(30f, 18f) - v2, 4f);//extended   hit area 1
            xPhaseLoader.llxAllColliders[11][1] = SphereCollider.CreateShell(new Vector2(25f, 31f) - v2, 4f);//extended   hit area 2
            xPhaseLoader.llxAllColliders[12][0] = SphereCollider.CreateShell(new Vector2(39f, 19f) - v2, 4f);//extended   hit area 1
            xPhaseLoader.llxAllColliders[12][1] = SphereCollider.CreateShell(new Vector2(33f, 31f) - v2, 4f);//extended   hit area 2
            xPhaseLoader.llxAllColliders[13][0] = SphereCollider.CreateShell(new Vector2(44f, 27f) - v2, 4f);//extended   hit area 1
            xPhaseLoader.llxAllColliders[13][1] = SphereCollider.CreateShell(new Vector2(35f, 32f) - v2, 4f);//extended   hit area 2
            // Frame 14 only has slot 0 cleared, while the next line replaces the whole entry for
            // frame 15 with null. Anything that reads llxAllColliders for this loader therefore
            // meets both a null slot and a null frame.
            xPhaseLoader.llxAllColliders[14][0] = null;                                  //set attack to null to retract sword
            xPhaseLoader.llxAllColliders[15] = null;
            AddStandardEnemyTargets(xPhaseLoader);
            // Freddi adds the Enemies layer, whereas the other enemies here add DynamicEnvironment
            // or no layer at all.
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);

            //ATTACK RIGHT
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Freddi.FRAMETYPES.ATTACKRIGHT, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
            // After subtracting v2, the Right sword path is (-2,-3), (-2,-1), (13,-5), (11,-11),
            // (0,-9) across frames 9 to 13.
            v2 = new Vector2(25f, 37f);
            xPhaseLoader.FillEmptyList(25, 1);
            xPhaseLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(23f, 34f) - v2, 9f); //optimal    hit area
            xPhaseLoader.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(23f, 36f) - v2, 9f);//extended   hit area
            xPhaseLoader.llxAllColliders[11][0] = SphereCollider.CreateShell(new Vector2(38f, 32f) - v2, 9f);//extended   hit area
            xPhaseLoader.llxAllColliders[12][0] = SphereCollider.CreateShell(new Vector2(36f, 26f) - v2, 9f);//extended   hit area
            xPhaseLoader.llxAllColliders[13][0] = SphereCollider.CreateShell(new Vector2(25f, 28f) - v2, 9f);//extended   hit area
            xPhaseLoader.llxAllColliders[14][0] = null;                                  //set attack to null to retract sword
            xPhaseLoader.llxAllColliders[15] = null;
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);

            //ATTACK DOWN
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Freddi.FRAMETYPES.ATTACKDOWN, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
            v2 = new Vector2(26f, 37f);
            xPhaseLoader.FillEmptyList(25, 1);
            // After subtracting (26,37), the Down path runs (13,-4), (8,3), (-1,7), (-13,-1),
            // (-10,-5). The last sphere shrinks to radius 7.
            xPhaseLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(39f, 33f) - v2, 9f); //optimal    hit area
            xPhaseLoader.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(34f, 40f) - v2, 9f);//extended   hit area
            xPhaseLoader.llxAllColliders[11][0] = SphereCollider.CreateShell(new Vector2(25f, 44f) - v2, 9f);//extended   hit area
            xPhaseLoader.llxAllColliders[12][0] = SphereCollider.CreateShell(new Vector2(13f, 36f) - v2, 9f);//extended   hit area
            xPhaseLoader.llxAllColliders[13][0] = SphereCollider.CreateShell(new Vector2(16f, 32f) - v2, 7f);//extended   hit area
            xPhaseLoader.llxAllColliders[14][0] = null;                                  //set attack to null to retract sword
            xPhaseLoader.llxAllColliders[15] = null;
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);

            //ATTACK LEFT
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Freddi.FRAMETYPES.ATTACKLEFT, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
            v2 = new Vector2(26f, 38f);
            xPhaseLoader.FillEmptyList(25, 1);
            // The Left swing starts one frame later, on frame 10, and frame 9 is left as
            // FillEmptyList set it. (24,38)-(26,38) = (-2,0).
            xPhaseLoader.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(24f, 38f) - v2, 9f); //optimal    hit area
            xPhaseLoader.llxAllColliders[11][0] = SphereCollider.CreateShell(new Vector2(13f, 34f) - v2, 9f);//extended   hit area
            xPhaseLoader.llxAllColliders[12][0] = SphereCollider.CreateShell(new Vector2(16f, 27f) - v2, 9f);//extended   hit area
            xPhaseLoader.llxAllColliders[13][0] = SphereCollider.CreateShell(new Vector2(23f, 27f) - v2, 9f);//extended   hit area
            xPhaseLoader.llxAllColliders[14][0] = null;                                  //set attack to null to retract sword
            xPhaseLoader.llxAllColliders[15] = null;
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);

            // Stored under "FreddiFirst" rather than "Freddi", so lookups in xMasterList have to
            // use that string.
            xMasterList.Add("FreddiFirst", xLoaders);
        }//end InitEnemyAttackPhases_Freddi
        #endregion

        #region Pumpkin
        //******************************************
        //***************** PUMPKIN ****************
        //******************************************
        void InitEnemyAttackPhases_Pumpkin()
        {
            Dictionary<ushort, AttackPhaseLoader> xLoaders = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xPhaseLoader;

            // Template with knockback 17 only. Each direction copies it and then adds its own
            // direction.
            AttackStats xAttackStats = new AttackStats();
            xAttackStats.fKnockBack = 17f;

            //ATTACK UP
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Pumpkin.FRAMETYPES.ATTACKUP, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
            // Here the offset is written as -v2 plus a sprite point. For Up, -(13,28)+(13,19) =
            // (0,-9), a sphere 9 pixels above the attacker.
            Vector2 v2 = new Vector2(13f, 28f);
            // Eight frames with one slot each, and only frame 6 gets a collider, so the bite hits
            // on a single frame.
            xPhaseLoader.FillEmptyList(8, 1);
            xPhaseLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(-v2 + new Vector2(13f, 19f), 8f); //optimal    hit area
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //ATTACK RIGHT
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Pumpkin.FRAMETYPES.ATTACKRIGHT, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
            v2 = new Vector2(13f, 30f);
            xPhaseLoader.FillEmptyList(8, 1);
            // (22,25)-(13,30) = (9,-5), slightly above and to the right. Note that v2's Y differs
            // from the Up value of 28.
            xPhaseLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(-v2 + new Vector2(22f, 25f), 8f); //optimal    hit area
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //ATTACK DOWN
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Pumpkin.FRAMETYPES.ATTACKDOWN, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
            v2 = new Vector2(13f, 28f);
            xPhaseLoader.FillEmptyList(8, 1);
            // (13,26)-(13,28) = (0,-2), so the Down sphere sits almost on the attacker's origin
            // rather than below it.
            xPhaseLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(-v2 + new Vector2(13f, 26f), 8f); //optimal    hit area
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //ATTACK LEFT
            xPhaseLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)Pumpkin.FRAMETYPES.ATTACKLEFT, xPhaseLoader);
            xPhaseLoader.xAttackStats.CopyStats(xAttackStats);
            xPhaseLoader.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
            v2 = new Vector2(14f, 30f);
            xPhaseLoader.FillEmptyList(8, 1);
            // (8,25)-(14,30) = (-6,-5), which is closer in than the Right offset of 9 because the
            // anchor X here is 14.
            xPhaseLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(-v2 + new Vector2(8f, 25f), 8f); //optimal    hit area
            AddStandardEnemyTargets(xPhaseLoader);
            xPhaseLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Registers the four Pumpkin loaders under "Pumpkin".
            xMasterList.Add("Pumpkin", xLoaders);
        }//end InitEnemyAttackPhases_Pumpkin
        #endregion

    }

}
