/*
 * Drives a large enemy projectile that moves in a straight line, scales in, swells near its end,
 * shrinks away and bursts into a ring of smaller straight bullets. Init reads speed, acceleration,
 * lifetime, client mode and direction from the spawn floats. On the host, Update keeps the attack
 * aimed along the motion and toggles it against an optional activation rectangle. One sixth of a
 * second before the end it adds itself to the recall list; Recall spawns the ring and sends
 * instruction 0 so clients build the same ring in ExplodeLol. Clients either run Update themselves
 * or steer toward the server position in UpdatePosition, and they follow reflect and destroy
 * instructions from the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Big bullet. Reflectable if a perfect guard is performed using the optional property. Bursts into a ring of smaller bullets when its lifetime runs out.
    /// </summary>
    public class _EnemySpells_PhasemanMegabullet : ISpellInstance
    {
        /// <summary>
        /// The attack this bullet hits with. Update, OnAttackHit and OnDestroy register, unregister
        /// and reconfigure it.
        /// </summary>
        public AttackPhase xAttackPhasePlayer;
        /// <summary>
        /// Counts Update calls. Every timing test compares it with iDestroyAt and with fractions of
        /// CAS.iFrameRate.
        /// </summary>
        public int iExistTimer = 0;

        /// <summary>
        /// Direction of movement.
        /// </summary>
        public Vector2 v2Direction = Vector2.Zero;
        /// <summary>
        /// Movement speed in pixels per update.
        /// </summary>
        public float fVelocity = 3f;
        /// <summary>
        /// Movement facing angle.
        /// </summary>
        public float fCurDir = 0;
        /// <summary>
        /// Lifetime in frames since initiation.
        /// </summary>
        public int iDestroyAt = 100;
        /// <summary>
        /// Acceleration of head. Number that is multiplied with fVelocity on each update. Default is 1. Going below 1 will cause the bullet to slow down, above 1 will cause it to speed up.
        /// </summary>
        public float fAcceleration = 1f;
        /// <summary>
        /// Updating is not done on the normal position updating when the bullet runs on client (running on client that's not the server). Instead the update function is called normally.
        /// Costs time over bandwith.
        /// </summary>
        public bool bRunRegularUpdateOnClient = false;
        /// <summary>
        /// When set, a shielded hit on a target with a positive perfect-guard bonus reverses the
        /// bullet instead of destroying it.
        /// </summary>
        public bool bReflectableOnPerfectGuard = false;

        /// <summary>
        /// Rectangle.Empty turns the check off. Otherwise the host keeps the attack registered only
        /// while the bullet's position lies inside.
        /// </summary>
        public Rectangle recOnlyActivateWithin = Rectangle.Empty;

        /// <summary>
        /// A value of 0 or more replaces the session difficulty when the burst size is chosen.
        /// </summary>
        public int iOverrideDifficulty = -1;
        /// <summary>
        /// Used only by the host's Recall; the client ring built in ExplodeLol does not set damage.
        /// </summary>
        public int iDamageOfSpawnedBullets = 80;
        public bool bInheritShieldProperties;
        /// <summary>
        /// When set, ring bullets created in Recall skip dynamic hits and static registration.
        /// </summary>
        public bool bSpawnedBulletsDoNotColliderWithEnvironment;

        public _EnemySpells_PhasemanMegabullet()
        {
        }

        /// <summary>
        /// Reads the float slots: [0] speed, [1] acceleration, [2] lifetime in frames, [3] enables
        /// client-side Update when above 0, and [4] and [5] the direction's X and Y. Six floats are
        /// needed once a direction is given.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            fVelocity = p_afInitFloats[0];

            if (p_afInitFloats.Length > 1)
                fAcceleration = p_afInitFloats[1];
            if (p_afInitFloats.Length > 2)
                iDestroyAt = (int)p_afInitFloats[2];
            if (p_afInitFloats.Length > 3 && p_afInitFloats[3] > 0)
                bRunRegularUpdateOnClient = true;
            if (p_afInitFloats.Length > 4)
                v2Direction = new Vector2(p_afInitFloats[4], p_afInitFloats[5]);

            // With a client delay of 10 frames this is (int)8.5 = 8 frames to catch up.
            iDelayToCover = (int)(CAS.ClientDelayInFrames * 0.85f);
        }
        public override void ClientUpdate()
        {
            // While delay remains, each client frame runs one nested extra update before the
            // normal one, so 8 frames of delay are made up over the next 8 frames. bInDelayUpdate
            // stops the nested call from recursing any further.
            if (iDelayToCover > 0 && !bInDelayUpdate)
            {
                bInDelayUpdate = true;
                iDelayToCover--;
                this.ClientUpdate();
                bInDelayUpdate = false;
            }

            if (bRunRegularUpdateOnClient)
                Update();
            else
                base.ClientUpdate();
        }

        /// <summary>
        /// Extra client updates still owed. Init sets it and ClientUpdate counts it down.
        /// </summary>
        public int iDelayToCover = 0;
        bool bInDelayUpdate = false;

        /// <summary>
        /// Beyond this many pixels from the server position, UpdatePosition moves at 1.25 times the
        /// speed to catch up.
        /// </summary>
        float fMaximumAllowedLocalDistance = 5f;

        public override void Update()
        {
            // With an acceleration below 1 the speed decays. Once it falls under 0.2 it snaps to 0
            // and stays there, since 0 times any factor is 0.
            fVelocity *= fAcceleration;
            if (fVelocity < 0.2f)
                fVelocity = 0;

            //normal update.
            xTransform.v2Pos += v2Direction * fVelocity;
            // Keeping the server position equal to the moved position leaves nothing for
            // UpdatePosition to correct on a machine that runs this update.
            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Direction;
                xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2Direction;

                // The equality test fires on exactly one frame: with iDestroyAt 100 and a frame
                // rate of 60, frame 100 - 60 / 6 = 90. On that frame the attack is unregistered
                // and the bullet is added to the entity master's lxToRecall list.
                if (iExistTimer == iDestroyAt - CAS.iFrameRate / 6)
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
                        // Re-registering is allowed only before the recall frame, so a bullet that
                        // re-enters the rectangle while shrinking does not register its attack
                        // again.
                        if (iExistTimer < iDestroyAt - CAS.iFrameRate / 6 && recOnlyActivateWithin.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
                        {
                            xAttackPhasePlayer.RegisterCurrent();
                        }
                    }
                }
            }
            else
            {
                if (iExistTimer == iDestroyAt - CAS.iFrameRate / 6)
                {
                    // The client stops the bullet on the same frame the host queues its recall.
                    fVelocity = 0;
                }
            }

            // The scale windows are checked latest first. With iDestroyAt 100 and a frame rate of
            // 60, frames 90 to 100 shrink from 1.2 to 0 (frame 95 gives 1 - 5 / 10 = 0.5, a scale
            // of 0.6). Frames 70 to 89 grow from 1 toward 1.2, and frames 0 to 19 grow in from 0
            // to 1.
            if (iExistTimer >= iDestroyAt - CAS.iFrameRate / 6)
            {
                float fSD = 1f - (((float)(iExistTimer - (iDestroyAt - CAS.iFrameRate / 6)) / (CAS.iFrameRate / 6)));
                xRenderComponent.fScale = 1.2f * fSD;
            }
            else if (iExistTimer >= iDestroyAt - CAS.iFrameRate / 2)
            {
                float fRatio = (float)(iExistTimer - (iDestroyAt - CAS.iFrameRate / 2)) / ((CAS.iFrameRate / 3));
                xRenderComponent.fScale = 1f + fRatio * 0.2f;
            }
            else if (iExistTimer < CAS.iFrameRate / 3)
                xRenderComponent.fScale = ((float)iExistTimer) / (CAS.iFrameRate / 3);

            if (iExistTimer >= iDestroyAt)
            {
                //Found to be destroyable
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            // Only clients that do not run Update themselves steer toward the server position. The
            // host and self-updating clients return at once.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client || bRunRegularUpdateOnClient)
                return;

            // On these clients the direction is overwritten on each call to point from the local
            // position toward the server position.
            v2Direction = Vector2.Normalize(xTransform.v2ServerPos - xTransform.v2Pos);
            if (xTransform.v2ServerPos != xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero)
            {
                float fDist = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);
                // Within 1.05 times the speed it snaps to the server position. Under
                // fMaximumAllowedLocalDistance it moves at normal speed, and farther away it moves
                // 25 percent faster.
                if (fDist <= fVelocity * 1.05f)
                    xTransform.v2Pos = xTransform.v2ServerPos;
                else if (fDist < fMaximumAllowedLocalDistance)
                    xTransform.v2Pos += v2Direction * fVelocity;
                else
                    xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
            }

            // Applied on every call, whether or not the position was corrected.
            xTransform.DoPush(1f);
        }

        /// <summary>
        /// Changes only the direction; speed, position and layers are left as they are.
        /// </summary>
        private void Reflect(Vector2 v2NewDir)
        {
            v2Direction = v2NewDir;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if(xBaseStats != null) //if the hit target is a monster.
                bDidHitMonster = true; //just to note that the bullet hit atleast one monster.

            // A reflect needs all three: the option set, a shielded hit and a positive
            // perfect-guard bonus on the target's stats.
            if (bReflectableOnPerfectGuard && xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                // Swapping these layers stops the bullet from hitting players and neutrals and
                // lets it hit the dynamic environment on the way back.
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                // The returned shot deals three times its previous damage.
                xAttackPhasePlayer.xStats.iBaseDamage *= 3;

                v2Direction *= -1;
                // The guarding target's owner now owns the bullet, so a ring spawned from it later
                // takes that owner.
                xSpellOwner = xBaseStats.xOwner;
                // Clients receive the position and new direction through instruction 2. The return
                // skips the destroy below, so the bullet keeps flying.
                SendClientInstruction(2, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2Direction.X, v2Direction.Y);
                return;
            }
            else
                bToBeDestroyed = true;

            // Clients running their own Update ignore server positions, so instruction 1 tells
            // them to destroy their copy.
            if(bRunRegularUpdateOnClient)
                this.SendClientInstruction(1);
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                // Recall sends speed before count, so afParams[2] holds the speed and afParams[3]
                // the count despite these local names. Passing them swapped into ExplodeLol's
                // (amount, velocity) order gives the right values back.
                float fAmount = afParams[2];
                float fSpeed = afParams[3];
                // This is the host's ISpellInstance.iIDPool at burst time, used as the first ID
                // for the client's ring.
                ushort iSpellStart = (ushort)afParams[4];

                ExplodeLol(fSpeed, fAmount, iSpellStart);
            }
            else if (byInstructionID == 1)
            {
                bToBeDestroyed = true;
            }
            else if (byInstructionID == 2)
            {
                // The position is set before the direction, so the reflected path starts from the
                // same point as on the host.
                xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                Reflect(new Vector2(afParams[2], afParams[3]));
            }
        }

        /// <summary>
        /// Builds the client's copy of the ring that Recall makes on the host, with the same
        /// effect, sound, bullet count and speed. It uses explicit IDs and does not apply Recall's
        /// collider, layer and damage settings.
        /// </summary>
        private void ExplodeLol(float fAmount, float fVelo, ushort iStartAt)
        {
            Program.game._EffectMaster_AddEffect(new SortedAnimated(
                xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanPurpleShotExplodeB, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.game.xSoundSystem.PlayCue("Phaseman_BigShotExplode", xTransform.v2Pos);
            this.bToBeDestroyed = true;
            // 16 bullets are spaced 2π / 16 apart, which is 22.5 degrees, starting at angle 0.
            float fDeltaAngle = MathHelper.TwoPi / fAmount;
            // The ID search starts at the host's pool value and skips every ID already in
            // dixActiveSpellInstances.
            ushort iSpellInstanceID = iStartAt;
            for (int j = 0; j < fAmount; j++)
            {
                while (Program.game.xEntityMaster.dixActiveSpellInstances.ContainsKey(iSpellInstanceID)) iSpellInstanceID++;

                float fAccel = 1;
                Vector2 v2Dir = Utility.RadiansToVector2(fDeltaAngle * j);
                _EnemySpells_GenericStraightBullet xHead;

                xHead =
                    (_EnemySpells_GenericStraightBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellInstanceID, SpellCodex.SpellTypes._EnemySpells_StraightBullet, xSpellOwner,
                        xTransform.v2Pos + new Vector2(0, 0), false, fVelo, fAccel, v2Dir.X, v2Dir.Y);
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    xHead.CompensateClientDelay();
                xHead.bRunRegularUpdateOnClient = true;
                xHead.xSpellOwner = xSpellOwner;
                xHead.fVelocity = fVelo;
                xHead.v2Direction = v2Dir;
                // Ring bullets live 200 frames and share this bullet's activation rectangle and
                // added render height.
                xHead.iDestroyAt = 200;
                xHead.fAcceleration = fAccel;
                xHead.recOnlyActivateWithin = this.recOnlyActivateWithin;
                xHead.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                xHead.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        public override void Recall()
        {
            Program.game._EffectMaster_AddEffect(new SortedAnimated(
                xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanPurpleShotExplodeB, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.game.xSoundSystem.PlayCue("Phaseman_BigShotExplode", xTransform.v2Pos);
            this.bToBeDestroyed = true;
            // Spawns 16 bullets at speed 2, or 32 when the effective difficulty is 3.
            // iOverrideDifficulty takes precedence when it is 0 or more.
            float fAmount = 16;
            float fSpeed = 2f;
            if ((iOverrideDifficulty >= 0 ? iOverrideDifficulty : GameSessionData.iBaseDifficulty) == 3)
                fAmount = 32;
            // Sent before spawning and carries the pool ID, so clients number their ring from the
            // same starting point.
            SendClientInstruction(0, xTransform.v2Pos.X, xTransform.v2Pos.Y, fSpeed, fAmount, ISpellInstance.iIDPool);
            float fDeltaAngle = MathHelper.TwoPi / fAmount;
            for (int j = 0; j < fAmount; j++)
            {
                float fAccel = 1;
                Vector2 v2Dir = Utility.RadiansToVector2(fDeltaAngle * j);
                _EnemySpells_GenericStraightBullet xHead;

                xHead = (_EnemySpells_GenericStraightBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_StraightBullet, xSpellOwner,
                    xTransform.v2Pos + new Vector2(0, 0), false, fSpeed, fAccel, v2Dir.X, v2Dir.Y);
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    xHead.CompensateClientDelay();
                // Clients build their own ring from instruction 0 and run each bullet's Update
                // locally, so these bullets send no network updates.
                xHead.bSendNetworkUpdates = false;
                xHead.bRunRegularUpdateOnClient = true;
                xHead.xSpellOwner = xSpellOwner;
                xHead.fVelocity = fSpeed;
                xHead.v2Direction = v2Dir;
                ((SphereCollider)xHead.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;
                xHead.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers;
                xHead.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xHead.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xHead.xAttackPhasePlayer.xStats.fKnockBack = 20;
                xHead.xAttackPhasePlayer.xStats.iBaseDamage = iDamageOfSpawnedBullets;
                if (bInheritShieldProperties)
                {
                    xHead.xAttackPhasePlayer.xStats.enShieldCrush = xAttackPhasePlayer.xStats.enShieldCrush;
                }
                if (bSpawnedBulletsDoNotColliderWithEnvironment)
                {
                    // Turns off dynamic hits and static registration for the ring bullets.
                    xHead.bHitDynamic = false;
                    xHead.iRegisterAgainstStaticAt = -1;
                }
                // Ring bullets always deal neutral physical damage, whatever this bullet's element
                // and type.
                xHead.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                xHead.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                xHead.iDestroyAt = 200;
                xHead.fAcceleration = fAccel;
                xHead.recOnlyActivateWithin = this.recOnlyActivateWithin;
                xHead.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                xHead.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        public override void OnDestroy()
        {
            // Unregistering here keeps the attack from outliving the bullet.
            xAttackPhasePlayer.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}
