/*
 * Drives a scripted cellar sequence tied to a slime side quest in one level. OnAdd reads the quest
 * state and picks one of two things for the cellar opening: a blocking collider, or a ground
 * trigger that starts a cutscene. While the quest is unfinished, OnAdd also runs instruction 7 to
 * light the well and black out partition 4. Everything else happens through numbered OnInstruction
 * calls: 0 swaps the blocker for the trigger, 1 and 4 raise and drop a spear-fence barricade, 5
 * and 6 start and end the giga slime, 2 drops the reward once and restores the cellar entry, and 3
 * and 8 change the overlay. The colliders, the trigger, the fence effects and the light are kept
 * in fields so that later instructions can reach what earlier ones made.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using SoG;
namespace Bagmen
{
    public class MarinoMansionBagman : Bagman
    {
        DynamicLight xWellLight;
        /// <summary>
        /// Stays 0 until instruction 8 first runs and sets it to 1, so the overlay fade starts only
        /// once per bagman.
        /// </summary>
        Int32 iLightFadeCounter;
        /// <summary>
        /// Fence effects spawned by instruction 1. A non-empty list is what stops instruction 1
        /// from spawning a second set, and instruction 4 empties it.
        /// </summary>
        public List<SortedAnimated> lxBarricadeEffects = new List<SortedAnimated>();
        Collider colToCellar;
        Collider colFromCellar;
        GroundFlagTrigger xCellarTrigger;
        /// <summary>
        /// Read by instructions 2, 5 and 6 without a null check, so it must be assigned before any
        /// of them runs.
        /// </summary>
        public Enemy xGigaSlime;
        /// <summary>
        /// Guards instruction 2 so the token item drops only once.
        /// </summary>
        Boolean bPapaItemDropped;
        public override void OnAdd()
        {

            //// Small slime collider
            if( CAS.IsQuestCompleted( Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime ) == false &&
                CAS.IsQuestActive( Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime ) == false )
            {
                colToCellar = new BoxCollider( 6403, 245, 42, 43 );
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline( colToCellar );
            }
            else if( CAS.IsQuestActive( Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime ) )
            {
                CreateCellarCutsceneTrigger();
            }
            // Any unfinished state, active or not, gets the well light and the black overlay from
            // instruction 7.
            if( CAS.IsQuestCompleted( Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime ) == false )
            {
                OnInstruction(7);
            }
        }
        public override void Update()
        {
        }
        public void CreateCellarCutsceneTrigger()
        {
            // Each phasing field whose target is (8318, 59) gets empty bounds, so its area no
            // longer covers the spot that the trigger below takes over. That target is the local
            // point plus the 8000 x offset used throughout this class.
            foreach( Level.PhasingField xPhasing in Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields )
            {
                if( xPhasing.v2TargetPosition == new Vector2( 8000,0) + new Vector2( 318, 59 ) )
                {
                    Rectangle rec = xPhasing.recAreaBounds;
                    xPhasing.recAreaBounds = Rectangle.Empty;
                }
            }

            // The trigger box is the same 34 by 9 rectangle that RevertCellarCutsceneTrigger later
            // gives back to the phasing field.
            GroundFlagTrigger xTrigger = new GroundFlagTrigger(FlagCodex.FlagID._AG_Level2F1East_CrackedWall,
                new BoxCollider( new Rectangle( 6407, 264, 34, 9 ), 0 ),
                new List<Collider>(), false );
            xTrigger.bCheckVsPlayers = true;
            xTrigger.bRunOnClients = true;
            xTrigger.bGatherFriends = true;
            xTrigger.bDisregardFlagOnClients = true;
            Program.game.xLevelMaster.lxSceneTriggers.Add( xTrigger );
            // Kept so RevertCellarCutsceneTrigger can reach the trigger later.
            xCellarTrigger = xTrigger;
        }
        public void RevertCellarCutsceneTrigger()
        {
            foreach (Level.PhasingField xPhasing in Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields)
            {
                if (xPhasing.v2TargetPosition == new Vector2(8000, 0) + new Vector2(318, 59))
                {
                    xPhasing.recAreaBounds = new Rectangle(6407, 264, 34, 9);
                }
            }
            if (xCellarTrigger != null)
            {
                // The trigger stays in lxSceneTriggers; it is only shrunk to a 1 by 1 box at the
                // origin.
                xCellarTrigger.colHitbox = new BoxCollider(new Rectangle(0, 0, 1, 1));
            }
        }
        public override void OnInstruction(Byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Relies on the collider that OnAdd creates for the not-yet-started quest state.
                colToCellar.bIsActive = false;
                CreateCellarCutsceneTrigger();
            }
            else if (byInstructionID == 1)
            {
                // A non-empty list means the barricade is already up, so repeat calls do nothing
                // until instruction 4 clears it.
                if (lxBarricadeEffects.Count > 0)
                {
                    return;
                }
                Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint = 1;
                colFromCellar = new BoxCollider(8273, 85, 95, 31);
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colFromCellar);
                // Seven fence pieces are placed 7 units apart: x runs from 8298 for i = 0 to 8340
                // for i = 6, all at y 116.
                for (Int32 i = 0; i < 7; i++)
                {
                    lxBarricadeEffects.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(298 + i * 7, 116) + new Vector2(8000, 0),
                        SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered ) ));
                }
            }
            else if (byInstructionID == 2)
            {
                if(bPapaItemDropped == false )
                {
                    bPapaItemDropped = true;
                    // The fixed seed 0 gives the same pseudo-random drop direction every time.
                    Random rand = new Random(0);
                    Item xNewItem = Program.game._EntityMaster_AddItem(1000, ItemCodex.ItemTypes._Special_RedSlimeCubeToken, xGigaSlime.xTransform.v2Pos, 0, 1,
                        Utility.RandomizeVector2Direction(rand), true);
                    xNewItem.xForcedGravityToPlayer = Program.game.xGameSessionData.xMainCharacter;
                    Program.game._NPC_CheckForQuests();
                    // Putting the phasing field back and shrinking the trigger closes the cutscene
                    // entry once the reward is out.
                    RevertCellarCutsceneTrigger();
                }
            }
            else if (byInstructionID == 3)
            {
                Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[4].cOverlayColor = new Color(7, 18, 53) * 0.2f;
            }
            else if (byInstructionID == 4)
            {
                if (colFromCellar != null)
                {
                    colFromCellar.bIsActive = false;
                }
                // Animation 2 is started on each piece before the list is cleared. After the
                // clear, instruction 1 may spawn a new barricade.
                foreach( SortedAnimated xEffect in lxBarricadeEffects )
                {
                    xEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
                CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Quests.Objective_SpecialObjective.UniqueID._DoStuff_DefeatRedGiga, true );
                lxBarricadeEffects.Clear();
            }
            else if (byInstructionID == 5)
            {
                xGigaSlime.xBehaviour.bActive = true;
            }
            else if (byInstructionID == 6)
            {
                // Anything lifted to a virtual height of 500 or more drops by 1000, so 1200
                // becomes 200; lower heights are left alone. Wind cloud spells get the same
                // treatment.
                foreach( PlayerView xView in Program.game.dixPlayers.Values )
                {
                    if( xView.xEntity.xRenderComponent.fVirtualHeight >= 500 )
                    {
                        xView.xEntity.xRenderComponent.fVirtualHeight -= 1000;
                    }
                }
                foreach (ISpellInstance xView in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (xView.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud && xView.xRenderComponent.fVirtualHeight >= 500)
                    {
                        xView.xRenderComponent.fVirtualHeight -= 1000;
                    }
                }
                xGigaSlime.bDefeated = true;
            }
            else if (byInstructionID == 7)
            {

                // The light is mounted on this bagman, placed at (8319, 60) and drawn 3 units
                // higher.
                xWellLight = new DynamicLight();
                xWellLight.xRenderComponent.xTransform = new TransformComponent(new Vector2(319, 60) + new Vector2(8000, 0)); 
                xWellLight.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, Program.GetTheGame().xRenderMaster.dstxLightSources["OmniSoftLightRad100"], new Vector2(100, 100), 4, 1, 200, 200, 0, 0, 1,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xWellLight.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -3);
                xWellLight.SetScale(0.75f);
                xWellLight.xMountObject = this;
                xWellLight.enDestructionType = DynamicLight.DestructionType.Immediate;
                xWellLight.fFlicker = 0;
                xWellLight.iFlickerInterval = 15;
                Program.game._DynamicLight_CreateDynamicLight(xWellLight);
                
                // A fully opaque black overlay on partition 4. Instruction 8 later fades from
                // whatever colour the overlay holds at that time.
                Color cColor = new Color(0, 0, 0) * 1f;
                Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[4].cOverlayColor = cColor;

                
            }
            else if (byInstructionID == 8)
            {
                if (iLightFadeCounter > 0)
                {
                    return;
                }
                iLightFadeCounter = 1;
                Color cColor2 = new Color(7, 18, 53) * 0.2f;
                // The watcher starts from the partition's current overlay colour and moves to the
                // same dark blue that instruction 3 sets at once.
                Program.game._EntityMaster_AddWatcher(new Watchers.DarknessOverlayColorChange(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[4].cOverlayColor, cColor2, 4), true);
                CAS.SoundSystem.PlayInterfaceCue("TrainSwitch");
            }
        }
    }
}
