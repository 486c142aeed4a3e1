/*
 * Persistent network spell instance that surrounds its owning player with a flock of following
 * butterflies. Init reads the owner's id and spawns the flock when that player is known;
 * RefreshPersistent respawns it. Each spawn destroys the previous butterflies, makes a pink leader
 * and eight followers that all follow the player, and puts the followers in the leader's flock.
 * Server instructions 0 and 1 destroy the instance or teleport it and its butterflies to the
 * owner, and OnDestroy sends instruction 0 itself.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;
using SoG;

namespace SoG
{
    public class _Ridiculon_ButterflySwarmInstance : IRidiculonInstance
    {
        public int iExistTimer;
        public bool bDying;
        public Vector2 v2Direction = Vector2.Zero;

        private float fMaximumAllowedLocalDistance = 10;
        public float fVelocity = 3;

        public List<DynamicEnvironment> lxButterflies = new List<DynamicEnvironment>();

        public _Ridiculon_ButterflySwarmInstance()
        {
            bSendOwnerID = true;
            bSendNetworkUpdates = false;
            bPersistent = true;
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // An unknown id leaves xSpellOwner null, so no butterflies spawn here and
            // RefreshPersistent later does nothing.
            long luiID = msg.ReadInt64();
            if (Program.GetTheGame().dixPlayers.ContainsKey(luiID))
            {
                xSpellOwner = Program.GetTheGame().dixPlayers[luiID].xEntity;
                SpawnDemButters();
            }
        }

        public override void RefreshPersistent()
        {
            if (xSpellOwner != null)
            {
                SpawnDemButters();
            }
        }

        public void SpawnDemButters()
        {
            // Marking and clearing the old butterflies first keeps repeated refreshes from
            // stacking extra flocks.
            foreach (DynamicEnvironment xDyn in lxButterflies)
            {
                xDyn.bToBeDestroyed = true;
            }
            lxButterflies.Clear();
            {
                AmbientFollowButterfly xKing = (Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowButterfly_Pink, xSpellOwner.xTransform.v2Pos, 0f, 1)) as AmbientFollowButterfly;
                // The owner must be a PlayerEntity, since its render component is the follow
                // target for the leader and every follower.
                xKing.Follow(((PlayerEntity)xSpellOwner).xRenderComponent, 8f);
                lxButterflies.Add(xKing);

                AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowButterfly_Green, xKing);
                AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowButterfly_Yellow, xKing);
                AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowButterfly_White, xKing);
                AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowButterfly_Purple, xKing);
                AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowButterfly_Blue, xKing);
                AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowButterfly_Yellow, xKing);
                AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowButterfly_White, xKing);
                // After this the list holds nine butterflies: the leader first, then the eight
                // followers in order.
                AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowButterfly_Purple, xKing);
            }
        }

        public void AddButter(DynamicEnvironmentCodex.ObjectTypes en, AmbientFollowButterfly xLeader)
        {
            AmbientFollowButterfly xABFollow = (Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(en, xSpellOwner.xTransform.v2Pos, 0f, 1)) as AmbientFollowButterfly;
            xABFollow.Follow(((PlayerEntity)xSpellOwner).xRenderComponent, 8f);
            // Each follower tracks the player directly and is also put in the leader's flock.
            xLeader.AddToFlock(xABFollow);
            lxButterflies.Add(xABFollow);
        }

        public void TeleportToOwner()
        {
            // Instruction 1 makes clients run the same teleport through InstructionsFromServer.
            SendClientInstruction(1);
            xTransform.SetBoth(xSpellOwner.xTransform.v2Pos);
            foreach (AmbientFollowButterfly a in lxButterflies)
            {
                a.xTransform.v2Pos = xSpellOwner.xTransform.v2Pos;
            }
        }

        /// <summary>
        /// An animation event whose first alterable value is 0 ends the swarm.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0.0f)
            {
                bToBeDestroyed = true;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                bToBeDestroyed = true;
            }
            if (byInstructionID == 1)
            {
                TeleportToOwner();
            }
        }

        public override void ClientUpdate()
        {
            if (xSpellOwner != null)
            {
                // Copying the owner's alpha makes the swarm fade in and out with the player.
                xRenderComponent.fAlpha = ((PlayerEntity)xSpellOwner).xRenderComponent.fAlpha;
            }
        }

        public void Kill()
        {
            bToBeDestroyed = true;
        }

        public override void Update()
        {
            // Ends the swarm when the owner's connection id is no longer in dixPlayers.
            if (xSpellOwner != null && !Program.game.dixPlayers.ContainsKey(((PlayerEntity)xSpellOwner).Owner.iConnectionIdentifier))
            {
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            v2Direction = Vector2.Normalize(xTransform.v2ServerPos - xTransform.v2Pos);
            // Moves toward the server position only while they differ and no smooth push is
            // active.
            if (xTransform.v2ServerPos != xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero)
            {
                float fDistance = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);
                // With velocity 3: within 3.15 it snaps, under 10 it steps 3, over 400 it snaps,
                // and between 10 and 400 it steps 3.75, so at distance 50 it closes 3.75 per
                // update.
                if (fDistance <= fVelocity * 1.05f)
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else if (fDistance < fMaximumAllowedLocalDistance)
                {
                    xTransform.v2Pos += v2Direction * fVelocity;
                }
                else if (fDistance > 400)
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else
                {
                    xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
                }
            }
            // The push is applied every update, whether or not the instance moved toward the
            // server position.
            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        public override void OnDestroy()
        {
            // Clients are told to destroy their copy before the butterflies are marked.
            SendClientInstruction(0);
            base.OnDestroy();
            foreach (DynamicEnvironment xDyn in lxButterflies)
            {
                xDyn.bToBeDestroyed = true;
            }
        }
    }
}
