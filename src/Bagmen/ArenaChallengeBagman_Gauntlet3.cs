/*
 * Runs an arena gauntlet on the server as a staged state machine built on ArenaChallengeBagman.
 * OnAdd sets up the door effects and colliders. It also creates Autumn, Summer, Vilya, Teddy and
 * Freddy off-screen with their behaviours switched off, scales them and preloads the wave enemy
 * types. Each Update adds challenge time, lands pending teleport spawns, prunes defeated or
 * out-of-field enemies and then runs the branch for iEncounterStage; iCounter times events inside
 * a stage and is reset to 0 whenever the stage changes. Waves are drawn from lxSpawnQueue through
 * the SpawnEnemy overloads, which either add an enemy at once or queue an FFSpawn behind a
 * teleport effect, and events that peers must mirror go through OnInstruction together with
 * SendNetworkInstruction under the same ID.
 */
namespace Bagmen
{
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;
using Behaviours;

    /// <summary>
    /// The door effect fields, door colliders, OpenXDoor/CloseXDoor methods, SendNetworkInstruction
    /// and the base Update all come from the base class. This class only decides when to call them
    /// and keeps all of the gauntlet's own state.
    /// </summary>
    public class ArenaChallengeBagman_Gauntlet3 : ArenaChallengeBagman
    {
        /// <summary>
        /// Per-stage timer. It is incremented once at the top of every server Update past the early
        /// returns. Stages 1, 3, 5, 7 and 9 increment it a second time, so it only takes even
        /// values there and a threshold such as 60 is reached after 30 updates.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Counts spawns for the teleport alternation in SpawnEnemy (taken modulo
        /// iSpawnEveryXAsFF). It is reset to 0 when stages 2, 4, 6 and 8 begin.
        /// </summary>
        public int iMonstersSpawned;
        /// <summary>
        /// Pending teleports are counted here, so the wave caps and the "arena is empty" checks
        /// can't pass during the 38 updates between a teleport effect and the enemy it produces.
        /// </summary>
        public int ActiveEnemies { get { return this.lxEnemies.Count + this.lxFFSpawn.Count; } }
        public ScreenFade xScreenFade;
        /// <summary>
        /// Enemies the gauntlet tracks. Update removes an entry once it is bDefeated, so Contains
        /// checks on the bosses work as "still alive" tests in stages 3 and 9.
        /// </summary>
        public List<Enemy> lxEnemies = new List<Enemy>();
        /// <summary>
        /// Teleport spawns that are waiting to land; Update advances each one and spawns and
        /// removes it on its 38th tick.
        /// </summary>
        public List<FFSpawn> lxFFSpawn = new List<FFSpawn>();

        /// <summary>
        /// 0 through 10 select Update branches, and stage 10 is final because nothing advances it.
        /// A negative value stops all server-side processing. 16, set by instruction 10, matches no
        /// branch but still lets the shared per-update work run.
        /// </summary>
        public int iEncounterStage;

        /// <summary>
        /// Set once both Fae are defeated, so the doors are closed only on that first update and
        /// later updates fall through to the end-of-stage check.
        /// </summary>
        public bool bSummerAutumnDefeated;
        /// <summary>
        /// When above 0, every spawn that arrives while iMonstersSpawned is a multiple of this
        /// value teleports in. Stage 0 sets it to 2 and the end of stage 1 sets it back to 0.
        /// </summary>
        public int iSpawnEveryXAsFF;

        /// <summary>
        /// Created dormant in OnAdd and brought into play by instruction 11; their AIs reference
        /// each other.
        /// </summary>
        public Enemy xSummer, xAutumn;
        /// <summary>
        /// Created dormant in OnAdd and brought into play together by instruction 12.
        /// </summary>
        public Enemy xTeddy, xFreddy, xVilya;

        /// <summary>
        /// Door origins for the left, top and right gates. Bosses are placed on them, and door
        /// spawns start from them before walking to a target inside the arena.
        /// </summary>
        public Vector2 v2SpawnLeft = new Vector2(279.0f, 329.0f), v2SpawnTop = new Vector2(515.0f, 234.0f), v2SpawnRight = new Vector2(751.0f, 322.0f);

        public List<SortedAnimated> lxConfettiLol = new List<SortedAnimated>();

        /// <summary>
        /// The fixed seed makes the spawn offsets and random flower spots follow the same sequence
        /// for every new instance, provided the calls happen in the same order.
        /// </summary>
        public Random knark = new Random(100);

        /// <summary>
        /// Stages replace this with a freshly built list. Entries are taken from index 0 and
        /// removed, and an empty list is what ends the spawning phase of stages 0, 4 and 6.
        /// </summary>
        public List<OpenGatesAtEnemyClear.GauntletSpawn> lxSpawnQueue = new List<OpenGatesAtEnemyClear.GauntletSpawn>(); //FIFO (Kind of)
        /// <summary>
        /// Follow-up wave lists. When the active queue runs dry in stage 4 or 6, the next one is
        /// moved into lxSpawnQueue. Stage 6 adds its second wave here.
        /// </summary>
        public List<List<OpenGatesAtEnemyClear.GauntletSpawn>> lxSpawnQueueQueue = new List<List<OpenGatesAtEnemyClear.GauntletSpawn>>();

        /// <summary>
        /// The two red beetles made by instruction 14. They are not in lxEnemies, so they never
        /// count toward ActiveEnemies or block a stage from ending, and instruction 15 kills them.
        /// </summary>
        public List<Enemy> lxRedSpinsects = new List<Enemy>();

        /// <summary>
        /// Cached game reference used by the main SpawnEnemy overload; the rest of the class reads
        /// Program.game directly.
        /// </summary>
        Game1 master;

        /// <summary>
        /// Captures Program.game at construction time, so the game must already exist when the
        /// challenge is created.
        /// </summary>
        public ArenaChallengeBagman_Gauntlet3()
            : base()
        {
            this.master = Program.game;
        }

        /// <summary>
        /// One-time setup. Everything here is built before any stage runs, so Update and
        /// OnInstruction can dereference the boss fields and the door fields without null checks.
        /// </summary>
        public override void OnAdd()
        {
            Game1 m = Program.game;

            //Doors
            {
                // Each door has its SortedAnimated effect created here and stored in the inherited
                // door fields.
                this.rcLeftDoor1 = m._EffectMaster_AddEffect(new SortedAnimated(new Vector2(283.0f, 322.0f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                this.rcLeftDoor2 = m._EffectMaster_AddEffect(new SortedAnimated(new Vector2(283.0f, 322.0f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                this.rcRightDoor1 = m._EffectMaster_AddEffect(new SortedAnimated(new Vector2(750.0f, 322.0f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                this.rcRightDoor2 = m._EffectMaster_AddEffect(new SortedAnimated(new Vector2(750.0f, 322.0f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                this.rcTopDoor = m._EffectMaster_AddEffect(new SortedAnimated(new Vector2(516.0f, 243.0f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_TopDoor, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                
                // Only the closed middle collider starts active. All seven are registered with the
                // collision master anyway, so later changes to bIsActive apply to colliders it
                // already holds.
                this.colLeft1.bIsActive = false;
                this.colLeft2.bIsActive = false;
                this.colMid1.bIsActive = false;
                this.colMid2.bIsActive = false;
                this.colMidClosed.bIsActive = true;
                this.colRight1.bIsActive = false;
                this.colRight2.bIsActive = false;

                m.xCollisionMaster.RegisterStaticCollider(this.colLeft1);
                m.xCollisionMaster.RegisterStaticCollider(this.colLeft2);
                m.xCollisionMaster.RegisterStaticCollider(this.colMid1);
                m.xCollisionMaster.RegisterStaticCollider(this.colMid2);
                m.xCollisionMaster.RegisterStaticCollider(this.colMidClosed);
                m.xCollisionMaster.RegisterStaticCollider(this.colRight1);
                m.xCollisionMaster.RegisterStaticCollider(this.colRight2);
            }

            //Autumn, summer:
            {
                // Spawned at negative coordinates with behaviour off. They are not yet in
                // lxEnemies, so Update's out-of-field kill can't touch them until instruction 11
                // moves them in and adds them.
                this.xAutumn = SoG.Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.AutumnFae, new Vector2(-100.0f, -100.0f), 1, 0.0f, false, Enemy.SpawnEffectType.Normal);
                this.xSummer = SoG.Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SummerFae, new Vector2(-200.0f, -100.0f), 1, 0.0f, false, Enemy.SpawnEffectType.Normal);

                // Switched off so they stay idle off-screen; instruction 11 sets bActive back to
                // true.
                this.xAutumn.xBehaviour.bActive = false;
                this.xSummer.xBehaviour.bActive = false;

                (this.xSummer.xBehaviour as SummerFaeAI).xAutumn = this.xAutumn.xBehaviour as AutumnFaeAI;
                (this.xSummer.xBehaviour as SummerFaeAI).v2Origin = new Vector2(515.0f, 429.0f);
                (this.xSummer.xBehaviour as SummerFaeAI).bScaleAttacks = true;

                // Each Fae gets a regular HP bar registered as a GUI render component and shows
                // its name when hit; the names come from the "Enemies" text library.
                this.xSummer.bDisplayNameOnHit = true;
                this.xSummer.rcRegularHPRenderComponent = new RegularEnemyHPRenderComponent(this.xSummer);
                SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent(this.xSummer.rcRegularHPRenderComponent);

                (this.xAutumn.xBehaviour as AutumnFaeAI).xSummer = this.xSummer.xBehaviour as SummerFaeAI;
                (this.xAutumn.xBehaviour as AutumnFaeAI).v2Origin = new Vector2(515.0f, 429.0f);
                (this.xAutumn.xBehaviour as AutumnFaeAI).bUntargetableInBlow = false;

                this.xAutumn.bDisplayNameOnHit = true;
                this.xAutumn.rcRegularHPRenderComponent = new RegularEnemyHPRenderComponent(this.xAutumn);
                SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent(this.xAutumn.rcRegularHPRenderComponent);

                // The displayed names are overridden with library text, which replaces the type's
                // default name.
                this.xAutumn.sOverrideName = CAS.GetLibraryText("Enemies", "Autumn_Name");
                this.xSummer.sOverrideName = CAS.GetLibraryText("Enemies", "Summer_Name");
            }

            //Teddyz
            {
                // Vilya is parked off-screen and idle like the Fae, drops nothing and has its name
                // display on hit turned off.
                Enemy xToDup = SoG.Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Vilya, new Vector2(-500.0f, -100.0f), 1, 0.0f, false, Enemy.SpawnEffectType.Normal);
                xToDup.xBehaviour.bActive = false;
                xToDup.bDropsAnyLoot = false;
                xToDup.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
                xToDup.bDisplayNameOnHit = false;

                // Made elite before the 1.6× speed boost. fOriginalMoveSpeed is then read from the
                // boosted value, so the behaviour's stored speed includes the boost.
                Program.game._Enemy_MakeElite(xToDup);
                xToDup.xBaseStats.fBaseMoveSpeed *= 1.6f;

                (xToDup.xBehaviour as VilyaTheFirst).fOriginalMoveSpeed = xToDup.xBaseStats.fBaseMoveSpeed;

                this.xVilya = xToDup;

                // Teddy's behaviour is replaced with a TediBrawler before bActive is cleared, so
                // the inactive flag lands on the new behaviour and not on the one the spawn
                // created.
                xToDup = SoG.Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Teddy, new Vector2(-500.0f, -200.0f), 1, 0.0f, false, Enemy.SpawnEffectType.Normal);
                xToDup.xBehaviour = new TediBrawler(xToDup);
                xToDup.xBaseStats.iBaseATK = 6;
                xToDup.xBehaviour.bActive = false;
                xToDup.xBaseStats.fBaseMoveSpeed = 1.2f;
                xToDup.xRenderComponent.SwitchAnimation(6);

                xToDup.bDropsAnyLoot = true;

                Program.game._Enemy_MakeElite(xToDup);
                // Copies Vilya's max HP after Vilya was made elite but before any ScaleEnemy call,
                // so Teddy, Freddy and Vilya start scaling from the same base.
                xToDup.xBaseStats.iBaseMaxHP = this.xVilya.xBaseStats.iBaseMaxHP;

                this.xTeddy = xToDup;

                // Freddy is set up exactly like Teddy: brawler behaviour, ATK 6, speed 1.2, elite,
                // and Vilya's max HP.
                xToDup = SoG.Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Freddy, new Vector2(-500.0f, -300.0f), 1, 0.0f, false, Enemy.SpawnEffectType.Normal);
                xToDup.xBehaviour = new TediBrawler(xToDup);
                xToDup.xBaseStats.iBaseATK = 6;
                xToDup.xBehaviour.bActive = false;
                xToDup.xBaseStats.fBaseMoveSpeed = 1.2f;
                xToDup.xRenderComponent.SwitchAnimation(6);

                xToDup.bDropsAnyLoot = true;

                Program.game._Enemy_MakeElite(xToDup);
                xToDup.xBaseStats.iBaseMaxHP = this.xVilya.xBaseStats.iBaseMaxHP;

                this.xFreddy = xToDup;
            }

            //Fixing teddyz.
            {
                // The player level is capped at 30 and averaged with 12. For example, level 20
                // gives (12+20)/2 = 16 and level 45 gives (12+30)/2 = 21; integer division drops
                // the half.
                int iMaxLevel = 30;
                int iSetting = ((12 + Math.Min(m.xGameSessionData.xMainCharacter.xViewStats.iLevel, iMaxLevel)) / 2);

                // All five story enemies get the same setting, so their relative strength is fixed
                // by their own stats, elite status and the HP copy above.
                BossRefightBagman.ScaleEnemy(this.xAutumn, 1, iSetting);
                BossRefightBagman.ScaleEnemy(this.xSummer, 1, iSetting);
                BossRefightBagman.ScaleEnemy(this.xVilya, 1, iSetting);
                BossRefightBagman.ScaleEnemy(this.xFreddy, 1, iSetting);
                BossRefightBagman.ScaleEnemy(this.xTeddy, 1, iSetting);
            }

            //Preloading MtBloom monsters.
            {
                // The returned instances are discarded; the calls are made only for their side
                // effects before the waves need these types.
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.MtBloom_Larva, CAS.CurrentRegion);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.MtBloom_FireShroom, CAS.CurrentRegion);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.MtBloom_Shroom, CAS.CurrentRegion);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, CAS.CurrentRegion);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, CAS.CurrentRegion);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed, CAS.CurrentRegion);

                //Arena monsters.
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, CAS.CurrentRegion);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.SeasonKnight_Summer, CAS.CurrentRegion);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.SeasonKnight_Winter, CAS.CurrentRegion);

                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.SeasonMage_Autumn, CAS.CurrentRegion);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.SeasonMage_Summer, CAS.CurrentRegion);
                EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.SeasonMage_Winter, CAS.CurrentRegion);
            }
        }

        /// <summary>
        /// Per-frame driver. The challenge timer runs on every role, the rest is server-only, and
        /// the stage branches depend on the shared bookkeeping done at the top of the method.
        /// </summary>
        public override void Update()
        {
            // Time accrues only outside cutscenes, so the final cutscene loaded in stage 10 does
            // not add to the challenge time.
            if (!Program.game.xCutsceneMaster.bInCutscene)
            {
                Program.game.xChallengeData.AddTime(1);
            }

            //This challenge is purely server right now. Sound is complicated enough.
            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            // A negative stage freezes everything after the timer, including pending teleports and
            // base.Update.
            if (this.iEncounterStage < 0)
            {
                return;
            }

            //Updating FFSpawns
            {
                // Pending teleports land on their 38th update. The spawn is passed in with
                // bFromFFSpawn true, so it places the enemy directly and cannot queue a second
                // teleport.
                for (int i = 0; i < this.lxFFSpawn.Count; ++i)
                {
                    this.lxFFSpawn[i].iCounter++;

                    if (this.lxFFSpawn[i].iCounter == 38)
                    {
                        this.SpawnEnemy(this.lxFFSpawn[i].xToSpawn, this.lxFFSpawn[i].v2SpawnPlace);
                        // Removing while iterating forward, so the index is stepped back to avoid
                        // skipping the next entry.
                        this.lxFFSpawn.RemoveAt(i--);
                    }
                }
            }

            // This shared increment runs for every stage, before the stage branch.
            this.iCounter++;

            // Defeated enemies are dropped. Any other tracked enemy whose position lies outside x
            // 190–841, y 214–702 gets 9999 damage and is dropped on a later update, once it
            // reports bDefeated.
            for (int i = 0; i < this.lxEnemies.Count; ++i)
            {
                if (this.lxEnemies[i].bDefeated)
                    this.lxEnemies.RemoveAt(i--);
                //Despawining enemies outside of the field.
                else if (!new Rectangle(190, 214, 652, 489).Contains(Utility.Vector2ToPoint(this.lxEnemies[i].xTransform.v2Pos)))
                    Program.game._Enemy_TakeArbitraryDamage(this.lxEnemies[i], 9999);
            }

            if (this.iEncounterStage == 0)
            {
                // The early return covers counters 1–79. It also keeps the initially empty
                // lxSpawnQueue from ending stage 0 before the wave is built, and base.Update is
                // skipped during these updates.
                if (this.iCounter < 80)
                {
                    return;
                }
                else if (this.iCounter == 80)
                {
                    //Write spawning.
                    this.iSpawnEveryXAsFF = 2;

                    {
                        // The wave is 19 entries for one player. More than 1 player adds 5, more
                        // than 2 adds another 5 (appended after the "more than 3" block) and more
                        // than 3 adds 5 more, giving 24, 29 and 34.
                        this.lxSpawnQueue = new List<OpenGatesAtEnemyClear.GauntletSpawn>();

                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Summer, true));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Winter, false));

                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Autumn, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Summer, true));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Winter, false));

                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, true));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, true));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Autumn, true));

                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Winter, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Autumn, false));

                        if (CAS.NumberOfPlayers > 1)
                        {
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Summer, true));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Winter, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, true));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, true));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Autumn, true));
                        }

                        if (CAS.NumberOfPlayers > 3)
                        {
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Summer, true));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Winter, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Autumn, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Summer, true));
                        }

                        if (CAS.NumberOfPlayers > 2)
                        {
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Winter, true));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Winter, true));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Autumn, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Summer, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, false));
                        }

                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Summer, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Winter, true));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Winter, true));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Winter, true));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Autumn, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Summer, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Summer, false));
                    }

                    // All three gates open for the first wave, and a rotated box collider is
                    // registered near the left gate.
                    this.OpenLeftDoor();
                    this.OpenRightDoor();
                    this.OpenTopDoor();
                    
                    SoG.Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(247, 302, 56, 23), MathHelper.ToRadians(-44.0f)));
                }

                // Spawns come in 120-update cycles: left then right when counter % 120 == 0, right
                // then left 20 updates later, and the top gate 40 updates later. For example, 120,
                // 140, 160, then 240, 260, 280.
                int iSpacing = 120;
                // The cap is 4 + 2 × players, 6 for one player, and includes pending teleports. It
                // is checked once per group, so both spawns of a pair go out whenever the count
                // was below the cap before the first.
                if (this.ActiveEnemies < 4 + CAS.NumberOfPlayers * 2 && this.lxSpawnQueue.Count > 0 && this.iCounter % iSpacing == 0)
                {
                    this.SpawnEnemyFromQueueIfPossible(0);
                    this.SpawnEnemyFromQueueIfPossible(2);
                }
                if (this.ActiveEnemies < 4 + CAS.NumberOfPlayers * 2 && this.lxSpawnQueue.Count > 0 && (this.iCounter - 20) % iSpacing == 0)
                {
                    this.SpawnEnemyFromQueueIfPossible(2);
                    this.SpawnEnemyFromQueueIfPossible(0);
                }
                if (this.ActiveEnemies < 4 + CAS.NumberOfPlayers * 2 && this.lxSpawnQueue.Count > 0 && (this.iCounter - 40) % iSpacing == 0)
                {
                    this.SpawnEnemyFromQueueIfPossible(1);
                }

                // The stage ends when the queue is empty, even if enemies are still alive; stage 1
                // waits for them.
                if (this.lxSpawnQueue.Count == 0)
                {
                    this.iEncounterStage = 1;
                    this.iCounter = 0;
                }
            }
            else if (this.iEncounterStage == 1)
            {
                // Second increment, so the counter advances by two per update in this stage.
                this.iCounter++;

                // At 60 the gates close. From 120 on, the stage waits until no tracked or pending
                // enemy remains.
                if (this.iCounter == 60)
                {
                    this.CloseRightDoor();
                    this.CloseTopDoor();
                    this.CloseLeftDoor();
                }
                else if (this.iCounter >= 120 && this.ActiveEnemies == 0)
                {
                    // Gates reopen for the Fae entrance, and the spawn count and teleport
                    // alternation are reset. From here on only Guardian and RiftCrystal types
                    // teleport.
                    this.OpenLeftDoor();
                    this.OpenRightDoor();
                    this.OpenTopDoor();

                    //Moving on.
                    this.iEncounterStage = 2;
                    this.iCounter = 0;
                    this.iMonstersSpawned = 0;
                    this.iSpawnEveryXAsFF = 0;
                }
            }
            else if (this.iEncounterStage == 2)
            {
                // Instruction 11 runs locally and is also sent to peers, so every machine
                // activates and reveals the Fae on the same update.
                if (this.iCounter == 60)
                {
                    this.OnInstruction(11);
                    this.SendNetworkInstruction(11);
                }

                // Each knight starts at a side gate and walks to a point near that gate,
                // randomised by x −20…+19 and y −30…+29 because Next(40) and Next(60) return 0–39
                // and 0–59.
                if (this.iCounter == 150)
                {
                    //Adding a stream of monsters
                    this.SpawnEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Summer, this.v2SpawnLeft, new Vector2(351.0f, 341.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60)), false, false);
                    this.SpawnEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Summer, this.v2SpawnRight, new Vector2(674.0f, 347.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60)), false, false);
                }
                if (this.iCounter == 260)
                {
                    this.SpawnEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, this.v2SpawnLeft, new Vector2(351.0f, 341.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60)), false, false);
                    this.SpawnEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Winter, this.v2SpawnRight, new Vector2(674.0f, 347.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60)), false, false);
                }
                if (this.iCounter == 370)
                {
                    this.SpawnEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Summer, this.v2SpawnLeft, new Vector2(351.0f, 341.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60)), false, false);
                    this.SpawnEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Summer, this.v2SpawnRight, new Vector2(674.0f, 347.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60)), false, false);
                }

                // After the three fixed pairs at 150, 260 and 370, stage 3 begins regardless of
                // how many knights are still alive.
                if (this.iCounter == 400)
                {
                    this.iEncounterStage = 3;
                    this.iCounter = 0;
                }
            }
            //During this, there are infinite waves of enemies, which ends when the Fae are killed. Then you go to stage 4.
            else if (this.iEncounterStage == 3)
            {
                // Waves come every 700 counter units. With the double increment that is every 350
                // updates.
                int iSpacing = 700;

                this.iCounter++;
                
                // The update where the counter equals 60 does nothing at all in this stage.
                if (this.iCounter != 60)
                {
                    //Spawning enemies while the fae are alive.
                    if ((this.lxEnemies.Contains(this.xAutumn) || this.lxEnemies.Contains(this.xSummer)))
                    {
                        // Spawns happen when the counter reaches 350, 1050, 1750 and so on, and
                        // counter / 700 rotates the type. For example, 350 → 0 (Autumn and Winter
                        // knights), 1050 → 1 (two Summer knights), 1750 → 2 (Guardians), 2450 → 0
                        // again.
                        if (this.iCounter % iSpacing == iSpacing / 2)
                        {
                            int iEnemyType = (this.iCounter / iSpacing) % 3;
                            // This cap counts only lxEnemies and leaves pending teleports out,
                            // unlike ActiveEnemies.
                            if (this.lxEnemies.Count < 4 + CAS.NumberOfPlayers * 2)
                            {
                                //Weeker ones
                                if (iEnemyType == 0)
                                {
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, this.v2SpawnLeft, new Vector2(351.0f, 341.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60)), false, false);
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Winter, this.v2SpawnRight, new Vector2(674.0f, 347.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60)), false, false);
                                }
                                //Normals
                                else if (iEnemyType == 1)
                                {
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Summer, this.v2SpawnLeft, new Vector2(351.0f, 341.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60)), false, false);
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Summer, this.v2SpawnRight, new Vector2(674.0f, 347.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60)), false, false);
                                }
                                //Bad ones!
                                else if (iEnemyType == 2)
                                {
                                    // Guardians take the teleport path in SpawnEnemy even though
                                    // the alternation is off, so they appear at their targets 38
                                    // updates later.
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.Guardian, this.v2SpawnLeft, new Vector2(351.0f, 341.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60)), false, false);
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.Guardian, this.v2SpawnRight, new Vector2(674.0f, 347.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60)), false, false);
                                }
                            }
                        }
                    }
                    //End of hell.
                    else
                    {
                        // Both Fae are defeated, so no more waves spawn. The gates are closed once
                        // and the leftover wave enemies must still be cleared.
                        if (!this.bSummerAutumnDefeated && this.xAutumn.bDefeated && this.xSummer.bDefeated)
                        {
                            this.bSummerAutumnDefeated = true;

                            this.CloseRightDoor();
                            this.CloseTopDoor();
                            this.CloseLeftDoor();
                        }
                        else if (this.iCounter >= 120 && this.ActiveEnemies == 0)
                        {
                            // Reached only once tracked and pending enemies are all gone and the
                            // counter is at least 120.
                            this.iEncounterStage = 4;
                            this.iCounter = 0;
                            this.iMonstersSpawned = 0;
                        }
                    }
                }
            }
            //This one stays for a while.
            else if (this.iEncounterStage == 4)
            {
                // The gates reopen at 60, and the poison flowers are placed on that same update.
                if (this.iCounter == 60)
                {
                    this.OpenTopDoor();
                    this.OpenLeftDoor();
                    this.OpenRightDoor();
                }

                //Spawning a bunch of flowz! Instant.
                if (this.iCounter == 60)
                {
                    // 4 + 4 × players flowers: 8 for one player and 20 for four, which uses the
                    // whole 20-entry list below in order.
                    int iMax = 4 + CAS.NumberOfPlayers * 4;

                    List<Vector2> lv2Places = new List<Vector2>() { new Vector2(432.0f, 489.0f),
                        new Vector2(439.0f, 339.0f),
                        new Vector2(584.0f, 347.0f),
                        new Vector2(586.0f, 499.0f),
                        new Vector2(354.0f, 424.0f),
                        new Vector2(641.0f, 429.0f),
                        new Vector2(514.0f, 296.0f),
                        new Vector2(508.0f, 575.0f),
                        new Vector2(409.0f, 308.0f),
                        new Vector2(634.0f, 322.0f),
                        new Vector2(479.0f, 391.0f),
                        new Vector2(557.0f, 463.0f),
                        new Vector2(769.0f, 375.0f),
                        new Vector2(263.0f, 370.0f),
                        new Vector2(565.0f, 280.0f),
                        new Vector2(470.0f, 466.0f),
                        new Vector2(553.0f, 393.0f),
                        new Vector2(461.0f, 574.0f),
                        new Vector2(559.0f, 574.0f),
                        new Vector2(466.0f, 280.0f)
                    };

                    for (int i = 0; i < iMax; ++i)
                    {
                        // Position and target are the same, so the flower appears in place. The
                        // teleport alternation is off since stage 1, so each flower is added
                        // immediately.
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, lv2Places[i], lv2Places[i], false, false);
                    }
                }

                // The stage's queue is built at 120, after the flowers, and the spawn checks below
                // already run on this update.
                if (this.iCounter == 120)
                {
                    //Side that has flowerz.

                    this.lxSpawnQueue = new List<OpenGatesAtEnemyClear.GauntletSpawn>();

                    //Main
                    {
                        // The base wave is 7 entries; each player beyond the first adds 3, giving
                        // 10, 13 and 16.
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva, false));

                        if (CAS.NumberOfPlayers > 1)
                        {
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                        }
                        if (CAS.NumberOfPlayers > 2)
                        {
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                        }
                        if (CAS.NumberOfPlayers > 3)
                        {
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));
                        }
                    }
                }

                // The interval shrinks with each connected player: 220 for one player and 190 for
                // four. The same three-step left/right, right/left, top pattern as stage 0 is
                // used.
                int iSpacing = 230 - 10 * Program.game.dixPlayers.Count;

                //Spawning side that does not have the flowerz.
                if (this.lxSpawnQueue.Count > 0)
                {
                    // Flowers are counted so they can be excluded from the cap below; the field of
                    // flowers never blocks the walking waves.
                    int iFlowerz = 0;
                    foreach (Enemy xEnemy in this.lxEnemies)
                    {
                        if (xEnemy.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
                        {
                            iFlowerz++;
                        }
                    }

                    // Non-flower cap of 5 + 2 × players, 7 for one player, with pending teleports
                    // included through ActiveEnemies.
                    if (this.ActiveEnemies - iFlowerz < 5 + CAS.NumberOfPlayers * 2)
                    {
                        if (this.iCounter % iSpacing == 0)
                        {
                            this.SpawnEnemyFromQueueIfPossible(0);
                            this.SpawnEnemyFromQueueIfPossible(2);
                        }
                        if ((this.iCounter - 20) % iSpacing == 0)
                        {
                            this.SpawnEnemyFromQueueIfPossible(2);
                            this.SpawnEnemyFromQueueIfPossible(0);
                        }
                        if ((this.iCounter - 40) % iSpacing == 0)
                        {
                            this.SpawnEnemyFromQueueIfPossible(1);
                        }
                    }
                }
                else if (this.iCounter > 120)
                {
                    // The "greater than 120" guard stops the queue left empty by stage 0 from
                    // ending this stage before its own queue is built at 120.
                    if (this.lxSpawnQueueQueue.Count == 0)
                    {
                        this.iEncounterStage = 5;
                        this.iCounter = 0;
                    }
                    else
                    {
                        // A waiting follow-up list becomes the active queue at once, without
                        // waiting for the arena to clear.
                        this.lxSpawnQueue = this.lxSpawnQueueQueue[0];
                        this.lxSpawnQueueQueue.RemoveAt(0);
                    }
                }
            }
            else if (this.iEncounterStage == 5)
            {
                // Second increment again. The gates close at 60, and from 120 the stage waits for
                // every enemy, flowers included, to be gone.
                this.iCounter++;

                if (this.iCounter == 60)
                {
                    this.CloseRightDoor();
                    this.CloseTopDoor();
                    this.CloseLeftDoor();
                }
                else if (this.iCounter >= 120 && this.ActiveEnemies == 0)
                {
                    // Unlike stage 1, this transition keeps iSpawnEveryXAsFF unchanged.
                    this.OpenLeftDoor();
                    this.OpenRightDoor();
                    this.OpenTopDoor();

                    //Moving on.
                    this.iEncounterStage = 6;
                    this.iCounter = 0;
                    this.iMonstersSpawned = 0;
                }
            }
            else if (this.iEncounterStage == 6)
            {
                // Instruction 14 runs here and on peers, so each machine creates its own pair of
                // red beetles.
                if (this.iCounter == 40)
                {
                    this.OnInstruction(14);
                    this.SendNetworkInstruction(14);
                }

                // Two queues are built. The active one has 4 entries (6, 8 and 10 with more
                // players), and a second of 10 (13, 16 and 18) waits in lxSpawnQueueQueue.
                if (this.iCounter == 90)
                {
                    this.lxSpawnQueue = new List<OpenGatesAtEnemyClear.GauntletSpawn>();

                    //Main
                    {
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                        this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva, false));

                        if (CAS.NumberOfPlayers > 1)
                        {
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                        }
                        if (CAS.NumberOfPlayers > 2)
                        {
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                        }
                        if (CAS.NumberOfPlayers > 3)
                        {
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva, false));
                            this.lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, false));
                        }
                    }

                    //Side that does not have the flowerz.
                    {
                        // This wave is queued for later and becomes active only after the first
                        // wave is used up and the arena is empty.
                        List<OpenGatesAtEnemyClear.GauntletSpawn> lxSpawnQueue2 = new List<OpenGatesAtEnemyClear.GauntletSpawn>();

                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, false));
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva, false));
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom, false));

                        if (CAS.NumberOfPlayers > 1)
                        {
                            lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                            lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                            lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                        }
                        if (CAS.NumberOfPlayers > 2)
                        {
                            lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva, false));
                            lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                            lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom, false));
                        }
                        if (CAS.NumberOfPlayers > 3)
                        {
                            lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva, false));
                            lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, false));
                        }

                        this.lxSpawnQueueQueue.Add(lxSpawnQueue2);
                    }
                }

                // Same interval formula as stage 4, but this stage has no active-enemy cap, so
                // every queued entry spawns on schedule.
                int iSpacing = 230 - 10 * Program.game.dixPlayers.Count;
                //Spawning side that does not have the flowerz.
                if (this.lxSpawnQueue.Count > 0)
                {
                    if (this.iCounter % iSpacing == 0)
                    {
                        this.SpawnEnemyFromQueueIfPossible(0);
                        this.SpawnEnemyFromQueueIfPossible(2);
                    }
                    if ((this.iCounter - 20) % iSpacing == 0)
                    {
                        this.SpawnEnemyFromQueueIfPossible(2);
                        this.SpawnEnemyFromQueueIfPossible(0);
                    }
                    if ((this.iCounter - 40) % iSpacing == 0)
                    {
                        this.SpawnEnemyFromQueueIfPossible(1);
                    }
                }
                else if (this.iCounter > 120 && this.lxSpawnQueue.Count == 0)
                {
                    // A follow-up wave is loaded only when nothing tracked or pending is left. The
                    // stage cannot advance while players keep enemies alive.
                    if (this.lxSpawnQueueQueue.Count > 0)
                    {
                        //So wave tixs trip if someone keeps pulling.
                        if (this.ActiveEnemies == 0)
                        {
                            this.lxSpawnQueue = this.lxSpawnQueueQueue[0];
                            this.lxSpawnQueueQueue.RemoveAt(0);
                        }
                    }
                    else
                    {
                        // No waves remain and the queue is empty, so stage 7 takes over; it waits
                        // for the remaining enemies to be cleared.
                        this.iEncounterStage = 7;
                        this.iCounter = 0;
                    }
                }
            }
            else if (this.iEncounterStage == 7)
            {
                // Second increment. The gates close at 60, and from 120 the stage waits for an
                // empty arena before opening them for the final fight.
                this.iCounter++;
                
                if (this.iCounter == 60)
                {
                    this.CloseRightDoor();
                    this.CloseTopDoor();
                    this.CloseLeftDoor();
                }
                else if (this.iCounter >= 120 && this.ActiveEnemies == 0)
                {
                    this.iEncounterStage = 8;
                    this.iCounter = 0;

                    this.OpenLeftDoor();
                    this.OpenRightDoor();
                    this.OpenTopDoor();

                    this.iMonstersSpawned = 0;
                }
            }
            else if (this.iEncounterStage == 8)
            {
                // Instruction 12 runs here and on peers, bringing Teddy, Freddy and Vilya into the
                // arena together.
                if (this.iCounter == 60)
                {
                    this.OnInstruction(12);
                    this.SendNetworkInstruction(12);
                }

                //Spawning a bunch of flowz! Instant.
                if (this.iCounter == 90)
                {
                    // 2 + 2 × players flowers: 4 for one player and 10 for four, which is the full
                    // length of this list.
                    int iMax = 2 + CAS.NumberOfPlayers * 2;

                    List<Vector2> lv2Places = new List<Vector2>() { new Vector2(432.0f, 489.0f),
                        new Vector2(439.0f, 339.0f),
                        new Vector2(584.0f, 347.0f),
                        new Vector2(586.0f, 499.0f),
                        new Vector2(354.0f, 424.0f),
                        new Vector2(641.0f, 429.0f),
                        new Vector2(514.0f, 296.0f),
                        new Vector2(508.0f, 575.0f),
                        new Vector2(409.0f, 308.0f),
                        new Vector2(634.0f, 322.0f)
                    };

                    for (int i = 0; i < iMax; ++i)
                    {
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, lv2Places[i], lv2Places[i], false, false);
                    } 
                }

                // Stage 9 starts 30 updates after the flowers, and its first step closes the
                // gates.
                if (this.iCounter == 120)
                {
                    this.iEncounterStage = 9;
                    this.iCounter = 0;
                }
            }
            else if (this.iEncounterStage == 9)
            {
                // Flower interval. With the double increment, extra flowers come every 475
                // updates.
                int iSpacing = 950; 
                
                this.iCounter++;
                
                // The gate closing takes the whole else-if chain on that update, so no flowers or
                // completion check happen then.
                if (this.iCounter == 60)
                {
                    this.CloseRightDoor();
                    this.CloseTopDoor();
                    this.CloseLeftDoor();
                }
                else if(this.lxEnemies.Contains(this.xVilya) && this.iCounter % iSpacing == iSpacing / 2 - 1 && this.ActiveEnemies < 6 + CAS.NumberOfPlayers * 2)
                {
                    // Two flowers land at random spots inside x 341–714, y 323–599 whenever the
                    // counter hits 474, 1424 and so on, while Vilya is alive and fewer than 6 + 2
                    // × players enemies are active or pending.
                    Vector2 v2SpawnPlace = Utility.RandomizePositionInsideRectangle(new Rectangle(341, 323, 374, 277), this.knark);
                    this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, v2SpawnPlace, v2SpawnPlace, false, false);

                    v2SpawnPlace = Utility.RandomizePositionInsideRectangle(new Rectangle(341, 323, 374, 277), this.knark);
                    this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, v2SpawnPlace, v2SpawnPlace, false, false);
                }
                else if (this.iCounter >= 120 && this.ActiveEnemies == 0)
                {
                    // Instruction 15 kills the red beetles on every machine once the last tracked
                    // enemy is gone.
                    this.OnInstruction(15);
                    this.SendNetworkInstruction(15);

                    this.iEncounterStage = 10;
                    this.iCounter = 0;
                }
            }
            else if (this.iEncounterStage == 10)
            {
                // Completion happens 60 updates into stage 10. The flag, cutscene and top door are
                // triggered on that update only, and the stage is never left afterwards.
                if (this.iCounter == 60)
                {
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Challenges_ArbitraryCompletedArenaGauntlet);
                    Program.game.xCutsceneMaster.LoadCutscene(SoG.CutsceneLibrary.CutsceneID._SideQuest_Trials_ChallengeX_ArbitraryArenaCompleted);
                    this.OpenTopDoor();
                }
            }

            // Reached only by the server and only once the early returns are passed.
            base.Update();
        }

        /// <summary>
        /// Handles both local calls and instructions from peers. The base handler runs first, then
        /// the IDs used by this gauntlet.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            base.OnInstruction(byInstructionID, afParams);

            switch (byInstructionID)
            {
                // Players and wind-cloud spell instances at a virtual height of 500 or more are
                // lowered by 1000. For example, 1200 becomes 200, while 499 is left alone.
                case 6:
                    foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                    {
                        if (xPlayer.xEntity.xRenderComponent.fVirtualHeight >= 500)
                            xPlayer.xEntity.xRenderComponent.fVirtualHeight -= 1000;
                    }
                    foreach (ISpellInstance xSpellInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                    {
                        if (xSpellInstance.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud && xSpellInstance.xRenderComponent.fVirtualHeight >= 500)
                            xSpellInstance.xRenderComponent.fVirtualHeight -= 1000;
                    }
                    break;
                // Adds a full black fade effect at the origin.
                case 9:
                    SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.TotalBlackFade, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    break;
                // Stage 16 has no branch in Update, so only the timer, pending teleports, enemy
                // pruning and base.Update keep running.
                case 10:
                    this.iEncounterStage = 16;
                    break;
                //Autumn, Summer
                case 11:
                    {
                        // The Fae appear at the left and right gates. Their AIs are switched on,
                        // and Autumn's angle is turned by a quarter turn.
                        this.xAutumn.xTransform.SetBoth(this.v2SpawnLeft);
                        this.xSummer.xTransform.SetBoth(this.v2SpawnRight);

                        this.xAutumn.xBehaviour.bActive = true;
                        this.xSummer.xBehaviour.bActive = true;

                        (xAutumn.xBehaviour as AutumnFaeAI).fCurrentAngle += MathHelper.PiOver2;

                        // Each Fae's max-HP multiplier is halved, and HP is then set to the
                        // resulting max so they start at full health under the new value.
                        xAutumn.xBaseStats.fMaxHPMultiplier /= 2.0f;
                        xSummer.xBaseStats.fMaxHPMultiplier /= 2.0f;

                        this.xAutumn.xBaseStats.iHP = this.xAutumn.xBaseStats.iMaxHP;
                        this.xSummer.xBaseStats.iHP = this.xSummer.xBaseStats.iMaxHP;

                        SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(this.xAutumn.xRenderComponent, 40));
                        SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(this.xSummer.xRenderComponent, 40));

                        // Adding them to lxEnemies is what makes stage 3 treat them as alive and
                        // include them in the enemy checks.
                        this.lxEnemies.Add(this.xAutumn);
                        this.lxEnemies.Add(this.xSummer);
                        break;
                    }
                //Tediz, vilya
                case 12:
                    {
                        // Teddy takes the left gate, Freddy the right and Vilya the top. Vilya
                        // enters battle mode before all three behaviours are activated and faded
                        // in.
                        this.xTeddy.xTransform.SetBoth(this.v2SpawnLeft);
                        this.xFreddy.xTransform.SetBoth(this.v2SpawnRight);
                        this.xVilya.xTransform.SetBoth(this.v2SpawnTop);

                        (this.xVilya as Boss).EnterBattle();

                        this.xTeddy.xBehaviour.bActive = true;
                        this.xFreddy.xBehaviour.bActive = true;
                        this.xVilya.xBehaviour.bActive = true;

                        SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(this.xTeddy.xRenderComponent, 40));
                        SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(this.xFreddy.xRenderComponent, 40));
                        SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(this.xVilya.xRenderComponent, 40));

                        // Tracking Vilya here is what lets stage 9 keep spawning flowers until
                        // Vilya is defeated.
                        this.lxEnemies.Add(this.xTeddy);
                        this.lxEnemies.Add(this.xFreddy);
                        this.lxEnemies.Add(this.xVilya);
                        break;
                    }
                case 13:
                    {
                        // Peers receive this with the target coordinates. The server adds the same
                        // effect itself in SpawnEnemy instead of calling this case.
                        SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(afParams[0], afParams[1]), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        break;
                    }
                case 14:
                    {
                        // The instantiation-sending flag is cleared around the two calls and
                        // restored afterwards. The beetles are built with fixed IDs 1000 and 1001
                        // on each machine that runs this instruction.
                        ServerHelper.SendEnemyInstantiation = false;

                        // Placed left and right of centre, scaled with setting −1, switched to
                        // animation 100 and kept only in lxRedSpinsects.
                        Enemy xEnemy = SoG.Program.game._EntityMaster_AddEnemy_NoLoot(1000, EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed, new Vector2(420, 369), 1, 0);
                        BossRefightBagman.ScaleEnemy(xEnemy, 1, -1);
                        xEnemy.xRenderComponent.SwitchAnimation(100);
                        this.lxRedSpinsects.Add(xEnemy);

                        xEnemy = SoG.Program.game._EntityMaster_AddEnemy_NoLoot(1001, EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed, new Vector2(589, 369), 1, 0);
                        BossRefightBagman.ScaleEnemy(xEnemy, 1, -1);
                        xEnemy.xRenderComponent.SwitchAnimation(100);
                        this.lxRedSpinsects.Add(xEnemy);

                        ServerHelper.SendEnemyInstantiation = true;

                        break;
                    }
                case 15:
                    {
                        // Each beetle is killed through its own AI, using its random move
                        // direction.
                        for (int i = 0; i < this.lxRedSpinsects.Count; ++i)
                        {
                            (this.lxRedSpinsects[i].xBehaviour as RedCrystalBeetleAI).Kill((this.lxRedSpinsects[i].xBehaviour as RedCrystalBeetleAI).v2RandMoveDir);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Picks a random type from the given list with knark and returns null for an empty list.
        /// Spawns made this way are never elite and never come from a teleport.
        /// </summary>
        private Enemy SpawnEnemy(Vector2 v2Pos, Vector2 v2Target, params EnemyCodex.EnemyTypes[] aenSpawnable)
        {
            if (aenSpawnable.Length > 0)
                return this.SpawnEnemy(aenSpawnable[this.knark.Next(aenSpawnable.Length)], v2Pos, v2Target, false, false);

            return null;
        }

        /// <summary>
        /// Used when a pending teleport lands. The stored spot is both position and target, and
        /// bFromFFSpawn is true so no new teleport is queued.
        /// </summary>
        protected Enemy SpawnEnemy(OpenGatesAtEnemyClear.GauntletSpawn xGauntletSpawn, Vector2 v2Pos)
        {
            return this.SpawnEnemy(xGauntletSpawn.enType, v2Pos, v2Pos, xGauntletSpawn.bSpawnAsElite, true);
        }

        /// <summary>
        /// Door spawns start at a gate and are sent to a randomised point just inside it.
        /// </summary>
        protected Enemy SpawnEnemy(OpenGatesAtEnemyClear.GauntletSpawn xGauntletSpawn, int iWhichDoor)
        {
            Vector2 v2SpawnPos, v2Target;

            // 0 is the left gate, 1 is the top gate, and any other value is the right gate.
            if (iWhichDoor == 0)
            {
                v2SpawnPos = this.v2SpawnLeft;
                // Offsets: the left target spans x −10…+29 and y −30…+29, the top spans x −40…+39
                // and y −20…+19, and the right spans x −20…+19 and y −30…+29.
                v2Target = new Vector2(361.0f, 341.0f) + new Vector2(-10.0f + this.knark.Next(40), -30.0f + this.knark.Next(60));
            }
            else if (iWhichDoor == 1)
            {
                v2SpawnPos = this.v2SpawnTop;
                v2Target = new Vector2(516.0f, 295.0f) + new Vector2(-40.0f + this.knark.Next(80), -20.0f + this.knark.Next(40));
            }
            else
            {
                v2SpawnPos = this.v2SpawnRight;
                v2Target = new Vector2(664.0f, 347.0f) + new Vector2(-20.0f + this.knark.Next(40), -30.0f + this.knark.Next(60));
            }

            return this.SpawnEnemy(xGauntletSpawn.enType, v2SpawnPos, v2Target, xGauntletSpawn.bSpawnAsElite, false);
        }

        /// <summary>
        /// Returns null both for an empty queue and when the spawn became a pending teleport. The
        /// head entry is removed in either case.
        /// </summary>
        protected Enemy SpawnEnemyFromQueueIfPossible(int iWhichDoor)
        {
            if (this.lxSpawnQueue.Count == 0)
            {
                return null;
            }

            Enemy xEnemy = this.SpawnEnemy(this.lxSpawnQueue[0], iWhichDoor);
            this.lxSpawnQueue.RemoveAt(0);

            return xEnemy;
        }

        /// <summary>
        /// The central spawn path. It decides whether the spawn teleports; otherwise it adds,
        /// tunes, scales and tracks the enemy and sends it walking toward v2Target.
        /// </summary>
        protected Enemy SpawnEnemy(EnemyCodex.EnemyTypes en, Vector2 v2Pos, Vector2 v2Target, bool bElite = false, bool bFromFFSpawn = false)
        {
            //Teleportizer
            bool bSpawnAsFF = false;
            
            // With every-X set to 2, a spawn on an even count teleports and bumps the count. For
            // example, 0 → teleport (count 1), the next spawn at 1 walks in (count 2), and a
            // teleport landing on an even count also bumps it, shifting the pattern.
            if (this.iSpawnEveryXAsFF > 0)
            {
                if (this.iMonstersSpawned % this.iSpawnEveryXAsFF == 0)
                {
                    bSpawnAsFF = true;
                    this.iMonstersSpawned++;
                }
            }

            // Teleports happen for the alternation, Guardians and RiftCrystals, but not for an
            // arriving teleport. The effect shows at the target, and the enemy appears there after
            // 38 updates.
            if (!bFromFFSpawn && (bSpawnAsFF || en == EnemyCodex.EnemyTypes.Guardian || en == EnemyCodex.EnemyTypes.RiftCrystal))
            {
                // A zero target falls back to the spawn position, so the teleport lands where the
                // enemy would have appeared.
                if (v2Target == Vector2.Zero)
                {
                    v2Target = v2Pos;
                }

                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Target, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Peers get the effect through instruction 13 with the target coordinates.
                this.SendNetworkInstruction(13, v2Target.X, v2Target.Y);

                // Null is returned because the enemy does not exist yet; callers only get it after
                // the FFSpawn lands.
                this.lxFFSpawn.Add(new FFSpawn(v2Target, new OpenGatesAtEnemyClear.GauntletSpawn(en, bElite)));

                return null;
            }

            // Enemies from a teleport use the HorizontalFold spawn effect; all others use Normal.
            Enemy xAdded = this.master._EntityMaster_AddEnemy(en, v2Pos, 1, 0.0f, bElite, bFromFFSpawn ? Enemy.SpawnEffectType.HorizontalFold : Enemy.SpawnEffectType.Normal);

            // Several types get their aggro, activation or leash distance set to 500 so they
            // engage across the arena, and the casts assume each type's usual behaviour class.
            if (en == EnemyCodex.EnemyTypes.Rabbi)
            {
                (xAdded.xBehaviour as BunnyAI).bAggro = true;
                (xAdded.xBehaviour as BunnyAI).fFurthestAllowedDistance = 500.0f;
            }
            else if (en == EnemyCodex.EnemyTypes.PC_BeachSlime)
            {
                (xAdded.xBehaviour as SlimeAI).fFurthestAllowedDistance = 500.0f;
            }
            else if (en == EnemyCodex.EnemyTypes.Bee)
            {
                (xAdded.xBehaviour as BeeAI).fAggroDistance = 500.0f;
            }
            else if (en == EnemyCodex.EnemyTypes.Blomma)
            {
                (xAdded.xBehaviour as BlommaAI).Appear();

                // Blomma picks animation 10 on the left half (x at or below 512) and 11 on the
                // right.
                if (v2Pos.X <= 512.0f)
                {
                    xAdded.xRenderComponent.SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    xAdded.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            else if (en == EnemyCodex.EnemyTypes.Pumpkin)
            {
                (xAdded.xBehaviour as PumpkinAI).fFurthestAllowedDistance = 500.0f;
            }
            else if (en == EnemyCodex.EnemyTypes.Scarecrow)
            {
                (xAdded.xBehaviour as ScarecrowAI).fAggroDistance = 500.0f;
            }
            else if (en == EnemyCodex.EnemyTypes.PyroPumpkin)
            {
                (xAdded.xBehaviour as JackLanternAI).fAggroDistance = 500.0f;
            }
            else if (en == EnemyCodex.EnemyTypes.Halloweed)
            {
                (xAdded.xBehaviour as HalloweedAI).fActivationDistance = 500.0f;
            }
            else if (en == EnemyCodex.EnemyTypes.Ghosty)
            {
                (xAdded.xBehaviour as HauntieAI).fFurthestAllowedDistance = 500.0f;
            }

            // The home area spans x 204–820, y 239–662, and the enemy is made aggressive at once.
            xAdded.xBehaviour.recHomeRectangle = new Rectangle(204, 239, 617, 424);
            xAdded.xBehaviour.MakeAgressive();

            // Ghosts are the one type that skips the 20-update fade-in.
            if (en != EnemyCodex.EnemyTypes.Ghosty)
            {
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xAdded.xRenderComponent, 20));
            }

            //Teleportizer, scalarize
            {
                // The level is capped at 30 and averaged with 15, so wave enemies scale a little
                // higher than the setting OnAdd uses. For example, level 10 gives 12 and level 30
                // or above gives 22.
                int iCap = 30;
                int iSetting = (15 + Math.Min(iCap, Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel)) / 2;

                BossRefightBagman.ScaleEnemy(xAdded, 1, iSetting);
            }

            //Moveto!
            xAdded.xBehaviour.lv2PathFindingPositions.Add(v2Target);

            // Arriving teleports were already counted when queued (or bumped in the alternation
            // above), so they do not count again here.
            if (!bFromFFSpawn)
                this.iMonstersSpawned++;

            // Tracking here makes the new enemy count in ActiveEnemies, the caps and the
            // out-of-field pruning.
            this.lxEnemies.Add(xAdded);

            // Regular loot is turned off, bExpAwarded is set and the level is zeroed after
            // scaling.
            xAdded.bDropsNoRegularLoot = true;
            xAdded.bExpAwarded = true;
            xAdded.xBaseStats.iLevel = 0;

            return xAdded;
        }

        /// <summary>
        /// A pending teleport: where to land, what to spawn and how many updates it has waited.
        /// </summary>
        public class FFSpawn
        {
            /// <summary>
            /// Starts at 0; Update increments it and spawns the entry when it reaches 38.
            /// </summary>
            public int iCounter;
            public Vector2 v2SpawnPlace;
            public OpenGatesAtEnemyClear.GauntletSpawn xToSpawn;

            public FFSpawn(Vector2 v2SpawnPlace, OpenGatesAtEnemyClear.GauntletSpawn xToSpawn)
            {
                this.v2SpawnPlace = v2SpawnPlace;
                this.xToSpawn = xToSpawn;
            }
        }
    }
}
