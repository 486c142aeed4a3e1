/*
 * Runs a boss fight against a huge poison flower. It has three stages: an intro timed by frame
 * counters, a fight loop that spawns small flowers and other enemies at rates set by player count,
 * difficulty and boss health, and an ending that clears the arena, drops loot and reopens the
 * exits. Update drives everything from iActivateState. While bEncounterActive is false it moves
 * through 1, 2, 3 and 4, or straight from 2 to 4 outside Story mode. After that the fight branch
 * runs until the boss's HP reaches zero. Activate must run first, because it builds the colliders
 * and gate effects that Release later removes, and xBossAI must be assigned before Update runs.
 * Defeated sets iActivateState to -1, which makes Update count toward the loot drop and Release;
 * non-client roles forward it as instruction 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class MtBloomFlowerChallenge : Bagman
    {
        public int iCounter = 0;
        /// <summary>
        /// The boss's behaviour. Update reads its owner for position, HP, animations and collision,
        /// and reads its current action to choose the fight phase. It must be set before the first
        /// Update.
        /// </summary>
        public Behaviours.PoisonFlowerAI xBossAI;

        /// <summary>
        /// Used to time big intro.
        /// </summary>
        public int iActivatingCounter = 0;
        /// <summary>
        /// Negative value means the encouter has been disabled.
        /// </summary>
        public int iActivateState = 0;
        /// <summary>
        /// 0 while the boss is in its Chillin action, when regular spawning runs. 1 while it
        /// performs any other action, when regular spawning pauses and bomb flowers may appear
        /// during the circle laser.
        /// </summary>
        public int iEncounterState = 0;

        /// <summary>
        /// Frame counters that climb toward the spawn interval Update computes each frame.
        /// iFlowerSpawnCounter is also reused to time bomb flowers during the circle laser, so its
        /// value carries over between the two uses.
        /// </summary>
        public int iFlowerSpawnCounter = 0;
        public int iAddSpawnCounter = 0;
        /// <summary>
        /// Running totals of spawns. After every third spawn of a kind, its additional delay is
        /// set; that delay is then counted down one frame at a time before the next spawn of that
        /// kind can happen.
        /// </summary>
        public int iTotalFlowersSpawned = 0;
        public int iFlowerSpawnAdditionalDelay = 0;
        public int iTotalAddsSpawned = 0;
        public int iAddSpawnAdditionalDelay = 0;

        /// <summary>
        /// False during the intro and after defeat. Update runs the fight loop only while it is
        /// true.
        /// </summary>
        public bool bEncounterActive = false;

        /// <summary>
        /// Live enemies spawned through SpawnEnemy. Their counts are compared with the caps in
        /// Update, and entries that are dead or defeated are pruned at the end of each fight frame.
        /// </summary>
        public List<Enemy> lxActiveFlowers = new List<Enemy>();
        public List<Enemy> lxActiveAdds = new List<Enemy>();

        /// <summary>
        /// Static blockers over the two arena exits. Activate registers them and Release
        /// unregisters them.
        /// </summary>
        public Collider colTop = new BoxCollider(new Rectangle(292, 376, 54, 48));
        public Collider colBot = new BoxCollider(new Rectangle(271, 630, 99, 180));
        public SortedAnimated xBlockingEffectTop;
        public SortedAnimated xBlockingEffectBot;
        /// <summary>
        /// Rock effects that Activate places along the lower exit; Release switches each one to
        /// animation 2.
        /// </summary>
        public List<SortedAnimated> lxGateRocks = new List<SortedAnimated>();

        /// <summary>
        /// Makes DropLoot run at most once per instance.
        /// </summary>
        bool bDroppedLoot = false;


        public MtBloomFlowerChallenge()
        {
            BossNameAppears.PreLoadIt(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge, Level.WorldRegion.NotLoaded);
            
        }

        /// <summary>
        /// Drops one power flower seed at a fixed point in the arena and plays the drop cue. It
        /// does nothing in the boss refight zone or if the seed was already dropped. Update calls
        /// it 16 frames before Release.
        /// </summary>
        private void DropLoot()
        {
            if (this.bDroppedLoot || CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                return;
            this.bDroppedLoot = true;
            Program.game._EntityMaster_AddItem(
                20000,
                ItemCodex.ItemTypes._Misc_PowerFlowerSeed,
                new Vector2(317f, 513f),
                20f, 1, new Vector2(0.3f, 0.6f), false);
            CAS.SoundSystem.PlayCue("Itemdrop", new Vector2(317f, 513f));
        }




        /// <summary>
        /// Spawns one enemy of enType at a random free point in the arena, tunes it, and records it
        /// in lxActiveFlowers or lxActiveAdds so the caps in Update count it.
        /// </summary>
        public void SpawnEnemy(EnemyCodex.EnemyTypes enType)
        {
            Rectangle recArena = new Rectangle(174, 445, 297, 138);

            // Tries up to 100 random points and keeps the first one that is clear of static
            // collision within radius 5 and more than 50 units from the boss. If none qualifies,
            // the last point tried is used anyway.
            int iBailout = 0;
            Vector2 v2Selected = Vector2.Zero;
            while (iBailout < 100)
            {
                iBailout++;
                v2Selected = Utility.RandomizePositionInsideRectangle(recArena, CAS.RandomInLogic);
                if (!Program.game._CollisionMaster_CheckVsStatic(v2Selected, 5f, 1) &&
                    Vector2.Distance(xBossAI.xOwner.xTransform.v2Pos, v2Selected) > 50f)
                    break;
            }
            if (v2Selected != Vector2.Zero)
            {
                // The add gets level 0 and no regular loot. In the refight zone it is scaled by
                // BossRefightBagman, and in RogueLike its adjusted rewards are sent to clients
                // after the level is set.
                Enemy enAdd = Program.game._EntityMaster_AddEnemy(enType, v2Selected, 1, 0f, false,
                    Enemy.SpawnEffectType.Regular);
                enAdd.bDropsNoRegularLoot = true;
                if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                    Bagmen.BossRefightBagman.ScaleEnemy(enAdd);
                enAdd.xBaseStats.iLevel = 0;
                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    Program.game._Enemy_SendAdjustedRewardsToClients(enAdd);

                // Fades the new enemy's render component in over 20 frames.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(enAdd.xRenderComponent, 20, 1f, 0f, 0), true);

                // Spawned flowers get a home rectangle spanning the arena, plus their own defence
                // and neutral-resistance values. Every other type goes into the adds list.
                if (enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
                {
                    Behaviours.PoisonFlowerAI xAIdata = enAdd.xBehaviour as Behaviours.PoisonFlowerAI;
                    xAIdata.recHomeRectangle = new Rectangle(151, 414, 335, 192);
                    this.lxActiveFlowers.Add(enAdd);
                    enAdd.xBaseStats.iBaseDEF = -60;
                    enAdd.xBaseStats.denfResistances[AttackStats.Element.Neutral] = 1.4f;
                }
                else
                    this.lxActiveAdds.Add(enAdd);
            }
        }


        /// <summary>
        /// Spawns a poison flower at a random point in rec, with no collision retry. Used for bomb
        /// flowers during the circle laser. It is added to neither list, so it never counts toward
        /// the caps and is never pruned.
        /// </summary>
        public void SpawnBombFlower(Rectangle rec)
        {
            Vector2 v2Selected = Utility.RandomizePositionInsideRectangle(rec, CAS.RandomInLogic);
                
            Enemy enAdd = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, v2Selected, 1, 0f, false,
                Enemy.SpawnEffectType.Regular);
            // Turns off all loot, not only regular loot as SpawnEnemy does.
            enAdd.bDropsAnyLoot = false;
            if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                Bagmen.BossRefightBagman.ScaleEnemy(enAdd);
            enAdd.xBaseStats.iLevel = 0;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                Program.game._Enemy_SendAdjustedRewardsToClients(enAdd);

            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(enAdd.xRenderComponent, 20, 1f, 0f, 0), true);

            Behaviours.PoisonFlowerAI xAIdata = enAdd.xBehaviour as Behaviours.PoisonFlowerAI;
            xAIdata.recHomeRectangle = new Rectangle(151, 414, 335, 183);
        }

        /// <summary>
        /// Seals the arena and starts the intro. Setting iActivateState to 1 starts the Update
        /// sequence, and the "boss" connect guard added here is removed in Release. Both colliders
        /// get layers 1 and 30 plus the static outline layer before being registered, and the vine
        /// gate effect is placed at the top exit.
        /// </summary>
        public void Activate()
        {
            this.iActivateState = 1;

            Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("boss");
            Program.game.xSoundSystem.QueueSong("Challenge");
            Program.game.xSoundSystem.PlayCue("BlockingVinesAppear", new Vector2(294f, 375f));
            this.colTop.ibitLayers = Utility.CreateIntMask(new int[] { 1, 30 });
            this.colBot.ibitLayers = Utility.CreateIntMask(new int[] { 1, 30 });
            colBot.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
            colTop.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
            Program.game.xCollisionMaster.RegisterStaticCollider(this.colTop);
            Program.game.xCollisionMaster.RegisterStaticCollider(this.colBot);
            this.xBlockingEffectTop = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(new Vector2(294, 375), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingVinesGate, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            // Places five rocks 14 units apart, from x 293 to x 349. Each is small or big with
            // even odds and shifted vertically by -2 to +2 units, all drawn from the visual random
            // stream rather than the logic one.
            Vector2 v2Start = new Vector2(293, 630);
            for (int ix = 0; ix < 5; ix++)
            {
                SortedAnimated.SortedAnimatedEffects enRockType = SortedAnimated.SortedAnimatedEffects._Blocks_MtBloom_StoneSmall;
                if (CAS.RandomInVisual.Next(2) == 0)
                    enRockType = SortedAnimated.SortedAnimatedEffects._Blocks_MtBloom_StoneBig;

                lxGateRocks.Add(
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        v2Start + new Vector2(ix * 14, -2 + CAS.RandomInVisual.Next(5)),
                        enRockType, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            }
        }

        /// <summary>
        /// Ends the fight. It sets the defeated flag, stops the music, and sets iActivateState to
        /// -1 with the counter at 0 so Update's countdown to DropLoot and Release starts from zero.
        /// Non-client roles also clear the battlefield, while every role removes poison from all
        /// players.
        /// </summary>
        public void Defeated()
        {
            this.bEncounterActive = false;

            Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.World_MtBloom_PowerFlowerDefeated);

            Program.game.xSoundSystem.StopSong();
            this.iActivateState = -1;
            this.iActivatingCounter = 0;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Damages every enemy in the enemy list, the boss included, with an attack phase
                // owned by this object.
                foreach (Enemy enCur in Program.game.dixEnemyList.Values)
                {
                    Program.game._Enemy_TakeDamage(enCur, 1, 4, new AttackPhase(this));
                }

                foreach (DynamicEnvironment dyenCur in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    // Marks dynamic environment objects with type values 60 to 69, and spore
                    // balls, for destruction.
                    if ((ushort)dyenCur.enType >= 60 && (ushort)dyenCur.enType <= 69)
                        dyenCur.bToBeDestroyed = true;
                    if (dyenCur.enType == DynamicEnvironmentCodex.ObjectTypes.DebuffSporeBall)
                        dyenCur.bToBeDestroyed = true;
                }
                foreach (ISpellInstance spellCur in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (spellCur is _EnemySpells_GasCloud)
                    {
                        _EnemySpells_GasCloud xSpell = spellCur as _EnemySpells_GasCloud;
                        // Moves each gas cloud's timer to 61 below its destroy point, so clouds
                        // end early instead of lasting their full time.
                        xSpell.iExistTimer = xSpell.iDestroyAt - 61;
                    }
                }
            }

            foreach (PlayerView player in Program.game.dixPlayers.Values)
            {
                // Resets the overlay colour to transparent only for players who were poisoned,
                // then clears poison from everyone.
                if (player.xEntity.xBaseStats.fPoisonCounter > 0f)
                    player.xEntity.xRenderComponent.cOverlayColor = Color.White * 0f;
                player.xEntity.xBaseStats.fPoisonCounter = 0f;
                player.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Poison);
            }
            // Clients reach Defeated through instruction 1, so only non-clients send it.
            if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            this.SendNetworkInstruction(1);
        }

        /// <summary>
        /// Reopens the arena, except in the refight zone, where the colliders and the connect guard
        /// stay in place. It unregisters both blockers, returns the camera to the player, and
        /// switches the vine gate and every rock to animation 2.
        /// </summary>
        public void Release()
        {
            if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                return;

            Program.game.xCollisionMaster.UnregisterCollider(this.colTop);
            Program.game.xCollisionMaster.UnregisterCollider(this.colBot);
            Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPlayer_UsingOffset(2f), true);
            this.xBlockingEffectTop.xRenderComponent.AsAnimated().SwitchAnimation(2);
            
            for (int ix = 0; ix < this.lxGateRocks.Count; ix++)
                this.lxGateRocks[ix].xRenderComponent.AsAnimated().SwitchAnimation(2);

            Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("boss");
        }


        /// <summary>
        /// Runs each frame but returns during cutscenes, so every counter here pauses while one
        /// plays.
        /// </summary>
        public override void Update()
        {
            if (Program.game.xCutsceneMaster.bInCutscene)
                return;

            // Read once before any branch, so this frame's defeat and spawn-tier checks all use
            // the same value.
            float fBossHP = this.xBossAI.xOwner.xBaseStats.HPAsPercentage;

            if (!this.bEncounterActive)
            {
                // After defeat the counter loot drops at 424 (40×11−16) and Release runs at 440,
                // when the Mount Bloom song starts looping. The counter keeps rising after that,
                // but neither check can match again.
                if (iActivateState == -1)
                {
                    iActivatingCounter++;
                    if (iActivatingCounter == 40 * 11 - 16)
                    {
                        this.DropLoot();
                    }
                    if (iActivatingCounter == 40 * 11)
                    {
                        Release();
                        Program.game.xSoundSystem.PlaySong("MountBloom", true);
                    }
                }

                if (iActivateState > 0)
                {
                    iActivatingCounter++;
                    if (iActivateState == 1)//wait in the dark...
                    {
                        // After 30 dark frames the boss is placed at (316, 515), enters battle,
                        // and has its combat colliders turned off while it emerges.
                        if (iActivatingCounter == 30)
                        {
                            this.xBossAI.xOwner.xTransform.SetBoth(new Vector2(316, 515));
                            this.xBossAI.xOwner.xRenderComponent.SwitchAnimation(70);
                            (this.xBossAI.xOwner as Boss).EnterBattle();
                            this.xBossAI.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);

                            Program.game.xSoundSystem.PlayCue("BossFlower_Appear", this.xBossAI.xOwner);

                            iActivateState = 2;
                            iActivatingCounter = 0;
                        }
                    }
                    else if (iActivateState == 2)//flowers come out of the ground...
                    {
                        // Particle count grows with time: 2 at frame 0, 4 at frame 50, 5 at frame
                        // 76, with a burst only on every fourth frame.
                        int iParticlesThisFrame = 2 + iActivatingCounter / 25;
                        if (iActivatingCounter % 4 == 0)
                        {
                            for (int ix = 0; ix < iParticlesThisFrame; ix++)
                            {
                                Random randomUsed = CAS.RandomInVisual;

                                SortedAnimated.SortedAnimatedEffects enIconType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SpawnParticleA;
                                if (CAS.RandomInVisual.Next(2) == 0)
                                    enIconType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SpawnParticleB;

                                // Each particle starts within 3 units of the boss, 2 units lower,
                                // and moves away from the boss at a speed from 0.5 to 2.5.
                                // fDisRelated sets both its lifetime (35 to 60 frames) and its
                                // animation time warp (0.7 to 1.3).
                                Vector2 v2Target = this.xBossAI.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3 + new Vector2(0, 2);
                                
                                
                                float fDisRelated = (float)randomUsed.NextDouble();


                                SortedAnimated xadded = Program.GetTheGame()._EffectMaster_AddEffect(
                                    new _Effect_MovingAnimated(v2Target,
                                        enIconType,
                                        Utility.Normalize(v2Target - this.xBossAI.xOwner.xTransform.v2Pos) * (.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f),
                                        35 + (int)(25f * fDisRelated), 25, 0.88f, RenderMaster.SubRenderLayer.Unregistered));
                                xadded.xRenderComponent.fVirtualHeight += this.xBossAI.xOwner.xRenderComponent.fVirtualHeight;
                                xadded.xRenderComponent.AsAnimated().fAnimationTimeWarp = (.7f + fDisRelated * .6f);
                            }
                        }
                        // At frame 80 the boss becomes hittable and its behaviour starts.
                        // Non-Story modes skip the name stage: they jump to state 4 with damage
                        // enabled, full HP, the fight active and the fight-begin cutscene loaded.
                        // Story mode goes to state 3 with the boss immune to damage.
                        if (iActivatingCounter == 80)
                        {
                            this.xBossAI.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                                this.xBossAI.xOwner.xRenderComponent.SwitchAnimation(72, Animation.CancelOptions.RestartIfPlaying, 1.5f);
                            else
                                this.xBossAI.xOwner.xRenderComponent.SwitchAnimation(72);
                            this.xBossAI.bActive = true;


                            if (CAS.GameMode != StateMaster.GameModes.Story)
                            {
                                this.iActivateState = 4;
                                this.iActivatingCounter = 0;
                                this.xBossAI.xOwner.xBaseStats.bDamageIneffective = false;
                                this.xBossAI.xOwner.xBaseStats.iHP = this.xBossAI.xOwner.xBaseStats.iMaxHP;
                                this.bEncounterActive = true;
                                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._RogueLike_FightBegin);
                            }
                            else
                            {
                                this.iActivateState = 3;
                                this.iActivatingCounter = 0;
                                this.xBossAI.xOwner.xBaseStats.bDamageIneffective = true;
                            }
                        }
                    }
                    else if (iActivateState == 3)//show boss name...
                    {
                        // After 120 frames the fight starts. Non-client roles add two side flowers
                        // that share the boss's home rectangle and start at 0.2 grow progress, and
                        // the boss is refilled to full HP.
                        if (iActivatingCounter == 120)
                        {
                            bEncounterActive = true;
                            if (CAS.GameMode != StateMaster.GameModes.RogueLike)
                            Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_MtBloom_PowerFlowerBossName);

                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                List<Vector2> lsSpaws = new List<Vector2>() { new Vector2(192, 509), new Vector2(417, 509) };
                                foreach (Vector2 v2Curr in lsSpaws)
                                {
                                    Enemy enSpawned = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower,
                                            v2Curr, 1, 0f, false, Enemy.SpawnEffectType.Regular);
                                    Behaviours.PoisonFlowerAI xAIdata = enSpawned.xBehaviour as Behaviours.PoisonFlowerAI;
                                    xAIdata.recHomeRectangle = this.xBossAI.recHomeRectangle;
                                    xAIdata.fGrowProgress = 0.2f;
                                    this.lxActiveFlowers.Add(enSpawned);
                                }
                            }


                            this.iActivateState = 4;
                            this.iActivatingCounter = 0;
                            this.xBossAI.xOwner.xBaseStats.iHP = this.xBossAI.xOwner.xBaseStats.iMaxHP;
                        }
                    }
                }
            }
            else
            {
                // State 4 counts frames only to lift the boss's damage immunity on frame 4.
                if (iActivateState == 4)
                {
                    iActivatingCounter++;
                    if (iActivatingCounter == 4)
                    {
                        this.xBossAI.xOwner.xBaseStats.bDamageIneffective = false;
                    }
                }

                // Only non-clients detect defeat. Clients return right after, so spawning, phase
                // switching and pruning run only on non-client roles.
                if (fBossHP <= 0f && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.Defeated();
                    return;
                }

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                // Any boss action other than Chillin switches to phase 1, and going back to
                // Chillin returns to phase 0.
                if (this.xBossAI.enCurrentAction != Behaviours.PoisonFlowerAI.Action.Chillin)
                    this.iEncounterState = 1;
                else if (this.iEncounterState > 0)
                    this.iEncounterState = 0;


                if (this.iEncounterState == 0)
                {
                    // Example: with 1 player and DifficultySetting 1, fDifficulty = 0.2 + 0.8 =
                    // 1.0 and fDelayFactor is about 0.9. That gives caps of 3 flowers and 2 adds,
                    // with about 270 and 315 frames between spawns. RogueLike cuts fDifficulty by
                    // 10%.
                    float fDifficulty = 0.2f;
                    fDifficulty += (CAS.NumberOfPlayers) * (CAS.DifficultySetting <= 1 ? 0.8f : 1.5f);
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                        fDifficulty *= 0.9f;


                    float fDelayFactor = 1.15f;
                    fDelayFactor -= 0.15f * CAS.NumberOfPlayers;
                    fDelayFactor -= 0.1f * CAS.DifficultySetting;


                    int iApproxMaxFlowers = (int)(fDifficulty * 3);
                    int iFlowerSpawnsNeededToReachThis = (int)(fDelayFactor * 300);

                    int iApproxMaxAdds = (int)(fDifficulty * 2);
                    int iAddSpawnsNeededToReachThis = (int)(fDelayFactor * 350);


                    // Below 30% HP (outside RogueLike and without the "noheal" debug flag) the
                    // caps rise to 5× and 3× and the intervals drop to 220 and 200. Otherwise,
                    // below 50% HP: 4× and 3× with 250 and 300. Otherwise, below 80% HP only the
                    // add interval drops to 320. With "noheal" set, a boss below 30% falls into
                    // the 50% tier.
                    if(fBossHP < 0.3f && CAS.GameMode != StateMaster.GameModes.RogueLike && !CAS.IsDebugFlagSet("noheal"))
                    {
                        iApproxMaxFlowers = (int)(fDifficulty * 5);
                        iApproxMaxAdds = (int)(fDifficulty * 3);

                        iFlowerSpawnsNeededToReachThis = (int)(fDelayFactor * 220);
                        iAddSpawnsNeededToReachThis = (int)(fDelayFactor * 200);
                    }
                    else
                        if (fBossHP < 0.5f)
                        {
                            iApproxMaxFlowers = (int)(fDifficulty * 4);
                            iApproxMaxAdds = (int)(fDifficulty * 3);

                            iFlowerSpawnsNeededToReachThis = (int)(fDelayFactor * 250);
                            iAddSpawnsNeededToReachThis = (int)(fDelayFactor * 300);
                        }
                        else
                            if (fBossHP < 0.8f)
                            {
                                iAddSpawnsNeededToReachThis = (int)(fDelayFactor * 320);
                            }


                    // The counter advances only while under the cap. Once it reaches the interval,
                    // the additional delay ticks down each frame. With the delay at 0 a spawn
                    // happens at once, leaving it at -1. After every third flower the delay is
                    // twice the interval, so that gap is about three intervals.
                    if (this.lxActiveFlowers.Count < iApproxMaxFlowers)
                    {
                        this.iFlowerSpawnCounter++;
                        if (this.iFlowerSpawnCounter >= iFlowerSpawnsNeededToReachThis)
                        {
                            if (this.iFlowerSpawnAdditionalDelay-- <= 0)
                            {
                                this.iFlowerSpawnCounter = 0;
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower);
                                this.iTotalFlowersSpawned++;
                                if (this.iTotalFlowersSpawned % 3 == 0)
                                    this.iFlowerSpawnAdditionalDelay = iFlowerSpawnsNeededToReachThis * 2;
                            }
                        }
                    }
                    if (this.lxActiveAdds.Count < iApproxMaxAdds)
                    {
                        this.iAddSpawnCounter++;
                        if (this.iAddSpawnCounter >= iAddSpawnsNeededToReachThis)
                        {
                            if (this.iAddSpawnAdditionalDelay-- <= 0)
                            {
                                this.iAddSpawnCounter = 0;
                                // Spawns a shroom by default. It spawns a crystal beetle instead
                                // when none is alive and the total so far leaves remainder 2 when
                                // divided by 3, for example as the third add. Every third add is
                                // followed by one extra interval of delay.
                                EnemyCodex.EnemyTypes enSpawn = EnemyCodex.EnemyTypes.MtBloom_Shroom;
                                bool bHasBeetle = false;
                                foreach (Enemy enCurrentBeetle in this.lxActiveAdds)
                                    if (enCurrentBeetle.enType == EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle)
                                        bHasBeetle = true;
                                if (!bHasBeetle && (this.iTotalAddsSpawned % 3 == 2))
                                    enSpawn = EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle;
                                    
                                this.SpawnEnemy(enSpawn);
                                this.iTotalAddsSpawned++;
                                if (this.iTotalAddsSpawned % 3 == 0)
                                    this.iAddSpawnAdditionalDelay = iAddSpawnsNeededToReachThis;
                            }
                        }
                    }
                }
                else if (this.iEncounterState == 1)//hollering plantmonster time...
                {
                    // During the circle laser, a bomb flower spawns whenever the shared counter
                    // modulo 120 is 0. Below half HP the period becomes 180 with offsets 0, 20 and
                    // 40, so three flowers appear per 180 frames. Each flower goes to the left or
                    // right strip with even odds.
                    if (this.xBossAI.enCurrentAction == Behaviours.PoisonFlowerAI.Action.Special_CircleLaser)
                    {
                        int iEveryXFrames = 120;
                        this.iFlowerSpawnCounter++;


                        List<int> lsContainsFrameOffsets = new List<int>();
                        lsContainsFrameOffsets.Add(0);
                        if (xBossAI.xOwner.xBaseStats.HPAsPercentage < 0.5f)
                        {
                            iEveryXFrames = 180;
                            lsContainsFrameOffsets.Add(20);
                            lsContainsFrameOffsets.Add(40);
                        }

                        for (int ix = 0; ix < lsContainsFrameOffsets.Count; ix++)
                        {
                            int iOffsetToUse = lsContainsFrameOffsets[ix];
                            if (this.iFlowerSpawnCounter % iEveryXFrames == iOffsetToUse)
                                {
                                    int iric = CAS.RandomInLogic.Next(2);

                                    if (iric == 0)
                                        this.SpawnBombFlower(new Rectangle(169, 431, 45, 172));
                                    else
                                        this.SpawnBombFlower(new Rectangle(421, 431, 45, 172));
                                }
                        }
                    }
                }







                // ix-- after RemoveAt makes the loop recheck the element that moved into the freed
                // slot instead of skipping it.
                for (int ix = 0; ix < this.lxActiveAdds.Count; ix++)
                    if (this.lxActiveAdds[ix].xBaseStats.iHP <= 0 || this.lxActiveAdds[ix].bDefeated)
                        this.lxActiveAdds.RemoveAt(ix--);
                for (int ix = 0; ix < this.lxActiveFlowers.Count; ix++)
                    if (this.lxActiveFlowers[ix].xBaseStats.iHP <= 0 || this.lxActiveFlowers[ix].bDefeated)
                        this.lxActiveFlowers.RemoveAt(ix--);
            }
        }

        /// <summary>
        /// Instruction 0 runs Activate and instruction 1 runs Defeated; any other ID is ignored.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.Activate();
            }
            if (byInstructionID == 1)
            {
                this.Defeated();
            }
        }

    }
}
