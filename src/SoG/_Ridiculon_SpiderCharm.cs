/*
 * Keeps four tiny spider environment objects gathered around a player as a persistent charm. Init
 * reads the owning player's ID from the message and, if that player is present, stores its entity
 * and spawns the spiders; RefreshPersistent respawns them. Update flags the charm once the owner's
 * connection leaves the player table, does nothing while the owner is locked, and teleports any
 * spider that has strayed more than 200 units back beside the owner. Animation end, server
 * instruction 0 and Kill all flag the charm for destruction. OnDestroy then flags every spider and
 * sends instruction 0 to clients.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;


namespace SoG
{
    public class _Ridiculon_SpiderCharm : IRidiculonInstance
    {
        public int iExistTimer;
        private Vector2 v2OwnerPositionLastFrame = Vector2.Zero;
        public bool bDying;

        private List<AmbientTinySpider> lxSpiders = new List<AmbientTinySpider>();

        public _Ridiculon_SpiderCharm()
        {
            // Sends the owner ID, sends no per-frame network updates, and keeps the charm alive as
            // persistent.
            bSendOwnerID = true;
            bSendNetworkUpdates = false;
            bPersistent = true;
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // The ID is the first value in the message and is used as the key into dixPlayers. If
            // it is unknown, xSpellOwner stays null and Update returns at once.
            long playerID = msg.ReadInt64(); 
            if (Program.GetTheGame().dixPlayers.ContainsKey(playerID))
            {
                this.xSpellOwner = Program.GetTheGame().dixPlayers[playerID].xEntity;
                StartupAndRefresh();
            }
        }

        /// <summary>
        /// Every refresh calls StartupAndRefresh, which replaces the four spiders each time.
        /// </summary>
        public override void RefreshPersistent()
        {
            if (xSpellOwner == null) return;
            StartupAndRefresh();
        }
       

        public void StartupAndRefresh()
        {
            v2OwnerPositionLastFrame = xSpellOwner.xTransform.v2Pos;

            // Old spiders are flagged and the list cleared first, so repeated refreshes do not
            // pile up spiders.
            foreach (AmbientTinySpider xSpider in lxSpiders)
            {
                xSpider.bToBeDestroyed = true;
            }
            lxSpiders.Clear();

            // Spawn points form a plus shape 10 units from the owner. The measure offsets below
            // form a diagonal pattern of ±10 by ±5 instead. The indices 0–3 rely on these four
            // adds in this order.
            lxSpiders.Add((Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientTinySpider, v2OwnerPositionLastFrame + new Vector2(10, 0), 0.0f, 1) as AmbientTinySpider));
            lxSpiders.Add((Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientTinySpider, v2OwnerPositionLastFrame + new Vector2(-10, 0), 0.0f, 1) as AmbientTinySpider));
            lxSpiders.Add((Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientTinySpider, v2OwnerPositionLastFrame + new Vector2(0, 10), 0.0f, 1) as AmbientTinySpider));
            lxSpiders.Add((Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientTinySpider, v2OwnerPositionLastFrame + new Vector2(0, -10), 0.0f, 1) as AmbientTinySpider));

            lxSpiders[0].v2PlayerMeasureOffset = new Vector2(10, -5);
            lxSpiders[1].v2PlayerMeasureOffset = new Vector2(-10, -5);
            lxSpiders[2].v2PlayerMeasureOffset = new Vector2(10, 5);
            lxSpiders[3].v2PlayerMeasureOffset = new Vector2(-10, 5);

            // Each spider copies the owner's current collider layers and re-sorts by height. It is
            // also given every spider in the list, itself included, so four spiders make sixteen
            // AddSpider calls.
            for (int a = 0; a < lxSpiders.Count; a++)
            {
                lxSpiders[a].xOwnerView = (this.xSpellOwner as PlayerEntity).Owner; //To hand over connectionID
                lxSpiders[a].xCollisionComponent.xMovementCollider.ibitLayers = (this.xSpellOwner as PlayerEntity).xCollisionComponent.ibitCurrentColliderLayer;
                lxSpiders[a].xRenderComponent.bReSortHeight = true;
                foreach (AmbientTinySpider xSpider in lxSpiders)
                {
                    lxSpiders[a].AddSpider(xSpider);
                }
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0.0f) //Animation End
            {
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Instruction 0 matches what OnDestroy sends. Any other ID is ignored.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Clients run the same logic as the server.
        /// </summary>
        public override void ClientUpdate()
        {
            Update();
        }

        public void Kill()
        {
            bToBeDestroyed = true;
        }

        public override void Update()
        {
            if (this.xSpellOwner != null)
            {
                // The owner is looked up by connection identifier. The rest of Update still runs
                // on the frame the charm is flagged.
                if (!Program.game.dixPlayers.ContainsKey((this.xSpellOwner as PlayerEntity).Owner.iConnectionIdentifier))
                {
                    this.bToBeDestroyed = true;
                }
            }
            else
            {
                return;
            }


            if ((this.xSpellOwner as PlayerEntity).bInLockedState)
            {
                return;
            }

            v2OwnerPositionLastFrame = xSpellOwner.xTransform.v2Pos;


            foreach (AmbientTinySpider xSpider in lxSpiders)
            {
                // Spiders beyond 200 units are placed back near the owner, offset by 5 times a
                // random direction, with both local and server positions set.
                if (Vector2.Distance(xSpider.xTransform.v2Pos, xSpellOwner.xTransform.v2Pos) > 200)
                {
                    xSpider.xTransform.SetBoth(xSpellOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5);
                }
            }
        }

        public override void UpdatePosition()
        {
            this.xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Hits do nothing for this charm.
            return; 
        }

        public override void OnDestroy()
        {
            foreach (AmbientTinySpider xSpider in lxSpiders)
            {
                xSpider.bToBeDestroyed = true;
            }
            // Tells clients to remove their copy before the base cleanup runs.
            this.SendClientInstruction(0);
            base.OnDestroy();
        }
    }
}
