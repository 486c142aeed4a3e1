/*
 * Poisons players who stand in any of the listed hitboxes and draws a gas overlay at the screen
 * edge. Its strength follows how long the local player has stayed inside. Each Update adds a
 * 30-unit PoisonGas status to every living player overlapping a hitbox, and moves
 * iLocalPlayerInside one step toward 60 or toward 0. Render, registered in OnAdd, turns that
 * counter into opacity, so OnAdd must run before any drawing because it also loads the texture.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class MtBloomPosionChamberChallenge : Bagman
    {
        public List<Collider> lxPoisonHitboxes = new List<Collider>();
        public DelegateRenderComponent xRC;
        Texture2D txGasEdgeEffect;
        /// <summary>
        /// Stays between 0 and 60, so the overlay takes 60 frames to fade fully in and 60 to fade
        /// out.
        /// </summary>
        public int iLocalPlayerInside = 0;
        
        public override void OnAdd()
        {
            this.xRC = new DelegateRenderComponent(this.Render);
            Program.game.xRenderMaster.RegisterAboveSorted(this.xRC);
            this.txGasEdgeEffect = CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/GasEffect/screenedge");
        }

        /// <summary>
        /// Opacity is counter/60 × 0.55, reaching at most 0.55 at 60. Scale is 1.25 plus 0.05 times
        /// a cosine wave over a 200-frame cycle, drawn flipped and centred at (320, 180).
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            float f01 = this.iLocalPlayerInside / 60f;
            f01 = f01 * .55f;
            float fWarp = Program.game.xStateMaster.iInGameFrameUpdates % 200 / 200f;
            fWarp = Utility.GetCosWave(fWarp);
            float fScaleMod = 1.25f + fWarp * 0.05f;
            spriteBatch.Draw(this.txGasEdgeEffect, new Vector2(640, 360) / 2, null, Color.White * f01, 0f, new Vector2(640, 360) / 2, fScaleMod, SpriteEffects.FlipHorizontally, 0f);
        }

        public override void Update()
        {
            List<PlayerView> lxPotentialVictims = new List<PlayerView>();
            // The break lists each player once, even if they overlap several hitboxes.
            foreach (PlayerView pvCurrent in Program.GetTheGame().dixPlayers.Values)
                foreach(Collider colToUse in this.lxPoisonHitboxes)
                    if (Program.GetTheGame().xCollisionMaster.TryCollision(colToUse, pvCurrent.xEntity.xCollisionComponent.xMovementCollider))
                    {
                        lxPotentialVictims.Add(pvCurrent);
                        break;
                    }
            bool bLocalInside = false;
            foreach (PlayerView pvCurrent in lxPotentialVictims)
            {
                // Dead players get no poison and do not count as the local player being inside.
                if (!pvCurrent.xViewStats.bIsDead)
                {
                    pvCurrent.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.PoisonGas, 30);
                    if (CAS.LocalPlayer == pvCurrent)
                        bLocalInside = true;
                }
            }
            if (bLocalInside)
            {
                if (iLocalPlayerInside < 60)
                    iLocalPlayerInside++;
            }
            else
            {
                if (iLocalPlayerInside > 0)
                    iLocalPlayerInside--;
            }
        }


    }
}
