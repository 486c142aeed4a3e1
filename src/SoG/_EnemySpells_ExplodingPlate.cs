using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// An enemy plate that flies to v2FirstTarget, waits until iGoSecondAtCounter, then moves in
    /// v2DirectionAfterPause. When recalled, it bursts into straight bullets.
    /// </summary>
    public class _EnemySpells_ExplodingPlate : ISpellInstance
    {
        /// <summary>
        /// Attackphase that will be used to hit the player.
        /// </summary>
        public AttackPhase xAttackPhasePlayer;

        /// <summary>
        /// Attackphase that will be used to hit the target.
        /// </summary>
        public AttackPhase xAttackPhaseEnvironment;

        /// <summary>
        /// The position which the spell should target first.
        /// </summary>
        public Vector2 v2FirstTarget;

        /// <summary>
        /// Velocity used to reach the first point/target.
        /// </summary>
        public float fFirstVelocity = 3;

        /// <summary>
        /// Velocity used after having reached the first point/target.
        /// </summary>
        public float fSecondVelocity = 6;

        /// <summary>
        /// Direction after iGoSecondAtCounter.
        /// </summary>
        public Vector2 v2DirectionAfterPause;

        /// <summary>
        /// Value of iCounter at which the bullet starts moving in v2DirectionAfterPause.
        /// </summary>
        public int iGoSecondAtCounter = 0;

        /// <summary>
        /// How many subbullets to split off into on death.
        /// </summary>
        public int iSubBulletsToSpawnLol = 8;

        /// <summary>
        /// Whether this bullet has reached the first target.
        /// </summary>
        public bool bReachedFirstTarget = false;

        public Rectangle recOnlyActivateWithin = Rectangle.Empty;

        /// <summary>
        /// Counts the amount of times this bullet has been updated.
        /// </summary>
        public int iCounter = 0;

        /// <summary>
        /// Empty for now.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="p_afInitFloats"></param>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            
        }

        /// <summary>
        /// Makes this _EnemySpells_ExplodingPlate explode.
        /// </summary>
        public override void Recall()
        {
            ExplodeLol(this.iSubBulletsToSpawnLol, fSecondVelocity, iSpellIDStart);
        }

        /// <summary>
        /// ID the bullets start with.
        /// </summary>
        public ushort iSpellIDStart;

        /// <summary>
        /// fAmount bullets are spread evenly around a full circle. With 8 bullets they are pi/4
        /// radians apart.
        /// </summary>
        private void ExplodeLol(float fAmount, float fVelo, ushort iStartAt)
        {
            Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanPurpleShotExplodeB));
            Program.game.xSoundSystem.PlayCue("Phaseman_BigShotExplode", this.xTransform.v2Pos);

            //Remove this bullet.
            this.bToBeDestroyed = true;

            float fRadiansBetween = 2 * (float)Math.PI / fAmount;

            int iSpellCode = 40008;
            ushort iID = iStartAt;
            for (int i = 0; i < fAmount; i++)
            {
                // Each bullet takes the first free ID at or above iStartAt, so it never replaces
                // an active spell instance.
                while (Program.game.xEntityMaster.dixActiveSpellInstances.ContainsKey(iID))
                {
                    iID++;
                }

                float fAcceleration = 1;

                Vector2 v2Direction = Utility.RadiansToVector2(fRadiansBetween * i);

                _EnemySpells_GenericStraightBullet xBullet = (_EnemySpells_GenericStraightBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(iID, (SpellCodex.SpellTypes)(ushort)iSpellCode, xSpellOwner, this.xTransform.v2Pos + new Vector2(0, 0), false, new float[] { fVelo, fAcceleration, v2Direction.X, v2Direction.Y });
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    // Clients move each new bullet forward to make up for network delay.
                    xBullet.CompensateClientDelay();
                }
                xBullet.bRunRegularUpdateOnClient = true;
                xBullet.xSpellOwner = xSpellOwner;
                xBullet.fVelocity = fVelo;
                xBullet.v2Direction = v2Direction;
                xBullet.iDestroyAt = 200;

                xBullet.fAcceleration = fAcceleration;
                xBullet.recOnlyActivateWithin = this.recOnlyActivateWithin;

                // Split bullets do not hit the environment. They vanish after 200 ticks.
                xBullet.xAttackPhaseEnvironment.UnregisterCurrent();
                xBullet.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// Updates.
        /// </summary>
        public override void ClientUpdate()
        {
            this.Update();
        }

        /// <summary>
        /// Updates.
        /// </summary>
        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }

            if (!bReachedFirstTarget)
            {
                if (Vector2.Distance(this.xTransform.v2Pos, this.v2FirstTarget) > fFirstVelocity)
                {
                    this.xTransform.v2Pos += Utility.Normalize(v2FirstTarget - this.xTransform.v2Pos) * fFirstVelocity;
                }
                else
                {
                    // Reaching the target snaps the plate onto it, and iCounter only starts
                    // counting on the next tick.
                    this.xTransform.v2Pos = v2FirstTarget;
                    bReachedFirstTarget = true;
                    return;
                }
            }
            else
            {
                this.iCounter++;
                // The environment hit is registered only once the plate is inside
                // recOnlyActivateWithin.
                if (!this.xAttackPhaseEnvironment.bRegistered && recOnlyActivateWithin.Contains(Utility.Vector2ToPoint(this.xTransform.v2Pos)))
                {
                    this.xAttackPhaseEnvironment.RegisterCurrent();
                }
                if (this.iCounter >= iGoSecondAtCounter)
                {
                    this.xTransform.v2Pos += v2DirectionAfterPause * fSecondVelocity;
                }
            }
        }

        

        /// <summary>
        /// Call DoPush on the client.
        /// </summary>
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            this.xTransform.DoPush(1);
        }

        /// <summary>
        /// Die.
        /// </summary>
        /// <param name="xAtColData"></param>
        /// <param name="xBaseStats"></param>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                this.bDidHitMonster = true;
            }

            //Disappear on impact, not during, or all enemies get hit at once.
            if (xBaseStats == null)
            {
                this.bToBeDestroyed = true;
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }  
        }

        /// <summary>
        /// Unregisters attackphases.
        /// </summary>
        public override void OnDestroy()
        {
            if (this.xAttackPhaseEnvironment != null)
            {
                this.xAttackPhaseEnvironment.UnregisterCurrent();
            }
            if (this.xAttackPhasePlayer != null)
            {
                this.xAttackPhasePlayer.UnregisterCurrent();
            }
            base.OnDestroy();
        }
    }
}
