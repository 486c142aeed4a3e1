/*
 * Models a breakable object that advances one animation stage per break and shakes when a hit does
 * not break it. OnHitByAttack rolls a break chance that grows with repeated misses. CanBreak
 * blocks breaks until this object and every linked object have gone iBreakCooldown ticks without
 * breaking. The outcome is sent as network instruction 0 (shake) or 1 (break), which
 * OnNetworkInstruction replays.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class MultiDestructi : DynamicEnvironment
    {
        public bool bShowDamageNumbers = false;

        public string sDefaultSound = "";
        public bool bShakeOnHit = true;
        public int iShakeCounter = 0;

        public float fBreakChance = 0.25f;
        public int iBreakCooldown = 120;

        public float fCumulativeBreak = 0;

        public int iTimeSinceLastBreak = 0;

        public List<MultiDestructi> lxSharedTimeSinceBreak = new List<MultiDestructi>();
        public Dictionary<ushort, string> disSoundsOnHit = new Dictionary<ushort, string>();

        public bool CanBreak
        {
            get
            {
                // Allows a break only when this object and each linked object have counted at
                // least iBreakCooldown ticks. Linked objects are measured against this object's
                // cooldown, not their own.
                bool bReturn = iTimeSinceLastBreak < iBreakCooldown;

                for (int u = 0; u < lxSharedTimeSinceBreak.Count; u++)
                {
                    if (lxSharedTimeSinceBreak[u].iTimeSinceLastBreak < iBreakCooldown)
                        bReturn = true;
                }
                return !bReturn;
            }
        }

        public override void Update()
        {
            iTimeSinceLastBreak++;

            if (iShakeCounter > 0)
            {
                // Next(2) yields 0 or 1, so the X offset is 1 or 2 on even counts and 1 or 0 on
                // odd counts. The jitter lasts ten ticks and then the offset is reset to zero.
                int iFactor = iShakeCounter % 2 == 0 ? 1 : -1;
                xRenderComponent.v2OffsetRenderPos.X = 1 + CAS.RandomInVisual.Next(2) * iFactor;
                iShakeCounter--;
                if (iShakeCounter == 0)
                    xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
            }
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                Shake();
            }
            else if (p_af[0] == 1)
            {
                Break();
            }
        }

        public void Shake()
        {
            if (!bShakeOnHit)
                return;
            // There is no shake once no next animation stage exists to break into.
            if (!xRenderComponent.dixAnimations.ContainsKey((ushort)(xRenderComponent.iActiveAnimation + 1)))
                return;

            iShakeCounter = 10;
        }

        public void Break()
        {
            if (xRenderComponent.dixAnimations.ContainsKey((ushort)(xRenderComponent.iActiveAnimation + 1)))
            {
                iTimeSinceLastBreak = 0;
                xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.iActiveAnimation + 1),
                    Animation.CancelOptions.RestartIfPlaying, 0.75f + (float)
                    Program.GetTheGame().randomInVisual.NextDouble() * 0.5f);

                string sSound = sDefaultSound;
                // The sound is chosen by iActiveAnimation as read after the switch, with
                // sDefaultSound as the fallback; an empty string plays nothing.
                if (disSoundsOnHit.ContainsKey(xRenderComponent.iActiveAnimation))
                    sSound = disSoundsOnHit[xRenderComponent.iActiveAnimation];
                if (sSound != "")
                {
                    Program.GetTheGame().xSoundSystem.PlayCue(sSound, xTransform.v2Pos);
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Each point of breaking power lowers the roll by 0.01. Example with fBreakChance 0.25
            // and nothing carried over: a roll of 0.6 adds 0.4, and 0.6 - 0.4 = 0.2 breaks. A roll
            // of 0.9 adds 0.1 and gives 0.8, so it does not break, but the 0.1 carries into the
            // next hit. While CanBreak is false the roll is 1, which adds nothing, so a break then
            // needs a carried total above 1 - fBreakChance.
            float fValueOfNull = (float)CAS.RandomInVisual.NextDouble();
            if (xAtPhase != null)
                fValueOfNull -= xAtPhase.xStats.iBreakingPower * 0.01f;

            if (!CanBreak) fValueOfNull = 1;

            //this performs like a random counter, but instead of setting it to zero, it preserves the lost portion, so it accumulates to certain value
            fCumulativeBreak += 1f - fValueOfNull;

            if (fValueOfNull - fCumulativeBreak < fBreakChance)
            {
                Break();

                fCumulativeBreak = 0;
                SendNetworkInstruction(1);
            }
            else
            {
                Shake();


                float[] fna = new float[1];
                SendNetworkInstruction(fna);
            }
        }
    }
}
