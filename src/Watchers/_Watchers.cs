/*
 * Watcher subclasses, each holding a small piece of scripted game behaviour that is polled through
 * Update and ends itself by setting bToBeDestroyed. Counters in these classes count Update calls,
 * and seconds are turned into calls at 60 per second. Some watchers set themselves up in OnAdd,
 * veto or ignore other watchers through CheckConflict, or hand their work off through the entity
 * master's recall list. They all read and change shared game state through Program.game and CAS:
 * players, enemies, effects, render passes and the quest journal.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Watchers
{
    /// <summary>
    /// Fires a flag trigger when a given enemy is gone, then flags itself for removal.
    /// </summary>
    public class RunTriggerOnEnemyDefeatWatcher : Watcher
    {
        public SoG.Enemy xEnemy;
        public SoG.FlagCodex.FlagID enFlag;
        public byte bySubTrigger;

        public RunTriggerOnEnemyDefeatWatcher(SoG.Enemy xEnemy, SoG.FlagCodex.FlagID enFlag, byte bySubTrigger = 0)
        {
            this.xEnemy = xEnemy;
            this.enFlag = enFlag;
            this.bySubTrigger = bySubTrigger;
        }

        public override void Update()
        {
            // bToBeDestroyed also counts as gone, so the trigger fires even if the enemy is
            // removed without being marked defeated.
            if (xEnemy.bDefeated || xEnemy.bToBeDestroyed)
            {
                SoG.Program.game._Trigger_HandleTriggerEvent(enFlag, bySubTrigger);
                this.bToBeDestroyed = true;
            }
        }
    }

    public class FillCharlottesPalletteAtFirstOpportunityWatcher : Watcher
    {
        public SoG.NPC xCharlotte;

        public FillCharlottesPalletteAtFirstOpportunityWatcher(SoG.NPC xCharlotte)
        {
            this.xCharlotte = xCharlotte;
        }

        public override void Update()
        {
            // Guards against a second Update arriving after the copy is done, since removal
            // happens later.
            if (bToBeDestroyed) return;

            Vector4[] av4Colors = SoG.Program.game.xGameSessionData.xMainCharacter.xEntity.xRenderComponent.av4ClothingColors;
            // The array is sized by the clothing colors. Clothing colors fill it first, then
            // hairdo colors overwrite it from index 0. With 4 clothing and 2 hairdo colors, slots
            // 0–1 hold hair colors and slots 2–3 hold clothing colors.
            xCharlotte.xRenderComponent.av4ColorReplace = new Vector4[av4Colors.Length];
            for (int i = 0; i < av4Colors.Length; i++)
                xCharlotte.xRenderComponent.av4ColorReplace[i] = av4Colors[i];
            Vector4[] av4Colors2 = SoG.Program.game.xGameSessionData.xMainCharacter.xEntity.xRenderComponent.av4HairdoColors;
            for (int i = 0; i < av4Colors2.Length; i++)
                xCharlotte.xRenderComponent.av4ColorReplace[i] = av4Colors2[i];

            bToBeDestroyed = true;
        }
    }

    public class BagGivesMuseumIsClosedTipWatcher : Watcher
    {
        /// <summary>
        /// Statue kill count that later kills are measured against; it stays 0 if no statue has
        /// been killed yet.
        /// </summary>
        public int iKilledStatuesAtStart;

        public override void OnAdd()
        {
            if (SoG.CAS.LocalPlayer.xJournalInfo.deniMonstersKilled.ContainsKey(SoG.EnemyCodex.EnemyTypes.TimeTemple_Statue))
            {
                // Get killed statues before opening the chest
                iKilledStatuesAtStart = SoG.CAS.LocalPlayer.xJournalInfo.deniMonstersKilled[SoG.EnemyCodex.EnemyTypes.TimeTemple_Statue];
            }
        }

        public override void Update()
        {
            // Don't constantly check this value
            if (SoG.Program.game.xStateMaster.iInGameFrameUpdates % 4 != 0)
                return;

            Quests.Quest xQuest = SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_TheMuseumIsClosed);
            if (xQuest == null)
                return;

            // Once objective 9 is done the tip is no longer needed, but the watcher keeps polling.
            if (xQuest.lxObjectives[9].bFinished)
                return;

            // Until objective 8 is finished the baseline keeps moving with the kill count, so only
            // kills made after objective 8 count toward the hint.
            if (!xQuest.lxObjectives[8].bFinished)
            {
                if (SoG.CAS.LocalPlayer.xJournalInfo.deniMonstersKilled.ContainsKey(SoG.EnemyCodex.EnemyTypes.TimeTemple_Statue))
                {
                    // Get killed statues before opening the chest
                    iKilledStatuesAtStart = SoG.CAS.LocalPlayer.xJournalInfo.deniMonstersKilled[SoG.EnemyCodex.EnemyTypes.TimeTemple_Statue];
                }

                return;
            }

            int iCurrentlyKilledStatues = 0;
            if (SoG.CAS.LocalPlayer.xJournalInfo.deniMonstersKilled.ContainsKey(SoG.EnemyCodex.EnemyTypes.TimeTemple_Statue))
            {
                iCurrentlyKilledStatues = SoG.CAS.LocalPlayer.xJournalInfo.deniMonstersKilled[SoG.EnemyCodex.EnemyTypes.TimeTemple_Statue];
            }

            // More than 8 kills past the baseline are needed: with a baseline of 3, the tip shows
            // at the 12th kill. The baseline is then reset, so the next tip needs 9 more kills.
            if (iCurrentlyKilledStatues > iKilledStatuesAtStart + 8)
            {
                iKilledStatuesAtStart = iCurrentlyKilledStatues;
                // Passes the localized hint text together with whether a translation exists for
                // it.
                SoG.CAS.LocalPlayer.xGUIStuff.SetBagOfTricks(SoG.CAS.GetLibraryText("NoticesAndTips", "BagTips_MuseumIsClosedHint"), SoG.CAS.TranslationExists("NoticesAndTips", "BagTips_MuseumIsClosedHint"));
            }
        }
    }

    /// <summary>
    /// Resets the transform on a rendercomponent after a set delay.
    /// </summary>
    public class ReleaseRenderComponentAfterDelay : Watcher
    {
        public int iDelay;
        public SoG.RenderComponent rc;

        public ReleaseRenderComponentAfterDelay(SoG.RenderComponent rcRenderComponent, int iDelay)
        {
            rc = rcRenderComponent;
            this.iDelay = iDelay;
        }

        public override void Update()
        {
            // The delay is decremented before the test, so a delay of 3 fires on the third Update;
            // a delay of 0 or less never equals 0 and never fires.
            iDelay--;
            if (iDelay == 0)
            {
                // A fresh TransformComponent at the current position stops the component sharing
                // whatever transform it was given, while leaving it where it stands.
                rc.xTransform = new SoG.TransformComponent(rc.xTransform.v2Pos);
                bToBeDestroyed = true;
            }
        }
    }

    public class TaiMingStatuePusherSmokeWatcher : Watcher
    {
        public SoG.NPC xTheDude;

        public TaiMingStatuePusherSmokeWatcher(SoG.NPC mos)
        {
            xTheDude = mos;
        }

        public override void Update()
        {
            Vector2 v2TrailPosition = Vector2.Zero;
            // Each Update while animation 111 or 131 plays, one ground-smoke effect spawns at
            // offset (-37, -8) from the NPC, plus a random vertical 0–12 from Next(13).
            if (xTheDude.xRenderComponent.iActiveAnimation == 111)
            {
                v2TrailPosition = xTheDude.xTransform.v2Pos + new Vector2(-37, -8);
                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2TrailPosition + new Vector2(0, SoG.CAS.RandomInVisual.Next(13)), SoG.SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

            }
            else
            {
                if (xTheDude.xRenderComponent.iActiveAnimation == 131)
                {
                    v2TrailPosition = xTheDude.xTransform.v2Pos + new Vector2(-37, -8);
                    SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2TrailPosition + new Vector2(0, SoG.CAS.RandomInVisual.Next(13)), SoG.SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                }
            }
        }
    }

    public class HaddockFishItemgetDelay : Watcher
    {
        public SoG.PlayerView xView;
        private SoG.ItemCodex.ItemTypes enType;

        public HaddockFishItemgetDelay(SoG.PlayerView xView, SoG.ItemCodex.ItemTypes enType)
        {
            this.xView = xView;
            this.enType = enType;
        }

        /// <summary>
        /// The empty override means this watcher raises no conflict with any watcher being added.
        /// </summary>
        public override void CheckConflict(Watcher xWatcherToAdd)
        {
        }

        public override void OnAdd()
        {
            // If animation 81 plays, it is switched to 82 and the fish waits; Update queues the
            // fish once 82 is no longer active.
            if (xView.xEntity.xRenderComponent.iActiveAnimation == 81)
            {
                xView.xEntity.xRenderComponent.SwitchAnimation(82, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                return;
            }

            // With neither 81 nor 82 active, the fish is queued straight away.
            if (xView.xEntity.xRenderComponent.iActiveAnimation != 82)
            {
                this.ShowFish();
            }
            return;
        }

        public override void Recall()
        {
            // The actual display happens here, when the entity master processes its recall list,
            // and the watcher then ends itself.
            SoG.Program.GetTheGame()._Fishing_ShowFishToHaddock(enType);
            bToBeDestroyed = true;
        }

        public void ShowFish()
        {
            // This only queues the watcher; the visible effect comes from Recall.
            SoG.Program.GetTheGame().xEntityMaster.lxToRecall.Add(this);
        }

        public override void Update()
        {
            if (bToBeDestroyed) return;

            if(xView.xEntity.xRenderComponent.iActiveAnimation != 82)
            {
                this.ShowFish();
            }
        }
    }

    public class PhasePlateSeasonActivateDeactivate : Watcher
    {
        /// <summary>
        /// Holds a plate and two lists of playfield passes; the class itself defines no per-frame
        /// behaviour.
        /// </summary>
        public SoG.PhaseShiftPlate xPlate;
        public List<SoG.RenderMaster.PlayfieldRenderPass> lenActivated;
        public List<SoG.RenderMaster.PlayfieldRenderPass> lenDeactivated;

        public PhasePlateSeasonActivateDeactivate(SoG.PhaseShiftPlate xPlate, List<SoG.RenderMaster.PlayfieldRenderPass> lenActivated, List<SoG.RenderMaster.PlayfieldRenderPass> lenDeactivated)
        {
            this.xPlate = xPlate;
            this.lenActivated = lenActivated;
            this.lenDeactivated = lenDeactivated;
        }
    }

    public class FlowerOnRootControl : Watcher
    {
        public SoG.SortedAnimated xRoot;
        public SoG.SortedAnimated xFlowers;

        public FlowerOnRootControl(SoG.SortedAnimated xRoot, SoG.SortedAnimated xFlowers)
        {
            this.xRoot = xRoot;
            this.xFlowers = xFlowers;
        }

        public override void Update()
        {
            // Flower alpha works as a two-state flag, 0 for hidden and 1 for shown; any other
            // value leaves the flowers untouched.
            if (xFlowers.xRenderComponent.fAlpha == 0f)
            {
                if ((xRoot.xRenderComponent as SoG.AnimatedRenderComponent).iActiveAnimation == 2)
                {
                    // Flowers appear only when the root is on animation 2 and the first playfield
                    // pass is summer, and their animation restarts from frame 0.
                    if (SoG.RenderMaster.enPlayfieldPassOne == SoG.RenderMaster.PlayfieldRenderPass.Season_Summer)
                    {
                        xFlowers.xRenderComponent.fAlpha = 1f;
                        (xFlowers.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(0, SoG.Animation.CancelOptions.RestartIfPlaying);
                    }
                }
            }
            else
            {
                if (xFlowers.xRenderComponent.fAlpha == 1f)
                {
                    // Hiding depends only on the root leaving animation 2, whatever the season.
                    if ((xRoot.xRenderComponent as SoG.AnimatedRenderComponent).iActiveAnimation != 2)
                    {
                        xFlowers.xRenderComponent.fAlpha = 0f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Grows mushrooms in a ring that widens from v2Center by 2 units per Update, ending when every
    /// position has been handled or the season leaves fall and God's Graveyard.
    /// </summary>
    public class GrowSomeDamnMushrooms : Watcher
    {
        public Vector2 v2Center;
        public List<Vector2> lv2PositionsToGrow = new List<Vector2>();
        private int iCounter = 0;
        private int ibitLayer = 1;
        private int iShroomCloudDuration;
        private int iBlindDelay;
        private float fVirtualHeight;
        /// <summary>
        /// Positions of dynamic environments that existed when the watcher was built. Mushrooms
        /// grown later are not added, so new ones do not block each other.
        /// </summary>
        private List<Vector2> lv2FoundDynamicEnvironments = new List<Vector2>();

        public GrowSomeDamnMushrooms(Vector2 v2Center, List<Vector2> lv2PositionsToGrow, int ibitLayer = 1, float fVirtualHeight = 0f, int iShroomCloudDuration = 600, int iBlindDelay = 0)
        {
            this.v2Center = v2Center;
            this.lv2PositionsToGrow = lv2PositionsToGrow;
            // With conflict checks off, several growth waves can run at once.
            bCheckConflicts = false;
            this.ibitLayer = ibitLayer;
            this.fVirtualHeight = fVirtualHeight;
            this.iShroomCloudDuration = iShroomCloudDuration;
            this.iBlindDelay = iBlindDelay;

            foreach (SoG.DynamicEnvironment xIterator in SoG.Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                lv2FoundDynamicEnvironments.Add(xIterator.xTransform.v2Pos);
            }
        }

        public override void Update()
        {
            if (SoG.RenderMaster.enPlayfieldPassOne != SoG.RenderMaster.PlayfieldRenderPass.Season_Fall
                && SoG.RenderMaster.enPlayfieldPassOne != SoG.RenderMaster.PlayfieldRenderPass.Season_GodsGraveyard)
            {
                this.bToBeDestroyed = true;
                return;
            }

            iCounter++;
            // The radius is iCounter * 2, so after 10 updates any position closer than 20 units
            // grows.
            float fCurrentDist = iCounter * 2f;
            Bagmen.SeasonChangeBagman xSeasonChangeBagman = null;
            // If several season bagmen exist, the last one found is used.
            foreach (Bagmen.Bagman xBagman in SoG.Program.game.xEntityMaster.dbyxBagmen.Values)
            {
                if (xBagman is Bagmen.SeasonChangeBagman)
                {
                    xSeasonChangeBagman = xBagman as Bagmen.SeasonChangeBagman;
                }
            }

            for (int i = 0; i < lv2PositionsToGrow.Count; i++)
            {
                if (Vector2.Distance(v2Center, lv2PositionsToGrow[i]) < fCurrentDist)
                {
                    GrowShroom(lv2PositionsToGrow[i], xSeasonChangeBagman);
                    // The i-- after RemoveAt keeps the loop on the element that moved into slot i.
                    lv2PositionsToGrow.RemoveAt(i--);
                }
            }

            if (lv2PositionsToGrow.Count == 0)
            {
                this.bToBeDestroyed = true;
            }
        }

        public void GrowShroom(Vector2 v2Pos, Bagmen.SeasonChangeBagman xSeasonBag)
        {
            // No shrooms where there are DynamicEnvironments.
            for (int j = 0; j < lv2FoundDynamicEnvironments.Count; j++)
            {
                // A position within 10 units of a recorded environment is skipped, but it was
                // still removed from the list, so it is never retried.
                if (Vector2.Distance(v2Pos, lv2FoundDynamicEnvironments[j]) < 10f)
                {
                    return;
                }
            }

            // The object type is 60 plus a random 0–4 from Next(5), so one of five types is
            // picked.
            SoG.BlindingMushroom xMush = (SoG.Program.game._EntityMaster_AddDynamicEnvironment((SoG.DynamicEnvironmentCodex.ObjectTypes)(60 + SoG.CAS.RandomInVisual.Next(5)), v2Pos, fVirtualHeight, ibitLayer)) as SoG.BlindingMushroom;
            xMush.iCloudDuration = iShroomCloudDuration;
            xMush.iBlindEffectDelay = iBlindDelay;

            if (xSeasonBag != null)
            {
                // Registering with the season bagman lets it manage the new mushroom along with
                // its other affected entities.
                xSeasonBag.AddAffectedEntity(xMush);
            }
        }
    }

    /// <summary>
    /// Same radial growth as GrowSomeDamnMushrooms, but it uses object types 65–69 and has extra
    /// rules for rogue-like mode.
    /// </summary>
    public class GrowSomeDamnMushrooms_MtBloom : Watcher
    {
        public Vector2 v2Center;
        public List<Vector2> lv2PositionsToGrow = new List<Vector2>();
        private int iCounter = 0;
        private int ibitLayer = 1;
        private int iShroomCloudDuration;
        private int iBlindDelay;
        private float fVirtualHeight;
        private List<Vector2> lv2FoundDynamicEnvironments = new List<Vector2>();

        public GrowSomeDamnMushrooms_MtBloom(Vector2 v2Center, List<Vector2> lv2PositionsToGrow, int ibitLayer = 1, float fVirtualHeight = 0f, int iShroomCloudDuration = 600, int iBlindDelay = 0)
        {
            this.v2Center = v2Center;
            this.lv2PositionsToGrow = lv2PositionsToGrow;
            bCheckConflicts = false;
            this.ibitLayer = ibitLayer;
            this.fVirtualHeight = fVirtualHeight;
            this.iShroomCloudDuration = iShroomCloudDuration;
            this.iBlindDelay = iBlindDelay;

            foreach (SoG.DynamicEnvironment xIterator in SoG.Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                lv2FoundDynamicEnvironments.Add(xIterator.xTransform.v2Pos);
            }
        }

        public override void Update()
        {
            if (SoG.RenderMaster.enPlayfieldPassOne != SoG.RenderMaster.PlayfieldRenderPass.Season_Fall
                && SoG.RenderMaster.enPlayfieldPassOne != SoG.RenderMaster.PlayfieldRenderPass.Season_GodsGraveyard)
            {
                // New Arcadia (the dojo's shrooms) has no room before a run: no room is no boss
                // room, and the mushrooms grow there, as the season bagman's look-up below allows.
                if (SoG.CAS.GameMode != SoG.StateMaster.GameModes.RogueLike || SoG.CAS.CurrentRoom?.enRoomType == SoG.RogueLikeMode.Room.RoomTypes.Boss)
                {
                    this.bToBeDestroyed = true;
                    return;
                }
            }

            iCounter++;
            float fCurrentDist = iCounter * 2f;
            Bagmen.SeasonChangeBagman xSeasonChangeBagman = null;
            // A season bagman is looked for outside rogue-like mode, or in a rogue-like boss room
            // outside New Arcadia. In any other case it stays null and mushrooms are not
            // registered with one.
            if (SoG.CAS.GameMode != SoG.StateMaster.GameModes.RogueLike || (SoG.Program.game.xLevelMaster.xCurrentLevel.enZone != SoG.Level.ZoneEnum.RogueLike_NewArcadia && SoG.CAS.CurrentRoom.enRoomType == SoG.RogueLikeMode.Room.RoomTypes.Boss))
            {
                foreach (Bagmen.Bagman xBagman in SoG.Program.game.xEntityMaster.dbyxBagmen.Values)
                {
                    if (xBagman is Bagmen.SeasonChangeBagman)
                    {
                        xSeasonChangeBagman = xBagman as Bagmen.SeasonChangeBagman;
                    }
                }
            }

            for (int i = 0; i < lv2PositionsToGrow.Count; i++)
            {
                if (Vector2.Distance(v2Center, lv2PositionsToGrow[i]) < fCurrentDist)
                {
                    GrowShroom(lv2PositionsToGrow[i], xSeasonChangeBagman);
                    lv2PositionsToGrow.RemoveAt(i--);
                }
            }

            if (lv2PositionsToGrow.Count == 0)
            {
                this.bToBeDestroyed = true;
            }
        }

        public void GrowShroom(Vector2 v2Pos, Bagmen.SeasonChangeBagman xSeasonBag)
        {
            // No shrooms where there are DynamicEnvironments.
            for (int j = 0; j < lv2FoundDynamicEnvironments.Count; j++)
            {
                if (Vector2.Distance(v2Pos, lv2FoundDynamicEnvironments[j]) < 10f)
                {
                    return;
                }
            }

            // The object type is 65 plus a random 0–4.
            SoG.BlindingMushroom xMush = (SoG.Program.game._EntityMaster_AddDynamicEnvironment((SoG.DynamicEnvironmentCodex.ObjectTypes)(65 + SoG.CAS.RandomInVisual.Next(5)), v2Pos, fVirtualHeight, ibitLayer)) as SoG.BlindingMushroom;
            xMush.iCloudDuration = iShroomCloudDuration;
            xMush.iBlindEffectDelay = iBlindDelay;

            if (xSeasonBag != null)
            {
                xSeasonBag.AddAffectedEntity(xMush);
            }
        }
    }

    /// <summary>
    /// Moves a target transform by the parent's displacement since construction, scaled per axis,
    /// and can play a sound when the target starts moving.
    /// </summary>
    public class MovementSympathyLink : Watcher
    {
        public SoG.TransformComponent xParent;
        public SoG.TransformComponent xTarget;
        public Vector2 v2ParentLastFrame;
        public Vector2 v2SourceOriginalPos;
        public Vector2 v2TargetOriginalPos;
        private Vector2 v2LastFrame;
        public bool bMovedLastFrame = false;
        /// <summary>
        /// The default rate (1, 1) copies the parent's movement exactly.
        /// </summary>
        public Vector2 v2ConversionRate = new Vector2(1f, 1f);
        public string sSoundToPlayAtMovement = "";

        public MovementSympathyLink(SoG.TransformComponent xParent, SoG.TransformComponent xTarget)
        {
            this.xParent = xParent;
            this.xTarget = xTarget;
            this.v2SourceOriginalPos = xParent.v2Pos;
            this.v2TargetOriginalPos = xTarget.v2Pos;
        }

        public MovementSympathyLink(SoG.TransformComponent xParent, SoG.TransformComponent xTarget, Vector2 v2ConversionRate, string sPlaySoundOnMovement = "")
        {
            this.xParent = xParent;
            this.xTarget = xTarget;
            this.v2ConversionRate = v2ConversionRate;
            this.v2SourceOriginalPos = xParent.v2Pos;
            this.v2TargetOriginalPos = xTarget.v2Pos;
            this.sSoundToPlayAtMovement = sPlaySoundOnMovement;
            // Only this constructor seeds v2LastFrame. With the other one it starts at zero, so
            // the first Update counts as movement unless the target sits at the origin.
            this.v2LastFrame = v2TargetOriginalPos;
        }

        public override void Update()
        {
            // Position comes from the original positions rather than being added up each call, so
            // it does not drift: a parent shift of (10, 0) with rate (0.5, 2) puts the target at
            // its start plus (5, 0).
            xTarget.v2Pos = v2TargetOriginalPos + (xParent.v2Pos - v2SourceOriginalPos) * v2ConversionRate;

            if (v2LastFrame != xTarget.v2Pos)
            {
                // The sound plays only when movement begins. It is rearmed after an Update in
                // which the target did not move, so continuous motion plays it once.
                if (!bMovedLastFrame)
                {
                    if (sSoundToPlayAtMovement != "")
                    {
                        SoG.Program.game.xSoundSystem.PlayCue(sSoundToPlayAtMovement, xTarget);
                    }
                    bMovedLastFrame = true;
                }
            }
            else
            {
                bMovedLastFrame = false;
            }
            v2LastFrame = xTarget.v2Pos;
        }
    }

    /// <summary>
    /// Slides a player in a straight line to a target over iTime updates, with collisions off and
    /// ghost images left behind.
    /// </summary>
    public class TempleGuardianPlayerForceMove : Watcher
    {
        private SoG.PlayerView xPlayer;
        private Vector2 v2TargetPosition;
        public int iTime;

        private Vector2 v2MoveDir;

        public TempleGuardianPlayerForceMove(SoG.PlayerView xPlayer, Vector2 v2TargetPosition, int iTime)
        {
            this.xPlayer = xPlayer;
            this.v2TargetPosition = v2TargetPosition;
            this.iTime = iTime;
        }

        public override void OnAdd()
        {
            // All colliders are turned off so walls and hits cannot interrupt the slide.
            xPlayer.xEntity.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
            v2MoveDir = v2TargetPosition - xPlayer.xEntity.xTransform.v2Pos;
            // Per-update step: 60 units over 30 updates gives 2 units per update.
            v2MoveDir /= iTime;

            if(!xPlayer.xViewStats.bIsDead)
                xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(88 + xPlayer.xEntity.byAnimationDirection), SoG.Animation.CancelOptions.RestartIfPlaying);

            xPlayer.xEntity.bShieldUp = false;
            xPlayer.xEntity.bBowReady = false;
        }

        public override void Update()
        {
            iTime--;
            // A ghost image spawns every fourth update.
            if (iTime % 4 == 0)
            {
                SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_PlayerGhostImage(xPlayer));
            }

            // Exactly iTime steps are added, so the player ends on the target position.
            xPlayer.xEntity.xTransform.v2Pos += v2MoveDir;

            if (iTime == 0)
            {
                this.bToBeDestroyed = true;
                // Colliders are restored once the slide ends; dead players have combat colliders
                // turned off again, and the movement group is set to ghost.
                xPlayer.xEntity.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                if (xPlayer.xViewStats.bIsDead)
                    xPlayer.xEntity.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                xPlayer.xEntity.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            }
        }
    }

    public class TempleGuardian_GroundSeal : Watcher
    {
        public SoG.SortedAnimated xSealEffect;
        public int iCounter = 0;
        public Vector2 v2Spot;
        public int iDestroyAt;

        /// <summary>
        /// piDestroyAt is the update count at which the seal begins to disappear.
        /// </summary>
        public TempleGuardian_GroundSeal(Vector2 v2Position, int piDestroyAt)
        {
            v2Spot = v2Position;
            iDestroyAt = piDestroyAt;
        }

        public override void OnAdd()
        {
            xSealEffect = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2Spot, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_GroundSeal, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
        }

        public override void Update()
        {
            iCounter++;
            // Exactly at iDestroyAt, the seal switches to its vanish animation and the vanish
            // sound plays, once.
            if (iCounter == iDestroyAt)
            {
                xSealEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
                SoG.Program.game.xSoundSystem.PlayCue("Priestess_GroundSigilDisappear", xSealEffect.xTransform);
            }
            // From then on a blue particle spawns every update within 12 units of the seal. The
            // watcher ends once the seal effect itself is marked destroyed, and that update still
            // spawns a particle.
            if (iCounter >= iDestroyAt)
            {
                if (xSealEffect.bToBeDestroyed == true)
                {
                    this.bToBeDestroyed = true;
                }

                // spawn effect
                Vector2 v2EffectPos = xSealEffect.xRenderComponent.xTransform.v2Pos + SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * 12f * (float)SoG.CAS.RandomInVisual.NextDouble();
                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2EffectPos, SoG.SortedAnimated.SortedAnimatedEffects.BurningParticle_Blue, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            }
        }
    }

    public class BladeOfEchoesSpawn : Watcher
    {
        private SoG.PlayerView xSpawningPlayer;
        private int iCounter = 0;
        private int iSpawnAt;

        public BladeOfEchoesSpawn(SoG.PlayerView xSpawningPlayer)
        {
            this.xSpawningPlayer = xSpawningPlayer;
            // Spawn delay in updates is min * 60 plus a random value in [0, range * 60). With min
            // 2 and max 5 that gives 120 to 299.
            float fSecondsRange = SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Equipment_BladeOfEchoes_MaximumTimeBeforeSpawnInSeconds) - SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Equipment_BladeOfEchoes_MinimumTimeBeforeSpawnInSeconds);
            iSpawnAt = (int)(SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Equipment_BladeOfEchoes_MinimumTimeBeforeSpawnInSeconds) * 60f) + SoG.CAS.RandomInLogic.Next((int)(fSecondsRange * 60f));
            this.bCheckConflicts = true;
        }

        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            // Any BladeOfEchoesSpawn handed in as a watcher to add is flagged for destruction, so
            // a running spawn blocks a new one.
            if (xWatcherToAdd is BladeOfEchoesSpawn)
            {
                xWatcherToAdd.bToBeDestroyed = true;
            }
        }

        public override void Update()
        {
            iCounter++;
            // Entering a cutscene flags removal, but the rest of this Update still runs, so an
            // echo due this update can still spawn.
            if (SoG.Program.game.xCutsceneMaster.bInCutscene)
            {
                bToBeDestroyed = true;
            }

            if (iCounter == iSpawnAt)
            {
                // Base direction is 1 or 3 with equal chance, then rotated by a random angle in
                // [-45°, +45°).
                int iDirection = SoG.CAS.RandomInLogic.Next(2) == 0 ? 1 : 3;
                Vector2 v2Dir = SoG.Utility.AnimationDirectionToVector2(iDirection);
                v2Dir = SoG.Utility.RotateDirectionVector(v2Dir, -MathHelper.PiOver4 + (float)SoG.CAS.RandomInLogic.NextDouble() * MathHelper.PiOver2);
                float iDist = 100;
                // The echo starts 115 units back along v2Dir from the player (15 plus 100) and
                // travels along v2Dir toward them.
                Vector2 v2MidSpot = xSpawningPlayer.xEntity.xTransform.v2Pos - v2Dir * 15;
                Vector2 v2Pos = v2MidSpot - v2Dir * iDist;

                float fEchoSpeed = 2.5f;

                // The float array passes direction X, direction Y and speed; the same values are
                // also set on the instance below.
                SoG._EnemySpells_SummonedEcho xEcho = (SoG._EnemySpells_SummonedEcho)SoG.Program.game._EntityMaster_AddSpellInstance((SoG.SpellCodex.SpellTypes)(40063), new SoG.EntityShell(), v2Pos, true, new float[] { v2Dir.X, v2Dir.Y, fEchoSpeed });
                xEcho.iAtk = 100;
                xEcho.fSpeed = fEchoSpeed;
                xEcho.v2MoveDir = v2Dir;
                // The echo starts fully transparent.
                xEcho.xRenderComponent.fAlpha = 0f;
                // Animation 1 is used when the echo moves leftward.
                if (v2Dir.X < 0)
                {
                    xEcho.xRenderComponent.SwitchAnimation(1);
                }
            }
            // The watcher ends after the cooldown in seconds times 60 updates. If that comes
            // before iSpawnAt, no echo spawns.
            if (iCounter >= SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Equipment_BladeOfEchoes_CooldownBeforeNextInSeconds) * 60)
            {
                bToBeDestroyed = true;
            }
        }
    }
}
