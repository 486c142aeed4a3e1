/*
 * A rock that falls into place from above, becomes a solid obstacle on landing, and breaks a few
 * updates after being hit by the laser attack. Setup builds a separate falling sprite lifted 240
 * pixels and keeps colliders off. Update lowers that sprite with ghost trails and, at update 36,
 * hides it, turns colliders on and fires a small explosion. A matching hit starts a countdown
 * whose end both sends instruction 0 and calls Paj, so peers break the rock too.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class LaserBlockingRock : DynamicEnvironment
    {
        public StaticRenderComponent rcFallingRock;
        public bool bRockForm = false;
        int iCounter = 0;
        int iDestroyIn = 0;


        /// <summary>
        /// Only attacks with the handle SolemLaser count, and each such hit restarts the 5-update
        /// countdown that Update runs down.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xAtPhase.xStats.sAttackHandle == "SolemLaser")
            {
                iDestroyIn = 5;
            }
        }


        public override void Setup()
        {
            base.Setup();
            // Colliders stay off while the rock is still falling; Update turns them back on once
            // it lands.
            xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

            if (enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_Desert_LaserBlockingRock_Large)
            {
                rcFallingRock = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Ruin/Block Rock/Big/Falling"), xTransform);
            }
            else if (enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_Desert_LaserBlockingRock_Medium)
            {
                rcFallingRock = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Ruin/Block Rock/Mid/Falling"), xTransform);
            }
            else
            {
                rcFallingRock = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Ruin/Block Rock/Small/Falling"), xTransform);
            }
            
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcFallingRock);

            // Starts 240 pixels up; Update adds 240/34 each update, so the offset reaches 0 after
            // 34 updates, two before the landing at 36.
            rcFallingRock.v2OffsetRenderPos.Y = -240;

            Program.game.xSoundSystem.PlayCue("FallingBlockingBoulder", xTransform.v2Pos);

            this.xCollisionComponent.xMovementCollider.ibitLayers = Utility.AddIntFlag(this.xCollisionComponent.xMovementCollider.ibitLayers, 15);

            enHitEffect = SortedAnimated.SortedAnimatedEffects.None;
        }


        public override void Update()
        {
            float fGhostSpeed = 240f / 34;
            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, rcFallingRock));
            rcFallingRock.v2OffsetRenderPos.Y += fGhostSpeed;

            iCounter++;
            // Runs once: bRockForm keeps the landing from repeating after iCounter passes 36.
            if (!bRockForm && iCounter >= 36)
            {
                rcFallingRock.fAlpha = 0f;
                CAS.Camera.SetShake(35);
                bRockForm = true;
                this.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

                Program.game._Spells_CreateArbitraryCircularExplosion(this.xTransform.v2Pos, 15f * xRenderComponent.fScale, 30, 30, this, 1, true);
            }

            if (iDestroyIn > 0)
            {
                iDestroyIn--;

                if (iDestroyIn == 0)
                {
                    float[] afSync = { 0 };
                    this.SendNetworkInstruction(afSync);
                    Paj();
                }
            }
        }

        /// <summary>
        /// Shared by the countdown and the network path, so both ends show the same break.
        /// </summary>
        public void Paj()
        {
            bToBeDestroyed = true;

            Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.RockBreak3, RenderMaster.SubRenderLayer.Unregistered));
            Program.game.xSoundSystem.PlayCue("SolGemRockBreak", this.xTransform);
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                Paj();
            }
        }
    }
}
