/*
 * Keeps a persistent charm attached to one player that, after a delay, spawns a follower NPC
 * trailing that player. The host spawns it at 60 frames, then resends its id and position every 60
 * frames as instruction 1 so clients create it if they lack it. Instruction 0 tears it down on
 * clients. The charm ends when its owner leaves the player list or when it is destroyed, removing
 * the follower with a ghost image.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _Ridiculon_CardCharm : IRidiculonInstance
    {
        public int iExistTimer = 0;

        public bool bDying = false;

        public PlayerEntity xPlayer = null;

        public NPC xNPC = null;

        public bool bCardSpawned = false;

        public int iPlayersLastFrame = 1;

        public _Ridiculon_CardCharm()
        {
            bSendOwnerID = true;
            bSendNetworkUpdates = false;
            bPersistent = true;
        }

        /// <summary>
        /// Reads the owner's connection id; if no such player exists, xSpellOwner stays null and
        /// Update does nothing beyond counting.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            long iConnID = msg.ReadInt64();

            if (Program.GetTheGame().dixPlayers.ContainsKey(iConnID))
            {
                xSpellOwner = Program.GetTheGame().dixPlayers[iConnID].xEntity;
                xPlayer = xSpellOwner as PlayerEntity;
                StartupAndRefresh();
            }
        }

        public override void RefreshPersistent()
        {
            StartupAndRefresh();
        }

        /// <summary>
        /// Multiplayer starts the timer at 0; single player starts it at 55, so the spawn at 60
        /// comes after 5 updates instead of 60.
        /// </summary>
        public void StartupAndRefresh()
        {
            iExistTimer = 0;

            if (CAS.NumberOfPlayers == 1)
                iExistTimer = 55;
        }

        /// <summary>
        /// Skipped once the charm is marked for destruction. The first spawn fades in from white; a
        /// respawn with an NPC already held uses a plain fade. The follower has no collision, no
        /// interaction and no network instantiation of its own.
        /// </summary>
        public void SpawnFae(ushort iID, Vector2 v2Pos)
        {
            if (bToBeDestroyed)
                return;

            bCardSpawned = true;

            NPC xFae = Program.game._EntityMaster_AddNPC(iID, NPCCodex.NPCTypes.Misc_FollowCard, v2Pos);

            var xBehaviour = new Behaviours.NPC_FollowFae(xFae);
            xFae.xBehaviour = xBehaviour;
            xFae.bInstantiateInNetwork = false;

            xBehaviour.xFollowView = xPlayer.Owner;

            xFae.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            xFae.bIsInteractable = false;

            xBehaviour.fMaxVelocityAtDistance = 70;
            xBehaviour.fDistanceAtMove = 9;

            if (xNPC == null)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xFae.xRenderComponent, 15), true);
            }
            else
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xFae.xRenderComponent, 15), true);

            xNPC = xFae;

            //Pull out NPC and send to client.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendClientInstruction(1, xFae.iID, v2Pos.X, v2Pos.Y);
        }

        public void DestroyFae()
        {
            if (xNPC != null)
            {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xNPC.xTransform.v2Pos, xNPC.xRenderComponent));
                xNPC.bToBeDestroyed = true;

                // On a client the NPC is also removed from the list right away, but only when the
                // listed entry for that id is this same NPC.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && Program.game.dixNPCList.ContainsKey(xNPC.iID) &&
                    Program.game.dixNPCList[xNPC.iID] == xNPC)
                    Program.game._EntityMaster_DestroyNPC(xNPC.iID);
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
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
            else if (byInstructionID == 1)
            {
                // Needs exactly id, x and y. A spawn is skipped when an NPC is held and that id is
                // already listed, so periodic resends do nothing on clients that have it.
                if (afParams.Length == 3)
                {
                    ushort iID = (ushort)afParams[0];

                    if (xNPC == null || !Program.game.dixNPCList.ContainsKey(iID))
                        SpawnFae(iID, new Vector2(afParams[1], afParams[2]));
                }
            }
        }

        public override void ClientUpdate()
        {
            // Mirrors the owner's transparency onto the charm each client frame.
            if (xSpellOwner != null)
            xRenderComponent.fAlpha = (xSpellOwner as PlayerEntity).xRenderComponent.fAlpha;
        }

        public void Kill()
        {
            bToBeDestroyed = true;
        }

        public override void Update()
        {
            if (bToBeDestroyed)
                return;

            iExistTimer++;

            if (xSpellOwner != null)
            {
                if (iExistTimer == 60)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        ushort id = NPC.iIDPool++; //It SHOULD be free, barring no huge lags in instantiation.
                        SpawnFae(id, xPlayer.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 20);
                    }
                }
                else if (iExistTimer > 60)
                {
                    // Resends at 120, 180 and so on. It then moves the id pool past the follower's
                    // id: with id 40 and pool 35, the pool becomes 41, so later ids avoid it.
                    if (xNPC != null && iExistTimer % 60 == 0)
                    {
                            SendClientInstruction(1, xNPC.iID, xNPC.xTransform.v2Pos.X, xNPC.xTransform.v2Pos.Y);
                            if (NPC.iIDPool < xNPC.iID + 1)
                            NPC.iIDPool = (ushort)(xNPC.iID + 1);

                    }
                }

                //Handle the dying
                if (!Program.game.dixPlayers.ContainsKey(
                    (xSpellOwner as PlayerEntity).Owner.iConnectionIdentifier))
                {
                    // The owner's connection is gone, so the charm ends here and tells clients to
                    // end theirs.
                    bToBeDestroyed = true;
                    SendClientInstruction(0);
                }
            }
        }

        public override void UpdatePosition()
        {
            xTransform.DoPush();
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        /// <summary>
        /// Removes the follower and sends instruction 0 before the base teardown runs.
        /// </summary>
        public override void OnDestroy()
        {
            DestroyFae();
            SendClientInstruction(0);
            base.OnDestroy();
        }
    }
}
