using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Net.NetworkInformation;
using System.Reflection.Emit;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Windows.Forms;

namespace Behaviours
{
    public partial class ElmevoAI : EnemyBehaviour
    {
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            fAggroDistance = 500; // Jesus christ, how did I not notice this before??? Wait... I did... years ago... ugh. Can't waste time hating myself over this.

            // Clients leave the counter-strike decision to the server and only get the result
            // through messages.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) // Not needed, but I'm a good programmer.
            {
                return;
            }
            

            // Do counter-attacky things.
            if (enCurrentAction == Action.Small_LaughingTaunt 
             && xOwner.xBaseStats.bDamageImmune_ForwardOnHit && xAtPhase.xOwner != null 
             && !(xAtPhase.xStats.bNonDamaging || xAtPhase.xStats.sAttackHandle == "Burn" 
             || xAtPhase.xStats.sAttackHandle == "CloudCL" 
             || lxStuffThatCantTriggerCounterStrike.Contains(xAtPhase.xOwner))) // Everything except Burn and Cloud.
            {
                // Who fired the attackphase? Or whose child fired the attack phase?
                IEntity xWorldActor = null;
                // A hit from a projectile or summon is traced back to whatever owns it, so the
                // counter-strike lands on the actor who caused the hit.
                if (xAtPhase.xOwner is WorldActor)
                {
                    xWorldActor = xAtPhase.xOwner;
                }
                else
                {
                    xWorldActor = xAtPhase.xOwner.GetTrueOwner();
                }

                // Flotus is also an enemy. But we don't want him to be counter-struck by Cariss' shadow clones or  by the secret passage opening thing. So basically we just make sure xWorldActor is an xWorldActor.
                if (!(xWorldActor is WorldActor))
                {
                    return;
                }

                // Get their direction.
                byte byTheirFacingDirection = 3;
                if (xWorldActor is PlayerEntity)
                {
                    PlayerRenderComponent xPlayer = xWorldActor.GetRenderComponentIfAny() as PlayerRenderComponent;
                    if (xPlayer != null)
                    {
                        byTheirFacingDirection = xPlayer.GetCurrentAnimation().byAnimationDirection;
                    }
                }
                else
                {
                    // An enemy WorldActor.
                    AnimatedRenderComponent xRender = xWorldActor.GetRenderComponentIfAny() as AnimatedRenderComponent;
                    if (xRender != null)
                    {
                        byTheirFacingDirection = xRender.GetCurrentAnimation().byAnimationDirection;
                    }
                }

                // Trigger.
                TriggerCounterStrike(xWorldActor as WorldActor, byTheirFacingDirection);
            }
        }

        public byte GetApproachDirection()
        {
            return Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos));
        }
        public void UpdateTarget()
        {
            PlayerView xNewTarget = Program.game._Players_GetRandomPlayer(false, CAS.RandomInLogic);
            // Falls back to the local player when no random player is returned. If that is also
            // null, the next line throws.
            if (xNewTarget == null)
            {
                xNewTarget = CAS.LocalPlayer;
            }
            xPlayerLockedOnto = xNewTarget.xEntity;
            // Instruction 2 tells clients the new target by its server player number, sent as a
            // float.
            SendClientInstruction(2, new float[1] { xNewTarget.xEntity.byPlayerNumberOnServer });
        }

        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            // The sub-action and counter are cleared so the new action starts from its first step.
            sSubAction = "";
            iCounter = 0;
        }
        private void SendAction(bool bResetCounter)
        {
            // Only the server broadcasts actions. On any other role this does nothing.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xMsg = CreateMessage(false);

                // The leading byte 1 marks this message type. Clients have to read the fields back
                // in this same order: action as an int, sub-action string, reset flag.
                xMsg.Write((byte)1);
                xMsg.Write((int)enCurrentAction);
                xMsg.Write(sSubAction);
                xMsg.Write(bResetCounter);

                SendMessage(xMsg);
            }
        }

        // This actually has some useful purposes. Firstly, it allows something like Action.Small_to_Big to count as in the Small form.
        // Secondly, it wipes away meta actions which aren't particularly relevant. So Small, Big would be optimized to count as just Small.
        // Troublesome connection: Small, Black_Light_Blast is optimized to just Small. And Small, Chillin would be optmized to Small, but that really shouldn't happen.
        // Meta action queues shouldn't maintain Chillin.
        public Action PeekNextMetaAction(bool bIgnoreCosmetic = true, bool bIgnoreWaits = false, bool bIgnoreModifiers = true, bool bIgnoreGiant = false, bool bIgnoreGlobal = false) // Skips over relevant cosmetic actions which have no phases.
        {
            // An empty queue reads as Chillin, the same value returned when every entry is
            // skipped, so callers can't tell the two cases apart.
            if (lenMetaActionQueue.Count == 0)
            {
                return Action.Chillin;
            }

            for(int i = 0; i < lenMetaActionQueue.Count; i++)
            {
                // Every filter below compares enum ordinals as ranges, so it depends on the order
                // Action is declared in. Putting a new action in the wrong spot silently moves it
                // into or out of a skipped group.
                if (bIgnoreWaits && ((int)lenMetaActionQueue[i] >= (int)Action.WaitSmall && (int)lenMetaActionQueue[i] <= (int)Action.WaitGiant))
                {
                    continue;
                }

                if (bIgnoreModifiers && ((int)lenMetaActionQueue[i] >= (int)Action.SpawnEmphasis && (int)lenMetaActionQueue[i] <= (int)Action.RenderMoreIntenseLighting))
                {
                    continue;
                }

                if (bIgnoreCosmetic && ((int)lenMetaActionQueue[i] >= (int)Action.Small_Perform && (int)lenMetaActionQueue[i] <= (int)Action.Giant_Perform))
                {
                    continue;
                }

                if (bIgnoreGiant && ((int)lenMetaActionQueue[i] >= (int)Action.Giant_ToSmall && (int)lenMetaActionQueue[i] <= (int)Action.Giant_LavaDung))
                {
                    continue;
                }

                if(bIgnoreGlobal && ((int)lenMetaActionQueue[i] >= (int)Action.Tell_Big7 && (int)lenMetaActionQueue[i] <= (int)Action.Tell_Giant_Dark5))
                {
                    continue;
                }

                // Only actions ordered after Small_ToBigPart2 count as a meta action. Anything at
                // or before it is skipped, so the form-change steps at the front of the queue
                // never come back from here.
                if ((int)lenMetaActionQueue[i] > (int)Action.Small_ToBigPart2)
                {
                    return lenMetaActionQueue[i];
                }
            }

            return Action.Chillin;
        }
        public Form GetFormOfNextRelevantMetaAction(params Form[] ignore)
        {
            List<Form> lenReject = new List<Form>();
            // A params array can still be null if a caller passes null explicitly, so this check
            // avoids calling ToList on null.
            if (ignore != null)
            {
                // How convenient.
                lenReject = ignore.ToList();
            }

            for (int i = 0; i < lenMetaActionQueue.Count; i++)
            {
                // This returns the form of the first queued action that has a form and isn't in
                // the ignore list. Returns Form.NULL if nothing qualifies or the queue is empty.
                Form enForm = GetFormOfMetaAction(lenMetaActionQueue[i]);

                if (enForm != Form.NULL && !lenReject.Contains(enForm))
                {
                    return enForm;
                }
            }

            return Form.NULL;
        }
        public Form GetFormOfMetaAction(Action en)
        {
            // The bounds are exclusive, so the boundary actions themselves (Small_ToGiant,
            // Big_ReadyForBig, Big_ToGiant, Giant_ToSmall, Giant_LavaDung and the like) map to
            // Form.NULL and are passed over by GetFormOfNextRelevantMetaAction.
            if ((int)en > (int)Action.Small_ToGiant && (int)en < (int)Action.Big_ReadyForBig)
            {
                return Form.Small;
            }
            if ((int)en > (int)Action.Big_ToGiant && (int)en < (int)Action.Giant_ReadyForSpecialMove)
            {
                return Form.Big;
            }
            if ((int)en > (int)Action.Giant_ToSmall && (int)en < (int)Action.Giant_LavaDung)
            {
                return Form.Giant;
            }
            return Form.NULL;
        }

        public bool ActionIsInAir(Action en)
        {
            // This is a single ordinal span from Small_Leaping up to but not including
            // Giant_ReadyForSpecialMove, so it only holds if every airborne action sits in that
            // span in the Action declaration.
            return (int)en >= (int)Action.Small_Leaping && (int)en < (int)Action.Giant_ReadyForSpecialMove;
        }
    }
}
