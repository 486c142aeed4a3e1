/*
 * A persistent charm tied to one player that scatters snowflake effects around that player. Init
 * resolves the owner from a 64-bit player ID in the message, and RefreshPersistent re-seeds the
 * last known owner position. Each Update turns the owner's movement since the last frame into
 * extra timer steps, so moving spawns flakes more often. The charm is destroyed when the owner's
 * connection leaves dixPlayers, on animation value 0, on server instruction 0, or by Kill, and
 * OnDestroy sends instruction 0.
 */
using System;
using System.Linq;

namespace SoG
{
    public class _Ridiculon_SnowCharm : IRidiculonInstance
    {
        Microsoft.Xna.Framework.Vector2 v2OwnerPositionLastFrame = Microsoft.Xna.Framework.Vector2.Zero;
        public int iExistTimer = 0;
        public bool bDying = false;
        public _Ridiculon_SnowCharm()
            : base()
        {
            bSendOwnerID = true;
            //Without this line the server will flood clients (all) with synchronization packets; no reason to do that since all clients know our own behaviour already.
            bSendNetworkUpdates = false;
            bPersistent = true;//this causes "RefreshPersistent" to get called on the Client, whenever we add a client to our gameworld
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // If no player has this ID, xSpellOwner stays null and every Update returns early.
            long lID = msg.ReadInt64();
            if (Program.GetTheGame().dixPlayers.ContainsKey(lID) == true)
            {
                xSpellOwner = Program.GetTheGame().dixPlayers[lID].xEntity;
                StartupAndRefresh();
            }
        }

        public override void RefreshPersistent()
        {
            if (xSpellOwner == null) return;
            StartupAndRefresh();
        }

        public void StartupAndRefresh()
        {
            // Re-seeding avoids measuring the first distance from a stale position or from zero.
            v2OwnerPositionLastFrame = xSpellOwner.xTransform.v2Pos;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // A first alterable value of 0 in the animation event ends the charm.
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
            }
        }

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
            if (xSpellOwner != null)
            {
                // When the owner's connection is gone, the charm is marked for destruction, but
                // the rest of this frame still runs.
                if (Program.game.dixPlayers.ContainsKey((xSpellOwner as PlayerEntity).Owner.iConnectionIdentifier) == false)
                {
                    bToBeDestroyed = true;
                }
            }
            else
            {
                return;
            }
            // While the owner is locked, the timer does not advance and no flakes spawn.
            if ((xSpellOwner as PlayerEntity).bInLockedState == true) return;

            float fDist = Microsoft.Xna.Framework.Vector2.Distance(v2OwnerPositionLastFrame, xSpellOwner.xTransform.v2Pos);
            v2OwnerPositionLastFrame = xSpellOwner.xTransform.v2Pos;

            // Steps per frame are 1 + min(distance / 0.5, 5), truncated. Standing still gives 1,
            // so flakes appear every 35 frames. Moving 1.2 gives 3 steps, and moving 4 or more
            // gives 6, or about every 6 frames.
            int iMoreParticles = 1;
            if (fDist > 0.0f)
            {
                iMoreParticles += (int)Math.Min((fDist / 0.5f), 5);
            }

            for (int i = 0; i < iMoreParticles; ++i)
            {
                iExistTimer++;

                int iEvery = 35;
                if (iExistTimer % iEvery == 0)
                {
                    // The first effect is an animated flake within -15..14 units horizontally of
                    // the owner, drawn 4 above the owner's height at 70% white.
                    Microsoft.Xna.Framework.Vector2 v2SFPos = new Microsoft.Xna.Framework.Vector2(-15 + CAS.RandomInVisual.Next(30), 0f) + xSpellOwner.xTransform.v2Pos;
                    IEffect xNew = Program.game._EffectMaster_AddEffect(new _Effect_SnowFlakeAnimated(v2SFPos, (CAS.RandomInVisual.Next(2) == 0) ? SortedAnimated.SortedAnimatedEffects._Effects_SnowFlakeAnimated_Large : SortedAnimated.SortedAnimatedEffects._Effects_SnowFlakeAnimated_Small, -40f, 0.3f, 140, 0.4f, 30));
                    xNew.xRenderComponent.fVirtualHeight = (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight + 4.0f;
                    xNew.xRenderComponent.cColor = Microsoft.Xna.Framework.Color.White * 0.7f;
                    // The second effect is a small blue or white flake within 3 units of the owner
                    // on the shadow layer, at the owner's height.
                    v2SFPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 3f + xSpellOwner.xTransform.v2Pos;
                    SortedAnimated.SortedAnimatedEffects enFlakeType = SortedAnimated.SortedAnimatedEffects.Flakes_Blue_Small;
                    if (CAS.RandomInVisual.Next(2) == 0)
                    {
                        enFlakeType = SortedAnimated.SortedAnimatedEffects.Flakes_White_Small;
                    }
                    xNew = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2SFPos, enFlakeType, RenderMaster.SubRenderLayer.ShadowLayer, Level.WorldRegion.NotLoaded));
                    xNew.xRenderComponent.fVirtualHeight = (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight;
                }
            }
        }

        public override void UpdatePosition()
        {
            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        public override void OnDestroy()
        {
            // Instruction 0 is the ID that InstructionsFromServer treats as destroy.
            SendClientInstruction(0);
            base.OnDestroy();
        }
    }
}
