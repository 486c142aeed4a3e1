/*
 * Breakable crate-like object that counts hits, with extra weight from breaking power, and breaks
 * once the count reaches its threshold. Below the threshold, a hit restarts animation 1, plays a
 * cue and may start a short shake that Update plays out on the sprite offset. Network instruction
 * 0 replays the visible side of Destroy on other machines, and instruction 1 replays Shake.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{ 
    public class CrateArchetype : DynamicEnvironment
    {
        /// <summary>
        /// Hits needed to break; values over 1000 make the counter reset after every hit.
        /// </summary>
        public int iTimesToHitBeforeDestroy;
        protected int iTimesHit;
        public bool bShakeOnHit;
        protected int iShakeCounter;

        public string sOnHitSound = "";
        public string sOnDestroySound = "";

        public CrateArchetype(int p_iTimesToHitBeforeDestroy)
            : base()
        {
            this.iTimesToHitBeforeDestroy = p_iTimesToHitBeforeDestroy;
        }

        public override void Update()
        {
            if (this.iShakeCounter > 0)
            {
                this.iShakeCounter--;
                if (this.iShakeCounter == 0)
                {
                    this.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                }
                else
                {
                    // Counter values 7 to 1 give X offsets +1, +1, -1, -1, +1, +1, -1 while Y
                    // stays 0, and the whole offset is cleared at 0.
                    this.xRenderComponent.v2OffsetRenderPos = new Vector2(((this.iShakeCounter % 4) < 2 ? -1 : 1) ,0);
                }
            }
        }

        public override void Setup()
        {
            if (this.enType == DynamicEnvironmentCodex.ObjectTypes.CyberJar)
            {
                // Offsets the animation clock by the distance from the level's horizontal centre
                // divided by 3, set before base.Setup runs. With bounds width 800 and X 100 this
                // gives |400 - 100| / 3 = 100 ticks, so jars at different X positions animate out
                // of step.
                this.xRenderComponent.fPassedTicks = (int)Math.Abs((Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Width / 2) - this.xTransform.v2Pos.X) / 3;
            }

            base.Setup();
        }

        public virtual void Destroy()
        {
            this.xCollisionComponent.UnregisterAll();
            Game1 game = Program.GetTheGame();

            if (this.enHitEffect != SortedAnimated.SortedAnimatedEffects.None)
            {
                // The effect takes the crate's virtual height.
                game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, this.enHitEffect, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
            }

            if (this.bDestroyOnHit)
            {
                this.bToBeDestroyed = true;
            }

            game._DynamicEnvironment_DropLoot(this);

            if (this.sOnDestroySound != "")
            {
                Program.GetTheGame().xSoundSystem.PlayCue(this.sOnDestroySound, this.xTransform.v2Pos);
            }

            // Instruction 0 makes OnNetworkInstruction replay the effect, removal flag and sound,
            // without loot or collider changes.
            float[] f = new float[1];
            base.SendNetworkInstruction(f);
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // The base hit is counted before the shadow clone check, so a shadow clone hit adds
            // one but breaks and shakes nothing.
            this.iTimesHit++;

            if (xAtPhase != null)
            {
                if (xAtPhase.xStats.sAttackHandle.Contains("ShadowClone")) { return; }

                if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.BreakingPower))
                {
                    this.iTimesHit += (int)xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.BreakingPower].afAlterableValues[0];
                }

                // Integer halving means breaking power 3 adds 1. With a threshold of 3, a power-4
                // hit gives 1 + 2 = 3 and breaks the crate at once.
                this.iTimesHit += xAtPhase.xStats.iBreakingPower / 2;
            }

            if (this.iTimesHit >= this.iTimesToHitBeforeDestroy)
            {
                this.Destroy();
            }
            else
            {
                this.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);

                Program.GetTheGame()._DynamicEnvironment_SendOnHit(this.iID);
                if (this.sOnHitSound != "")
                {
                    Program.GetTheGame().xSoundSystem.PlayCue(this.sOnHitSound, this.xTransform.v2Pos);
                }

                if (this.bShakeOnHit)
                {
                    this.Shake();
                }
            }

            // A threshold above 1000 clears the counter after each hit, so only a single hit that
            // adds that many on its own can break the crate.
            if (this.iTimesToHitBeforeDestroy > 1000) { this.iTimesHit = 0; }
        }

        public void Shake()
        {
            // On the server the shake is mirrored as instruction 1; a client that receives it
            // calls Shake, which does not resend from there.
            this.iShakeCounter = 8;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                float[] f = new float[1] { 1 };
                base.SendNetworkInstruction(f); //send info to client
            }
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                Game1 game = Program.GetTheGame();

                if (this.enHitEffect != SortedAnimated.SortedAnimatedEffects.None)
                {
                    game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, this.enHitEffect,
                        RenderMaster.SubRenderLayer.Unregistered));
                }

                if (this.bDestroyOnHit)
                {
                    this.bToBeDestroyed = true;
                }

                if (this.sOnDestroySound != "")
                {
                    Program.GetTheGame().xSoundSystem.PlayCue(this.sOnDestroySound, this.xTransform.v2Pos);
                }
            }

            else if (p_af[0] == 1)
            {
                this.Shake();
            }
        }
    }
}
