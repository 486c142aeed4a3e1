/*
 * Keeps a fae NPC following a player for as long as that player stays connected. Init reads the
 * player's connection id from the message and, if the player is known, sets the owner and resets
 * the timer through StartupAndRefresh, which RefreshPersistent also calls. On tick 60, a
 * non-client role takes an id from NPC.iIDPool and spawns the fae 20 units from the player;
 * afterwards, the spawn data is resent as instruction 1 every 60 ticks. Clients spawn the fae
 * through instruction 1 and tear it down through instruction 0, which is sent when the player
 * leaves dixPlayers and again in OnDestroy.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _Ridiculon_FaeCharm : IRidiculonInstance
    {
        public int iExistTimer;

        public bool bDying;
        
        public PlayerEntity xPlayer;

        public NPC xNPC;

        public bool bFaeSpawned;

        public int iPlayersLastFrame = 1;

        /// <summary>
        /// The charm is persistent, sends its owner id and sends no regular network updates.
        /// </summary>
        public _Ridiculon_FaeCharm()
        {
            bSendOwnerID = true;
            bSendNetworkUpdates = false;
            bPersistent = true;
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // When the connection id has no player, nothing is set up and xSpellOwner stays unset,
            // so Update only advances the timer.
            Int64 iPlayerConnectionID = msg.ReadInt64();
            if (Program.GetTheGame().dixPlayers.ContainsKey(iPlayerConnectionID))
            {
                xSpellOwner = Program.GetTheGame().dixPlayers[iPlayerConnectionID].xEntity;
                xPlayer = xSpellOwner as PlayerEntity;

                StartupAndRefresh();
            }
        }

        public override void RefreshPersistent()
        {
            StartupAndRefresh();
        }

        public void StartupAndRefresh()
        {
            // In a one-player game the timer starts at 55, so the fae appears 5 ticks later
            // instead of 60.
            iExistTimer = 0;
            if (CAS.NumberOfPlayers == 1)
            {
                iExistTimer = 55;
            }
        }

        public void SpawnFae(ushort iID, Vector2 v2Pos)
        {
            if (bToBeDestroyed)
            {
                return;
            }

            bFaeSpawned = true;
            NPC xFae = Program.game._EntityMaster_AddNPC(iID, NPCCodex.NPCTypes.Fae_TrinketFae, v2Pos);
            Behaviours.NPC_FollowFae xFaeBehaviour = new Behaviours.NPC_FollowFae(xFae);
            xFae.xBehaviour = xFaeBehaviour;
            xFae.bInstantiateInNetwork = false;

            // The fae follows the player's Owner.
            xFaeBehaviour.xFollowView = xPlayer.Owner;

            // With all colliders off and interaction disabled, the fae cannot collide or be
            // interacted with.
            xFae.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            xFae.bIsInteractable = false;

            // A first spawn fades in from white; a later spawn, which replaces an existing xNPC,
            // uses a plain alpha fade.
            if (xNPC == null)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xFae.xRenderComponent, 15), true);
            }
            else
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xFae.xRenderComponent, 15, 1.0f, 0), true);
            }

            xNPC = xFae;
            // The server broadcasts the id and position as instruction 1.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(1, xFae.iID, v2Pos.X, v2Pos.Y);
            }
        }

        public void DestroyFae()
        {
            if (xNPC != null)
            {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xNPC.xTransform.v2Pos, xNPC.xRenderComponent));
                xNPC.bToBeDestroyed = true;

                // On clients, the NPC is also removed from dixNPCList, but only when the entry
                // under its id is this same object, so another NPC holding that id is left alone.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    if (Program.game.dixNPCList.ContainsKey(xNPC.iID) && Program.game.dixNPCList[xNPC.iID] == xNPC)
                    {
                        Program.game._EntityMaster_DestroyNPC(xNPC.iID);
                    }
                }
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // An animation event whose first value is 0 ends the charm.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                bToBeDestroyed = true;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                bToBeDestroyed = true;
                DestroyFae();
            }
            else if (byInstructionID == 1 && afParams.Length == 3)
            {
                // Instruction 1 needs exactly three values: id, X and Y. It is ignored when a fae
                // already exists and the id is already in the NPC list, so the periodic resend
                // does not spawn duplicates.
                ushort iID = (ushort)afParams[0];
                bool bApplyFromServer = (xNPC != null && Program.game.dixNPCList.ContainsKey(iID));
                if (bApplyFromServer)
                {
                    return;
                }
                SpawnFae(iID, new Vector2(afParams[1], afParams[2]));
            }
        }

        public override void ClientUpdate()
        {
            if (xSpellOwner != null)
            {
                // Clients mirror the owner's alpha, so the charm fades with the player.
                xRenderComponent.fAlpha = (xSpellOwner as PlayerEntity).xRenderComponent.fAlpha;
            }
        }

        public void Kill()
        {
            bToBeDestroyed = true;
        }

        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }

            iExistTimer++;

            if (xSpellOwner != null)
            {
                // Spawning happens only on the exact tick 60; after that, the branch below handles
                // resends.
                if (iExistTimer == 60)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        ushort iID = NPC.iIDPool;
                        NPC.iIDPool++;

                        SpawnFae(iID, xPlayer.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 20.0f);
                    }
                }
                else if (iExistTimer > 60)
                {
                    if (xNPC != null)
                    {
                        if (iExistTimer % 60 == 0)
                        {
                            // Resend spawn data in case of desync
                            SendClientInstruction(1, xNPC.iID, xNPC.xTransform.v2Pos.X, xNPC.xTransform.v2Pos.Y);

                            // Raises the id pool past the fae's id so later NPCs do not take it.
                            if (NPC.iIDPool < xNPC.iID + 1)
                            {
                                NPC.iIDPool = (ushort)(xNPC.iID + 1);
                            }
                        }
                    }
                }
                
                // Losing the owner's connection ends the charm and sends instruction 0 to clients.
                if (!Program.game.dixPlayers.ContainsKey((xSpellOwner as PlayerEntity).Owner.iConnectionIdentifier))
                {
                    bToBeDestroyed = true;
                    SendClientInstruction(0);
                }
            }
        }

        public override void UpdatePosition()
        {
            xTransform.DoPush(1.0f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) { }

        /// <summary>
        /// Removes the fae and sends instruction 0, whichever route led to destruction.
        /// </summary>
        public override void OnDestroy()
        {
            DestroyFae();
            SendClientInstruction(0);
            base.OnDestroy();
        }
    }
}
