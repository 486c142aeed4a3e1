/*
 * Runs a level's scripted scenery and NPC sequences. OnAdd spawns a set of animated scenery
 * effects, but only if the SantaFaeIsAwake flag is already set. Update does two jobs each call: it
 * advances the iGlockenLoop tick counter that times the glockenspiel notes, and it walks Mesido to
 * a fixed point while iMesidoState is 1. OnInstruction swaps NPC behaviours, marks a quest
 * objective, sets the awake flag, and starts Mesido's walk. Update's walk depends on that last
 * instruction running first.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    public class SantaFaeBagman : Bagman
    {
        public int iCounter = 0;
        private int iState;
        private int iType;
        /// <summary>
        /// Mesido's walk state: 0 means idle and 1 means walking. Instruction 3 sets it to 1, and
        /// Update sets it back to 0 when Mesido arrives.
        /// </summary>
        private int iMesidoState;

        public bool bAllowFlavorSpawning = true;
        /// <summary>
        /// The glockenspiel and the three NPCs start unset in this class. The whole timing loop in
        /// Update is skipped while any of these four is null.
        /// </summary>
        public SoG.Puzzle_WinterlandGlockenSpiel xGlockenSpiel = null;
        public SoG.NPC xNanana_Low;
        public SoG.NPC xDadida_Mid;
        public SoG.NPC xLalala_High;
        /// <summary>
        /// Tick counter for the glockenspiel loop, advanced at most once per Update. Any negative
        /// value turns the loop off; 0 to 600 is one cycle.
        /// </summary>
        public int iGlockenLoop = -1;
        
        public SantaFaeBagman() : base() { }

        public override void OnAdd()
        {
            #region Blocker Check

            // If the flag is not set, OnAdd adds nothing. Each effect is registered first, then
            // given its fVirtualHeight through the same reference.
            if (SoG.Program.game.xGameSessionData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.SantaFaeIsAwake))
            {
                // Tree
                SoG.SortedAnimated xTree = new SoG.SortedAnimated(new Vector2(177, 752), SoG.SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Sleeping, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
                SoG.Program.game._EffectMaster_AddEffect(xTree);
                xTree.xRenderComponent.fVirtualHeight = 1000f;
                xTree = new SoG.SortedAnimated(new Vector2(233, 623), SoG.SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Tree_Summer, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
                SoG.Program.game._EffectMaster_AddEffect(xTree);
                xTree.xRenderComponent.fVirtualHeight = 1000f;
                xTree = new SoG.SortedAnimated(new Vector2(362, 634), SoG.SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Tree_Spring, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
                SoG.Program.game._EffectMaster_AddEffect(xTree);
                xTree.xRenderComponent.fVirtualHeight = 1000f;
                xTree = new SoG.SortedAnimated(new Vector2(464, 623), SoG.SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Tree_Autumn, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
                SoG.Program.game._EffectMaster_AddEffect(xTree);
                xTree.xRenderComponent.fVirtualHeight = 1000f;

                // Window
                SoG.SortedAnimated xWindow = new SoG.SortedAnimated(new Vector2(161, 885), SoG.SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Window, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
                SoG.Program.game._EffectMaster_AddEffect(xWindow);
                xWindow.xRenderComponent.fVirtualHeight = 1000f;

                // Guard Watching Player Immediately Upon Level Entrance
                SoG.SortedAnimated xPeek = new SoG.SortedAnimated(new Vector2(594, 803), SoG.SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Peek, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
                SoG.Program.game._EffectMaster_AddEffect(xPeek);
                xPeek.xRenderComponent.fVirtualHeight = 1000f;

                // Broom Fae
                SoG.SortedAnimated xBroomFae = new SoG.SortedAnimated(new Vector2(440, 913), SoG.SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_BroomFae, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
                SoG.Program.game._EffectMaster_AddEffect(xBroomFae);
                // The broom effect gets a height of 54 where every other effect here gets 1000.
                xBroomFae.xRenderComponent.fVirtualHeight = 54f;

                // Bulletin Boards
                SoG.SortedAnimated xPopup = new SoG.SortedAnimated(new Vector2(576, 676), SoG.SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Popup_Autumn, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
                SoG.Program.game._EffectMaster_AddEffect(xPopup);
                xPopup.xRenderComponent.fVirtualHeight = 1000f;
                xPopup = new SoG.SortedAnimated(new Vector2(678, 698), SoG.SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Popup_Winter, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
                SoG.Program.game._EffectMaster_AddEffect(xPopup);
                xPopup.xRenderComponent.fVirtualHeight = 1000f;
                xPopup = new SoG.SortedAnimated(new Vector2(507, 559), SoG.SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Popup_Spring, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded);
                SoG.Program.game._EffectMaster_AddEffect(xPopup);
                xPopup.xRenderComponent.fVirtualHeight = 1000f;
            }

            #endregion
        }

        public override void Update()
        {
            if (iGlockenLoop >= 0)
            {
                if (xGlockenSpiel != null && xNanana_Low != null && xDadida_Mid != null && xLalala_High != null)
                {
                    bool bPlayerNear = false;
                    foreach (SoG.PlayerView xView in SoG.Program.game.dixPlayers.Values)
                    {
                        // A player counts as near when within 150 units of the mid NPC's position.
                        if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, xDadida_Mid.xTransform.v2Pos) < 150)
                        {
                            bPlayerNear = true;
                            break;
                        }
                    }
                    // Up to 40 the counter only moves while a player is near. Once it passes 40 it
                    // runs on every call, even if all players walk away. After the reset to 0 it
                    // waits for a nearby player again.
                    if (bPlayerNear || iGlockenLoop > 40)
                        ++iGlockenLoop;

                    // Each note fires twice: the NPC's Alert animation starts iWindUpTime ticks
                    // early, and ClockHit follows iPlayTime ticks before the beat. For example,
                    // beat 60 gives Alert at 44 and ClockHit(1) at 60. The earliest event is at
                    // 44, past the 40 threshold, so once a cycle starts it always finishes.
                    int iWindUpTime = 16;
                    int iPlayTime = 0;
                    if (iGlockenLoop == 60 - iWindUpTime) { xDadida_Mid.xRenderComponent.SwitchAnimation((int)SGrif.Selector.Alert); }
                    // ClockHit index 0 pairs with xNanana_Low, 1 with xDadida_Mid, and 2 with
                    // xLalala_High, matching the NPC alerted 16 ticks before each hit.
                    if (iGlockenLoop == 60 - iPlayTime) { xGlockenSpiel.ClockHit(1); }
                    if (iGlockenLoop == 90 - iWindUpTime) { xNanana_Low.xRenderComponent.SwitchAnimation((int)SGrif.Selector.Alert); }
                    if (iGlockenLoop == 90 - iPlayTime) { xGlockenSpiel.ClockHit(0); }
                    if (iGlockenLoop == 110 - iWindUpTime) { xDadida_Mid.xRenderComponent.SwitchAnimation((int)SGrif.Selector.Alert); }
                    if (iGlockenLoop == 110 - iPlayTime) { xGlockenSpiel.ClockHit(1); }
                    if (iGlockenLoop == 160 - iWindUpTime) { xLalala_High.xRenderComponent.SwitchAnimation((int)SGrif.Selector.Alert); }
                    if (iGlockenLoop == 160 - iPlayTime) { xGlockenSpiel.ClockHit(2); }
                    if (iGlockenLoop == 200 - iWindUpTime) { xDadida_Mid.xRenderComponent.SwitchAnimation((int)SGrif.Selector.Alert); }
                    if (iGlockenLoop == 200 - iPlayTime) { xGlockenSpiel.ClockHit(1); }
                    // The mid NPC was last alerted at 184 (200 - 16). RestartIfPlaying makes this
                    // 224 alert restart the animation if it is still playing from then.
                    if (iGlockenLoop == 240 - iWindUpTime) { xDadida_Mid.xRenderComponent.SwitchAnimation((int)SGrif.Selector.Alert, SoG.Animation.CancelOptions.RestartIfPlaying); }
                    if (iGlockenLoop == 240 - iPlayTime) { xGlockenSpiel.ClockHit(1); }
                    // Ticks 241 to 600 are a silent gap. The reset comes after this call's
                    // increment and checks, so the next call continues from 0.
                    if (iGlockenLoop == 600) { iGlockenLoop = 0; }
                }
            }

            #region Mesido Walk To Exit State Machine

			{
				{
					if (iMesidoState == 1)
					{
						// Mesido is looked up fresh from the named-entity table on every call
						// while walking.
						SoG.NPC xMesido = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Fae_Mesido] as SoG.NPC);
						Vector2 v2Target = new Vector2(200, 991);
						// The direction is normalized, so Mesido moves one unit per Update. For
						// example, 100 units away takes about 100 calls.
						Vector2 v2Direction = SoG.Utility.Normalize(v2Target - xMesido.xTransform.v2Pos);
						// The facing animation is updated every call toward the target, including
						// the arrival call, where Search then replaces it.
						xMesido.xRenderComponent.SwitchAnimation(SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction));
						// Within 1 unit, a full unit step could pass the target. In that case
						// Mesido snaps onto it; for example, at 0.6 away the position becomes
						// exactly (200, 991).
						if (Vector2.Distance(xMesido.xTransform.v2Pos, v2Target) > 1)
						{
							xMesido.xTransform.v2Pos += v2Direction;
						}
						else
						{
							xMesido.xTransform.v2Pos = v2Target;
							// Going back to state 0 stops further movement. Interaction and all
							// collider groups are then turned back on for Mesido.
							iMesidoState = 0;
							xMesido.bIsInteractable = true;
							xMesido.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
							xMesido.xRenderComponent.SwitchAnimation((ushort)SGrif.Selector.Search);
						}
					}
				}
			}

            #endregion
        }

        #region Instructions

        /// <summary>
        /// Dispatches on byInstructionID; ids other than 0 to 3 do nothing, and afParams is never
        /// read.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0) // Remove Naniva update delegate so she can be trusted to wait for the Dadida-Naniva Dual-Synchro
            {
                SoG.NPC xNaniva = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Fae_Naniva] as SoG.NPC);
                // OnLevelUnload runs only when the current behaviour is an NPC_Naniva. The
                // behaviour is then replaced with a StaticBehaviour either way.
                if (xNaniva.xBehaviour is Behaviours.NPC_Naniva)
                    (xNaniva.xBehaviour as Behaviours.NPC_Naniva).OnLevelUnload();
                xNaniva.xBehaviour = new Behaviours.StaticBehaviour();
            }
            else if (byInstructionID == 1) // Enable Naniva update delegate so she just hangs around acting cute after being greeted by Dadida-Naniva Dual-Synchro
            {
                SoG.NPC xNaniva = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Fae_Naniva] as SoG.NPC);
                // A fresh NPC_Naniva is built each time, and its xFollowView is set to the local
                // player right after.
                xNaniva.xBehaviour = new Behaviours.NPC_Naniva(xNaniva);
                (xNaniva.xBehaviour as Behaviours.NPC_Naniva).xFollowView = SoG.CAS.LocalPlayer;
            }
            else if (byInstructionID == 2) // Guard Interogative Greeting Done | Evoke Tree Awakening
            {
                // Guard Interogative Greeting Done
                SoG.Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_GetIntoSantaFae, true);
                // Evoke Tree Awakening
                SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID.SantaFaeIsAwake);
            }
            else if (byInstructionID == 3) // Mesido Exit
            {
                SoG.NPC xMesido = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Fae_Mesido] as SoG.NPC);
                // Mesido's behaviour is replaced with a StaticBehaviour before state 1 hands
                // movement over to Update's walk loop.
                xMesido.xBehaviour = new Behaviours.StaticBehaviour();
                iMesidoState = 1;
            }
        }

        #endregion
    }
}
