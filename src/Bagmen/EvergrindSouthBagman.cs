/*
 * Scripts a gate and a spear-fence barricade for an encounter, driven by numbered instructions and
 * advanced one frame at a time by Update. Instruction 0 closes the gate, starts building the
 * barricade and sets the level's used entry point to 3. Instruction 1 opens the gate. Instruction
 * 2 records the defeat objective, places a dialogue trigger on the named enemy and starts tearing
 * the barricade down. OnInstruction sets iBarricadeState and zeroes iCounter, and Update adds or
 * removes one fence piece per interval until it sets the state back to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Storage;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Bagmen
{
    public class EvergrindSouthBagman : Bagman
    {
        #region Fields
        /// <summary>
        /// Instruction 2 only deactivates this collider, so the field stays non-null and later
        /// CreateBarricades calls return early.
        /// </summary>
        private BoxCollider xBarricadeCollider;
        private int iBarricadeState; //0 no op, negative means destroying barricade, positive means creating
        private int iCounter;
        /// <summary>
        /// Pieces are kept in build order. Teardown removes from the front, so the leftmost piece
        /// at x 1000 goes first.
        /// </summary>
        private List<SortedAnimated> lxBarricadePieces = new List<SortedAnimated>();
        #endregion
        #region Updating
        public override void Update()
        {
            if (iBarricadeState == 1)
            {
                iCounter++;
                // One piece every 5 frames at x = 1000 + 8 × count, y 456. The seventh piece lands
                // at x 1048 on frame 35 and ends the build.
                if (iCounter % 5 == 0)
                {
                    SortedAnimated xPiece = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1000 + 8 * lxBarricadePieces.Count, 456), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered));
                    xPiece.xRenderComponent.fVirtualHeight = 60;
                    lxBarricadePieces.Add(xPiece);
                    if (lxBarricadePieces.Count >= 7)
                    {
                        iBarricadeState = 0;
                    }
                }
            }
            else if (iBarricadeState == -1)
            {
                iCounter++;
                // Every 12 frames the front piece switches to animation 2 and leaves the list.
                // Seven pieces empty the list at frame 84, and the state returns to 0 on the next
                // tick at frame 96.
                if (iCounter % 12 == 0)
                {
                    if (lxBarricadePieces.Count > 0)
                    {
                        lxBarricadePieces[0].xRenderComponent.AsAnimated().SwitchAnimation(2);
                        lxBarricadePieces.RemoveAt(0);
                    }
                    else
                    {
                        iBarricadeState = 0;
                    }
                }
            }

        }
        #endregion
        #region Event Handling
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                CloseGate();
                CreateBarricades();
                Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint = 3;
            }
            else if (byInstructionID == 1)
            {
                OpenGate();
            }
            else if (byInstructionID == 2)
            {
                Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_DefeatMarino, true);
                Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Main_NecroTower_GarethMarino_Heartless, 2);
                Enemy xMarino = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03] as Enemy;
                (xMarino as Boss).xHPRenderComponent.Unregister();
                DialogueInteractionTrigger xTrigger = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.TriggerDialogue, Vector2.Zero) as DialogueInteractionTrigger;
                // The 60 × 60 box is centred on the enemy. At (1200, 450) it spans x 1170–1230 and
                // y 420–480.
                xTrigger.SetInfo(new BoxCollider(new Rectangle((int)xMarino.xTransform.v2Pos.X - 30, (int)xMarino.xTransform.v2Pos.Y - 30, 60, 60)), "MarinoQuest_Defeated02");
                xTrigger.colInteractCollider.ibitLayers = Utility.CreateIntMask(2);
                // The collider is switched off at once, while Update removes the visible pieces
                // one by one afterwards.
                iCounter = 0;
                iBarricadeState = -1;
                xBarricadeCollider.bIsActive = false;
            }
        }
        /// <summary>
        /// Gate sprite to animation 1 and every collider group of the gate's static environment
        /// deactivated, the reverse of CloseGate.
        /// </summary>
        private void OpenGate()
        {
            SortedAnimated xGate = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] as SortedAnimated;
            xGate.xRenderComponent.AsAnimated().SwitchAnimation(1);
            StaticEnvironment xGateCollider = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as StaticEnvironment;
            xGateCollider.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
        }
        private void CloseGate()
        {
            SortedAnimated xGate = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] as SortedAnimated;
            xGate.xRenderComponent.AsAnimated().SwitchAnimation(2);
            StaticEnvironment xGateCollider = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as StaticEnvironment;
            xGateCollider.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
        }
        private void CreateBarricades()
        {
            if (xBarricadeCollider != null)
                return;
            iCounter = 0;
            iBarricadeState = 1;
            // The box spans x 989–1057 and y 429–455, just above the fence row at x 1000–1048, y
            // 456.
            xBarricadeCollider = new BoxCollider(new Rectangle(989, 429, 68, 26));
            xBarricadeCollider.ibitLayers = Utility.CreateIntMask(2);
            Program.game.xCollisionMaster.RegisterStaticCollider(xBarricadeCollider);
        }
        #endregion
    }
}
