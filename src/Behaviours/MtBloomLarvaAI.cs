/*
 * Drives a crawling enemy that wanders in one of four directions and drops a trail of motionless
 * gas clouds as it goes. Animation events make it pick a new walk direction or burst into a
 * cluster of clouds. OnUpdate runs the per-tick state machine; on a client, OnClientUpdate only
 * runs the death slide. The server pushes death and action changes to clients through
 * SendClientInstruction and network messages. Hits start a timed anger cycle (states 0, 1, 2) that
 * picks which animation block the next walk uses. Kill sets bGonnaDie, after which both update
 * paths only slide the body along the kill vector.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Every movement, animation and spawn acts on the Enemy given to the constructor and kept in
    /// xOwner.
    /// </summary>
    public class MtBloomLarvaAI : EnemyBehaviour
    {
        /// <summary>
        /// OnUpdate's switch only handles Chillin and Walkin; for any other value the tick ends
        /// after the anger bookkeeping.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack
        }

        /// <summary>
        /// Incremented once per OnUpdate and reset to 0 by network messages; a "Wait" sub-action
        /// holds the update only while this is negative.
        /// </summary>
        private int iCounter = 0;
        private int iNextHardUpdate = 0;
        /// <summary>
        /// Set only by Kill; it blocks a second Kill and hit handling, and turns both update paths
        /// into the death slide.
        /// </summary>
        private bool bGonnaDie = false;
        /// <summary>
        /// Scales v2RandMoveDir each tick during the death slide; starts at 1 and is lowered by
        /// MoveInDeath as the animation advances.
        /// </summary>
        private float fDeathSpeed = 1f;
        private int iCurrentSpeed = 0;

        /// <summary>
        /// After Kill this holds the slide vector that MoveInDeath adds to the position each tick.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        public Action enCurrentAction;
        public string sSubAction = "";
        /// <summary>
        /// iAngerState goes 0 to 1 on a hit, 1 to 2 after 300 counted ticks, and 2 to 0 after 200
        /// ticks or when the next walk animation starts; iAngerCounter counts ticks in the current
        /// state.
        /// </summary>
        private int iAngerState = 0, iAngerCounter = 0;

        public MtBloomLarvaAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;

            if( Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike )
                this.fAggroDistance = 1000f;
        }

        /// <summary>
        /// Anchor of the last trail cloud; Walkin drops a new cloud once the owner is more than 10
        /// units from it.
        /// </summary>
        private Vector2 v2CreatedAcidAt = Vector2.Zero;
        /// <summary>
        /// Holds only the walking-trail clouds, so each burst event can mark them for destruction;
        /// burst clouds are not added here.
        /// </summary>
        public List<_EnemySpells_GasCloud> lxAcidTrails = new List<_EnemySpells_GasCloud>();

        /// <summary>
        /// The server or a single-player host flings the body away from the killer and tells
        /// clients to do the same. The push is scaled by the killer's damage modifier, capped at
        /// 1.5: a modifier of 2.0 turns unit direction (1,0) into (1.5,0).
        /// </summary>
        public override void OnDeathOverride( AttackPhase xKillingAP )
        {
            if( (Program.game.xNetworkInfo).enCurrentRole != NetworkHelperInterface.NetworkRole.Client )
            {
                var v2Dir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fDamageModifier = xKillingAP.xStats.fDamageModifier;
                if( fDamageModifier > 1.5f ) fDamageModifier = 1.5f;
                v2Dir *= fDamageModifier;

                this.Kill(v2Dir);

                // Kill has already switched the animation, so this flag records whether it chose
                // 102 or 103. Clients set iAngerState to 1 from it before running their own Kill.
                int iInt = 
                ( ( this.xOwner.xRenderComponent.iActiveAnimation == 102 || this.xOwner.xRenderComponent.iActiveAnimation == 103 ) ? 1 : 0 );

                // Instruction 0 carries x, y and the flag, read back in InstructionsFromServer.
                this.SendClientInstruction(0, v2Dir.X, v2Dir.Y, iInt);
            }
        }

        public void Kill(Vector2 v2FlyDir)
        {
            if( this.bGonnaDie ) return;

            Program.GetTheGame().xSoundSystem.PlayCue("Larva_Death", this.xOwner, true, false);

            this.iNextHardUpdate = 20000;

            this.xOwner.xBaseStats.UnlistStatusEffect(BaseStats.StatusEffectSource.Chilled);

            // The 100/101 pair is used when the larva is not in anger state 1, or is still in the
            // first 9 frames of a 16-19 animation; otherwise 102/103 is used. A negative X picks
            // the first of each pair, and zero counts as the second.
            if ( this.iAngerState != 1 || 
                ( Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 16, 19) && this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame < 9 )
                )
            {
                if( v2FlyDir.X < 0f )
                    this.xOwner.xRenderComponent.SwitchAnimation(100, Animation.CancelOptions.IgnoreIfPlaying );
                else
                    this.xOwner.xRenderComponent.SwitchAnimation(101, Animation.CancelOptions.IgnoreIfPlaying );
            }
            else
            {
                if( v2FlyDir.X < 0f )
                    this.xOwner.xRenderComponent.SwitchAnimation(102, Animation.CancelOptions.IgnoreIfPlaying );
                else
                    this.xOwner.xRenderComponent.SwitchAnimation(103, Animation.CancelOptions.IgnoreIfPlaying );
            }

                // Combat colliders are switched off and movement colliders become ghosts while the
                // body slides.
                this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement,
                    CollisionComponent.ColliderProperty.Ghost );

            this.v2RandMoveDir = v2FlyDir;
            this.xOwner.xAttackPhase.CancelPhase();

            // Network sync of animation and position is turned off, so each side simulates the
            // slide locally from the same vector.
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;
            this.bGonnaDie = true;
        }

        /// <summary>
        /// Clears the sub-action, so callers that need one must set it after this call.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            this.sSubAction = "";
        }

        /// <summary>
        /// Only the server sends. The write order (byte 1, action as int, sub-action, reset flag)
        /// must match the byVal == 1 branch of OnAdvancedNetworkMessage.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server )
            {
                var msg = this.CreateMessage(false);
                msg.Write((byte)1);
                msg.Write( (int)this.enCurrentAction );
                msg.Write(this.sSubAction);
                msg.Write(bResetCounter);
                this.SendMessage(msg);
            }
        }

        public override void OnClientUpdate()
        {
            if( this.bGonnaDie )
                this.MoveInDeath();
        }

        /// <summary>
        /// A hit spark appears unless the hit was shielded or effects are off. It follows the
        /// victim's transform, sits 10 units up, and its height is raised by the larva's virtual
        /// height.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if ( !xAtColData.bShielded &&
                Program.game.bEffectsOn )
            {
                var xSAnim = Program.game._EffectMaster_AddEffect( 
                    new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded) );

                xSAnim.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                xSAnim.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xSAnim.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
            }
        }

        /// <summary>
        /// afParams[0] and [1] are the slide vector and afParams[2] is the anger flag from
        /// OnDeathOverride.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if( byInstructionID == 0 )
            {
                if( afParams[2] == 1f ) iAngerState = 1; else iAngerState = 0;

                this.Kill(new Vector2(afParams[0], afParams[1]));
            }
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // Type 0 updates the lock-on target, and a null target drops back to Chillin with the
            // counter reset. Type 1 syncs the action; the sub-action is read after ChangeAction
            // because ChangeAction clears it.
            byte byVal = msg.ReadByte();
            if ( byVal == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction( Action.Chillin );
                    iCounter = 0;
                    return;
                }
            }
            else if ( byVal == 1)
            {
                var enNew = (Action)msg.ReadInt32();
                ChangeAction(enNew);
                sSubAction = msg.ReadString();
                if ( msg.ReadBoolean() ) iCounter = 0;
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if ( bGonnaDie ) return;

            if ( !this.bGonnaDie )
            {
                v2RandMoveDir = Vector2.Zero;
            }

            base.OnHitByAttack(xAtColData, xAtPhase);
            // Raises aggro range to at least 500 without shrinking the roguelike value of 1000.
            this.fAggroDistance = Math.Max(this.fAggroDistance, 500f);

            // Animations 12-15 are the state-2 walk block, so a cooling-down larva is not
            // re-angered while walking. Otherwise the hit animation is 16 plus facing: facing 2
            // plays 18.
            if ( iAngerState == 0 && !Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 12, 15 ))
            {
                iAngerState = 1;
                iAngerCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation( (ushort)(16 + xOwner.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying );
            }
        }

        /// <summary>
        /// The first alterable value selects the event: 0 starts the next walk cycle, 10 makes a
        /// small burst and 11 a large one. Clients skip all three and wait for the server.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if ( xIns.xEvent.afAlterableValues[0] == 0 )
            {
                if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client )
                    return;

                // Walk animation = 4 + direction + 4 per anger level, giving blocks 4-7, 8-11 and
                // 12-15. For example, state 1 facing 1 plays 9, and state 2 facing 3 plays 15.
                xOwner.xRenderComponent.SwitchAnimation( (ushort)(4 + GetNewDirection() + (iAngerState == 1 ? 4 : ( iAngerState == 2 ? 8 : 0 )) ), Animation.CancelOptions.RestartIfPlaying );

                // State 2 ends as soon as its walk animation has started, even before the 200-tick
                // timer runs out.
                if( iAngerState == 2 ) iAngerState = 0;
            }
            else if ( xIns.xEvent.afAlterableValues[0] == 10 )
            {
                if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client )
                    return;

                // Existing trail clouds are marked for removal before the burst, skipping ones
                // already marked.
                for( int i = 0; i < this.lxAcidTrails.Count; ++i )
                    if( !this.lxAcidTrails[i].bToBeDestroyed )
                        this.lxAcidTrails[i].PrepareDestroy();

                // Lifetime is 550 plus 150 per difficulty step: difficulty 2 gives 850. Roguelike
                // mode scales it by a spell variable.
                int iLifetime = 550 + CAS.DifficultySetting * 150;
                if ( CAS.GameMode == StateMaster.GameModes.RogueLike )
                    iLifetime = (int)(iLifetime * SpellVariable.Get( SpellVariable.Handle.Enemy_Larva_ArcadeModeAcidDurationMultiplier ) );

                // One cloud within 7 units of the larva plus four more in the loop makes five
                // clouds in all.
                this.v2CreatedAcidAt = xOwner.xTransform.v2Pos + ( Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7f * (float)CAS.RandomInVisual.NextDouble() );
                var ga = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance( (SpellCodex.SpellTypes)(ushort)40040, xOwner,
                    this.v2CreatedAcidAt, true, iLifetime);
                // Clouds hit the larva's current collider layers, stay put and send no network
                // updates. The first parameter is iATK / 4 in integer division, so iATK 10 gives
                // 2.
                ga.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                ga.bSendNetworkUpdates = false;
                ga.fVelocity = 0f;
                ga.fVelocityMultiplier = 0f;
                ga.iDestroyAt = iLifetime;
                ga.afCloudParameters = new float[]{ xOwner.xBaseStats.iATK / 4, 120f };
                ga.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                ga.Setup();

                for( int i = 0; i < 4; ++i )
                {
                    this.v2CreatedAcidAt = xOwner.xTransform.v2Pos + ( Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7f * (float)CAS.RandomInVisual.NextDouble() );
                    ga = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance( (SpellCodex.SpellTypes)(ushort)40040, xOwner,
                        this.v2CreatedAcidAt, true, iLifetime);
                    ga.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    ga.bSendNetworkUpdates = false;
                    ga.fVelocity = 0f;
                    ga.fVelocityMultiplier = 0f;
                    ga.iDestroyAt = iLifetime;
                    ga.afCloudParameters = new float[]{ xOwner.xBaseStats.iATK / 4, 120f };
                    ga.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                    ga.Setup();
                }

                // Resets the trail anchor to the larva, so Walkin drops its next cloud only after
                // 10 more units of movement.
                this.v2CreatedAcidAt = xOwner.xTransform.v2Pos;
            }
            else if ( xIns.xEvent.afAlterableValues[0] == 11 )
            {
                if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client )
                    return;

                for( int i = 0; i < this.lxAcidTrails.Count; ++i )
                    if( !this.lxAcidTrails[i].bToBeDestroyed )
                        this.lxAcidTrails[i].PrepareDestroy();

                // Same lifetime rule as event 10; unlike the trail, elites get no extra length
                // here.
                int iLifetime = 550 + CAS.DifficultySetting * 150;
                if ( CAS.GameMode == StateMaster.GameModes.RogueLike )
                    iLifetime = (int)(iLifetime * SpellVariable.Get( SpellVariable.Handle.Enemy_Larva_ArcadeModeAcidDurationMultiplier ) );

                // One cloud near the larva plus ten spread within 30 units makes eleven clouds.
                this.v2CreatedAcidAt = xOwner.xTransform.v2Pos + ( Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7f * (float)CAS.RandomInVisual.NextDouble() );
                var ga = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance( (SpellCodex.SpellTypes)(ushort)40040, xOwner,
                    this.v2CreatedAcidAt, true, iLifetime);
                ga.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                ga.bSendNetworkUpdates = false;
                ga.fVelocity = 0f;
                ga.fVelocityMultiplier = 0f;
                ga.iDestroyAt = iLifetime;
                ga.afCloudParameters = new float[]{ xOwner.xBaseStats.iATK / 4, 120f };
                ga.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                ga.Setup();

                for( int i = 0; i < 10; ++i )
                {
                    this.v2CreatedAcidAt = xOwner.xTransform.v2Pos + ( Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 30f * (float)CAS.RandomInVisual.NextDouble() );
                    ga = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance( (SpellCodex.SpellTypes)(ushort)40040, xOwner,
                        this.v2CreatedAcidAt, true, iLifetime);
                    ga.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    ga.bSendNetworkUpdates = false;
                    ga.fVelocity = 0f;
                    ga.fVelocityMultiplier = 0f;
                    ga.iDestroyAt = iLifetime;
                    ga.afCloudParameters = new float[]{ xOwner.xBaseStats.iATK / 4, 120f };
                    ga.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                    ga.Setup();
                }

                // Resets the trail anchor as event 10 does.
                this.v2CreatedAcidAt = xOwner.xTransform.v2Pos;
            }
        }

        /// <summary>
        /// Speed drops by rendered frame: 0.85 in the 6-8 range, 0.6 in the 9-10 range and 0 past
        /// 13. Other frames keep the last value. A (1.5,0) vector at frame 7 moves 1.275 units per
        /// tick.
        /// </summary>
        public void MoveInDeath()
        {
            int iFrame = this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if( Utility.IsWithinRange(iFrame, 6, 8) )
                this.fDeathSpeed = 0.85f;
            if( Utility.IsWithinRange(iFrame, 9, 10) )
                this.fDeathSpeed = 0.6f;
            else if( iFrame > 13)
                this.fDeathSpeed = 0f;

            this.xOwner.xTransform.v2Pos += ( this.fDeathSpeed * v2RandMoveDir );
        }

        /// <summary>
        /// Picks a facing from 0-3 and never returns the reverse of the current facing. With facing
        /// 1, direction 3 is removed, leaving 0, 1 and 2.
        /// </summary>
        public byte GetNewDirection()
        {
            byte byCurrent = xOwner.byAnimationDirection;
            byte byNew = byCurrent;

            var lRemaining = new List<byte>( new byte[] { 0, 1, 2, 3 } );
            lRemaining.Remove( (byte)((byCurrent + 2) % 4) );

            // 90% of the time it keeps the current facing, unless a 25-unit ray ahead hits static
            // geometry.
            bool bKeepDir = CAS.RandomInLogic.NextDouble() < 0.9f;
            float fRayLength = 25f;
            if( bKeepDir && Program.game._CollisionMaster_RayCastVsStatic(this.xOwner.xTransform.v2Pos,
                this.xOwner.xTransform.v2Pos + ( Utility.AnimationDirectionToVector2(byNew) * fRayLength ),
                7f, 5, xOwner.xCollisionComponent.ibitCurrentColliderLayer ) )
            {
                bKeepDir = false;
                lRemaining.Remove(byCurrent);
            }

            // It tries random remaining directions until one has a clear ray. If every one is
            // blocked, the last blocked direction tried is returned. On the 10% random turn the
            // current facing stays in the pool and can still be picked.
            if( !bKeepDir )
            {
                while ( lRemaining.Count > 0 )
                {
                    byNew = lRemaining[CAS.RandomInLogic.Next(lRemaining.Count)];

                    if( Program.game._CollisionMaster_RayCastVsStatic(this.xOwner.xTransform.v2Pos,
                this.xOwner.xTransform.v2Pos + ( Utility.AnimationDirectionToVector2(byNew) * fRayLength ),
                7f, 5, xOwner.xCollisionComponent.ibitCurrentColliderLayer ) )
                        lRemaining.Remove( byNew );
                    else
                        lRemaining.Clear();
                }
            }

            return byNew;
        }

        public override void OnUpdate()
        {
            // Both counters tick before the death check, so they keep running while the body
            // slides.
            ++iCounter;
            --iNextHardUpdate;

            if( this.bGonnaDie )
            {
                this.MoveInDeath();
                return;
            }

            if ( this.sSubAction == "Wait" )
            {
                if( iCounter < 0 ) return;
                else this.sSubAction = "";
            }

            if( this.iAngerState > 0 )
            {
                // The anger timer pauses while a 16-19 hit animation plays.
                if( !Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 16, 19) )
                    ++this.iAngerCounter;

                if( this.iAngerState == 1 && this.iAngerCounter >= 300 )
                {
                    this.iAngerState = 2;
                    this.iAngerCounter = 0;
                }
                else if( this.iAngerState == 2 && this.iAngerCounter >= 200 )
                {
                    this.iAngerState = 0;
                    this.iAngerCounter = 0;
                }
            }

            switch( this.enCurrentAction )
            {
            // Chillin starts the calm walk block (4 + direction) whatever the anger state. It
            // moves to Walkin without ChangeAction, so the sub-action is kept; later turns come
            // from animation event 0.
            case Action.Chillin:
                {
                    byte iDir = GetNewDirection();
                    xOwner.xRenderComponent.SwitchAnimation( (ushort)(4 + iDir), Animation.CancelOptions.RestartIfPlaying );
                    enCurrentAction = Action.Walkin;
                    return;
                }


            case Action.Walkin:
                {
                    // Drops a trail cloud every 10 units moved. In roguelike mode, elites get 2.5
                    // times the scaled lifetime.
                    if( Vector2.Distance( v2CreatedAcidAt, xOwner.xTransform.v2Pos ) > 10f )
                    {
                        v2CreatedAcidAt = xOwner.xTransform.v2Pos;
                        int iLifetime = 550 + CAS.DifficultySetting * 150;
                        if ( CAS.GameMode == StateMaster.GameModes.RogueLike )
                        {
                            iLifetime = (int)(iLifetime * SpellVariable.Get( SpellVariable.Handle.Enemy_Larva_ArcadeModeAcidDurationMultiplier ) );
                            if( bIsElite ) iLifetime = (int)(iLifetime * 2.5f );
                        }
                        var ga = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance( (SpellCodex.SpellTypes)(ushort)40040, xOwner,
                            v2CreatedAcidAt, true, iLifetime);
                        ga.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                        ga.bSendNetworkUpdates = false;
                        ga.fVelocity = 0f;
                        ga.fVelocityMultiplier = 0f;
                        ga.iDestroyAt = iLifetime;
                        ga.afCloudParameters = new float[]{ xOwner.xBaseStats.iATK / 4, 120f };
                        ga.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                        ga.Setup();
                        // Tracked so the next burst event can clear the trail.
                        lxAcidTrails.Add(ga);
                    }
                    return;
                }
            }
        }
    }
}
