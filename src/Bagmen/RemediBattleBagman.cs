/*
 * Sets up and runs a fight against a BossTroll enemy placed in a band 22000 units along X, plus
 * the custom defeat sequence that follows it. OnAdd creates a hidden potion effect.
 * CreateEntranceTrigger then swaps a matching phasing field for a flag trigger and spawns the boss
 * and a helper chicken; it must run before any instruction or cutscene stage that reads xRemedi or
 * colBlockOutOfHouse. OnInstruction receives numbered steps: opening blockers, starting the
 * battle, marking defeat, starting or stopping the defeat cutscene, and restoring the area
 * afterwards. Update advances two counter-driven state machines once per tick: the spear fence
 * spawn and a four-stage cutscene where the potion flies to the boss, splashes, and the boss
 * transforms, ending by clearing the cutscene master's bBreak.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using System;
using System.Collections.Generic;
using System.Linq;
using FlagID = SoG.FlagCodex.FlagID;
using CutsceneID = SoG.CutsceneLibrary.CutsceneID;
using EnemyType = SoG.EnemyCodex.EnemyTypes;
using NPCType = SoG.NPCCodex.NPCTypes;

namespace Bagmen
{
    public class RemediBattleBagman : Bagman
    {
        /// <summary>
        /// Built in CreateEntranceTrigger; RestoreEntrance later sets its flag to FlagID.Null.
        /// </summary>
        public GroundFlagTrigger xEntryCutsceneTrigger;
        /// <summary>
        /// The last phasing field matched in CreateEntranceTrigger; stays null if no field matched.
        /// </summary>
        public Level.PhasingField xPhasingField;
        /// <summary>
        /// colBlockOutOfHouse is created in CreateEntranceTrigger and turned off by instructions 2
        /// and 10; colBlockIntoHouse is only switched off, by instruction 0.
        /// </summary>
        public Collider colBlockIntoHouse, colBlockOutOfHouse;
        /// <summary>
        /// Spear fence effects added one at a time by Update; instruction 2 switches each one to
        /// animation 2.
        /// </summary>
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();
        /// <summary>
        /// Animation 0 is the looping in-flight potion and 1 the splash; stage 2 of Update detects
        /// impact by the switch away from 0.
        /// </summary>
        public SortedAnimated xFlyingPotion;
        /// <summary>
        /// Zero means idle; instruction 1 sets it to 1 and Update counts it up until the spear
        /// sequence resets it to 0.
        /// </summary>
        private int iSpearCounter = 0;
        /// <summary>
        /// Stage 0 is idle and 1 to 4 are the defeat cutscene steps; the counter holds ticks within
        /// a stage, though stage 4 keeps the count left by stage 3.
        /// </summary>
        private int iDefeatCutsceneStage = 0, iDefeatCutsceneCounter = 0;
        /// <summary>
        /// Update and OnInstruction read its position and byAnimationDirection, where 1 selects one
        /// set of offsets and animations and any other value the mirrored set.
        /// </summary>
        public Enemy xRemedi;

        public override void OnAdd()
        {
            Dictionary<ushort, Animation> dixFrames = new Dictionary<ushort, Animation>();
            // Frame 0 loops while flying; frame 1 uses Clamp, so the splash does not restart once
            // played.
            dixFrames[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Evergrind/PotionBoy/Throw/Potion"), new Vector2(4f, 8f), 4, 1, 9, 12, 0, 0, 30, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);
            dixFrames[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Evergrind/PotionBoy/Throw/Splash"), new Vector2(15f, 15f), 4, 7, 31, 30, 0, 0, 30, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);
            // Created at (-100, -100) so it exists but sits out of view until stage 1 of the
            // defeat cutscene moves it onto Pott.
            this.xFlyingPotion = SortedAnimated.CreateChameleon(new Vector2(-100f, -100f), 0, dixFrames);
            Program.game._EffectMaster_AddEffect((IEffect)this.xFlyingPotion);
        }

        public void CreateEntranceTrigger()
        {
            // Registered as a static outline collider; it stays active until instruction 2 or 10
            // turns it off.
            this.colBlockOutOfHouse = new BoxCollider(22435, 196, 48, 37);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colBlockOutOfHouse);

            Rectangle recArea = Rectangle.Empty;
            // A field whose target X lies in 12000 to 12999 is disabled and its target shifted
            // 10000 right into this fight's band, e.g. 12450 becomes 22450. If several match, the
            // last wins; if none match, recArea stays Rectangle.Empty.
            foreach (Level.PhasingField xPf in Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields)
            {
                if (xPf.v2TargetPosition.X >= 12000f && xPf.v2TargetPosition.X <= 12999)
                {
                    xPf.bIsActive = false;
                    recArea = xPf.recAreaBounds;
                    this.xPhasingField = xPf;
                    xPf.v2TargetPosition.X += 10000;
                }
            }

            // The trigger covers the disabled field's area and keys on RailriverIsDone; it is kept
            // in xEntryCutsceneTrigger so RestoreEntrance can clear its flag.
            GroundFlagTrigger xTr = new GroundFlagTrigger(FlagID.RailriverIsDone, new BoxCollider(recArea), new List<Collider>(), false);
            xTr.bCheckVsPlayers = true;
            xTr.bRunOnClients = true;
            xTr.bGatherFriends = true;
            xTr.bDisregardFlagOnClients = true;
            Program.game.xLevelMaster.lxSceneTriggers.Add(xTr);
            this.xEntryCutsceneTrigger = xTr;


            Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone005_City/Husis/alchemist_botblock", new Vector2(22000, 0) + new Vector2(288, 274), new Vector2(5, 14), 0f);

            // Spawned at (22231, 198), a point inside both rectangles set on its AI below.
            Enemy xRemedi = Program.game._EntityMaster_AddEnemy(EnemyType.BossTroll, new Vector2(22000, 0) + new Vector2(231, 198), 1, 0f, false, Enemy.SpawnEffectType.NoEffect);
            xRemedi.xBehaviour.recHomeRectangle = new Rectangle(22222, 149, 119, 110);
            (xRemedi.xBehaviour as Behaviours.TrollBossAI).recAllowedDeath = new Rectangle(22219, 158, 180, 56);
            BossNameAppears.PreLoadIt(EnemyType.BossTroll, Level.WorldRegion.NotLoaded);
            this.xRemedi = xRemedi;

            (xRemedi.xBehaviour as Behaviours.TrollBossAI).xBattleBagman = this;
            // Stored under the NPCType.TaiMing_AccessoryJin key, so named-entity lookups with that
            // key return this boss.
            Program.game.xLevelMaster.denxNamedEntities[NPCType.TaiMing_AccessoryJin] = xRemedi;

            // Spawned far away at (30000, 30000) and handed to the boss AI as xReplacementChicken,
            // with its name hidden on hit.
            Enemy xReplacementChicken = Program.game._EntityMaster_AddEnemy(EnemyType.Chicken, new Vector2(30000, 30000), 1, 0f, false, Enemy.SpawnEffectType.NoEffect);
            (xRemedi.xBehaviour as Behaviours.TrollBossAI).xReplacementChicken = xReplacementChicken;
            xReplacementChicken.bDisplayNameOnHit = false;
        }

        public void RestoreEntrance()
        {
            // The field's target X keeps the 10000 shift made in CreateEntranceTrigger; only its
            // active state returns.
            this.xPhasingField.bIsActive = true;
            this.xEntryCutsceneTrigger.enFlagToTrigger = FlagID.Null;
        }

        public override void Update()
        {
            if (this.iSpearCounter > 0)
            {
                this.iSpearCounter++;
                Vector2 v2GeneralOffset = new Vector2(22000, 0);
                // Five points near X 435, stepping down about 4 units each in Y from 210 to 225,
                // all shifted by the shared 22000 X offset.
                List<Vector2> rgv2Positions = new List<Vector2>() { new Vector2(436, 210), new Vector2(435, 214), new Vector2(435, 218), new Vector2(435, 222), new Vector2(436, 225) };
                // Spears spawn every 4 ticks: counter values 5, 9, 13, 17, 21 give indices 0..4,
                // and at 25 (index 5) the counter resets to 0,
                // stopping the sequence.
                if (this.iSpearCounter % 4 == 1)
                {
                    int iSpear = this.iSpearCounter / 4 - 1;
                    if (iSpear < rgv2Positions.Count)
                    {
                        Vector2 v2Pos = rgv2Positions[iSpear] + v2GeneralOffset;
                        // Each spear is kept in lxSpears so instruction 2 can later switch its
                        // animation.
                        this.lxSpears.Add(Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                    else this.iSpearCounter = 0;
                }
            }

            //Special custom defeat cutscene
            if (this.iDefeatCutsceneStage == 1)
            {
                this.iDefeatCutsceneCounter++;
                // Stage 1 waits 40 ticks after instruction 3 starts Pott's animation 130 before
                // the potion appears.
                if (this.iDefeatCutsceneCounter == 40)
                {
                    this.xFlyingPotion.xTransform.v2Pos = CAS.GetNamedEntity(NPCType.Evergrind_PotionBoy_Pott).xTransform.v2Pos;
                    // The -31 render offset draws the potion above Pott's position; the same 31 is
                    // passed as the watcher's last argument.
                    this.xFlyingPotion.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -31f);

                    // Stage and counter change before launch, so from the next tick Update polls
                    // stage 2.
                    this.iDefeatCutsceneStage = 2;
                    this.iDefeatCutsceneCounter = 0;

                    int flyInTime = 90;
                    Vector2 v2LandPos = this.xRemedi.xTransform.v2Pos;
                    // The landing point is 30 right for direction 1 and 28 left otherwise, both 5
                    // units up from the boss.
                    if (this.xRemedi.byAnimationDirection == 1)
                        v2LandPos += new Vector2(30f, -5f);
                    else v2LandPos += new Vector2(-28f, -5f);
                    this.xFlyingPotion.xRenderComponent.fVirtualHeight = 5f;
                    float fMaxAngle = 90f;
                    // The watcher carries the potion from Pott to the landing point over 90 ticks
                    // with a 90 max angle; its return value is discarded because stage 2 polls the
                    // animation instead.
                    _ = Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(
                        this.xFlyingPotion, this.xFlyingPotion.xTransform.v2Pos, v2LandPos, fMaxAngle, flyInTime, 1, 0.4f, -this.xFlyingPotion.xRenderComponent.v2OffsetRenderPos.Y));
                }
            }
            else if (this.iDefeatCutsceneStage == 2)
            {
                // Any animation other than 0 counts as impact; until then the potion spins by 0.35
                // per tick in the else branch.
                if (this.xFlyingPotion.xRenderComponent.AsAnimated().iActiveAnimation != 0)
                {
                    Program.game.xSoundSystem.PlayCue("PottPotionBreak", xFlyingPotion.xTransform);
                    // Rotation is reset so the splash draws unspun, and stage 3 starts counting
                    // from zero.
                    this.xFlyingPotion.xRenderComponent.fRotation = 0f;
                    this.iDefeatCutsceneStage = 3;
                    this.iDefeatCutsceneCounter = 0;
                    Vector2 v2MushroomPos;
                    // The mushroom goes 23 to the left for direction 1, or 23 to the right and
                    // flipped otherwise, mirroring its placement.
                    if (this.xRemedi.byAnimationDirection == 1)
                    {
                        v2MushroomPos = this.xRemedi.xTransform.v2Pos + new Vector2(-23f, -2f);
                        Program.game._LoadObject_LoadArbitraryStatic("Sprites/Monster/Bosses/Troll/Transform/Mushroom", v2MushroomPos, new Vector2(21f, 36f), 0f);
                    }
                    else
                    {
                        v2MushroomPos = this.xRemedi.xTransform.v2Pos + new Vector2(23f, -2f);
                        StaticEnvironment xM = Program.game._LoadObject_LoadArbitraryStatic("Sprites/Monster/Bosses/Troll/Transform/Mushroom", v2MushroomPos, new Vector2(21f, 36f), 0f);
                        xM.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    }
                    // A 35 by 7 static box at the mushroom's position, offset 3 left, makes the
                    // mushroom solid.
                    Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(35, 7, 0f, new Vector2(-3f, 0f), new SoG.TransformComponent(v2MushroomPos), 0f, null));

                    // Animation 58 for direction 1, 59 otherwise.
                    this.xRemedi.xRenderComponent.SwitchAnimation((ushort)(this.xRemedi.byAnimationDirection == 1 ? 58 : 59));
                }
                else
                {
                    this.xFlyingPotion.xRenderComponent.fRotation -= 0.35f;
                }
            }
            else if (this.iDefeatCutsceneStage == 3)
            {
                // Stage 3 timeline: at tick 8 a violet ghost image of the boss, at 56 the
                // transform sound, at 60 animation 60 or 61 and stage 4.
                this.iDefeatCutsceneCounter++;
                if (this.iDefeatCutsceneCounter == 8)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xRemedi.xTransform.v2Pos, xRemedi.xRenderComponent, new Color(190, 113, 241), 0.1f, 1f, 0.0f)).xRenderComponent.fVirtualHeight = 10f;
                }
                if (this.iDefeatCutsceneCounter == 56)
                    Program.game.xSoundSystem.PlayCue("RemediTransform", xRemedi.xTransform);
                if (this.iDefeatCutsceneCounter == 60)
                {
                    this.xRemedi.xRenderComponent.SwitchAnimation((ushort)(this.xRemedi.byAnimationDirection == 1 ? 60 : 61));
                    // The counter is not reset, so stage 4 continues from 60 and its first
                    // particle on a multiple of 14 comes at 70, then 84, 98 and so on.
                    this.iDefeatCutsceneStage = 4;
                }
            }
            else if (this.iDefeatCutsceneStage == 4)
            {
                this.iDefeatCutsceneCounter++;
                // Particles spawn only while the boss's active animation number is below 66.
                if (this.iDefeatCutsceneCounter % 14 == 0 && this.xRemedi.xRenderComponent.iActiveAnimation < 66)
                {
                    Animation anim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Troll/Transform/Particle"), new Vector2(2f, 24f), 4, 14, 5, 25, 0, 0, 30, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);

                    Vector2 v2SmokeOrigin = xRemedi.xTransform.v2Pos;
                    if (xRemedi.byAnimationDirection == 1)
                        v2SmokeOrigin += new Vector2(11f, 0f);
                    else v2SmokeOrigin += new Vector2(-11f, 0f);

                    // The spread area narrows with the rendered frame: 60 by 7 by default, 49 by 7
                    // for 25–26, 27 by 9 for 27–28, 23 by 6 for 29–34.
                    Rectangle recSmokeArea = new Rectangle(0, 0, 60, 7);
                    int iRenderedFrame = xRemedi.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                    if (Utility.IsWithinRange(iRenderedFrame, 25, 26))
                        recSmokeArea = new Rectangle(0, 0, 49, 7);
                    else if (Utility.IsWithinRange(iRenderedFrame, 27, 28))
                        recSmokeArea = new Rectangle(0, 0, 27, 9);
                    else if (Utility.IsWithinRange(iRenderedFrame, 29, 34))
                        recSmokeArea = new Rectangle(0, 0, 23, 6);
                    Vector2 v2SmokePosition = Utility.RandomizePositionInsideRectangle(recSmokeArea, CAS.RandomInVisual);
                    // Subtracting the centre centres the spread on the boss; for 60 by 7 the
                    // centre is (30, 3), so offsets run about -30 to 30 in X and -3 to 4 in Y.
                    v2SmokePosition -= Utility.PointToVector2(recSmokeArea.Center);
                    Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xRemedi.xTransform.v2Pos + v2SmokePosition, anim)).xRenderComponent.fVirtualHeight = 2f;
                }
                if (this.xRemedi.xRenderComponent.iActiveAnimation == 67)
                {
                    //The hook for actually finishing the flying potty cutscene.
                    Program.game.xCutsceneMaster.bBreak = false;

                    // Returning to stage 0 stops further cutscene ticks.
                    this.iDefeatCutsceneStage = 0;
                }
            }
        }
        
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Expects colBlockIntoHouse to be set by the time instruction 0 arrives.
            if (byInstructionID == 0) this.colBlockIntoHouse.bIsActive = false;
            else if (byInstructionID == 1)
            {
                (this.xRemedi as SoG.Boss).EnterBattle();
                // Setting the counter to 1 starts the spear fence on the next Update; the level's
                // used entry point is set to 6.
                this.iSpearCounter = 1;
                Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint = 6;
            }
            else if (byInstructionID == 2)
            {
                // Instruction 2 opens the exit, switches the spears, updates the local quest log
                // for the defeat objective and loads the defeat cutscene.
                this.colBlockOutOfHouse.bIsActive = false;
    
                foreach (SortedAnimated xSp in this.lxSpears) xSp.xRenderComponent.AsAnimated().SwitchAnimation(2);

                CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_DefeatRemedi);

                Program.game.xCutsceneMaster.LoadCutscene(CutsceneID._SideQuest_EndGame_TheRemedy_RemediDefeated);
                // Only the server forwards instruction 2, so clients that receive it run it
                // without sending it again.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    this.SendNetworkInstruction(2);
                }
            }
            else if (byInstructionID == 3)
            {
                // Instruction 3 starts Pott's animation 130 and the defeat cutscene at stage 1
                // with a fresh counter.
                NPC xPott = CAS.GetNamedEntity(SoG.NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott) as NPC;
                xPott.xRenderComponent.SwitchAnimation(130, Animation.CancelOptions.IgnoreIfPlaying);
                this.iDefeatCutsceneStage = 1;
                this.iDefeatCutsceneCounter = 0;

            }
            else if (byInstructionID == 10)
            {
                //Activate after-boss finishes cutscene
                OnInstruction(11);
                // Instruction 10 runs 11 first, then makes the boss's spot solid with a radius 7
                // sphere and adds a radius 18 dialogue trigger that opens
                // "Remedi_RightAfterWomanTransform01".
                SphereCollider xCollider = new SphereCollider(7f, xRemedi.xTransform.v2Pos, 1000f, xRemedi);
                Program.game.xCollisionMaster.RegisterStaticCollider(xCollider);
                DialogueInteractionTrigger xTrigger = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DialogueInteractionTrigger_EvergrindMarketRing, xRemedi.xTransform.v2Pos);
                xTrigger.SetInfo(new SphereCollider(18f, xRemedi.xTransform.v2Pos, 1000f, xRemedi), "Remedi_RightAfterWomanTransform01", 4, false, "");
                xTrigger.bIsPlate = false;
                // Reopens the entrance, removes the exit block and sends instruction 6 to the
                // bagman in slot 0.
                this.RestoreEntrance();
                this.colBlockOutOfHouse.bIsActive = false;
                Program.game.xEntityMaster.dbyxBagmen[0].OnInstruction(6, new float[0]);
            }
            else if (byInstructionID == 11)
            {
                //Remove Gilded Flask, re-do gfx
                CAS.LocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._KeyItem_GildedFlasks, 0);

                // After the local player's gilded flasks are set to 0, every player's render
                // component is rebuilt so their drawing is redone.
                foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                    Program.game._Animations_InitPlayerRendercomponent(xPlayer, xPlayer.xEntity.xRenderComponent);
            }
            else if (byInstructionID == 12)
            {
                // Instruction 12 halts the defeat cutscene at whatever stage it reached without
                // touching bBreak.
                this.iDefeatCutsceneStage = 0;
            }
        }
    }
}
