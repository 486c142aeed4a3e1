/*
 * Starts one boss action chosen by the caller. It dispatches on the Action value, and most
 * branches set enCurrentAction, iCounter, sSubAction and an animation, which hands control to the
 * state machine that reads those fields. Seeds, reserved spell IDs and target positions are drawn
 * from CAS.RandomInLogic and the shared ID pools, kept in fields or in the dsoVariables
 * dictionary, and passed to SendClientInstruction with an ENetworkInstructions code. Modifier
 * actions only bump counters or flags that a later matching action consumes. Any call first ends a
 * pending opening wait. Most calls finish by recording the action in enMetaAction, which later
 * branches read to pick animations and timings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Bagmen;
using Watchers;

namespace Behaviours
{
    public partial class ZhamlaFinalAI : EnemyBehaviour
    {
        /// <summary>
        /// enAction may be reassigned inside a branch: random amalet picks and the recover variants
        /// do this. That way the value that reaches the final enMetaAction update is the concrete
        /// action. Branches that return early skip that update, so enMetaAction keeps the previous
        /// action.
        /// </summary>
        public void PerformAction(Action enAction)
        {
            #region Ending of opening wait
            // The "OpeningWait" key is set only by the Meta_OpeningWait branch, so the next action
            // of any kind closes the opening window. A Meta_OpeningWait arriving while the key
            // exists first clears it here and then sets it again below.
            if (dsoVariables.ContainsKey("OpeningWait"))
            {
                EndGame_ZhamlaBattle xZhamBag = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaBattle>();
                if (xZhamBag != null)
                {
                    // The battle bagman may be absent, so every OnInstruction call in this method
                    // is guarded by a null check. The instruction numbers are passed through
                    // unchanged.
                    xZhamBag.OnInstruction(1);
                }
                
                // Both keys are removed together so no leftover effect state survives the end of
                // the window. Removing a key that is absent is harmless for Dictionary.Remove.
                dsoVariables.Remove("OpeningWait");
                dsoVariables.Remove("OpeningWaitEffects");
                // Clients are told to drop their opening-wait text boxes at the same moment the
                // server closes the window.
                SendClientInstruction((byte)ENetworkInstructions.Meta_RemoveOpeningWaitTextBoxes);
            }
            #endregion
            #region Meta: Sword Strike Dash (Can't hit by phys and won't take anther dmg in jump)
            // Delayed dash: picks a random living player, chooses the arena edge on that player's
            // side, and starts the jump-start state. The immediate variant below skips straight to
            // the jump.
            if (enAction == Action.Meta_SwordStrike_Dash)
            {
                // The list is filtered in place, so it must be a list this method can modify.
                List<PlayerView> lxOtherPlayers = Program.game._Players_GetPlayersSortedByNumber();
                for (int i = 0; i < lxOtherPlayers.Count; i++)
                {
                    if (lxOtherPlayers[i].xViewStats.bIsDead == true)
                    {
                        // After RemoveAt the next element shifts into slot i, so i is decremented
                        // to check that slot again. For example, with players [dead, dead, alive],
                        // both dead entries are removed and only the alive one is left.
                        lxOtherPlayers.RemoveAt(i);
                        i--;
                    }
                }

                // With every player dead there is no target. The boss idles with a long negative
                // counter, and the return skips both the network message and the enMetaAction
                // update.
                if (lxOtherPlayers.Count == 0)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -1000;
                    return;
                }

                // Next(Count) returns 0..Count-1, so any living player can be picked with equal
                // odds.
                xTargetForJump = lxOtherPlayers[CAS.RandomInLogic.Next(lxOtherPlayers.Count)].xEntity;

                // Check if this player is on the left or right half of the map
                if (xTargetForJump.xTransform.v2Pos.X < recHomeRectangle.Center.X)
                {
                    // The target keeps the player's Y but is pinned to the home rectangle's left
                    // edge X. Direction 1 marks a left-edge dash and 3 a right-edge dash. Example:
                    // a home rectangle at X 100, width 440 gives Center.X 320 and Right 540. A
                    // player at X 200 puts the target at (100, playerY).
                    v2FinalJumpTarget = new Vector2(recHomeRectangle.X, xTargetForJump.xTransform.v2Pos.Y);
                    byDirectionTowardsJumpTarget = 1;

                    // Adjust the final destination if we're too close to the left edge
                    if(Vector2.Distance(v2FinalJumpTarget, xOwner.xTransform.v2Pos) < 80)
                    {
                        // If the boss already stands within 80 units of the chosen edge point, it
                        // dashes to the opposite edge instead, so the dash always covers some
                        // distance.
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.Right, xTargetForJump.xTransform.v2Pos.Y);
                        byDirectionTowardsJumpTarget = 3;
                    }
                }
                else
                {
                    // This is the mirror of the left-half case. A player at or right of Center.X
                    // sends the dash to the Right edge, with the same 80-unit fallback to the left
                    // edge.
                    v2FinalJumpTarget = new Vector2(recHomeRectangle.Right, xTargetForJump.xTransform.v2Pos.Y);
                    byDirectionTowardsJumpTarget = 3;

                    if (Vector2.Distance(v2FinalJumpTarget, xOwner.xTransform.v2Pos) < 80)
                    {
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.X, xTargetForJump.xTransform.v2Pos.Y);
                        byDirectionTowardsJumpTarget = 1;
                    }
                }

                // The animation follows the final direction: 1 for a left dash and 11 for a right
                // dash.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirectionTowardsJumpTarget == 1 ? 1 : 11));

                enCurrentAction = Action.PrepareForSwordStrike_StartJump;
                iCounter = 0;

                // Only the server or a non-client spawns the shadow clones, passing the stored
                // count. The count is reset on every role afterwards so it applies to a single
                // dash.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && iExtraClonesDuringSideSwordDash > 0)
                {
                    SpawnSideDashShadowClones(v2FinalJumpTarget, iExtraClonesDuringSideSwordDash);
                }
                // Clearing here means Modifier_SwordStrike_ShadowClone must be issued again before
                // each dash that should bring extra clones.
                iExtraClonesDuringSideSwordDash = 0;

                // Send player number and the side of the jump
                SendClientInstruction((byte)ENetworkInstructions.Meta_SwordStrike_Dash, xTargetForJump.byPlayerNumberOnServer, byDirectionTowardsJumpTarget);
            }
            else if (enAction == Action.Meta_SwordStrike_Dash_Immediate)
            {
                // Same dead-player filtering as the delayed dash: decrementing i after RemoveAt
                // rechecks the shifted element.
                List<PlayerView> lxOtherPlayers = Program.game._Players_GetPlayersSortedByNumber();
                for (int i = 0; i < lxOtherPlayers.Count; i++)
                {
                    if (lxOtherPlayers[i].xViewStats.bIsDead == true)
                    {
                        lxOtherPlayers.RemoveAt(i);
                        i--;
                    }
                }

                // Unlike the delayed dash, this path also tells clients to reset collision groups
                // before giving up, then returns without recording the meta action.
                if (lxOtherPlayers.Count == 0)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -1000;
                    SendClientInstruction((byte)ENetworkInstructions.Meta_ResetCollisionGroups);
                    return;
                }

                // Target choice and edge selection below match the delayed dash, including the
                // 80-unit fallback to the opposite edge.
                xTargetForJump = lxOtherPlayers[CAS.RandomInLogic.Next(lxOtherPlayers.Count)].xEntity;

                // Check if this player is on the left or right half of the map
                if (xTargetForJump.xTransform.v2Pos.X < recHomeRectangle.Center.X)
                {
                    v2FinalJumpTarget = new Vector2(recHomeRectangle.X, xTargetForJump.xTransform.v2Pos.Y);
                    byDirectionTowardsJumpTarget = 1;

                    // Adjust the final destination if we're too close to the left edge
                    if (Vector2.Distance(v2FinalJumpTarget, xOwner.xTransform.v2Pos) < 80)
                    {
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.Right, xTargetForJump.xTransform.v2Pos.Y);
                        byDirectionTowardsJumpTarget = 3;
                    }
                }
                else
                {
                    v2FinalJumpTarget = new Vector2(recHomeRectangle.Right, xTargetForJump.xTransform.v2Pos.Y);
                    byDirectionTowardsJumpTarget = 3;

                    if (Vector2.Distance(v2FinalJumpTarget, xOwner.xTransform.v2Pos) < 80)
                    {
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.X, xTargetForJump.xTransform.v2Pos.Y);
                        byDirectionTowardsJumpTarget = 1;
                    }
                }

                // The immediate dash uses its own animation pair: 2 for a left dash, 12 for a
                // right dash.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirectionTowardsJumpTarget == 1 ? 2 : 12));

                // Going straight to the jump state skips PrepareForSwordStrike_StartJump. Movement
                // collision is turned off for the jump, and the start position is saved.
                enCurrentAction = Action.PrepareForSwordStrike_Jump;
                iCounter = 0;

                // Disabling the Movement collider group lets the jump path cross the arena. The
                // empty-player path above sends Meta_ResetCollisionGroups, which covers the
                // matching reset.
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                // The saved start location is the origin of the jump, captured before any movement
                // happens this frame.
                v2JumpStartLocation = xOwner.xTransform.v2Pos;

                // The server always rebuilds the edge target from the direction. A client keeps
                // the target only when bGottenTrueFinalJumpTargetAsClient says it already received
                // one.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || !bGottenTrueFinalJumpTargetAsClient)  // Normal check
                {
                    // Figure out the direction to the ground target
                    if (byDirectionTowardsJumpTarget == 1)
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.X, xTargetForJump.xTransform.v2Pos.Y);
                    else
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.Right, xTargetForJump.xTransform.v2Pos.Y);
                }

                // The clone rule matches the delayed dash: clones spawn off-client with the stored
                // count, then the counter is cleared everywhere.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && iExtraClonesDuringSideSwordDash > 0)
                {
                    SpawnSideDashShadowClones(v2FinalJumpTarget, iExtraClonesDuringSideSwordDash);
                }
                iExtraClonesDuringSideSwordDash = 0;

                // Send the side of the jump and the final target
                SendClientInstruction((byte)ENetworkInstructions.Meta_SwordStrike_Dash_Immediate, byDirectionTowardsJumpTarget,
                    v2FinalJumpTarget.X,
                    v2FinalJumpTarget.Y);
            }
            else if(enAction == Action.Modifier_SwordStrike_ShadowClone)
            {
                // Each modifier adds one clone to the next sword-strike dash of either kind.
                // Repeated modifiers stack, so three modifiers give three clones.
                iExtraClonesDuringSideSwordDash++;
            }
            #endregion

            #region Meta: PostGameOver
            else if (enAction == Action.PostGameOver)
            {
                // Clients are notified before the local state switches. iCounter restarts at 0 for
                // the post-game-over state.
                SendClientInstruction((byte)ENetworkInstructions.Meta_PostGameOver);

                enCurrentAction = Action.PostGameOver;
                iCounter = 0;
            }
            #endregion

            #region Meta: Bullet Hell
            else if (enAction == Action.Meta_BulletHell)
            {
                // Start teleport, SET BULLET HELL STAGE AFTER
                iBulletHellStage = 1;

                // The teleport point is horizontally centred in the home rectangle and 13 units
                // below its top. Example: a rectangle at (100, 200) with width 440 gives (320,
                // 213).
                v2TargetTeleportLocation = new Vector2(recHomeRectangle.X + recHomeRectangle.Width / 2,
                     recHomeRectangle.Y + 13);

                // If the previous meta action was an amalet, the current animation is kept.
                // Otherwise the teleport animation 80 starts.
                if (!IsAmaletAction(enMetaAction))
                {
                    xOwner.xRenderComponent.SwitchAnimation(80);
                }

                // Bullet hell runs through the teleport state with sub-action "prebullet".
                // iBulletHellStage is set to 1 first so the sequence can continue after the
                // teleport.
                enCurrentAction = Action.Meta_TeleportRandomly;
                iCounter = 0;
                sSubAction = "prebullet";
                // A block of 2000 spell IDs is reserved from the shared pool, starting at
                // iBulletHellSpellID. That keeps bullet IDs from colliding with other spells, and
                // the start ID is sent to clients.
                iBulletHellSpellID = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += 2000;

                // The seed is fixed, 666 on the lowest difficulty and 667 above it. Server and
                // clients seed identical Random instances, so the pattern repeats per difficulty.
                int bhSeed = 666;
                if (CAS.DifficultySetting > 0)
                    bhSeed = 667;
                randBulletHell = new Random(bhSeed);

                // Bullet Hell part 1
                SendClientInstruction((byte)ENetworkInstructions.Meta_BulletHell1, v2TargetTeleportLocation.X,
                    v2TargetTeleportLocation.Y,
                    iBulletHellSpellID,
                    bhSeed);
            }
            #endregion

            #region Meta: Heal
            else if (enAction == Action.Meta_Heal)
            {
                // Begin healing animation
                xOwner.xRenderComponent.SwitchAnimation(50);
                // Healing is its own current action with a cleared sub-action. The bagman receives
                // instruction 25 locally and clients get Meta_Heal.
                enCurrentAction = Action.Meta_Heal;
                iCounter = 0;
                sSubAction = "";
                
                EndGame_ZhamlaBattle xBlueZhamBag = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaBattle>();
                if (xBlueZhamBag != null)
                {
                    xBlueZhamBag.OnInstruction(25);
                }

                SendClientInstruction((byte)ENetworkInstructions.Meta_Heal);
            }
            #endregion

            #region Meta: TransitionToSummonPhase
            else if (enAction == Action.Meta_TransitionToSummonPhase)
            {
                // The phase transition sets animation 710 and its own state. Clients are notified
                // before the bagman receives instruction 23.
                xOwner.xRenderComponent.SwitchAnimation(710);
                enCurrentAction = Action.Meta_TransitionToSummonPhase;
                iCounter = 0;
                sSubAction = "";

                SendClientInstruction((byte)ENetworkInstructions.Meta_TransitionToSummonPhase);

                EndGame_ZhamlaBattle xBlueZhamBag = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaBattle>();
                if (xBlueZhamBag != null)
                {
                    xBlueZhamBag.OnInstruction(23);
                }
            }
            #endregion

            #region Modifier: GigaEarthSpike_ShorterDuration/More copies
            else if (enAction == Action.Modifier_GigaEarthSpike_SpawnAdditional)
            {
                // Each modifier adds one extra earth spike to the next giga spike summon. The
                // counter is consumed elsewhere.
                iAdditionalEarthSpikesNextSummon++;
            }
            else if (enAction == Action.Modifier_GigaEarthSpike_ShorterDuration)
            {
                // This only flags the next giga spike for a shorter duration. The flag stays in
                // dsoVariables until other code removes it.
                dsoVariables["GigaSpikeShorterDuration"] = true;
            }
            #endregion
            #region Meta: GigaEarthSpike
            else if (enAction == Action.Meta_GigaEarthSpike)
            {
                // Giga spike, helix lightning, lightning storm, fire wind and plant summon all
                // enter Magic_Prepare with animation 20. They differ only in sSubAction, which
                // selects the spell when preparation ends.
                xOwner.xRenderComponent.SwitchAnimation(20);
                enCurrentAction = Action.Magic_Prepare;
                iCounter = 0;
                sSubAction = "gigaThorn";
                // The charging cue is tied to the boss transform and plays locally. Clients get
                // only the Meta_GigaEarthSpike code.
                CAS.SoundSystem.PlayCue("Zhamla_EarthFistCharging", xOwner.xTransform);
                SendClientInstruction((byte)ENetworkInstructions.Meta_GigaEarthSpike);
            }
            #endregion
            #region Modifier: HelixLightning_ExtraHelix
            else if (enAction == Action.Modifier_HelixLightning_ExtraHelix)
            {
                // Each modifier adds one helix to the next helix lightning cast.
                iExtraHelixLightnings++;
            }
            #endregion
            #region Meta: HelixLightning
            else if (enAction == Action.Meta_HelixLightning)
            {
                xOwner.xRenderComponent.SwitchAnimation(20);
                enCurrentAction = Action.Magic_Prepare;
                iCounter = 0;
                sSubAction = "helixLightning";
                SendClientInstruction((byte)ENetworkInstructions.Meta_HelixLightning);
            }
            #endregion
            #region Meta: LightningStorm(&End)
            else if (enAction == Action.Meta_LightningStorm)
            {
                xOwner.xRenderComponent.SwitchAnimation(20);
                enCurrentAction = Action.Magic_Prepare;
                iCounter = 0;
                sSubAction = "lightningStorm";
                SendClientInstruction((byte)ENetworkInstructions.Meta_LightningStorm);
            }
            else if (enAction == Action.Meta_EndLightningStorm)
            {
                // Ending the storm only sends instruction 23 to the bagman. It changes no state,
                // so the storm's own state machine keeps running.
                EndGame_ZhamlaBattle xZhamBag = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaBattle>();
                if (xZhamBag != null)
                {
                    xZhamBag.OnInstruction(23);
                }
                
            }
            #endregion
            #region Meta: FireWind
            else if (enAction == Action.Meta_FireWind)
            {
                // Fire wind enters Magic_Prepare with the "fireWind" sub-action.
                xOwner.xRenderComponent.SwitchAnimation(20);
                enCurrentAction = Action.Magic_Prepare;
                iCounter = 0;
                sSubAction = "fireWind";

                // A watcher plays the inferno cue after a delay of 7, so the sound lines up with
                // the cast rather than with the start of preparation.
                Program.game._EntityMaster_AddWatcher(new PlaySoundCueAfterDelay("Zhamla_InfernoCast", 7, xOwner), true);

                // The seed is 0..9999 from the shared logic RNG. Sending it lets each client build
                // the same randFireWind sequence as the server.
                int windSeed = CAS.RandomInLogic.Next(10000);
                randFireWind = new Random(windSeed);

                SendClientInstruction((byte)ENetworkInstructions.Meta_FireWind, windSeed);
            }
            #endregion
            #region Meta: SummonPlant
            else if (enAction == Action.Meta_SummonPlant)
            {
                // Plant summoning follows the same Magic_Prepare pattern with the "summonPlant"
                // sub-action.
                xOwner.xRenderComponent.SwitchAnimation(20);
                enCurrentAction = Action.Magic_Prepare;
                iCounter = 0;
                sSubAction = "summonPlant";
                SendClientInstruction((byte)ENetworkInstructions.Meta_SummonPlant);
            }
            #endregion

            #region Meta: TeleportRandomly
            else if (enAction == Action.Meta_TeleportRandomly)
            {
                // Make a random location for the teleport
                Rectangle recValidArea = new Rectangle(recHomeRectangle.X + 70, recHomeRectangle.Y + 70, 
                    recHomeRectangle.Width - 140, recHomeRectangle.Height - 140);

                // Keep randomizing until we have a decent distance
                do
                {
                    // Points are redrawn until one is at least 80 units from the boss, so a
                    // teleport always visibly moves it. Each draw uses the shared logic RNG.
                    v2TargetTeleportLocation = Utility.RandomizePositionInsideRectangle(recValidArea, CAS.RandomInLogic);
                }
                while (Vector2.Distance(v2TargetTeleportLocation, xOwner.xTransform.v2Pos) < 80);

                // Every teleport uses animation 80 and the Meta_TeleportRandomly state with an
                // empty sub-action. Only the chosen destination is sent to clients.
                xOwner.xRenderComponent.SwitchAnimation(80);
                enCurrentAction = Action.Meta_TeleportRandomly;
                iCounter = 0;

                sSubAction = "";

                SendClientInstruction((byte)ENetworkInstructions.Meta_TeleportRandomly, v2TargetTeleportLocation.X, 
                    v2TargetTeleportLocation.Y);
            }
            #endregion

            #region Meta: TeleportToMiddle
            else if (enAction == Action.Meta_TeleportToMiddle || enAction == Action.Meta_TeleportToMiddle_EXACT)
            {
                // A fixed arena point is used here instead of the home rectangle's centre.
                Vector2 v2Mid = new Vector2(322, 367);

                // The plain variant teleports only when the boss is more than 50 units away. The
                // EXACT variant always teleports, even when already close.
                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2Mid) > 50 || enAction == Action.Meta_TeleportToMiddle_EXACT)
                {
                    v2TargetTeleportLocation = v2Mid;

                    xOwner.xRenderComponent.SwitchAnimation(80);

                    // Reusing the random-teleport state and instruction means clients handle this
                    // exactly like a random teleport to the given point.
                    enCurrentAction = Action.Meta_TeleportRandomly;
                    iCounter = 0;
                    sSubAction = "";

                    SendClientInstruction((byte)ENetworkInstructions.Meta_TeleportRandomly, v2TargetTeleportLocation.X,
                        v2TargetTeleportLocation.Y);
                }
                else
                {
                    // Already close to the middle, just go back to chillin
                    enCurrentAction = Action.Chillin;
                    // Skipping the teleport still applies a short idle of 50 counts before the
                    // next decision.
                    iCounter = -50;
                }
            }
            #endregion

            #region Meta: TeleportToTopMid_EXACT
            else if (enAction == Action.Meta_TeleportToTopMid_EXACT)
            {
                // This is a fixed point above the middle. It uses the same teleport state and
                // network instruction as the random teleport.
                Vector2 v2TopMid = new Vector2(322, 285);

                v2TargetTeleportLocation = v2TopMid;

                xOwner.xRenderComponent.SwitchAnimation(80);

                enCurrentAction = Action.Meta_TeleportRandomly;
                iCounter = 0;
                sSubAction = "";

                SendClientInstruction((byte)ENetworkInstructions.Meta_TeleportRandomly, v2TargetTeleportLocation.X,
                    v2TargetTeleportLocation.Y);
            }
            #endregion

            #region Magic casting
            else if (enAction >= Action.Magic_Cast_Meteor && enAction <= Action.Magic_Cast_Ice)
            {
                // The shared preparation setup comes first. The ice branch overwrites it below.
                xOwner.xRenderComponent.SwitchAnimation(20);
                enCurrentAction = Action.Magic_Prepare;
                iCounter = 0;

                if (enAction == Action.Magic_Cast_Meteor)
                {
                    sSubAction = "meteor";
                    SendClientInstruction((byte)ENetworkInstructions.Magic_Cast_Meteor);
                }
                else if (enAction == Action.Magic_Cast_Earth)
                {
                    sSubAction = "thorns";
                    SendClientInstruction((byte)ENetworkInstructions.Magic_Cast_Earth);
                }
                else if (enAction == Action.Magic_Cast_Lightning)
                {
                    sSubAction = "lightning";

                    // One lightning fiesta is added above the lowest difficulty. The bolt count
                    // grows by two per difficulty level. Example: difficulty 1 gives 4 fiestas of
                    // 42 bolts, which reserves 168 spell IDs.
                    iLightningFiestasLeft = 3 + (CAS.DifficultySetting > 0 ? 1 : 0);
                    // The creation seed, first ID, bolt count and fiesta count all go to clients,
                    // so they can rebuild the same bolts with the same IDs.
                    iLightningCreationSeed = CAS.RandomInLogic.Next(10000);
                    iLightningStartID = ISpellInstance.iIDPool;
                    iLightningToCreate = 40 + CAS.DifficultySetting * 2;
                    // Reserve ids for every lightning bolt of every fiesta
                    ISpellInstance.iIDPool += (ushort)(iLightningToCreate * iLightningFiestasLeft);

                    SendClientInstruction((byte)ENetworkInstructions.Magic_Cast_Lightning, iLightningCreationSeed, iLightningStartID, 
                        iLightningToCreate, iLightningFiestasLeft);
                }
                else if (enAction == Action.Magic_Cast_Ice)
                {
                    // The spell here needs to stay in the middle of the map

                    // Teleport to the center of the arena, then do the ice spell there...
                    // (on both sides)
                    v2TargetTeleportLocation = Utility.PointToVector2(recHomeRectangle.Center);
                    // The ice cast replaces Magic_Prepare with a teleport to the home rectangle's
                    // centre. The "preicenova" sub-action marks it so the nova follows the
                    // teleport.
                    xOwner.xRenderComponent.SwitchAnimation(20);
                    enCurrentAction = Action.Meta_TeleportRandomly;
                    iCounter = 0;
                    sSubAction = "preicenova";

                    // One dynamic-environment ID is taken with a post-increment, so newId is the
                    // value before the pool advances. It is stored in dsoVariables for the later
                    // spell.
                    ushort newId = DynamicEnvironment.iIDPool++;
                    dsoVariables["IceDynID"] = newId;

                    // Random direction for the spikes
                    float randRad = (float)CAS.RandomInLogic.NextDouble() * 2 * MathHelper.Pi;
                    // The angle is uniform in [0, 2π). The unit vector is kept locally while
                    // clients receive the angle itself.
                    Vector2 v2Dir = Utility.RadiansToVector2(randRad);
                    dsoVariables["IceSpikeDir"] = v2Dir;

                    // Send the random dynamic ID and direction
                    SendClientInstruction((byte)ENetworkInstructions.Magic_Cast_Ice, newId,
                        randRad);
                }
            }
            #endregion

            #region Meta: SwordThrow_Throw
            else if (enAction == Action.Meta_SwordThrow_Throw)
            {
                // Get a player
                List<PlayerView> lxOtherPlayers = Program.game._Players_GetPlayersSortedByNumber();
                // The sword throw needs a living target, filtered the same way as the dashes.
                for (int i = 0; i < lxOtherPlayers.Count; i++)
                {
                    if (lxOtherPlayers[i].xViewStats.bIsDead == true)
                    {
                        lxOtherPlayers.RemoveAt(i);
                        i--;
                    }
                }

                // With no living player the boss idles, and the early return leaves enMetaAction
                // unchanged.
                if (lxOtherPlayers.Count == 0)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -1000;
                    return;
                }

                // xTargetForJump is reused here as the throw target, and the marker below follows
                // it.
                xTargetForJump = lxOtherPlayers[CAS.RandomInLogic.Next(lxOtherPlayers.Count)].xEntity;

                // Throw the sword at where the player was at that moment

                // Start the sword throw "animation", depending on which half of the map we're on
                if (xOwner.xTransform.v2Pos.X < recHomeRectangle.Center.X)
                {
                    // The throw animation depends on which half of the arena the boss itself is
                    // in: 70 for the left half and 75 for the right.
                    xOwner.xRenderComponent.SwitchAnimation(70);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(75);
                }

                // The throw starts in its preparation state with a cleared sub-action.
                enCurrentAction = Action.SwordThrow_Prepare;
                iCounter = 0;

                sSubAction = "";

                // Any earlier mark is flagged for destruction before a new one is made, so at most
                // one mark exists at a time.
                if (xMarkForSwordThrow != null)
                    xMarkForSwordThrow.bToBeDestroyed = true;
                // The effect is created at the origin because its transform is replaced right
                // after.
                xMarkForSwordThrow = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(
                        Vector2.Zero, // Position will follow the entity
                        SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingMarkedDebuff,
                        RenderMaster.SubRenderLayer.AboveSorted,
                        Level.WorldRegion.NotLoaded));
                // Use a higher offset
                xMarkForSwordThrow.xRenderComponent.v2OffsetRenderPos.Y = -27;
                // The mark's transform and its render transform are both set to the target's
                // transform object. Sharing that object keeps the mark on the player as they move.
                xMarkForSwordThrow.xTransform = xMarkForSwordThrow.xRenderComponent.xTransform = xTargetForJump.xTransform;

                // Network
                iSwordThrowSpellID = ISpellInstance.iIDPool++;
                // One spell ID is taken by post-increment for the thrown sword. It is sent with
                // the target's server player number so clients aim at the same player.
                SendClientInstruction((byte)ENetworkInstructions.Meta_SwordThrow_Throw, xTargetForJump.byPlayerNumberOnServer,
                    iSwordThrowSpellID);
            }
            #endregion

            #region Meta: SpaceJump
            else if (enAction == Action.Meta_SpaceJump || enAction == Action.Meta_SpaceJump_PostBraazlet)
            {
                // Get a player
                List<PlayerView> lxOtherPlayers = Program.game._Players_GetPlayersSortedByNumber();
                // Both space-jump variants need a living target, filtered as elsewhere.
                for (int i = 0; i < lxOtherPlayers.Count; i++)
                {
                    if (lxOtherPlayers[i].xViewStats.bIsDead == true)
                    {
                        lxOtherPlayers.RemoveAt(i);
                        i--;
                    }
                }

                // The fallback is the same as other targeted actions: a long idle with no recorded
                // meta action.
                if (lxOtherPlayers.Count == 0)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -1000;
                    return;
                }

                xTargetForJump = lxOtherPlayers[CAS.RandomInLogic.Next(lxOtherPlayers.Count)].xEntity;


                // The target also becomes the locked-on player, which later actions such as the
                // attack dash read for direction.
                xPlayerLockedOnto = xTargetForJump;

                // Find the first of 16 spell IDs to use for the shockwaves soon to be created
                ushort uintSpawnWaveID = ISpellInstance.iIDPool;
                // Sixteen consecutive IDs are reserved for the shockwaves. The first one is stored
                // under "ShockwaveSpellIDStart" and sent to clients.
                ISpellInstance.iIDPool += (16);
                dsoVariables["ShockwaveSpellIDStart"] = uintSpawnWaveID;

                // Both variants go straight to SpaceJump_Go with the counter reset.
                enCurrentAction = Action.SpaceJump_Go;
                iCounter = 0;

                if (enAction == Action.Meta_SpaceJump)
                {
                    // The normal jump picks its animation from the facing direction, 300 plus 100
                    // per direction step. Example: direction 2 gives animation 500. The
                    // PostBraazlet variant uses animation 90.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(300 + xOwner.byAnimationDirection * 100));
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(90);
                }

                // A jump effect is spawned locally at the boss position on every role. It is
                // created here, not sent as a network instruction.
                SortedAnimated chameleon = Program.game._EffectMaster_AddEffect(
                    SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, new Animation(0, 0,
                        CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/JumpSlam/Effect"), new Vector2(29 * 2, 51), 4, 8,
                        118, 105, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)
                        )
                    );
                // A negative virtual height is set on the effect's render component.
                chameleon.xRenderComponent.fVirtualHeight = -50;

                // Network
                if (enAction == Action.Meta_SpaceJump)
                {
                    // Clients receive the first shockwave ID and the target's server player
                    // number.
                    SendClientInstruction((byte)ENetworkInstructions.Meta_SpaceJump, uintSpawnWaveID, xTargetForJump.byPlayerNumberOnServer);
                }
                else
                {
                    // The regular Braazlet adjustments happen after he finishes charging, so adjust them now.
                    if (((xOwner.xCollisionComponent.lxHitboxColliders[0] as SphereCollider)).fRadius == 5)
                    {
                        (xOwner.xCollisionComponent.lxHitboxColliders[0] as SphereCollider).fRadius = 15;
                        (xOwner.xCollisionComponent.xMovementCollider as BoxCollider).iHeight *= 2;
                    }

                    // Set this so the crash down happens after the charging is done
                    bCrashDownAfterSummon = true;

                    // Need to send the spell id and the target player number...
                    SendClientInstruction((byte)ENetworkInstructions.Meta_SpaceJump_PostBraazlet, uintSpawnWaveID, xTargetForJump.byPlayerNumberOnServer);
                }
            }
            #endregion

            #region Meta: StealBarrier
            else if (enAction == Action.Meta_StealBarrier)
            {
                // Players are scanned in the order of dixPlayers.Values, and the first player with
                // an active barrier is chosen. Players without one are skipped.
                _Spells_BarrierInstance xBarrierToSteal = null;
                foreach (PlayerView pv in Program.game.dixPlayers.Values)
                {
                    xBarrierToSteal = _Spells_BarrierInstance.GetActiveInstanceOfPlayer(pv);

                    if (xBarrierToSteal != null)
                        break;
                }

                if (xBarrierToSteal != null)
                {
                    // The barrier's timer is set to 10 and its guard to 10000 before it is stored
                    // under "TargetBarrier" for the steal states.
                    xBarrierToSteal.iExistTimer = 10;
                    xBarrierToSteal.iGuardAmount = 10000;
                    dsoVariables["TargetBarrier"] = xBarrierToSteal;

                    enCurrentAction = Action.StealBarrier_Prepare;
                    iCounter = 0;

                    // IgnoreIfPlaying keeps animation 25 running if it is already playing instead
                    // of restarting it.
                    xOwner.xRenderComponent.SwitchAnimation(25, Animation.CancelOptions.IgnoreIfPlaying);
                    
                    // Send the player number to the client
                    SendClientInstruction((byte)ENetworkInstructions.Meta_StealBarrier, xBarrierToSteal.xPlayer.xEntity.byPlayerNumberOnServer);
                }
                else
                {
                    // With no barrier anywhere the boss goes back to idling at counter 0 and sends
                    // nothing. The action is still recorded as the meta action below.
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                }
            }
            #endregion

            #region Meta: AttackDash
            else if(enAction == Action.Meta_AttackDash)
            {
                // Clear these dictionary values just in case
                dsoVariables.Remove("DashOrigin");
                // Stale dash data from an earlier dash is removed so the new dash computes its
                // origin, target and indicator fresh.
                dsoVariables.Remove("DashTarget");
                dsoVariables.Remove("DashIndicator");


                // Get a vector in the direction of the locked on player
                Vector2 v2HorzDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);

                // The dash always enters AttackDash_Prepare. The branches below only decide the
                // animation and the starting counter.
                enCurrentAction = Action.AttackDash_Prepare;
                iCounter = 0;

                // While one of animations 160–169 is active, the dash uses the 351 series for the
                // facing closest to the player. Example: direction 1 gives 451.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 160, 169))
                {
                    byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2HorzDir);
                    // The cast to ushort matches SwitchAnimation's parameter. Direction values
                    // keep results within the hundreds.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(351 + byDir * 100));
                }
                else if (enMetaAction != Action.Meta_AttackDash && enMetaAction != Action.Meta_BlinkSlash && enMetaAction != Action.Meta_ThrowFireBloom)
                {
                    byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2HorzDir);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(300 + byDir * 100));
                }
                else
                {
                    // Give a little more prep time
                    iCounter = 12 + (CAS.DifficultySetting > 0 ? 12 : 0);

                    // The flag is stored in dsoVariables for the prepare state that follows a
                    // chained dash.
                    dsoVariables["ForceAttackDashTargetLock"] = true;
                }

                // Only the normalized direction is sent. Clients derive the rest from their own
                // copy of the boss state.
                SendClientInstruction((byte)ENetworkInstructions.Meta_AttackDash, v2HorzDir.X, v2HorzDir.Y);
            }
            #endregion

            #region Meta: BlinkSlash
            else if (enAction == Action.Meta_BlinkSlash)
            {
                // The blink slash state is set first. A wall hit below replaces it by falling back
                // to an attack dash.
                enCurrentAction = Action.BlinkSlash_Go;
                iCounter = 0;

                // This isn't the graph point, just the helper function so the graph knows what it reads
                ForceLockon();
                // Get a vector in the direction of the locked on player
                Vector2 v2BlinkDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos) * -1;
                byte hDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xOwner.xTransform.v2Pos - xPlayerLockedOnto.xTransform.v2Pos));

                // Then rotate that direction randomly by a bit (in hard mode)
                if (CAS.DifficultySetting > 0)
                {
                    // Above the lowest difficulty the direction turns by a random angle in [-π/2,
                    // π/2), so the blink point can land up to a quarter turn either side.
                    v2BlinkDir = Utility.RotateDirectionVector(v2BlinkDir, -MathHelper.Pi / 2 + (float)(Math.PI * CAS.RandomInLogic.NextDouble()));
                }

                // Then position the boss at a distance from this player
                Vector2 v2BlinkTarget = xPlayerLockedOnto.xTransform.v2Pos - v2BlinkDir * 74 * new Vector2(1, 0.6f);

                // Lets make sure it has no wall collisions there
                if (Program.game._CollisionMaster_CheckVsStatic(v2BlinkTarget, 2, 1))
                {
                    // Target is in a wall, roll back to a regular attack dash
                    enMetaAction = Action.Meta_AttackDash;
                    // enMetaAction is set to Meta_AttackDash before the recursive call. That makes
                    // the attack dash treat itself as chained, unless animation 160–169 is active,
                    // so it takes the longer-prep branch. The pending opening-wait key was already
                    // removed, so the recursion does not end the wait twice. The recursion records
                    // the meta action, so this caller returns at once.
                    PerformAction(Action.Meta_AttackDash);
                    return;
                }

                // EnterBlinkSlash receives the checked point. Clients get the same point.
                EnterBlinkSlash(v2BlinkTarget);

                // says what position we need to be in first
                SendClientInstruction((byte)ENetworkInstructions.Meta_BlinkSlash, v2BlinkTarget.X, v2BlinkTarget.Y);
            }
            #endregion

            #region Meta: EliteEchoAttack
            else if (enAction == Action.Meta_EliteEchoAttack)
            {
                // The echo attack starts in its prepare state with animation 250 after the forced
                // lock-on.
                enCurrentAction = Action.EliteEchoAttack_Prepare;
                iCounter = 0;

                // This isn't the graph point, just the helper function so the graph knows what it reads
                ForceLockon();

                xOwner.xRenderComponent.SwitchAnimation(250);

                // Get delay so he can attack back
                int delay = 2;

                // Decide on a clockwise or ccw
                lbyZhamlaEliteCloneDirs = new List<byte>(){1, 3};
                // The real clone is drawn from the two directions 1 and 3, with equal odds, so
                // either clockwise or counter-clockwise is the real one.
                byRealClone = lbyZhamlaEliteCloneDirs[CAS.RandomInLogic.Next(lbyZhamlaEliteCloneDirs.Count)];
                iCloneSlashesToDo = 3;

                // Echoes
                List<float> lfInfo = new List<float>();
                // The payload order is delay, real clone direction, slash count, then every
                // candidate direction. With the list {1, 3} it is always five floats, for example
                // [2, 3, 3, 1, 3].
                lfInfo.Add(delay);
                lfInfo.Add(byRealClone);
                lfInfo.Add(iCloneSlashesToDo);
                for (int i = 0; i < lbyZhamlaEliteCloneDirs.Count; i++)
                    lfInfo.Add(lbyZhamlaEliteCloneDirs[i]);

                SendClientInstruction((byte)ENetworkInstructions.Meta_EliteEchoAttack, lfInfo.ToArray());
            }
            #endregion

            #region Meta: SideDodge
            else if (enAction == Action.Meta_SideAirDash)
            {
                // The side air dash picks animation 200 when the boss is left of the home
                // rectangle's centre and 210 otherwise.
                enCurrentAction = Action.SideAirDash_Prepare;
                iCounter = 0;

                // decide which side to jump to
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X < recHomeRectangle.Center.X ? 200 : 210));

                // Create the shadow
                rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Jump/Shadow"), xOwner.xTransform);
                // The shadow shares the boss transform so it follows the jump. It starts fully
                // transparent at scale 0.1 and grows later.
                Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);
                rcShadow.fAlpha = 0;
                rcShadow.fScale = 0.1f;

                SendClientInstruction((byte)ENetworkInstructions.Meta_SideAirDash);
            }
            #endregion

            #region Meta: ThrowFireBloom
            else if (enAction == Action.Meta_ThrowFireBloom)
            {
                // Fire bloom throw: any stored throw direction is removed so the new throw picks
                // its own direction.
                enCurrentAction = Action.ThrowFireBloom_Prepare;
                iCounter = 0;

                dsoVariables.Remove("FireBloomDir");

                // The startup animation choice is delegated to HandleFirebloomStartupAnimation.
                HandleFirebloomStartupAnimation();

                SendClientInstruction((byte)ENetworkInstructions.Meta_ThrowFireBloom);
            }
            #endregion

            #region Meta: ScreenWideFireBloom
            else if (enAction == Action.Meta_ScreenWideFireBloom)
            {
                // The screen-wide bloom enters its prepare state. The animation then depends on
                // what the boss is already playing.
                enCurrentAction = Action.ScreenWideFireBloom_Prepare;
                iCounter = 0;
                
                // If animation 722 is active, SelectScreenwideFireorbAnimation handles the switch.
                // Otherwise animation 720 starts, and when the current animation is 0 the
                // sword-disappear effect is created first.
                if (xOwner.xRenderComponent.iActiveAnimation == 722)
                {
                    // switch back to the full raycast charge
                    SelectScreenwideFireorbAnimation();
                }
                else
                {
                    if (xOwner.xRenderComponent.iActiveAnimation == 0)
                    {
                        CreateSwordDisappearEffect();
                    }
                    xOwner.xRenderComponent.SwitchAnimation(720);
                }

                // The seed is 0..9999 and goes to clients, so server and clients place the blooms
                // from identical Random sequences.
                int eggSeed = CAS.RandomInLogic.Next(10000);
                randScreenWideFireBloom = new Random(eggSeed);

                SendClientInstruction((byte)ENetworkInstructions.Meta_ScreenWideFireBloom,
                    eggSeed);
            }
            #endregion

            #region Modifier: IceWindLonger
            else if (enAction == Action.Modifier_IceWindIncreasedDuration)
            {
                // Increment modifier by 1, slightly increasing the ice wind's duration
                int amt;
                // The stored count is a boxed int, so it is cast back before adding one. Example:
                // no key gives 1 on the first modifier and 2 on the second.
                if (dsoVariables.ContainsKey("IceWindDurationIncrease"))
                    amt = (int)dsoVariables["IceWindDurationIncrease"];
                else
                    amt = 0;

                amt += 1;
                dsoVariables["IceWindDurationIncrease"] = amt;

                // Clients get their own increment instruction, so their counts stay in step.
                SendClientInstruction((byte)ENetworkInstructions.Modifier_IceWindIncreasedDuration);
            }
            #endregion

            #region Meta: IceWind
            else if (enAction == Action.Meta_IceWind)
            {
                // Need to avoid overlapping versions
                if (IsIceWindActive())
                    return;

                // The early return above, taken when a wind is already active, also skips
                // recording this action as the meta action.
                enCurrentAction = Action.IceWind_Prepare;
                iCounter = 0;

                xOwner.xRenderComponent.SwitchAnimation(150);

                // Decide which direction will spiral, clockwise or counterclockwise
                int iSpiralClockWise = CAS.RandomInLogic.Next(2);

                // Assign an ID for this wind too, so we can keep track of when it ends so we can get rid of the spiral too
                ushort uintWindID = ISpellInstance.iIDPool++;

                dsoVariables["IceWindSlot"] = iSpiralClockWise;
                dsoVariables["IceWindID"] = uintWindID;

                SendClientInstruction((byte)ENetworkInstructions.Meta_IceWind, iSpiralClockWise, uintWindID);
            }
            #endregion

            #region Meta: SummonCloud
            else if (enAction == Action.Meta_SummonCloud)
            {
                
                // The cloud summon shares animation 150 with the other wind-style summons. It
                // reserves one spell ID, stored under "CloudSpellID" and sent to clients.
                enCurrentAction = Action.SummonCloud_Prepare;
                iCounter = 0;

                xOwner.xRenderComponent.SwitchAnimation(150);

                ushort uintCloudSpelLID = ISpellInstance.iIDPool++;
                dsoVariables["CloudSpellID"] = uintCloudSpelLID;

                SendClientInstruction((byte)ENetworkInstructions.Meta_SummonCloud, uintCloudSpelLID);
            }
            #endregion

            #region Meta: SummonFrostyFAKE
            else if (enAction == Action.Meta_SummonFrostyFAKE)
            {

                // The fake summon only sets its prepare state and animation. No IDs or seeds are
                // needed.
                enCurrentAction = Action.SummonFrostyFAKE_Prepare;
                iCounter = 0;

                xOwner.xRenderComponent.SwitchAnimation(150);

                SendClientInstruction((byte)ENetworkInstructions.Meta_SummonFrostyFAKE);
            }
            #endregion

            #region Meta: QuickAmalet_Medium/QuickAmalet_3wayCombo
            else if ((byte)enAction >= (byte)Action.Meta_MediumAmalet_Random && (byte)enAction <= (byte)Action.Meta_MediumAmalet_BulletHellComboA)
            {
                enCurrentAction = Action.QuickAmalet_Prepare;
                iCounter = 0;

                // A fresh amalet plays animation 160. If the previous meta action was an amalet,
                // the "QuickStartAmalet" flag is set instead so the chain continues without the
                // opening animation.
                if (!IsAmaletAction(enMetaAction))
                {
                    xOwner.xRenderComponent.SwitchAnimation(160);
                }
                else
                {
                    dsoVariables["QuickStartAmalet"] = true;
                }

                // Determine a random amalet action for mediumamalet_random
                if (enAction == Action.Meta_MediumAmalet_Random)
                    enAction = (Action)((byte)Action.Meta_MediumAmalet_Random + 1 + CAS.RandomInLogic.Next(5));

                // Create a seed while we're at it
                int amaletSeed = CAS.RandomInLogic.Next(10000);
                // Create a random object for the laser spread
                Random randLaser = new Random(amaletSeed);
                // The Random object is kept in dsoVariables for the laser spread. Clients build
                // their own from the same seed.
                dsoVariables["LaserRand"] = randLaser;

                // Allocate unique ids per attack
                ushort uintSpellIDStart = ISpellInstance.iIDPool;
                // Combo A reserves 400 spell IDs and every other medium amalet reserves 200. The
                // first ID is stored under "SpellIDStart" and sent to clients.
                if(enAction == Action.Meta_MediumAmalet_BulletHellComboA)
                    ISpellInstance.iIDPool += 400;
                else
                    ISpellInstance.iIDPool += 200;
                dsoVariables["SpellIDStart"] = uintSpellIDStart;
                // Tell the client to do this action, and send our seed and laser rand,
                //Second byte in transit identifies the amalet action
                SendClientInstruction((byte)ENetworkInstructions.Meta_MediumAmalet_Start,
                    (byte)enAction, amaletSeed, uintSpellIDStart);
            }
            #endregion

            #region Meta: QuickAmalet_Quick
            else if ((byte)enAction >= (byte)Action.Meta_QuickAmalet_Slow_ShotPair && (byte)enAction <= (byte)Action.Meta_QuickAmalet_Random)
            {
                enCurrentAction = Action.QuickAmalet_Prepare;
                iCounter = 0;

                if (!IsAmaletAction(enMetaAction))
                {
                    // The quick form plays animation 160 with IgnoreIfPlaying and a 1.25 factor.
                    xOwner.xRenderComponent.SwitchAnimation(160, Animation.CancelOptions.IgnoreIfPlaying, 1.25f);
                }
                else
                {
                    dsoVariables["QuickStartAmalet"] = true;
                }


                // Determine a random amalet action for quickamalet_random
                if (enAction == Action.Meta_QuickAmalet_Random)
                    enAction = (Action)((byte)Action.Meta_QuickAmalet_Random - 6 + CAS.RandomInLogic.Next(6));

                // Create a seed while we're at it
                int amaletSeed = CAS.RandomInLogic.Next(10000);
                // Create a random object for the laser spread
                Random randLaser = new Random(amaletSeed);
                dsoVariables["LaserRand"] = randLaser;

                // Allocate 60 unique ids per attack
                ushort uintSpellIDStart = ISpellInstance.iIDPool;
                // Every quick amalet reserves 60 spell IDs, whatever its variant.
                ISpellInstance.iIDPool += 60;
                dsoVariables["SpellIDStart"] = uintSpellIDStart;
                // Tell the client to do this action, and send our seed and laser rand,
                //Second byte in transit identifies it as a quickamalet
                SendClientInstruction((byte)ENetworkInstructions.Meta_QuickAmalet_Start,
                    (byte)enAction, amaletSeed, uintSpellIDStart);
            }
            #endregion
            #region Meta: MoveToMiddleIfNecessary
            else if (enAction == Action.Meta_MoveToMiddleIfNecessary)
            {
                // This fixed point is the spin-move target, stored under "SpinTarget" and sent to
                // clients.
                Vector2 v2Mid = new Vector2(320, 368);

                // The spin move runs only when the boss is more than 50 units away. Otherwise it
                // idles briefly, like TeleportToMiddle.
                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2Mid) > 50)
                {
                    enCurrentAction = Action.SpinMoveTo_Prepare;
                    iCounter = 0;

                    dsoVariables["SpinTarget"] = v2Mid;

                    xOwner.xRenderComponent.SwitchAnimation(86); // start spinstrike animation

                    SendClientInstruction((byte)ENetworkInstructions.Meta_MoveToMiddleIfNecessary, v2Mid.X,
                        v2Mid.Y);
                }
                else
                {
                    // Already close to the middle, just go back to chillin
                    enCurrentAction = Action.Chillin;
                    iCounter = -50;
                }
            }
            #endregion

            #region Meta: RecoverFromAction
            else if(enAction == Action.Meta_RecoverFromAction || enAction == Action.Meta_RecoverFromAction_Quickly)
            {
                // Clients get the previous meta action and a 1/0 quick flag, so they can pick the
                // same recovery animation.
                SendClientInstruction((byte)ENetworkInstructions.Meta_RecoverFromAction, (byte)enMetaAction, enAction == Action.Meta_RecoverFromAction_Quickly ? 1 : 0);

                // Usually just count down at the reg speed... we also assume the default animation switches back any time an action is done (or rolling back from a window slide)
                iCounter = -24;

                // The branches below are checked in order, and the first match sets the animation
                // and may change the default counter of -24.
                if (enMetaAction == Action.Meta_SpaceJump || enMetaAction == Action.Meta_SpaceJump_PostBraazlet)
                {
                    iCounter = -100;
                    xOwner.xRenderComponent.SwitchAnimation(84); // rolling done

                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Clients cover at most 12 frames of their delay after a space jump. A
                        // smaller ClientDelayInFrames is used as is.
                        iClientDelayToCover = Math.Min(12, CAS.ClientDelayInFrames);
                    }
                }
                else if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 300, 699))
                {
                    // Within animations 300–699 the boss's facing selects the 100-wide block.
                    // Example: facing 2 with active 521 switches to 522, and active 531 switches
                    // to 532.
                    byte byDir = xOwner.byAnimationDirection;
                    int hDir = byDir * 100;

                    if (xOwner.xRenderComponent.iActiveAnimation == 321 + hDir)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(322 + hDir));
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 331 + hDir)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(332 + hDir)); // rolling done
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 303 + hDir || 
                        xOwner.xRenderComponent.iActiveAnimation == 310 + hDir) // going at side, done side
                    {
                        // Side-going animations 303 and 310 of the current facing both resolve to
                        // 307 of that facing.
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(307 + hDir));
                    }
                    else if (xOwner.byAnimationDirection == 3)
                    {
                        // Facing 3 with no other match uses animation 612 and a longer recovery of
                        // 32 counts.
                        xOwner.xRenderComponent.SwitchAnimation(612);
                        iCounter = -32; // working on anim 612
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(309 + hDir));
                    }
                }
                // Elite echoes...
                else if (enMetaAction == Action.Meta_EliteEchoAttack)
                {
                    byte byDir = xOwner.byAnimationDirection;
                    int hDir = byDir * 100;

                    // After echo attacks the boss switches to 307 of its current facing.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(307 + hDir)); // just give him tiny delay
                }
                else if (enMetaAction == Action.Meta_SideAirDash)
                {
                    iCounter = -100;
                    xOwner.xRenderComponent.SwitchAnimation(84); // rolling done
                }
                else if (enMetaAction == Action.Meta_ThrowFireBloom)
                {
                    // Fire bloom recovery switches animation only for facings 1 and 3. Other
                    // facings keep the current animation.
                    if (xOwner.byAnimationDirection == 1)
                        xOwner.xRenderComponent.SwitchAnimation(409);
                    else if (xOwner.byAnimationDirection == 3)
                        xOwner.xRenderComponent.SwitchAnimation(609);
                }
                else if (enMetaAction == Action.Meta_FireWind)
                {
                    // Fire wind recovery uses animation 28 and 40 counts, but only when some
                    // animation other than 0 is active.
                    if (xOwner.xRenderComponent.iActiveAnimation != 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(28);
                        iCounter = -40;
                    }
                }
                // Medium and quick amalets
                else if ((byte)enMetaAction >= (byte)Action.Meta_MediumAmalet_Random && (byte)enMetaAction <= (byte)Action.Meta_QuickAmalet_Random)
                {
                    xOwner.xRenderComponent.SwitchAnimation(167); // go to teleport pose
                    iCounter = -44;
                }
                // Remove backslash animation as well
                else if (xOwner.xRenderComponent.iActiveAnimation == 40)
                {
                    // Here the animation index is written directly instead of through
                    // SwitchAnimation.
                    xOwner.xRenderComponent.iActiveAnimation = 41;
                    iCounter = -24;
                }

                // Replace the action with regular recover from action, since we no longer need most of what 
                // the last one was
                enAction = Action.Meta_RecoverFromAction;
                // Resetting the meta action means the next amalet or dash does not treat itself as
                // chained after this recovery.
                enMetaAction = Action.Chillin; // Doing this to avoid scenario where they quick amalast or similar twice in a row
            }
            #endregion

            #region Metas: wait, make decisions

            else if (enAction == Action.Meta_ShortWait)
            {
                

                // Every wait sets Chillin with a negative counter taken from GetWaitTimeOfAction
                // for that specific wait action.
                enCurrentAction = Action.Chillin;
                iCounter = -GetWaitTimeOfAction(enAction);
            }
            else if (enAction == Action.Meta_SuperShortWait)
            {

                enCurrentAction = Action.Chillin;
                iCounter = -GetWaitTimeOfAction(enAction);
            }
            else if(enAction == Action.Meta_MinimalWait)
            {

                enCurrentAction = Action.Chillin;
                iCounter = -GetWaitTimeOfAction(enAction);
            }
            else if (enAction == Action.Meta_MediumWait)
            {

                enCurrentAction = Action.Chillin;
                iCounter = -GetWaitTimeOfAction(enAction);
            }
            else if (enAction == Action.Meta_OpeningWait)
            {
                // Start blinkin
                EndGame_ZhamlaBattle xTempBag = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaBattle>();
                if (xTempBag != null)
                {
                    // The bagman receives instructions 0 and 23 in that order when the window
                    // opens.
                    xTempBag.OnInstruction(0);
                    xTempBag.OnInstruction(23);
                }

                // This flag is what the block at the top of the method checks. The next action of
                // any kind ends the window.
                dsoVariables["OpeningWait"] = true;

                // The cue plays through the interface channel instead of being tied to the boss's
                // transform.
                CAS.SoundSystem.PlayInterfaceCue("Zhamla_OpenForAttacks");

                enCurrentAction = Action.Chillin;
                iCounter = -GetWaitTimeOfAction(enAction);

                SendClientInstruction((byte)ENetworkInstructions.Meta_OpeningWait);
            }
            #endregion

            // Make sure the wait times are not recorded as their own meta actions as well
            if (!IsWaitAction(enAction) && enAction != Action.Meta_RecoverFromAction)
            {
                // Every other action, including modifiers, random amalet picks resolved above and
                // failed barrier steals, becomes the new meta action that later branches compare
                // against.
                enMetaAction = enAction;
            }
        }
    }
}
