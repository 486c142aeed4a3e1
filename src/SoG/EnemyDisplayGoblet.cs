/*
 * Shows an enemy inside a fortune orb. Init creates a gas render component that shares the
 * goblet's transform and a translucent orb effect behind it; Update then runs a counter-timed
 * sequence of orb animation swaps and rising smoke puffs. ChangeDisplayedEnemy swaps in a fresh
 * gas component for another enemy and restarts that sequence by zeroing the counter. Init has to
 * run before Update or Flip, since Update uses xGasRC and xOrbBehind and Flip uses xGasRC, and
 * both fields start unset.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class EnemyDisplayGoblet : DynamicEnvironment
    {
        public FortuneGasRC xGasRC = null;
        public EnemyCodex.EnemyTypes enDisplayedEnemy;

        public SortedAnimated xOrbBehind;

        /// <summary>
        /// Frames since Init or the last ChangeDisplayedEnemy. It drives every timed step in
        /// Update.
        /// </summary>
        int iCounter = 0;

        public override void Setup()
        {
            base.Setup();
        }

        public void Init(EnemyCodex.EnemyTypes enDisplayedEnemy)
        {
            this.enDisplayedEnemy = enDisplayedEnemy;

            FortuneGasRC xGas = new FortuneGasRC();

            xGas.enEnemyDisplayed = enDisplayedEnemy;
            // The gas shares the goblet's transform object rather than a copy of its position.
            xGas.xTransform = xTransform; 
            xGas.v2OffsetRenderPos = new Vector2(0, -11);
            xGas.fVirtualHeight = 8;

            Program.game.xRenderMaster.RegisterSortedRenderComponent(xGas);
            xGas.txSmokeParticle = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Eventrooms/Fortune/Effects/Particles/SpinSmoke");

            xGasRC = xGas;


            Dictionary<ushort, Animation> xAnims = new Dictionary<ushort, Animation>();

            // Animation 0 is the resting orb and animation 1 the change effect; Update switches
            // between them at fixed counter values.
            xAnims[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Eventrooms/Fortune/Effects/Orb"), new Vector2(17, 35), 4, 5, 35, 35, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, false);
            xAnims[1] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Eventrooms/Fortune/Effects/OrbChange"), new Vector2(17, 35), 4, 3, 35, 35, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, false);


            SortedAnimated xOrb = Program.game._EffectMaster_AddEffect(
                SortedAnimated.CreateChameleon(xTransform.v2Pos + new Vector2(0, -8), 0, xAnims));
            xOrb.xRenderComponent.fVirtualHeight = 11;
            // The orb sits 8 units above the goblet at 40% opacity, with a virtual height of 11.
            xOrb.xRenderComponent.fAlpha = 0.4f;

            xOrbBehind = xOrb;
        }

        /// <summary>
        /// Toggles only the gas's horizontal flip; the orb is left as it is.
        /// </summary>
        public void Flip()
        {
            xGasRC.enSpriteEffect = xGasRC.enSpriteEffect == SpriteEffects.FlipHorizontally 
                ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
        }

        public void ChangeDisplayedEnemy(EnemyCodex.EnemyTypes enDisplayedEnemy)
        {
            // The old gas is deactivated and handed to an UpdateRenderComponent watcher instead of
            // being dropped in place.
            xGasRC.bActive = false;
            Program.game._EntityMaster_AddWatcher(new Watchers.UpdateRenderComponent(xGasRC));

            // The current flip is carried over, so a Flip made earlier still applies to the new
            // gas.
            SpriteEffects enEffect = xGasRC.enSpriteEffect;

            FortuneGasRC xGas = new FortuneGasRC();

            xGas.enSpriteEffect = enEffect;

            xGas.enEnemyDisplayed = enDisplayedEnemy;
            xGas.xTransform = xTransform;
            xGas.v2OffsetRenderPos = new Vector2(0, -11);
            // The new gas gets a virtual height of 15, where the one from Init gets 8.
            xGas.fVirtualHeight = 15;

            Program.game.xRenderMaster.RegisterSortedRenderComponent(xGas);
            xGas.txSmokeParticle = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Eventrooms/Fortune/Effects/Particles/SpinSmoke");

            xGasRC = xGas;
            // Zeroing the counter replays the orb swaps at 30 and 190 and the faster smoke for the
            // new enemy.
            iCounter = 0;
        }

        public override void Update()
        {
            iCounter++;

            xGasRC.Update();

            int iSmokeFrequency = 16;

            // Smoke comes every 5 frames for the first 180 frames, then every 16.
            if (iCounter < 180)
            {
                iSmokeFrequency = 5;
            }

            // The orb shows its change animation from counter 30 to counter 190.
            if (iCounter == 30)
            {
                xOrbBehind.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }

            if (iCounter == 190)
            {
                xOrbBehind.xRenderComponent.AsAnimated().SwitchAnimation(0);
            }

            if (iCounter < 90)
            {
                Utility.Percent_RealAndragrad(iCounter / (float)(90));
            }

            if (iCounter % iSmokeFrequency == 0)
            {
                Animation xSmoke = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Eventrooms/Fortune/Effects/Particles/SmokeA"),
                        new Vector2(5, 18), 4, 12, 11, 19, 0, 0, 8, Animation.LoopSettings.Clamp);

                IEffect xFX = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, xSmoke));
                xFX.xRenderComponent.fVirtualHeight = 20;

                // Horizontal offset between -15 and 14.
                int iOffsetted = -15 + CAS.RandomInVisual.Next(30);

                // The puff's height rises with its distance from the centre: an offset of -9 puts
                // it near Y -31, so puffs at the sides sit lower.
                xFX.xRenderComponent.v2OffsetRenderPos = new Vector2(iOffsetted, -40 + (int)((Math.Abs(iOffsetted) / 15f) * 15f));

                // Until counter 190 a second puff is added on each smoke frame.
                if (iCounter < 190)
                {
                    xFX = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, xSmoke));
                    xFX.xRenderComponent.fVirtualHeight = 20;

                    iOffsetted = -15 + CAS.RandomInVisual.Next(30);

                    // This puff climbs over time: counter 95 with an offset of 10 gives about -4 -
                    // 15 - 10 = -29.
                    xFX.xRenderComponent.v2OffsetRenderPos = new Vector2(iOffsetted, -4 - (30 * (iCounter / 190f)) - (int)((Math.Abs(iOffsetted) / 15f) * 15f));
                }
            }

        }
    }
}
