/*
 * Moves a bullet along v2Direction, multiplying its speed by fAcceleration each frame, and scales
 * it in and out over its lifetime. Outside the client role, at iDestroyAt-10 it switches its
 * attack off and adds itself to the entity master's recall list. Recall bursts it into a ring of
 * straight bullets and sends clients instruction 0 with position, speed, count and the current ID
 * pool. ExplodeLol uses those values to rebuild the ring on clients from the first free IDs.
 * Clients either run the full Update when bRunRegularUpdateOnClient is set or steer toward the
 * server position in UpdatePosition. On a perfect guard it can be reflected, and instruction 2
 * mirrors the reflection on clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_GundamMegabullet : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        float fMaximumAllowedLocalDistance = 5f;
        public int iExistTimer = 0;
        public int iDestroyAt = 100;
        public float fVelocity = 3f;
        /// <summary>
        /// Per-frame speed multiplier; 1 keeps the speed constant.
        /// </summary>
        public float fAcceleration = 1f;
        public float fCurDir;
        public bool bReflectableOnPerfectGuard = false;
        public bool bHitDynamic = true;
        /// <summary>
        /// When true, clients run Update themselves instead of steering toward the server position.
        /// </summary>
        public bool bRunRegularUpdateOnClient = false;
        public Rectangle recOnlyActivateWithin = Rectangle.Empty;
        public int iDelayToCover = 0;
        bool bInDelayUpdate = false;

        public Vector2 v2Direction = Vector2.Zero;

        /// <summary>
        /// Float [0] is required. Optional floats are [1] acceleration, [2] lifetime and [3]
        /// (enables client Update when above 0). Giving [4] means [5] must be given too, as they
        /// form the direction.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            this.fVelocity = p_afInitFloats[0];
            if (p_afInitFloats.Length > 1)
            {
                fAcceleration = p_afInitFloats[1];
            }
            if (p_afInitFloats.Length > 2)
            {
                this.iDestroyAt = (int)p_afInitFloats[2];
            }
            if (p_afInitFloats.Length > 3 && p_afInitFloats[3] > 0)
            {
                bRunRegularUpdateOnClient = true;
            }
            if (p_afInitFloats.Length > 4)
            {
                v2Direction = new Vector2(p_afInitFloats[4], p_afInitFloats[5]);
            }

            iDelayToCover = (int)(CAS.ClientDelayInFrames * 0.85f);
        }

        /// <summary>
        /// The nested catch-up call also takes the bRunRegularUpdateOnClient branch, so catch-up
        /// frames run Update or base ClientUpdate twice.
        /// </summary>
        public override void ClientUpdate()
        {
            if (iDelayToCover > 0 && !bInDelayUpdate)
            {
                bInDelayUpdate = true;
                iDelayToCover--;
                ClientUpdate();
                bInDelayUpdate = false;
            }
            if (bRunRegularUpdateOnClient)
            {
                Update();
                return;
            }
            base.ClientUpdate();
        }

        public override void Update()
        {
            // For example, speed 3 with acceleration 0.9 gives 2.7 and then 2.43. Below 0.2 the
            // speed snaps to 0, so a slowing bullet stops fully instead of creeping.
            fVelocity *= fAcceleration;
            if (fVelocity < .2f)
            {
                fVelocity = 0f;
            }
            this.xTransform.v2Pos += this.v2Direction * this.fVelocity;

            this.xTransform.v2ServerPos = this.xTransform.v2Pos;

            iExistTimer++;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The overrides are rewritten every frame, so hits and knockback follow the
                // current direction, including after a reflect.
                xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Direction;
                xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2Direction;
                // The equality test makes this run once: the attack goes off and the bullet is
                // queued for recall.
                if (iExistTimer == iDestroyAt - 10)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                    Program.GetTheGame().xEntityMaster.lxToRecall.Add(this);
                }
                if (recOnlyActivateWithin != Rectangle.Empty)
                {
                    if (xAttackPhasePlayer.bRegistered)
                    {
                        if (!recOnlyActivateWithin.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
                        {
                            xAttackPhasePlayer.UnregisterCurrent();
                        }
                    }
                    else
                    {
                        if (iExistTimer < iDestroyAt - 10 && recOnlyActivateWithin.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
                        {
                            xAttackPhasePlayer.RegisterCurrent();
                        }
                    }
                }
            }
            else
            {
                // Clients without their own attack handling only stop the bullet at the same frame
                // the server recalls it.
                if (iExistTimer == iDestroyAt - 10)
                {
                    fVelocity = 0f;
                }
            }

            // Same fade-out as the orbit bullet, but it fades in from scale 0 to 1 over the first
            // 20 frames.
            if (iExistTimer >= (iDestroyAt - 10))
            {
                float fModPer = 1f - ((iExistTimer - (iDestroyAt - 10)) / 10f);
                xRenderComponent.fScale = 1.2f * fModPer;
            }
            else if (iExistTimer >= (iDestroyAt - 30))
            {
                float fModPer = ((iExistTimer - (iDestroyAt - 30)) / 20f);
                xRenderComponent.fScale = 1f + fModPer * 0.2f;
            }
            else if (iExistTimer < 20)
            {
                xRenderComponent.fScale = iExistTimer / 20f;
            }

            if (iExistTimer >= iDestroyAt)
            {
                this.bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Client-side steering toward the server position, skipped while a smooth push is active.
        /// Within 1.05 times the speed it snaps, under 5 units it moves at speed, and farther it
        /// moves 1.25 times faster. E.g. speed 3 snaps at 3.1, steps 3 at 4, and steps 3.75 at 8.
        /// </summary>
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client 
                || bRunRegularUpdateOnClient)
            {
                return;
            }
            this.v2Direction = Vector2.Normalize(this.xTransform.v2ServerPos - this.xTransform.v2Pos);
            if (this.xTransform.v2ServerPos != this.xTransform.v2Pos && this.xTransform.v2SmoothPush == Vector2.Zero)
            {
                float fDistance = Vector2.Distance(this.xTransform.v2ServerPos, this.xTransform.v2Pos);
                if (fDistance <= this.fVelocity * 1.05f)
                {
                    this.xTransform.v2Pos = this.xTransform.v2ServerPos;
                }
                else if (fDistance < this.fMaximumAllowedLocalDistance)
                {
                    this.xTransform.v2Pos += v2Direction * this.fVelocity;
                }
                else
                {
                    this.xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
                }
            }
            this.xTransform.DoPush(1f);
        }

        /// <summary>
        /// Only the direction changes; callers set the position first.
        /// </summary>
        private void Reflect(Vector2 v2NewDir)
        {
            v2Direction = v2NewDir;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                this.bDidHitMonster = true;
            }
            // A reflect needs the flag, a shielded hit and a positive perfect-guard bonus. The
            // attack then stops targeting players and neutrals, hits dynamic environment instead,
            // deals triple damage, reverses direction and changes owner to the guarder, and the
            // bullet is not destroyed.
            if (bReflectableOnPerfectGuard && xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                xAttackPhasePlayer.xStats.iBaseDamage *= 3;
                v2Direction *= -1f;
                xSpellOwner = xBaseStats.xOwner;
                SendClientInstruction(2, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2Direction.X, v2Direction.Y);
                return;
            }
            this.bToBeDestroyed = true;
            if (bRunRegularUpdateOnClient)
            {
                // Instruction 1 is sent only when clients run their own Update.
                SendClientInstruction(1);
            }
        }

        /// <summary>
        /// Instruction 0 sets position and explodes with params speed, count and start ID.
        /// Instruction 1 destroys, and instruction 2 sets position and reflects with the new
        /// direction. Other IDs are ignored.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            switch (byInstructionID)
            {
                case 0:
                    xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                    float fVelo = afParams[2];
                    float fAmount = afParams[3];
                    ushort iStartAt = (ushort)afParams[4];
                    ExplodeLol(fAmount, fVelo, iStartAt);
                    break;
                case 1:
                    bToBeDestroyed = true;
                    break;
                case 2:
                    xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                    Reflect(new Vector2(afParams[2], afParams[3]));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the server's ring on the client: effect, sound, self-destruction, then fAmount
        /// children spaced TwoPi/fAmount radians apart, so 16 gives 22.5 degrees.
        /// </summary>
        void ExplodeLol(float fAmount, float fVelo, ushort iStartAt)
        {
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanPurpleShotExplodeB,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.game.xSoundSystem.PlayCue("Phaseman_BigShotExplode", xTransform.v2Pos);

            bToBeDestroyed = true;

            float fAngleBase = MathHelper.TwoPi / fAmount;

            ushort iID = iStartAt;
            for (int i = 0; i < fAmount; ++i)
            {
                while (Program.game.xEntityMaster.dixActiveSpellInstances.ContainsKey(iID)) ++iID;

                float fAccel = 1f;

                Vector2 v2Dir = Utility.RadiansToVector2(fAngleBase * i);
                _EnemySpells_GenericStraightBullet newbie = 
                    Program.GetTheGame()._EntityMaster_AddSpellInstance(iID,
                        SpellCodex.SpellTypes._EnemySpells_MonkBoss_GenericStraightBullet,
                        xSpellOwner, xTransform.v2Pos + new Vector2(0, 0), false,
                        fVelo, fAccel, v2Dir.X, v2Dir.Y) as _EnemySpells_GenericStraightBullet;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    // Newly spawned children on a client are brought forward by the client delay.
                    newbie.CompensateClientDelay();
                }
                newbie.bRunRegularUpdateOnClient = true;
                newbie.xSpellOwner = this.xSpellOwner;
                newbie.fVelocity = fVelo;
                newbie.v2Direction = v2Dir;
                newbie.iDestroyAt = 200;
                newbie.fAcceleration = fAccel;
                newbie.recOnlyActivateWithin = this.recOnlyActivateWithin;
                if (!bHitDynamic)
                {
                    newbie.bHitDynamic = false;
                    // Clearing the current colliders as well keeps an already-built collider from
                    // still hitting dynamic environment.
                    newbie.xAttackPhaseEnvironment.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
                    newbie.xAttackPhaseEnvironment.lxCurrentColliders.Clear();
                }
                // Adds the parent's virtual height so children appear at the height the bullet
                // had.
                newbie.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                newbie.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// Server-side burst: 16 children, or 32 at base difficulty 3, all moving at 1.5 with
        /// constant speed.
        /// </summary>
        public override void Recall()
        {
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanPurpleShotExplodeB,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.game.xSoundSystem.PlayCue("Phaseman_BigShotExplode", xTransform.v2Pos);

            bToBeDestroyed = true;

            float fAmount = 16f;
            float fVelo = 1.5f;

            if (GameSessionData.iBaseDifficulty == 3)
            {
                fAmount = 32f;
            }
            // ISpellInstance.iIDPool is sent as the start ID that ExplodeLol uses on clients.
            SendClientInstruction(0, xTransform.v2Pos.X, xTransform.v2Pos.Y, fVelo, fAmount, ISpellInstance.iIDPool);

            float fAngleBase = MathHelper.TwoPi / fAmount;

            for (int i = 0; i < fAmount; ++i)
            {
                float fAccel = 1f;

                Vector2 v2Dir = Utility.RadiansToVector2(fAngleBase * i);
                _EnemySpells_GenericStraightBullet newbie =
                    Program.GetTheGame()._EntityMaster_AddSpellInstance(
                        SpellCodex.SpellTypes._EnemySpells_MonkBoss_GenericStraightBullet,
                        xSpellOwner, xTransform.v2Pos + new Vector2(0, 0), false,
                        fVelo, fAccel, v2Dir.X, v2Dir.Y) as _EnemySpells_GenericStraightBullet;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    newbie.CompensateClientDelay();
                }
                // Children send no network updates and clients run their Update locally, since
                // they are created on both sides.
                newbie.bSendNetworkUpdates = false;
                newbie.bRunRegularUpdateOnClient = true;
                newbie.xSpellOwner = this.xSpellOwner;
                newbie.fVelocity = fVelo;
                newbie.v2Direction = v2Dir;
                (newbie.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 3f;
                // Children copy the parent's collider layers, shrink the collider radius to 3, and
                // add players and neutrals as targets.
                newbie.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers;
                newbie.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                newbie.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                // In this region the environment phase is unregistered while its collider is
                // changed, then registered again. The collider is set to receive only the time
                // temple puzzle target layer.
                if (Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.TimeTempleInner)
                {
                    newbie.xAttackPhaseEnvironment.UnregisterCurrent();
                    newbie.xAttackPhaseEnvironment.lxCurrentColliders[0].hsSpecialLayers = new HashSet<Collider.SpecialLayer>() { Collider.SpecialLayer.TimeTemplePuzzleTarget };
                    newbie.xAttackPhaseEnvironment.lxCurrentColliders[0].bReceiveSpecialOnly = true;
                    newbie.xAttackPhaseEnvironment.RegisterCurrent();
                }
                newbie.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                // Integer halving of the parent's damage, e.g. 25 gives 12.
                newbie.xAttackPhasePlayer.xStats.iBaseDamage = xAttackPhasePlayer.xStats.iBaseDamage / 2;
                newbie.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                newbie.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                newbie.iDestroyAt = 200;
                newbie.fAcceleration = fAccel;
                newbie.recOnlyActivateWithin = this.recOnlyActivateWithin;
                if (!bHitDynamic)
                {
                    newbie.bHitDynamic = false;
                    newbie.xAttackPhaseEnvironment.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
                }
                newbie.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                newbie.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// Only the player attack phase is unregistered here.
        /// </summary>
        public override void OnDestroy()
        {
            xAttackPhasePlayer.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}
