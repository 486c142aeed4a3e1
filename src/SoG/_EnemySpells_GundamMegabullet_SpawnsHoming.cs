/*
 * A projectile spell that travels along v2Direction at fVelocity. fVelocity is multiplied by
 * fAcceleration every Update, and the projectile's scale grows in, swells and shrinks out over
 * iDestroyAt frames. On the server it steers the player attack phase and, when
 * recOnlyActivateWithin is set, gates that attack by position. At iDestroyAt - 10 it unregisters
 * and queues itself on xEntityMaster.lxToRecall. Recall bursts it into a ring of delayed homing
 * bullets aimed at xPlayerToTarget and sends instruction 0 so clients spawn the same ring with the
 * same IDs. Clients either run the full Update or chase the server position in UpdatePosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization.Formatters.Binary;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _EnemySpells_GundamMegabullet_SpawnsHoming : ISpellInstance
    {
        /// <summary>
        /// Attack phase that hits players; the server points it along the flight direction each
        /// frame, registers or unregisters it, and a perfect-guard reflect swaps its collision
        /// layers.
        /// </summary>
        public AttackPhase xAttackPhasePlayer;
        
        /// <summary>
        /// Frames lived, counted up once per Update; every lifetime threshold is measured against
        /// iDestroyAt.
        /// </summary>
        public int iExistTimer;
        public float fCurDir;

        /// <summary>
        /// Movement applied as v2Direction * fVelocity per frame; Init may set it from floats 4 and
        /// 5, and a reflect negates it. On clients without the regular update, UpdatePosition
        /// overwrites it with the normalized way toward the server position.
        /// </summary>
        public Vector2 v2Direction = Vector2.Zero;

        /// <summary>
        /// Off by default; only when set does a perfect guard bounce the bullet back instead of
        /// destroying it.
        /// </summary>
        public bool bReflectableOnPerfectGuard = false;

        /// <summary>
        /// Client correction band: gaps under this many units are walked at fVelocity, larger ones
        /// at 1.25 times fVelocity.
        /// </summary>
        private float fMaximumAllowedLocalDistance = 5f;
        public float fVelocity = 3f;
        public int iDestroyAt = 100;
        /// <summary>
        /// Per-frame velocity multiplier; at the default 1 speed stays constant, below 1 it decays
        /// until it drops under 0.2 and snaps to 0.
        /// </summary>
        public float fAcceleration = 1f;

        /// <summary>
        /// Player the spawned homing bullets aim at; falls back to the local player when the number
        /// from Init finds nobody.
        /// </summary>
        public PlayerView xPlayerToTarget = null;

        /// <summary>
        /// When set, clients simulate with the full Update instead of chasing the server position,
        /// and a destroying hit is mirrored to them with instruction 1.
        /// </summary>
        public bool bRunRegularUpdateOnClient = false;

        /// <summary>
        /// Frames of network delay the client still has to catch up; each one costs one extra
        /// nested ClientUpdate.
        /// </summary>
        public int iDelayToCover = 0;

        /// <summary>
        /// A value of 0 or more replaces the difficulty-based damage of the spawned bullets.
        /// </summary>
        public int iDamageOfSpawnedBullets = -1;
        /// <summary>
        /// Limits the catch-up recursion in ClientUpdate to a single nested call per frame.
        /// </summary>
        private bool bInDelayUpdate = false;

        // Optional
        public Rectangle recOnlyActivateWithin = Rectangle.Empty;

        /// <summary>
        /// Float layout: 0 velocity, 1 acceleration, 2 target player number, 3 positive to run the
        /// regular update on clients, 4 and 5 direction X and Y; absent trailing entries leave the
        /// defaults.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            byte byPlayerTarget = 0;

            fVelocity = p_afInitFloats[0];
            if (p_afInitFloats.Length > 1)
                fAcceleration = p_afInitFloats[1];

            if (p_afInitFloats.Length > 2)
                byPlayerTarget = (byte)p_afInitFloats[2];

            xPlayerToTarget = Program.game._Player_GetPlayerViewByNumber(byPlayerTarget, true);
            if (xPlayerToTarget == null)
                xPlayerToTarget = CAS.LocalPlayer;

            if (p_afInitFloats.Length > 3 && p_afInitFloats[3] > 0f)
            {
                bRunRegularUpdateOnClient = true;
            }

            if (p_afInitFloats.Length > 4)
            {
                v2Direction = new Vector2(p_afInitFloats[4], p_afInitFloats[5]);
            }

            // Covers 85% of the client delay, truncated; a 10 frame delay gives 8 catch-up frames.
            iDelayToCover = (int)(CAS.ClientDelayInFrames * 0.85f);
        }

        public override void ClientUpdate()
        {
            // While delay remains, the outer call runs one nested ClientUpdate first, so the
            // client advances two steps per game frame; the flag stops the nested call from
            // recursing again. With iDelayToCover 8, the first 8 frames each run twice.
            if (iDelayToCover > 0 && !bInDelayUpdate)
            {
                bInDelayUpdate = true;
                iDelayToCover--;
                ClientUpdate();
                bInDelayUpdate = false;
            }

            // Clients that simulate locally take the server logic directly; the role check inside
            // Update skips its server-only branch for them.
            if (bRunRegularUpdateOnClient)
            {
                Update();
                return;
            }

            base.ClientUpdate();
        }

        public override void Update()
        {
            // Friction Lol
            fVelocity *= fAcceleration;
            // Speeds under 0.2 snap to 0, ending the decay; starting at 3 with acceleration 0.9
            // the bullet stops after 26 frames.
            if (fVelocity < 0.2f)
                fVelocity = 0f;

            // Local
            xTransform.v2Pos += v2Direction * fVelocity;
            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Direction
                xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Direction;
                // Hits damage and knock back along the current flight direction, including after a
                // reflect reversed it.
                xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2Direction;

                // Ten frames before the end the attack stops hitting and the bullet queues for
                // recall; Recall performs the burst.
                if (iExistTimer == iDestroyAt - 10)
                { // Unregister the attack at last 10 frames
                    xAttackPhasePlayer.UnregisterCurrent();
                    Program.GetTheGame().xEntityMaster.lxToRecall.Add(this);
                }

                // A non-empty rectangle gates the attack by position each frame: it unregisters on
                // leaving and re-registers on entering, but never re-registers in the last 10
                // frames.
                if (recOnlyActivateWithin != Rectangle.Empty)
                {
                    if (xAttackPhasePlayer.bRegistered && !recOnlyActivateWithin.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
                    {
                        xAttackPhasePlayer.UnregisterCurrent();
                    }
                    else if (!xAttackPhasePlayer.bRegistered && iExistTimer < iDestroyAt - 10 && recOnlyActivateWithin.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
                    {
                        xAttackPhasePlayer.RegisterCurrent();
                    }
                }
            }
            else
            {
                // So we don't fly off
                if (iExistTimer == iDestroyAt - 10)
                {
                    fVelocity = 0f;
                }
            }

            // Scale timeline for iDestroyAt 100: frames 1-19 grow from 0.05 to 0.95, frames 20-69
            // keep 0.95, frames 70-89 swell from 1.0 to 1.19, frames 90-99 shrink from 1.2 to
            // 0.12, and frame 100 gives 0.
            if (iExistTimer >= iDestroyAt - 10)
            {
                float p = 1f - (iExistTimer - (iDestroyAt - 10)) / 10f;
                xRenderComponent.fScale = 1.2f * p;
            }
            else if (iExistTimer >= iDestroyAt - 30)
            {
                float p = (iExistTimer - (iDestroyAt - 30)) / 20f;
                xRenderComponent.fScale = 1f + p * 0.2f;
            }
            else
            {
                if (iExistTimer < 20)
                    xRenderComponent.fScale = (iExistTimer / 20f);
            }

            if (iExistTimer >= iDestroyAt)
            { // Destroy
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            // Only clients that do not simulate locally correct toward the server position;
            // servers and locally simulating clients return at once.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client || bRunRegularUpdateOnClient)
                return;

            v2Direction = Vector2.Normalize(xTransform.v2ServerPos - xTransform.v2Pos);

            // Correction is skipped while a smooth push is active or when the positions already
            // match.
            if (xTransform.v2ServerPos != xTransform.v2Pos
                && xTransform.v2SmoothPush == Vector2.Zero)
            {
                float fLocalDistance = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);

                // With fVelocity 3, a gap of 3.15 or less snaps, a gap under 5 moves 3 units, and
                // 5 or more moves 3.75 units toward the server position.
                if (fLocalDistance <= fVelocity * 1.05f)
                { // TP if close enough
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else if (fLocalDistance < fMaximumAllowedLocalDistance)
                { // Try to move to a good estimation
                    xTransform.v2Pos += v2Direction * fVelocity;
                }
                else
                { // We are waaay too off. Return to origins.
                    xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
                }
            }

            // The push is applied on every correcting call, whether or not a step was taken.
            xTransform.DoPush(1f);
        }

        /// <summary>
        /// Client-side reflect only swaps direction; damage, layers and owner change on the server
        /// in OnAttackHit.
        /// </summary>
        private void Reflect(Vector2 v2NewDir)
        {
            v2Direction = v2NewDir;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
                bDidHitMonster = true;

            // A perfect guard on a reflectable bullet turns it around. It stops hitting players
            // and neutrals, starts hitting dynamic environment, triples base damage, reverses
            // direction and becomes owned by the guarding entity. Clients get the position and new
            // direction through instruction 2.
            if (bReflectableOnPerfectGuard && xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                xAttackPhasePlayer.xStats.iBaseDamage *= 3;
                v2Direction *= -1f;

                xSpellOwner = xBaseStats.xOwner;

                SendClientInstruction(2, new float[]{ xTransform.v2Pos.X, xTransform.v2Pos.Y, v2Direction.X, v2Direction.Y });
            }
            else
            { // If no reflection counter/perfect guard: be destroyed.
                bToBeDestroyed = true;

                // Locally simulating clients are told to destroy it with instruction 1; other
                // clients receive nothing here.
                if (bRunRegularUpdateOnClient)
                    SendClientInstruction(1);
            }
        }

        /// <summary>
        /// Instruction IDs: 0 bursts at the given position, 1 destroys, 2 reflects from the given
        /// position.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                // Explode
                float fMost = afParams[2];
                float fVelo = afParams[3];
                ushort iIDPool = (ushort)afParams[4];
                byte byTarget = (byte)afParams[5];

                PlayerView xTarget = Program.game._Player_GetPlayerViewByNumber(byTarget, true);
                if (xTarget == null)
                    xTarget = CAS.LocalPlayer;

                ExplodeLol(xTarget, fVelo, fMost, iIDPool);
            }
            else if (byInstructionID == 1)
            {
                bToBeDestroyed = true;
            }
            else if (byInstructionID == 2) // Reflect
            {
                xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                Reflect(new Vector2(afParams[2], afParams[3]));
            }
            
        }

        /// <summary>
        /// Plays the burst effect and sound, destroys this bullet and spawns fAmount delayed homing
        /// bullets spread evenly round a circle. The bullets take consecutive IDs from iStartAt,
        /// which lets server and clients create matching instances.
        /// </summary>
        private void ExplodeLol(PlayerView xTarget, float fAmount, float fVelo, ushort iStartAt)
        {
            Program.game._EffectMaster_AddEffect(
            new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanPurpleShotExplodeB,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.game.xSoundSystem.PlayCue("Phaseman_BigShotExplode", xTransform.v2Pos);

            bToBeDestroyed = true;


            // With 16 bullets the step is 2π/16, one bullet every 22.5 degrees starting at angle
            // 0.
            float fIncrement = (float)(Math.PI * 2.0) / fAmount;
            for (int i = 0; i < fAmount; i++)
            {
                Vector2 v2MoveDir = Utility.RadiansToVector2(fIncrement * i);

                _EnemySpells_DelayedHomingBullet xBullet = ((_EnemySpells_DelayedHomingBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(iStartAt++, SpellCodex.SpellTypes._EnemySkill_MageDelayBullet, xSpellOwner,
                    xTransform.v2Pos, false));
                xBullet.xSpellOwner = xSpellOwner;

                xBullet.fVelocityAfterAim = fVelo;

                xBullet.fVelocityAtStart = 7.5f;
                xBullet.v2MoveDir = v2MoveDir;
                xBullet.iFirstTravelTime = 10;
                xBullet.iFreezeTime = 10;
                xBullet.iAimTime = 50;
                xBullet.xAimTowards = xTarget.xEntity.xTransform;

                // Collision and damage are set up only off clients; clients configure movement,
                // timing and visuals alone.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    SphereCollider xColCast = (SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0];
                    xColCast.fRadius = 3f;
                    xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;

                    xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                    xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);

                    xBullet.xAttackPhasePlayer.xStats.fKnockBack = 10f;
                    // Without an override, damage is 40 plus 8 per difficulty step, giving 56 at
                    // modifier 2.
                    xBullet.xAttackPhasePlayer.xStats.iBaseDamage = iDamageOfSpawnedBullets >= 0 ? iDamageOfSpawnedBullets : 40 + (Program.game._Enemy_GetDifficultyModifier() * 8);
                    xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                    xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                    xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                }

                xBullet.iDestroyAt = 600;
                xBullet.recOnlyActivateWithin = recOnlyActivateWithin;
                // Spawned bullets drop their environment attack phase, share this bullet's
                // activation rectangle and get this bullet's virtual height added to their own.
                xBullet.xAttackPhaseEnvironment.UnregisterCurrent();
                xBullet.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        public override void Recall()
        {
            // Fixed burst of 16 bullets at speed 2; clients are told first, then the server spawns
            // its own ring from the same starting ID.
            float fAmount = 16f;
            float fVelo = 2f;
            SendClientInstruction(0, new float[] {xTransform.v2Pos.X, xTransform.v2Pos.Y, fVelo, fAmount, iIDPool, xPlayerToTarget.xEntity.byPlayerNumberOnServer });
            ExplodeLol(xPlayerToTarget, fAmount, fVelo, iIDPool);
            // Advancing the pool past the 16 IDs just used keeps later spawns from reusing them.
            iIDPool += (ushort)fAmount;
        }

        public override void OnDestroy()
        {
            // The player attack phase is unregistered before the base teardown runs.
            xAttackPhasePlayer.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}
