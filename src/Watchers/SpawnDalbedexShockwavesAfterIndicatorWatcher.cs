/*
 * Shows a red targeting circle that shrinks during the indicator time, then spawns delayed
 * lightning bolts. One bolt goes at the centre and the rest go in rings of growing radius. Ring
 * points outside a fixed rectangle or touching static collision are skipped. Outer rings are
 * created later, which makes the attack spread outwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class SpawnDalbedexShockwavesAfterIndicatorWatcher : Watcher
    {
        public int iIndicatorTime;
        public int iCounter;
        public Vector2 v2Pos;
        public IEntity xOwner;
        public int iDamage;
        public int iDalbedexVersion;

        public SpawnDalbedexShockwavesAfterIndicatorWatcher(Vector2 v2Pos, int iIndicatorTime, int iDamage, IEntity xOwner, int iDalbedexVersion = 3)
        {
            this.v2Pos = v2Pos;
            this.iIndicatorTime = iIndicatorTime;
            this.iDamage = iDamage;
            this.xOwner = xOwner;
            this.iDalbedexVersion = iDalbedexVersion;
        }

        public override void OnAdd()
        {
            SortedAnimated s = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.Targeting_Circle_Red));
            // The circle's shrink lasts one frame longer than the countdown before the bolts.
            Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(s.xRenderComponent, iIndicatorTime + 1, 1f), true);
        }

        public override void Update()
        {
            this.iCounter++;
            // The bolts spawn on exactly the iIndicatorTime-th Update, and the watcher then ends.
            if (iCounter == iIndicatorTime)
            {
                this.DalbedexShockwaves(this.v2Pos);
                this.bToBeDestroyed = true;
            }
        }

        public void DalbedexShockwaves(Vector2 v2Mid)
        {
            Vector2 v2Pos = v2Mid;
            int iRings = 7;
            List<int> liAvoid = new List<int>();
            float fRingDis = 40;
            float fMaxDistanceThatRingCanExistWillBeThisBigger = 0;
            
            _EnemySpells_ZhamlaDelayedLightningBolt xMid = Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, this.xOwner, v2Pos) as _EnemySpells_ZhamlaDelayedLightningBolt;
            xMid.iDalbedexVersion = this.iDalbedexVersion;
            xMid.xAttackPhasePlayer.xStats.iBaseDamage = this.iDamage;
            xMid.xAttackPhasePlayer.xStats.bIgnoreShield = true;
            xMid.xAttackPhasePlayer.xStats.fKnockBack = 14f;
            xMid.iDelayBeforeCreation = 0;
            // The centre bolt is created at once and is the only one given the blow sound, played
            // as an interface sound. Every bolt waits 42 frames before going.
            xMid.iDelayBeforeGo = 42;
            xMid.sSoundOnBlow = "Dalbedex_Explosions";
            xMid.bSoundIsInterface = true;

            // Ring bolts are only placed at points inside this rectangle, from (177, 114) up to
            // but not including (469, 285).
            Rectangle recAttackTeamBase = new Rectangle(177, 114, 292, 171);

            // Rings 1 to 6, at radii of 40 to 240 in steps of 40.
            for (int iI = 1; iI < iRings; iI++)
            {
                float fRad = iI * fRingDis + fMaxDistanceThatRingCanExistWillBeThisBigger;
                float fAngleThatDoesNotOverlap = 32;
                // The bolt count is the circumference divided by 32, truncated. Ring 1 (radius 40)
                // gives 251.3 / 32, so 7 bolts. Ring 6 (radius 240) gives 1508 / 32, so 47 bolts.
                int iCp = (int)(fRad * 2 * 3.14159f / fAngleThatDoesNotOverlap);
                for (int iJ = 0; iJ < iCp; iJ++)
                {
                    if (!liAvoid.Contains(iJ))
                    {
                        // Bolts are evenly spaced around each ring.
                        float fAngle = iJ * (MathHelper.TwoPi / iCp);
                        Vector2 v2Cp = v2Pos + Utility.RadiansToVector2(fAngle) * fRad;

                        if (recAttackTeamBase.Contains(Utility.Vector2ToPoint(v2Cp)) && !Program.game._CollisionMaster_CheckVsStatic(v2Cp, 5, 1))
                        {

                            _EnemySpells_ZhamlaDelayedLightningBolt hole = Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, this.xOwner, v2Cp) as _EnemySpells_ZhamlaDelayedLightningBolt;
                            hole.iDalbedexVersion = this.iDalbedexVersion;

                            hole.xAttackPhasePlayer.xStats.iBaseDamage = this.iDamage;
                            hole.xAttackPhasePlayer.xStats.bIgnoreShield = true;
                            hole.xAttackPhasePlayer.xStats.fKnockBack = 14f;
                            // Ring n is created 4n frames late, so ring 1 at 4 frames and ring 6
                            // at 24.
                            hole.iDelayBeforeCreation = iI * 4;
                            hole.iDelayBeforeGo =  42;
                        }
                    }
                }
            }
        }
    }
}
