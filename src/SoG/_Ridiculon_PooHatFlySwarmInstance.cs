/*
 * Keeps a swarm of four fly objects hovering around a player: one leader, plus three that join the
 * leader's flock. Init reads the owner's id from a network message and spawns the swarm only if
 * that player is known. RefreshPersistent respawns the swarm after flagging the previous flies.
 * Server instruction 0 destroys the instance and instruction 1 teleports it and its flies to the
 * owner, matching what OnDestroy and TeleportToOwner send. Update ends the instance once the
 * owner's connection leaves the player table, and UpdatePosition eases the local position toward
 * the server position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _Ridiculon_PooHatFlySwarmInstance : IRidiculonInstance
    {
        public int iExistTimer;
        public bool bDying;
        public Vector2 v2Direction = Vector2.Zero;
        /// <summary>
        /// Below this distance, UpdatePosition moves at normal speed. Between this distance and
        /// 400, it moves 25% faster.
        /// </summary>
        float fMaximumAllowedLocalDistance = 10f;
        public float fVelocity = 3f;

        public List<DynamicEnvironment> lxButterflies = new List<DynamicEnvironment>();

        public _Ridiculon_PooHatFlySwarmInstance()
        {
            this.bSendOwnerID = true;
            this.bSendNetworkUpdates = false;
            this.bPersistent = true;
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // The owner id must be the first value in the message. If no player has that id,
            // xSpellOwner is not assigned here and no flies spawn.
            long iOwnerID = msg.ReadInt64();//--Owner ID we be said
            if (Program.GetTheGame().dixPlayers.ContainsKey(iOwnerID))
            {
                this.xSpellOwner = Program.GetTheGame().dixPlayers[iOwnerID].xEntity;
                SpawnDemButters();//--Go!
            }
        }
        public override void RefreshPersistent()
        {
            if (this.xSpellOwner != null)
                SpawnDemButters();//--Just go again, do eet! (Honestly a little wasteful but who cares?)
        }

        public void SpawnDemButters()
        {
            // The old flies are only flagged for destruction before the list is cleared, so
            // repeated refreshes do not leave untracked flies behind.
            foreach (DynamicEnvironment xBefoe in lxButterflies)
            {
                xBefoe.bToBeDestroyed = true;
            }
            this.lxButterflies.Clear();

            // The owner is expected to be a PlayerEntity, and the spawned type an
            // AmbientFollowButterfly. Each fly starts at the owner's position and follows the
            // owner's render component.
            AmbientFollowButterfly xLeader = Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_PooHatFly, this.xSpellOwner.xTransform.v2Pos, 0f, 1) as AmbientFollowButterfly;
            xLeader.Follow((this.xSpellOwner as PlayerEntity).xRenderComponent, 8f);//--Hovaaaaaa
            this.lxButterflies.Add(xLeader);


            this.AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_PooHatFly, xLeader); 
            this.AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_PooHatFly, xLeader); 
            this.AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_PooHatFly, xLeader); 
            //--And three friends
        }
        public void AddButter(DynamicEnvironmentCodex.ObjectTypes en, AmbientFollowButterfly xLeader)
        {
            AmbientFollowButterfly xBfl = Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(en, this.xSpellOwner.xTransform.v2Pos, 0f, 1) as AmbientFollowButterfly;
            xBfl.Follow((this.xSpellOwner as PlayerEntity).xRenderComponent, 8f);//--Hovaaaaaa
            // Followers join the leader's flock and are also tracked in this list, so
            // TeleportToOwner and OnDestroy reach every fly.
            xLeader.AddToFlock(xBfl);
            this.lxButterflies.Add(xBfl);
        }

        public void TeleportToOwner()
        {
            // Instruction 1 makes the receiving side run this same method, so each side moves the
            // instance and its flies onto the owner.
            this.SendClientInstruction(1);
            this.xTransform.SetBoth(this.xSpellOwner.xTransform.v2Pos);

            foreach (AmbientFollowButterfly xButt in this.lxButterflies)
            {
                xButt.xTransform.v2Pos = this.xSpellOwner.xTransform.v2Pos;
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // An animation event whose first alterable value is 0 ends the instance.
            if (xIns.xEvent.afAlterableValues[0] == 0)//--Completed!
            {
                this.bToBeDestroyed = true;
            }
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.bToBeDestroyed = true;
            }
            if (byInstructionID == 1)
            {
                this.TeleportToOwner();
            }
        }

        public override void ClientUpdate()
        {
            if (this.xSpellOwner != null)
            {
                // The instance's alpha copies the owner's each client update, so it fades in and
                // out with the player.
                xRenderComponent.fAlpha = (this.xSpellOwner as PlayerEntity).xRenderComponent.fAlpha;
            }
        }
        public void Kill()
        {
            this.bToBeDestroyed = true;
        }

        public override void Update()
        {
            //--Kill on owner disconnect
            if (this.xSpellOwner != null && !Program.game.dixPlayers.ContainsKey((this.xSpellOwner as PlayerEntity).Owner.iConnectionIdentifier))
            {
                this.bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            this.v2Direction = Vector2.Normalize(xTransform.v2ServerPos - xTransform.v2Pos);
            // Position correction is skipped while a smooth push is active, and the push below
            // moves the instance instead.
            if (this.xTransform.v2ServerPos != this.xTransform.v2Pos && this.xTransform.v2SmoothPush == Vector2.Zero)
            {
                float fDistance = Vector2.Distance(this.xTransform.v2ServerPos, this.xTransform.v2Pos);
                // With fVelocity 3, a gap of 3.15 or less snaps to the server position. A gap
                // under 10 moves 3 per update, and a gap over 400 snaps. Anything from 10 to 400
                // moves 3.75 per update.
                if (fDistance <= fVelocity * 1.05f)
                {
                    this.xTransform.v2Pos = this.xTransform.v2ServerPos;
                }
                else if (fDistance < this.fMaximumAllowedLocalDistance)
                {
                    this.xTransform.v2Pos += this.v2Direction * fVelocity;
                }
                else if (fDistance > 400)
                {
                    this.xTransform.v2Pos = this.xTransform.v2ServerPos;//--It's lagged waaay behind...
                }
                else
                {
                    this.xTransform.v2Pos += this.v2Direction * fVelocity * 1.25f; //--No other choice, need to speed to keep pace
                }
            }
            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) { }

        public override void OnDestroy()
        {
            // Instruction 0 tells receivers to destroy their copy. The flies are flagged here as
            // well, because they are separate objects that would otherwise outlive the instance.
            this.SendClientInstruction(0);
            base.OnDestroy();
            foreach (DynamicEnvironment de in this.lxButterflies)
            {
                de.bToBeDestroyed = true;
            }
        }
    }
}
