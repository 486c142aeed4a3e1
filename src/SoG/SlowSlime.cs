/*
 * A slime puddle that lasts iDeath updates and fades out over its last 60. Every update it marks
 * each overlapping player as standing in green or red slime for visuals. Outside clients, and
 * while bActivated is set, it also applies a move-speed debuff that the red slime card weakens.
 * Setup chooses how the puddle is rendered and whether it is instantiated over the network.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class SlowSlime : DynamicEnvironment
    {
        /// <summary>
        /// Holds the game's own player dictionary rather than a copy, so players added later are
        /// also checked.
        /// </summary>
        private Dictionary<long, PlayerView> dixPlayers;
        /// <summary>
        /// The network role is read once, at construction.
        /// </summary>
        private bool bClient;
        /// <summary>
        /// Lifetime in updates. The fade starts 60 updates before it.
        /// </summary>
        public int iDeath = 1200;
        public int iCounter = 0;
        public bool bActivated = true; //Determines whether the environment actually slows the player down
        public float fMoveSpeedDebuff = 0.6f;
        public Collider colDebuffCollider;

        public SlowSlime()
        {
            dixPlayers = Program.GetTheGame().dixPlayers;
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                bClient = true;
            }
        }

        public override void Update()
        {
            iCounter++;
            if (iCounter > iDeath - 60)
            {
                if (xRenderComponent.fAlpha > 0f)
                {
                    // With iDeath 1200 and iCounter 1170, alpha becomes 1 - 30/60 = 0.5. Math.Min
                    // means the fade only ever lowers alpha.
                    xRenderComponent.fAlpha = Math.Min(xRenderComponent.fAlpha, 1f - ((float)(iCounter - (iDeath - 60f)) / 60f));
                }
                // Destruction happens before the player checks, so the final update applies no
                // slow.
                if (iCounter >= iDeath)
                {
                    bToBeDestroyed = true;
                    return;
                }
            }

            //Visually only handle the running in shit hogwash
            foreach (PlayerView xPlayer in dixPlayers.Values)
            {
                // The visual pass runs on every role, clients included.
                if (Program.GetTheGame().xCollisionMaster.TryCollision(colDebuffCollider, xPlayer.xEntity.xCollisionComponent.xMovementCollider))
                {
                    // The type ranges decide the colour. A type outside both ranges marks nothing.
                    if (enType >= DynamicEnvironmentCodex.ObjectTypes.GreenSlimeParticle_01 && enType <= DynamicEnvironmentCodex.ObjectTypes.PapaRainOfDoom_Green)
                    {
                        xPlayer.xEntity.xRunningInShit.iRunningInGreenSlime = 2;//ensure its running in shit for at least 2 ticks
                    }
                    else if (enType >= DynamicEnvironmentCodex.ObjectTypes.RedSlimeParticle_01 && enType <= DynamicEnvironmentCodex.ObjectTypes.PapaRainOfDoom_Red)
                    {
                        xPlayer.xEntity.xRunningInShit.iRunningInRedSlime = 2;
                    }
                }
            }

            // The real slow applies only outside clients. With bActivated off, the visuals stay
            // but the slow does not.
            if (bClient || !bActivated)
            {
                return;
            }
            
            //Handle actual slowing gameplay
            foreach (PlayerView xPlayer in dixPlayers.Values)
            {
                if (Program.GetTheGame().xCollisionMaster.TryCollision(colDebuffCollider, xPlayer.xEntity.xCollisionComponent.xMovementCollider))
                {
                    float fTheSlow = fMoveSpeedDebuff;
                    if (xPlayer.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.RedSlime))
                    {
                        // The red slime card shrinks the gap to 1. A slow of 0.6 with 50 percent
                        // resistance gives 1 - 0.4 * 0.5 = 0.8.
                        fTheSlow = 1 - ((1 - fTheSlow) * (1 - (SpellVariable.Get(SpellVariable.Handle.Card_RedSlime_SlowResistanceInPCT) / 100f)));
                    }

                    // Re-added on every update the player overlaps the puddle.
                    xPlayer.xEntity.xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(4, fTheSlow), false);
                }
            }
        }

        /// <summary>
        /// Every type except the red carpet cloud goes on the shadow layer and is instantiated over
        /// the network. The red carpet cloud is sorted with other objects and placed at virtual
        /// height -100.
        /// </summary>
        public override void Setup()
        {
            if (enType != DynamicEnvironmentCodex.ObjectTypes.CloudEffect_CarpetSlowSlime_Red)
            {
                Program.GetTheGame().xRenderMaster.RegisterShadowLayer(xRenderComponent, 50);
                bInstantiateInNetwork = true;
            }
            else
            {
                Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
                xRenderComponent.fVirtualHeight = -100f;
            }
        }
    }
}
