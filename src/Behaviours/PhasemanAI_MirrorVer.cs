/*
 * Runs one of a pair of mirrored boss enemies as a frame-counted state machine keyed by
 * enCurrentAction. When both enemies are idle, the leader chooses the next scripted step for
 * itself and its partner from iActionsDone. The Enter*, PhaseTo and dash-start methods set up a
 * state and send a numbered client instruction. OnUpdate then advances that state each frame and
 * fires bullets through the Fire* helpers. On clients, InstructionsFromServer replays the same
 * calls with the server's bullet ID start and random seed, so bullets each peer spawns locally get
 * matching IDs and angles. A negative iCounter works as a wait before a state acts.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;
namespace Behaviours
{
	public class PhasemanAI_MirrorVer : EnemyBehaviour
	{
		/// <summary>
		/// Frame counter, raised once per active update. States compare it against thresholds.
		/// Setting it negative delays the next step: -20 leaves a Chillin enemy idle for 20 frames,
		/// because the leader only acts once iCounter &gt;= 0.
		/// </summary>
		public int iCounter;
		/// <summary>
		/// Set once by Kill. After that, OnUpdate only counts frames, and further Kill calls return
		/// at once.
		/// </summary>
		bool bGonnaDie;
		Vector2 v2RandMoveDir = Vector2.Zero;
		int iCurrentSpeed;

		public Action enCurrentAction;
		/// <summary>
		/// "Wait" makes OnUpdate return early until iCounter reaches 0. ChangeAction clears it.
		/// </summary>
		public string sSubAction = "";
		/// <summary>
		/// Set only on the leader, at frame 100 of FinalBlastPrepare. It is kept so
		/// BreakMirrorVersion can stop the sound.
		/// </summary>
		SoundSystem.CueWrapper cueFinalCharge;
		/// <summary>
		/// Holds the mid-phase sound between the two animation callbacks, so the end callback can
		/// stop it.
		/// </summary>
		SoundSystem.CueWrapper cueDuringPhaseShift;

		/// <summary>
		/// Set on both enemies by PairPhasemen. OnUpdate reads it only when bIsLeader is true.
		/// </summary>
		public PhasemanAI_MirrorVer xPartner;
		public bool bIsLeader;

		/// <summary>
		/// Spread source for mega and mix volleys. The server reseeds it from a seed it also sends
		/// in instructions 3 and 11, so clients draw the same angles in the same order.
		/// </summary>
		Random randMegaShot = new Random();
		float fMegaBulletVelocity = 4f;

		/// <summary>
		/// Next spell ID for bullets spawned with an explicit ID. FireMegaBullet and
		/// FireGenericBullet (with bSendToClients false) post-increment it. The server points it at
		/// a block reserved from ISpellInstance.iIDPool, and clients receive the same start value.
		/// </summary>
		ushort iBulletIDStart = 0;
		int iBulletsToShoot;
		int iBulletsFired;

		/// <summary>
		/// Frames added to the wait before each follow-up dash. SetWorstClientDelay caps it at 10.
		/// </summary>
		int iWorstNetworkDelay;

		/// <summary>
		/// Animation direction of the current dash, in the range 0–3. (dir + 2) % 4 gives the
		/// opposite direction.
		/// </summary>
		byte bySuperPhaseDir;
		/// <summary>
		/// Height in pixels of the dash hitbox and of its red warning boxes.
		/// </summary>
		int iSuperPhaseDamageHitboxWidth = 25;
		/// <summary>
		/// Attack phase of the current dash. It is unregistered before a new dash builds its own,
		/// and again 20 frames into a dash.
		/// </summary>
		AttackPhase xSuperPhaseAP;
		/// <summary>
		/// Limits each dash to one pair of mega shots, fired the first frame the enemy is inside
		/// the home rectangle.
		/// </summary>
		bool bHasSpawnedMegaShotThisDash = false;
		/// <summary>
		/// Index of the leader's next scripted step. It is read and raised only in the leader
		/// branch of OnUpdate.
		/// </summary>
		public int iActionsDone = 0;

		public Vector2 v2PhaseTarget;
		/// <summary>
		/// Animation switched to on arrival: 12 plus the facing direction given to PhaseTo.
		/// </summary>
		public ushort iAnimationAtPhaseEnd;

		/// <summary>
		/// Links the two enemies both ways and gives the leader flag to exactly one of them. The
		/// leader drives both through the script, so pairing must happen before the leader first
		/// reaches the idle check in OnUpdate.
		/// </summary>
		public void PairPhasemen( PhasemanAI_MirrorVer xPartner, bool bIsLeader ) {
			this.xPartner = xPartner;
			xPartner.xPartner = this;
			this.bIsLeader = bIsLeader;
			xPartner.bIsLeader = !bIsLeader;
		}

		public PhasemanAI_MirrorVer(Enemy xEnemy)
		{
			this.xOwner = xEnemy;
			// In RogueLike mode the enemy starts with an aggro distance of 1000 instead of the
			// base default.
			if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike) {
				this.fAggroDistance = 1000f;
			}
		}

		public override void MakeAgressive()
		{
			fAggroDistance = 1000;
		}

		/// <summary>
		/// Only a non-client (server or single player) runs the kill. It then sends instruction 0,
		/// so every client runs Kill locally as well.
		/// </summary>
		public override void OnDeathOverride( AttackPhase xKillingAP ) {
			if ( Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client ) {
				Vector2 v2KnockBack = Utility.Normalize( this.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos );
				float fKillingForce = xKillingAP.xStats.fDamageModifier;
				if ( fKillingForce > 1.5f )
					fKillingForce = 1.5f;

				v2KnockBack *= fKillingForce;

				this.Kill();
				this.SendClientInstruction( 0 );
			}
		}

		/// <summary>
		/// Turns off combat colliders, makes movement colliders ghosts and cancels the running
		/// attack. It then stops position and animation syncing so the dying enemy is no longer
		/// pulled back by server updates. The bGonnaDie guard makes repeated calls harmless.
		/// </summary>
		public void Kill() {
			if ( this.bGonnaDie )
				return;

			this.xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.Combat );
			this.xOwner.xCollisionComponent.SetPropertyInGroup( CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost );

			this.xOwner.xAttackPhase.CancelPhase();

			this.xOwner.bSyncAnimationWithServer = false;
			this.xOwner.bSyncNetworkPosition = false;
			this.bGonnaDie = true;
		}

		/// <summary>
		/// Clearing the sub-action here ends any "Wait" left over from the previous action.
		/// </summary>
		void ChangeAction( Action enChangeTo ) {
			enCurrentAction = enChangeTo;
			sSubAction = "";
		}

		/// <summary>
		/// Only the server writes this message: type byte 1, action as int, sub-action string, then
		/// the reset flag. OnAdvancedNetworkMessage reads these in the same order, so both sides
		/// must change together.
		/// </summary>
		void SendAction( bool bResetCounter ) {
			if ( Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server ) {
				OutMessage om = this.CreateMessage( false );

				om.Write( (byte)1 );
				om.Write( (int)enCurrentAction );
				om.Write( sSubAction );
				om.Write( bResetCounter );

				this.SendMessage( om );
			}
		}

		public override void OnAttackHit( AttackCollisionData xAtColData, BaseStats xBaseStats ) {
			// Shielded hits get no impact effect. Unshielded hits spawn one only when effects are
			// enabled.
			if ( !xAtColData.bShielded ) {
				if (Program.game.bEffectsOn) {
					IEffect xEff = Program.game._EffectMaster_AddEffect( new SortedAnimated( xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded ) );
					xEff.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
					// The effect follows the attacker's transform and is raised by this enemy's
					// virtual height, so it tracks the hit point as the attacker moves.
					xEff.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
					xEff.xRenderComponent.v2OffsetRenderPos = new Microsoft.Xna.Framework.Vector2( 0, -10 );
				}
			}
		}

		public override void OnHitByAttack( AttackCollisionData xAtColData, AttackPhase xAtPhase ) {
			base.OnHitByAttack( xAtColData, xAtPhase );
			// Being hit raises aggro distance to at least 500 but never lowers it. A distance of
			// 1000 stays 1000.
			this.fAggroDistance = Math.Max(this.fAggroDistance, 500f);
		}

		public override void OnAdvancedNetworkMessage( InMessage msg ) {
			Byte bType = msg.ReadByte();
			// Type 0 updates the locked target. If no actor comes back, the enemy drops to Chillin
			// with its counter at 0.
			if ( bType == 0 ) {
				this.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor( msg );
				if ( this.xPlayerLockedOnto == null ) {
					this.ChangeAction( Action.Chillin );
					this.iCounter = 0;
					return;
				}
			} else if ( bType == 1 ) {
				Action enNewAction = (Action)msg.ReadInt32();
				// ChangeAction clears sSubAction first, so the sub-action read next survives.
				this.ChangeAction( enNewAction );
				this.sSubAction = msg.ReadString();
				bool bResetCounter = msg.ReadBoolean();
				if ( bResetCounter )
					this.iCounter = 0;
			}
		}

		/// <summary>
		/// Numbered instructions from the server arrive as floats, so IDs, directions, counts and
		/// seeds are cast back before use. Each number matches a SendClientInstruction call in this
		/// class. Where a bullet ID start is carried, it is stored before the Enter* call, because
		/// the Enter* methods only reserve IDs off the client.
		/// </summary>
		public override void InstructionsFromServer( byte byInstructionID, params float[] afParams ) {
            if (byInstructionID == 0)
            {
                this.Kill();
            }
            else if (byInstructionID == 1) {
				this.PhaseTo( new Vector2( afParams[0], afParams[1] ), (byte)afParams[2] );
			}
            else if (byInstructionID == 2)
            {
                this.iBulletIDStart = (ushort)afParams[0];
				this.EnterRegularBulletBlast( (byte)afParams[1], (int)afParams[2] );
			}
            else if (byInstructionID == 3)
            {
                this.iBulletIDStart = (ushort)afParams[0];
                // The seed must be installed before EnterMegaBulletBlast, because on a client that
                // method keeps the existing randMegaShot.
                this.randMegaShot = new Random( (int)afParams[3] );
				this.EnterMegaBulletBlast( (byte)afParams[1], (int)afParams[2] );
			}
            else if (byInstructionID == 4)
            {
                this.iBulletIDStart = (ushort)afParams[0];
				this.EnterSuperPhasing( (byte)afParams[1], (int)afParams[2], (int)afParams[3] );
			}
            else if (byInstructionID == 5)
            {
                this.iBulletIDStart = (ushort)afParams[0];
				this.SuperPhaseOnHorizontalLine_ContinueAfter( new Vector2( afParams[1], afParams[2] ), (byte)afParams[3], (int)afParams[4] );
			}
            else if (byInstructionID == 6)
            {
                this.StartFinalSuperCharge();
			}
            else if (byInstructionID == 7)
            {
                this.iBulletIDStart = (ushort)afParams[0];
				this.FireMegaBullet( new Vector2( afParams[1], afParams[2] ), afParams[3], afParams[4], (int)afParams[5], true );
			}
            else if (byInstructionID == 8)
            {
                // The player number comes from EnterSuperPhasing. If no view matches it, the main
                // character is used, as on the server.
                byte player = (byte)afParams[0];
                PlayerView xNewPlayer = Program.game._Player_GetPlayerViewByNumber( player, true );
                if ( xNewPlayer == null )
                    this.xPlayerLockedOnto = Program.game.xGameSessionData.xMainCharacter.xEntity;
                else
                    this.xPlayerLockedOnto = xNewPlayer.xEntity;
			}
            else if (byInstructionID == 9)
            {
                this.xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
            }
            else if (byInstructionID == 10)
            {
                this.fMegaBulletVelocity = afParams[0];
            }
            else if (byInstructionID == 11)
            {
                this.iBulletIDStart = (ushort)afParams[0];
                this.randMegaShot = new Random( (int)afParams[3] );
                this.EnterMegaOrbitMixBlast( (byte)afParams[1], (int)afParams[2] );
             }
            else if (byInstructionID == 12)
            {
                this.EnterOrbitBulletBlast( (byte)afParams[0], (int)afParams[1] );
            }
            else if (byInstructionID == 15)
            {
                this.iWorstNetworkDelay = (int)afParams[0];
            }

		}

		/// <summary>
		/// The animation event's first value marks the phase boundaries. A value of 0 starts a
		/// phase: all colliders go off, the combo ends, and any older mid-phase sound is stopped
		/// before a new one starts. A value of 1 turns colliders back on and stops the sound.
		/// </summary>
		public override void OnAnimationCallback( AnimationInstruction xIns ) {
			if ( xIns.xEvent.afAlterableValues[0] == 0f ) {
				this.xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.All );
				this.xOwner.ComboEnd();
				if ( this.cueDuringPhaseShift != null ) {
					this.cueDuringPhaseShift.Stop();
					this.cueDuringPhaseShift = null;
				}
				this.cueDuringPhaseShift = Program.game.xSoundSystem.PlayCue( "phase_shift_mid", this.xOwner );
			} else if ( xIns.xEvent.afAlterableValues[0] == 1f ) {
				this.xOwner.xCollisionComponent.ActivateGroup( CollisionComponent.ColliderGroup.All );
				if ( this.cueDuringPhaseShift != null ) {
					this.cueDuringPhaseShift.Stop();
					this.cueDuringPhaseShift = null;
				}
			}
		}

		/// <summary>
		/// Runs one normal update, then one extra catch-up update per frame while
		/// iClientDelayToCover is positive. With a delay of 3, the next three frames each run two
		/// updates. The flag marks the extra pass while it runs.
		/// </summary>
		public override void OnClientUpdate()
		{
			OnUpdate();

			if ( this.iClientDelayToCover > 0 && !bInCatchUpUpdate )
			{
				bInCatchUpUpdate = true;
				this.xOwner.xRenderComponent.Update();
				this.OnUpdate();
				this.iClientDelayToCover--;
				this.bInCatchUpUpdate = false;
			}
		}

        public override void OnUpdate()
        {
            if (!this.bActive)
                return;
            
            // The counter keeps advancing even after Kill, but nothing else runs for a dying
            // enemy.
            this.iCounter++;
            if ( this.bGonnaDie ) {
                return;
            }

			if ( this.sSubAction == "Wait" ) {
				if ( this.iCounter >= 0 )
					this.sSubAction = "";
				else
					return;
			}

			// Only the leader drives the script, and only when both enemies are idle and the
			// leader's wait has run out. Each step starts actions on both enemies. The next step
			// cannot begin until both have returned to Chillin.
			if ( this.enCurrentAction == Action.Chillin && this.bIsLeader && iCounter >= 0 && xPartner.enCurrentAction == Action.Chillin ) {
				if ( iActionsDone == 0 ) {
					// The two phase to opposite sides: the leader to the right facing direction 3,
					// the partner to the left facing direction 1.
					this.PhaseTo( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( 494, 242 ), 3 );
					xPartner.PhaseTo( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2(149, 275), 1 );
				} else if ( iActionsDone == 1 ) {
					this.fMegaBulletVelocity = 2f;
					// Velocity is set locally and sent as instruction 10 before the blasts start,
					// so clients fire the same mega bullets.
					this.SendClientInstruction( 10, this.fMegaBulletVelocity );
					xPartner.fMegaBulletVelocity = 2f;
					xPartner.SendClientInstruction( 10, xPartner.fMegaBulletVelocity );
					this.EnterOrbitBulletBlast( 3, 6 );
					xPartner.EnterMegaBulletBlast( 1, 8);
				} else if ( iActionsDone == 2 ) {
					this.PhaseTo( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( 149, 242 ), 3 );
					xPartner.PhaseTo( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( 494, 275 ), 1 );
				} else if ( iActionsDone == 3 ) {
					this.EnterOrbitBulletBlast( 1, 6);
					xPartner.EnterMegaBulletBlast( 3, 8);
				} else if ( iActionsDone == 4 ) {
					this.PhaseTo( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( 456, 168), 2 );
					xPartner.PhaseTo( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( 189, 168), 2 );
				} else if ( iActionsDone == 5 ) {
					this.EnterMegaOrbitMixBlast( 2, 7 );
					xPartner.EnterMegaOrbitMixBlast( 2, 7 );
				} else if ( iActionsDone == 6 ) {
					this.PhaseTo( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( 189, 168), 2 );
					xPartner.PhaseTo( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( 456, 168), 2 );
				} else if ( iActionsDone == 7 ) {
					// Step 7 jumps the index to 100, and the increment below then makes it 101.
					// The next idle moment therefore runs the 101 branch.
					this.iActionsDone = 100;
				} else if ( iActionsDone == 8 ) {
					this.SetPositionAndTellNetwork( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( 680, 167) );
					this.PhaseTo( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( 447, 167), 3 );
					xPartner.SetPositionAndTellNetwork( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( -80, 167) );
					xPartner.PhaseTo( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( 194, 167), 1 );
				} else if ( iActionsDone == 9 ) {
					this.StartFinalSuperCharge();
					xPartner.StartFinalSuperCharge();
				} else if ( iActionsDone == 100 ) {
					this.PhaseTo( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( 189, 167), 3 );
					xPartner.PhaseTo( Bagmen.EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2( 456, 167), 1 );
				} else if ( iActionsDone == 101 ) {
					this.StartFinalSuperCharge();
					xPartner.StartFinalSuperCharge();
				}

				// Raised after every branch. Indexes with no branch, such as 102 and above, do
				// nothing but keep counting.
				this.iActionsDone++;
			}

			if ( enCurrentAction == Action.Phasing_Prepare ) {
				// PhaseTo switches to animation 4 plus the direction. Movement starts only once
				// the active animation is in the range 8–11, and all colliders go off at that
				// point.
				if ( Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11 ) ) {
					enCurrentAction = Action.Phasing_Going;
					this.xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.All );
				}
			}

			if ( enCurrentAction == Action.Phasing_Going ) {
				// Moves 8 units per frame toward the target. From 100 units away, 12 frames bring
				// it to 4 units, and the 13th frame snaps it onto the target.
				float fPhaseSpeed = 8f;
				if ( Vector2.Distance( this.xOwner.xTransform.v2Pos, v2PhaseTarget ) > fPhaseSpeed ) {
					this.xOwner.xTransform.v2Pos += Utility.Normalize( v2PhaseTarget - this.xOwner.xTransform.v2Pos ) * fPhaseSpeed;

					// While phasing, the server fires a randomly aimed generic bullet every 4th
					// frame, sent to clients.
					if ( Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client && this.iCounter % 4 == 0 ) {
						Vector2 v2BulletDir = Utility.RandomizeVector2Direction( CAS.RandomInLogic );
						this.FireGenericBullet( v2BulletDir, 2, 1, 300, true );
					}
				} else {
					this.xOwner.xTransform.v2Pos = v2PhaseTarget;
					enCurrentAction = Action.Phasing_Ending;
					iCounter = 0;
					// Arrival restores colliders and plays the end animation set by PhaseTo. The
					// counter restarts for the 40-frame Phasing_Ending hold.
					this.xOwner.xRenderComponent.SwitchAnimation( iAnimationAtPhaseEnd );
					this.xOwner.xCollisionComponent.ActivateGroup( CollisionComponent.ColliderGroup.All );
				}
			} else if ( enCurrentAction == Action.Phasing_Ending ) {
				if ( iCounter >= 40 ) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;
				}
			} else if ( enCurrentAction == Action.GenericBulletBlast_Prepare ) {
				if ( iCounter >= 40 ) {
					enCurrentAction = Action.GenericBulletBlast_Shooting;
					iCounter = 0;
				}
			}else if ( enCurrentAction == Action.GenericBulletBlast_Shooting ) {
				// One bullet leaves every 5 frames. Its angle sweeps up and back in 18 steps of
				// π/18, starting from -π/2.
				int iWaitTime = 18;
				int iDelay = 5;
				float fSlice = (float)Math.PI / iWaitTime;
				if ( iCounter >= iDelay ) {
					this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 36 + this.xOwner.byAnimationDirection ) );
					int iBulletAngle = this.iBulletsFired % iWaitTime;
					// The step index climbs from 0 to 17, then falls from 18 down to 1. For
					// example, bullet 20: 20 % 18 = 2 and 20 % 36 = 20 ≥ 18, so the index is 18 -
					// 2 = 16.
					if ( ( this.iBulletsFired % ( iWaitTime * 2 ) ) >= iWaitTime ) {
						iBulletAngle = iWaitTime - iBulletAngle;
					}
					Vector2 v2Dir = Utility.RadiansToVector2( (float)( -Math.PI / 2 + fSlice * iBulletAngle ) );
					// Facing direction 3 mirrors the sweep horizontally.
					if ( this.xOwner.byAnimationDirection == 3 ) {
						v2Dir.X *= -1;
					}
					CAS.SoundSystem.PlayCue( "Phaseman_FireSmallShot", this.xOwner.xTransform );
					// Not sent to clients. Each peer spawns this bullet itself with
					// iBulletIDStart++, so IDs match because every peer starts from the same
					// value.
					this.FireGenericBullet( v2Dir, 1.5f, 1f, 200, false );
					this.iBulletsFired++;
					iCounter = 0;
					if ( this.iBulletsFired == this.iBulletsToShoot ) {
						enCurrentAction = Action.GenericBulletBlast_End;
						iCounter = 0;
					}
				}
			} else if ( enCurrentAction == Action.GenericBulletBlast_End ) {
				if ( iCounter >= 50 ) {
					this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 40 + this.xOwner.byAnimationDirection ) );
					enCurrentAction = Action.Chillin;
					// A counter of -30 keeps the leader from starting the next step for 30 more
					// frames.
					iCounter = -30;
				}
			} else if ( enCurrentAction == Action.MegaBulletBlast_Prepare ) {
				if ( iCounter >= 20 ) {
					enCurrentAction = Action.MegaBulletBlast_Shooting;
					iCounter = 0;
				}
			} else if ( enCurrentAction == Action.MegaBulletBlast_Shooting ) {
				int iWaitTime = 26;
				// One mega bullet every 26 frames. It aims right, or left when facing direction 3,
				// turned by a random angle in the range -π/4 to π/4 from randMegaShot.
				if ( iCounter >= iWaitTime ) {
					this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 36 + this.xOwner.byAnimationDirection ) );
					Vector2 v2MaxDir = new Vector2( 1, 0 );
					if ( this.xOwner.byAnimationDirection == 3 ) {
						v2MaxDir.X *= -1;
					}
					float fMaxAngle = (float)Math.PI * 0.50f;
					v2MaxDir = Utility.RotateDirectionVector( v2MaxDir, -fMaxAngle / 2 + (float)randMegaShot.NextDouble() * fMaxAngle );
					
					CAS.SoundSystem.PlayCue( "Phaseman_FireSmallShot", this.xOwner.xTransform );
					this.FireMegaBullet( v2MaxDir, fMegaBulletVelocity, 0.958f, 80 );
					iCounter = 0;
					this.iBulletsFired++;
					if ( this.iBulletsFired == this.iBulletsToShoot ) {
						enCurrentAction = Action.MegaBulletBlast_End;
						iCounter = 0;
					}
				}
			} else if ( enCurrentAction == Action.MegaBulletBlast_End ) {
				if ( iCounter >= 4 ) {
					this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 40 + this.xOwner.byAnimationDirection ) );
					enCurrentAction = Action.Chillin;
					iCounter = -20;
				}
			} else if ( enCurrentAction == Action.OrbitBullet_Prepare ) {
				if ( iCounter >= 20 ) {
					enCurrentAction = Action.OrbitBullet_Shooting;
					iCounter = 0;
				}
			} else if ( enCurrentAction == Action.OrbitBullet_Shooting ) {
				int iShootTime = 44;
				if ( iCounter >= iShootTime ) {
					this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 36 + this.xOwner.byAnimationDirection ) );
					Vector2 v2MaxDir = new Vector2( 1, 0 );
					if ( this.xOwner.byAnimationDirection == 3 ) {
						v2MaxDir.X *= -1;
					}
					float fMaxAngle = (float)Math.PI * 0.50f;
					v2MaxDir = Utility.RotateDirectionVector( v2MaxDir, -fMaxAngle / 2 + (float)randMegaShot.NextDouble() * fMaxAngle );

					bool bRandomTurnDirection = true;
					int iTurnDirection = 1;
					if ( bRandomTurnDirection ) {
						// The spin direction alternates per volley: even volleys turn with +1, odd
						// volleys with -1.
						if ( this.iBulletsFired % 2 == 1 ) {
							iTurnDirection = -1;
						}
					}
					// i takes 17 values (0, 2, …, 32), so each volley calls FireOrbitBullet 17
					// times with start angles π/8 apart. Those angles are shifted by a quarter
					// turn per facing direction.
					for ( int i = 0; i <= 32; i += 2 ) {
						float fAngle = ( (float)i / 32 ) * (float)(Math.PI * 2);
						this.FireOrbitBullet( iTurnDirection, -(float)Math.PI + fAngle - (float)Math.PI / 2 + (float)Math.PI / 2 * this.xOwner.byAnimationDirection, 0.0025f, 1 );
					}
					iCounter = 0;
					this.iBulletsFired++;
					CAS.SoundSystem.PlayCue( "Phaseman_FireBigShot", this.xOwner.xTransform );
					if ( this.iBulletsFired == this.iBulletsToShoot ) {
						enCurrentAction = Action.OrbitBullet_End;
						iCounter = 0;
					}
				}
			} else if ( enCurrentAction == Action.OrbitBullet_End ) {
				if ( iCounter >= 4 ) {
					this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 40 + this.xOwner.byAnimationDirection ) );
					enCurrentAction = Action.Chillin;
					iCounter = -20;
				}
			} else if ( enCurrentAction == Action.OrbitMegaMix_Prepare ) {
				if ( iCounter >= 20 ) {
					enCurrentAction = Action.OrbitMegaMix_Shooting;
					iCounter = 0;
				}
			} else if ( enCurrentAction == Action.OrbitMegaMix_Shooting ) {
				int iShootTime = 30;
				if ( iCounter >= iShootTime ) {
					this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 36 + this.xOwner.byAnimationDirection ) );
					// The leader's type is offset by one, so on any volley index the two enemies
					// fire opposite kinds. On the first volley the leader (1) fires a mega bullet
					// and the partner (0) fires an orbit ring.
					int iBullType = this.iBulletsFired + ( bIsLeader ? 1 : 0 );
					if ( iBullType %2 == 0 ) {
						Vector2 v2MaxDir = new Vector2( 1, 0 );
						if ( this.xOwner.byAnimationDirection == 3 ) {
							v2MaxDir.X *= -1;
						}
						float fMaxAngle = (float)Math.PI * 0.50f;
						v2MaxDir = Utility.RotateDirectionVector( v2MaxDir, -fMaxAngle / 2 + (float)randMegaShot.NextDouble() * fMaxAngle );

						CAS.SoundSystem.PlayCue( "Phaseman_FireBigShot", this.xOwner.xTransform );
						bool bRandomTurnDirection = true;
						int iTurnDirection = 1;
						if ( bRandomTurnDirection ) {
							if ( this.iBulletsFired % 2 == 1 ) {
								iTurnDirection = -1;
							}
						}
						for ( int i = 0; i <= 32; i += 2 ) {
							float fAngle = ( (float)i / 32 ) * (float)(Math.PI * 2);
							this.FireOrbitBullet( iTurnDirection, -(float)Math.PI + fAngle - (float)Math.PI / 2 + (float)Math.PI / 2 * this.xOwner.byAnimationDirection, 0.0025f, 1 );
						}
					} else {
						float fMaxAngle = (float)Math.PI * 0.50f;
						// The mega shot's base angle comes from the facing direction: -π/2 +
						// π/2·dir. It is then randomized within ±π/4.
						Vector2 v2MaxDir = Utility.RadiansToVector2( -(float)Math.PI / 2 + (float)Math.PI / 2 * this.xOwner.byAnimationDirection );
						v2MaxDir = Utility.RotateDirectionVector( v2MaxDir, -fMaxAngle / 2 + (float)randMegaShot.NextDouble() * fMaxAngle );
						this.FireMegaBullet( v2MaxDir, fMegaBulletVelocity, 0.958f, 80 );
					}
					iCounter = 0;
					this.iBulletsFired++;
					if ( this.iBulletsFired == this.iBulletsToShoot ) {
						enCurrentAction = Action.OrbitMegaMix_End;
						iCounter = 0;
					}
				}
			} else if ( enCurrentAction == Action.OrbitMegaMix_End ) {
				if ( iCounter >= 4 ) {
					this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 40 + this.xOwner.byAnimationDirection ) );
					enCurrentAction = Action.Chillin;
					iCounter = -20;
				}
			} else if ( enCurrentAction == Action.SuperPhasing_Prepare ) {
				// The counter starts at -iDelay. From frame 50 to 79 the sprite flashes, black for
				// 3 frames and white for 3.
				if ( iCounter >= 50 && iCounter < 80 ) {
					if ( iCounter % 6 < 3 )
						this.xOwner.xRenderComponent.cColor = Color.Black;
					else
						this.xOwner.xRenderComponent.cColor = Color.White;
				}

				// At frame 60 a 700-unit warning box is shown along the dash path. It extends
				// right of the enemy for direction 1, and left otherwise.
				if ( iCounter == 60 ) {
					BoxCollider xDamageHitbox;
					if ( xOwner.byAnimationDirection == 1 )
						xDamageHitbox = new BoxCollider( new Rectangle( (int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y, 700, iSuperPhaseDamageHitboxWidth ) );
					else
						xDamageHitbox = new BoxCollider( new Rectangle( (int)( xOwner.xTransform.v2Pos.X - 700 ), (int)xOwner.xTransform.v2Pos.Y, 700, iSuperPhaseDamageHitboxWidth ) );
					Program.game._EntityMaster_AddWatcher( new Watchers.ArbitraryHitboxWarningIndicatorEffectWatcher( xDamageHitbox, Color.Red, 0, 4f, 0.4f, 4f, 4, 0.15f, 8f, RenderMaster.SubRenderLayer.ShadowLayer ), true );
				}

				if ( iCounter >= 80 ) {
					this.xOwner.xRenderComponent.cColor = Color.White;
					this.GoSuperPhase();
					// The dash starts at frame 80, and -8 holds it still for 8 frames.
					iCounter = -8;
				}
			} else if ( enCurrentAction == Action.SuperPhasing_Going || enCurrentAction == Action.SuperPhasing_Going_EndAfter ) {
				if ( iCounter >= 0 ) {
					int iSpeed = 30;
					Vector2 v2Dir = Utility.AnimationDirectionToVector2( bySuperPhaseDir );
					// A dash moves 30 units per frame along bySuperPhaseDir.
					this.xOwner.xTransform.v2Pos += v2Dir * iSpeed;

					// Once per dash, on the first frame inside the home rectangle, the server
					// fires two mega bullets backwards, each within ±45° of the reverse direction.
					if ( Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client && !bHasSpawnedMegaShotThisDash && this.recHomeRectangle.Contains( Utility.Vector2ToPoint( this.xOwner.xTransform.v2Pos ) ) ) {
						bHasSpawnedMegaShotThisDash = true;
						for ( int z = 0; z < 2; z++ ) {
							float fMaxAngle = (float)Math.PI * 0.25f;
							Vector2 v2Dir2 = Utility.RotateDirectionVector( -v2Dir, -fMaxAngle + (float)CAS.RandomInLogic.NextDouble() * fMaxAngle * 2 );
							float fVel2 = 4f;
							float fAccel2 = 0.95f;
							int iSurvival2 = 140;
							// Each bullet takes one fresh ID from the pool. Instruction 7 sends
							// it, so clients spawn the same bullet with their delay covered.
							iBulletIDStart = ISpellInstance.iIDPool++;
							this.SendClientInstruction( 7, this.iBulletIDStart, v2Dir2.X, v2Dir2.Y, fVel2, fAccel2, iSurvival2 );
							this.FireMegaBullet( v2Dir2, fVel2, fAccel2, iSurvival2 );
						}
					}

					float fSize = 0.5f;
					// Shockwave puffs go at x offsets 0, 5, …, 25 from the enemy, one moving up
					// and one moving down. They appear only inside the home rectangle.
					for ( int i = 0; i < iSpeed; i += 5 ) {
						Vector2 v2AnimationPos = this.xOwner.xTransform.v2Pos + new Vector2( i, 0 );
						if ( this.recHomeRectangle.Contains( Utility.Vector2ToPoint( v2AnimationPos ) ) ) {
							_Effect_MovingAnimated xAnim = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2AnimationPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_LivingPuzzleBlock_ShockwaveBlast, new Vector2(0, -1) * 5, 100, 0, 0.92f, RenderMaster.SubRenderLayer.Unregistered));
							xAnim.xRenderComponent.fScale = fSize;
							xAnim = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2AnimationPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_LivingPuzzleBlock_ShockwaveBlast, new Vector2(0, 1) * 5, 100, 0, 0.92f, RenderMaster.SubRenderLayer.Unregistered));
							xAnim.xRenderComponent.fScale = fSize;
						}
					}
				}

				// After 20 frames, about 600 units, the dash hitbox is removed. A chaining dash
				// makes the server pick the next start: the opposite edge from the current
				// direction, at a random height, heading back. For example, direction 1 restarts
				// at the right edge with direction 3. Clients wait for instruction 5 to do this.
				if ( iCounter == 20 ) {
					if ( xSuperPhaseAP != null )
						xSuperPhaseAP.UnregisterCurrent();

					iCounter = 0;
					if ( enCurrentAction == Action.SuperPhasing_Going ) {
						if ( Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client ) {
							float fX = bySuperPhaseDir == 1 ? recHomeRectangle.Right : recHomeRectangle.Left;
							float fY = recHomeRectangle.Top + CAS.RandomInLogic.Next( recHomeRectangle.Height );
							this.SuperPhaseOnHorizontalLine_ContinueAfter( new Vector2( fX, fY ), (byte)( (bySuperPhaseDir + 2) % 4 ), iWorstNetworkDelay + 30 );
						}
					} else {
						enCurrentAction = Action.SuperPhasing_Ending;
					}
				}
			} else if ( enCurrentAction == Action.SuperPhasing_WaitBetween ) {
				// When the wait ends, the next dash starts in ball form. With three dashes, the
				// opening dash runs plus three more, and the third increment marks the last one
				// EndAfter.
				if ( iCounter >= 0 ) {
					this.GoSuperPhase( true );
					if ( ++this.iBulletsFired == this.iBulletsToShoot ) {
						this.enCurrentAction = Action.SuperPhasing_Going_EndAfter;
					}
				}
			} else if ( enCurrentAction == Action.SuperPhasing_Ending ) {
				if ( iCounter >= 0 ) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;
				}
			} else if ( enCurrentAction == Action.FinalBlastPrepare ) {
				// At frame 30 the tower base bagman, if present, gets instruction 41. Sounds play
				// at frames 60 and 100 on the leader only.
				if ( iCounter == 30 ) {
					Bagmen.EndGame_TowerBaseBagman xBag = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_TowerBaseBagman>();
					if ( xBag != null )
						xBag.OnInstruction( 41 );
				}

				if ( iCounter == 60 && bIsLeader ) {
					CAS.SoundSystem.PlayTrackableInterfaceCue( "Fae_WindCharge" );
				}

				if ( iCounter == 100 && bIsLeader ) {
					cueFinalCharge = CAS.SoundSystem.PlayTrackableInterfaceCue( "Winter_FreezingBeam" );
				}

				if ( iCounter >= 60 ) {
					Vector2 v2Add = new Vector2( 5, 12 );
					if ( this.xOwner.xRenderComponent.GetCurrentAnimation().enSpriteEffect == Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally )
						v2Add.X *= -1;
					Vector2 v2WorldPos = xOwner.xTransform.v2Pos + v2Add;
					Vector2 v2AwayDir = Utility.RandomizeVector2Direction( CAS.RandomInVisual );
					// Particles spawn 20–39 units from the point near the hands. Their velocity
					// points back toward it, with length fD/20.
					float fD = 20 + CAS.RandomInVisual.Next(20);
					if ( iCounter % 4 == 0 )
						Program.game._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2WorldPos - v2AwayDir * fD, SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium, v2AwayDir * (fD / 20f), 50 ) );
				}

				// Charge visuals build in layers: light-yellow ghost images from frame 100, small
				// winter particles from 140, and white ghost images from 160. Each layer repeats
				// every 4 frames.
				if ( iCounter >= 100 ) {
					if ( iCounter % 4 == 2 )
						Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.LightYellow, 0.03f, 0.5f, 0.02f ) ).xRenderComponent.fVirtualHeight = -1f;
				}

				if ( iCounter >= 140 ) {
					Vector2 v2Add = new Vector2( 5, 12 );
					if ( this.xOwner.xRenderComponent.GetCurrentAnimation().enSpriteEffect == Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally )
						v2Add.X *= -1;
					Vector2 v2WorldPos = xOwner.xTransform.v2Pos + v2Add;
					Vector2 v2AwayDir = Utility.RandomizeVector2Direction( CAS.RandomInVisual );
					float fD = 20 + CAS.RandomInVisual.Next(20);
					if ( iCounter % 4 == 2 )
						Program.game._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2WorldPos - v2AwayDir * fD, SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, v2AwayDir * (fD / 20f), 50 ) );
				}

				if ( iCounter >= 160 ) {
					if ( iCounter % 4 == 0 )
						Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.03f, 0.5f, 0.03f ) ).xRenderComponent.fVirtualHeight = -1f;
				}
			}
		}

		/// <summary>
		/// Stops the final-charge sound if this enemy started one. It then scatters 9 mirror death
		/// particles over random points on the body: 2 of kind 1, 3 of kind 2 and 4 of kind 0.
		/// </summary>
		public void BreakMirrorVersion() {
			if ( cueFinalCharge != null ) {
				cueFinalCharge.Stop();
			}
			for ( int i = 0; i < 2; i++ )
				Bagmen.EndGame_TowerBaseBagman.CreateMirrorDeathParticle( xOwner, xOwner.xTransform.v2Pos + xOwner.xEnemyDescription.RandomPositionOnSize( CAS.RandomInVisual ), 1 );

			for ( int i = 0; i < 3; i++ )
				Bagmen.EndGame_TowerBaseBagman.CreateMirrorDeathParticle( xOwner, xOwner.xTransform.v2Pos + xOwner.xEnemyDescription.RandomPositionOnSize( CAS.RandomInVisual ), 2 );
			
			for ( int i = 0; i < 4; i++ )
				Bagmen.EndGame_TowerBaseBagman.CreateMirrorDeathParticle( xOwner, xOwner.xTransform.v2Pos + xOwner.xEnemyDescription.RandomPositionOnSize( CAS.RandomInVisual ), 0 );
		}

		/// <summary>
		/// Moves the enemy without interpolation and tells clients through instruction 9, so both
		/// sides start the next phase from the same spot.
		/// </summary>
		public void SetPositionAndTellNetwork( Vector2 v2Pos ) {
			this.xOwner.xTransform.SetBoth( v2Pos );
			this.SendClientInstruction( 9, v2Pos.X, v2Pos.Y );
		}

		/// <summary>
		/// Starts a dash. It plays animation 64 plus the facing direction, or 70 for the instant
		/// ball form, turns off body collisions and replaces any previous dash attack phase.
		/// </summary>
		public void GoSuperPhase( bool bInstaBall = false ) {
			if ( !bInstaBall ) {
				this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 64 + xOwner.byAnimationDirection ) );
			} else {
				this.xOwner.xRenderComponent.SwitchAnimation(70);
			}
			this.xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.All );
			this.enCurrentAction = Action.SuperPhasing_Going;
			iCounter = 0;
			Vector2 v2Add = Utility.AnimationDirectionToVector2( bySuperPhaseDir );
			bHasSpawnedMegaShotThisDash = false;
			if ( xSuperPhaseAP != null )
				xSuperPhaseAP.UnregisterCurrent();
			AttackPhase xAP = new AttackPhase( xOwner );
			xSuperPhaseAP = xAP;
			// The 40-unit damage box sits 30 units behind the dash direction and follows the
			// enemy's transform. It carries double ATK, hits players and neutrals, and pushes
			// along the dash direction.
			BoxCollider xB = new BoxCollider( 40, iSuperPhaseDamageHitboxWidth, 0, -v2Add * 30, xOwner.xTransform, 0, xOwner ) {
				xAttackPhase = xAP
			};
			xAP.lxCurrentColliders.Add( xB );
			xAP.xStats.bKnockBackOwner = false;
			xAP.xStats.iBaseDamage = ( xOwner.xBaseStats.iATK * 2 );
			xAP.xStats.fArmorPenetration = 0.7f;
			xAP.xStats.fStrengthVersusShields = 0.5f;
			xAP.xStats.fArmorPenetration = 0.5f;
			xAP.xStats.fKnockBack = 50;
			xAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
			xAP.xStats.bBreakBarrier = true;
			xAP.xStats.v2AttackDirectionOverride = v2Add;
			xAP.xStats.v2KnockbackDirectionOverride = v2Add;
			xAP.lenLayers.Add( Collider.ColliderLayers.Players );
			xAP.lenLayers.Add( Collider.ColliderLayers.Neutrals );
			xAP.RegisterCurrent();
		}

		/// <summary>
		/// Runs on every role. The server and clients each enter FinalBlastPrepare with the counter
		/// at 0 and animation 34.
		/// </summary>
		public void StartFinalSuperCharge() {
			this.enCurrentAction = Action.FinalBlastPrepare;
			iCounter = 0;
			this.xOwner.xRenderComponent.SwitchAnimation(34);
			this.SendClientInstruction( 6 );
		}

		/// <summary>
		/// Teleports to the start point and waits iDelay frames in SuperPhasing_WaitBetween before
		/// dashing along bySuperPhaseDir. Off the client, a block of 20 bullet IDs is reserved. The
		/// warning box is 700 units wide, centred on the home rectangle, at the start height.
		/// </summary>
		public void SuperPhaseOnHorizontalLine_ContinueAfter( Vector2 v2StartPos, byte byDir, int iDelay ) {
			if ( Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client ) {
                this.iBulletIDStart = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += 20;
			}
			this.xOwner.xTransform.v2Pos = v2StartPos;
			this.bySuperPhaseDir = byDir;
			this.enCurrentAction = Action.SuperPhasing_WaitBetween;
			this.iCounter = -iDelay;

			Vector2 v2Center = Utility.PointToVector2( this.recHomeRectangle.Center );
			BoxCollider xDamageHitbox = new BoxCollider( new Rectangle( (int)( v2Center.X - 350 ), (int)( xOwner.xTransform.v2Pos.Y - iSuperPhaseDamageHitboxWidth / 2 ), 700, iSuperPhaseDamageHitboxWidth ) );
			Program.game._EntityMaster_AddWatcher( new Watchers.ArbitraryHitboxWarningIndicatorEffectWatcher( xDamageHitbox, Color.Red, 0, 4f, 0.4f, iDelay / 4f, 4, 0.15f, 8f, RenderMaster.SubRenderLayer.ShadowLayer ), true );

			this.SendClientInstruction( 5, this.iBulletIDStart, v2StartPos.X, v2StartPos.Y, byDir, iDelay );
		}

		/// <summary>
		/// Off the client, this reserves 20 bullet IDs and locks onto a random player, falling back
		/// to the main character. Instruction 8 sends that player's number. The Prepare state then
		/// counts up from -iDelay before the first dash.
		/// </summary>
		public void EnterSuperPhasing( byte byDir, int iNumberOfDashes, int iDelay ) {
			if ( Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client ) {
                this.iBulletIDStart = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += 20;
				PlayerView xPlayerView = Program.game._Players_GetRandomPlayer( false, CAS.RandomInLogic );
				if ( xPlayerView == null )
					xPlayerView = Program.game.xGameSessionData.xMainCharacter;
				this.xPlayerLockedOnto = xPlayerView.xEntity;
				this.SendClientInstruction( 8, xPlayerView.xEntity.byPlayerNumberOnServer );
			}
			this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 60 + byDir ) );
			this.enCurrentAction = Action.SuperPhasing_Prepare;
			this.iCounter = -iDelay;
			this.iBulletsFired = 0;
			this.iBulletsToShoot = iNumberOfDashes;
			this.bySuperPhaseDir = byDir;
			this.SendClientInstruction( 4, this.iBulletIDStart, byDir, iNumberOfDashes, iDelay );
		}

		/// <summary>
		/// Off the client, this reserves 20 IDs per volley and reseeds randMegaShot with a value in
		/// the range 0–999. Clients keep whatever state they already hold.
		/// </summary>
		public void EnterOrbitBulletBlast( byte byDir, int iBulletsToShoot ) {
			int iBulletSeed = 0;
			if ( Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client ) {
                this.iBulletIDStart = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += (ushort)( iBulletsToShoot * 20 );
				iBulletSeed = CAS.RandomInLogic.Next( 1000 );
				randMegaShot = new Random( iBulletSeed );
			}
			this.iBulletsToShoot = iBulletsToShoot;
			this.enCurrentAction = Action.OrbitBullet_Prepare;
			this.iCounter = 0;
			this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 32 + byDir ) );
			this.iBulletsFired = 0;
			this.SendClientInstruction( 12, byDir, iBulletsToShoot );

		}

		/// <summary>
		/// The seed sent with instruction 3 lets clients rebuild randMegaShot, so both sides draw
		/// the same spread angles.
		/// </summary>
		public void EnterMegaBulletBlast( byte byDir, int iBulletsToShoot ) {
			int iBulletSeed = 0;
			if ( Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client ) {
                this.iBulletIDStart = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += (ushort)( iBulletsToShoot * 20 );
				iBulletSeed = CAS.RandomInLogic.Next( 1000 );
				randMegaShot = new Random( iBulletSeed );
			}
			this.iBulletsToShoot = iBulletsToShoot;
			this.enCurrentAction = Action.MegaBulletBlast_Prepare;
			this.iCounter = 0;
			this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 32 + byDir ) );
			this.iBulletsFired = 0;
			this.SendClientInstruction( 3, this.iBulletIDStart, byDir, iBulletsToShoot, iBulletSeed );
		}

		public void EnterMegaOrbitMixBlast( byte byDir, int iBulletsToShoot ) {
			int iBulletSeed = 0;
			if ( Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client ) {
                this.iBulletIDStart = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += (ushort)( iBulletsToShoot * 20 );
				iBulletSeed = CAS.RandomInLogic.Next( 1000 );
				randMegaShot = new Random( iBulletSeed );
			}
			this.iBulletsToShoot = iBulletsToShoot;
			this.enCurrentAction = Action.OrbitMegaMix_Prepare;
			this.iCounter = 0;
			this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 32 + byDir ) );
			this.iBulletsFired = 0;
			this.SendClientInstruction( 11, this.iBulletIDStart, byDir, iBulletsToShoot, iBulletSeed );
		}

		/// <summary>
		/// Reserves exactly one ID per bullet, matching the single iBulletIDStart++ in each unsent
		/// generic shot.
		/// </summary>
		public void EnterRegularBulletBlast( byte byDir, int iBulletsToShoot ) {
			if ( Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client ) {
                this.iBulletIDStart = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += (ushort)( iBulletsToShoot );
			}
			this.iBulletsToShoot = iBulletsToShoot;
			this.enCurrentAction = Action.GenericBulletBlast_Prepare;
			this.iCounter = 0;
			this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 32 + byDir ) );
			this.iBulletsFired = 0;
			this.SendClientInstruction( 2, this.iBulletIDStart, byDir, iBulletsToShoot );
		}

		/// <summary>
		/// Faces the closest animation direction toward the target using move animation 4 plus that
		/// direction, which is not restarted if already playing. It records end animation 12 plus
		/// byDirAtEnd and sends instruction 1 so clients phase too.
		/// </summary>
		public void PhaseTo( Vector2 v2, byte byDirAtEnd ) {
			this.v2PhaseTarget = v2;
			this.enCurrentAction = Action.Phasing_Prepare;
			this.iCounter = 0;
			this.xOwner.xRenderComponent.SwitchAnimation( (ushort)( 4 + Utility.ConvertV2DirectionToClosestAnimationDirection( Utility.Normalize( this.v2PhaseTarget - this.xOwner.xTransform.v2Pos ) ) ), Animation.CancelOptions.IgnoreIfPlaying );
			this.iAnimationAtPhaseEnd = (ushort)( 12 + byDirAtEnd );
			this.SendClientInstruction( 1, this.v2PhaseTarget.X, this.v2PhaseTarget.Y, byDirAtEnd );
		}

		public void FireGenericBullet( Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime , bool bSendToClients = true) {
			// The muzzle offset depends on facing and horizontal flip. While phasing, the bullet
			// leaves from just above the body instead.
			Vector2 v2Add = new Vector2( 5, 12 );
			if ( this.xOwner.xRenderComponent.GetCurrentAnimation().enSpriteEffect == Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally )
				v2Add.X *= -1;
			if ( this.xOwner.byAnimationDirection == 0 ) {
				if ( this.xOwner.xRenderComponent.GetCurrentAnimation().enSpriteEffect == Microsoft.Xna.Framework.Graphics.SpriteEffects.None )
					v2Add = new Vector2( -9, -49 );
				else
					v2Add = new Vector2( 9, -49 );
			} else if ( this.xOwner.byAnimationDirection == 1 ) {
				v2Add = new Vector2( 30, -21 );
			} else if ( this.xOwner.byAnimationDirection == 3 ) {
				v2Add = new Vector2( -30, -21 );
			}

			if ( this.enCurrentAction == Action.Phasing_Going ) {
				v2Add = new Vector2( 0, -10 );
			}

			_EnemySpells_GenericStraightBullet xBullet;
			// Sent bullets take a pool ID and are broadcast. Unsent ones use iBulletIDStart++ with
			// no survive time in their arguments, and every peer runs them locally.
			if ( bSendToClients )
				xBullet = (_EnemySpells_GenericStraightBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance( SpellCodex.SpellTypes._EnemySpells_GenericBullet, xOwner, this.xOwner.xTransform.v2Pos + v2Add, bSendToClients, fVelocity, fAcceleration, v2Direction.X, v2Direction.Y, iSurviveTime, 1f );
			else
				xBullet = (_EnemySpells_GenericStraightBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance( iBulletIDStart++, SpellCodex.SpellTypes._EnemySpells_GenericBullet, xOwner, this.xOwner.xTransform.v2Pos + v2Add, bSendToClients, fVelocity, fAcceleration, v2Direction.X, v2Direction.Y );
            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                xBullet.CompensateClientDelay();
			xBullet.bRunRegularUpdateOnClient = !bSendToClients;
			xBullet.bSendNetworkUpdates = false;
			xBullet.bSendNetworkUpdates = false;
			xBullet.bHomeInOnReflect = true;
			xBullet.xSpellOwner = this.xOwner;
			xBullet.fVelocity = fVelocity;
			xBullet.v2Direction = v2Direction;
			((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3;
			xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
			xBullet.xAttackPhasePlayer.lenLayers.Add( Collider.ColliderLayers.Players );
			xBullet.xAttackPhasePlayer.lenLayers.Add( Collider.ColliderLayers.Neutrals );
			xBullet.xAttackPhasePlayer.xStats.fKnockBack = 20;
			// Damage is ATK + 40 + 2 × the difficulty modifier. For example, ATK 100 and modifier
			// 5 gives 150.
			xBullet.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK + 40 + Program.game._Enemy_GetDifficultyModifier()*2;
			xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
			xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
			xBullet.iDestroyAt = iSurviveTime;
			xBullet.fAcceleration = fAcceleration;
			xBullet.recOnlyActivateWithin = this.recHomeRectangle;
			xBullet.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
			xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying );
		}

		/// <summary>
		/// Always spawns with iBulletIDStart++ and is never broadcast, so every peer must call it
		/// in the same order. Damage is 2 × ATK + 150 + 8 × the difficulty modifier.
		/// </summary>
		public void FireMegaBullet( Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime, bool bAddClientDelay = false ) {
			Vector2 v2Add = new Vector2( 5, 12 );
			if ( this.xOwner.byAnimationDirection == 0 ) {
				v2Add = new Vector2( -9, -49 );
			} else if ( this.xOwner.byAnimationDirection == 1 ) {
				v2Add = new Vector2( 30, -21 );
			} else if ( this.xOwner.byAnimationDirection == 3 ) {
				v2Add = new Vector2( -30, -21 );
			}
			
			_EnemySpells_PhasemanMegabullet xBullet = (_EnemySpells_PhasemanMegabullet)Program.GetTheGame()._EntityMaster_AddSpellInstance( iBulletIDStart++, SpellCodex.SpellTypes._EnemySpells_PhasemanMegabullet, xOwner, this.xOwner.xTransform.v2Pos + v2Add, false, fVelocity, fAcceleration, iSurviveTime, 1f, v2Direction.X, v2Direction.Y );
			xBullet.bRunRegularUpdateOnClient = true;
			xBullet.bSendNetworkUpdates = false;
			xBullet.xSpellOwner = this.xOwner;
			xBullet.fVelocity = fVelocity;
			xBullet.v2Direction = v2Direction;
			((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3;
			xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
			xBullet.xAttackPhasePlayer.lenLayers.Add( Collider.ColliderLayers.Players );
			xBullet.xAttackPhasePlayer.lenLayers.Add( Collider.ColliderLayers.Neutrals );
			xBullet.xAttackPhasePlayer.xStats.fKnockBack = 50;
			xBullet.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK*2 + 150 + Program.game._Enemy_GetDifficultyModifier()*8;
			xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
			xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
			xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
			xBullet.iDestroyAt = iSurviveTime;
			xBullet.fAcceleration = fAcceleration;
			xBullet.recOnlyActivateWithin = this.recHomeRectangle;
			// Used for bullets from instruction 7, so they advance to cover the client's delay.
			if ( bAddClientDelay )
				xBullet.iDelayToCover = CAS.ClientDelayInFrames;
			xBullet.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
			xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying );
		}

		/// <summary>
		/// Caps the delay at 10 frames, so 14 becomes 10. It stores the value and sends instruction
		/// 15. When CAS.NetworkRole is 0 it does nothing.
		/// </summary>
		public void SetWorstClientDelay( int iDelay ) {
			if ( CAS.NetworkRole == 0 )
				return;
			if ( iDelay > 10 )
				iDelay = 10;
			this.iWorstNetworkDelay = iDelay;
			this.SendClientInstruction( 15, iDelay );
			if(CAS.DebugAssert(true)) CAS.AddChatMessage("Delay Compensation: " + iDelay);
		}

		/// <summary>
		/// An ID of ushort.MaxValue means the spell master assigns one. Damage and knockback are
		/// set only off the client, and the sprite is rotated to face the direction plus half a
		/// turn.
		/// </summary>
		public void FireRocket( Vector2 v2Dir, Vector2 v2EndTarget, float fVelocity = 4, ushort iID = ushort.MaxValue ) {
			Vector2 v2Add = new Vector2( 5, 12 );
			if ( this.xOwner.byAnimationDirection == 0 ) {
				v2Add = new Vector2( -9, -49 );
			} else if ( this.xOwner.byAnimationDirection == 1 ) {
				v2Add = new Vector2( 30, -21 );
			} else if ( this.xOwner.byAnimationDirection == 3 ) {
				v2Add = new Vector2( -30, -21 );
			}
			Vector2 v2Shoot = this.xOwner.xTransform.v2Pos + v2Add;
			_EnemySpells_Rocket xRocket;
            if (iID == ushort.MaxValue)
				xRocket = Program.game._EntityMaster_AddSpellInstance( SpellCodex.SpellTypes._EnemySpells_Rocket, this.xOwner, v2Shoot, false ) as _EnemySpells_Rocket;
            else
				xRocket = Program.game._EntityMaster_AddSpellInstance( iID, SpellCodex.SpellTypes._EnemySpells_Rocket, this.xOwner, v2Shoot, false ) as _EnemySpells_Rocket;
			Program.game._EffectMaster_AddEffect( new SortedAnimated( v2Shoot, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketSmoke ) );
			xRocket.v2EndTarget = v2EndTarget;
			xRocket.v2Direction = v2Dir;
			xRocket.v2FireDirection = v2Dir;
			xRocket.fVelocity = fVelocity;
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xRocket.xAttackPhasePlayer.xStats.iBaseDamage = 25;
                xRocket.xAttackPhasePlayer.xStats.fKnockBack = 15f;
            }
            xRocket.xRenderComponent.fRotation = -Utility.Vector2ToRadians( v2Dir ) + (float)Math.PI;
		}

		/// <summary>
		/// Computes the spawn point first, then returns on clients. Orbit bullets exist only
		/// through the server's broadcast. Each orbits its own fixed transform at the spawn point
		/// and ignores static geometry.
		/// </summary>
		public void FireOrbitBullet( int iRotDir, float fRotStart, float fRotVelocity, float fDistanceVelocity ) {
			Vector2 v2Add = new Vector2( 5, 12 );
			if ( this.xOwner.byAnimationDirection == 0 ) {
				v2Add = new Vector2( -9, -49 );
			} else if ( this.xOwner.byAnimationDirection == 1 ) {
				v2Add = new Vector2( 30, -21 );
			} else if ( this.xOwner.byAnimationDirection == 3 ) {
				v2Add = new Vector2( -30, -21 );
			}
			Vector2 v2Shoot = this.xOwner.xTransform.v2Pos + v2Add;
			if ( Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client )
				return;
			_EnemySpells_GenericOrbitBullet xBullet = (_EnemySpells_GenericOrbitBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance( SpellCodex.SpellTypes._EnemySpells_GenericOrbitBullet, xOwner, v2Shoot, true, iRotDir, fRotStart, fRotVelocity, 0, fDistanceVelocity, v2Shoot.X, v2Shoot.Y );
			xBullet.xSpellOwner = this.xOwner;
			xBullet.fCurRot = fRotStart;
			xBullet.iRotDir = iRotDir;
			xBullet.fRotSpeed = fRotVelocity;
			xBullet.fDistanceSpeed = fDistanceVelocity;
			xBullet.xOrbitTransform = new TransformComponent( v2Shoot );
			((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3;
			xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
			xBullet.xAttackPhasePlayer.lenLayers.Add( Collider.ColliderLayers.Players );
			xBullet.bHitStatic = false;
			xBullet.xAttackPhasePlayer.xStats.fKnockBack = 10;
			xBullet.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK;
			xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
			xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
			xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
			xBullet.recOnlyActivateWithin = this.recHomeRectangle;
			xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying );
		}

		/// <summary>
		/// Sent over the network as int, in SendAction and message type 1. Inserting or reordering
		/// members changes the numbers both sides agree on.
		/// </summary>
		public enum Action
		{
			Chillin = 0,
			Phasing_Prepare,
			Phasing_Going,
			Phasing_Ending,
			SuperPhasing_Prepare,
			SuperPhasing_Going,
			SuperPhasing_Going_EndAfter,
			SuperPhasing_WaitBetween,
			SuperPhasing_Ending,
			GenericBulletBlast_Prepare,
			GenericBulletBlast_Shooting,
			GenericBulletBlast_End,
			MegaBulletBlast_Prepare,
			MegaBulletBlast_Shooting,
			MegaBulletBlast_End,
			OrbitBullet_Prepare,
			OrbitBullet_Shooting,
			OrbitBullet_End,
			OrbitMegaMix_Prepare,
			OrbitMegaMix_Shooting,
			OrbitMegaMix_End,
			FinalBlastPrepare
		}
	}
}
