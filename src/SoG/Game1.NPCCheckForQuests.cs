/*
 * Sets the quest indicator fields of each NPC in dixNPCList from game progress, one NPC at a time.
 * In Story mode the rules read the local player's quest log, the session's numeric and string
 * flags, the zone and the inventory, with a separate rule set for the festival zone. In RogueLike
 * mode they read world-wide progress in xGlobalData and CAS.WorldRogueLikeData, and any other mode
 * leaves every marker at None. Rules are keyed on NPC type and mix else-if chains with standalone
 * ifs, so both chain membership and statement order decide which marker wins. A few rules also
 * move or re-animate an NPC, change its indicator offset, or set bProtectedQuest on the roguelike
 * session.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace SoG
{
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// Recomputes the three quest markers for every NPC in dixNPCList from the quest log, the
		/// session flags, the current zone and the inventory. Within one NPC, a later assignment to
		/// the same field replaces an earlier one, so the order of the checks decides which quest a
		/// marker shows.
		/// </summary>
		public void _NPC_CheckForQuests(){
			// Only the three marker fields are reset at the top of each iteration. Anything else a
			// rule writes, such as xBehaviour, the position, the animation or
			// v2QuestIndicatorOffset, carries over into later passes until some rule writes it
			// again.
			foreach (NPC npc in this.dixNPCList.Values)
			{
				// All three markers are cleared before any rule runs, so a marker only survives
				// this pass if some rule sets it again. An NPC that matches no rule ends up with
				// no marker.
				npc.enQuestUpdate = Quests.QuestCodex.QuestID.None;
				npc.enQuestGiven = Quests.QuestCodex.QuestID.None;
				npc.enQuestAvailable = Quests.QuestCodex.QuestID.None;
				// Only Campaign and RogueLike have rules. In any other mode every NPC keeps the
				// cleared markers.
				if (this.xStateMaster.enGameMode == StateMaster.GameModes.Story)
				{
					// In the festival zone only the festival rules below run. The per-NPC rules in
					// the else branch are skipped there, even for NPC types that have campaign
					// rules elsewhere.
					if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Festival)
					{
						// The Father and the four festival helpers are distinct types tested by
						// separate ifs, so at most one of these five rules matches a given NPC.
						if (npc.enType == NPCCodex.NPCTypes.Father)
						{
							// A null result means the festival quest is not active. The Father
							// then gets no marker at all in this zone, because his campaign rules
							// live in the else branch.
							Quests.Quest active = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations);
							if (active != null)
							{
								// This reads objectives at index 6 and 8, so the festival quest
								// must have at least nine objectives, or the list indexer throws.
								if (!active.lxObjectives[6].bFinished && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Got_Haddock_Fish) && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Ichi_Dipped_Out) && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Got_Commentator_Pa))
								{
									// Worked case: objective 6 open with all three helper flags
									// present gives update. Objective 6 open with one flag missing
									// and objective 8 open gives nothing. Objective 6 finished and
									// objective 8 open also gives nothing.
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations;
								}
								// This runs after the check above and sets the same field, so once
								// objective 8 is finished the update marker shows no matter what
								// the three flags say.
								if (active.lxObjectives[8].bFinished)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations;
								}
							}
						}
						// Each helper shows the update marker until its matching flag is set.
						// These are the same three flags the Father waits on above.
						if (npc.enType == NPCCodex.NPCTypes.Evergrind_Haddock && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Got_Haddock_Fish))
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations;
						}
						if (npc.enType == NPCCodex.NPCTypes.Evergrind_Ichi && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Ichi_Dipped_Out))
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations;
						}
						if (npc.enType == NPCCodex.NPCTypes.Evergrind_Commentator && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Got_Commentator_Pa))
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations;
						}
						// The festival merchant is tied to CrystalClear rather than the festival
						// quest, and keeps its update marker until the festival-trader talk flag
						// is present.
						if (npc.enType == NPCCodex.NPCTypes.Evergrind_MerchantTrip && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_TalkedToFestivalTrader))
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_CrystalClear;
						}
					}
					else
					{
						// Starts the first if/else-if chain of the non-festival branch. Within a
						// chain at most one type matches, but the standalone ifs that follow are
						// tested regardless of what matched here.
						if (npc.enType == NPCCodex.NPCTypes.StarterTownWoman02)
						{
							// No quest lookup is made here. Until the sword flag is set, this NPC
							// points at GearUp whether or not GearUp is in the quest log.
							if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_FirstVillage_GotSwordFromJonathansMom))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_FirstVillage_GearUp;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.StarterTownKid02)
						{
							// The return leaves the whole method, not just this NPC. NPCs after
							// this one in dixNPCList are not visited in this pass, so they keep
							// whatever markers they had before.
							if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.GhostShip_FXStartingtonOutside)
							{
                                return;
							}
							// When this branch is taken it also moves the NPC: a static behaviour,
							// animation 2 and a fixed position. Because this runs on every pass,
							// any movement the NPC had is replaced while the condition holds.
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_Trials_AllComplete) && this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_StartingtonChickenCatcher) == null)
							{
								// A fresh StaticBehaviour is created on every call while the
								// condition holds, so state held by the previous behaviour object
								// is dropped every pass.
								npc.xBehaviour = new Behaviours.StaticBehaviour();
								npc.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
								// SetBoth is given one fixed point, so the NPC is placed there no
								// matter where it spawned.
								npc.xTransform.SetBoth(new Vector2(628f, 423f));
								// The marker logic shares the gate that moved the NPC: trials
								// complete and ChickenCatcher never completed. Once ChickenCatcher
								// is completed, the NPC gets no marker and is no longer moved
								// here.
								Quests.Quest chickenQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_StartingtonChickenCatcher);
								if (chickenQuest != null)
								{
									// The usual pattern for a simple side quest: objective 0 open
									// gives the "given" marker, objective 0 done gives "update" so
									// the player comes back to report, and no active instance
									// gives "available".
									if (!chickenQuest.lxObjectives[0].bFinished)
									{
										npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_StartingtonChickenCatcher;
									}
									else
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_StartingtonChickenCatcher;
									}
								}
								else
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_StartingtonChickenCatcher;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.StarterTownOldMan01)
						{
							// A null result means GearUp is not active, which covers both never
							// started and completed. The else-if tests below then decide.
							Quests.Quest gearUpQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_FirstVillage_GearUp);
							// While GearUp is active, this NPC shows only the GearUp marker or
							// none. CareerChange and ForOldTimes are only checked once GearUp is
							// no longer active.
							if (gearUpQuest != null)
							{
								// If objective 2 is finished while GearUp is still active, this
								// NPC shows no marker, because the CareerChange and ForOldTimes
								// branches are only reached when GearUp is not active.
								if (!gearUpQuest.lxObjectives[2].bFinished)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_FirstVillage_GearUp;
								}
							}
							else if (!CAS.Flags.Contains(FlagCodex.FlagID._MainStory_EndGame_CharlottesLetterRead) && CAS.Flags.Contains(FlagCodex.FlagID._MainStory_Desert_DadGaveBoatQuest))
							{
								// The letter flag ends this marker. These flags are read through
								// CAS.Flags, while most nearby rules read
								// xGameSessionData.henActiveFlags.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_CareerChange;
							}
							else
							{
								// This NPC never offers ForOldTimes. The available marker for that
								// quest comes only from the Evergrind_OldLady rule.
								Quests.Quest oldTimesQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ForOldTimes);
								if (oldTimesQuest != null)
								{
									// The markers here are the reverse of the Evergrind_OldLady
									// branch below. Here an open objective 0 gives "update" and a
									// finished one gives "given", so the two NPCs take turns being
									// the one to visit.
									if (!oldTimesQuest.lxObjectives[0].bFinished)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_ForOldTimes;
									}
									else
									{
										npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_ForOldTimes;
									}
								}
							}
						}
						// This is a new if, not an else-if, so the Evergrind_Guard01 chain starts
						// fresh after the StarterTown chain above.
						if (npc.enType == NPCCodex.NPCTypes.Evergrind_Guard01)
						{
							// No quest lookup is made here. Before the all-trials flag, this guard
							// shows the CookingWitchCandy update on every pass.
							if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_Trials_AllComplete))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_CookingWitchCandy;
							}
							else
							{
								// instance and quest hold the same reference. The null test is
								// made on instance, and only then is the objective group read
								// through quest.
								Quests.Quest instance = CAS.GetQuestInstanceIfAny(Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors);
								Quests.Quest quest = instance;
                                // byCurrentObjectiveGroup is compared against fixed stage numbers
                                // in many places here. The marker follows how far the quest has
                                // progressed, not the state of a single objective.
                                if (instance != null && quest.byCurrentObjectiveGroup == 1)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Evergrind_Bella)
						{
							// A completed SlimeAndRing leaves Bella with no marker. Otherwise she
							// follows the objective 0 pattern: open gives given, finished gives
							// update.
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_SlimeAndRing) == null)
							{
								Quests.Quest slimeRingQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_SlimeAndRing);
								if (slimeRingQuest != null)
								{
									if (!slimeRingQuest.lxObjectives[0].bFinished)
									{
										npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_SlimeAndRing;
									}
									else
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_SlimeAndRing;
									}
								}
								else
								{
									// Reached when SlimeAndRing is neither completed nor active,
									// so Bella offers it.
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_SlimeAndRing;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Main_Collector_Quintus)
						{
							// The CrystalClear, festival and sky-temple blocks below make one
							// decision for Quintus. The sky-temple block comes last, so in
							// CollectorsHQ_MainHall it can replace an update set earlier.
							Quests.Quest crystalQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CrystalClear);
							// Objective group 1 of CrystalClear takes priority over the
							// festival-quest markers in the else branch.
							if (crystalQuest != null && crystalQuest.byCurrentObjectiveGroup == 1)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_CrystalClear;
							}
							else if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_GhostShip_DalbedexDefeated))
							{
								// With the Quintus festival flag set, the update marker needs the
								// festival quest active and its objective 1 finished. The
								// objective list must hold at least two entries.
								if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_QuintonFestivalPreparations))
								{
									Quests.Quest festivalQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations);
									if (festivalQuest != null && festivalQuest.lxObjectives[1].bFinished)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations;
									}
								}
								else if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_TalkWithFather) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_QuintonFestivalPreparations))
								{
									// The festival quest is offered only between the
									// TalkWithFather flag and the Quintus festival flag, and only
									// while the Dalbedex-defeated flag is missing.
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations;
								}
							}
							// This block runs after the CrystalClear and festival checks and can
							// overwrite enQuestUpdate. So in CollectorsHQ_MainHall the sky temple
							// quest wins while it is not yet completed.
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_SkyTemple_GetToSkyTemple) == null && this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.CollectorsHQ_MainHall)
							{
								// Worked case: sky temple quest not completed and not active in
								// CollectorsHQ_MainHall gives available. Not completed and active
								// gives given or update below. Completed, or any other zone, skips
								// this block.
								if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_SkyTemple_GetToSkyTemple) == null)
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._MainQuest_SkyTemple_GetToSkyTemple;
								}
								else
								{
									// The result is not checked for null here, because the else
									// branch is only reached after the same lookup returned
									// non-null.
									Quests.Quest skyTempleQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_SkyTemple_GetToSkyTemple);
									// Update only when objective 5 is finished, flag 100 is not
									// set and MarinoAmulet has not started yet. Otherwise the
									// marker stays at "given" so the player still sees the quest
									// is in progress.
									if (skyTempleQuest.lxObjectives[5].bFinished && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostFlyingTemple_TalkedToQuintus) && this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PostSkyTemple_MarinoAmulet) == null)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_SkyTemple_GetToSkyTemple;
									}
									else
									{
										npc.enQuestGiven = Quests.QuestCodex.QuestID._MainQuest_SkyTemple_GetToSkyTemple;
									}
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Father)
						{
							// The Father's checks are separate ifs, so when several conditions
							// hold, the last one that sets enQuestUpdate wins. The available
							// marker at the end is a different field and can show alongside an
							// update.
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone03WatchedFinalCutsceneInCourtyard) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Entered_Skytemple_First_Time))
							{
								// The time-temple arc update lasts from the courtyard cutscene
								// flag until the first sky temple entry flag.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc;
							}
							// All three parts must hold: the sky temple quest not completed, the
							// player in CollectorsHQ_MainHall, and the quest active.
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_SkyTemple_GetToSkyTemple) == null && this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.CollectorsHQ_MainHall && this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_SkyTemple_GetToSkyTemple) != null)
							{
								this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_SkyTemple_GetToSkyTemple);
								// The string flag and the caveling flag together gate the update
								// marker. The lookup just above does not affect the result.
								if (!this.xGameSessionData.hsActiveStringFlags.Contains("SnackaMeFarsa") && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Intro_Evergrind_Caveling_Death))
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_SkyTemple_GetToSkyTemple;
								}
							}
							// This season-arc check runs after the sky-temple check, so when both
							// match, enQuestUpdate ends up as the season arc.
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_ReturnToSantaFae) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_TalkWithFather))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_SeasonTemple_MainArc;
							}
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_FestivalOver) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Hidden_Temple_Pass_Granted))
							{
								// This available marker lasts from the FestivalOver flag until the
								// temple pass flag. It goes into enQuestAvailable, so it can show
								// alongside any update set above.
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Evergrind_OldLady)
						{
							// Completed ForOldTimes leaves the old lady with no marker. An active
							// quest follows objective 0, and a quest that is neither active nor
							// completed is offered.
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ForOldTimes) == null)
							{
								Quests.Quest oldTimesQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ForOldTimes);
								if (oldTimesQuest != null)
								{
									if (!oldTimesQuest.lxObjectives[0].bFinished)
									{
										npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_ForOldTimes;
									}
									else
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_ForOldTimes;
									}
								}
								else
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_ForOldTimes;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Evergrind_Alchemist)
						{
							// The offset moves the marker for this NPC only. Other branches leave
							// v2QuestIndicatorOffset as it was, because it is not reset at the
							// start of the pass.
							if (CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_TheRemedy) && !CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_TheRemedy_LightningPotionUnlocked))
							{
								// Remedy completed with the lightning-potion unlock flag still
								// missing gives update with a small offset. This test comes first,
								// so while it holds it hides the two branches below.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_TheRemedy;
								npc.v2QuestIndicatorOffset = new Vector2(1f, -2f);
							}
							else if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_GetPotionFlaskFromRemedi))
							{
								// Until the flask event flag exists, the alchemist shows a
								// SteveGetsFired update. PumpkinInspection is only considered
								// after that flag is set.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_SteveGetsFired;
							}
							else if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_PumpkinInspection) == null)
							{
								// ":3)" is a string flag kept in hsActiveStringFlags, separate
								// from the numeric flags. It is compared as an exact string.
								if (this.xGameSessionData.hsActiveStringFlags.Contains(":3)") && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_FlyingTemple_TempleCleared) && this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_PumpkinInspection) == null)
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_PumpkinInspection;
								}
								// This can overwrite nothing set above, because that branch
								// requires the quest to be inactive and this one requires it to be
								// active.
								if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_PumpkinInspection) != null)
								{
									// Objectives 0, 2, 3 and 4 are read below, so the pumpkin
									// quest must hold at least five objectives.
									Quests.Quest pumpkinQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_PumpkinInspection);
									// Which objective must be done depends on the zone: objective
									// 0 open in HalloweenForestWest, objectives 2 done and 3 open
									// in HalloweenForestEast, and objective 4 done in
									// EvergrindCity_Main. Any other combination falls back to
									// "given".
									if ((!pumpkinQuest.lxObjectives[0].bFinished && this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.HalloweenForestWest) || (pumpkinQuest.lxObjectives[2].bFinished && !pumpkinQuest.lxObjectives[3].bFinished && this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.HalloweenForestEast) || (pumpkinQuest.lxObjectives[4].bFinished && this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main))
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_PumpkinInspection;
									}
									else
									{
										npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_PumpkinInspection;
									}
								}
							}
						}
						// This is a new if after the Alchemist chain, so Evergrind_PotionBoy_Pott
						// is checked whatever the chain above matched.
						if (npc.enType == NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott)
						{
							// Remedy is offered only after AlchemistsApprentice is completed and
							// Remedy itself is not. The Apprentice branch below handles the time
							// before that.
							if (this.xGameSessionData.hsActiveStringFlags.Contains(":3D") && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_Desert_EnterPortMonnaieCutsceneWatched) && !CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_TheRemedy) && CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_TheAlchemistsApprentice))
							{
								// CAS.IsQuestActive decides between offering Remedy and reading
								// its progress from xLocalPlayer's quest log in the else branch.
								if (!CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_TheRemedy))
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_TheRemedy;
									// Unlike the other animation change, this call has no cancel
									// option. It is repeated on every pass while the quest is
									// available.
									npc.xRenderComponent.SwitchAnimation(105);
								}
								else
								{
									Quests.Quest remedyQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheRemedy);
									// Update appears only in the narrow window where objectives 0
									// to 2 are done and objective 3 is still open. The list must
									// hold at least four objectives.
									if (remedyQuest.lxObjectives[0].bFinished && remedyQuest.lxObjectives[1].bFinished && remedyQuest.lxObjectives[2].bFinished && !remedyQuest.lxObjectives[3].bFinished)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_TheRemedy;
										// An X offset of -1000 moves the marker far to the left of
										// the NPC. The update state is still recorded in
										// enQuestUpdate.
										npc.v2QuestIndicatorOffset = new Vector2(-1000f, 0f);
									}
									else
									{
										// v2QuestIndicatorOffset is not touched on this path, so
										// it keeps whatever value an earlier pass or branch gave
										// it.
										npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_TheRemedy;
									}
								}
							}
							else if (this.xGameSessionData.hsActiveStringFlags.Contains(":3P") && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Teleport_Mountbloom) && this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheAlchemistsApprentice) == null && this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_PumpkinInspection) != null)
							{
								// Same shape as the Remedy branch: not active gives available, and
								// active gives update or given from objectives 0 to 2. Reaching
								// here needs PumpkinInspection completed and Apprentice not
								// completed.
								if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheAlchemistsApprentice) == null)
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_TheAlchemistsApprentice;
								}
								else
								{
									Quests.Quest apprenticeQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheAlchemistsApprentice);
									// All three objectives 0, 1 and 2 must be finished before the
									// NPC asks the player to report.
									if (apprenticeQuest.lxObjectives[0].bFinished && apprenticeQuest.lxObjectives[1].bFinished && apprenticeQuest.lxObjectives[2].bFinished)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_TheAlchemistsApprentice;
									}
									else
									{
										npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_TheAlchemistsApprentice;
									}
								}
							}
							else if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_GetPotionFlaskFromRemedi))
							{
								// Reached only when neither quest branch above matched. Until the
								// flask event flag is set, Pott shows the ChickenSavior update.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_ChickenSavior;
							}
							else if (this.xGameSessionData.hsActiveStringFlags.Contains(":3)") && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_GetSecondPotionFlask) && CAS.Flags.Contains(FlagCodex.FlagID._MainStory_FlyingTemple_TempleCleared) && this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_PumpkinInspection) == null)
							{
								// Needs the ":3)" string flag, the flying-temple-cleared flag, the
								// second flask flag missing, and PumpkinInspection not active.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_PumpkinInspection;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Evergrind_Haddock)
						{
							// Haddock sits in the same else-if chain as Pott. Outside
							// EvergrindCity_Main, or once the fishing rod is in the inventory,
							// this rule sets nothing.
							if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main && !this.xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_FishingRod))
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_ChickenSavior;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Evergrind_Simon)
						{
							// The && binds tighter than ||, so the flag 38 pair, the flag 168 pair
							// and the flag 435 pair are three alternatives, and the zone check
							// applies to all three.
							if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main && (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_FlyingTemple_TempleCleared) && !CAS.Flags.Contains(FlagCodex.FlagID._Event_TalkedToSimonAfter_FlyingFortress) || (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_ReturnToSantaFae) && !CAS.Flags.Contains(FlagCodex.FlagID._Event_TalkedToSimonAfter_Season)) || (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone03WatchedFinalCutsceneInCourtyard) && !CAS.Flags.Contains(FlagCodex.FlagID._Event_TalkedToSimonAfter_TaiMing))))
							{
								// All three alternatives set the same quest ID, so the marker does
								// not record which of them matched.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_TheSpectralBall_OBSOLETE;
							}
						}
						// This is a new if, so Evergrind_Bartender is evaluated even after an NPC
						// above matched an else-if chain.
						if (npc.enType == NPCCodex.NPCTypes.Evergrind_Bartender)
						{
							// The test is the same group 1 test used for Quintus, so while
							// CrystalClear is in group 1 both NPCs show its update.
							Quests.Quest crystalQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CrystalClear);
							if (crystalQuest != null && crystalQuest.byCurrentObjectiveGroup == 1)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_CrystalClear;
							}
						}
						// The string flag name ends with the local player's server number. It is
						// tracked per player, so players in the same session can see different
						// markers.
						if (npc.enType == NPCCodex.NPCTypes.Evergrind_Scientist_Chemist && this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main && !this.xGameSessionData.hsActiveStringFlags.Contains("t2kim" + this.xLocalPlayer.xEntity.byPlayerNumberOnServer) && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_FlyingTemple_TempleCleared) && this.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey) == 0)
						{
							// Needs EvergrindCity_Main, the flying temple cleared, no player home
							// key in the inventory, and the per-player string flag missing.
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._MainQuest_FirstVillage_FindApples;
						}
						// This is the same string flag as the rule above, but required to be
						// present. The scientist offers the quest and the carpenter takes it over
						// once the flag exists.
						if (npc.enType == NPCCodex.NPCTypes.Evergrind_Carpenter && this.xGameSessionData.hsActiveStringFlags.Contains("t2kim" + this.xLocalPlayer.xEntity.byPlayerNumberOnServer) && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_FlyingTemple_TempleCleared) && this.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey) == 0)
						{
							// Unlike the scientist's rule, this one has no zone test, so the
							// carpenter can show the update in any zone.
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_FirstVillage_FindApples;
						}
						if (npc.enType == NPCCodex.NPCTypes.Evergrind_StoneCutter)
						{
							// Both lookups run for every StoneCutter, before the FestivalOver
							// test. Without that flag neither result is used.
							Quests.Quest crystalQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CrystalClear);
							Quests.Quest museumQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheMuseumIsClosed);
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_FestivalOver))
							{
								// While CrystalClear is active outside Desert_PortTown it hides
								// the museum quest here. The museum quest is only considered when
								// CrystalClear is inactive or the player is in Desert_PortTown.
								if (crystalQuest != null && this.xLevelMaster.xCurrentLevel.enZone != Level.ZoneEnum.Desert_PortTown)
								{
									// Worked case: CrystalClear in group 3 gives update in
									// MountBloom_BotRight but nothing elsewhere. Group 2 gives
									// update elsewhere but nothing in MountBloom_BotRight.
									if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.MountBloom_BotRight)
									{
										// In MountBloom_BotRight only groups 3 and 5 count.
										// Anywhere else, groups 0, 2 and 6 count, so the NPC acts
										// as a different step of the quest in each place.
										if (crystalQuest.byCurrentObjectiveGroup == 3 || crystalQuest.byCurrentObjectiveGroup == 5)
										{
											npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_CrystalClear;
										}
									}
									else if (crystalQuest.byCurrentObjectiveGroup == 0 || crystalQuest.byCurrentObjectiveGroup == 2 || crystalQuest.byCurrentObjectiveGroup == 6)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_CrystalClear;
									}
								}
								else if (museumQuest != null)
								{
									// Group 4 counts as "update" only in Desert_PortTown and as
									// "given" only in EvergrindCity_Main. Group 5 becomes "update"
									// only once objectives 8 and 9 are both finished, and is
									// "given" until then.
									if (museumQuest.byCurrentObjectiveGroup == 0 || museumQuest.byCurrentObjectiveGroup == 3 || (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.Desert_PortTown && museumQuest.byCurrentObjectiveGroup == 4) || (museumQuest.byCurrentObjectiveGroup == 5 && museumQuest.lxObjectives[8].bFinished && museumQuest.lxObjectives[9].bFinished))
									{
										// Worked case: group 4 in Desert_PortTown gives update,
										// group 4 in EvergrindCity_Main gives given, and group 4
										// in any other zone gives nothing. Group 2, and any group
										// above 5, match neither test and give nothing.
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_TheMuseumIsClosed;
									}
									else if (museumQuest.byCurrentObjectiveGroup == 1 || museumQuest.byCurrentObjectiveGroup == 5 || (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main && museumQuest.byCurrentObjectiveGroup == 4))
									{
										npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_TheMuseumIsClosed;
									}
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Evergrind_Scientist_DrSpengler)
						{
							// In Desert_PortTown the update lasts until the Spengler talk flag.
							// The GhostShip test is an else-if, so it only runs when the first
							// test fails.
							if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.Desert_PortTown && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_Desert_TalkedToSpengler))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc;
							}
							else if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.GhostShip_F1InsideEntrance && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Beatable_Boss_Warped) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Carlos_Meeting_Recounted))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_Desert_AFarePrice;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Main_Tanken && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Hidden_Temple_Pass_Acquired) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Timetemple_Outro))
						{
							// Tanken's flag tests are part of the else-if itself, so a Tanken that
							// fails them matches no branch of this chain.
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc;
						}
						if (npc.enType == NPCCodex.NPCTypes.Main_Polarn)
						{
							// This goes through CAS.LocalPlayer instead of xLocalPlayer, like
							// several other branches.
							if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.CollectorsHQ_MainHall && !CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Misc_SlimeCube))
							{
								// In CollectorsHQ_MainHall without a SlimeCube, the BeatsByWyl
								// update shows. Otherwise CrystalClear group 0 is checked, until
								// the MountBloom Dalbedex talk flag appears.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_BeatsByWyl;
							}
							else if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SideQuest_MountBloom_TalkToDalbedex))
							{
								Quests.Quest crystalQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CrystalClear);
								// CrystalClear must be both not completed and active, with
								// objective group 0, for the update to show.
								if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CrystalClear) == null && crystalQuest != null && crystalQuest.byCurrentObjectiveGroup == 0)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_CrystalClear;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Evergrind_Gardener)
						{
							// Butterflown follows the objective 0 pattern until it is completed.
							// After that the eight-flag test below decides.
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_Butterflown) == null)
							{
								Quests.Quest butterflyQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_Butterflown);
								if (butterflyQuest != null)
								{
									if (!butterflyQuest.lxObjectives[0].bFinished)
									{
										npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_Butterflown;
									}
									else
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_Butterflown;
									}
								}
								else
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_Butterflown;
								}
							}
							else if (!CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_ButterflyQuest_AllFoundAndReleased))
							{
								// This starts true and is cleared by any missing flag, so the
								// result is true only if every flag in the list passes.
								bool bFlutterisBuilt = true;
								// The list is rebuilt on each call. Its order does not matter,
								// because every entry must pass for the result to stay true.
								List<FlagCodex.FlagID> list = new List<FlagCodex.FlagID>
								{
									FlagCodex.FlagID.Intro_Hubtropolis_Replanted_Pollen,
									FlagCodex.FlagID.Completed_Inner_Evergrind_Garden_Mk3,
									FlagCodex.FlagID.Completed_Home_Sweet_Home,
									FlagCodex.FlagID.Wyl_And_Wylde_Beats_Quest_Completed,
									FlagCodex.FlagID.Geet_And_Gat_Were_Loved,
									FlagCodex.FlagID.Restored_Lotus_Lake,
									FlagCodex.FlagID.Grind_Defender_LD_PathSegment4_Completed,
									FlagCodex.FlagID.Restored_Angels_Gate
								};
								for (int i = 0; i < list.Count; i++)
								{
									// The check uses the enum value one above each listed flag,
									// not the listed flag itself. For example, if a listed flag is
									// 500, the flag tested is 500 + 1 = 501.
									if (!CAS.Flags.Contains(list[i] + 1))
									{
										// No break follows, so all eight flags are looked up even
										// after the first miss. The result is the same either way.
										bFlutterisBuilt = false;
									}
								}
								if (bFlutterisBuilt)
								{
									// The marker value here is SlimeAndRing. It shows until the
									// all-found-and-released flag is set, which stops this branch
									// from running.
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_SlimeAndRing;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Main_Rival)
						{
							// The string flag "marsl0" suppresses this marker once set. Its
							// absence, together with flag 435 and the quest not being active or
							// completed, is what shows it.
							if (!CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors) && !CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors) && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone03WatchedFinalCutsceneInCourtyard) && !this.xGameSessionData.hsActiveStringFlags.Contains("marsl0"))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Halloween_CandyWitch)
						{
							// Looked up once and reused by the two museum branches below.
							Quests.Quest museumQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheMuseumIsClosed);
							// Group 1 is always "update". Group 2 is "update" only when objectives
							// 2, 3 and 4 are all done. Other states in groups 1 to 2 fall through
							// to "given" on the next else-if.
							if (museumQuest != null && (museumQuest.byCurrentObjectiveGroup == 1 || (museumQuest.byCurrentObjectiveGroup == 2 && museumQuest.lxObjectives[2].bFinished && museumQuest.lxObjectives[3].bFinished && museumQuest.lxObjectives[4].bFinished)))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_TheMuseumIsClosed;
							}
							else if (museumQuest != null && museumQuest.byCurrentObjectiveGroup >= 1 && museumQuest.byCurrentObjectiveGroup < 3)
							{
								// Worked case: group 2 with objective 3 still open gives given.
								// Group 3 or higher, or no active museum quest, moves on to the
								// ghost-hunt test.
								npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_TheMuseumIsClosed;
							}
							else if ((this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Inn_2F_Haddock) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Made_This_Man) && this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt) == null) || (this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt) != null && this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt).byCurrentObjectiveGroup == 0 && !this.xGameSessionData.hsActiveStringFlags.Contains("GhostHunt_TalkToCandy")))
							{
								// There are two ways in: the haddock inn flag is set, the other
								// flag is missing and GhostHunt is not active; or GhostHunt is
								// active in group 0 and the candy string flag is missing.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt;
							}
							else if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CookingWitchCandy) == null)
							{
								// Last fallback for the witch: CookingWitchCandy is offered while
								// it is not active, then shows given or update from objectives 0
								// to 2, and shows nothing once completed.
								if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CookingWitchCandy) == null)
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_CookingWitchCandy;
								}
								else
								{
									Quests.Quest candyQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CookingWitchCandy);
									// Any one of objectives 0 to 2 still open keeps the "given"
									// marker. All three must be done to show "update".
									if (!candyQuest.lxObjectives[0].bFinished || !candyQuest.lxObjectives[1].bFinished || !candyQuest.lxObjectives[2].bFinished)
									{
										npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_CookingWitchCandy;
									}
									else
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_CookingWitchCandy;
									}
								}
							}
						}
						// These Fields and later NPC rules are separate ifs, so they are checked
						// after every chain above, whichever branch matched there.
						if (npc.enType == NPCCodex.NPCTypes.CarrotStubbe && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Get_Quest_Second_Village_Quest))
						{
							// Both markers need the second-village quest flag to be missing. The
							// merchant flag then picks update over available.
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Became_Wandering_Merchant))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_FirstVillage_FindApples;
							}
							else
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._MainQuest_FirstVillage_FindApples;
							}
						}
						// The same objective 0 pattern as Bella and the Gardener, which ends once
						// ChickenSavior is completed.
						if (npc.enType == NPCCodex.NPCTypes.Fields_FarmerGirl && this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ChickenSavior) == null)
						{
							Quests.Quest chickenQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ChickenSavior);
							if (chickenQuest != null)
							{
								if (!chickenQuest.lxObjectives[0].bFinished)
								{
									npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_ChickenSavior;
								}
								else
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_ChickenSavior;
								}
							}
							else
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_ChickenSavior;
							}
						}
						if (npc.enType == NPCCodex.NPCTypes.Fields_FarmerGuy)
						{
							// IsQuestActive gates the lookup, and the null check guards against
							// the two sources disagreeing.
							if (CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_BloomyBarnBrawl))
							{
								// The instance is read from xLocalPlayer's quest log after
								// CAS.IsQuestActive reported the quest active.
								Quests.Quest brawlQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_BloomyBarnBrawl);
								if (brawlQuest != null)
								{
									// Update shows before objective 0 is done and again once
									// objective 1 is done. Between those two points no marker is
									// set.
									if (!brawlQuest.lxObjectives[0].bFinished)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_BloomyBarnBrawl;
									}
									else if (brawlQuest.lxObjectives[1].bFinished)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_BloomyBarnBrawl;
									}
								}
							}
							else if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_SeasonChange_TempleBeaten) && !CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_BloomyBarnBrawl))
							{
								// Offered after the season temple is beaten and until
								// BloomyBarnBrawl is completed. An active quest is handled by the
								// branch above instead.
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_BloomyBarnBrawl;
							}
						}
						if (npc.enType == NPCCodex.NPCTypes.Fields_FarmerOak)
						{
							// Both branches set the same available value. Whether the golden
							// carrot is held only changes which further conditions apply.
							if (!this.xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_GoldenCarrot))
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_ChickenSavior;
							}
							else if (!this.xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_JuicyApple) && this.xLocalPlayer.xJournalInfo.denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Rabby))
							{
								// Holding the golden carrot is not enough here: the juicy apple
								// must also be missing and Pet_Rabby must be owned.
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_ChickenSavior;
							}
						}
						if (npc.enType == NPCCodex.NPCTypes.Fields_LittleJohn)
						{
							// BowLevel 0 and 1 both match. Level 2 needs flag 167 and level 3
							// needs flag 435. Levels above 3 never show a marker.
							if (this.xLocalPlayer.xEntity.BowLevel <= 1)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_ChickenSavior;
							}
							else if (this.xLocalPlayer.xEntity.BowLevel == 2 && CAS.Flags.Contains(FlagCodex.FlagID._MainStory_SeasonChange_TempleBeaten))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_ChickenSavior;
							}
							else if (this.xLocalPlayer.xEntity.BowLevel == 3 && CAS.Flags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone03WatchedFinalCutsceneInCourtyard))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_ChickenSavior;
							}
						}
						// Shown only in EvergrindCity_Main, whenever BloomyBarnBrawl is not
						// active, which includes after it is completed.
						if (npc.enType == NPCCodex.NPCTypes.Fields_PetManager && this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main && !CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_BloomyBarnBrawl))
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_BloomyBarnBrawl;
						}
						if (npc.enType == NPCCodex.NPCTypes.Winterland_Ent_Bark)
						{
							// Only objective 0 is read. An instance whose objective 0 is still
							// open gives the update.
							Quests.Quest remedyQuest = CAS.GetQuestInstanceIfAny(Quests.QuestCodex.QuestID._SideQuest_TheRemedy);
							if (remedyQuest != null && !remedyQuest.lxObjectives[0].bFinished)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_TheRemedy;
							}
						}
						// Here GetQuestInstanceIfAny is only reached when the quest is active or
						// completed, so it can return a completed instance and still show
						// "update".
						if (npc.enType == NPCCodex.NPCTypes.MarinoMansion_Maid01_Mimi)
						{
							// A quest that is neither active nor completed is offered. Otherwise
							// the instance's objective 0 decides between update and no marker.
							if (!CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime) && !CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime))
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime;
							}
							else
							{
								Quests.Quest instance = CAS.GetQuestInstanceIfAny(Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime);
								Quests.Quest quest = instance;
                                if (instance != null && quest.lxObjectives[0].bFinished)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime;
								}
							}
						}
						// This is close to the Rival's rule but has no string flag, so while that
						// flag is missing Mladimir offers the quest and the Rival shows an update.
						if (npc.enType == NPCCodex.NPCTypes.MarinoMansion_Mladimir && CAS.Flags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone03WatchedFinalCutsceneInCourtyard) && !CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors) && !CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors))
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors;
						}
						// This uses CAS.CurrentZone instead of xLevelMaster.xCurrentLevel.enZone.
						if (npc.enType == NPCCodex.NPCTypes.MarinoMansion_MissBiz && CAS.CurrentZone == Level.ZoneEnum.EvergrindArenaWaitingRoom)
						{
							Quests.Quest sponsorQuest = CAS.GetQuestInstanceIfAny(Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors);
							// Worked case: objective 0 open gives update. Objective 0 and 1 done
							// with 2 open gives update. Objective 0 done with 1 open gives
							// nothing. Objectives 0 to 2 all done gives nothing.
							if (sponsorQuest != null && (!sponsorQuest.lxObjectives[0].bFinished || (sponsorQuest.lxObjectives[1].bFinished && !sponsorQuest.lxObjectives[2].bFinished)))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors;
							}
						}
						if (npc.enType == NPCCodex.NPCTypes.Halloween_Bishop)
						{
							// The Bishop follows GhostHunt only while it is active and not
							// completed. Otherwise he has no marker.
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt) == null)
							{
								Quests.Quest ghostHuntQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt);
								if (ghostHuntQuest != null)
								{
									// Groups 1 and 3 show "given". Every other group shows
									// "update".
									if (ghostHuntQuest.byCurrentObjectiveGroup != 1 && ghostHuntQuest.byCurrentObjectiveGroup != 3)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt;
									}
									else
									{
										npc.enQuestGiven = Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt;
									}
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Halloween_Scarecrow)
						{
							// Scarecrow, Trick and Treat share one test, each with its own string
							// flag. Each shows the update in group 0 until its own flag is
							// present.
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt) != null && this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt).byCurrentObjectiveGroup == 0 && !this.xGameSessionData.hsActiveStringFlags.Contains("GhostHunt_TalkToScarecrow"))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Halloween_Trick)
						{
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt) != null && this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt).byCurrentObjectiveGroup == 0 && !this.xGameSessionData.hsActiveStringFlags.Contains("GhostHunt_TalkToTrick"))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Halloween_Treat)
						{
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt) != null && this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt).byCurrentObjectiveGroup == 0 && !this.xGameSessionData.hsActiveStringFlags.Contains("GhostHunt_TalkToTreat"))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.TaiMing_Tannie)
						{
							// Only the zone is tested. Tannie shows the PhaseOff update on every
							// pass in that zone.
							if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.FlyingTemple_RightHub_OutsideBridge)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_PhaseOff;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Winterland_Fattigbruden)
						{
							// A null result means the quest is not active. The same variable is
							// then reused for the completed lookup.
							Quests.Quest thanksgivingQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_PoorThanksgiving);
							if (thanksgivingQuest == null)
							{
								// Continue moves on to the next NPC. When the quest was never
								// started, "available" is the final state and the rest of the
								// branch is skipped.
								thanksgivingQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_PoorThanksgiving);
                                if (thanksgivingQuest == null)
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_PoorThanksgiving;
                                    continue;
								}
							}
							// A completed-but-not-active quest also falls through to here, finds
							// no active instance and sets nothing.
							Quests.Quest instance = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_PoorThanksgiving);
							Quests.Quest quest = instance;
                            // The update shows in the window where objective 0 is finished and
                            // objective 1 is still open.
                            if (instance != null && quest.lxObjectives[0].bFinished && !quest.lxObjectives[1].bFinished)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_PoorThanksgiving;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Winterland_MrsClaus)
						{
							Quests.Quest toyFactoryQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_SeasonTemple_ToyFactoryQuest);
							// The flag tested is the value of iSaveFileIteration cast to a FlagID,
							// so which flag it is depends on that field.
							if (toyFactoryQuest == null && this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_SeasonTemple_MainArc) != null && this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_SeasonTemple_MainArc).byCurrentObjectiveGroup == 1 && !this.xGameSessionData.henActiveFlags.Contains((FlagCodex.FlagID)this.iSaveFileIteration))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_SeasonTemple_MainArc;
							}
							else
							{
								// Reached whenever the season-arc test fails. The toy factory
								// update then needs that quest active with objective 0 finished.
								Quests.Quest instance = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_SeasonTemple_ToyFactoryQuest);
								Quests.Quest quest = instance;
                                if (instance != null && quest.lxObjectives[0].bFinished)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_SeasonTemple_ToyFactoryQuest;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Winterland_Santa)
						{
							// GoblinGrinch takes priority over SplitTheBill. While it is active,
							// given always shows and update is added in group 1.
							Quests.Quest grinchQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheGoblinGrinch);
							if (grinchQuest != null)
							{
								// Both fields are set, so while the quest is active the "given"
								// and "update" markers can be present together in group 1.
								npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_TheGoblinGrinch;
								if (grinchQuest.byCurrentObjectiveGroup == 1)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_TheGoblinGrinch;
								}
							}
							else
							{
								Quests.Quest billQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_SplitTheBill);
								if (billQuest != null)
								{
									npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_SplitTheBill;
									// Santa needs groups 1 and 4 of SplitTheBill, and Muffin needs
									// groups 0 and 2. The quest moves back and forth between the
									// two NPCs.
									if (billQuest.byCurrentObjectiveGroup == 1 || billQuest.byCurrentObjectiveGroup == 4)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_SplitTheBill;
									}
								}
								else if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheGoblinGrinch) == null)
								{
									// Offers come in order: GoblinGrinch until it is completed,
									// then SplitTheBill until it is completed.
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_TheGoblinGrinch;
								}
								else if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_SplitTheBill) == null)
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_SplitTheBill;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Winterland_Muffin)
						{
							// Muffin has no available marker. SplitTheBill is only offered by
							// Santa.
							Quests.Quest billQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_SplitTheBill);
							if (billQuest != null)
							{
								npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_SplitTheBill;
								if (billQuest.byCurrentObjectiveGroup == 0 || billQuest.byCurrentObjectiveGroup == 2)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_SplitTheBill;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Fae_Winato)
						{
							// Winato shows nothing before the season temple is beaten.
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_SeasonChange_TempleBeaten))
							{
								Quests.Quest braveQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_FaerlyBrave);
								if (braveQuest != null)
								{
									npc.enQuestGiven = Quests.QuestCodex.QuestID._SideQuest_FaerlyBrave;
									if (braveQuest.byCurrentObjectiveGroup == 1)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_FaerlyBrave;
									}
								}
								else if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_FaerlyBrave) == null)
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_FaerlyBrave;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.MtBloom_CavelingLurifix)
						{
							Quests.Quest firstRequest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_MtBloom_FirstRequest);
							Quests.Quest secondRequest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_MtBloom_SecondRequest);
							// The growing-flowers flag ends every marker for Lurifix.
							if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Mount_Bloom_Growing_Flowers))
							{
								if (firstRequest != null)
								{
									// Groups 1 and 3 both give "update". The second request is
									// only looked at when the first is not active.
									if (firstRequest.byCurrentObjectiveGroup == 1)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_MtBloom_FirstRequest;
									}
									else if (firstRequest.byCurrentObjectiveGroup == 3)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_MtBloom_FirstRequest;
									}
								}
								else if (secondRequest != null)
								{
									if (secondRequest.byCurrentObjectiveGroup == 1)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_MtBloom_SecondRequest;
									}
								}
								else if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_FatherGiveTimeTempleQuest))
								{
									// FirstRequest is offered only when neither request is active
									// and the father's time temple flag is set.
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._MainQuest_MtBloom_FirstRequest;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.MtBloom_CavelingPetMaster)
						{
							// PetDetective is offered while not active, shows update in group 1
							// and nothing in other groups, and shows nothing once completed.
							Quests.Quest detectiveQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_PetDetective);
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_PetDetective) == null)
							{
								if (detectiveQuest != null)
								{
									if (detectiveQuest.byCurrentObjectiveGroup == 1)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_PetDetective;
									}
								}
								else
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_PetDetective;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.MtBloom_MinerA)
						{
							// SteveGetsFired shows update in group 3 while active and is offered
							// once the statue flag is set. After completion this miner shows
							// nothing.
							Quests.Quest steveQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_SteveGetsFired);
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_SteveGetsFired) == null)
							{
								if (steveQuest != null)
								{
									if (steveQuest.byCurrentObjectiveGroup == 3)
									{
										npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_SteveGetsFired;
									}
								}
								else if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Pumpkin_Man_Statue))
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_SteveGetsFired;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.MtBloom_DrJones)
						{
							Quests.Quest crystalQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CrystalClear);
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CrystalClear) == null && crystalQuest == null)
							{
								// This NPC's rule checks CrystalClear but sets SteveGetsFired as
								// the available quest.
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_SteveGetsFired;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.MtBloom_Miner_Mushroom)
						{
							Quests.Quest steveQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_SteveGetsFired);
							Quests.Quest careerQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CareerChange);
							// Once SteveGetsFired is completed this miner switches to CareerChange
							// group 0. Before that, groups 0 and 2 of SteveGetsFired give update.
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_SteveGetsFired) != null)
							{
								if (careerQuest != null && careerQuest.byCurrentObjectiveGroup == 0)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_CareerChange;
								}
							}
							else if (steveQuest != null && (steveQuest.byCurrentObjectiveGroup == 0 || steveQuest.byCurrentObjectiveGroup == 2))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_SteveGetsFired;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.RogueLike_MayorHobo)
						{
							// This NPC always shows this marker in Campaign, with no condition.
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_MtBloom_SecondRequest;
						}
						else if (npc.enType == NPCCodex.NPCTypes.TaiMing_TessenAdult)
						{
							// Both updates stop once the taiming key flag is set.
							if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Intro_Taiming_Key))
							{
								if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone02InspectDoor) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone02TalkToTessenAgain))
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc;
								}
								else if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Trial_Digging_Started) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Trial_Digging_Completed))
								{
									// The update also shows during the digging trial, between its
									// started and completed flags.
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.TaiMing_PriestFeit)
						{
							// The first group is false only when both the half-completed and
							// completed flags are set. The second needs the started flag to be
							// absent and flag 378 to be present.
							if ((!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Hidden_Priest_Quest_Half_Completed) || !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Hidden_Priest_Quest_Completed)) && (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Hidden_Priest_Quest_Started) && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone02TalkToTessenAgain)))
							{
								// Worked case: the started flag is missing, the Tessen talk flag
								// is set and only the half-completed flag is set, so the update
								// shows. With both the half-completed and the completed flag set,
								// it does not.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.TaiMing_EmbassyKid_Adult)
						{
							// Needs the priest completion and embassy start flags missing and the
							// Tessen talk flag present.
							if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Hidden_Priest_Quest_Completed) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Abandonted_Embassy_Quest_Started) && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone02TalkToTessenAgain))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.TaiMing_QuestMaster)
						{
							if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone02GottenHQQuests) && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone02TalkToTessenAgain))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc;
							}
							// This second test runs after the first and can replace its update
							// with TheSecretsOfMana once both TaiMing quests are completed and the
							// rank three flag is missing.
							if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Rank_Three_Completed) && this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana) != null && this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheThousandYearAle) != null)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.TaiMing_BranDi)
						{
							// Available needs the HQ quests flag and the ale quest neither active
							// nor completed. Update needs it active in group 1. A null aleQuest
							// rules out the update, so the two never apply together.
							Quests.Quest aleQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheThousandYearAle);
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone02GottenHQQuests) && this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheThousandYearAle) == null && aleQuest == null)
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheThousandYearAle;
							}
							if (aleQuest != null && aleQuest.byCurrentObjectiveGroup == 1)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheThousandYearAle;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.TaiMing_Montbel)
						{
							// Montbel handles group 0 of the same ale quest, until the "mb1"
							// string flag appears.
							Quests.Quest aleQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheThousandYearAle);
							if (aleQuest != null && aleQuest.byCurrentObjectiveGroup == 0 && !this.xGameSessionData.hsActiveStringFlags.Contains("mb1"))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheThousandYearAle;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.TaiMing_Sizou)
						{
							// Same shape as the BranDi rule, applied to TheSecretsOfMana.
							Quests.Quest manaQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana);
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_TimeTemple_Zone02GottenHQQuests) && this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana) == null && manaQuest == null)
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana;
							}
							if (manaQuest != null && manaQuest.byCurrentObjectiveGroup == 1)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.TaiMing_Mana)
						{
							Quests.Quest manaQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana);
							// Needs objective 0 open and either the Acquired_Mana flag missing or
							// the Rank_Three_Purged flag present.
							if (manaQuest != null && !manaQuest.lxObjectives[0].bFinished && (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Acquired_Mana) || this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Rank_Three_Purged)))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.TaiMing_Monyplix)
						{
							// The update shows between the Monyplix access flag and the rank four
							// start flag.
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Rank_Three_Monyplix_Accessed) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Rank_Four_Started))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.PortTown_CaptainRed)
						{
							// The update shows until the Harazuki kill flag is set, with no zone
							// test.
							if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Killed_Harazuki_Nobuno))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.PortTown_MerchantSit)
						{
							// The update shows until the fishbook flag is set.
							if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Fishbook_Received))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Desert_Farmer_Mama)
						{
							// The update shows between the farma released flag and the smuggling
							// conversation flag.
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SideQuest_Desert_FarmaReleased) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Mama_Big_Smuggling_Conversation_Done))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_Desert_WhatFloatsYourBoat;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Desert_Farmer_Master)
						{
							Quests.Quest remedyQuest = CAS.GetQuestInstanceIfAny(Quests.QuestCodex.QuestID._SideQuest_TheRemedy);
							// This requires the NPC's own X position to be below 4000, so only a
							// copy of this NPC placed left of that line shows the marker.
							if (remedyQuest != null && CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Desert_FarmaReleased) && npc.xTransform.v2Pos.X < 4000f && remedyQuest.byCurrentObjectiveGroup == 0 && !remedyQuest.lxObjectives[2].bFinished)
							{
								// Before the rose flag the update shows. After it, the update
								// shows only while one of the three ice cream flags is set.
								if (!CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_TheRemedy_FarmaIsGrowingDesertRose))
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_TheRemedy;
								}
								else if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_TheRemedy_HasWrongIceCream) || CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_TheRemedy_HasWrongIceCream_Order) || CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_TheRemedy_HasRightIceCream))
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_TheRemedy;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.PortTown_SailorKnot)
						{
							// These quest-log lookups go through CAS.LocalPlayer, while the else
							// branch uses xLocalPlayer.
							if (CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_GoneWithTheWind) == null && CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_GoneWithTheWind) == null)
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_GoneWithTheWind;
							}
							else
							{
								// An active quest in group 1 gives update. A completed quest finds
								// no active instance here and shows nothing.
								Quests.Quest instance = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_GoneWithTheWind);
								Quests.Quest quest = instance;
                                if (instance != null && quest.byCurrentObjectiveGroup == 1)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_GoneWithTheWind;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Vilya)
						{
							// Three fallbacks in order: the port flight flag missing, the
							// fishing-conversation window, or being in Desert_PortTown. All three
							// give the same update.
							if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Wet_And_Windy_Flight_To_Port_Town))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_Desert_WhatFloatsYourBoat;
							}
							else if (!CAS.Flags.Contains(FlagCodex.FlagID.Sparking_Fishing_Conversation) && CAS.Flags.Contains(FlagCodex.FlagID.AHK_Zone_Three_Entered))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_Desert_WhatFloatsYourBoat;
							}
							else if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.Desert_PortTown)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_Desert_WhatFloatsYourBoat;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.RogueLike_MayorRich)
						{
							// Offered once CrystalClear is completed, and while the museum quest
							// is neither completed nor active.
							if (CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_CrystalClear) && CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheMuseumIsClosed) == null && CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheMuseumIsClosed) == null)
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_TheMuseumIsClosed;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.PortTown_Carpenter)
						{
							// The active lookup is stored first and then repeated inside the test.
							// Both come from CAS.LocalPlayer.
							Quests.Quest iceCreamQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_IceCreamRun);
							if (CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_IceCreamRun) == null && CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_IceCreamRun) == null)
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_IceCreamRun;
							}
							else if (iceCreamQuest != null && iceCreamQuest.lxObjectives[0].bFinished && !CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Desert_BridgeRepaired))
							{
								// The update shows after objective 0 is finished, while the bridge
								// repaired flag is missing.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_IceCreamRun;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Desert_Saloon_Drinker)
						{
							// This NPC shows nothing before the AHK zone three flag.
							if (CAS.Flags.Contains(FlagCodex.FlagID.AHK_Zone_Three_Entered))
							{
								Quests.Quest catPicQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheLostCatPic);
								// Offered when the cat picture quest is neither active nor
								// completed. An active quest shows update once objective 0 is
								// done.
								if (catPicQuest == null && CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheLostCatPic) == null)
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_TheLostCatPic;
								}
								else if (catPicQuest != null && catPicQuest.lxObjectives[0].bFinished)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_TheLostCatPic;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.PortTown_WomanPink)
						{
							// Vanjie is only considered after GoneWithTheWind is completed, which
							// is checked through xLocalPlayer's log.
							if (this.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_GoneWithTheWind) != null)
							{
								Quests.Quest vanjieQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_Vanjie);
								if (vanjieQuest == null && CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_Vanjie) == null)
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_Vanjie;
								}
								else if (vanjieQuest != null && vanjieQuest.lxObjectives[0].bFinished)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_Vanjie;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.PortTown_ShroomRecruiter_Job)
						{
							// CareerChange is offered while neither completed nor active.
							// Otherwise an active quest in group 1 gives update.
							if (CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CareerChange) == null && CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CareerChange) == null)
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_CareerChange;
							}
							else
							{
								Quests.Quest instance = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CareerChange);
								Quests.Quest quest = instance;
                                if (instance != null && quest.byCurrentObjectiveGroup == 1)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_CareerChange;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Evergrind_Photographer)
						{
							Quests.Quest exposureQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ForExposure);
							// The three exposure quests are handled one after another. A quest
							// that is completed and not active falls through to the next one in
							// the series.
							if (exposureQuest == null && CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ForExposure) == null)
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_ForExposure;
							}
							else if (exposureQuest != null)
							{
								if (exposureQuest.byCurrentObjectiveGroup == 1)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_ForExposure;
								}
							}
							else if ((exposureQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ForMoreExposure)) == null && CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ForMoreExposure) == null)
							{
								// The assignment inside the condition replaces exposureQuest with
								// the ForMoreExposure instance, so the next else-if reads that
								// instance.
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_ForMoreExposure;
							}
							else if (exposureQuest != null)
							{
								if (exposureQuest.byCurrentObjectiveGroup == 1)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_ForMoreExposure;
								}
							}
							else if ((exposureQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ForMostExposure)) == null && CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ForMostExposure) == null)
							{
								// The ForMostExposure instance is assigned here the same way, for
								// the last else-if to read.
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_ForMostExposure;
							}
							else if (exposureQuest != null && exposureQuest.byCurrentObjectiveGroup == 1)
							{
								// Worked case: all three exposure quests completed and none active
								// means no branch matches, so the photographer shows nothing.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_ForMostExposure;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Desert_Archeologist_Map)
						{
							// The active instance is fetched before the completion test, but it is
							// only used when the quest is not completed.
							Quests.Quest finderQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_FinderKeepsHers);
							if (!CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_FinderKeepsHers))
							{
								if (finderQuest == null && CAS.Flags.Contains(FlagCodex.FlagID.AHK_Zone_Three_Entered))
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_FinderKeepsHers;
								}
								else if (finderQuest != null && (finderQuest.byCurrentObjectiveGroup == 1 || finderQuest.byCurrentObjectiveGroup == 3 || finderQuest.byCurrentObjectiveGroup == 5))
								{
									// Groups 1, 3 and 5 give update. Any other group of an active
									// quest shows nothing.
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_FinderKeepsHers;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.PortTown_Author_PennWryte)
						{
							Quests.Quest groceryQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_GroceryRun);
							// While flag 8053 is missing, the Knark marker takes priority over the
							// grocery quest.
							if (!CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Desert_GotAutographFromPenn))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_Knark;
							}
							else if (CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_GroceryRun))
							{
								if (!CAS.Flags.Contains(FlagCodex.FlagID._Event_GotFinalBookFromPenn))
								{
									// After GroceryRun is completed, the Knark update comes back
									// until the final book flag is set.
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_Knark;
								}
							}
							else if (!this.xGameSessionData.hsActiveStringFlags.Contains("juGoAut") && groceryQuest == null && CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Desert_FarmaReleased) && CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Desert_GotAutographFromPenn))
							{
								// Offered when the "juGoAut" string flag is missing, no grocery
								// quest is active and the farma released flag is set. GroceryRun
								// is not completed on this path.
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_GroceryRun;
							}
							else if (groceryQuest != null)
							{
								bool allFinished = true;
								// This reads objectives 0 to 10, so the grocery quest must have at
								// least 11 objectives. Update shows only when all eleven are
								// finished.
								for (int j = 0; j < 11; j++)
								{
									// There is no early exit, so all eleven objectives are read on
									// each call.
									if (!groceryQuest.lxObjectives[j].bFinished)
									{
										allFinished = false;
									}
								}
								if (allFinished)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_GroceryRun;
								}
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Desert_Archeologist_Marion)
						{
							// The update shows while a translation is known to be needed and none
							// of the three later flags is set.
							if (!this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_Desert_StatuePuzzleSolved) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_Desert_FoundTranslations) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Carlos_Tavern_Conversation_Part_3) && this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_Desert_KnowTranslationIsNeeded))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_Desert_AFarePrice;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Desert_Archeologist_Think)
						{
							// The Think, Brush and Howard rules all start at the tavern flag, and
							// each ends at its own flag.
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Carlos_Tavern_Conversation_Part_3) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_Desert_Tome_TalkedToDee))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_Desert_AFarePrice;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Desert_Archeologist_Brush)
						{
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Carlos_Tavern_Conversation_Part_3) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_Desert_Tome_TalkedToFidget))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_Desert_AFarePrice;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.Desert_Archeologist_Howard)
						{
							if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Carlos_Tavern_Conversation_Part_3) && !this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_Desert_FoundTranslations))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_Desert_AFarePrice;
							}
						}
						else if (npc.enType == NPCCodex.NPCTypes.GhostShip_BartenderMixe)
						{
							// Checks run in order: AGhastlyGathering active, then SpectralBall MK3
							// active through the assignment in the next condition, then the two
							// offers.
							Quests.Quest ghostQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_GhostShip_AGhastlyGathering);
							if (ghostQuest != null)
							{
								if (ghostQuest.byCurrentObjectiveGroup == 1)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_GhostShip_AGhastlyGathering;
								}
							}
							else if ((ghostQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheSpectralBall_MK3)) != null)
							{
								// Groups 1, 3, 5 and 7 give update. Even groups show nothing.
								if (ghostQuest.byCurrentObjectiveGroup == 1 || ghostQuest.byCurrentObjectiveGroup == 3 || ghostQuest.byCurrentObjectiveGroup == 5 || ghostQuest.byCurrentObjectiveGroup == 7)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_TheSpectralBall_MK3;
								}
							}
							else if (CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._MainQuest_GhostShip_AGhastlyGathering) && CAS.Flags.Contains(FlagCodex.FlagID._MainStory_GhostShip_RanAwayFromMixeAfterQuestFinish))
							{
								// MK3 is offered once the main ghost quest is completed and the
								// ran-away flag is set, until the explained flag appears.
								if (!CAS.Flags.Contains(FlagCodex.FlagID._MainStory_GhostShip_MixeExplainedOptionalGhostQuest))
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._SideQuest_TheSpectralBall_MK3;
								}
							}
							else if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_GhostShip_SawLockedF3Door) && !CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._MainQuest_GhostShip_AGhastlyGathering))
							{
								// AGhastlyGathering is offered after the locked door flag and
								// until it is completed.
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._MainQuest_GhostShip_AGhastlyGathering;
							}
						}
					}
				}
				else if (this.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
				{
					// RogueLike rules read world-wide progress from xGlobalData.WorldRelevantData,
					// such as enActiveQuest and lenCompletedQuests, instead of the campaign quest
					// log.
					if (npc.enType == NPCCodex.NPCTypes.Evergrind_Carpenter && this.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike && this.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID.Got_Survey_Quest_Direction))
					{
						// The carpenter's steps run in order: the first hunting quest, then a gate
						// on the slime quest flag, then the hammer quest.
						if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_CarpenterFirstHuntingQuest))
						{
							if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_CarpenterFirstHuntingQuest)
							{
								// The update is set before the group test. The quest log lookup
								// only decides bProtectedQuest.
								Quests.Quest huntingQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._RogueLikeQuest_CarpenterFirstHuntingQuest);
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_CarpenterFirstHuntingQuest;
								if (huntingQuest != null && huntingQuest.byCurrentObjectiveGroup == 1)
								{
									// bProtectedQuest is set in the session as a side effect of
									// the marker check, whenever the active hunting quest is in
									// group 1.
									this.xGameSessionData.xRogueLikeSession.bProtectedQuest = true;
								}
							}
							else if (this.xLocalPlayer.xGUIStuff.iQuestCompletedCounter > 0)
							{
								// A positive completed-quest counter suppresses the offer. Writing
								// None leaves enQuestUpdate as the reset already set it, so the
								// effect is that enQuestAvailable stays None.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID.None;
							}
							else
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_CarpenterFirstHuntingQuest;
							}
						}
						else if (!this.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID.Got_OcIr_Slime_Quest))
						{
							// With the hunting quest completed and the slime quest flag missing,
							// the carpenter shows a given marker until the previous-owner flag is
							// set.
							if (!this.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID.Second_Threshold_Talked_To_Previous_Owner))
							{
								npc.enQuestGiven = Quests.QuestCodex.QuestID._RogueLikeQuest_CarpenterFirstHuntingQuest;
							}
						}
						else if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_FindCarpenterHammer) && this._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().GetTotalBuildings() > 0)
						{
							// Needs at least one Arcadia building. enActiveQuest then picks update
							// over available.
							if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_FindCarpenterHammer)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_FindCarpenterHammer;
							}
							else
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_FindCarpenterHammer;
							}
						}
					}
					// enActiveQuest is one value compared by equality. Each roguelike rule of this
					// shape shows update only for the quest equal to it, and available for an
					// uncompleted quest otherwise.
					if (npc.enType == NPCCodex.NPCTypes.Evergrind_StoneCutter && this.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike && !this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_FindStonecutterMaterials))
					{
						if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_FindStonecutterMaterials)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_FindStonecutterMaterials;
						}
						else
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_FindStonecutterMaterials;
						}
					}
					if (npc.enType == NPCCodex.NPCTypes.Evergrind_Gardener)
					{
						// Halloweed pollen comes first. Once it is completed, ButterflyCatcher is
						// shown until it is completed or the BloomoReward key appears in the flag
						// room countdown.
						if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_HalloweedPollenForGardener))
						{
							if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_HalloweedPollenForGardener)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HalloweedPollenForGardener;
							}
							else
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_HalloweedPollenForGardener;
							}
						}
						else if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_ButterflyCatcher) && !CAS.WorldRogueLikeData.denbyFlagRoomCountdown.ContainsKey(FlagCodex.FlagID._Roguelike_Seen_BloomoReward))
						{
							if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_ButterflyCatcher)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_ButterflyCatcher;
							}
							else
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_ButterflyCatcher;
							}
						}
					}
					if (npc.enType == NPCCodex.NPCTypes.Evergrind_Commentator && !this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_GiantsEssenceForPlott))
					{
						if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_GiantsEssenceForPlott)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_GiantsEssenceForPlott;
						}
						else
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_GiantsEssenceForPlott;
						}
					}
					// The Bishop's roguelike rules apply only in RogueLike_NewArcadia.
					if (npc.enType == NPCCodex.NPCTypes.Halloween_Bishop && this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
					{
						// Flags here are read from CAS.WorldRogueLikeData, while most other
						// roguelike rules read xGlobalData.WorldRelevantData.
						if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.Got_Red_Haddock_Fish) && !CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.Second_Threshold_Red_Chef_Quest_Completed))
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
						}
						else if (!CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.Second_Threshold_Talked_To_Ocir_And_Ir) && CAS.LocalRogueLikeData.iEssence > 0)
						{
							// Any essence above zero, before the Ocir talk flag, gives the update.
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
						}
						else if (this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_FindCarpenterHammer) && this.xGlobalData.WorldRelevantData.iHighestFloor > 3)
						{
							// Worked case: hammer quest completed and highest floor 4 gives
							// Challenge01 until it is completed. After that nothing shows until
							// the floor reaches 5, when Challenge02 opens.
							if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge01))
							{
								if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge01)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge01;
								}
								else
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge01;
								}
							}
							else if (this.xGlobalData.WorldRelevantData.iHighestFloor >= 5 && !this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge02))
							{
								if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge02)
								{
									npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge02;
								}
								else
								{
									npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge02;
								}
							}
						}
					}
					// Same active-or-offer pattern as above, for the red giga slime quest.
					if (npc.enType == NPCCodex.NPCTypes.Evergrind_OldMan01 && !this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_OldmanRedGigaSlime))
					{
						if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_OldmanRedGigaSlime)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_OldmanRedGigaSlime;
						}
						else
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_OldmanRedGigaSlime;
						}
					}
					// Same active-or-offer pattern, for the flu quest.
					if (npc.enType == NPCCodex.NPCTypes.Evergrind_Bartender && !this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_BartenderFluQuest))
					{
						if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_BartenderFluQuest)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_BartenderFluQuest;
						}
						else
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_BartenderFluQuest;
						}
					}
					if (npc.enType == NPCCodex.NPCTypes.TaiMing_ProfessorPine)
					{
						// Before the dull red quest flag, the update shows. After it, the distress
						// signal rules need the lood realm gateway flag.
						if (!this.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID.Got_Dull_Red_Quest))
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
						}
						else if (this.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID.Open_Gateway_To_Lood_Realm))
						{
							if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_DistressSignal)
							{
								// As with the carpenter, the update is set regardless of progress,
								// and the group 1 test only sets bProtectedQuest.
								Quests.Quest distressQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._RogueLikeQuest_DistressSignal);
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_DistressSignal;
								if (distressQuest != null && distressQuest.byCurrentObjectiveGroup == 1)
								{
									this.xGameSessionData.xRogueLikeSession.bProtectedQuest = true;
								}
							}
							else if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_DistressSignal))
							{
								// Offered only while not completed. Once it is completed and not
								// active, nothing shows.
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_DistressSignal;
							}
						}
					}
					// This marker stays on until the candy quest is recorded as completed,
					// whatever the active quest is.
					if (npc.enType == NPCCodex.NPCTypes.Halloween_CandyWitch && !this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_FindCandyForMuffinQuest))
					{
						npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_FindCandyForMuffinQuest;
					}
					// Muffin offers the candy quest only with the tower flag set and a highest
					// floor of at least 5. The witch above shows "update" with neither condition.
					if (npc.enType == NPCCodex.NPCTypes.Winterland_Muffin && this.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID.Got_LV1_Goblin_Tower_Quest) && !this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_FindCandyForMuffinQuest) && this.xGlobalData.WorldRelevantData.iHighestFloor >= 5)
					{
						// Same active-or-offer pattern, reached only with the tower flag and a
						// highest floor of 5 or more.
						if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_FindCandyForMuffinQuest)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_FindCandyForMuffinQuest;
						}
						else
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_FindCandyForMuffinQuest;
						}
					}
					// Same active-or-offer pattern, for the hunting quest, with no zone test.
					if (npc.enType == NPCCodex.NPCTypes.Fields_RobinHood && !this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_RobinHuntingQuest))
					{
						if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_RobinHuntingQuest)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_RobinHuntingQuest;
						}
						else
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_RobinHuntingQuest;
						}
					}
					if (npc.enType == NPCCodex.NPCTypes.Fields_FarmerOak)
					{
						// While TameARabby is not completed, an active TameARabby gives update and
						// any other state gives available.
						if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_TameARabby))
						{
							if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_TameARabby)
							{
								// This branch tracks TameARabby but shows the HaddockRedFish quest
								// as the marker value, like several NPC rules in this block.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
							}
							else
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
							}
						}
						else if (!this.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID.Tamed_Pet_Rabby))
						{
							// After TameARabby is completed, the update shows until the tamed flag
							// is set, then again when pets are at maximum and the five pets flag
							// is missing.
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
						}
						else if (!this.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID.Owned_Five_Pets_Quest_Completed) && CAS.LocalRogueLikeData.IsOwnedPetsAtMaximum)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
						}
					}
					// The update shows until the Sorta_Tame_Rabby_Quest flag is set.
					if (npc.enType == NPCCodex.NPCTypes.Fields_FarmerGirl && !this.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID.Sorta_Tame_Rabby_Quest))
					{
						npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
					}
					// The update shows until the chicken handover flag is set.
					if (npc.enType == NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott && !this.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID.Gave_Nyanko_Chicken_To_Lepur))
					{
						npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
					}
					// The update shows until the imprisoned pet flag is set.
					if (npc.enType == NPCCodex.NPCTypes.Fields_PetManager && !this.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID.Buned_First_Pet_Imprisoned))
					{
						npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
					}
					if (npc.enType == NPCCodex.NPCTypes.Evergrind_Haddock)
					{
						// The bagman is fetched on each pass for every Haddock. A null bagman
						// means no marker.
						Bagmen.ArcadiaBagman arcadiaBagman = this._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
						// At least 6 fish must be in the big aquarium tank. The bagman is
						// null-checked before it is used.
						if (arcadiaBagman != null && arcadiaBagman.xBigAquarium.lxFishesInTank.Count >= 6 && !this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest))
						{
							if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest)
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
							}
							else
							{
								npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
							}
						}
					}
					if (npc.enType == NPCCodex.NPCTypes.RogueLike_MayorRich)
					{
						// These flags come from xLocalRoguelikeData, not from the world data used
						// by most other rules.
						if (!this.xGlobalData.xLocalRoguelikeData.henActiveFlags.Contains(FlagCodex.FlagID.Second_Threshold_Concert_Suddle_Ball_Quest))
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_MtBloom_FirstRequest;
						}
						else
						{
							ItemCodex.ItemTypes eggType = ItemCodex.ItemTypes.Null;
							// If both egg types are held, the one enumerated last in denxInventory
							// wins. Only whether any egg was found affects the result.
							foreach (KeyValuePair<ItemCodex.ItemTypes, Inventory.DisplayItem> entry in this.xLocalPlayer.xInventory.denxInventory)
							{
								// Only the two lood egg types count, and only with an amount above
								// zero.
								if (entry.Key == ItemCodex.ItemTypes._Egg_GoldenLood || entry.Key == ItemCodex.ItemTypes._Egg_TreasureLood)
								{
									if (entry.Value.iAmount > 0)
									{
										eggType = entry.Key;
									}
								}
							}
							// Any qualifying egg gives the update until the concert quest complete
							// flag is set. This test comes before the gold test.
							if (eggType != ItemCodex.ItemTypes.Null && !this.xGlobalData.xLocalRoguelikeData.henActiveFlags.Contains(FlagCodex.FlagID.Concert_Suddle_Ball_Quest_Complete))
							{
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_MtBloom_SecondRequest;
							}
							else if (CAS.LocalRogueLikeData.xStats.iTotalGoldEarned >= 250000u && !this.xGlobalData.xLocalRoguelikeData.henActiveFlags.Contains(FlagCodex.FlagID.The_Thousand_Year_Ale_Quest))
							{
								// Earned gold of 250000 or more, compared as unsigned, gives the
								// update until the ale quest flag is set. For example, 249999
								// gives nothing.
								npc.enQuestUpdate = Quests.QuestCodex.QuestID._MainQuest_TaiMing_TreasureForAKing;
							}
						}
					}
					if (npc.enType == NPCCodex.NPCTypes.TaiMing_PapaGuard)
					{
						// PapaGuard tracks LoodHunt but shows the HaddockRedFish value in both
						// markers.
						if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_LoodHunt)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
						}
						else if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_LoodHunt))
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest;
						}
					}
					if (npc.enType == NPCCodex.NPCTypes.Evergrind_OldLady)
					{
						// An active quest gives update, an uncompleted inactive one is offered,
						// and a completed one shows nothing.
						if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_WhereAreTheBirds)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_WhereAreTheBirds;
						}
						else if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_WhereAreTheBirds))
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_WhereAreTheBirds;
						}
					}
					if (npc.enType == NPCCodex.NPCTypes.Fae_Autumn_FrozenGuy_Vavani && this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
					{
						// Same pattern as the old lady, but only in RogueLike_NewArcadia.
						if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_BlindChase)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_BlindChase;
						}
						else if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_BlindChase))
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_BlindChase;
						}
					}
					if (npc.enType == NPCCodex.NPCTypes.Fae_Autumn_Spectator && this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia && this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_BlindChase))
					{
						// The spectator only gets markers once BlindChase is completed, which
						// chains its quest after the Vavani quest.
						if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_FindTheFinder)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_FindTheFinder;
						}
						else if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_FindTheFinder))
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_FindTheFinder;
						}
					}
					if (npc.enType == NPCCodex.NPCTypes.Fae_Winato && this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
					{
						// Same pattern, only in RogueLike_NewArcadia.
						if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_HomeAwayFromHome)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_HomeAwayFromHome;
						}
						else if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_HomeAwayFromHome))
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_HomeAwayFromHome;
						}
					}
					if (npc.enType == NPCCodex.NPCTypes.Evergrind_Photographer && this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
					{
						// An active quest takes priority, in the order ASmashingPhoto,
						// BoringTheElder, PumpkinMixer. After that the offer order is
						// ASmashingPhoto, PumpkinMixer, BoringTheElder, which differs from the
						// check order.
						if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_ASmashingPhoto)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_ASmashingPhoto;
						}
						else if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_BoringTheElder)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_BoringTheElder;
						}
						else if (this.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_PumpkinMixer)
						{
							npc.enQuestUpdate = Quests.QuestCodex.QuestID._RogueLikeQuest_PumpkinMixer;
						}
						else if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_ASmashingPhoto))
						{
							// Worked case: ASmashingPhoto completed, PumpkinMixer not, nothing
							// active. PumpkinMixer is offered even when BoringTheElder is also
							// uncompleted.
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_ASmashingPhoto;
						}
						else if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_PumpkinMixer))
						{
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_PumpkinMixer;
						}
						else if (!this.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_BoringTheElder))
						{
							// Reached only when the first two offer quests are completed. With all
							// three completed and none active, the photographer shows nothing.
							npc.enQuestAvailable = Quests.QuestCodex.QuestID._RogueLikeQuest_BoringTheElder;
						}
					}
				}
			}
		}
	}
}
