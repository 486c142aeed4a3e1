/*
 * Moves one projectile of a spell instance, reusing the same Update on clients. In phase 0 it
 * drifts along a slowing launch vector, in phase 1 it homes on v2EndTarget and detonates there,
 * and in phase 3 it flies back to the owner and returns one orb to xParentInstance. Detonation
 * spawns an explosion effect, and unless this is a network client it deals damage with crit and
 * stun rolls. The server tells clients about interruptions and bounce-backs through instruction
 * IDs 0 and 1, and xCubeEffect is kept on the projectile's position each update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public class _Spells_StaticTouchDamage : ISpellInstance
    {
        /// <summary>
        /// Counts updates since the current phase began; each phase change resets it to 0.
        /// </summary>
        public int iExistTimer = 0;
        public int iDamage = 0;

        /// <summary>
        /// The point phase 1 homes on and the spot where Detonate places the explosion and sound.
        /// </summary>
        public Vector2 v2EndTarget;

        public IEffect xCubeEffect;

        /// <summary>
        /// Added to the position each phase-0 update and shrunk to 97% afterward, which ends the
        /// phase.
        /// </summary>
        public Vector2 v2StartDirection;
        public int iTravelTime;

        /// <summary>
        /// Phase values handled here are 0 (launch drift), 1 (homing) and 3 (return to owner).
        /// </summary>
        public int iPhase;

        /// <summary>
        /// Supplies the damage modifier and crit bonuses used in Detonate and is passed along with
        /// the damage.
        /// </summary>
        public AttackPhase xDummyPhase;

        public _Spells_StaticTouchInstance xParentInstance;

        private bool bServerReportHit;

        /// <summary>
        /// Damage goes to this actor on detonation, and phase 0 checks its HP to abort early.
        /// </summary>
        public WorldActor xTargetActor;

        public override void Init( InMessage msg, params float[] p_afInitFloats )
        {

        }

        /// <summary>
        /// Marks both this projectile and its visual for removal, so later Update calls return at
        /// once.
        /// </summary>
        public void Detonate()
        {
            this.bToBeDestroyed = true;
            xCubeEffect.bToBeDestroyed = true;

            Program.game.xSoundSystem.PlayCue( "StaticTouch_Damage", v2EndTarget );

            // The explosion copies the cube's offset, color, height and animation so it matches
            // the orb that produced it.
            SortedAnimated xBlast = Program.game._EffectMaster_AddEffect( new SortedAnimated
                ( this.v2EndTarget, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_StaticTouchOrbExplosion, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded ) );
            xBlast.xRenderComponent.v2OffsetRenderPos = this.xCubeEffect.xRenderComponent.v2OffsetRenderPos;
            xBlast.xRenderComponent.cColor = this.xCubeEffect.xRenderComponent.cColor;
            xBlast.xRenderComponent.fVirtualHeight = xCubeEffect.xRenderComponent.fVirtualHeight;
            // Integer division turns the cube's active animation into the blast's; an active
            // animation of 23 gives 2. The trail effects use the same mapping.
            xBlast.xRenderComponent.AsAnimated().SwitchAnimation( (ushort)( xCubeEffect.xRenderComponent.AsAnimated().iActiveAnimation / 10 ) );

            //deal damage
            if ( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xTargetActor.xBaseStats.iHP > 0 )
            {
                // Only enemies go through the modifier, crit and stun logic; player targets take
                // the raw damage below.
                if ( this.xTargetActor.enEntityType == IEntity.EntityType.Enemy )
                {
                    (this.xTargetActor as Enemy).enHitEffectType = Enemy.HitEffectType.Normal;
                    // The stored damage is overwritten with the modified value, so the crit
                    // multiplier below builds on it.
                    this.iDamage = (int)(iDamage * Program.game._AttackStats_GetDamageModifier( this.xDummyPhase, this.xTargetActor.xBaseStats ) );
                    bool bCrit = false;
                    int iRelevantChance = 0;
                    BaseStats xAUERBAKS_stats = (this.xSpellOwner as WorldActor).xBaseStats;
                    BaseStats xMottagare_stats = this.xTargetActor.xBaseStats;
                    if ( xAUERBAKS_stats != null )
                        iRelevantChance = xAUERBAKS_stats.iCritChanceBonus;

                    // The owner's crit bonus is scaled by the target's vulnerability and
                    // truncated, then flat bonuses are added. Bonus 10 with multiplier 1.5 gives
                    // 15, and flat values of 5 and 0 give 20.
                    iRelevantChance = (int)(iRelevantChance * xMottagare_stats.fCritVulnerabilityMultiplier );
                    iRelevantChance += xMottagare_stats.iCritVulnerabilityFlat + this.xDummyPhase.xStats.iBonusCritFlat;

                    // The roll is 0 to 99, so a chance of 20 with multiplier bonus 0 crits on
                    // rolls 0 to 19, a 20% chance.
                    if ( ( CAS.RandomInLogic.Next( 100 ) ) < ( iRelevantChance * ( 1f + this.xDummyPhase.xStats.fBonusCritMultiplier ) ) )
                        bCrit = true;

                    // While this equipment effect is active, every seventh detonation against an
                    // enemy is forced to crit and the counter returns to 0.
                    if ( ( xSpellOwner as PlayerEntity ).Owner.xEquipment.lenActiveEquipmentEffects.Contains( (EquipmentInfo.SpecialEffect)(ushort)28 ) )
                    {
                        ( xSpellOwner as PlayerEntity ).iLuckyNumberSeventhCounter++;
                        if ( ( xSpellOwner as PlayerEntity ).iLuckyNumberSeventhCounter >= 7 )
                        {
                            ( xSpellOwner as PlayerEntity ).iLuckyNumberSeventhCounter = 0;
                            bCrit = true;
                        }
                    }

                    if ( bCrit )
                    {
                        // CritDMG is a percentage bonus: 50 gives ×1.5, so 40 damage becomes 60
                        // after truncation.
                        float fMultiplier = 1f + xAUERBAKS_stats.GetStatByEnum( EquipmentInfo.StatEnum.CritDMG ) / 100f;
                        iDamage = (int)(iDamage * fMultiplier);
                    }

                    Program.game._Enemy_TakeArbitraryDamage( xTargetActor as Enemy, this.iDamage, bCrit ? (byte)5 : (byte)0, xDummyPhase );

                    //see if we should stun:
                    float fChance = 0f;
                    float fTime = 0f;

                    // Only power levels 3 and 4 can stun; at any other level the chance stays 0
                    // and no roll happens.
                    if ( this.xParentInstance.iPowerLevel == 3 )
                    {
                        fChance = SpellVariable.Get( SpellVariable.Handle.Spells_StaticTouch_StunChanceL3 ) / 100f;
                        // The duration is multiplied by 60 and later truncated to ushort for the
                        // stun call.
                        fTime = SpellVariable.Get( SpellVariable.Handle.Spells_StaticTouch_StunDurationL3 ) * 60f;
                    }
                    else if ( this.xParentInstance.iPowerLevel == 4 )
                    {
                        fChance = SpellVariable.Get( SpellVariable.Handle.Spells_StaticTouch_StunChanceL4 ) / 100f;
                        fTime = SpellVariable.Get( SpellVariable.Handle.Spells_StaticTouch_StunDurationL4 ) * 60f;
                    }

                    if ( fChance > 0f )
                    {
                        PlayerView xCaster = (this.xParentInstance.xSpellOwner as PlayerEntity).Owner;
                        if ( xCaster.xViewStats.GetSkillLevel( SpellCodex.SpellTypes._Talent_CripplingBlast ) > 0 )
                        {
                            // Each talent level scales the chance by the increase percentage: a
                            // chance of 0.2 at level 2 with an increase of 25 becomes 0.2 × 1.5 =
                            // 0.3.
                            fChance *= 1f + xCaster.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast)
                                             * SpellVariable.Get( SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease ) / 100f;
                        }
                        
                        if ( CAS.RandomInLogic.NextDouble() < fChance )
                        {
                            Program.game._Enemy_Stun( (Enemy)this.xTargetActor, (ushort)fTime, false );
                        }
                    }
                }
                else if ( xTargetActor.enEntityType == IEntity.EntityType.Player )
                {
                    // Player targets take the raw damage value, with no modifier, crit or stun
                    // applied.
                    Program.game._Player_TakeDamage( ( xTargetActor as PlayerEntity ).Owner, iDamage, 5 );
                }
            }
        }

        /// <summary>
        /// On a state change the visual fades over 30 updates instead of vanishing, and instruction
        /// 0 tells clients to do the same.
        /// </summary>
        public override void OnGameStateInterrupt( StateMaster.StateInterruptReason byInterruptType )
        {
            if ( byInterruptType == StateMaster.StateInterruptReason.ChangeState )
            {
                Program.game._EntityMaster_AddWatcher( new Watchers.FadeOutRenderComponent( xCubeEffect.xRenderComponent, 30, xCubeEffect, 1f, 0f ), true );

                bToBeDestroyed = true;

                SendClientInstruction_ThroughCutscene( 0 );
            }
        }

        public override void Update()
        {
            // Once destroyed, nothing moves, including the cube-follow step at the end.
            if ( this.bToBeDestroyed )
            {
                return;
            }

            iExistTimer++;

            //move
            if ( iPhase == 0 )
            {
                // Moves first and then decays, so a launch length of 10 drops to 9.7 after one
                // update and falls below 2.3 on the 49th (10 × 0.97^49 ≈ 2.25).
                this.xTransform.v2Pos += v2StartDirection;
                v2StartDirection *= 0.97f;
                // A dead target turns the projectile back at once, and clients are told through
                // instruction 1.
                if ( this.xTargetActor != null && this.xTargetActor.xBaseStats.iHP <= 0 )
                {
                    //interrupt! Enemy already dead, we're bouncing back!
                    iPhase = 3;
                    iExistTimer = 0;
                    SendClientInstruction( 1 );
                }
                else if ( v2StartDirection.Length() < 2.3f )
                {
                    // The phase blocks below are separate ifs, not else-ifs, so homing starts in
                    // the same update that this switch happens.
                    iPhase = 1;
                    iExistTimer = 0;
                }
            }

            if ( iPhase == 1 )
            {
                float fSpeed = 8f;
                // Snaps to the target once it is within one step of 8 units so it never
                // overshoots, then detonates.
                if ( Vector2.Distance( xTransform.v2Pos, v2EndTarget ) < fSpeed )
                {
                    xTransform.v2Pos = v2EndTarget;
                    Detonate();
                }
                else
                {
                    // Moves 8 units per update straight at the target each update.
                    Vector2 advance = Utility.Normalize( v2EndTarget - xTransform.v2Pos );
                    xTransform.v2Pos += advance * fSpeed;

                    _Effect_MovingAnimated testEffect;
                    // Spawns one trail particle per update near the orb, moving slowly along its
                    // path and styled like the cube.
                    testEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated
                                (xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos + Utility.RandomizeVector2Direction(CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_StaticTouchOrbTrail, advance * 0.2f, 100));

                    testEffect.xRenderComponent.v2OffsetRenderPos = this.xCubeEffect.xRenderComponent.v2OffsetRenderPos;
                    testEffect.xRenderComponent.cColor = this.xCubeEffect.xRenderComponent.cColor;
                    testEffect.xRenderComponent.AsAnimated().SwitchAnimation( (ushort)( xCubeEffect.xRenderComponent.AsAnimated().iActiveAnimation / 10 ) );
                }
            }

            //travel back
            if ( iPhase == 3 )
            {
                float fSpeed = 8f;
                // Tracks the owner's current position each update, so the return follows a moving
                // caster.
                Vector2 v2PositionOfRelevantTarget = xParentInstance.xSpellOwner.xTransform.v2Pos;
                if ( Vector2.Distance( xTransform.v2Pos, v2PositionOfRelevantTarget ) < fSpeed )
                {
                    xCubeEffect.bToBeDestroyed = true;
                    bToBeDestroyed = true;
                    // Only the non-client side adds the orb back; clients just remove their
                    // visuals.
                    if ( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client )
                        ( xParentInstance ).AddOrbs( 1, true );
                }
                else
                {
                    Vector2 advance = Utility.Normalize( v2PositionOfRelevantTarget - xTransform.v2Pos );
                    xTransform.v2Pos += advance * fSpeed;

                    _Effect_MovingAnimated testEffect;
                    testEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated
                                (xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos + Utility.RandomizeVector2Direction(CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_StaticTouchOrbTrail, advance * 0.2f, 100));

                    testEffect.xRenderComponent.v2OffsetRenderPos = this.xCubeEffect.xRenderComponent.v2OffsetRenderPos;
                    testEffect.xRenderComponent.cColor = this.xCubeEffect.xRenderComponent.cColor;
                    testEffect.xRenderComponent.AsAnimated().SwitchAnimation( (ushort)( xCubeEffect.xRenderComponent.AsAnimated().iActiveAnimation / 10 ) );
                }
            }

            // The visual follows the projectile after every update that does not return early.
            xCubeEffect.xTransform.v2Pos = xTransform.v2Pos;
        }


        /// <summary>
        /// Clients run the same phase logic locally; only damage and orb refunds are limited to the
        /// non-client side.
        /// </summary>
        public override void ClientUpdate()
        {
            Update();
        }


        public override void UpdatePosition()
        {

        }

        public override void InstructionsFromServer( byte byInstructionID, params float[] afParams )
        {
            // Instruction 0 mirrors OnGameStateInterrupt; the destroyed check keeps the fade
            // watcher from being added twice.
            if ( byInstructionID == 0 )
            {
                //Interrupted! Make quick!
                if ( !this.bToBeDestroyed )
                {
                    this.bToBeDestroyed = true;
                    Program.game._EntityMaster_AddWatcher( new Watchers.FadeOutRenderComponent( xCubeEffect.xRenderComponent, 30, xCubeEffect, 1f, 0f ), true );
                }
            }
            else if ( byInstructionID == 1 )
            {
                //the enemy's already dead!
                iPhase = 3;
                // Instruction 1 matches the server's dead-target branch, so clients also head back
                // to the owner.
                iExistTimer = 0;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
