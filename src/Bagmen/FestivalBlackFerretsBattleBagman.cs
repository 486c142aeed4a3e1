/*
 * Runs a three-boss fight against Teddy, Freddy and Vilya, driven through their AI objects,
 * together with the barricades around its arena. Each frame, Update advances two state machines.
 * iState, on non-clients, counts down and has Vilya order a throw pattern, a smoke shuffle or a
 * revive. iTediFrediState steps the brothers through wait, throw and catch loops until they are
 * sent back into the fight. Non-clients make the random choices and mirror them to clients as
 * numbered instructions handled by OnInstruction, passing seeds so both sides draw the same
 * positions. While iEncounterState is -1, Update only animates barricades.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Behaviours;
using SoG;

namespace Bagmen
{
    public class FestivalBlackFerretsBattleBagman : Bagman
    {
        /// <summary>Named OnInstruction IDs used by the boss refight.</summary>
        public enum BlackFerretScript : byte { RogueLikeActivateBroStuff = 101 }
        /// <summary>
        /// These three AI objects are assigned outside this class and used without null checks.
        /// They must be set before instruction 101 starts the fight and, in RogueLike mode, before
        /// the first Update.
        /// </summary>
        public TediBrawler_MK2 xTeddyAI;
        public TediBrawler_MK2 xFreddyAI;
        public VilyaTheSecond xVilyaAI;

        /// <summary>
        /// HardShuffle uses these smoke effects as landing spots and GetSmokeAtEnemy searches them.
        /// Entries flagged bToBeDestroyed are dropped at the start of the next Update, and state 11
        /// adds middle bombs on harder settings.
        /// </summary>
        public List<SortedAnimated> lxSmokeBombs = new List<SortedAnimated>();

        /// <summary>
        /// Holds every stone and spear-fence effect of the barricade, oldest first. An empty list
        /// is how instructions 100 and 102 tell that no barricade stands, and the teardown removes
        /// items from the front.
        /// </summary>
        List<SortedAnimated> lxBarricadeStuff = new List<SortedAnimated>();

        /// <summary>
        /// Barricade animation phase. 0 is idle. A positive value counts frames of the build, one
        /// row every 6 frames, finishing with row 9 at 60. A negative value counts frames of the
        /// teardown, one item every other frame.
        /// </summary>
        public int iStoneState = 0;
        
        /// <summary>
        /// Main encounter phase. 0 is the countdown to Vilya's next order, 1 an order given with a
        /// pattern pending, 2 a wait for a throw sequence to send the brothers back, 3 a revive
        /// order, 11 gathering in smoke and 12 the super spin. States 11 and 12 sit in separate if
        /// blocks, so the frame that switches 11 to 12 also runs the first step of 12.
        /// </summary>
        public int iState = 0;
        /// <summary>
        /// Frame counter for iState. Most transitions reset it to 0, and the revive order sets it
        /// to -120 to lengthen the next countdown.
        /// </summary>
        public int iCounter = 0;

        /// <summary>
        /// Brothers' throw sequence. 0 is idle, 10-11 the plain exchange, 12-15 and 100-101 the
        /// super throw, 17-19 the dash, 20-22 the moderate scales, 150-154 the fast scales and
        /// 25-27 the super scales. Most groups alternate a wait-until-both-ready step with a
        /// wait-for-catch step.
        /// </summary>
        public int iTediFrediState = 0;
        public int iTediFrediCounter = 0;

        /// <summary>
        /// Counts throws started in the current sequence; TeddyFreddySideJump zeroes it. Setting it
        /// to 100 makes state 11's 4 + DifficultySetting limit test fail on settings below 96,
        /// which ends the sequence.
        /// </summary>
        public int iThrowsHappened = 0;
        /// <summary>
        /// Values 0 to 4 select a throw pattern, and 1337 marks a revive order for
        /// VilyaOrderAnimation. Clients receive this value as instruction 3's only parameter.
        /// </summary>
        public int iThrowPatternToUse = 0;

        /// <summary>
        /// Counts orders given with all three bosses alive. Even values give a throw order and odd
        /// values a smoke shuffle, so the two alternate.
        /// </summary>
        public int iFunnyStuffDone = 0;

        /// <summary>
        /// Seeded from one number on non-clients in SetupSmoke and on clients in instruction 4, so
        /// every side hands ShuffleList an equally seeded Random in HardShuffle.
        /// </summary>
        public System.Random randShuffle;
        /// <summary>
        /// TeddyFreddySideJump seeds this from the value carried in instruction 0. The side Y
        /// values that TeddyFreddyNewThrow and dash state 19 draw from it therefore match across
        /// machines, as long as each side draws the same number of times.
        /// </summary>
        public System.Random randSidePos;

        public bool bClientInitRequestSent = false;

        /// <summary>
        /// Counts the instruction 6 messages a client has received. A client starts a throw only
        /// while this exceeds iThrowsHappened, which keeps it from running ahead of the server. For
        /// example, after the server's second throw this is 2, so a client at 1 may start its
        /// second.
        /// </summary>
        public int iClientReportedThrowsFromServer = 0;

        /// <summary>
        /// -1 means the fight is not running, and Update returns right after the barricade work.
        /// Instruction 101 sets it to 0 and instruction 103 sets it back to -1.
        /// </summary>
        public int iEncounterState = -1;

        public ushort iLocalSpellIDPool = 0;

        /// <summary>
        /// These blockers are registered with the collision master while a barricade stands;
        /// instruction 105 unregisters all three at once.
        /// </summary>
        public Collider colLeft;
        public Collider colBot;
        public Collider colRight;

        /// <summary>
        /// Side positions received by instruction 7 for the dash sequence. Vector2.Zero means none
        /// has arrived, and state 19 clears both after using them.
        /// </summary>
        public Vector2 v2LeftSidePosPass = Vector2.Zero;
        public Vector2 v2RightSidePosPass = Vector2.Zero;

        /// <summary>
        /// ScaleEncounter uses this to lower the bosses' HP multiplier and attack, and zeroes it
        /// first on difficulty above 0 or in the arena refight zone.
        /// </summary>
        public int iLosses = 0;

        public bool bClientInited = true;

        /// <summary>
        /// Set by instruction 106 or by the first instruction 107, so the loot effects of 107
        /// appear at most once.
        /// </summary>
        private bool bTeddyFreddyLootDropped;

        public override void OnAdd()
        {
        }

        /// <summary>
        /// Starts the animated build at stone state 1, so Update lays the rows over the next 60
        /// frames while the colliders block at once.
        /// </summary>
        public void CreateBarrickades()
        {
            iStoneState = 1;

            CreateColliders();
        }

        public void CreateColliders()
        {
            // Creates two side boxes and one box across the bottom, each stopping movement through
            // the StopMovement special layer.
            colLeft = new BoxCollider(150, 130, 73, 114);
            colRight = new BoxCollider(552, 130, 73, 114);
            colBot = new BoxCollider(179, 241, 419, 54);

            colLeft.hsSpecialLayers = new HashSet<Collider.SpecialLayer>();
            colRight.hsSpecialLayers = new HashSet<Collider.SpecialLayer>();
            colBot.hsSpecialLayers = new HashSet<Collider.SpecialLayer>();
            colLeft.hsSpecialLayers.Add(Collider.SpecialLayer.StopMovement);
            colRight.hsSpecialLayers.Add(Collider.SpecialLayer.StopMovement);
            colBot.hsSpecialLayers.Add(Collider.SpecialLayer.StopMovement);

            // Bits 32 and 31 go onto the left box first, and the combined mask is then copied to
            // the bottom and right boxes. Adding the flags after that copy would leave the other
            // two without them.
            colLeft.ibitLayers = Utility.AddIntFlag(colLeft.ibitLayers, 32);
            colLeft.ibitLayers = Utility.AddIntFlag(colLeft.ibitLayers, 31); //enemies
            colBot.ibitLayers = colRight.ibitLayers = colLeft.ibitLayers;

            Program.game.xCollisionMaster.RegisterStaticCollider(colLeft);
            Program.game.xCollisionMaster.RegisterStaticCollider(colRight);
            Program.game.xCollisionMaster.RegisterStaticCollider(colBot);

            // In RogueLike the bottom box stays registered but inactive, which leaves that side
            // open.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                colBot.bIsActive = false;
            }
        }

        /// <summary>
        /// Lays all ten barricade rows in one call, using the same coordinates as the animated
        /// build in Update. For row i it places stones at x 209-214 and x 557-562 with y 130 + 12i,
        /// a bottom fence piece at (345 + 9i, 246) and, for i below 6, a top fence piece at (369 +
        /// 8i, 123). That makes 36 effects in lxBarricadeStuff.
        /// </summary>
        public void AddStonesAndCollidersInstantly()
        {
            for (int i = 0; i < 10; i++)
            {
                // Next(3) picks the stone's look: 0 gives the small variant, 1 the big stone, and
                // 2 keeps the small stone. Only RandomInVisual is drawn here, so laying barricades
                // leaves the RandomInLogic sequence unchanged.
                int iRand = CAS.RandomInVisual.Next(3);

                SortedAnimated.SortedAnimatedEffects enToSpawn = SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall;
                if (iRand == 0)
                {
                    enToSpawn = SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant;
                }
                else if (iRand == 1)
                {
                    enToSpawn = SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig;
                }

                lxBarricadeStuff.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(209 + CAS.RandomInVisual.Next(6), 130+ 12 * i), enToSpawn)));

                iRand = CAS.RandomInVisual.Next(3);

                enToSpawn = SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall;
                if (iRand == 0)
                {
                    enToSpawn = SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant;
                }
                else if (iRand == 1)
                {
                    enToSpawn = SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig;
                }

                lxBarricadeStuff.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(557 + CAS.RandomInVisual.Next(6), 130 + 12 * i), enToSpawn)));

                lxBarricadeStuff.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(345 + 9 * i, 246), SoG.SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small)));

                if (i < 6)
                {
                    lxBarricadeStuff.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(369 + 8 * i, 123), SoG.SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small)));
                }
            }

            // iStoneState is not touched here, so this path relies on instruction 102 checking
            // that no animated build or teardown is running.
            CreateColliders();
        }

        /// <summary>
        /// Sets the three bosses' stats from difficulty, player count and iLosses, refills their
        /// HP, links them to this bagman and swaps in this fight's game-over tips; instruction 101
        /// calls it before activating them. The brothers get 7000 + 1000 × DifficultySetting base
        /// HP and Vilya 14000 + 3500 × DifficultySetting, so setting 2 gives 9000 and 21000.
        /// </summary>
        public void ScaleEncounter()
        {
            //if difficulty is > 0 then reset losses
            if (CAS.DifficultySetting > 0 || CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                iLosses = 0;
            }

            //scale hp
            xTeddyAI.xOwner.xBaseStats.iBaseMaxHP = xFreddyAI.xOwner.xBaseStats.iBaseMaxHP = 7000 + CAS.DifficultySetting * 1000;
            xVilyaAI.xOwner.xBaseStats.iBaseMaxHP = 14000 + CAS.DifficultySetting * 3500;

            // The HP multiplier rises 0.6 per player from a 0.4 base and drops 0.01 per player for
            // each loss. Two players with 3 losses give 0.4 + 1.2 − 0.06 = 1.54, and one player
            // with no losses gives exactly 1.0.
            Single fPercentage = (0.4f + 0.6f * CAS.NumberOfPlayers) - (CAS.NumberOfPlayers * 0.01f * iLosses);
            xTeddyAI.xOwner.xBaseStats.fMaxHPMultiplier = xVilyaAI.xOwner.xBaseStats.fMaxHPMultiplier = xFreddyAI.xOwner.xBaseStats.fMaxHPMultiplier = fPercentage;

            // HP is filled from iMaxHP only after the base HP and multiplier are set, so each boss
            // starts from the values just written.
            xFreddyAI.xOwner.xBaseStats.iHP = xFreddyAI.xOwner.xBaseStats.iMaxHP;
            xTeddyAI.xOwner.xBaseStats.iHP = xTeddyAI.xOwner.xBaseStats.iMaxHP;
            xVilyaAI.xOwner.xBaseStats.iHP = xVilyaAI.xOwner.xBaseStats.iMaxHP;

            //scale atk

            Int32 iAttack = 40 + GameSessionData.iBaseDifficulty * 10 - iLosses;
            Int32 iAttackVilya = 70 + GameSessionData.iBaseDifficulty * 14 - (Int32)(iLosses * 1.0f);
            // Brothers' attack is 40 + 10 × iBaseDifficulty − iLosses and Vilya's is 70 + 14 ×
            // iBaseDifficulty − iLosses, so base difficulty 1 with 3 losses gives 47 and 81. These
            // read GameSessionData.iBaseDifficulty, not the DifficultySetting used for HP and
            // defence.
            xTeddyAI.xOwner.xBaseStats.iBaseATK = xFreddyAI.xOwner.xBaseStats.iBaseATK = iAttack;
            xVilyaAI.xOwner.xBaseStats.iBaseATK = iAttackVilya;

            //scale def
            xVilyaAI.xOwner.xBaseStats.iBaseDEF = 25 + 10 * CAS.DifficultySetting;
            // Vilya's defence is 25 + 10 × DifficultySetting, and this clamp raises a negative
            // result to 0. For example, setting -3 gives 25 − 30 = −5, which becomes 0.
            if(xVilyaAI.xOwner.xBaseStats.iBaseDEF < 0)
            {
                xVilyaAI.xOwner.xBaseStats.iBaseDEF = 0;
            }

            //speed
            xTeddyAI.xOwner.xBaseStats.fBaseMoveSpeed = xFreddyAI.xOwner.xBaseStats.fBaseMoveSpeed = .8f;
            xVilyaAI.xOwner.xBaseStats.fBaseMoveSpeed = 1.1f;


            CAS.DebugAssert(true);

            xTeddyAI.xBagman = this;
            xVilyaAI.xBagman = this;
            xFreddyAI.xBagman = this;

            // Replaces any preferred game-over tips with three keyed hints for this fight.
            Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
            Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBBlackFerret2_ThrowTipA");
            Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBBlackFerret2_ThrowTipB");
            Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBBlackFerret2_VilyaCharge");
        }

        /// <summary>
        /// Marks the first smoke bomb within range of the enemy as destroyed and removes it from
        /// lxSmokeBombs at once, so later lookups and the smoke burst no longer see it. Nothing
        /// happens when no bomb is in range.
        /// </summary>
        public void KillSmokeAtEnemy(Enemy x)
        {
            SortedAnimated saSmokeBomb = GetSmokeAtEnemy(x);
            if (saSmokeBomb != null)
            {
                saSmokeBomb.bToBeDestroyed = true;
                lxSmokeBombs.Remove(saSmokeBomb);
            }
        }

        /// <summary>
        /// Returns the first listed bomb closer than 20 units to the enemy, or null if there is
        /// none. Where bombs overlap, the earlier one in the list wins.
        /// </summary>
        public SortedAnimated GetSmokeAtEnemy(Enemy x)
        {
            for (Int32 i = 0; i < lxSmokeBombs.Count; i++)
            {
                if (Vector2.Distance(lxSmokeBombs[i].xTransform.v2Pos, x.xTransform.v2Pos) < 20)
                {
                    return lxSmokeBombs[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Switches Vilya to animation 70 with the GiveOrder action, then picks the speech bubble
        /// and shout for iThrowPatternToUse. Update's states 1 and 3 treat Vilya leaving animation
        /// 70 as the end of the order. A value with no branch keeps whatever bubble was set before.
        /// </summary>
        public void VilyaOrderAnimation()
        {
            xVilyaAI.xOwner.xRenderComponent.SwitchAnimation(70);
            xVilyaAI.enAction = VilyaTheSecond.Action.GiveOrder;


            if (iThrowPatternToUse == 0)
            {
                xVilyaAI.enBubbleType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Pass;
                Program.game.xSoundSystem.PlayCue("Shout_LineThrow", xVilyaAI.xOwner.xTransform);
            }
            else if (iThrowPatternToUse == 1)
            {
                xVilyaAI.enBubbleType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Line;
                Program.game.xSoundSystem.PlayCue("Shout_RunAndThrow", xVilyaAI.xOwner.xTransform);
            }
            else if (iThrowPatternToUse == 2)
            {
                xVilyaAI.enBubbleType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Zigzag;
                Program.game.xSoundSystem.PlayCue("Shout_ThrowZigZag", xVilyaAI.xOwner.xTransform);
            }
            else if (iThrowPatternToUse == 3)
            {
                xVilyaAI.enBubbleType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Sheepman;
                Program.game.xSoundSystem.PlayCue("Shout_SuperScrew", xVilyaAI.xOwner.xTransform);
            }
            else if (iThrowPatternToUse == 4)
            {
                xVilyaAI.enBubbleType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_ZigzagSpecial;
                Program.game.xSoundSystem.PlayCue("Shout_ThrowZigZagB", xVilyaAI.xOwner.xTransform);
            }
            else if (iThrowPatternToUse == 1337)
            {
                xVilyaAI.enBubbleType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Revive;
                Program.game.xSoundSystem.PlayCue("Shout_Resurrect", xVilyaAI.xOwner.xTransform);
            }
        }

        /// <summary>
        /// Resets Vilya's AI and clears her stasis immunity. A server also sends instruction 5 so
        /// clients do the same; a client running it from that instruction is not a server, so it
        /// sends nothing back.
        /// </summary>
        public void ResetVilya()
        {
            xVilyaAI.Reset();
            xVilyaAI.xOwner.xBaseStats.bStasisImmune = false;
            if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(5);
            }
        }
        
        /// <summary>
        /// Runs once per frame. It first advances the barricade animation; then, only while the
        /// fight runs, it prunes smoke, checks for defeat, takes one iState step and one
        /// iTediFrediState step. The two machines meet where throw sequences end: their send-back
        /// blocks set iState to 0, which restarts Vilya's countdown.
        /// </summary>
        public override void Update()
        {
            // In RogueLike, once all three are defeated, the whole frame is skipped, including the
            // barricade animation.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                if (xVilyaAI.xOwner.bDefeated && xFreddyAI.xOwner.bDefeated && xTeddyAI.xOwner.bDefeated)
                {
                    return;
                }
            }

            // Build: iStoneState counts up by one per frame from 1, and every sixth frame lays row
            // iStoneState / 6 − 1. So frame 6 lays row 0, frame 12 row 1 and frame 60 row 9, with
            // the same layout as AddStonesAndCollidersInstantly.
            if (iStoneState > 0)
            {
                iStoneState++;

                if (iStoneState % 6 == 0)
                {
                    int iRow1 = iStoneState / 6 - 1;
                    int iRand = CAS.RandomInVisual.Next(3);

                    SortedAnimated.SortedAnimatedEffects enToSpawn = SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall;
                    if (iRand == 0)
                    {
                        enToSpawn = SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant;
                    }
                    else if (iRand == 1)
                    {
                        enToSpawn = SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig;
                    }

                    lxBarricadeStuff.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(209 + CAS.RandomInVisual.Next(6), 130 + 12 * iRow1), enToSpawn)));

                    iRand = CAS.RandomInVisual.Next(3);

                    enToSpawn = SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall;
                    if (iRand == 0)
                    {
                        enToSpawn = SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant;
                    }
                    else if (iRand == 1)
                    {
                        enToSpawn = SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig;
                    }

                    lxBarricadeStuff.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(557 + CAS.RandomInVisual.Next(6), 130 + 12 * iRow1), enToSpawn)));

                    lxBarricadeStuff.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(345 + 9 * iRow1, 246), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small)));

                    if (iRow1 < 6)
                    {
                        lxBarricadeStuff.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(369 + 8 * iRow1, 123), SoG.SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small)));
                    }

                    // Row 9 arrives at iStoneState 60 and ends the build.
                    if (iRow1 == 9)
                    {
                        iStoneState = 0;
                    }
                }
            }
            else if (iStoneState < 0)
            {
                // Teardown: instruction 105 sets −1, so the first Update makes it −2, then −3, and
                // so on. On each even count the oldest item switches to animation 2 and leaves the
                // list, one item every second frame. Once the list is empty the state returns to
                // 0.
                iStoneState--;

                int iWhichRow = -iStoneState;

                if (iWhichRow % 2 == 0)
                {
                    if (lxBarricadeStuff.Count > 0)
                    {
                        lxBarricadeStuff[0].xRenderComponent.AsAnimated().SwitchAnimation(2);
                        lxBarricadeStuff.RemoveAt(0);
                    }
                    else
                    {
                        iStoneState = 0;
                    }
                }
            }

            // Everything below runs only while the fight is on; barricade animation above keeps
            // running regardless.
            if (iEncounterState == -1)
            {
                return;
            }

            // RemoveAt(i--) steps the index back so the entry that slides into slot i is checked
            // as well.
            for (Int32 i = 0; i < lxSmokeBombs.Count; i++)
            {
                if (lxSmokeBombs[i].bToBeDestroyed)
                {
                    lxSmokeBombs.RemoveAt(i--);
                }
            }

            // Non-clients end the fight when all three are defeated. They apply instruction 103
            // locally, send it to clients, and skip the rest of the frame.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (xVilyaAI.xOwner.bDefeated && xFreddyAI.xOwner.bDefeated && xTeddyAI.xOwner.bDefeated)
                {
                    OnInstruction(103);
                    SendNetworkInstruction(103);
                    return;
                }
            }

            // The value is 3 normally and 5 when DifficultySetting is above 0. It is only ever
            // tested for > 3, so it works as a harder-setting flag for the smoke phases.
            Int32 iDifficultySnapshot = 3;
            if (CAS.DifficultySetting > 0)
            {
                iDifficultySnapshot += 2;
            }

            if (iState == 0)
            {
                // Only non-clients count down and pick orders; clients follow through instructions
                // 3, 0 and 4. The countdown pauses while Vilya is defeated.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (!xVilyaAI.xOwner.bDefeated)
                    {
                        iCounter++;

                        // The countdown is 400 − 50 × DifficultySetting frames: 400 on setting 0
                        // and 300 on setting 2.
                        Int32 iMaxDefaultTimer = 400 - CAS.DifficultySetting * 50;

                        if (iCounter >= iMaxDefaultTimer)
                        {
                            // Orders wait while Vilya's iMeriGoRoundLogic is non-zero. iCounter
                            // keeps counting past the limit, so the order fires on the first frame
                            // it returns to 0.
                            if (xVilyaAI.iMeriGoRoundLogic == 0)
                            {
                                // With all three alive, turns alternate between a throw order and
                                // a smoke shuffle; with fewer, Vilya orders a revive.
                                if (GetLivingEnemies() == 3)
                                {
                                    if (iFunnyStuffDone % 2 == 0)
                                    {
                                        if (CAS.DebugAssert(true))
                                        {
                                            CAS.AddChatMessage("Orderdags!");
                                        }

                                        // The pattern is an HP band plus RandomInLogic.Next(2).
                                        // The band is 0 at 75% HP or more, 1 below 75%, 2 below
                                        // 50% and 3 below 25%. Vilya at 60% gives band 1, so
                                        // pattern 1 or 2; below 25% gives pattern 3 or 4.
                                        Int32 iValid = CAS.RandomInLogic.Next(2);

                                        Int32 iDifficultyToUse = 0;


                                        if (xVilyaAI.xOwner.xBaseStats.HPAsPercentage < .25f)
                                        {
                                            iDifficultyToUse = 3; //IMPOSSIBURR
                                        }
                                        else if (xVilyaAI.xOwner.xBaseStats.HPAsPercentage < .5f)
                                        {
                                            iDifficultyToUse = 2; //NORMUR
                                        }
                                        else if (xVilyaAI.xOwner.xBaseStats.HPAsPercentage < .75f)
                                        {
                                            iDifficultyToUse = 1; //ENZY
                                        }

                                        iThrowPatternToUse = iDifficultyToUse + iValid;

                                        this.iState = 1;
                                        this.iCounter = 0;

                                        VilyaOrderAnimation();

                                        // Clients get the pattern as instruction 3's single float
                                        // so they show the same order.
                                        Single[] fParams = new Single[1];
                                        fParams[0] = this.iThrowPatternToUse;
                                        SendNetworkInstruction(3, fParams);
                                    }
                                    else
                                    {
                                        // SetupSmoke runs its three-alive branch here because
                                        // GetLivingEnemies just returned 3, and it moves iState to
                                        // 11.
                                        SetupSmoke();
                                    }

                                    iFunnyStuffDone++;
                                }
                                else
                                {
                                    // With one or two bosses down, Vilya gives the revive order in
                                    // state 3, using the same animation, bubble and shout that
                                    // VilyaOrderAnimation gives for 1337.
                                    this.iState = 3;
                                    this.iCounter = 0;

                                    xVilyaAI.xOwner.xRenderComponent.SwitchAnimation(70);
                                    xVilyaAI.enAction = VilyaTheSecond.Action.GiveOrder;
                                    xVilyaAI.enBubbleType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Revive;

                                    Program.game.xSoundSystem.PlayCue("Shout_Resurrect", xVilyaAI.xOwner.xTransform);


                                    // Sending 1337 makes a client's VilyaOrderAnimation show the
                                    // revive order.
                                    Single[] fParams = new Single[1];
                                    fParams[0] = 1337;
                                    SendNetworkInstruction(3, fParams);
                                }
                            }
                        }
                    }
                }
            }
            else if (iState == 1)
            {
                // Thirty frames into the order, the chosen pattern starts its throw sequence, but
                // only if all three are still alive. Each start draws a fresh seed, which
                // TeddyFreddySideJump passes on to clients.
                iCounter++;

                if (iCounter == 30)
                {
                    if (GetLivingEnemies() == 3)
                    {
                        Int32 iSeedToUse = CAS.RandomInLogic.Next(10000);

                        if (iThrowPatternToUse == 0)
                        {
                            // Patterns 0 and 1 both draw random side Y values from 135 to 234.
                            // They differ only in starting the plain exchange (state 10) or the
                            // dash (state 17).
                            TeddyFreddySideJump(new Vector2(195, 135 + CAS.RandomInLogic.Next(100)), new Vector2(580, 135 + CAS.RandomInLogic.Next(100)), 10, iSeedToUse);
                        }
                        else if (iThrowPatternToUse == 1)
                        {
                            TeddyFreddySideJump(new Vector2(195, 135 + CAS.RandomInLogic.Next(100)), new Vector2(580, 135 + CAS.RandomInLogic.Next(100)), 17, iSeedToUse);
                        }
                        else if (iThrowPatternToUse == 2)
                        {
                            // Pattern 2 fixes both sides at Y 135 and starts the moderate scales
                            // in state 20.
                            Vector2 v2SideLeft = new Vector2(195, 135);
                            Vector2 v2SideRight = new Vector2(580, 135);

                            TeddyFreddySideJump(v2SideLeft, v2SideRight, 20, iSeedToUse);
                        }
                        else if (iThrowPatternToUse == 3)
                        {
                            TeddyFreddySuperThrowSetup();
                        }
                        else if (iThrowPatternToUse == 4)
                        {
                            // Pattern 4 puts both brothers into UltraSpeed with sides at Y 135 and
                            // 235, then starts the super scales in state 25.
                            Vector2 v2SideLeft = new Vector2(195, 135);
                            Vector2 v2SideRight = new Vector2(580, 235);

                            xFreddyAI.UltraSpeed();
                            xTeddyAI.UltraSpeed();

                            TeddyFreddySideJump(v2SideLeft, v2SideRight, 25, iSeedToUse);
                        }
                    }
                }

                // Vilya leaving animation 70 ends the order. State 2 has no step in Update, so
                // iState stays there until a throw sequence's send-back block sets it to 0.
                if (xVilyaAI.xOwner.xRenderComponent.iActiveAnimation != 70)
                {
                    ResetVilya();

                    this.iState = 2;
                    this.iCounter = 0;
                }
            }
            else if (iState == 3)
            {
                this.iCounter++;

                // Thirty frames into the revive order, any defeated brother is revived.
                if (iCounter == 30)  //enable Teddy and Freddy
                {
                    if (xFreddyAI.xOwner.bDefeated)
                    {
                        xFreddyAI.Revive();
                    }

                    if (xTeddyAI.xOwner.bDefeated)
                    {
                        xTeddyAI.Revive();
                    }
                }

                // When the order ends, iCounter is set to −120, which adds 120 frames to the next
                // countdown: 520 frames in all on setting 0.
                if (xVilyaAI.xOwner.xRenderComponent.iActiveAnimation != 70)
                {
                    ResetVilya();

                    this.iState = 0;
                    this.iCounter = -120;
                }
            }

            // Runs on every role. Each boss waiting for the go-ahead is nudged into its smoke
            // bomb, then the code counts how many are already in smoke. When all three are, the
            // bosses are shuffled across the smoke spots and the spin phase begins.
            if (iState == 11)
            {
                if (xFreddyAI.enAction == TediBrawler_MK2.Action.WaitingForSmokeGoAhead)
                {
                    xFreddyAI.DoSmokeBomb();
                }

                if (xTeddyAI.enAction == TediBrawler_MK2.Action.WaitingForSmokeGoAhead)
                {
                    xTeddyAI.DoSmokeBomb();
                }

                if (xVilyaAI.enAction == VilyaTheSecond.Action.WaitingForSmokeGoAhead)
                {
                    xVilyaAI.DoSmokeBomb();
                }

                int iNumInSmoke = 0;

                if (xFreddyAI.enAction == TediBrawler_MK2.Action.InSmoke)
                {
                    iNumInSmoke++;
                }

                if (xTeddyAI.enAction == TediBrawler_MK2.Action.InSmoke)
                {
                    iNumInSmoke++;
                }

                if (xVilyaAI.enAction == VilyaTheSecond.Action.InSmoke)
                {
                    iNumInSmoke++;
                }

                // On harder settings, middle bombs are added. Trace with two bosses in smoke and
                // two bombs listed: 2 < 3 adds the bomb at (339, 189), then 3 < 4 adds the one at
                // (436, 189), and on the next frame neither test passes.
                if (iDifficultySnapshot > 3)
                {
                    if (iNumInSmoke >= 1)
                    {
                        if (lxSmokeBombs.Count < iNumInSmoke + 1)
                        {
                            SortedAnimated saBomb1 = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(345 - 6, 189), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_SmokeBombMid, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            saBomb1.xRenderComponent.AsAnimated().SwitchAnimation(1);
                            lxSmokeBombs.Add(saBomb1);
                        }

                        if (iNumInSmoke >= 2)
                        {
                            if (lxSmokeBombs.Count < iNumInSmoke + 2)
                            {
                                SortedAnimated saBomb2 = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(442 - 6, 189), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_SmokeBombMid, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                saBomb2.xRenderComponent.AsAnimated().SwitchAnimation(1);
                                lxSmokeBombs.Add(saBomb2);
                            }
                        }
                    }
                }

                // HardShuffle reads the first three entries of the shuffled spot list, so
                // lxSmokeBombs must hold at least three bombs by the time all three bosses are in
                // smoke.
                if (iNumInSmoke == 3)
                {
                    iState = 12;
                    iCounter = 0;

                    Shuffle();
                }
            }

            // Timeline on normal settings: Freddy's spin indicator and smoke removal come at frame
            // 1, Teddy's at 31, and Vilya's at 61 with a 60-frame indicator and the sound. The
            // brothers switch to animation 63 at 84, the smoke bursts and Vilya attacks at 91, the
            // brothers attack at 92, and the phase ends at 121. On harder settings the sound moves
            // to 71 and everything from animation 63 onward comes 10 frames later.
            if (iState == 12)
            {
                iCounter++;

                int iDelay = 1;
                int iSpacing = 30;
                int iSpinLength = 40;

                int iMidCounter = 30;

                int iMidCounterExtra = 0;

                if (iDifficultySnapshot > 3)
                {
                    iMidCounter += 10;
                    iMidCounterExtra += 10;
                }

                int iEndCounter = 30;

                if (iCounter == iDelay)
                {
                    xFreddyAI.DoSuperSpinIndicator(iSpinLength);
                    xFreddyAI.xOwner.xRenderComponent.SwitchAnimation(62);

                    KillSmokeAtEnemy(xFreddyAI.xOwner);
                }

                if (iCounter == iDelay + iSpacing)
                {
                    xTeddyAI.DoSuperSpinIndicator(iSpinLength);
                    xTeddyAI.xOwner.xRenderComponent.SwitchAnimation(62);

                    KillSmokeAtEnemy(xTeddyAI.xOwner);
                }

                if (iCounter == iDelay + iSpacing * 2)
                {
                    xVilyaAI.DoSuperSpinIndicator((Int32)(iSpinLength * 1.5f));
                    xVilyaAI.xOwner.xRenderComponent.SwitchAnimation(62);

                    KillSmokeAtEnemy(xVilyaAI.xOwner);
                }

                if (iCounter == iDelay + iSpacing * 2 + iMidCounterExtra)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("SuperSpinAttack");
                }

                // The brothers switch animation 7 frames before Vilya's attack, and they attack
                // one frame after her.
                if (iCounter == iDelay + iSpacing * 2 + iMidCounter - 7)
                {
                    xFreddyAI.xOwner.xRenderComponent.SwitchAnimation(63);
                    xTeddyAI.xOwner.xRenderComponent.SwitchAnimation(63);
                }
                
                // Each listed bomb leaves an end effect at its spot and is flagged; the pruning
                // loop at the top of the next Update removes the flagged entries.
                if (iCounter == iDelay + iSpacing * 2 + iMidCounter)
                {
                    foreach (SortedAnimated saSmoke in this.lxSmokeBombs)
                    {
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(saSmoke.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_SmokeBombEnd));
                        saSmoke.bToBeDestroyed = true;
                    }

                    xVilyaAI.DoSuperSpinAttack();
                }

                if (iCounter == iDelay + iSpacing * 2 + iMidCounter + 1)
                {
                    xFreddyAI.DoSuperSpinAttack();
                    xTeddyAI.DoSuperSpinAttack();
                }

                // At the end Vilya is reset, and the brothers' knockback resistance, death
                // immunity, stasis immunity and stasis modifier are set to −1, false, false and 1.
                // iState 0 then restarts the countdown from 0.
                if (iCounter == iDelay + iSpacing * 2 + iMidCounter + iEndCounter)
                {
                    iState = 0;
                    iCounter = 0;

                    ResetVilya();

                    xTeddyAI.xOwner.xBaseStats.iKnockbackResistance = -1;
                    xTeddyAI.xOwner.xBaseStats.bDeathImmune = false;
                    xTeddyAI.xOwner.xBaseStats.bStasisImmune = false;
                    xTeddyAI.xOwner.xBaseStats.fStasisModifier = 1f;

                    xFreddyAI.xOwner.xBaseStats.iKnockbackResistance = -1;
                    xFreddyAI.xOwner.xBaseStats.bDeathImmune = false;
                    xFreddyAI.xOwner.xBaseStats.fStasisModifier = 1f;
                    xFreddyAI.xOwner.xBaseStats.bStasisImmune = false;
                }
            }

            #region tedDi fraydney
            // Plain exchange: once both brothers wait for the go-ahead, each throws at the other's
            // current position. A client takes this step only after the server's matching
            // instruction 6, and a server sends one per throw.
            if (iTediFrediState == 10)
            {
                if (xFreddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || iClientReportedThrowsFromServer > iThrowsHappened)
                    {
                        iThrowsHappened++;

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            this.SendNetworkInstruction(6);
                        }

                        iTediFrediState = 11;
                        iTediFrediCounter = 0;

                        xFreddyAI.PrepareThrowWeapon(xTeddyAI.xOwner.xTransform.v2Pos, xTeddyAI.xOwner);
                        xTeddyAI.PrepareThrowWeapon(xFreddyAI.xOwner.xTransform.v2Pos, xFreddyAI.xOwner);
                    }
                }
            }
            else if (iTediFrediState == 11)
            {
                // The pause between throws is max(50 − 15 × DifficultySetting, 20) frames with
                // both holding their weapons: 50, then 35, then 20 from setting 2 on. The == test
                // works because the counter rises by one from 0. After 4 + DifficultySetting
                // throws the brothers go back to the fight; until then TeddyFreddyNewThrow moves
                // them and state 10 repeats.
                Int32 iMaxThrows = 4 + CAS.DifficultySetting;

                if (xFreddyAI.enAction == TediBrawler_MK2.Action.GotWeaponBack && xTeddyAI.enAction == TediBrawler_MK2.Action.GotWeaponBack)
                {
                    iTediFrediCounter++;

                    if (iTediFrediCounter == Math.Max(50 - CAS.DifficultySetting * 15, 20))
                    {
                        if (iMaxThrows > iThrowsHappened)
                        {
                            TeddyFreddyNewThrow();
                            iTediFrediState = 10;
                            iTediFrediCounter = 0;
                        }
                        else
                        {
                            #region Send teddy and freddy back
                            iState = 0;
                            iCounter = 0;

                            iTediFrediState = 0;

                            xFreddyAI.GoBackIntoFight();
                            xTeddyAI.GoBackIntoFight();
                            #endregion
                        }
                    }
                }
            }
            else if (iTediFrediState == 12)
            {
                // Super throw start: when both are ready, only the brother with the larger X
                // throws a plain weapon at the other.
                if (xFreddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || iClientReportedThrowsFromServer > iThrowsHappened)
                    {
                        iThrowsHappened++;

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            this.SendNetworkInstruction(6);
                        }

                        iTediFrediState = 13;
                        iTediFrediCounter = 0;

                        TediBrawler_MK2 xUp;
                        TediBrawler_MK2 xDown;

                        // States 12 and 13 pick the thrower as the brother with the larger X,
                        // while states 14 to 101 pick the one with the smaller X.
                        if (xFreddyAI.xOwner.xTransform.v2Pos.X > xTeddyAI.xOwner.xTransform.v2Pos.X)
                        {
                            xUp = xFreddyAI;
                        }
                        else
                        {
                            xUp = xTeddyAI;
                        }

                        xDown = GetTheOtherBrother(xUp);

                        xUp.PrepareThrowWeapon(xDown.xOwner.xTransform.v2Pos, xDown.xOwner);
                    }
                }
            }
            else if (iTediFrediState == 13)
            {
                TediBrawler_MK2 xUp;
                TediBrawler_MK2 xDown;

                if (xFreddyAI.xOwner.xTransform.v2Pos.X > xTeddyAI.xOwner.xTransform.v2Pos.X)
                {
                    xUp = xFreddyAI;
                }
                else
                {
                    xUp = xTeddyAI;
                }

                xDown = GetTheOtherBrother(xUp);

                if (xDown.enAction == TediBrawler_MK2.Action.GotWeaponBack)
                {
                    iTediFrediCounter++;

                    // Fifty frames after the catcher has its weapon back, both brothers move to
                    // fixed side spots at Y 185 and state 14 follows. This throw adds nothing to
                    // iThrowsHappened.
                    if (iTediFrediCounter == 50)
                    {
                        TeddyFreddyNewThrow(new Vector2(195, 185), new Vector2(580, 185));
                        iTediFrediState = 14;
                    }
                }
            }
            else if (iTediFrediState == 14) //special weapon throw
            {
                // Once both are ready, the brother now on the smaller X makes the super throw.
                // Unlike states 10 and 12, this step has no client gate and sends no instruction
                // 6.
                if (xFreddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead)
                {
                    iTediFrediState = 15;
                    iTediFrediCounter = 0;

                    TediBrawler_MK2 xUp;
                    TediBrawler_MK2 xDown;

                    if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                    {
                        xUp = xFreddyAI;
                    }
                    else
                    {
                        xUp = xTeddyAI;
                    }

                    xDown = GetTheOtherBrother(xUp);

                    xUp.PrepareSUPERThrowWeapon(xDown.xOwner.xTransform.v2Pos, xDown.xOwner);
                }
            }
            else if (iTediFrediState == 15) //special weapon throw
            {
                TediBrawler_MK2 xUp;
                TediBrawler_MK2 xDown;

                if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                {
                    xUp = xFreddyAI;
                }
                else
                {
                    xUp = xTeddyAI;
                }

                xDown = GetTheOtherBrother(xUp);

                // After the receiver has held its weapon for 50 frames, it super-throws back at
                // the first thrower, and state 100 follows.
                if (xDown.enAction == TediBrawler_MK2.Action.GotWeaponBack)
                {
                    iTediFrediCounter++;

                    if (iTediFrediCounter == 50)
                    {
                        xDown.PrepareSUPERThrowWeapon(xUp.xOwner.xTransform.v2Pos, xUp.xOwner);
                        iTediFrediState = 100;
                        iTediFrediCounter = 0;
                    }
                }
            }
            else if (iTediFrediState == 16)
            {
                TediBrawler_MK2 xUp;
                TediBrawler_MK2 xDown;

                if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                {
                    xUp = xFreddyAI;
                }
                else
                {
                    xUp = xTeddyAI;
                }

                xDown = GetTheOtherBrother(xUp);

                if (xUp.enAction == TediBrawler_MK2.Action.GotWeaponBack)
                {
                    xDown.enAction = TediBrawler_MK2.Action.GotWeaponBack;
                    iTediFrediCounter = 0;
                    iTediFrediState = 11;
                    iThrowsHappened = 100; //have it go back to "normal" throws
                }
            }
            else if (iTediFrediState == 100)
            {
                TediBrawler_MK2 xUp;
                TediBrawler_MK2 xDown;

                if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                {
                    xUp = xFreddyAI;
                }
                else
                {
                    xUp = xTeddyAI;
                }

                xDown = GetTheOtherBrother(xUp);

                // Waits until the first super thrower has held its weapon for 50 frames, then has
                // it throw a plain weapon at the other brother.
                if (xUp.enAction == TediBrawler_MK2.Action.GotWeaponBack)
                {
                    iTediFrediCounter++;

                    if (iTediFrediCounter == 50)
                    {
                        xUp.PrepareThrowWeapon(xDown.xOwner.xTransform.v2Pos, xDown.xOwner);
                        iTediFrediState = 101;
                    }
                }
            }
            else if (iTediFrediState == 101)
            {
                TediBrawler_MK2 xUp;
                TediBrawler_MK2 xDown;

                if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                {
                    xUp = xFreddyAI;
                }
                else
                {
                    xUp = xTeddyAI;
                }

                xDown = GetTheOtherBrother(xUp);

                // Once that weapon is caught, the thrower is marked as holding its weapon too, so
                // state 11's both-ready check passes. iThrowsHappened of 100 then makes state 11
                // send the brothers back after its pause, on settings below 96.
                if (xDown.enAction == TediBrawler_MK2.Action.GotWeaponBack)
                {
                    xUp.enAction = TediBrawler_MK2.Action.GotWeaponBack;
                    iTediFrediCounter = 0;
                    iTediFrediState = 11;
                    iThrowsHappened = 100; //have it go back to "normal" throws
                }
            }
            #endregion

            #region TediDi dash
            // Dash: each brother, at UltraSpeed, throws at the other's X along its own Y, a
            // horizontal line. The client gate and instruction 6 work as in state 10.
            if (iTediFrediState == 17)
            {
                if (xFreddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || iClientReportedThrowsFromServer > iThrowsHappened)
                    {
                        iThrowsHappened++;

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            this.SendNetworkInstruction(6);
                        }

                        iTediFrediState = 18;
                        iTediFrediCounter = 0;

                        xFreddyAI.UltraSpeed();
                        xTeddyAI.UltraSpeed();

                        xFreddyAI.PrepareThrowWeapon(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y), xTeddyAI.xOwner);
                        xTeddyAI.PrepareThrowWeapon(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y), xFreddyAI.xOwner);
                        
                    }
                }
            }
            else if (iTediFrediState == 18)
            {
                iTediFrediCounter++;

                // After 60 frames, or 36 on settings above 0, the catch points move to each
                // brother's own X and the other's Y, and state 19 waits for both catches.
                int iCatchCounter = 60;

                if (CAS.DifficultySetting > 0)
                {
                    iCatchCounter = 36;
                }

                if (iTediFrediCounter >= iCatchCounter)
                {
                    xTeddyAI.AdjustThrowWeaponCatchPosition(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y));
                    xFreddyAI.AdjustThrowWeaponCatchPosition(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y));

                    iTediFrediCounter = 0;

                    iTediFrediState = 19;
                }                
            }
            else if (iTediFrediState == 19) //wait for both to get back to each other
            {
                Int32 iMaxThrows = 4 + CAS.DifficultySetting;

                if (xFreddyAI.enAction == TediBrawler_MK2.Action.GotWeaponBack && xTeddyAI.enAction == TediBrawler_MK2.Action.GotWeaponBack)
                {
                    iTediFrediCounter++;

                    if (iTediFrediCounter >= 50)
                    {
                        if (iMaxThrows > iThrowsHappened)
                        {
                            // A client waits here until iTediFrediCounter reaches 200 for
                            // instruction 7's positions. The counter arrives at 50, so the wait
                            // lasts at most 150 frames, after which the client falls back to
                            // positions from its own randSidePos.
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && v2RightSidePosPass == Vector2.Zero && iTediFrediCounter < 200)
                            {
                                //wait for side positions            
                            }
                            else
                            {
                                Vector2 v2LeftSide = new Vector2(195, 135 + randSidePos.Next(100));
                                Vector2 v2RightSide = new Vector2(580, 135 + randSidePos.Next(100));

                                // Both random draws happen even when received positions will
                                // override them, so randSidePos advances the same on every side.
                                // Each side's Y is then replaced by the first and second target's
                                // Y; with a single target only the left side changes.
                                List<WorldActor> lxHeroes = Program.game._Enemy_GetTargetList(xFreddyAI, true);

                                if (lxHeroes.Count > 0)
                                {
                                    v2LeftSide.Y = lxHeroes[0].xTransform.v2Pos.Y;
                                }

                                if (lxHeroes.Count > 1)
                                {
                                    v2RightSide.Y = lxHeroes[1].xTransform.v2Pos.Y;
                                }

                                if (v2RightSidePosPass != Vector2.Zero)
                                {
                                    v2RightSide = v2RightSidePosPass;
                                }

                                if (v2LeftSidePosPass != Vector2.Zero)
                                {
                                    v2LeftSide = v2LeftSidePosPass;
                                }

                                TeddyFreddyNewThrow(v2LeftSide, v2RightSide);

                                // The server sends its final positions as instruction 7: left X
                                // and Y, then right X and Y. Clients store them in the pass
                                // fields, and both sides clear those fields below so the next
                                // round waits again.
                                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                                {
                                    Single[] fParams = new Single[4];
                                    fParams[0] = v2LeftSide.X;
                                    fParams[1] = v2LeftSide.Y;
                                    fParams[2] = v2RightSide.X;
                                    fParams[3] = v2RightSide.Y;
                                    this.SendNetworkInstruction(7, fParams);
                                }

                                // The loop returns to 17; once 4 + DifficultySetting throws have
                                // happened, the else branch sends the brothers back.
                                iTediFrediState = 17;
                                iTediFrediCounter = 0;

                                v2RightSidePosPass = Vector2.Zero;
                                v2LeftSidePosPass = Vector2.Zero;
                            }
                        }
                        else
                        {
                            #region Send teddy and freddy back
                            iState = 0;
                            iCounter = 0;

                            iTediFrediState = 0;

                            xFreddyAI.GoBackIntoFight();
                            xTeddyAI.GoBackIntoFight();
                            #endregion
                        }
                    }
                }
            }
            #endregion

            #region TediDi moderately fast scales
            if (iTediFrediState >= 20 && iTediFrediState <= 24)
            {
                // Moderate scales use an offset of 102 / 4 = 25 and four waves. The first wave
                // uses importance 0, later waves 6, and the speed boost is 7 + DifficultySetting.
                Int32 iMaxThrows = 4;

                Int32 iFirstThrowPos = 102 / iMaxThrows;
                
                if (iTediFrediState == 20)
                {
                    if (xFreddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead)
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || iClientReportedThrowsFromServer > iThrowsHappened)
                        {
                            iThrowsHappened++;

                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            {
                                this.SendNetworkInstruction(6); //request wave
                            }

                            iTediFrediState = 21;
                            iTediFrediCounter = 0;

                            Int32 iImportanceLevel = 6; //see GetFrame function

                            if (iThrowsHappened == 1) //first wave, make it medium
                            {
                                iImportanceLevel = 0;
                            }

                            Single fSpeedBoost = 7 + CAS.DifficultySetting;

                            // Each brother aims at the other's X and its own Y + 25. With Freddy
                            // at (195, 150) and Teddy at (580, 200), Freddy aims at (580, 175) and
                            // Teddy at (195, 225).
                            xFreddyAI.PrepareThrowWeapon(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y + iFirstThrowPos), xTeddyAI.xOwner, fSpeedBoost, iImportanceLevel);
                            xTeddyAI.PrepareThrowWeapon(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y + iFirstThrowPos), xFreddyAI.xOwner, fSpeedBoost, iImportanceLevel);

                        }
                    }
                }
                else if (iTediFrediState == 21)
                {
                    iTediFrediCounter++;

                    Int32 iCatchCounter = 14;

                    if (iThrowsHappened == 1) //first wave, catch earlier
                    {
                        // With ClientDelayInFrames 10, the first catch comes at 50 frames; any
                        // delay of 46 or more leaves the 14-frame floor.
                        iCatchCounter = Math.Max(14, 60 - CAS.ClientDelayInFrames);
                    }

                    if (iTediFrediCounter >= iCatchCounter)
                    {
                        // Each brother catches at the point the other aimed at: (580, 175) for
                        // Teddy and (195, 225) for Freddy in the example above, if neither has
                        // moved.
                        xTeddyAI.AdjustThrowWeaponCatchPosition(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y + iFirstThrowPos));
                        xFreddyAI.AdjustThrowWeaponCatchPosition(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y + iFirstThrowPos));

                        iTediFrediCounter = 0;
                        iTediFrediState = 22;
                    }
                }
                else if (iTediFrediState == 22)
                {
                    if (xFreddyAI.enAction == TediBrawler_MK2.Action.GotWeaponBack && xTeddyAI.enAction == TediBrawler_MK2.Action.GotWeaponBack)
                    {
                        // Below four waves, both are set waiting again and the next wave starts at
                        // state 20.
                        if (iThrowsHappened < iMaxThrows)
                        {
                            xFreddyAI.enAction = TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                            xTeddyAI.enAction = TediBrawler_MK2.Action.WaitingForThrowGoAhead;

                            iTediFrediState = 20;
                            iTediFrediCounter = 0;
                        }
                        else
                        {
                            // After four waves, any DifficultySetting of 1 or more chains into the
                            // fast scales at state 153, with both throw counters zeroed. Setting 0
                            // sends the brothers back.
                            if (CAS.DifficultySetting >= 1)
                            {
                                iTediFrediState = 153;
                                iTediFrediCounter = 0;

                                iThrowsHappened = 0;
                                iClientReportedThrowsFromServer = 0;

                                xFreddyAI.enAction = TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                                xTeddyAI.enAction = TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                            }
                            else
                            {
                                #region Send teddy and freddy back
                                iState = 0;
                                iCounter = 0;

                                iTediFrediState = 0;

                                xFreddyAI.GoBackIntoFight();
                                xTeddyAI.GoBackIntoFight();
                                #endregion
                            }
                        }
                    }
                }
            }
            #endregion

            #region Tedi Di fast scales
            else if (iTediFrediState >= 150 && iTediFrediState <= 154)
            {
                // Fast scales work like the moderate waves but subtract the 25 offset, always use
                // importance 6 and catch after a fixed 14 frames. State 153 opens with one
                // offset-free throw that is neither counted nor gated on clients.
                Int32 iMaxThrows = 4;

                Int32 iFirstThrowPos = 102 / iMaxThrows;

                if (iTediFrediState == 150)
                {
                    if (xFreddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead)
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || iClientReportedThrowsFromServer > iThrowsHappened)
                        {
                            iThrowsHappened++;

                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            {
                                this.SendNetworkInstruction(6); //request wave
                            }

                            iTediFrediState = 151;
                            iTediFrediCounter = 0;

                            Int32 iImportanceLevel = 6; //see GetFrame function
                            Single fSpeedBoost = 7 + CAS.DifficultySetting;

                            xFreddyAI.PrepareThrowWeapon(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y - iFirstThrowPos), xTeddyAI.xOwner, fSpeedBoost, iImportanceLevel);
                            xTeddyAI.PrepareThrowWeapon(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y - iFirstThrowPos), xFreddyAI.xOwner, fSpeedBoost, iImportanceLevel);

                        }
                    }
                }
                else if (iTediFrediState == 151)
                {
                    iTediFrediCounter++;

                    Int32 iCatchCounter = 14;

                    if (iTediFrediCounter >= iCatchCounter)
                    {
                        xTeddyAI.AdjustThrowWeaponCatchPosition(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y - iFirstThrowPos));
                        xFreddyAI.AdjustThrowWeaponCatchPosition(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y - iFirstThrowPos));

                        iTediFrediCounter = 0;
                        iTediFrediState = 152;
                    }
                }
                else if (iTediFrediState == 152)
                {
                    if (xFreddyAI.enAction == TediBrawler_MK2.Action.GotWeaponBack && xTeddyAI.enAction == TediBrawler_MK2.Action.GotWeaponBack)
                    {
                        // The loop returns to 150 until four counted waves have run, then the
                        // brothers are sent back.
                        if (iThrowsHappened < iMaxThrows)
                        {
                            xFreddyAI.enAction = TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                            xTeddyAI.enAction = TediBrawler_MK2.Action.WaitingForThrowGoAhead;

                            iTediFrediState = 150;
                            iTediFrediCounter = 0;
                        }
                        else if (CAS.DifficultySetting >= 100)
                        {
                            iTediFrediState = 150;
                            iTediFrediCounter = 0;
                        }
                        else
                        {
                            #region Send teddy and freddy back
                            iState = 0;
                            iCounter = 0;

                            iTediFrediState = 0;

                            xFreddyAI.GoBackIntoFight();
                            xTeddyAI.GoBackIntoFight();
                            #endregion
                        }
                    }
                }
                else if (iTediFrediState == 153)
                {
                    // The opening throw aims straight at the other's X along each brother's own Y.
                    // State 154 then re-arms both brothers and hands over to 150.
                    if (xFreddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead)
                    {
                        iTediFrediState = 154;
                        iTediFrediCounter = 0;

                        Int32 iImportanceLevel = 6; //see GetFrame function
                        Single fSpeedBoost = 7 + CAS.DifficultySetting;

                        xFreddyAI.PrepareThrowWeapon(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y), xTeddyAI.xOwner, fSpeedBoost, iImportanceLevel);
                        xTeddyAI.PrepareThrowWeapon(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y), xFreddyAI.xOwner, fSpeedBoost, iImportanceLevel);
                    }
                }
                else if (iTediFrediState == 154)
                {
                    if (xFreddyAI.enAction == TediBrawler_MK2.Action.GotWeaponBack && xTeddyAI.enAction == TediBrawler_MK2.Action.GotWeaponBack)
                    {
                        xFreddyAI.enAction = TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                        xTeddyAI.enAction = TediBrawler_MK2.Action.WaitingForThrowGoAhead;

                        iTediFrediState = 150;
                        iTediFrediCounter = 0;
                    }
                }
            }
            #endregion

            #region Tedi Di super scales
            if (iTediFrediState >= 25 && iTediFrediState <= 29)
            {
                // Super scales use six waves with an offset of 102 / 6 = 17, and the thrower pair
                // is ordered by X each wave.
                Int32 iMaxThrows = 6;

                Int32 iFirstThrowPos = 102 / iMaxThrows;

                if (iTediFrediState == 25)
                {
                    if (xFreddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == TediBrawler_MK2.Action.WaitingForThrowGoAhead)
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || iClientReportedThrowsFromServer > iThrowsHappened)
                        {
                            iThrowsHappened++;

                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            {
                                this.SendNetworkInstruction(6); //request wave
                            }

                            // The offset's direction flips every wave: throw 1 gives 1, throw 2
                            // gives −1, throw 3 gives 1 again.
                            Int32 iRandomDir = (iThrowsHappened % 2 == 0) ? -1 : 1; //even is a -1, odd is 1                            

                            iTediFrediState = 26;
                            iTediFrediCounter = 0;

                            TediBrawler_MK2 xUp;
                            TediBrawler_MK2 xDown;

                            if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                            {
                                xUp = xFreddyAI;
                            }
                            else
                            {
                                xUp = xTeddyAI;
                            }

                            xDown = GetTheOtherBrother(xUp);

                            Int32 iImportanceLevel = 6; //see GetFrame function

                            Single fSpeedBoost = 7 + CAS.DifficultySetting;

                            // With xUp at (195, 150), xDown at (580, 200) and a direction of 1,
                            // xDown aims at (195, 183) and xUp aims at (580, 167).
                            xDown.PrepareThrowWeapon(new Vector2(xUp.xOwner.xTransform.v2Pos.X, xDown.xOwner.xTransform.v2Pos.Y - iFirstThrowPos * iRandomDir), xUp.xOwner, fSpeedBoost, iImportanceLevel);
                            xUp.PrepareThrowWeapon(new Vector2(xDown.xOwner.xTransform.v2Pos.X, xUp.xOwner.xTransform.v2Pos.Y + iFirstThrowPos * iRandomDir), xDown.xOwner, fSpeedBoost, iImportanceLevel);

                        }
                    }
                }
                else if (iTediFrediState == 26)
                {
                    iTediFrediCounter++;

                    Int32 iCatchCounter = 14;

                    if (iTediFrediCounter >= iCatchCounter)
                    {
                        Int32 iRandomDir = (iThrowsHappened % 2 == 0) ? -1 : 1; //even is a -1, odd is 1

                        TediBrawler_MK2 xUp;
                        TediBrawler_MK2 xDown;

                        if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                        {
                            xUp = xFreddyAI;
                        }
                        else
                        {
                            xUp = xTeddyAI;
                        }

                        xDown = GetTheOtherBrother(xUp);

                        // Each brother catches where the other aimed, using the same direction
                        // recomputed from the unchanged iThrowsHappened. In the example above, xUp
                        // catches at (195, 183) and xDown at (580, 167).
                        xUp.AdjustThrowWeaponCatchPosition(new Vector2(xUp.xOwner.xTransform.v2Pos.X, xDown.xOwner.xTransform.v2Pos.Y - iFirstThrowPos * iRandomDir));
                        xDown.AdjustThrowWeaponCatchPosition(new Vector2(xDown.xOwner.xTransform.v2Pos.X, xUp.xOwner.xTransform.v2Pos.Y + iFirstThrowPos * iRandomDir));
                        

                        iTediFrediCounter = 0;
                        iTediFrediState = 27;
                    }
                }
                else if (iTediFrediState == 27)
                {
                    if (xFreddyAI.enAction == TediBrawler_MK2.Action.GotWeaponBack && xTeddyAI.enAction == TediBrawler_MK2.Action.GotWeaponBack)
                    {
                        if (iThrowsHappened < iMaxThrows)
                        {
                            xFreddyAI.enAction = TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                            xTeddyAI.enAction = TediBrawler_MK2.Action.WaitingForThrowGoAhead;

                            iTediFrediState = 25;
                            iTediFrediCounter = 0;
                        }
                        else
                        {
                            #region Send teddy and freddy back
                            iState = 0;
                            iCounter = 0;

                            iTediFrediState = 0;

                            xFreddyAI.GoBackIntoFight();
                            xTeddyAI.GoBackIntoFight();
                            #endregion
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// When a brother dies during state 0, this restarts Vilya's countdown from 0, so the next
        /// order waits a full timer. In other states it changes nothing.
        /// </summary>
        public void TeddyOrFreddyDied()
        {
            if (iState == 0)
            {
                iCounter = 0;
            }
        }

        /// <summary>
        /// Returns Freddy for Teddy, and Teddy for any other argument. The throw states pick one
        /// brother by X and take the other with this.
        /// </summary>
        public TediBrawler_MK2 GetTheOtherBrother(TediBrawler_MK2 xTeddyOrFreddy)
        {
            if (xTeddyOrFreddy == xTeddyAI)
            {
                return xFreddyAI;
            }
            else
            {
                return xTeddyAI;
            }
        }

        /// <summary>
        /// Shuffles the positions of all listed smoke bombs with randShuffle, then places Teddy,
        /// Freddy and Vilya on the first three. With more than three bombs, the extra spots only
        /// widen the choice.
        /// </summary>
        public void HardShuffle()
        {
            List<Enemy> lxBosses = new List<Enemy>();
            List<Vector2> lv2Spots = new List<Vector2>();

            lxBosses.Add(xTeddyAI.xOwner);
            lxBosses.Add(xFreddyAI.xOwner);
            lxBosses.Add(xVilyaAI.xOwner);

            foreach (SortedAnimated saSmoke in this.lxSmokeBombs)
            {
                lv2Spots.Add(saSmoke.xRenderComponent.xTransform.v2Pos);
            }

            Utility.ShuffleList(lv2Spots, randShuffle);

            for (int i = 0; i < 3; i++)
            {
                lxBosses[i].xTransform.SetBoth(lv2Spots[i]);
            }
        }

        public void Shuffle()
        {
            HardShuffle();
        }

        /// <summary>
        /// Counts bosses with HP above 0. Update uses it to require all three alive before a throw
        /// or smoke order, while its end-of-fight check reads bDefeated instead.
        /// </summary>
        public Int32 GetLivingEnemies()
        {
            Int32 iLivingEnemies = 0;

            if (xTeddyAI.xOwner.xBaseStats.iHP > 0)
            {
                iLivingEnemies++;
            }
            if (xFreddyAI.xOwner.xBaseStats.iHP > 0)
            {
                iLivingEnemies++;
            }
            if (xVilyaAI.xOwner.xBaseStats.iHP > 0)
            {
                iLivingEnemies++;
            }

            return iLivingEnemies;
        }

        /// <summary>
        /// When all three are alive, sorts them by X and sends the leftmost to (291, 189), the
        /// middle one to (387, 189) and the rightmost to (485, 189), so no boss has to cross
        /// another. With fewer alive it does nothing. Example: Teddy at X 500, Freddy at 300 and
        /// Vilya at 400 sort to Freddy, Vilya, Teddy, so Freddy goes left and Teddy right.
        /// </summary>
        public void SetupSmoke()
        {
            Dictionary<EnemyCodex.EnemyTypes, Int32> dixIndex = new Dictionary<EnemyCodex.EnemyTypes, Int32>();
            List<Enemy> axEnemies = new List<Enemy>();

            dixIndex.Add(EnemyCodex.EnemyTypes.Teddy, 0); //left
            dixIndex.Add(EnemyCodex.EnemyTypes.Freddy, 1); //center
            dixIndex.Add(EnemyCodex.EnemyTypes.Vilya, 2); //right

            List<Enemy> axLivingEnemies = new List<Enemy>();

            List<Vector2> v2Positions = new List<Vector2>();

            if (xTeddyAI.xOwner.xBaseStats.iHP > 0)
            {
                axLivingEnemies.Add(xTeddyAI.xOwner);
            }
            if (xFreddyAI.xOwner.xBaseStats.iHP > 0)
            {
                axLivingEnemies.Add(xFreddyAI.xOwner);
            }
            if (xVilyaAI.xOwner.xBaseStats.iHP > 0)
            {
                axLivingEnemies.Add(xVilyaAI.xOwner);
            }

            if (axLivingEnemies.Count == 3)
            {
                Vector2 v2Teddy = new Vector2(291, 189);
                Vector2 v2Freddy = new Vector2(387, 189);
                Vector2 v2Vilya = new Vector2(485, 189);

                axEnemies.Clear();

                Dictionary<EnemyCodex.EnemyTypes, Vector2> dixPosi = new Dictionary<EnemyCodex.EnemyTypes, Vector2>();

                for (Int32 i = 0; i < 3; i++)
                {
                    Int32 iIndex = 0;
                    // Each boss is inserted after every placed boss whose X is less than or equal
                    // to its own, which builds a left-to-right order. On equal X, Teddy, Freddy,
                    // Vilya list order is kept.
                    for (Int32 y = 0; y < axEnemies.Count; y++)
                    {
                        if (axEnemies[y].xTransform.v2Pos.X <= axLivingEnemies[i].xTransform.v2Pos.X)
                        {
                            iIndex++;
                        }
                    }

                    axEnemies.Insert(iIndex, axLivingEnemies[i]);

                    dixIndex[axLivingEnemies[i].enType] = iIndex;
                }

                // Spots go by sorted rank, not by boss; the names of the three position variables
                // do not decide who stands there.
                for (Int32 i = 0; i < axEnemies.Count; i++)
                {
                    if (i == 0) //left
                    {
                        dixPosi[axEnemies[i].enType] = v2Teddy;
                    }
                    else if (i == 1) //center
                    {
                        dixPosi[axEnemies[i].enType] = v2Freddy;
                    }
                    else if (i == 2) //right
                    {
                        dixPosi[axEnemies[i].enType] = v2Vilya;
                    }
                }

                SetupSmoke(dixPosi[EnemyCodex.EnemyTypes.Teddy], dixPosi[EnemyCodex.EnemyTypes.Freddy], dixPosi[EnemyCodex.EnemyTypes.Vilya]);
            }
        }

        /// <summary>
        /// Enters smoke state 11, either from the sorting overload or from instruction 4. It clears
        /// any running throw sequence and sends each boss to its spot.
        /// </summary>
        public void SetupSmoke(Vector2 v2Teddy, Vector2 v2Freddy, Vector2 v2Vilya)
        {
            iState = 11;
            iCounter = 0;
            iTediFrediState = 0;
            iTediFrediCounter = 0;

            xTeddyAI.GoToSmokeBombPosition(v2Teddy);
            xFreddyAI.GoToSmokeBombPosition(v2Freddy);
            xVilyaAI.GoToSmokeBombPosition(v2Vilya);

            // RandomInLogic is drawn on every role, but only non-clients keep this seed.
            // Instruction 4 sets a client's randShuffle from the server's seed before calling
            // here, and this method does not overwrite it on clients. Servers send the six
            // coordinates and the seed as parameters 0–6.
            Int32 iSeed = CAS.RandomInLogic.Next(10000);

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                this.randShuffle = new Random(iSeed);
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(4, v2Teddy.X, v2Teddy.Y, v2Freddy.X, v2Freddy.Y, v2Vilya.X, v2Vilya.Y, iSeed);
            }
        }

        /// <summary>
        /// Pattern 3 sets the left spot to (195, 185) and the right spot to X 580 with a Y of
        /// 135–234 from RandomInLogic, then side-jumps into state 12 with a fresh seed.
        /// </summary>
        public void TeddyFreddySuperThrowSetup()
        {
            int iRandB = CAS.RandomInLogic.Next(10000);

            Vector2 v2SideLeft = new Vector2(195, 185);
            Vector2 v2SideRight = new Vector2(580, 135 + CAS.RandomInLogic.Next(100));

            TeddyFreddySideJump(v2SideLeft, v2SideRight, 12, iRandB);
        }

        /// <summary>
        /// Draws both side Y values from randSidePos in the range 135–234, left first. State 11
        /// uses it between plain throws.
        /// </summary>
        public void TeddyFreddyNewThrow()
        {
            TeddyFreddyNewThrow(new Vector2(195, 135 + randSidePos.Next(100)), new Vector2(580, 135 + randSidePos.Next(100)));
        }

        /// <summary>
        /// Sends the brother with the smaller or equal X to v2Left and the other to v2Right; with
        /// equal X, Freddy takes the left.
        /// </summary>
        public void TeddyFreddyNewThrow(Vector2 v2Left, Vector2 v2Right)
        {
            TediBrawler_MK2 xUp;
            TediBrawler_MK2 xDown;

            if (xFreddyAI.xOwner.xTransform.v2Pos.X <= xTeddyAI.xOwner.xTransform.v2Pos.X)
            {
                xUp = xFreddyAI;
                xDown = xTeddyAI;
            }
            else
            {
                xDown = xFreddyAI;
                xUp = xTeddyAI;
            }

            xUp.SetNewSidePosition(v2Left);
            xDown.SetNewSidePosition(v2Right);
        }

        /// <summary>
        /// Starts throw sequence iSetTediFrediState with both brothers heading for their side
        /// spots. It reseeds randSidePos, clears received positions and the throw count, pairs the
        /// brothers with sides and gives both a weapon. On non-clients it also reserves spell ID
        /// ranges, and on servers it broadcasts everything as instruction 0. Clients reach it
        /// through instruction 0 with the server's values.
        /// </summary>
        public void TeddyFreddySideJump(Vector2 v2Left, Vector2 v2Right, Int32 iSetTediFrediState, Int32 iRandSeed, Int32 iForceTediSpot = 0)
        {
            this.randSidePos = new Random(iRandSeed);

            this.iTediFrediState = iSetTediFrediState;

            v2RightSidePosPass = Vector2.Zero;
            v2LeftSidePosPass = Vector2.Zero;

            this.iThrowsHappened = 0; //reset wave counter

            if (CAS.DebugAssert(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client))
            {
                CAS.AddChatMessage("Tedispot: " + iForceTediSpot);
            }

            TediBrawler_MK2 xUp;
            TediBrawler_MK2 xDown;

            // A passed spot of 1 gives Freddy the left throw position and Teddy the right
            // one. The chosen assignment is sent to clients as parameter 8, so they rebuild the
            // same pairing from the received value instead of from their own positions.
            if (iForceTediSpot == 1 || (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xFreddyAI.xOwner.xTransform.v2Pos.X <= xTeddyAI.xOwner.xTransform.v2Pos.X))
            {
                xUp = xFreddyAI;
                xDown = xTeddyAI;
                iForceTediSpot = 1;
            }
            else
            {
                xDown = xFreddyAI;
                xUp = xTeddyAI;
                iForceTediSpot = -1;
            }           

            xUp.bHasWeapon = true;
            xDown.bHasWeapon = true;

            xUp.PrepareSideParty(v2Left);
            xDown.PrepareSideParty(v2Right);

            //get pool id first

            if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Reserves 25 IDs per brother from the shared ISpellInstance.iIDPool. A pool at
                // 1000 gives Teddy 1000 and Freddy 1025, leaving 1050. Clients take these starting
                // values from instruction 0 rather than their own pool.
                xTeddyAI.iLocalSpellIDPool = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += 25;

                xFreddyAI.iLocalSpellIDPool = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += 25;

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // Parameters 0–3 are the two side positions, 4 the sequence state, 5 the seed,
                    // 6 and 7 the spell ID starts and 8 the side pairing; OnInstruction case 0
                    // reads them in this order. A float holds every ushort exactly, so the IDs
                    // arrive unchanged.
                    this.SendNetworkInstruction(0, v2Left.X, v2Left.Y, v2Right.X, v2Right.Y, iSetTediFrediState, iRandSeed, xTeddyAI.iLocalSpellIDPool, xFreddyAI.iLocalSpellIDPool, iForceTediSpot);
                }
            }
        }

        /// <summary>
        /// Applies a numbered instruction, with parameters passed as floats and cast back; Update
        /// also calls it locally for the defeat check. Cases 0–7 mirror the fight's non-client
        /// decisions, 100–108 cover barricade, start, end and effect steps, and 200 answers a state
        /// request.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Vector2 v2Left = new Vector2(afParams[0], afParams[1]);
                Vector2 v2Right = new Vector2(afParams[2], afParams[3]);

                UInt16 iTeddiSpellIDPool = (UInt16)afParams[6];
                UInt16 iFreddiSpellIDPool = (UInt16)afParams[7];

                xTeddyAI.iLocalSpellIDPool = iTeddiSpellIDPool;
                xFreddyAI.iLocalSpellIDPool = iFreddiSpellIDPool;

                this.iClientReportedThrowsFromServer = 0;

                // iClientReportedThrowsFromServer is zeroed here because TeddyFreddySideJump
                // zeroes iThrowsHappened, and the client gate compares the two.
                TeddyFreddySideJump(v2Left, v2Right, (Int32)afParams[4], (Int32)afParams[5], (Int32)afParams[8]);
            }
            else if (byInstructionID == 1)
            {
                SetupSmoke();
            }
            else if (byInstructionID == 2)
            {
                Vector2 v2Left = new Vector2(afParams[0], afParams[1]);
                Vector2 v2Right = new Vector2(afParams[2], afParams[3]);

                TeddyFreddyNewThrow(v2Left, v2Right);
            }
            else if (byInstructionID == 3)
            {
                // This only shows the order on clients and leaves iState unchanged; the throw
                // itself arrives as instruction 0. A pattern of 1337 shows the revive order.
                this.iThrowPatternToUse = (Int32)afParams[0];

                VilyaOrderAnimation();

                xVilyaAI.xOwner.bSyncAnimationWithServer = false;
            }
            else if (byInstructionID == 4)
            {
                // randShuffle must be seeded before SetupSmoke runs, because SetupSmoke seeds it
                // only on non-clients.
                Int32 iSeed = (Int32)afParams[6];
                this.randShuffle = new Random(iSeed);

                SetupSmoke(new Vector2(afParams[0], afParams[1]), new Vector2(afParams[2], afParams[3]), new Vector2(afParams[4], afParams[5]));
            }
            else if (byInstructionID == 5)
            {
                ResetVilya();
            }
            else if (byInstructionID == 6)
            {
                // Each message allows a client one more throw past the gate in the throw states.
                iClientReportedThrowsFromServer++;
            }
            else if (byInstructionID == 7)
            {
                // State 19 consumes these and then clears them.
                v2LeftSidePosPass = new Vector2(afParams[0], afParams[1]);
                v2RightSidePosPass = new Vector2(afParams[2], afParams[3]);
            }
            else if (byInstructionID == 100)
            {
                // Builds only when no barricade effects exist, so a repeated instruction does not
                // stack stones.
                if (lxBarricadeStuff.Count == 0)
                {
                    CreateBarrickades();
                }
            }
            else if (byInstructionID == 101)
            {
                // ScaleEncounter runs before the bosses are activated. iEncounterState 0 lets
                // Update past its early return from the next frame, and the session string flag
                // "bIp" is added.
                ScaleEncounter();
                xVilyaAI.bActive = true;
                xTeddyAI.bActive = true;
                xFreddyAI.bActive = true;

                iEncounterState = 0;

                Program.game.xGameSessionData.hsActiveStringFlags.Add("bIp");
            }
            else if (byInstructionID == 102)
            {
                // Skips when stones already exist or a build or teardown is running, since this
                // path lays everything at once.
                if (lxBarricadeStuff.Count == 0 && iStoneState == 0)
                {
                    AddStonesAndCollidersInstantly();
                }
            }
            else if (byInstructionID == 103)
            {
                // Ends the fight so Update stops after barricade work. Outside the arena refight
                // zone, the defeat cutscene is loaded.
                iEncounterState = -1;
                if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_Festival_BlackFerretsDefeated);
                }
            }
            else if (byInstructionID == 104)
            {
                // Sets fixed animations: 32 on both brothers and 54 on Vilya.
                xFreddyAI.xOwner.xRenderComponent.SwitchAnimation(32);
                xTeddyAI.xOwner.xRenderComponent.SwitchAnimation(32);
                xVilyaAI.xOwner.xRenderComponent.SwitchAnimation(54);
            }
            else if (byInstructionID == 105)
            {
                // Starts the teardown that Update plays out item by item, and drops all three
                // colliders at once. A second 105 while the state is still −1 returns here.
                if (iStoneState == -1)
                {
                    return;
                }

                iStoneState = -1;
                Program.game.xCollisionMaster.UnregisterCollider(colBot);
                Program.game.xCollisionMaster.UnregisterCollider(colLeft);
                Program.game.xCollisionMaster.UnregisterCollider(colRight);
            }
            else if (byInstructionID == 106)
            {
                // Marking the loot as dropped keeps a later instruction 107 from spawning it.
                bTeddyFreddyLootDropped = true;
            }
            else if (byInstructionID == 107)
            {
                // Spawns Teddy's and Freddy's loot effects at fixed points, the first time only.
                if (!bTeddyFreddyLootDropped)
                {
                    bTeddyFreddyLootDropped = true;

                    SortedAnimated saLeg;

                    saLeg =  Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(406, 259), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_TeddyDropLoot));
                    saLeg.xRenderComponent.AsAnimated().SwitchAnimation(1);

                    saLeg = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(366, 259), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_FreddyDropLoot));
                    saLeg.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
            }
            else if (byInstructionID == 108)
            {
                // Bursts nine large smoke particles at fixed points shifted by (12, −17), each
                // sent outward by SmokeParticle.
                Single fExplsionHeightUniversal = -17;

                SmokeParticle(new Vector2(378, 165) + new Vector2(12 , fExplsionHeightUniversal));
                SmokeParticle(new Vector2(379, 174) + new Vector2(12, fExplsionHeightUniversal));
                SmokeParticle(new Vector2(381, 179) + new Vector2(12, fExplsionHeightUniversal));
                SmokeParticle(new Vector2(388, 186) + new Vector2(12, fExplsionHeightUniversal));
                SmokeParticle(new Vector2(404, 184) + new Vector2(12, fExplsionHeightUniversal));
                SmokeParticle(new Vector2(413, 178) + new Vector2(12, fExplsionHeightUniversal));
                SmokeParticle(new Vector2(415, 170) + new Vector2(12, fExplsionHeightUniversal));
                SmokeParticle(new Vector2(412, 164) + new Vector2(12, fExplsionHeightUniversal));
                SmokeParticle(new Vector2(395, 186) + new Vector2(12, fExplsionHeightUniversal));
            }
            else if (byInstructionID == 200)
            {
                // The server builds a reply tagged with the requesting player's number, then
                // Freddy's, Teddy's and Vilya's X and Y, in the same order
                // OnAdvancedNetworkMessage reads them.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    Single fPlayerNumber = (Byte)afParams[0];

                    OutMessage reply = CreateMessage(true);

                    reply.Write((Byte)fPlayerNumber);
                    reply.Write(xFreddyAI.xOwner.xTransform.v2Pos.X);
                    reply.Write(xFreddyAI.xOwner.xTransform.v2Pos.Y);
                    reply.Write(xTeddyAI.xOwner.xTransform.v2Pos.X);
                    reply.Write(xTeddyAI.xOwner.xTransform.v2Pos.Y);
                    reply.Write(xVilyaAI.xOwner.xTransform.v2Pos.X);
                    reply.Write(xVilyaAI.xOwner.xTransform.v2Pos.Y);
                }
            }
        }

        /// <summary>
        /// A client asks for the bosses' positions by sending its own player number as instruction
        /// 200.
        /// </summary>
        public void ClientRequestState()
        {
            SendNetworkInstruction(200, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
        }

        /// <summary>
        /// Reads the reply in the order it was written: the player byte, then the Freddy, Teddy and
        /// Vilya positions. Replies tagged for another player are dropped after the first byte.
        /// Each Vector2 reads X before Y because C# evaluates arguments left to right.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            Byte bySentForPlayer = msg.ReadByte();

            if (bySentForPlayer != CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
            {
                return;
            }

            Vector2 v2Fred = new Vector2(msg.ReadSingle(), msg.ReadSingle());
            Vector2 v2Ted = new Vector2(msg.ReadSingle(), msg.ReadSingle());
            Vector2 v2Vilya = new Vector2(msg.ReadSingle(), msg.ReadSingle());

            xFreddyAI.xOwner.xTransform.SetBoth(v2Fred);
            xTeddyAI.xOwner.xTransform.SetBoth(v2Ted);
            xVilyaAI.xOwner.xTransform.SetBoth(v2Vilya);
        }

        /// <summary>
        /// Moves a particle straight away from the burst center (406, 142) at speed 2.4. For
        /// example, (378, 165) shifted by (12, −17) is (390, 148), which is (−16, 6) from the
        /// center; normalized and scaled, that gives a velocity of about (−2.25, 0.84).
        /// </summary>
        private void SmokeParticle(Vector2 v2Pos)
        {
            Vector2 v2Center = new Vector2(394, 159) + new Vector2(12, -17);
            Vector2 v2Vel = Utility.Normalize(v2Pos - v2Center);

            _Effect_MovingAnimated xSmoke = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_SmokeBig01, v2Vel * 2.4f, 25, 15, .9f));
            
            // The spin rate is 0.1 plus up to 0.2 from the visual random stream, so it falls in
            // [0.1, 0.3).
            xSmoke.fRotationMod = .1f + (Single)CAS.RandomInVisual.NextDouble() * .2f;
        }
    }
}
