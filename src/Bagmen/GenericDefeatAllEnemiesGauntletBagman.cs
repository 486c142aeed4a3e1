/*
 * Runs a gated fight that ends when every listed enemy is gone. While active, a non-client prunes
 * enemies that are defeated, at zero HP or outside recFightBounds. When none remain, it sends
 * Finish_Messenger, unregisters the blocking colliders, opens the gates, runs the completion
 * delegate and optional flag, and goes inactive. Clients never count enemies. They send one sync
 * request and take the same gate opening from Finish_Messenger. An inactive, unfinished gauntlet
 * with a trigger rectangle starts, and closes its gates, when any player stands inside it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class GenericDefeatAllEnemiesGauntletBagman : Bagman
    {
        public delegate void OnCompletion();

        /// <summary>
        /// bActive starts true, so the fight runs at once unless the caller clears it.
        /// bClientSynced limits a client to a single sync request. bFinished blocks reactivation by
        /// the trigger rectangle.
        /// </summary>
        public bool bActive = true, bClientSynced = false, bFinished = false;
        public OnCompletion delOnCompletion = null;

        /// <summary>
        /// Rectangle.Empty means no trigger area, so a gauntlet made inactive stays inactive.
        /// </summary>
        public Rectangle recActivateIfAnyPlayerWithin = Rectangle.Empty;

        /// <summary>
        /// The lists are stored by reference. Update removes entries from lxEnemiesToDefeat, so the
        /// caller's list shrinks with it.
        /// </summary>
        public GenericDefeatAllEnemiesGauntletBagman(List<Enemy> lxEnemiesToDefeat, Rectangle recFightBounds, List<SortedAnimated> lxGateParts, ushort iAnimationOnGateOpen, List<Collider> lcolCollidersToAddOrRemove)
        {
            this.lxEnemiesToDefeat = lxEnemiesToDefeat;
            this.recFightBounds = recFightBounds;
            this.lxGateParts = lxGateParts;
            this.iAnimationOnGateOpen = iAnimationOnGateOpen;
            this.lcolCollidersToAddOrRemove = lcolCollidersToAddOrRemove;
        }

        public List<Enemy> lxEnemiesToDefeat;
        public Rectangle recFightBounds;
        public List<SortedAnimated> lxGateParts;
        public ushort iAnimationOnGateOpen;
        public List<Collider> lcolCollidersToAddOrRemove;
        public FlagCodex.FlagID enRunFlagOnCompletion;//If it's 'NotSet', nothing will be done.
        public ushort iAnimationOnGateClosing;

        public override void Update()
        {
            if (!bActive)
            {
                if (recActivateIfAnyPlayerWithin != Rectangle.Empty && !bFinished)
                {
                    bool bPlayerWithinRec = false;
                    // The loop does not stop at a match; any player inside is enough to set the
                    // flag.
                    foreach(var v in Program.game.dixPlayers.Values)
                    {
                        if (recActivateIfAnyPlayerWithin.Contains(Utility.Vector2ToPoint(v.xEntity.xTransform.v2Pos)))
                            bPlayerWithinRec = true;
                    }

                    if (bPlayerWithinRec)
                    {
                        bActive = true;
                        foreach (var v in lxGateParts)
                            ((AnimatedRenderComponent)v.xRenderComponent).SwitchAnimation(iAnimationOnGateClosing);
                    }
                }

                // Returning here means a client sends its sync request only after the gauntlet
                // becomes active.
                return;
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (!bClientSynced)
                {
                    // The other side replies only if it has already finished. bClientSynced is set
                    // anyway, so a client that asks too early does not ask again and waits for the
                    // finishing Finish_Messenger instead.
                    SendNetworkInstruction((byte)bagmanproxies.GenericDefeatAllEnemiesGauntletBagman.Instructions.Client_RequestSync);
                    bClientSynced = true;
                }

                return;
            }

            // The i-- after RemoveAt keeps the index on the element that slid into place. Example:
            // for [A, B, C] with B defeated at i = 1, B is removed, i becomes 0, then ++i checks C
            // at 1.
            for(int i = 0; i < lxEnemiesToDefeat.Count; ++i)
            {
                // An enemy that leaves recFightBounds is dropped just like a defeated one, so
                // pushing or luring enemies out of the area also completes the fight.
                if (lxEnemiesToDefeat[i].bDefeated || lxEnemiesToDefeat[i].xBaseStats.iHP <= 0 ||
                    !recFightBounds.Contains(new Point((int)lxEnemiesToDefeat[i].xTransform.v2Pos.X, (int)lxEnemiesToDefeat[i].xTransform.v2Pos.Y)))
                {
                    lxEnemiesToDefeat.RemoveAt(i--);
                }
            }

            // bActive is cleared at the end of this block, so completion runs once; bFinished then
            // stops the trigger rectangle from restarting it.
            if (lxEnemiesToDefeat.Count == 0)
            {
                bFinished = true;
                // The message is sent before the local gate opening; receivers run the same steps
                // in their Finish_Messenger handler.
                SendNetworkInstruction((byte)bagmanproxies.GenericDefeatAllEnemiesGauntletBagman.Instructions.Finish_Messenger);
                for (int i = 0; i < lcolCollidersToAddOrRemove.Count; ++i)
                    Program.game.xCollisionMaster.UnregisterCollider(lcolCollidersToAddOrRemove[i]);
                for (int i = 0; i < lxGateParts.Count; ++i)
                    ((AnimatedRenderComponent)lxGateParts[i].xRenderComponent).SwitchAnimation(iAnimationOnGateOpen);
                if (delOnCompletion != null)
                    delOnCompletion.Invoke();
                // Only this path raises the flag; the Finish_Messenger handler does not.
                if(enRunFlagOnCompletion != FlagCodex.FlagID.NotSet)
                    Program.game._Trigger_HandleTriggerEvent(enRunFlagOnCompletion);
                bActive = false;
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)bagmanproxies.GenericDefeatAllEnemiesGauntletBagman.Instructions.OnCompletion_Reset_BagmanLimboZone18Step4)
            {
                // Each OnCompletion_* instruction replaces any earlier delegate, so only the last
                // one chosen runs.
                delOnCompletion = delegate
                {
                    Program.game.xEntityMaster.dbyxBagmen[(byte)bagmen.BagmenID.LimboZone18_Sequence2Bagman].OnInstruction((byte)bagmanproxies.LimboZone18_Sequence2Bagman.Instructions.ResetToBeginning);
                };
            }
            else if(byInstructionID == (byte)bagmanproxies.GenericDefeatAllEnemiesGauntletBagman.Instructions.OnCompletion_Reset_BagmanLimboZone18Step5)
            {
                delOnCompletion = delegate
                {
                    Program.game.xEntityMaster.dbyxBagmen[(byte)bagmen.BagmenID.LimboZone18_Sequence2Bagman].OnInstruction((byte)bagmanproxies.LimboZone18_Sequence2Bagman.Instructions.ResetToStep5);
                };
            }
            else if(byInstructionID == (byte)bagmanproxies.GenericDefeatAllEnemiesGauntletBagman.Instructions.OnCompletion_AddFlagNothingVitalToLearn)
            {
                delOnCompletion = delegate
                {
                    Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._zneSG6_RuinedCityB_MiningBunkhouse_NothingVitalToLearn);
                };
            }
            else if(byInstructionID == (byte)bagmanproxies.GenericDefeatAllEnemiesGauntletBagman.Instructions.Finish_Messenger)
            {
                // This repeats the completion steps from Update except the flag trigger and the
                // re-send. It still runs delOnCompletion, so the receiving side needs the same
                // delegate set.
                for (int i = 0; i < lcolCollidersToAddOrRemove.Count; ++i)
                    Program.game.xCollisionMaster.UnregisterCollider(lcolCollidersToAddOrRemove[i]);
                for (int i = 0; i < lxGateParts.Count; ++i)
                    ((AnimatedRenderComponent)lxGateParts[i].xRenderComponent).SwitchAnimation(iAnimationOnGateOpen);
                bActive = false;
                bFinished = true;

                if (delOnCompletion != null)
                    delOnCompletion.Invoke();
            }
            else if (byInstructionID == (byte)bagmanproxies.GenericDefeatAllEnemiesGauntletBagman.Instructions.Client_RequestSync)
            {
                // An unfinished gauntlet sends nothing back; the client gets Finish_Messenger
                // later, when Update finishes.
                if(bFinished)
                    SendNetworkInstruction((byte)bagmanproxies.GenericDefeatAllEnemiesGauntletBagman.Instructions.Finish_Messenger);
            }
        }
    }
}
