/*
 * A fire orb spell that drifts, sheds burning particles, and changes animation before and at its
 * blow-up frame. On recall it spawns an explosion effect and, except on network clients, a
 * circular damage hitbox. It either moves along v2Dir, with speed multiplied by fAcceleration each
 * update, or eases toward v2Target when that is nonzero. iCounter counts updates: animation 2
 * starts 30 updates before iBlowAt, and animation 3 starts at iBlowAt along with the optional
 * sound. ClientUpdate runs the same Update on clients.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace SoG
{
    public class _EnemySpells_ZhamlaFireBloom : ISpellInstance
    {
        public bool bPlaySound;
        public bool bSoundIsInterface;
        /// <summary>
        /// With the default 120, animation 2 starts at update 90 and animation 3 at update 120.
        /// </summary>
        public int iBlowAt = 120;
        public Vector2 v2Origin = Vector2.Zero;
        /// <summary>
        /// Vector2.Zero means no target, so a target exactly at the world origin falls back to
        /// directional movement.
        /// </summary>
        public Vector2 v2Target = Vector2.Zero;
        public Vector2 v2Dir;
        public float fSpeed;
        public float fAcceleration;

        public int iCounter;
        public int iDamage;
        public StaticRenderComponent rcShadow;

        /// <summary>
        /// Update countdown between particle spawns. It starts at 0, so the first update may
        /// already spawn one.
        /// </summary>
        int iFireCooldown;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        public override void Recall()
        {
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            // Only hosts and single player create the hitbox and damage. Clients get only the
            // explosion visual.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Create hitbox.
                SphereCollider xSphere = new SphereCollider(15f, xTransform.v2Pos, 0f, xSpellOwner);
                // The cast assumes the Roar spell type is a circular explosion. Its first player
                // collider is replaced by a 15-radius sphere at the orb, and the sphere is linked
                // back to that attack phase.
                _EnemySpells_ArbitraryCircularExplosion xRoar = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Monsters_ForestGoddess_Roar, xSpellOwner, xSphere.WorldPosition, false);
                xRoar.xAttackPhasePlayer.lxCurrentColliders[0] = xSphere;
                xSphere.xAttackPhase = xRoar.xAttackPhasePlayer;

                xRoar.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                // Damage comes from iDamage, set by whoever spawns the orb. The other stats are
                // fixed for this blast.
                xRoar.xAttackPhasePlayer.xStats.iBaseDamage = iDamage;
                xRoar.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
                xRoar.xAttackPhasePlayer.xStats.fStrengthVersusShields = 0.5f;
                xRoar.xAttackPhasePlayer.xStats.fKnockBack = 50f;
                xRoar.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                xRoar.xAttackPhasePlayer.xStats.bBreakBarrier = true;
            }
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            // Once the animation callback marks the orb destroyed, it no longer moves or spawns
            // particles while it waits for recall.
            if (bToBeDestroyed)
            {
                return;
            }

            iCounter++;

            // The cooldown is compared before it is decremented. Once it reaches zero, each update
            // has a 1-in-10 chance to spawn a particle, and a spawn resets the wait to 10 updates.
            if (iFireCooldown-- <= 0 && CAS.RandomInVisual.Next(10) == 0)
            {
                iFireCooldown = 10;

                SortedAnimated xFireGib = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BurningParticle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xFireGib.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 3;
                // The particle sits 3 higher in virtual height. Its offset is the orb's plus x
                // from -5 to 4 and y from 5 to 14.
                xFireGib.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos + new Vector2(-5f + CAS.RandomInVisual.Next(10), -5f + CAS.RandomInVisual.Next(10) + 10);
            }

            if (v2Target == Vector2.Zero)
            {
                xTransform.v2Pos += v2Dir * fSpeed;
                // With speed 4 and acceleration 0.9, the next update moves 3.6. A value above 1
                // speeds the orb up instead.
                fSpeed *= fAcceleration;
            }
            else
            {
                // Moves 5% of the remaining distance each update. From 100 away it moves 5, then
                // 4.75, and never quite arrives.
                xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, v2Target, 0.05f);
            }


            // Equality checks fire each switch only once, since iCounter rises by exactly one per
            // update.
            if (iCounter == (iBlowAt - 30))
            {
                xRenderComponent.SwitchAnimation(2);
            }
            else if (iCounter == iBlowAt)
            {
                if (bPlaySound)
                {
                    if (!bSoundIsInterface)
                    {
                        CAS.SoundSystem.PlayCue("Zhamla_FireOrbsExplode", xTransform.v2Pos);
                    }
                    else
                    {
                        CAS.SoundSystem.PlayInterfaceCue("Zhamla_FireOrbsExplode");
                    }
                }

                xRenderComponent.SwitchAnimation(3);
            }
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // Force a tiny update to sync up.
                xTransform.DoPush(1.0f);
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Destroy themselves after the animation is done.
            Program.game.xEntityMaster.lxToRecall.Add(this);
            bToBeDestroyed = true;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Only targets with stats count as a monster hit.
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            // The shadow is optional and is unregistered before the base cleanup runs.
            if (rcShadow != null)
            {
                rcShadow.Unregister();
            }

            base.OnDestroy();
        }
    }
}
