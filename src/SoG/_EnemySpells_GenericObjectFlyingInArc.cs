/*
 * Moves an object along the ground in a straight line from its start position to a target over
 * iFlyTime frames, while lifting its drawn sprite along an arc and shrinking a shadow as it rises.
 * On the landing frame it unregisters the sprite and shadow, may spawn a landing effect, and
 * registers the attack phase. Two frames later it unregisters the attack phase and marks itself
 * for destruction. fMaxHeight and iFlyTime must be set before Init, because SetStartHeight reads
 * them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_GenericObjectFlyingInArc : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        
        public Vector2 v2Target;

        public Vector2 v2Origin;

        public float fMaxHeight;

        public float fShadowScale;
        /// <summary>
        /// Fraction of the arc already covered at launch; Update maps flight progress onto the
        /// range from this value to 1.
        /// </summary>
        private float fStartGradeForYOffset = 0;

        public int iFlyTime;

        private int iCounter = 0;

        public int iClientDelayFrames;

        public StaticRenderComponent rcShadow;

        public SortedAnimated.SortedAnimatedEffects enEffectOnLand = SortedAnimated.SortedAnimatedEffects.None;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            v2Origin = xTransform.v2Pos;
            v2Target = new Vector2(p_afInitFloats[0], p_afInitFloats[1]);
            float start = p_afInitFloats[2];
            if (start > 0)
            {
                SetStartHeight(start);
            }
            // With a client delay of 10 frames this gives 8, and ClientUpdate spends one of these
            // per frame on an extra Update.
            iClientDelayFrames = (int)(CAS.ClientDelayInFrames * 0.8f);
        }

        public void SetStartHeight(float fHeight)
        {
            // A start above the peak raises the peak to that height and starts the arc at grade
            // 0.5.
            if (fHeight > fMaxHeight)
            {
                fMaxHeight = fHeight;
                fStartGradeForYOffset = 0.5f;
                return;
            }
            // Finds the first frame fraction whose arc height reaches fHeight; if none does, the
            // arc starts from the ground.
            for (int iI = 0; iI < iFlyTime; iI++)
            {
                float fGrade = Utility.Percent_RealAndragrad(iI / ((float)iFlyTime));
                if (fGrade * fMaxHeight >= fHeight)
                {
                    fStartGradeForYOffset = iI / ((float)iFlyTime);
                    return;
                }
            }
        }

        public override void ClientUpdate()
        {
            Update();
            if (iClientDelayFrames > 0)
            {
                iClientDelayFrames--;
                Update();
            }
        }

        public override void Update()
        {
            // Stops the counter once the instance is marked for destruction.
            if (bToBeDestroyed)
            {
                return;
            }
            iCounter++;
            float fPercent = iCounter / (float)iFlyTime;
            xTransform.v2Pos = Vector2.Lerp(v2Origin, v2Target, fPercent);

            // With a start grade of 0.5 and fPercent 0.5, the arc input is 0.5 + 0.5 * 0.5 = 0.75.
            // The offset is negated so the sprite is drawn above its ground position.
            float fRenderYOffsetPercent = Utility.Percent_RealAndragrad(fStartGradeForYOffset + ((1f - fStartGradeForYOffset) * fPercent));
            xRenderComponent.v2OffsetRenderPos.Y = fRenderYOffsetPercent * (-fMaxHeight);

            if (rcShadow != null) // The shadow should be bigger when the object is on the ground
            {
                // The scale runs from 1.0 × fShadowScale at arc value 0 down to 0.4 × fShadowScale
                // at arc value 1.
                rcShadow.fScale = (0.4f + (0.6f * (1f - fRenderYOffsetPercent))) * fShadowScale;
            }

            // Exact equality works because iCounter rises by one on each Update.
            if (iCounter == iFlyTime)
            {
                xRenderComponent.Unregister();
                if (enEffectOnLand != SortedAnimated.SortedAnimatedEffects.None)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, enEffectOnLand, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
                if (xAttackPhasePlayer != null)
                {
                    xAttackPhasePlayer.RegisterCurrent();
                }
                if (rcShadow != null)
                {
                    rcShadow.Unregister();
                }
            }
            if (iCounter == iFlyTime + 2) // 2 Frames is the time the attack phase is active
            {
                if (xAttackPhasePlayer != null)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                }
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            // Only clients push the transform; every other role returns.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            xTransform.DoPush(1.0f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                // Only hits that carry stats count as hitting a monster.
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
