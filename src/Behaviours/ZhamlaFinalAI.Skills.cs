/*
 * Builds and runs this boss's action queue, plus the spells, effects and state switches that its
 * actions call on. RefreshActionList is the hub: when lenActionQueue is empty it refills it from
 * the current phase's action pools, then applies overrides (phase change, Kraken, barrier steal,
 * game over). It then pops the front action, picks a random player to lock onto, tells clients on
 * a server, and hands the action to PerformAction. The other methods spawn spell instances or
 * effects and flip the owner's stats and colliders, sharing state through fields and dsoVariables
 * keys such as "AmaletSFX", "PreviousActions" and "BlinkPos". Several come in pairs that must run
 * in order: StartAmaletSound before StopAmaletSound, ShieldUp before ShieldCrushed, and
 * GoIntoBraazletMode before Heal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Behaviours
{
    //Contains both ZhamlaSide and ZhamlaBraazlet logic. Prolly not a gigantic issue.
    public partial class ZhamlaFinalAI : EnemyBehaviour
    {
        void StartAmaletSound()
        {
            // The cue is stored under "AmaletSFX", so repeated calls never stack loops. If PlayCue
            // returns null, nothing is stored and the next call tries again.
            if (!dsoVariables.ContainsKey("AmaletSFX"))
            {
                SoundSystem.CueWrapper cue = CAS.SoundSystem.PlayCue("Zhamla_AmaletAmbienceLoop", xOwner.xTransform);
                if (cue != null)
                {
                    dsoVariables["AmaletSFX"] = cue;
                }
            }
        }

        void StopAmaletSound()
        {
            // The stored entry is stopped and then removed, so a later StartAmaletSound can start
            // a fresh loop.
            if (dsoVariables.ContainsKey("AmaletSFX"))
            {
                SoundSystem.CueWrapper cue = (SoundSystem.CueWrapper)dsoVariables["AmaletSFX"];
                cue.Stop();
                dsoVariables.Remove("AmaletSFX");
            }
        }

        void SelectScreenwideFireorbAnimation()
        {
            // Animation 725 is used only when GetNextAction(true) reports
            // Meta_ScreenWideFireBloom; every other case uses 726.
            if (GetNextAction(true) == Action.Meta_ScreenWideFireBloom)
            {
                xOwner.xRenderComponent.SwitchAnimation(725);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(726);
            }
        }

        /// <summary>
        /// The shield has a huge shield pool while damage is marked ineffective and shown as
        /// shield. The casts below assume the owner is a Boss whose HP bar is a
        /// MiniBossHPRenderComponent.
        /// </summary>
        public void ShieldUp()
        {
            xOwner.xBaseStats.bDontExecuteWithReapersBlade = true;
            xOwner.xBaseStats.bDamageIneffective = true;
            xOwner.xBaseStats.bDisplayDamageAsShield = true;
            xOwner.bDisplayDamageNumbers = false;
            // Refills the shield by 10,000,000, far above anything ShieldCrushed or attacks take
            // off.
            xOwner.xBaseStats.HealShieldDamage(10000000);
            xOwner.cColOnHit = Color.Azure;
            ((xOwner as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iFlash = 10;
            ((xOwner as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iShaker = 20;
            // The shield copy shares the owner's transform object, so it follows the boss with no
            // per-frame update. It is unregistered from rendering right after creation.
            xShieldCopy = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_Statue_ShieldCopy, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xShieldCopy.xRenderComponent.xTransform = xOwner.xTransform;
            xShieldCopy.xRenderComponent.v2OffsetRenderPos.Y = 13;
            xShieldCopy.xRenderComponent.Unregister();
        }

        /// <summary>
        /// Undoes every flag ShieldUp set and drains the shield by 100000. It dereferences
        /// xShieldCopy, so calling it without a prior ShieldUp, or twice in a row, hits a null
        /// reference.
        /// </summary>
        public void ShieldCrushed()
        {
            xOwner.xBaseStats.bDisplayDamageAsShield = false;
            xOwner.xBaseStats.bDamageIneffective = false;
            xOwner.xBaseStats.bDontExecuteWithReapersBlade = false;
            xOwner.bDisplayDamageNumbers = true;
            xOwner.cColOnHit = Color.Red;
            SortedAnimated shatterShield = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_ShieldBreak, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            shatterShield.xRenderComponent.fVirtualHeight = 5f;
            Program.game.xSoundSystem.PlayCue("crystal_sentry_glass_break", xOwner.xTransform.v2Pos);
            xOwner.xBaseStats.TakeShieldDamage(100000);
            xShieldCopy.bToBeDestroyed = true;
            xShieldCopy = null;
            // Client instruction 71 lets clients run the matching shield-break handling.
            SendClientInstruction(71);
        }

        public void ForceLockon()
        {
            // Only fills an empty lock-on; an existing target is kept.
            if (xPlayerLockedOnto == null)
            {
                xPlayerLockedOnto = CAS.LocalPlayer.xEntity;
            }
        }

        public override void Recall()
        {
            // Picks the left or right spawn strip with equal odds. The "summonPlant" sub-action
            // overrides both with a wider central rectangle.
            Rectangle recRect = new Rectangle(87, 285, 78, 190);
            if (CAS.RandomInLogic.Next(2) == 0)
            {
                recRect = new Rectangle(471, 285, 78, 190);
            }

            if (sSubAction == "summonPlant")
            {
                recRect = new Rectangle(145, 313, 350, 121);
            }

            Enemy newPlant = Program.game._EntityMaster_AddEnemy_NoLoot(EnemyCodex.EnemyTypes.Boss_Zhamla_RangedPlant, recRect.RandomizePositionInsideRectangle(CAS.RandomInLogic), 1, 0, false, Enemy.SpawnEffectType.Default);

            // The plant copies the boss's base ATK scaled by 0.7 and gets a fixed 750 max and
            // current HP.
            newPlant.xBaseStats.iBaseATK = xOwner.xBaseStats.iBaseATK;
            newPlant.xBaseStats.SetATKMultiplierByFloat(0.7f);
            newPlant.xBaseStats.iBaseMaxHP = newPlant.xBaseStats.iHP = 750;
        }

        public void ExitSummoningMode()
        {
            // Only the server or a local game reserves IDs. Clients receive the start ID through
            // instruction 26 so both sides number the spells the same way.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Reserves a block of 16 spell IDs. For example, a pool at 1000 gives IDs 1000 to
                // 1015 and leaves the pool at 1016.
                ushort iIDStart = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += 16;
                dsoVariables["ShockwaveSpellIDStart"] = iIDStart;
                SendClientInstruction(26, iIDStart);
                enCurrentAction = Action.Meta_TransitionFromSummonPhase;
                iCounter = 0;
            }
        }

        public void GoIntoBraazletMode()
        {
            // Places the Braazlet entity just offset from the boss and draws it one unit above the
            // boss.
            xBraazletAI.xOwner.xTransform.v2Pos = (xOwner.xTransform.v2Pos + new Vector2(4, 3));
            xBraazletAI.EnterPause();
            xBraazletAI.xOwner.xRenderComponent.SwitchAnimation(1);
            xBraazletAI.xOwner.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1f;

            // The hitbox shrinks to radius 5 and the movement box height is halved. Heal restores
            // them to 15 and doubled, so the two calls must alternate. An odd height such as 31
            // halves to 15 and doubles back to only 30.
            xOwner.xBaseStats.bUntargetable = true;

            ((xOwner.xCollisionComponent.lxHitboxColliders[0] as SphereCollider)).fRadius = 5f;

            ((xOwner.xCollisionComponent.xMovementCollider) as BoxCollider).iHeight /= 2;

            xOwner.bDisplayDamageNumbers = false;
        }

        public void Heal()
        {
            // Only a non-client applies the 999999 heal. Every side still resets the damage-number
            // flag, the heal effect counter and the colliders.
            xOwner.bDisplayDamageNumbers = true;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Program.game._Enemy_Heal(xOwner, 999999);
            }

            // Restores the collider sizes that GoIntoBraazletMode reduced.
            iHealEffectCounter = 1;

            (xOwner.xCollisionComponent.lxHitboxColliders[0] as SphereCollider).fRadius = 15;

            ((xOwner.xCollisionComponent.xMovementCollider) as BoxCollider).iHeight *= 2;
        }

        public void DebugBraazlet()
        {
            // Places the boss at a fixed arena position and starts the Braazlet drop action
            // directly.
            xOwner.xTransform.v2Pos = new Vector2(322, 367);
            xOwner.xRenderComponent.SwitchAnimation(51);
            enCurrentAction = Action.Meta_DebugBraazletDrop;
        }

        public void GoIntoSummoningPhase_DEBUG()
        {
            // Skips the HP check in RefreshActionList by marking the summon phase as already
            // entered.
            bSummonPhaseEntered = true;
            enCurrentAction = Action.SummonSequence_Idle;
            iCounter = 0;
        }

        public void CreateThrowIndicatorEffect(Vector2 v2Origin, Vector2 v2Dir)
        {
            // Each of the ten particles gets v2Dir scaled by its index, so they spread along the
            // throw line from 0 to 9 times v2Dir.
            for (int i = 0; i < 10; ++i)
            {
                var moving = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Origin, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2Dir * i, 24, 12, .9f, RenderMaster.SubRenderLayer.Unregistered));

                moving.xRenderComponent.fScale = .4f;
            }

            Program.game.xSoundSystem.PlayCue("DalbedexPlotting", xOwner.xTransform.v2Pos);
        }

        public void CreateLightningFiesta()
        {
            // The rng is seeded from iLightningCreationSeed, so the same seed reproduces the same
            // positions and delays. At the end the next seed is drawn from this rng.
            Random rng = new Random(iLightningCreationSeed);

            List<Vector2> lv2Origins = new List<Vector2>();
            Program.game.xSoundSystem.PlayInterfaceCue("ZhamlaBattle_LightningIndicatorsAppear");

            // The storm cue plays only if the countdown from the previous fiesta had not reached
            // zero.
            if (iCountDownUntilLightningSound != 0)
            {
                Program.game.xSoundSystem.PlayInterfaceCue("ZhamlaBattle_LightningStorm");
            }

            // 1000 is a ceiling. The loop below lowers it to the shortest creation-plus-go delay
            // among the bolts.
            iCountDownUntilLightningSound = 1000;

            for (int i = 0; i < iLightningToCreate; ++i)
            {
                Vector2 v2Posi = recHomeRectangle.RandomizePositionInsideRectangle(rng);
                int createStop = 0;
                bool bTargetsPlayer = false;
                // The first bolts, one per existing player slot, are placed at the boss's own
                // position and flagged bTargetsPlayer. The rest land at random spots in the home
                // rectangle.
                if (i < CAS.NumberOfPlayers && Program.game._Player_GetPlayerViewByNumber((byte)i, true) != null)
                {
                    v2Posi = xOwner.xTransform.v2Pos;
                    bTargetsPlayer = true;
                }

                // Positions within 15 units of an earlier bolt are rerolled. After 30 failed
                // rerolls the method returns, so the remaining bolts are not created and the
                // fiesta counter and seed below are not updated.
                while (Utility.CheckCollisionOfListOfPositionsAgainstAPosition(v2Posi, lv2Origins, 15f))
                {
                    v2Posi = recHomeRectangle.RandomizePositionInsideRectangle(rng);

                    createStop++;
                    if (createStop >= 30)
                    {
                        return;
                    }
                }


                // Each bolt takes the next sequential spell ID from iLightningStartID.
                _EnemySpells_ZhamlaDelayedLightningBolt bolt = (_EnemySpells_ZhamlaDelayedLightningBolt)Program.game._EntityMaster_AddSpellInstance(iLightningStartID++, SpellCodex.SpellTypes._Boss_Zhamla_Spells_Fistbolt, xOwner, v2Posi, false);
                bolt.xAttackPhasePlayer.xStats.iBaseDamage = 70;
                bolt.xAttackPhasePlayer.xStats.fArmorPenetration = this.ArmorPenetration;
                bolt.xAttackPhasePlayer.xStats.fArmorPenetration = 0.5f;
                bolt.xAttackPhasePlayer.xStats.bIgnoreShield = true;
                bolt.xAttackPhasePlayer.xStats.fKnockBack = 30f;
                bolt.bTargetsPlayer = bTargetsPlayer;
                // Creation delay is 1 to 20 ticks. Go delay shrinks 3 per difficulty level; at
                // difficulty 4 it is 48, giving a total of 49 to 68.
                bolt.iDelayBeforeCreation = rng.Next(20) + 1;
                bolt.iDelayBeforeGo = 60 - CAS.DifficultySetting * 3;

                if (iCountDownUntilLightningSound > bolt.iDelayBeforeCreation + bolt.iDelayBeforeGo)
                {
                    iCountDownUntilLightningSound = bolt.iDelayBeforeCreation + bolt.iDelayBeforeGo;
                }

                lv2Origins.Add(v2Posi);
            }
            iLightningFiestasLeft--;
            if (iLightningFiestasLeft > 0)
            {
                // The gap between fiestas is 60 minus 3 per difficulty level but never below 45.
                // Difficulty 2 gives 54, and difficulty 6 gives 42, which is raised to 45.
                iCountdownBetweenLightningFiestas = Math.Max(60 - CAS.DifficultySetting * 3, 45);
                iLightningCreationSeed = rng.Next();
            }
        }

        public void CreateMeteorRain()
        {
            _EnemySpells_ZhamlaMeteorRainController xController = (_EnemySpells_ZhamlaMeteorRainController)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Boss_Zhamla_Spells_MeteorRain, xOwner, Vector2.Zero, false);
            xController.bDamageDynamicEnvironment = true;
            // Meteors are confined to the home rectangle inset by 10 on every side.
            xController.recAllowedRectangle = new Rectangle(recHomeRectangle.X + 10, recHomeRectangle.Y + 10, recHomeRectangle.Width - 20, recHomeRectangle.Height - 20);

            // With the bracelet off, the count is cut to 70% and truncated, then capped at 15.
            // Difficulty 4 gives 12, or 8 without the bracelet; difficulty 10 gives 18, which is
            // capped to 15, or 12 without the bracelet.
            xController.iNumberOfMeteors = 8 + CAS.DifficultySetting;

            if (!bBraceletIsOn)
            {
                xController.iNumberOfMeteors = (int)(xController.iNumberOfMeteors * .7f);
            }

            if (xController.iNumberOfMeteors > 15)
            {
                xController.iNumberOfMeteors = 15;
            }
        }

        public bool IsIceWindActive()
        {
            // True if either fire-wind key is present, or if a current wind object exists and is
            // not marked for destruction.
            return (dsoVariables.ContainsKey("Fires_TopWind") || dsoVariables.ContainsKey("Fires_BottomWind")) || (xCurrentWind != null && !xCurrentWind.bToBeDestroyed);

        }

        /// <summary>
        /// Spawns iNumber clone dashes in the boss's column, spaced vertically from the boss and
        /// from each other, all dashing toward the far side of the arena.
        /// </summary>
        void SpawnSideDashShadowClones(Vector2 v2ZhamlaSidePos, int iNumber)
        {
            List<Vector2> promisedSpacesInTheFuture = new List<Vector2>();
            promisedSpacesInTheFuture.Add(v2ZhamlaSidePos);

            // Clones dash right when the boss is left of the arena center, otherwise left.
            Vector2 v2RandomDirectionForShadows = v2ZhamlaSidePos.X < recHomeRectangle.Center.X ? new Vector2(1, 0) : new Vector2(-1, 0);


            for (int i = 0; i < iNumber; i++)
            {
                int createStop = 0;
                bool bPromiseCreationSuccess;
                float fPromisedYPos;
                do
                {
                    bPromiseCreationSuccess = false;

                    // The Y is drawn at least 15 units inside the top and bottom of the home
                    // rectangle.
                    fPromisedYPos = recHomeRectangle.Y + 15 + (CAS.RandomInLogic.Next(recHomeRectangle.Height - 30));
                    //This makes the assumption that they are roughly lined up with zhamla side
                    foreach (Vector2 v2Space in promisedSpacesInTheFuture)
                    {
                        // Despite its name, the flag is true when the candidate lies too close to
                        // an existing space. The allowed gap starts at 100 and shrinks by 1 per
                        // retry. At the 101st try it reaches 0 and the candidate is always
                        // accepted.
                        bPromiseCreationSuccess = bPromiseCreationSuccess || MathHelper.Distance(v2Space.Y, fPromisedYPos) < 100 - (createStop);
                    }

                    if (!bPromiseCreationSuccess)
                    {
                        break;
                    }

                } while (createStop++ < 100);


                Vector2 v2PromisedSpace = new Vector2(v2ZhamlaSidePos.X, fPromisedYPos);
                promisedSpacesInTheFuture.Add(v2PromisedSpace);

                // Clones launch 28 ticks apart plus the worst network delay. The first waits 28
                // plus that delay, the third 84 plus that delay.
                int iDelay = 28 * (i + 1) + iWorstNetworkDelay;

                byte directional = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandomDirectionForShadows);

                _EnemySpells_ZhamlaCloneDash xSideCloneDash = (_EnemySpells_ZhamlaCloneDash)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Boss_ZhamlaClone_CloneDash, xOwner, v2PromisedSpace, true, iDelay, directional);

                xSideCloneDash.iDelay = iDelay;
                xSideCloneDash.v2DashDir = v2RandomDirectionForShadows;
                xSideCloneDash.xAttackPhasePlayer.xStats.iBreakingPower = 9;
                xSideCloneDash.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                xSideCloneDash.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2RandMoveDir;
                xSideCloneDash.xAttackPhasePlayer.xStats.v2SideKnockbackOverride = v2RandMoveDir * .7f;
                xSideCloneDash.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                xSideCloneDash.xAttackPhasePlayer.xStats.fArmorPenetration = this.ArmorPenetration;
                xSideCloneDash.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                xSideCloneDash.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                xSideCloneDash.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                xSideCloneDash.xAttackPhasePlayer.xStats.bKnockbackShieldRedistribution = false;
                xSideCloneDash.xAttackPhasePlayer.xStats.bNonDamaging = xOwner.bNonDamaging;


            }
        }

        /// <summary>
        /// Called when the current action ends. It refills the queue if empty, applies priority
        /// overrides, then removes and performs the front action.
        /// </summary>
        public void RefreshActionList()
        {
            // The heal cooldown ticks down once per action, not per frame.
            if (iHealCooldown > 0)
            {
                iHealCooldown--;
            }

            if (lenActionQueue.Count == 0)
            {
                // Either debug flag, or the pattern tool flag, replaces the random cycle with a
                // fixed or tool-supplied list below.
                bool bDebug = CAS.IsDebugFlagSet("zhamladebug") || CAS.IsDebugFlagSet("debugzhamla");
                bool bActionsFromTool = false;
                if (CAS.IsDebugFlagSet_Release("patterntool"))
                {
                    bActionsFromTool = true;
                }

                if (!bDebug && !bActionsFromTool)
                {
                    //Start a new action cycle

                    //Let's figure out which phase we are in, just for funsies
                    int iPhaseShift = 1;

                    // Phase 3 is the summon phase, phase 2 is bracelet off, and phase 1 otherwise.
                    // The phase also sets the cycle length below.
                    if (bSummonPhaseEntered)
                    {
                        iPhaseShift = 3;
                    }
                    else if (!bBraceletIsOn)
                    {
                        iPhaseShift = 2;
                    }

                    List<List<Action>> llenActionPool = new List<List<Action>>();
                    if (iPhaseShift == 1)
                    {
                        llenActionPool = llenActionPoolPhase01;
                    }
                    else if (iPhaseShift == 2)
                    {
                        llenActionPool = llenActionPoolPhase02;
                    }
                    else
                    {
                        llenActionPool = llenActionPoolPhase03;
                    }

                    List<int> liActionSelections = new List<int>();
                    int l;

                    List<int> actionHistory;
                    // Pools chosen in the previous cycle are excluded from this one, so no pool
                    // repeats in two cycles in a row.
                    if (dsoVariables.ContainsKey("PreviousActions"))
                    {
                        actionHistory = (List<int>)dsoVariables["PreviousActions"];
                    }
                    else
                    {
                        actionHistory = new List<int>();
                    }

                    //Open up with some idle while Zhamla teleports
                    if (enMetaAction != Action.Meta_SpaceJump_PostBraazlet)
                    {
                        // After a post-Braazlet space jump, the idle and teleporter-wait padding
                        // is left out, both here and before each pool.
                        lenActionQueue.Add(Action.SwordOrbit_Idle);
                    }

                    string sDebugString = "";

                    //Fill up the rest of the actions
                    int actionPoolCount = llenActionPool.Count;
                    List<int> possibleActions = new List<int>();
                    for (l = 0; l < actionPoolCount; l++)
                    {
                        possibleActions.Add(l);
                    }
                    for (l = 0; l < actionHistory.Count; l++)
                    {
                        possibleActions.Remove(actionHistory[l]);
                    }

                    // Each pair is mutually exclusive within one cycle. A pool fails if it holds
                    // one action of a pair while the queue already holds the other.
                    List<KeyValuePair<Action, Action>> lKeepInThisOrder = new List<KeyValuePair<Action, Action>>();
                    lKeepInThisOrder.Add(new KeyValuePair<Action, Action>(Action.Meta_SlamFist, Action.Lightning_Rain));
                    lKeepInThisOrder.Add(new KeyValuePair<Action, Action>(Action.Meta_SlamFist, Action.Meta_SideSlam_Final));


                    int actionCounter = 0;
                    // The target counts queue entries plus the extra weights added below. At
                    // difficulty 3 in phase 2 it is 13 + 1 + 4 = 18.
                    while (lenActionQueue.Count + actionCounter < 13 + (CAS.DifficultySetting / 2) + (iPhaseShift * 2))
                    {
                        int sel = CAS.RandomInLogic.Next(possibleActions.Count);
                        int actionSel = possibleActions[sel];
                        List<Action> choice = new List<Action>(llenActionPool[actionSel]);
                        bool bFail = false;

                        foreach (KeyValuePair<Action, Action> handInHand in lKeepInThisOrder)
                        {
                            if ((lenActionQueue.Contains(handInHand.Key) && choice.Contains(handInHand.Value)) ||
                                (lenActionQueue.Contains(handInHand.Value) && choice.Contains(handInHand.Key)))
                            {
                                bFail = true;
                                break;
                            }
                        }
                        // Pools added to liForbiddenActionPools stay barred across cycles until
                        // the phase transition clears the list.
                        if (liForbiddenActionPools.Contains(actionSel))
                        {
                            bFail = true;
                        }

                        if (bFail)
                        {
                            // A rejected pool stays in possibleActions and may be drawn again on a
                            // later pass.
                            continue;
                        }

                        if (enMetaAction != Action.Meta_SpaceJump_PostBraazlet)
                        {
                            lenActionQueue.Add(Action.SwordOrbit_Idle);
                            lenActionQueue.Add(Action.Wait_TeleporterCooldown);
                        }

                        possibleActions.RemoveAt(sel);
                        liActionSelections.Add(actionSel);
                        sDebugString += actionSel.ToString();

                        // Keeps Attack_Dual and Attack_BoneThrow to one occurrence per cycle by
                        // removing them from later pools' copies.
                        if (lenActionQueue.Contains(Action.Attack_Dual))
                        {
                            choice.Remove(Action.Attack_Dual);
                        }

                        if (lenActionQueue.Contains(Action.Attack_BoneThrow))
                        {
                            choice.Remove(Action.Attack_BoneThrow);
                        }

                        // A pool containing Meta_AddCooldownToEnd can run only once until the list
                        // is cleared.
                        if (choice.Contains(Action.Meta_AddCooldownToEnd))
                        {
                            liForbiddenActionPools.Add(actionSel);
                        }

                        for (int i = 0; i < choice.Count; ++i)
                        {
                            lenActionQueue.Add(choice[i]);
                        }

                        // Long attacks add extra weight so fewer pools fill the cycle. Only the
                        // first matching action in this chain counts.
                        if (choice.Contains(Action.Meta_OrigamiGuidedCage_End_Dashless))
                        {
                            actionCounter += 2;
                        }

                        else if (choice.Contains(Action.Meta_SideAirDash))
                        {
                            actionCounter += 2;
                        }

                        else if (choice.Contains(Action.Lightning_Rain))
                        {
                            actionCounter += 4;
                        }

                        else if (choice.Contains(Action.Meta_SlamFist))
                        {
                            actionCounter += 3;
                        }

                        else if (choice.Contains(Action.Meta_ScreenWideFireBloom))
                        {
                            actionCounter += 3;
                        }

                        else if (choice.Contains(Action.WaitForAnimationToEnd))
                        {
                            actionCounter += 1;
                        }
                    }

                    // Index 2 lies just after the first two queued entries. If both moves below
                    // apply, the side-slam sequence ends up ahead of Lightning_Rain.
                    int iShakeRemoveMarker = 2;

                    if (lenActionQueue.Contains(Action.Lightning_Rain))
                    {
                        lenActionQueue.Remove(Action.Lightning_Rain);
                        lenActionQueue.Insert(iShakeRemoveMarker, Action.Lightning_Rain);
                    }
                    // The first Meta_SideSlam is replaced at index 2 by two Shockwave_PreCreate
                    // entries followed by Meta_SideSlam_Final. Inserting at the same index in
                    // reverse gives that order.
                    if (lenActionQueue.Contains(Action.Meta_SideSlam))
                    {
                        lenActionQueue.Remove(Action.Meta_SideSlam);
                        lenActionQueue.Insert(iShakeRemoveMarker, Action.Meta_SideSlam_Final);
                        lenActionQueue.Insert(iShakeRemoveMarker, Action.Shockwave_PreCreate);
                        lenActionQueue.Insert(iShakeRemoveMarker, Action.Shockwave_PreCreate);
                    }

                    // A cycle ending in a sword dash gets an extra wait so the dash animation can
                    // finish.
                    Action enLastAction = lenActionQueue[lenActionQueue.Count - 1];
                    if (enLastAction == Action.Meta_SwordStrike_Dash_Immediate || enLastAction == Action.Meta_SwordStrike_Dash)
                    {
                        lenActionQueue.Add(Action.WaitForAnimationToEnd);
                    }

                    // Stored as next cycle's exclusion list for the pool indices.
                    dsoVariables["PreviousActions"] = liActionSelections;
                    lenActionQueue.Add(Action.EmptyAction);
                    lenActionQueue.Add(Action.Wait_TeleporterCooldown);
                    CAS.DebugChat(sDebugString);
                }
                else
                {
                    // Debug cycles start with the same opening idle. They then use either the
                    // tool's list or a fixed slam, slam, cage sequence padded with idles.
                    lenActionQueue.Add(Action.SwordOrbit_Idle);
                    if (bActionsFromTool)
                    {
                        lenActionQueue.AddRange(lenActionsFromTool);
                    }
                    else
                    {
                        lenActionQueue.Add(Action.Meta_SlamFist_Windup);
                        lenActionQueue.Add(Action.Meta_SlamFist);
                        lenActionQueue.Add(Action.EmptyAction);
                        lenActionQueue.Add(Action.Wait_TeleporterCooldown);
                        lenActionQueue.Add(Action.Meta_SlamFist_Windup);
                        lenActionQueue.Add(Action.Meta_SlamFist);
                        lenActionQueue.Add(Action.EmptyAction);
                        lenActionQueue.Add(Action.Wait_TeleporterCooldown);
                        lenActionQueue.Add(Action.Meta_OrigamiGuidedCage_End_Dashless);
                        lenActionQueue.Add(Action.SwordOrbit_Idle); lenActionQueue.Add(Action.SwordOrbit_Idle); lenActionQueue.Add(Action.SwordOrbit_Idle);
                        lenActionQueue.Add(Action.SwordOrbit_Idle); lenActionQueue.Add(Action.SwordOrbit_Idle); lenActionQueue.Add(Action.SwordOrbit_Idle);
                        lenActionQueue.Add(Action.SwordOrbit_Idle); lenActionQueue.Add(Action.SwordOrbit_Idle); lenActionQueue.Add(Action.SwordOrbit_Idle);
                        lenActionQueue.Add(Action.SwordOrbit_Idle); lenActionQueue.Add(Action.SwordOrbit_Idle); lenActionQueue.Add(Action.SwordOrbit_Idle);
                    }
                }
            }

            //Phase transitions;
            bool bTransitionToPhase2 = false;
            // The summon phase starts once the bracelet is off and HP is at or below 52%. It
            // happens only once because bSummonPhaseEntered blocks it afterwards.
            bTransitionToPhase2 = bTransitionToPhase2 || (!bBraceletIsOn && xOwner.xBaseStats.HPAsPercentage <= .52f);


            if (bTransitionToPhase2 && !bSummonPhaseEntered)
            {
                bSummonPhaseEntered = true;
                // Clearing the forbidden pools and the history gives phase 3 a fresh pool
                // selection. The three inserts at index 0 give the order SwordOrbit_Idle,
                // Summon_TopSword, Meta_EnterSummoningPhase.
                liForbiddenActionPools.Clear();
                lenActionQueue.Clear();
                dsoVariables.Remove("PreviousActions");
                lenActionQueue.Insert(0, Action.Meta_EnterSummoningPhase);
                lenActionQueue.Insert(0, Action.Summon_TopSword);
                lenActionQueue.Insert(0, Action.SwordOrbit_Idle);
            }

            //Unleash The Kraken
            if (bBraceletIsOn && iHealCooldown <= 0 &&
                (xOwner.xBaseStats.iMaxHP - xOwner.xBaseStats.iHP > 60000) &&
                !lenActionQueue.Contains(Action.Meta_SpaceJump_PostBraazlet) &&
                GetNextAction(false) != Action.Meta_RecoverFromAction && GetNextAction(false) != Action.Meta_RecoverFromAction_Quickly)
            {
                // With the bracelet on, once more than 60000 HP is missing and the heal cooldown
                // has run out, the whole queue is replaced by the Kraken summon and a space jump.
                // It is not done during a recover action or when a space jump is already queued.
                lenActionQueue.Clear();
                lenActionQueue.Add(Action.Summon_Kraken);
                lenActionQueue.Add(Action.Meta_SpaceJump_PostBraazlet);
            }

            // This local hides the field of the same name. The reassignments below change only
            // what is passed to PerformAction.
            Action enCurrentAction = lenActionQueue[0];

            //Start of the stealang section.
            if (CAS.DifficultySetting >= 3 && enCurrentAction != Action.Meta_OpeningWait && enCurrentAction != Action.Meta_FireWind
                && enCurrentAction != Action.Meta_SpaceJump_PostBraazlet && enCurrentAction != Action.Meta_SideAirDash && enCurrentAction != Action.Meta_SwordStrike_Dash_Immediate)
            {
                _Spells_BarrierInstance xBarrier = null;
                // Stops at the first player who has an active barrier.
                foreach (PlayerView pv in Program.game.dixPlayers.Values)
                {
                    xBarrier = _Spells_BarrierInstance.GetActiveInstanceOfPlayer(pv);

                    if (xBarrier != null)
                    {
                        break;
                    }
                }


                if (xBarrier != null)
                {
                    // After both inserts, the queue reads StealBarrier, LochNess, then the
                    // original action. RemoveAt(0) drops StealBarrier because it runs now, so
                    // LochNess follows and the original action comes after it.
                    enCurrentAction = Action.Meta_StealBarrier;
                    lenActionQueue.Insert(0, Action.Summon_LochNess);
                    lenActionQueue.Insert(0, Action.Meta_StealBarrier);
                }
            }

            //A simple comedy bit. The vacuum inside of the Opening Wait is normally turned off, but this simple check is easy enough.
            if (lenActionQueue.Count == 1 && enCurrentAction == Action.Meta_OpeningWait && !bBraceletIsOn)
            {
                // If the opening wait is the only action left and the boss stands inside this
                // central area, it performs a space jump instead. SideAirDash becomes the next
                // action, and RemoveAt(0) discards the opening wait.
                if (new Rectangle(126, 296, 386, 148).Contains(xOwner.xTransform.v2Pos.Vector2ToPoint()))
                {
                    lenActionQueue.Insert(1, Action.Meta_SideAirDash);
                    enCurrentAction = Action.Meta_SpaceJump;
                }
            }

            // On the game over screen the queue is reduced to one action: PostGameOver if
            // animation 0 is active, otherwise a recovery. That entry is removed again just below,
            // leaving the queue empty.
            if (Program.game.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen)
            {
                lenActionQueue.Clear();
                if (xOwner.xRenderComponent.iActiveAnimation == 0)
                {
                    enCurrentAction = Action.PostGameOver;
                }
                else
                {
                    enCurrentAction = Action.Meta_RecoverFromAction;
                }
                lenActionQueue.Add(enCurrentAction);
            }

            lenActionQueue.RemoveAt(0);

            //Random target lock on
            PlayerView pcRandomTarget = Program.game._Players_GetRandomPlayer(false, CAS.RandomInLogic);
            // Falls back to the main character when no random player is returned.
            if (pcRandomTarget == null)
            {
                pcRandomTarget = Program.game.xGameSessionData.xMainCharacter;
            }

            xPlayerLockedOnto = pcRandomTarget.xEntity;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                bool bIsTransparentAction = enCurrentAction == Action.Meta_AttackDash || enCurrentAction == Action.Meta_BlinkSlash;

                OutMessage outMes = CreateMessage(false);
                // Message layout: type byte 4 for the transparent dash actions or 3 otherwise,
                // then the two GetNextAction results, then the target's player number.
                outMes.Write((byte)(bIsTransparentAction ? 4 : 3));
                outMes.Write((byte)GetNextAction(true));
                outMes.Write((byte)GetNextAction(false));
                outMes.Write(pcRandomTarget.xEntity.byPlayerNumberOnServer);

                SendMessage(outMes);


                //God, this animation's semi transparency, visual only not network action, is annoying
                if (bIsTransparentAction)
                {
                    // Indicator fading is local visuals only and is not part of the message.
                    FadeInTargetIndicator();
                }
                else
                {
                    FadeOutTargetIndicator();
                }
            }

            PerformAction(enCurrentAction);
        }

        void CreateSwordDisappearEffect()
        {
            // Plays a one-shot sword sprite animation at the boss's position, drawn at virtual
            // height 2.
            SortedAnimated createEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Fireborb/Sword"), new Vector2(53, 79), 4, 7, 106, 105, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)));
            createEffect.xRenderComponent.fVirtualHeight = 2;
        }

        void EnterBlinkSlash(Vector2 v2PosToTeleportTo)
        {
            // Drops any pending dash indicator and stores the teleport target under "BlinkPos". It
            // then turns off every collider and makes the boss death-immune for the blink.
            dsoVariables.Remove("DashIndicator");
            dsoVariables["BlinkPos"] = v2PosToTeleportTo;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            xOwner.xBaseStats.bDeathImmune = true;
        }
    }
}
