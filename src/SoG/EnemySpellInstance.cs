/*
 * Two enemy spell instances. The linear shockwave moves along v2Direction each frame and leaves a
 * trail of effects. Its timer drives a fixed timeline of scale-in, a late growth, removal of the
 * player hitbox, shrinking and destruction. A perfect guard reflects it, switches its targets to
 * enemies, raises its damage and sends the new path to clients as a server instruction. The meteor
 * rain controller counts frames and, on any role but client, queues itself on lxToRecall; each
 * Recall picks a random impact point at least 40 units from earlier ones and spawns a fully
 * configured meteor, until iNumberOfMeteors have been placed.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_LinearShockwave : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;//Will apply damage on the offensive shockwave hitbox
        public AttackPhase xAttackPhaseEnvironment;//Will destroy environment that is touched

        #region SpawnInitializers
        //Fields that get initialized when the spell instance is added by some spell
        public Vector2 v2Direction = Vector2.Zero;
        /// <summary>
        /// bScaleOut governs both the growth and the shrink in the last 30 frames; bScaleIn governs
        /// only the growth over the first 14 frames.
        /// </summary>
        public bool bScaleOut = true;
        public bool bScaleIn = true;
        #endregion
        private float fMaximumAllowedLocalDistance = 5f;
        /// <summary>
        /// Distance moved along v2Direction per Update; Init overwrites it with the first init
        /// float.
        /// </summary>
        public float fVelocity = 3;
        /// <summary>
        /// Lifetime in frames. The timeline hangs off it: 30 frames before the end the trail stops,
        /// instruction 1 is sent and growth starts; 10 frames before the end the player hitbox is
        /// unregistered and the wave shrinks.
        /// </summary>
        public int iDestroyAt = 100;
        public bool bReflectableOnPerfectGuard = true;
        public bool bDisableAllNetworking;
        /// <summary>
        /// Multiplies fVelocity every Update. With a value below 1 the wave slows until the speed
        /// drops under 0.2, where Update snaps it to 0.
        /// </summary>
        public float fAcceleration=1f;
        public bool bFadeIn;
        public int iExistTimer;
        public float fCurDir;
        public bool bHomeInOnReflect;
        /// <summary>
        /// Number of frames at the start during which AddEffect spawns nothing.
        /// </summary>
        public int iDontSpawnEffectsFor;
        public SortedAnimated.SortedAnimatedEffects enEffectToSpawn = SortedAnimated.SortedAnimatedEffects._EnemyEffects_LivingPuzzleBlock_ShockwaveBlast;
        public bool bRandomizeEffectStartFrame;
        public Random randVisualOffset;
        private bool bInClientCompensation;
        /// <summary>
        /// Count of extra Update calls the client still owes to catch up with the server.
        /// </summary>
        public int iClientCompensationFrames;

        public _EnemySpells_LinearShockwave() : base()
        {
        }

        /// <summary>
        /// Reads three floats: velocity, then direction X and Y. Compensation is 80% of the client
        /// delay, truncated; a delay of 10 frames gives 8 extra updates.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            fVelocity = p_afInitFloats[0];
            v2Direction = new Vector2(p_afInitFloats[1], p_afInitFloats[2]);
            iClientCompensationFrames = (int)(CAS.ClientDelayInFrames * 0.8f);
        }

        /// <summary>
        /// Runs one Update, then, while compensation frames remain, one nested ClientUpdate. The
        /// flag stops that nested call from recursing again, so each frame gets at most two
        /// Updates. With a counter of 8 the client runs double speed for 8 frames. The decrement
        /// happens only in the outer call, because &amp;&amp; short-circuits while the flag is set.
        /// </summary>
        public override void ClientUpdate()
        {
            Update();
            if (!bInClientCompensation && iClientCompensationFrames-- > 0)
            {
                bInClientCompensation = true;
                ClientUpdate();
                bInClientCompensation = false;
            }
        }

        /// <summary>
        /// Spawns one trail effect at the given position, but only once iExistTimer has reached
        /// iDontSpawnEffectsFor. With randomizing on, the effect starts at a random tick anywhere
        /// in its animation (ticks per frame × end frame), drawn from randVisualOffset when set and
        /// otherwise from the shared visual random.
        /// </summary>
        public void AddEffect(Microsoft.Xna.Framework.Vector2 v2Position)
        {
            if (iExistTimer >= iDontSpawnEffectsFor)
            {
            SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Position, enEffectToSpawn, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            if (bRandomizeEffectStartFrame)
            {
                Animation xAnim = xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation();
                xEffect.xRenderComponent.AsAnimated().fPassedTicks = (randVisualOffset ?? CAS.RandomInVisual).Next(xAnim.iTicksPerFrame * xAnim.iEndFrame);
            }
            }
        }


        public override void Update()
        {
            fVelocity *= fAcceleration;
            if (fVelocity < 0.2f)
            {
                fVelocity = 0f;
            }

                xTransform.v2Pos += (v2Direction * fVelocity);
                xTransform.v2ServerPos = xTransform.v2Pos;

                iExistTimer++;
                // The trail rate comes from the integer speed, capped at 6 so the modulus 7 - v
                // never falls below 1. Speed 3 spawns an effect every 4 frames, speed 6.5 or 9
                // every frame, and speed 0 every 7 frames.
                int iRate50Velocity = (int)(fVelocity);
                if (iRate50Velocity >= 7)
                {
                    iRate50Velocity = 6;
                }
                if (iExistTimer < iDestroyAt - 30 )
                {
                    if ((iExistTimer % (7 - iRate50Velocity)) == 0)
                    {
                        // The effect is placed one more step ahead of the position just reached.
                        AddEffect(xTransform.v2Pos + (v2Direction * fVelocity * 1f));
                    }
                }

                if (iExistTimer > 15)
                {
                    // The environment attack phase starts hitting static environment only once the
                    // timer passes 15.
                    xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
                }

                if (iExistTimer == iDestroyAt - 30)
                {
                    // ID 1 equals ReflectInstructions.AttackEffects, which the client handler
                    // accepts without acting on it.
                    SendClientInstruction(1);
                }
                if (iExistTimer == iDestroyAt - 10)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                }
                if (iExistTimer >= iDestroyAt - 10)
                {
                    // Shrinks over the last 10 frames from 1.2 toward 0. With iDestroyAt 100:
                    // timer 90 gives 1.2, timer 95 gives 0.6, timer 99 gives 0.12.
                    float fScale = 1f - ((iExistTimer - (iDestroyAt - 10)) / 10f);
                    if (bScaleOut)
                    {
                        xRenderComponent.fScale = (1.2f * fScale);
                    }
                }
                else if (iExistTimer >= iDestroyAt - 30 )//this will apply to the point where we disable the attack phase
                {
                    // Grows from 1.0 to just under 1.2 over the 20 frames before the shrink. With
                    // iDestroyAt 100: timer 70 gives 1.0 and timer 80 gives 1.1, which leads into
                    // the shrink's starting 1.2.
                    float fScale = ((iExistTimer - (iDestroyAt - 30)) / 20f);
                    if (bScaleOut)
                    {
                        xRenderComponent.fScale = 1f + (fScale * 0.2f);
                    }
                }
                else if ( iExistTimer < 14)
                {
                    if (bScaleIn)
                    {
                        // The timer was already incremented, so the first Update uses 1. Scale
                        // runs from 0.5 to about 1 (timer 7 gives 0.75), and alpha likewise runs
                        // from 0 to about 1.
                        xRenderComponent.fScale = ((iExistTimer / 14f) * (1f - 0.5f) + 0.5f);
                    }
                    if (bFadeIn)
                    {
                        xRenderComponent.fAlpha = (((float)iExistTimer / 14) * (1f - 0f) + 0f);
                    }
                }
                if (iExistTimer >= iDestroyAt)
                {
                    bToBeDestroyed = true;
                }
        }

        /// <summary>
        /// Movement happens directly in Update through xTransform, so nothing is done here.
        /// </summary>
        public override void UpdatePosition()
        {
        }
        #region MultiplayerReceivers
        //Multiplayer Spell Instance - Set up Receivers
        private void Reflect(Vector2 v2NewDir)
        {
            // Restarting at 15 skips the scale-in branch, re-enables static-environment hits on
            // the next Update, and gives the wave a fresh iDestroyAt - 15 frames.
            v2Direction = v2NewDir;
            iExistTimer = 15;
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            //On our instruction from the server, the shockwave will be forced into the new orientation
            if (byInstructionID == (byte)ReflectInstructions.Reflect)
            {
                // The client snaps to the server's reflect position before taking the new
                // direction. It then gets 65% of the delay as catch-up frames.
                xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                Reflect(new Vector2(afParams[2], afParams[3]));
                iClientCompensationFrames = (int)(CAS.ClientDelayInFrames * 0.65f);
                return;
            }
            if (byInstructionID == (byte)ReflectInstructions.AttackEffects)
            {
                return;
            }
            if (byInstructionID == (byte)ReflectInstructions.Destroy)
            {
                bToBeDestroyed = true;
                return;
            }
        }
        #endregion

        /// <summary>
        /// Any hit that carries stats marks bDidHitMonster. A reflect needs three things:
        /// reflection allowed, a shielded collision, and a positive perfect-guard bonus on the
        /// target. A hit without stats destroys the wave.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if(xBaseStats != null)
            {
                bDidHitMonster = true;
            }

            if (bReflectableOnPerfectGuard && xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                if (xSpellOwner is WorldActor)
                {
                    // If the current owner is a WorldActor whose stats ask for it, a perfect guard
                    // also clears that actor's bUltimateGuard.
                    if ((xSpellOwner as WorldActor).xBaseStats.bDisableUltimateGuardOnPerfectGuard)
                    {
                        (xSpellOwner as WorldActor).xBaseStats.bUltimateGuard = false;
                    }
                }

                Microsoft.Xna.Framework.Vector2 v2NewDir;
                // Homing applies only when the true owner is an enemy. The wave then aims from its
                // own position at that owner; otherwise it simply reverses.
                if (bHomeInOnReflect && xSpellOwner.GetTrueOwner().enEntityType == IEntity.EntityType.Enemy)
                {
                    v2NewDir = Utility.Normalize(xSpellOwner.GetTrueOwner().xTransform.v2Pos - xTransform.v2Pos);
                }
                else
                {
                    v2NewDir = v2Direction * -1f;
                }
                // The direction is normalized for the local move; the vector sent to clients and
                // later stored in v2Direction is the one chosen above, which is unit length when
                // homing.
                Reflect(Utility.Normalize(v2NewDir));
                SendClientInstruction((byte)ReflectInstructions.Reflect, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2NewDir.X, v2NewDir.Y);
                // After a reflect the wave stops hitting players and neutrals and starts hitting
                // enemies and dynamic environment.
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                // Base damage 12 becomes 120, and is then scaled by the Wisp Shield modifier if
                // the guarding player has that effect.
                xAttackPhasePlayer.xStats.iBaseDamage *= 10;//after the shockwave has been reflected it becomes much stronger...
                if(xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player)
                {
                    if ((xBaseStats.xOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.WispShield))
                    {
                        xAttackPhasePlayer.xStats.iBaseDamage = (int)(xAttackPhasePlayer.xStats.iBaseDamage * SpellVariable.Get(SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier));
                    }
                }
                v2Direction = v2NewDir;
                // Ownership moves to the guarding entity's owner, so later reflects and
                // GetTrueOwner calls refer to it.
                xSpellOwner = xBaseStats.xOwner;
                return;
            }
            if (xBaseStats == null)
            {
                bToBeDestroyed = true;
            }
        }

        public override void OnDestroy()
        {
            // Clients are told to destroy their copy unless networking is disabled. Both attack
            // phases are unregistered in every case.
            if (bDisableAllNetworking == false)
            {
                SendClientInstruction((byte)ReflectInstructions.Destroy);
            }
            xAttackPhasePlayer.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();
            base.OnDestroy();
        }

        //Called on Client/Server
        enum ReflectInstructions:byte
        {
            Reflect=0,
            AttackEffects=1,
            Destroy=2,
        };
    }

    public class _EnemySpells_ZhamlaMeteorRainController : ISpellInstance
    {
        /// <summary>
        /// Frame counter. It also becomes each meteor's damage init float and its
        /// iParentRainCounter.
        /// </summary>
        int iCounter = 0;
        public List<Vector2> lv2ImpactLocations = new List<Vector2>();
        public int iNumberOfMeteors;
        public Rectangle recAllowedRectangle;
        public bool bDamageDynamicEnvironment;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            
        }

        /// <summary>
        /// Rejection sampling: it draws points from the logic random until one lies at least 40
        /// units from every earlier impact. The loop ends only if the rectangle still has room for
        /// such a point. With iNumberOfMeteors 5, the fifth Recall marks the controller for
        /// destruction.
        /// </summary>
        public override void Recall()
        {
            Vector2 v2LoLOPos = Vector2.Zero;
            bool bPass = false;
            do
            {
                bPass = true;
                v2LoLOPos = Utility.RandomizePositionInsideRectangle( recAllowedRectangle, CAS.RandomInLogic);
                for (int i = 0; i < lv2ImpactLocations.Count; i++)
                {
                    if (Vector2.Distance(lv2ImpactLocations[i], v2LoLOPos) < 40f)
                    {
                        bPass = false;
                        break;
                    }
                }
            } while (bPass == false);
            lv2ImpactLocations.Add(v2LoLOPos);
            AddNewMeteor(v2LoLOPos);

            if (lv2ImpactLocations.Count >= iNumberOfMeteors)
            {
                bToBeDestroyed = true;
            }
        }

        public void AddNewMeteor(Vector2 v2LoLOPos)
        {
            float fVel = 4f;
            int iDelayBeforeGo = 30;
            int iDamage = iCounter;
            int iTempVar;

            _EnemySpells_ZhamlaMeteorInstance xMeteorInstance;
            // The floats passed here (velocity, 0, delay, counter) are followed by direct field
            // writes. Setup runs after the attack stats are configured, and iBurnDamage is set
            // after Setup.
            xMeteorInstance = (_EnemySpells_ZhamlaMeteorInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_ZhamlaMeteor, GetTrueOwner(), v2LoLOPos, true, fVel, 0, iDelayBeforeGo, iDamage);
            iTempVar = 100;
            xMeteorInstance.xSpellOwner = GetTrueOwner();
            xMeteorInstance.fVelocity = fVel;
            xMeteorInstance.iDelayBeforeGo = iDelayBeforeGo;
            // Each meteor's horizontal direction is left or right at random, drawn from the visual
            // random.
            xMeteorInstance.v2Direction = (CAS.RandomInVisual.Next(2) == 0) ? new Vector2(1f, 0) : new Vector2(-1f, 0);
            // The first collider gets layer bits 1, and Players is added to the layer list;
            // dynamic environment is added only on request.
            xMeteorInstance.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xMeteorInstance.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            if (bDamageDynamicEnvironment)
            {
                xMeteorInstance.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            }
            xMeteorInstance.xAttackPhasePlayer.xStats.fKnockBack = 34;
            xMeteorInstance.xAttackPhasePlayer.xStats.iBaseDamage = iTempVar;
            xMeteorInstance.xAttackPhasePlayer.xStats.fArmorPenetration = 0.5f;
            xMeteorInstance.iParentRainCounter = iCounter;
            xMeteorInstance.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Fire;
            xMeteorInstance.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Magical;
            xMeteorInstance.xAttackPhasePlayer.xStats.iBreakingPower = 10;
            xMeteorInstance.xRenderComponent.fVirtualHeight = 0;
            xMeteorInstance.xRenderComponent.bReSortHeight = true;
            xMeteorInstance.Setup();
            xMeteorInstance.iBurnDamage = iTempVar;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)MeteorInstructions.DestroyGroup)
            {
                bToBeDestroyed = true;
            }
        }

        public override void ClientUpdate()
        {
            Update();
        }

        /// <summary>
        /// Stops counting once destroyed. The spawn interval is 35 - 4 × difficulty frames with a
        /// floor of 15: difficulty 2 gives 27, and difficulty 5 or more gives 15.
        /// </summary>
        public override void Update()
        {
            //We only call Recall on server, as it will propagate to client automatically
            if (bToBeDestroyed)return;
            {
                iCounter += 1;
                
                int iSpawnEvery = 35;
                iSpawnEvery -= (4 * CAS.DifficultySetting);
                if (iSpawnEvery < 15)
                {
                    iSpawnEvery = 15;
                }
                if (iCounter % iSpawnEvery == 0)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Program.game.xEntityMaster.lxToRecall.Add(this);
                    }
                }
            }
        }

        public override void UpdatePosition()
        {
            // Only clients push the transform; the server and other roles return early.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        //Called on Client/Server
        enum MeteorInstructions :byte
        {
            DestroyGroup=0,
        };
    }//LoLO = Lots Of Life Orbs
}
