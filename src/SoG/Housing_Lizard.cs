/*
 * Drives a lizard in a player's house that flees from nearby players. CreateLizard builds a
 * separate animated effect with four animations: idle as 0 and 1, moving as 2 and 3, with even
 * indices facing right and odd ones flipped. Update moves the lizard while in state 1. In state 0,
 * on the house owner's machine only, it looks for players within 25 units and picks an escape
 * point, which is sent as message 0 so other machines replay it through RunTo. Entering the
 * housing GUI pins the effect to the item and parks the state at -1 until the GUI is exited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class Housing_Lizard : DynamicEnvironment
    {
        public float fRunSpeed = 1.5f;
        public Vector2 v2RunTo = Vector2.Zero;

        public SortedAnimated xLizardEffect;

        public HousingItem xOwnerItem;

        /// <summary>
        /// State 0 idles and may flee, and state 1 runs toward v2RunTo. State -1, set on entering
        /// the housing GUI, matches neither branch of Update, so the lizard stays still.
        /// </summary>
        public int iState = 0;
        /// <summary>
        /// Counts Update calls since the last state change. It is reset in RunTo, on arrival and on
        /// leaving the GUI, and state 0 uses it to search only every tenth call.
        /// </summary>
        public int iCounter = 0;

        public void OnHousingGUIExited()
        {
            if (xLizardEffect != null)
            {
                // Gives the effect its own transform at the spot where it was drawn (its old
                // position plus the (10, 9) render offset) and zeroes the offset, so the lizard
                // stays in place but no longer follows the item's transform.
                xLizardEffect.xRenderComponent.xTransform = xLizardEffect.xTransform = new TransformComponent(xLizardEffect.xRenderComponent.xTransform.v2Pos + new Vector2(10, 9));
                xLizardEffect.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                xLizardEffect.xRenderComponent.fVirtualHeight = 0;

                iState = 0;
                iCounter = 0;
            }
        }
        public void OnHousingGUIEntered()
        {
            if (xLizardEffect != null)
            {
                // Shares the item's transform again so the lizard moves with the item while it is
                // being placed, drawn with the (10, 9) offset and facing right while idle.
                xLizardEffect.xRenderComponent.xTransform = xLizardEffect.xTransform = xTransform;
                xLizardEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(10, 9);
                xLizardEffect.xRenderComponent.fVirtualHeight = 9;

                xLizardEffect.xRenderComponent.AsAnimated().SwitchAnimation(0);

                iState = -1;
            }

            
        }

        public void CreateLizard()
        {
            Dictionary<ushort, Animation> dixAnims = new Dictionary<ushort, Animation>();

            dixAnims[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Desert/Lizard_NeutralShadow/Idle/Right"),
                new Vector2(14f, 9f), 4, 14, 29, 15, 0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 12, 20)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 4), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 16, 24)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 12, 20)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 11), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 16, 24)));
            dixAnims[1] = new Animation(1, 3, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Desert/Lizard_NeutralShadow/Idle/Right"),
                new Vector2(14f, 9f), 4, 14, 29, 15, 0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 12, 20)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 4), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 16, 24)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 12, 20)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 11), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 16, 24)));
            dixAnims[1].enSpriteEffect = SpriteEffects.FlipHorizontally;

            dixAnims.Add(2, new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Desert/Lizard_NeutralShadow/Move/Right"),
                new Vector2(14f, 9f), 4, 5, 26, 14, 0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true));
            dixAnims.Add(3, new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Desert/Lizard_NeutralShadow/Move/Right"),
                new Vector2(14f, 9f), 4, 5, 26, 14, 0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true));
            dixAnims[3].enSpriteEffect = SpriteEffects.FlipHorizontally;

            xLizardEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dixAnims));
            xLizardEffect.bDestroyAtEnd = false;
            xLizardEffect.xRenderComponent.xTransform = xTransform;
            xLizardEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(10, 9);
            xLizardEffect.xRenderComponent.fVirtualHeight = 6f;

            // Starts the idle loop at a random tick: a random frame below iEndFrame, times 4,
            // becomes the upper bound of a second random draw.
            xLizardEffect.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(4 * CAS.RandomInVisual.Next(dixAnims[0].iEndFrame));
        }       

        public override void Update()
        {
            if (xOwnerItem.xOwnerHouse.xHouseBagman.byOwner == 4) return;
            bool bIsOwner = xOwnerItem.xOwnerHouse.xOwningPlayer == CAS.LocalPlayer;

            //Move forward
            iCounter++;
            if (iState == 1)
            {
                if (Vector2.Distance(xLizardEffect.xTransform.v2Pos, v2RunTo) <= fRunSpeed)
                {
                    xLizardEffect.xTransform.v2Pos = v2RunTo;
                    iState = 0;
                    iCounter = 0;

                    // Keeps the facing when stopping: move animation 2 maps to idle 0, and flipped
                    // move 3 maps to flipped idle 1.
                    xLizardEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)((xLizardEffect.xRenderComponent.AsAnimated().iActiveAnimation % 2) == 0 ? 0 : 1));
                }
                else
                {
                    Vector2 vDir = Utility.Normalize(v2RunTo - xLizardEffect.xTransform.v2Pos);
                    xLizardEffect.xTransform.v2Pos += vDir * fRunSpeed;
                }
            }

            //Search for people nearby to run away from
            if (bIsOwner && iState == 0)
            {
                // On the call where the lizard arrives, the branch above resets iCounter to 0 and
                // sets state 0, so this check passes at once and the lizard can flee again
                // immediately. After that it searches every tenth call.
                if (iCounter % 10 == 0)
                {
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, xLizardEffect.xTransform.v2Pos) < 25.0f)
                        {
                            Vector2 v2BestPoint = Vector2.Zero;
                            float fDist = 0;
                            for ( int i = 0; i < 6; i++ )
                            {
                                // Even i points right and odd i points left (three candidates
                                // each). Each direction is turned by a random amount between -0.6
                                // and 0.6 and scaled to 130 units.
                                Vector2 v2End = Utility.RotateDirectionVector(new Vector2((i % 2 == 0 ? 1.0f : -1.0f), 0), ((float)CAS.RandomInVisual.NextDouble() - 0.5f) * 1.2f) * 130;
                                // The ray stops at the last position that does not hit static
                                // collision, so walls shorten the run.
                                Vector2 v2Point = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(xLizardEffect.xTransform.v2Pos, xLizardEffect.xTransform.v2Pos + v2End, 6, 15, 1);

                                // Rejects candidates within 50 units of the lizard, then keeps the
                                // one farthest from the nearby player.
                                if ( Vector2.Distance( v2Point, xLizardEffect.xTransform.v2Pos ) > 50 )
                                {
                                    float fTempDist = Vector2.Distance(v2Point, xView.xEntity.xTransform.v2Pos);
                                    if ( fTempDist > fDist )
                                    {
                                        fDist = fTempDist;
                                        v2BestPoint = v2Point;
                                    }
                                }
                            }

                            // Vector2.Zero means none of the six candidates passed, and in that
                            // case the lizard stays where it is.
                            if (v2BestPoint != Vector2.Zero)
                            {
                                RunTo(v2BestPoint);

                                CreateAndSendMessage(0, v2RunTo.X, v2RunTo.Y);
                            }
                        }
                    }
                }
            }
        }

        public void RunTo(Vector2 v2)
        {
            v2RunTo = v2;
            iState = 1;
            iCounter = 0;

            // Uses flipped move animation 3 for targets to the left and 2 otherwise; the idle
            // animation picked on arrival depends on this parity.
            xLizardEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(v2RunTo.X < xLizardEffect.xTransform.v2Pos.X ? 3 : 2));
            int iNumFrames = (int)(Vector2.Distance(xLizardEffect.xTransform.v2Pos, v2RunTo) / fRunSpeed) / 4; //4 is speed, 5 is number of frames
            // Example: a 90-unit run at speed 1.5 takes 60 ticks, which is 15 frames, and (15 - 1)
            // % 5 * 4 gives 16 ticks as the starting point within the five-frame move cycle.
            xLizardEffect.xRenderComponent.AsAnimated().fPassedTicks = ((float)iNumFrames - 1) % 5 * 4;
        }

        public void CreateAndSendMessage(byte byMain, params float[] afParams)
        {
            // Non-owner clients never send. The owner, a server or a local-only game does, which
            // lets the server relay moves it has received.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && CAS.LocalPlayer != xOwnerItem.xOwnerHouse.xOwningPlayer) return;
            OutMessage msg = CreateMessage();

            // The message is the byte message kind followed by each float in order, and
            // OnAdvancedNetworkMessage reads them back in that order.
            msg.Write(byMain);
            if (afParams != null)
                for (int i = 0; i < afParams.Length; i++)
                    msg.Write(afParams[i]);

            SendMessage(msg);
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // The owner produced the move itself, so relayed copies of it are ignored on the
            // owner's machine.
            if (CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer) return;

            byte byMain = msg.ReadByte();
            if ( byMain == 0 )
            {
                // C# evaluates constructor arguments left to right, so the first float read is X
                // and the second is Y, matching the order in which they were written.
                Vector2 v2Location = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                RunTo(v2Location);

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    CreateAndSendMessage(byMain, v2Location.X, v2Location.Y);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // The effect was created with bDestroyAtEnd set to false and lives in the effect
            // master, so it is flagged here along with the lizard.
            if (xLizardEffect != null)
                xLizardEffect.bToBeDestroyed = true;
        }
    }
}
