/*
 * Runs a three-headed boss fight built around season changes: it tracks which heads are dead,
 * recolours or breaks the two side orbs, raises and lowers fence rows and blocking colliders, and
 * drops loot once all three heads are dead. Update runs every frame. It animates fences according
 * to iState, notices season changes by comparing RenderMaster.enPlayfieldPassOne with the previous
 * frame, and, except on clients, ends the fight once all three head owners are flagged for
 * destruction. OnInstruction carries numbered setup steps, and the server forwards steps 5 and 9
 * so clients run them too. The heads call back through ReportHeadDeath, ReportFinalBlow and
 * SetLastBallPos, and all three rely on GetDeadHeads, which counts only the summer, fall and
 * winter heads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Lidgren.Network;

namespace Bagmen
{
    public class SeasonHydraBagman : Bagman
    {
        /// <summary>Named OnInstruction IDs used by the boss refight.</summary>
        public enum MegamanScript : byte { MegaScene_WinterVoiceAppears = 2, SummerStuff_HonourTheAngel = 8 }
        /// <summary>
        /// Set by the constructor, which casts the given behaviour to SeasonHydraAI and points its
        /// xHydraBagman back at this object; any other behaviour type throws InvalidCastException.
        /// </summary>
        public Behaviours.SeasonHydraAI xSummerHead;
        public Behaviours.SeasonHydraAI xFallHead;
        public Behaviours.SeasonHydraAI xWinterHead;
        /// <summary>
        /// Filled only by AddSpringHead and null until then. GetDeadHeads, SomeoneIsHeadbutting and
        /// SeasonChangeInitiated never read it.
        /// </summary>
        public Behaviours.SeasonHydraAI xSpringHead;
        public SeasonChangeBagman xSeasonChangeBagman;
        /// <summary>
        /// Stays at Vector2.Zero until SetLastBallPos stores a position; DropLoot spawns the item
        /// here.
        /// </summary>
        Vector2 v2LootPos = Vector2.Zero;

        /// <summary>
        /// Instruction 2 creates colBot, colRight and colLeft, instruction 100 also creates
        /// colRight, and instruction 8 creates colTop. HydrasDefeated unregisters them, but in the
        /// refight zone it keeps colRight and colBot.
        /// </summary>
        Collider colBot;
        Collider colRight;
        Collider colTop;
        Collider colLeft;

        int iWindState;
        int iWindCounter;

        /// <summary>
        /// State 3 is entered once iCounter reaches 180 in state 2. From then on Update no longer
        /// returns early, but HydrasDefeated cannot fire again because it requires state 0.
        /// </summary>
        public int iState = 0; //-2: Right wall needs to be closed. -1: Walls need to get out. 0: Battle. 2: The blocking walls go away.

        /// <summary>
        /// Fence rows grow by one piece every fifth frame in states -1 and -2, each piece 8 pixels
        /// right of the last. The left and right rows stop at 6 pieces and the bottom row at 16;
        /// state 2 lowers them in index order.
        /// </summary>
        List<SortedAnimated> lxFencesLeft = new List<SortedAnimated>();
        List<SortedAnimated> lxFencesRight = new List<SortedAnimated>();
        List<SortedAnimated> lxFencesBot = new List<SortedAnimated>();
        /// <summary>
        /// Frame timer incremented at the start of every Update. Instructions 0, 2 and 3 and
        /// HydrasDefeated reset it, so each phase times itself from its own start.
        /// </summary>
        int iCounter;

        /// <summary>
        /// Playfield pass seen on the previous Update. Standard means nothing has been captured
        /// yet, and the first real season is stored without triggering the season-change reaction.
        /// </summary>
        public RenderMaster.PlayfieldRenderPass enSeasonLastFrame;
        public SeasonChangeOrb xLeftOrb;
        public SeasonChangeOrb xRightOrb;
        /// <summary>
        /// Set once the pass moves to any season other than summer. While it is false, LightOrbs
        /// swaps the game-over tips for the change-seasons hint.
        /// </summary>
        public bool bHasChangedSeason = false;
        /// <summary>
        /// Makes LightOrbs run only once per lighting; TurnOffOrbs clears it so the orbs can be lit
        /// again.
        /// </summary>
        public bool bOrbsLit = false;

        /// <summary>
        /// Set at frame 340 after the heads become active. Until then Update plays the intro sounds
        /// and checks the battle-start trigger.
        /// </summary>
        bool bInBattle = false;

        /// <summary>
        /// Allows only one drop, whether the call comes from SetLastBallPos or from instruction 10.
        /// </summary>
        bool bDroppedLoot = false;
        void DropLoot()
        {
            // The refight zone and the roguelike mode get no heart drop.
            if (bDroppedLoot || CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel || CAS.GameMode == StateMaster.GameModes.RogueLike)
                return;

            bDroppedLoot = true;
            // The collision mask is built from layer index 15, the same index instruction 0 adds
            // to every player's collider layer.
            Program.game._EntityMaster_AddItem(20000, ItemCodex.ItemTypes._Misc_HeartOfSeasons, v2LootPos, 0.0f, Utility.CreateIntMask(new int[] { 15 }), new Vector2(0, 1));
            CAS.SoundSystem.PlayCue("Itemdrop", v2LootPos);
        }


        /// <summary>
        /// Takes only three heads and casts them to SeasonHydraAI; the spring head is attached
        /// later through AddSpringHead.
        /// </summary>
        public SeasonHydraBagman(SeasonChangeBagman xSeasonChangeBagman, Behaviours.EnemyBehaviour xSummerHead, Behaviours.EnemyBehaviour xFallHead, Behaviours.EnemyBehaviour xWinterHead)
        {
            this.xSummerHead = (Behaviours.SeasonHydraAI)xSummerHead;
            this.xFallHead = (Behaviours.SeasonHydraAI)xFallHead;
            this.xWinterHead = (Behaviours.SeasonHydraAI)xWinterHead;

            this.xSeasonChangeBagman = xSeasonChangeBagman;
            this.xSummerHead.xHydraBagman = this;
            this.xFallHead.xHydraBagman = this;
            this.xWinterHead.xHydraBagman = this;
        }

        public void AddSpringHead(Behaviours.EnemyBehaviour xSpringHead)
        {
            this.xSpringHead = (Behaviours.SeasonHydraAI)xSpringHead;
            this.xSpringHead.xHydraBagman = this;
        }
        /// <summary>
        /// After all three heads are dead it does nothing. Otherwise any orb currently set to the
        /// finished head's season goes back to Standard, so neither orb keeps offering that season.
        /// </summary>
        public void ReportFinalBlow(Behaviours.EnemyBehaviour xBehaviour)
        {
            if (GetDeadHeads() == 3)
                return;

            if (xBehaviour == xSummerHead)
            {
                if (xLeftOrb.enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Summer)
                    xLeftOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Standard);

                if (xRightOrb.enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Summer)
                    xRightOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Standard);
            }
            if (xBehaviour == xFallHead)
            {
                if (xLeftOrb.enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Fall)
                    xLeftOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Standard);

                if (xRightOrb.enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Fall)
                    xRightOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Standard);
            }
            if (xBehaviour == xWinterHead)
            {
                if (xLeftOrb.enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Winter)
                    xLeftOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Standard);

                if (xRightOrb.enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Winter)
                    xRightOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Standard);
            }
        }
        /// <summary>
        /// Index 0 is the left orb and any other value is the right one. Animation 50 is the broken
        /// state: LightOrbs, TurnOffOrbs and ReportHeadDeath treat an orb with iActiveAnimation
        /// below 50 as intact. Only the server forwards instruction 9, so a client running
        /// DestroyOrb through OnInstruction does not send it back.
        /// </summary>
        public void DestroyOrb(int iWhich)
        {
            if (iWhich == 0)
            {
                xLeftOrb.xRenderComponent.SwitchAnimation(50);
                xLeftOrb.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            }
            else
            {
                xRightOrb.xRenderComponent.SwitchAnimation(50);
                xRightOrb.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(9, iWhich);
        }
        /// <summary>
        /// The heads may finish dying before or after this position arrives. If all three are
        /// already dead, loot drops at once at this point, and DropLoot's own flag stops a second
        /// drop.
        /// </summary>
        public void SetLastBallPos(Vector2 v2)
        {
            v2LootPos = v2;

            if (GetDeadHeads() == 3)
                DropLoot();
        }
        /// <summary>
        /// GetDeadHeads already includes the head that just died. On the first death one orb
        /// breaks. On the second death the other breaks, or the right one if the left is already
        /// broken. If the dying head owned the current season, the season moves to the next living
        /// head in the cycle summer, fall, winter, spring-free back to summer, starting from the
        /// broken orb's position.
        /// </summary>
        public void ReportHeadDeath(Behaviours.EnemyBehaviour xBehaviour)
        {
            if (GetDeadHeads() == 3)
                return;

            // Used as the season-change origin only when the dead count is neither 1 nor 2.
            Vector2 v2DeathPos = new Vector2(325, 260);
            if (GetDeadHeads() == 1)
            {
                // First death. The left orb breaks if the right orb currently shows a season, or
                // on a 1-in-2 roll when the left orb is Standard. Example: right shows winter, so
                // the left breaks at (144, 205). Example: left shows fall and right is Standard,
                // so the right breaks at (492, 205).
                if ((xRightOrb.enChangeTo != RenderMaster.PlayfieldRenderPass.Standard) || (xLeftOrb.enChangeTo == RenderMaster.PlayfieldRenderPass.Standard && CAS.RandomInLogic.Next(2) == 0))
                {
                    DestroyOrb(0);
                    v2DeathPos = new Vector2(144, 205);
                }
                else
                {
                    DestroyOrb(1);
                    v2DeathPos = new Vector2(492, 205);
                }
            }
            else if (GetDeadHeads() == 2)
            {
                // Second death. Whichever orb is still intact, meaning its animation is below 50,
                // is the one that breaks.
                if (xLeftOrb.xRenderComponent.iActiveAnimation < 50)
                {
                    DestroyOrb(0);
                    v2DeathPos = new Vector2(144, 205);
                }
                else
                {
                    DestroyOrb(1);
                    v2DeathPos = new Vector2(492, 205);
                }
            }
                // Only applies when the dying head's season is the active one. Summer passes to
                // fall if the fall head still has HP, otherwise to winter. The next two blocks
                // follow the same cycle.
                if (xBehaviour == xSummerHead && enSeasonLastFrame == RenderMaster.PlayfieldRenderPass.Season_Summer)
            {
                if (xFallHead.xOwner.xBaseStats.iHP > 0)
                    xSeasonChangeBagman.ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Fall, v2DeathPos);
                else
                    xSeasonChangeBagman.ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Winter, v2DeathPos);
            }
            if (xBehaviour == xFallHead && enSeasonLastFrame == RenderMaster.PlayfieldRenderPass.Season_Fall)
            {
                if (xWinterHead.xOwner.xBaseStats.iHP > 0)
                    xSeasonChangeBagman.ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Winter, v2DeathPos);
                else
                    xSeasonChangeBagman.ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Summer, v2DeathPos);
            }
            if (xBehaviour == xWinterHead && enSeasonLastFrame == RenderMaster.PlayfieldRenderPass.Season_Winter)
            {
                if (xSummerHead.xOwner.xBaseStats.iHP>0)
                    xSeasonChangeBagman.ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Summer, v2DeathPos);
                else
                    xSeasonChangeBagman.ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Fall, v2DeathPos);
            }
        }
        /// <summary>
        /// Counts the summer, fall and winter heads with HP at or below zero, giving 0 to 3. Every
        /// "all dead" check in the class compares against 3.
        /// </summary>
        public int GetDeadHeads()
        {
            int iRet = 0;
            if (xSummerHead.xOwner.xBaseStats.iHP <= 0)
                iRet++;
            if (xFallHead.xOwner.xBaseStats.iHP <= 0)
                iRet++;
            if (xWinterHead.xOwner.xBaseStats.iHP <= 0)
                iRet++;

            return iRet;
        }
        /// <summary>
        /// Only orbs that show a season and are still intact go back to Standard; broken orbs keep
        /// animation 50.
        /// </summary>
        public void TurnOffOrbs()
        {
            bOrbsLit = false;
            if (xLeftOrb.enChangeTo != RenderMaster.PlayfieldRenderPass.Standard && xLeftOrb.xRenderComponent.iActiveAnimation < 50)
                xLeftOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Standard);

            if (xRightOrb.enChangeTo != RenderMaster.PlayfieldRenderPass.Standard && xRightOrb.xRenderComponent.iActiveAnimation < 50)
                xRightOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Standard);
        }

        public override void OnAdd()
        {
            
        }

        /// <summary>
        /// True while any of the three main heads is headbutting.
        /// </summary>
        public bool SomeoneIsHeadbutting()
        {
            return xFallHead.bInHeadbutt || xSummerHead.bInHeadbutt || xWinterHead.bInHeadbutt;
        }
        /// <summary>
        /// Cancels breath attacks on the three main heads when a season change begins.
        /// </summary>
        public void SeasonChangeInitiated()
        {
            xSummerHead.AbortBreath();
            xWinterHead.AbortBreath();
            xFallHead.AbortBreath();
        }

        /// <summary>
        /// Switches Update into state 2, where the fences sink, and restarts the timer so they sink
        /// from frame 1. The four boxes registered here are static and are never unregistered. The
        /// server calls this from Update and sends instruction 5, because clients return before the
        /// defeat check and need that instruction to get here.
        /// </summary>
        public void HydrasDefeated()
        {
            iState = 2;
            iCounter = 0;
            Program.game.xCollisionMaster.UnregisterCollider(colTop);
            Program.game.xCollisionMaster.UnregisterCollider(colLeft);
            if(CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
                Program.game.xCollisionMaster.UnregisterCollider(colRight);
            if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
                Program.game.xCollisionMaster.UnregisterCollider(colBot);

            Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(174, 112, 121, 127)));
            Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(344, 134, 122, 105)));
            Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(274, 216, 34, 21)));
            Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(332, 219, 25, 19)));

            // Story mode plays the post-battle cutscene, sets the defeat flag and records the
            // codex entry. Roguelike instead forces summer if needed, through instruction 6, and
            // adds the lily-pad bridge through instruction 7.
            if (CAS.GameMode == StateMaster.GameModes.Story)
            {
                Program.game.xSoundSystem.StopSong(true);
                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_SeasonTemple_PostHydraBattle);
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_SeasonTemple_DefeatSeasonHydra);
                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry);
            }
            else if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._RogueLike_ReturnCamera);

                if(RenderMaster.enPlayfieldPassOne != RenderMaster.PlayfieldRenderPass.Season_Summer)
                    OnInstruction(6);
                OnInstruction(7);

                Program.game.xSoundSystem.QueueSong("TempleofSeasons");
            }
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(5);
        }
        /// <summary>
        /// Offers the two seasons other than the current one whose heads still have HP. Winter
        /// prefers the right orb and fall the left. From fall, summer goes to the left and winter
        /// to the right; from winter, fall goes to the right and summer to the left. If the
        /// preferred orb is broken, the other intact orb is used. Example: in summer with both
        /// heads alive and both orbs intact, the right orb turns winter and the left turns fall.
        /// Under the Standard pass nothing lights, but bOrbsLit still becomes true.
        /// </summary>
        public void LightOrbs()
        {
            if (bOrbsLit)
                return;

            if (!bHasChangedSeason)
            {
                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBHydra_ChangeSeasons");
            }

            bOrbsLit = true;
            if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Summer)
            {
                if (xWinterHead.xOwner.xBaseStats.iHP > 0)
                {
                    if (xRightOrb.xRenderComponent.iActiveAnimation < 50)
                        xRightOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Winter);
                    else if (xLeftOrb.xRenderComponent.iActiveAnimation < 50)
                        xLeftOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Winter);
                }

                if (xFallHead.xOwner.xBaseStats.iHP > 0)
                {
                    if (xLeftOrb.xRenderComponent.iActiveAnimation < 50)
                        xLeftOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Fall);
                    else if (xRightOrb.xRenderComponent.iActiveAnimation < 50)
                        xRightOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Fall);
                }
            }
            else if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Fall)
            {
                if (xSummerHead.xOwner.xBaseStats.iHP > 0)
                {
                    if (xLeftOrb.xRenderComponent.iActiveAnimation < 50)
                        xLeftOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Summer);
                    else if (xRightOrb.xRenderComponent.iActiveAnimation < 50)
                        xRightOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Summer);
                }

                if (xWinterHead.xOwner.xBaseStats.iHP > 0)
                {
                    if (xRightOrb.xRenderComponent.iActiveAnimation < 50)
                        xRightOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Winter);
                    else if (xLeftOrb.xRenderComponent.iActiveAnimation < 50)
                        xLeftOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Winter);
                }
            }
            else if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Winter)
            {
                if (xFallHead.xOwner.xBaseStats.iHP > 0)
                {
                    if (xRightOrb.xRenderComponent.iActiveAnimation < 50)
                        xRightOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Fall);
                    else if (xLeftOrb.xRenderComponent.iActiveAnimation < 50)
                        xLeftOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Fall);
                }

                if (xSummerHead.xOwner.xBaseStats.iHP > 0)
                {
                    if (xLeftOrb.xRenderComponent.iActiveAnimation < 50)
                        xLeftOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Summer);
                    else if (xRightOrb.xRenderComponent.iActiveAnimation < 50)
                        xRightOrb.ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Summer);
                }
            }
        }
        public override void Update()
        {
            iCounter++;

            if (iState == 2)
            {
                // Runs on frames 1, 6, 11 and so on, lowering index iCounter/5 in each row: 0, 1,
                // 2 and onward. The 16-piece bottom row finishes at frame 76. The refight zone
                // lowers no fences.
                if (iCounter % 5 == 1 && CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    int iActual = iCounter / 5;
                    if (lxFencesLeft.Count > iActual)
                        lxFencesLeft[iActual].xRenderComponent.AsAnimated().SwitchAnimation(2);
                    if (lxFencesBot.Count > iActual)
                        lxFencesBot[iActual].xRenderComponent.AsAnimated().SwitchAnimation(2);
                    if (lxFencesRight.Count > iActual)
                        lxFencesRight[iActual].xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
                if(iCounter == 180)
                    iState = 3;
                return;
            }
            if (iState == -1)
            {
                // In story mode the left row grows here, and the right row grows only on the
                // server. When the bottom row reaches 16, the state returns to 0. A non-server
                // then runs instruction 3, which moves it to state -2 so the right row is built
                // locally.
                if (iCounter % 5 == 0)
                {
                    if (CAS.GameMode == StateMaster.GameModes.Story)
                    {
                        if (lxFencesLeft.Count < 6)
                        {
                            SortedAnimated add1 = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(89 + lxFencesLeft.Count * 8, 126), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence));
                            add1.xRenderComponent.fVirtualHeight = 0;
                            lxFencesLeft.Add(add1);
                        }
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && lxFencesRight.Count<6)
                        {
                            SortedAnimated add2 = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(510 + lxFencesRight.Count * 8, 210), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence));
                            add2.xRenderComponent.fVirtualHeight = 0;
                            lxFencesRight.Add(add2);
                        }
                    }
                    if (lxFencesBot.Count < 16)
                    {
                        SortedAnimated add3 = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(259 + lxFencesBot.Count * 8, 343), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence));
                        add3.xRenderComponent.fVirtualHeight = 0;
                        lxFencesBot.Add(add3);
                        if (lxFencesBot.Count == 16)
                        {
                            iState = 0;
                            if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server)
                                OnInstruction(3);
                        }
                    }
                }
            }
            else if (iState == -2)
            {
                if (iCounter % 5 == 0)
                {
                    // Adds right fence pieces until there are 6, then returns to battle state 0.
                    if (lxFencesRight.Count < 6)
                    {
                        SortedAnimated add2 = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(510 + lxFencesRight.Count * 8, 210), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence));
                        add2.xRenderComponent.fVirtualHeight = 0;
                        lxFencesRight.Add(add2);
                    }
                    else
                        iState = 0;
                }
            }
            

            // A season change resets the orbs and replaces the game-over tip with one for the new
            // season. Any season other than summer or winter gets the autumn tip.
            if (enSeasonLastFrame == RenderMaster.PlayfieldRenderPass.Standard)
                enSeasonLastFrame = RenderMaster.enPlayfieldPassOne;
            else if (enSeasonLastFrame != RenderMaster.enPlayfieldPassOne)
            {
                TurnOffOrbs();

                if (RenderMaster.enPlayfieldPassOne != RenderMaster.PlayfieldRenderPass.Season_Summer)
                    bHasChangedSeason = true;


                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();

                if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Summer)
                    Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBHydra_SummerTip");
                else if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Winter)
                    Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBHydra_WinterTip");
                else
                    Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBHydra_AutumnTip");
            }

            enSeasonLastFrame = RenderMaster.enPlayfieldPassOne;

            // Story intro timing, counted from instruction 0: the appear cue plays at frame 34 and
            // the battle song at frame 170.
            if(!bInBattle && xFallHead.bActive && CAS.GameMode == StateMaster.GameModes.Story)
            {
                if(iCounter == 34)
                    Program.game.xSoundSystem.PlayInterfaceCue("Hydra_Appear");
                if (iCounter == 170)
                    Program.game.xSoundSystem.PlaySong("MiniBossBattle03", false);
            }


            // Clients stop here. Defeat detection and the battle-start trigger run only on the
            // server or in local play.
            if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;


            // Requires state 0, so the fence-building states and the post-defeat states 2 and 3
            // never call HydrasDefeated.
            if (iState == 0 && xSummerHead.xOwner.bToBeDestroyed && xWinterHead.xOwner.bToBeDestroyed && xFallHead.xOwner.bToBeDestroyed)
                HydrasDefeated();

            // Fires once, because bInBattle is set first. The trigger value is 1 in story mode and
            // 2 in roguelike.
            if (!bInBattle && xFallHead.bActive && iCounter == 340)
            {
                bInBattle = true;
                if (CAS.GameMode == StateMaster.GameModes.Story)
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_SeasonTemple_StartHydraBattle, 1);
                else if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_SeasonTemple_StartHydraBattle, 2);
            }
        }

        /// <summary>
        /// Numbered steps called locally or received over the network. Step 0 adds collider layer
        /// 15 to every player, activates the three heads and restarts the timer. Step 2 raises the
        /// walls and starts fence building. Step 4 makes each head owner, cast to Boss, enter
        /// battle and lets it be put in stasis while untargetable. Step 9 reads the orb index from
        /// afParams[0].
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    xView.xEntity.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer, 15));

                xFallHead.bActive = true;
                xSummerHead.bActive = true;
                xWinterHead.bActive = true;
                iCounter = 0;
            }
            else if (byInstructionID == 1)
            {

            }
            else if (byInstructionID == 2)
            {
                colBot = new BoxCollider(new Rectangle(229, 326, 182, 64));
                Program.game.xCollisionMaster.RegisterStaticCollider(colBot);

                // Step 100 may have created colRight already; in that case it is not registered a
                // second time.
                if (colRight == null)
                {
                    colRight = new BoxCollider(new Rectangle(492, 148, 74, 60));
                    Program.game.xCollisionMaster.RegisterStaticCollider(colRight);
                }

                colLeft = new BoxCollider(new Rectangle(79, 72, 61, 55));
                Program.game.xCollisionMaster.RegisterStaticCollider(colLeft);

                iState = -1;
                iCounter = 0;
            }
            else if (byInstructionID == 3)
            {
                iState = -2;
                iCounter = 0;
            }
            else if (byInstructionID == 4)
            {
                ((Boss)xFallHead.xOwner).EnterBattle();
                ((Boss)xSummerHead.xOwner).EnterBattle();
                ((Boss)xWinterHead.xOwner).EnterBattle();

                xFallHead.xOwner.xBaseStats.bCanStasisDespiteUntargetable = true;
                xSummerHead.xOwner.xBaseStats.bCanStasisDespiteUntargetable = true;
                xWinterHead.xOwner.xBaseStats.bCanStasisDespiteUntargetable = true;
            }
            else if (byInstructionID == 5)
                HydrasDefeated();
            else if (byInstructionID == 6)
            {
                // Forces summer from (324, 184) unless the season bagman already reports summer.
                if (this.xSeasonChangeBagman.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Summer)
                    this.xSeasonChangeBagman.ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Summer, new Vector2(324, 184));
            }
            else if (byInstructionID == 7)
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(288, 132), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_LilyPadBridge));
            else if (byInstructionID == 8)
            {
                colTop = new BoxCollider(new Rectangle(163, 189, 314, 59));
                Program.game.xCollisionMaster.RegisterStaticCollider(colTop);
            }
            else if (byInstructionID == 9)
                DestroyOrb((int)afParams[0]);
            else if (byInstructionID == 10)
                DropLoot();
            else if (byInstructionID == 100)
            {
                // Unlike step 2, this creates and registers a new right collider without any
                // check.
                colRight = new BoxCollider(new Rectangle(492, 148, 74, 60));
                Program.game.xCollisionMaster.RegisterStaticCollider(colRight);
            }
        }


    }
}
