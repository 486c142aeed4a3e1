/*
 * Drives a miner NPC that reacts to living MtBloom_Shroom enemies near it, with a different state
 * machine in each of two Mount Bloom zones. In the bottom-right zone it runs back and forth
 * between x 990 and 1155 while mushrooms stay close, and stands still once they are gone. In the
 * top-right zone it plays a timed sequence that ends with it walking off and fading out, after it
 * opens the zoning fields to MountBloom_Poison01 and sets the cutscene flag. OnUpdate sends each
 * visible change out through SendClientInstruction, and InstructionsFromServer applies the same
 * IDs: 0 Flee, 1 Stand, 2 bubble text, 3 interact collider off, 5 zoning and flag.
 */
using System;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Xact;

namespace Behaviours
{
    public class NPC_MtBloom_MinerMushroom : EnemyBehaviour
    {
        /// <summary>
        /// Meaning depends on zone. In bottom-right, 0 is idle, 1 is fleeing and 2 is standing. In
        /// top-right, 0 to 4 are the steps of the sequence.
        /// </summary>
        public int iState = 0;
        /// <summary>
        /// Sign of the horizontal run direction: 1 moves right, -1 moves left, multiplied into the
        /// x speed.
        /// </summary>
        public int iFleeDir = -1;

        /// <summary>
        /// Tick counter. In bottom-right standing it spaces repeated bubbles 300 ticks apart; in
        /// top-right it times the 180 and 80 tick waits.
        /// </summary>
        public int iCounter=0;

        private ChatbubbleRendercomponent xChatBubble;
        /// <summary>
        /// Suffix appended to "MtBloomMinerMushroom0" to pick the snippet, so 1 gives
        /// "MtBloomMinerMushroom01".
        /// </summary>
        int iChatBubbleProgression = 1;

        public NPC_MtBloom_MinerMushroom(Enemy xEnemy)
        {
            xOwner = xEnemy;

            // The bubble is created with fixed text and registered for GUI rendering once;
            // SetBubble later replaces its message.
            this.xChatBubble = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, xOwner.xTransform, "Let's go!");
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(this.xChatBubble, true);
            this.xChatBubble.xBubble.iPopupTimer = 150;
            this.xChatBubble.xBubble.iDisplayTimer = 0;
        }

        /// <summary>
        /// Looks the text up in the DialogueSnippets library and records whether a translation
        /// exists; RefreshBubble runs after the message is set.
        /// </summary>
        public void SetBubble(string sStringID)
        {
            string sChatText = CAS.GetLibraryText("DialogueSnippets", sStringID);
            bool bTranslated = CAS.TranslationExists("DialogueSnippets", sStringID);
            xChatBubble.xBubble.sMessage = sChatText;
            xChatBubble.RefreshBubble();
            xChatBubble.bTranslated = bTranslated;
        }

        /// <summary>
        /// Returns true at the first living shroom whose distance to the owner is at most fRadius
        /// (inclusive), and false when the enemy list has none.
        /// </summary>
        private bool FindMushrooms(float fRadius)
        {
            foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
            {
                if (xEnemy.enType == EnemyCodex.EnemyTypes.MtBloom_Shroom && xEnemy.xBaseStats.iHP > 0 && Vector2.Distance(xEnemy.xTransform.v2Pos, xOwner.xTransform.v2Pos) <= fRadius)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Called both from OnUpdate and from InstructionsFromServer. It switches off the owner's
        /// Movement collider group and makes it non-interactable while it runs.
        /// </summary>
        public void Flee()
        {
            SendClientInstruction(0);
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
            (xOwner as NPC).bIsInteractable = false;
        }

        /// <summary>
        /// Reverses Flee: Movement colliders back on and the NPC interactable again.
        /// </summary>
        public void Stand()
        {
            SendClientInstruction(1);
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
            (xOwner as NPC).bIsInteractable = true;
        }

        public override void OnUpdate()
        {
            xChatBubble.Update();

            if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.MountBloom_BotRight)
            {
                if (iState == 1) //Fleeing
                {
                    iCounter++;

                    // With iFleeDir -1 this is (-1, 0); each tick it is scaled by fMovementSpeed
                    // and added to the position.
                    Vector2 v2FleeSpeed = new Vector2(1, 0) * iFleeDir;

                    if (iFleeDir == 1)
                    {
                        // At the right bound, mushrooms within 70 turn it back left (animation 7,
                        // as when starting left). With no mushrooms it drops to standing state 2.
                        if (xOwner.xTransform.v2Pos.X >= 1155)
                        {
                            bool bMushroomsCloseby = FindMushrooms(70);
                            if (bMushroomsCloseby)
                            {
                                iFleeDir = -1;
                                xOwner.xRenderComponent.SwitchAnimation(7);
                                // Only snippets 01 to 03 are shown on turnarounds; once
                                // progression reaches 4 the turn happens silently.
                                if (iChatBubbleProgression < 4)
                                {
                                    string sStringID = "MtBloomMinerMushroom0" + iChatBubbleProgression;
                                    SetBubble(sStringID);
                                    // The progression number travels to clients as a float and is
                                    // cast back to int there to rebuild the same ID.
                                    SendClientInstruction(2, new float[]{ iChatBubbleProgression });
                                    iChatBubbleProgression++;
                                }
                            }
                            else
                            {
                                iState = 2;
                                xOwner.xRenderComponent.SwitchAnimation(101);
                                Stand();
                            }
                        }
                        else
                            xOwner.xTransform.v2Pos += v2FleeSpeed * xOwner.xBaseStats.fMovementSpeed;
                    }
                    else if (iFleeDir == -1)
                    {
                        // Mirror of the right-bound case: mushrooms within 70 turn it right with
                        // animation 5, otherwise it stands.
                        if (xOwner.xTransform.v2Pos.X <= 990)
                        {
                            bool bMushroomsCloseby = FindMushrooms(70);
                            if (bMushroomsCloseby)
                            {
                                iFleeDir = 1;
                                xOwner.xRenderComponent.SwitchAnimation(5);

                                if (iChatBubbleProgression < 4)
                                {
                                    string sStringID = "MtBloomMinerMushroom0" + iChatBubbleProgression;
                                    SetBubble(sStringID);
                                    SendClientInstruction(2, new float[]{ iChatBubbleProgression });
                                    iChatBubbleProgression++;
                                }
                            }
                            else
                            {
                                iState = 2;
                                xOwner.xRenderComponent.SwitchAnimation(101);
                                Stand();
                            }
                        }
                        else
                            xOwner.xTransform.v2Pos += v2FleeSpeed * xOwner.xBaseStats.fMovementSpeed;
                    }
                }
                else //Idle or standing
                {
                    // Only the standing state counts; in idle state 0 iCounter stays 0, so the
                    // 300-tick check below passes on the first tick a shroom is within 180.
                    if (iState == 2)
                        iCounter++;

                    // A shroom within 70 starts a run in the current iFleeDir, with the matching
                    // animation, and resets the counter.
                    bool bMushroomsCloseby = FindMushrooms(70);
                    if (bMushroomsCloseby)
                    {
                        iState = 1;

                        if (iFleeDir == -1)
                            xOwner.xRenderComponent.SwitchAnimation(7);
                        else
                            xOwner.xRenderComponent.SwitchAnimation(5);

                        iCounter=0;
                        Flee();
                    }
                    else
                    {
                        // A shroom between 70 and 180 away only triggers a bubble, repeated every
                        // 300 standing ticks (0, 300, 600...).
                        bMushroomsCloseby = FindMushrooms(180);

                        if (bMushroomsCloseby && iCounter % 300 == 0)
                        {
                            iState = 2;
                            xOwner.xRenderComponent.SwitchAnimation(101);
                            iCounter=0;

                            string sStringID = "MtBloomMinerMushroom0"+iChatBubbleProgression;
                            SetBubble(sStringID);
                            SendClientInstruction(2, new float[]{ iChatBubbleProgression });
                            // The bubble is set before this cap, so once progression reaches 4
                            // snippet 04 repeats on every later trigger.
                            if (iChatBubbleProgression < 4)
                                iChatBubbleProgression++;
                        }
                    }
                }
            }
            else if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.MountBloom_TopRight)
            {
                // Waits until a shroom comes within 165, then disables interaction locally and on
                // clients (instruction 3) and shows snippet 05.
                if (iState == 0)
                {
                    bool bMushroomsCloseby = FindMushrooms(165);
                    if (bMushroomsCloseby)
                    {
                        iState = 1;
                        xOwner.xRenderComponent.SwitchAnimation(100);
                        iCounter = 0;
                        (xOwner as NPC).colInteractCollider.bIsActive = false;

                        SendClientInstruction(3);

                        string sStringID = "MtBloomMinerMushroom05";
                        SetBubble(sStringID);
                        SendClientInstruction(2, new float[]{5});
                    }

                }
                else if (iState == 1)
                {
                    iCounter++;

                    // After 180 ticks the state only advances while a shroom is still within 165;
                    // otherwise it rechecks every following tick.
                    if (iCounter >= 180)
                    {
                        bool bMushroomsCloseby = FindMushrooms(165);
                        if (bMushroomsCloseby)
                        {
                            iState = 2;
                            xOwner.xRenderComponent.SwitchAnimation(102);
                            iCounter = 0;

                            string sStringID = "MtBloomMinerMushroom06";
                            SetBubble(sStringID);
                            SendClientInstruction(2, new float[]{6});
                        }
                    }
                }
                else if (iState == 2)
                {
                    iCounter++;

                    // Exactly 80 ticks after reaching state 2 the NPC flees, and instruction 5
                    // makes clients open the same zoning fields and set the same flag.
                    if (iCounter == 80)
                    {
                        iState = 3;
                        iCounter=0;
                        xOwner.xRenderComponent.SwitchAnimation(7);
                        Flee();
                        SendClientInstruction(5);
                        foreach (Level.ZoningField field in Program.game.xLevelMaster.xCurrentLevel.lxZoningFields)
                            if (field.enZoneToLoad == Level.ZoneEnum.MountBloom_Poison01)
                                field.bActive = true;
                        Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._System_Cutscene_Active);

                        string sStringID = "MtBloomMinerMushroom07";
                        SetBubble(sStringID);
                        SendClientInstruction(2, new float[]{7});
                    }
                }
               else if (iState == 3)
                {
                    // The direction is normalized, so the diagonal step per tick equals
                    // fMovementSpeed.
                    Vector2 v2FleeSpeed = Utility.Normalize(new Vector2(-184, 84));

             
                        xOwner.xTransform.v2Pos += v2FleeSpeed * xOwner.xBaseStats.fMovementSpeed;
                        // Once x drops below 1045 the diagonal leg ends and the straight leftward
                        // leg of state 4 begins.
                        if (xOwner.xTransform.v2Pos.X < 1045)
                            iState = 4;
                    
                   
                }
               else if (iState == 4)
               {
                   Vector2 v2FleeSpeed = new Vector2(-1, 0);
                       xOwner.xTransform.v2Pos += v2FleeSpeed * xOwner.xBaseStats.fMovementSpeed;

                       // Left of x 90 alpha drops by 0.1 each tick while above 0, so a fully
                       // opaque NPC fades over about ten ticks.
                       if (xOwner.xTransform.v2Pos.X < 90 && xOwner.xRenderComponent.fAlpha > 0)
                           xOwner.xRenderComponent.fAlpha -= 0.1f;

               }
            }

            // Runs every update in every zone, keeping v2ServerPos equal to the locally moved
            // position.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // An animation event whose first alterable value is 0 spawns the pickaxe effect at the
            // owner, moving along normalized (-21, 5), with int.MaxValue as its last argument.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_StevesPickaxe, Utility.Normalize(new Vector2(-21, 5)), int.MaxValue));
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Flee();
            }
            else if (byInstructionID == 1)
            {
                Stand();
            }
            else if (byInstructionID == 2)
            {
                // The float parameter is truncated to int, so 5 rebuilds "MtBloomMinerMushroom05".
                string sStringID = "MtBloomMinerMushroom0" + (int)afParams[0];
                SetBubble(sStringID);
            }
            else if (byInstructionID == 3)
            {
                (xOwner as NPC).colInteractCollider.bIsActive = false;
            }
            else if (byInstructionID == 5)
            {
                foreach (Level.ZoningField field in Program.game.xLevelMaster.xCurrentLevel.lxZoningFields)
                    if (field.enZoneToLoad == Level.ZoneEnum.MountBloom_Poison01)
                        field.bActive = true;
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._System_Cutscene_Active);
             }
        }

        /// <summary>
        /// Outside instruction 0 resizes the movement collider, read as a BoxCollider, to a width
        /// of 40.
        /// </summary>
        public override void OnGenericOutsideInstruction(int iID)
        {
            if (iID == 0)
            {
                ((xOwner.xCollisionComponent.xMovementCollider)as BoxCollider).iWidth = 40;
            }
        }
    }
}
