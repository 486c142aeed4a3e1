/*
 * Crystal that only a red crystal beetle's SuperSpinsect attack can damage, and only while the
 * beetle's bCanDamageCrystal flag is set. Each accepted hit shakes the camera and the crystal, and
 * every second hit breaks it one stage further by advancing to the next animation. On the server,
 * shakes and breaks are mirrored to clients as network messages 0 and 1, which
 * OnNetworkInstruction replays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public class SpinsectChallengeCrystal : DynamicEnvironment
    {
        public string sDefaultSound = "";
        public bool bShowDamageNumbers = false;
        public bool bShakeOnHit = true;
        public int iBreakCooldown = 120;

        public bool bWasHit = false;
        /// <summary>
        /// Frames of shake left; Shake sets it to 10 and Update counts it down.
        /// </summary>
        public int iShakeCounter = 0;

        public int iTotalHits = 0;
        /// <summary>
        /// Raised every frame by Update and reset by each successful Break.
        /// </summary>
        public int iTimeSinceLastBreak = 0;
        public int iHitsSinceBreak = 0;
        public int iHitCooldown = 0;
        public override void Update()
        {
            if (iHitCooldown > 0)
            {
                --iHitCooldown;
            }
            ++iTimeSinceLastBreak;
            // The shake flips direction each frame (even counts one way, odd the other) by 1 or 2
            // units, and the offset is zeroed on the last frame so the crystal comes back to rest.
            if (iShakeCounter > 0)
            {
                int iShakeDir = (iShakeCounter % 2 == 0) ? 1 : -1;

                xRenderComponent.v2OffsetRenderPos.X = (1 + CAS.RandomInVisual.Next(2)) * iShakeDir;

                iShakeCounter--;
                if (iShakeCounter == 0)
                {
                    xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                }
            }
            return;
        }
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                Shake();
                return;
            }
            if (p_af[0] == 1)
            {
                Break();
                return;
            }
        }

        public void Shake()
        {
            if (!bShakeOnHit)
                return;

            string sHitSound = this.sDefaultSound;
            if (sHitSound != "")
            {
                Program.GetTheGame().xSoundSystem.PlayCue(sDefaultSound, xTransform.v2Pos);
            }
            iShakeCounter = 10;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                float[] afInfo = new float[1];
                SendNetworkInstruction(afInfo);
            }
        }
        /// <summary>
        /// A break stage is the next animation ID. Once the final stage has no successor, Break
        /// does nothing and sends nothing.
        /// </summary>
        public void Break()
        {
            if (xRenderComponent.dixAnimations.ContainsKey((ushort)(xRenderComponent.iActiveAnimation + 1)))
            {
                iTimeSinceLastBreak = 0;
                xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.iActiveAnimation + 1), Animation.CancelOptions.RestartIfPlaying, 0.75f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.5f);
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    SendNetworkInstruction(new float[] { 1 });
                }
            }
        }
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xAtPhase.xStats.sAttackHandle != "SuperSpinsect")
            {
                return;
            }
            Behaviours.RedCrystalBeetleAI xBeetle = (xAtPhase.xOwner as Enemy).xBehaviour as Behaviours.RedCrystalBeetleAI;
            if (xBeetle == null)
            {
                return;
            }

            // Clearing the beetle's flag makes one charge count once until something sets the flag
            // again.
            if (!xBeetle.bCanDamageCrystal)
            {
                return;
            }

            xBeetle.bCanDamageCrystal = false;

            // The result is discarded; the call only advances CAS.RandomInVisual.
            CAS.RandomInVisual.NextDouble();

            ++iHitsSinceBreak;
            ++iTotalHits;
            bWasHit = true;

            // Every second accepted hit breaks: hit 1 shakes, hit 2 breaks and then shakes, and
            // the count starts over.
            int iTargetHits = 2;
            Program.game.xCamera.SetShake(30);
            if (iHitsSinceBreak >= iTargetHits)
            {
                iHitsSinceBreak = 0;
                Break();
                Shake();
                return;
            }
            else
            {
                Shake();
            }
        }
    }
}
