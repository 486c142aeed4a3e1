/*
 * Drives an enemy that locks onto a nearby target, circles it at a set radius, and fires
 * projectiles in its facing direction when it lines up with the target on one axis. OnUpdate runs
 * a throttled decision loop. It waits through a startup delay, then uses a hard-update countdown
 * to space out decisions and a hold counter after each attack. When no target is in range it
 * wanders at random or heads back into the level bounds. An attack only switches animation; an
 * animation event with value 1 then calls FireProjectile on non-client roles. Death goes through
 * Kill, which the server mirrors to clients with instruction 2.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Behaviours
{
	public class JackLanternAI : EnemyBehaviour
	{
		/// <summary>
		/// Stores the owner. In rogue-like mode it widens the attack range from the default 200 to
		/// 1000, the same change MakeAgressive makes.
		/// </summary>
		public JackLanternAI(SoG.Enemy xEnemy)
		{
			this.xOwner = xEnemy;
			if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike) 
			{ this.fFurthestAllowedDistance = 1000; } 
		}
		
		public override void MakeAgressive()
		{ this.fFurthestAllowedDistance = 1000; } 
		
		/// <summary>
		/// Sets the lock directly, so OnUpdate keeps this actor as its target and skips the
		/// fresh-lock setup of circle timer, orbit direction and rotation.
		/// </summary>
		public override void OnTaunted(SoG.WorldActor xTauntSource)
		{
			base.OnTaunted(xTauntSource);
			this.xPlayerLockedOnto = xTauntSource;
		} 
		
		public void Move(Microsoft.Xna.Framework.Vector2 v2MoveDir)
		{
			// Only animation IDs 0 to 7 allow this step, and only on rendered frames 1 to 5 of the
			// current animation. Any other frame adds no movement.
			if(this.xOwner.xRenderComponent.GetCurrentAnimation().iID > 7) { return; }
			int iFrameIndex = this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
			if(SoG.Utility.IsWithinRange(iFrameIndex, 1, 5))
			{ this.xOwner.xTransform.v2Pos += v2MoveDir * this.xOwner.xBaseStats.fMovementSpeed; } 
			
		} 
		
		/// <summary>
		/// On an unshielded hit, spawns an impact effect at the point of impact. The effect is
		/// raised by the owner's virtual height and bound to the transform of the stats' owner, so
		/// it moves with that actor, drawn 10 units higher. A shielded hit instead switches to
		/// animation 12 plus facing; for example, facing 2 gives animation 14.
		/// </summary>
		public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
		{
			if(!xAtColData.bShielded)
			{
				if(SoG.Program.GetTheGame().bEffectsOn)
				{
					SoG.SortedAnimated xPang = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.SortedAnimated(xAtColData.v2PointOfImpact, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
					xPang.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
					xPang.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
					xPang.xRenderComponent.v2OffsetRenderPos = new Microsoft.Xna.Framework.Vector2(0, -10);
				}
			}
			else { this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection + 12), SoG.Animation.CancelOptions.IgnoreIfPlaying); } 
		}
		
		/// <summary>
		/// Emits six particles from 3 units above the owner. The same fVariance sets lifetime from
		/// 35 to 60 ticks and animation speed from 0.7 to 1.3, so longer-lived particles also
		/// animate faster. Speed, from 0.5 to 2.5, comes from a separate random draw.
		/// </summary>
		public void AddHitEffect()
		{
			if(!SoG.Program.GetTheGame().bEffectsOn) { return; } 
			System.Random rRand = SoG.Program.GetTheGame().randomInVisual;
			Microsoft.Xna.Framework.Vector2 v2Origin = this.xOwner.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(0, -3);
			for(int i = 0; i < 6; i++)
			{
				Microsoft.Xna.Framework.Vector2 v2Dir = new Microsoft.Xna.Framework.Vector2(-1 + (float)rRand.NextDouble()*2, -1 + (float)rRand.NextDouble()*2);
				// Each axis is drawn from -1 to 1, and an all-zero draw would give a zero-length
				// vector to normalize. It is replaced with a rightward direction.
				if(v2Dir == Microsoft.Xna.Framework.Vector2.Zero) { v2Dir = new Microsoft.Xna.Framework.Vector2(1, 0); } 
				v2Dir.Normalize();
				
				float fVariance = (float)rRand.NextDouble();
				SoG.SortedAnimated xPiece = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2Origin, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, v2Dir * (0.5f + (float)SoG.Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * fVariance), 25, 0.9f, SoG.RenderMaster.SubRenderLayer.Unregistered));
				xPiece.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
				((SoG.AnimatedRenderComponent)xPiece.xRenderComponent).fAnimationTimeWarp = 0.7f + fVariance*0.6f;
			} 
		} 

		/// <summary>
		/// Instruction 0 plays the hit particle burst and instruction 2 runs the local death
		/// sequence. Any other ID is ignored.
		/// </summary>
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if(byInstructionID == 0)
			{ this.AddHitEffect(); return; } 
			
			if(byInstructionID == 2)
			{
				this.Kill();
				// Enables client updates after the death sequence; OnClientUpdate itself does
				// nothing.
				this.bRunClientUpdate = true;
			} 
		} 

		public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
		{
			base.OnHitByAttack(xAtColData, xAtPhase);
		} 

		public override void OnClientUpdate()
		{
		} 

		/// <summary>
		/// Projectile speed grows with base difficulty; for example, difficulty 2 gives 2.5 + 1.0 =
		/// 3.5.
		/// </summary>
		public void FireProjectile(Microsoft.Xna.Framework.Vector2 v2Dir, Microsoft.Xna.Framework.Vector2 v2Offset)
		{
			float fSpeed = 2.5f + SoG.GameSessionData.iBaseDifficulty * 0.5f;
			Microsoft.Xna.Framework.Vector2 v2StartOffset = new Microsoft.Xna.Framework.Vector2(0,-8);
			// Spawn offset by facing: 1 gives (6,0), 2 gives (0,4), 3 gives (-6,0). Facing 0 and
			// any other value keep (0,-8). The caller's offset is added on top.
			if(this.xOwner.byAnimationDirection == 1)
			{ v2StartOffset = new Microsoft.Xna.Framework.Vector2(6, 0); } 
			else if(this.xOwner.byAnimationDirection == 2)
			{ v2StartOffset = new Microsoft.Xna.Framework.Vector2(0, 4); } 
			else if(this.xOwner.byAnimationDirection == 3)
			{ v2StartOffset = new Microsoft.Xna.Framework.Vector2(-6, 0); } 
			
			// Speed and the reversed-radians angle go in as creation parameters. The same speed
			// and direction are then also written to the projectile's fields.
			SoG._EnemySpells_JackLanternProjectile xProj = (SoG._EnemySpells_JackLanternProjectile)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance((SoG.SpellCodex.SpellTypes)(ushort)(40000), this.xOwner, this.xOwner.xTransform.v2Pos + v2StartOffset + v2Offset, true, new float[]{fSpeed, SoG.Utility.Vector2ToRadiansReverse(v2Dir)});
			xProj.xSpellOwner = this.xOwner;
			xProj.fVelocity = fSpeed;
			xProj.v2Direction = v2Dir;
			((SoG.SphereCollider)xProj.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 8;
			// Copies the owner's movement-collider layers onto the projectile's hit collider, then
			// adds the Players and Neutrals layers as targets.
			xProj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
			xProj.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
			xProj.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
			// Damage equals the owner's attack stat. Knockback and attack direction follow the
			// flight direction, not the angle from the owner.
			xProj.xAttackPhasePlayer.xStats.fKnockBack = 10;
			xProj.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK;
			xProj.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = xProj.v2Direction;
			xProj.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = xProj.v2Direction;
			xProj.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
			xProj.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;
			// A separate phase makes the projectile register static and dynamic environment.
			xProj.xAttackPhaseEnvironment.lenLayers.Add(SoG.Collider.ColliderLayers.StaticEnvironment);
			xProj.xAttackPhaseEnvironment.lenLayers.Add(SoG.Collider.ColliderLayers.DynamicEnvironment);

			// Matches the owner's virtual height so the shot is drawn at the same elevation.
			xProj.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight;
			xProj.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
		} 

		public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
		{
			// Only a non-client runs the death and tells clients through instruction 2. A client
			// waits for that instruction instead of dying on its own.
			if(SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
			{ 
				this.Kill();
				this.SendClientInstruction(2, new float[0]); 
			} 
		} 

		public void Kill()
		{
			// bGonnaDie makes this run once, even if both OnDeathOverride and instruction 2 reach
			// it.
			if(bGonnaDie) { return; } 
			SoG.Program.GetTheGame().xSoundSystem.PlayCue("Jacko_Death", xOwner, true,false);
			this.xOwner.xRenderComponent.SwitchAnimation(10002, SoG.Animation.CancelOptions.IgnoreIfPlaying);
			this.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
			this.xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement,SoG.CollisionComponent.ColliderProperty.Ghost);
			this.xOwner.xAttackPhase.CancelPhase();
			// Stops syncing animation and position with the server so the death animation and
			// ghosted body play out locally.
			this.xOwner.bSyncAnimationWithServer = false;
			this.xOwner.bSyncNetworkPosition = false;
			this.bGonnaDie = true;
		} 
		
		public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
		{
			// An event value of 0 zeroes the decision countdown, so the next OnUpdate past its
			// gates makes a fresh decision.
			if(xIns.xEvent.afAlterableValues[0] == 0)
			{ iNextHardUpdate = 0; } 
			if(xIns.xEvent.afAlterableValues[0] == 1)
			{
				if(SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
				{
					// Facing 0 fires up, 1 right, 2 down, and any other value fires left. Each
					// volley has one straight shot. Elites add four side shots at about ±10° and
					// ±6°. Non-elites add two shots at about ±10° when the difficulty modifier
					// exceeds 2.
					if(this.xOwner.byAnimationDirection == 0)
					{
						this.FireProjectile(new Microsoft.Xna.Framework.Vector2(0,-1), new Microsoft.Xna.Framework.Vector2(0,0));
						if(this.bIsElite)
						{
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(-0.15f,-0.85f)), new Microsoft.Xna.Framework.Vector2(-5,2));
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(0.15f,-0.85f)), new Microsoft.Xna.Framework.Vector2(5,2));

							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(-0.1f,-0.9f)), new Microsoft.Xna.Framework.Vector2(-3,3));
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(0.1f,-0.9f)), new Microsoft.Xna.Framework.Vector2(3,3));
						}
						else if(SoG.Program.GetTheGame()._Enemy_GetDifficultyModifier() > 2)
						{ 
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(0.15f,-0.85f)), new Microsoft.Xna.Framework.Vector2(5,2));
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(-0.15f,-0.85f)), new Microsoft.Xna.Framework.Vector2(-5,2));
						} 
					} 
					else if(this.xOwner.byAnimationDirection == 1)
					{
						this.FireProjectile(new Microsoft.Xna.Framework.Vector2(1,-0), new Microsoft.Xna.Framework.Vector2(7,-4));
						if(this.bIsElite)
						{
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(0.85f,-0.15f)), new Microsoft.Xna.Framework.Vector2(5,-7));
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(0.85f,0.15f)), new Microsoft.Xna.Framework.Vector2(5,-2));

							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(0.9f,-0.1f)), new Microsoft.Xna.Framework.Vector2(6,-6));
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(0.9f,0.1f)), new Microsoft.Xna.Framework.Vector2(6,-3));
						}
						else if(SoG.Program.GetTheGame()._Enemy_GetDifficultyModifier() > 2)
						{ 
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(0.85f,-0.15f)), new Microsoft.Xna.Framework.Vector2(5,-7));
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(0.85f,0.15f)), new Microsoft.Xna.Framework.Vector2(5,-2));
						} 
					} 
					else if(this.xOwner.byAnimationDirection == 2)
					{
						this.FireProjectile(new Microsoft.Xna.Framework.Vector2(0,1), new Microsoft.Xna.Framework.Vector2(0,-0));
						if(this.bIsElite)
						{
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(-0.15f,0.85f)), new Microsoft.Xna.Framework.Vector2(-5,-2));
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(0.15f,0.85f)), new Microsoft.Xna.Framework.Vector2(5,-2));

							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(-0.1f,0.9f)), new Microsoft.Xna.Framework.Vector2(-3,-3));
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(0.1f,0.9f)), new Microsoft.Xna.Framework.Vector2(3,-3));
						}
						else if(SoG.Program.GetTheGame()._Enemy_GetDifficultyModifier() > 2)
						{ 
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(0.15f,0.85f)), new Microsoft.Xna.Framework.Vector2(5,-2));
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(-0.15f,0.85f)), new Microsoft.Xna.Framework.Vector2(-5,-2));
						} 
					} 
					else
					{
						this.FireProjectile(new Microsoft.Xna.Framework.Vector2(-1,-0), new Microsoft.Xna.Framework.Vector2(-7,-4));
						if(this.bIsElite)
						{
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(-0.85f,-0.15f)), new Microsoft.Xna.Framework.Vector2(-5,-7));
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(-0.85f,0.15f)), new Microsoft.Xna.Framework.Vector2(-5,-2));

							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(-0.9f,-0.1f)), new Microsoft.Xna.Framework.Vector2(-6,-6));
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(-0.9f,0.1f)), new Microsoft.Xna.Framework.Vector2(-6,-3));
						}
						else if(SoG.Program.GetTheGame()._Enemy_GetDifficultyModifier() > 2)
						{ 
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(-0.85f,-0.15f)), new Microsoft.Xna.Framework.Vector2(-5,-7));
							this.FireProjectile( Microsoft.Xna.Framework.Vector2.Normalize(new Microsoft.Xna.Framework.Vector2(-0.85f,0.15f)), new Microsoft.Xna.Framework.Vector2(-5,-2));
						} 
					} 
				} 
			} 
		} 
		
		
		/// <summary>
		/// Tick clock that advances once startup and any attack countdown have passed. It is the
		/// time base for iLastOffensiveAction.
		/// </summary>
		int iCounter = 0;
		/// <summary>
		/// Ticks until the next decision. OnUpdate decrements it each tick once past the startup
		/// delay.
		/// </summary>
		int iNextHardUpdate = 0; 
		/// <summary>
		/// Starts at -300 so the attack cooldown does not block the first attack.
		/// </summary>
		public int iLastOffensiveAction = -300; 
		public float fCurrentRotation = 0;
		bool bInited = false;
		/// <summary>
		/// Number of 10-tick decision intervals to stand still after an attack; 4 gives about 40
		/// ticks.
		/// </summary>
		int iHoldYourHorses = 0;
		int fRotDir = 1;
		bool bGonnaDie = false;
		Microsoft.Xna.Framework.Vector2 v2TargetPos = Microsoft.Xna.Framework.Vector2.Zero;
		/// <summary>
		/// Orbit radius around the target's predicted position.
		/// </summary>
		float fTargetDistance = 150;
		float fFleeDistance = 80;
		/// <summary>
		/// When set above 0, counts down each tick and skips everything else. At 0 it plays the
		/// attack animation for the current facing, then restarts at 1000.
		/// </summary>
		public int iCountDownThenAttack = 0;
		/// <summary>
		/// Ticks the enemy must circle after a new lock before attacks are allowed.
		/// </summary>
		int iWannaCircleBaby = 0;
		Microsoft.Xna.Framework.Vector2 v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
		public float fFurthestAllowedDistance = 200; 
		public float fAggroDistance = 250;
		float fMinAttackDistance = 20;
		public override void OnUpdate()
		{
			// Destroyed or inactive owners get no movement and no server-position sync.
			if(this.xOwner.bToBeDestroyed) { return; } 
			if(!this.bActive) { return; } 
			if(!this.bInited)
			{
				this.bInited = true;
			}
			System.Random rRandom = SoG.Program.GetTheGame().randomInLogic;

			// The current move direction is applied every tick, before the countdown and startup
			// gates. The enemy keeps drifting between decisions unless its animation blocks
			// movement or an attack hold is active.
			if(v2RandMoveDir != Microsoft.Xna.Framework.Vector2.Zero && this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iHoldYourHorses <= 0)
			{ this.xOwner.xTransform.v2Pos += this.xOwner.xBaseStats.fMovementSpeed*v2RandMoveDir; } 
			if(this.iCountDownThenAttack > 0)
			{
				this.iCountDownThenAttack--;
				if(this.iCountDownThenAttack == 0)
				{ 
					this.xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + this.xOwner.byAnimationDirection), SoG.Animation.CancelOptions.IgnoreIfPlaying);
					this.iCountDownThenAttack = 1000;
				} 
				return;
			} 
			iCounter++;
			// The counter only counts ticks past the attack countdown, and no decisions are made
			// until it reaches 40.
			if(iCounter < 40) { return; } 
			iNextHardUpdate--;
			// During an attack hold, each expiry of the 10-tick countdown uses up one hold step.
			// The server position is still synced before returning.
			if(this.iHoldYourHorses > 0)
			{ 
				if(iNextHardUpdate <= 0)
				{
					
					iHoldYourHorses--;
					iNextHardUpdate = 10;
				} 
				this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
				return;
			} 
			this.iWannaCircleBaby--;
			// A new decision needs both a move-cancellable animation and an expired countdown.
			if(this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0)
			{
				iNextHardUpdate = 10;
				SoG.Game1 game = SoG.Program.GetTheGame();
				Microsoft.Xna.Framework.Rectangle recBounds = SoG.Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
				// 50000 acts as "nothing found yet". Only targets nearer than fAggroDistance can
				// replace it, so the nearest target in range wins.
				float dist = 50000;
				SoG.WorldActor target = null;
				List<SoG.WorldActor> targetList = game._Enemy_GetTargetList(this, true);
				foreach(SoG.WorldActor xEntity in targetList)
				{
					float fDist = Microsoft.Xna.Framework.Vector2.Distance(xEntity.xTransform.v2Pos , this.xOwner.xTransform.v2Pos);
					if( fDist < this.fAggroDistance && fDist < dist)
					{
						target = xEntity;
						dist = fDist;
					} 
				} 
				// A taunt source within aggro range overrides the nearest target.
				if(this.xTauntSource != null)
				{
					if(Microsoft.Xna.Framework.Vector2.Distance(this.xTauntSource.xTransform.v2Pos , this.xOwner.xTransform.v2Pos) < this.fAggroDistance)
					{ target = this.xTauntSource; } 
				} 
			
				if(target == null)
				{
					this.xPlayerLockedOnto = null;
					this.iWannaCircleBaby = 0;
				} 
				// A new nearest target only matters when nothing is locked. An existing lock is
				// kept for as long as any target is in range.
				if(target != null)
				{
					if(this.xPlayerLockedOnto == null)
					{
						this.xPlayerLockedOnto = target;
						// Sets a fresh circle time of 60 to 289 ticks unless one is still running,
						// then picks a random orbit direction.
						if(this.iWannaCircleBaby <= 0)
						{ this.iWannaCircleBaby = 60+rRandom.Next(230); } 
						this.fRotDir = 1;
						if(rRandom.Next(2) == 0)
						{ this.fRotDir = -1; } 
						Microsoft.Xna.Framework.Vector2 v2Dir = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos;
						v2Dir.Normalize();
						// Starts the orbit angle from the direction to the target's predicted
						// position.
						this.fCurrentRotation = (float)Math.Atan2(v2Dir.X , -v2Dir.Y);
					} 
					
					bool bSuccess = false;
					float fDist = Microsoft.Xna.Framework.Vector2.Distance(this.xPlayerLockedOnto.GetBelievedPosition(0.4f) , this.xOwner.xTransform.v2Pos);
					// The attack cooldown shrinks by 25 ticks for each player in the session; with
					// 2 players it is 175 - 50 = 125 ticks since the last attack.
					if(this.iWannaCircleBaby <= 0 && fDist <= this.fFurthestAllowedDistance && fDist >= this.fMinAttackDistance && this.iLastOffensiveAction + 175 - 25*SoG.Program.GetTheGame().dixPlayers.Count < this.iCounter)
					{ 
						// Within 8 units vertically, the attack faces horizontally: animation 5 if
						// the target is to the right, else 7. These match the 4-plus-facing attack
						// animations.
						if( Microsoft.Xna.Framework.MathHelper.Distance( this.xOwner.xTransform.v2Pos.Y , this.xPlayerLockedOnto.GetBelievedPosition(0.4f).Y) < 8)
						{
							if(this.xOwner.xTransform.v2Pos.X < this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
							{
								this.xOwner.xRenderComponent.SwitchAnimation(5, SoG.Animation.CancelOptions.IgnoreIfPlaying);
								this.iLastOffensiveAction = this.iCounter;
								
								this.iHoldYourHorses = 4;
							}
							else
							{
								this.xOwner.xRenderComponent.SwitchAnimation(7, SoG.Animation.CancelOptions.IgnoreIfPlaying);
								this.iLastOffensiveAction = this.iCounter;
								this.iHoldYourHorses = 4;

							} 
							bSuccess = true;
						} 
						else if( Microsoft.Xna.Framework.MathHelper.Distance( this.xOwner.xTransform.v2Pos.X , this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X) < 8)
						{
							if(this.xOwner.xTransform.v2Pos.Y < this.xPlayerLockedOnto.GetBelievedPosition(0.4f).Y)
							{
								this.xOwner.xRenderComponent.SwitchAnimation(6, SoG.Animation.CancelOptions.IgnoreIfPlaying);
								this.iLastOffensiveAction = this.iCounter;
								this.iHoldYourHorses = 4;
							}
							else
							{
								this.xOwner.xRenderComponent.SwitchAnimation(4, SoG.Animation.CancelOptions.IgnoreIfPlaying);
								this.iLastOffensiveAction = this.iCounter;
								this.iHoldYourHorses = 4;
							} 
							bSuccess = true;
							
						} 
						// Stops movement whenever the attack check passes, aligned or not. If no
						// animation started, the circling branch below sets a new move direction
						// and countdown.
						this.v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
						this.iNextHardUpdate = 0;
					} 
					if(!bSuccess)
					{
						// Each circling decision advances the orbit by 0.15 radians and comes 5
						// ticks after the last.
						this.fCurrentRotation += this.fRotDir*0.15f;
						this.iNextHardUpdate = 5;
						
						Microsoft.Xna.Framework.Vector2 v2Dir = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos;
						v2Dir.Normalize();
						byte byClosestAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir);
						this.xOwner.xRenderComponent.SwitchAnimation(byClosestAnimDir, SoG.Animation.CancelOptions.UseAnimationDefault);
						
						float cosRot = (float)Math.Cos(this.fCurrentRotation);
						float sinRot = (float)Math.Sin(this.fCurrentRotation);

						// The orbit point sits fTargetDistance from the target's predicted
						// position, at the current rotation angle.
						this.v2TargetPos = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Microsoft.Xna.Framework.Vector2(cosRot*this.fTargetDistance , sinRot*this.fTargetDistance);
						
						// Closer than 80 units, the enemy moves straight away from the target. The
						// orbit angle is reset to that direction so circling resumes from there.
						if(fDist < this.fFleeDistance)
						{
							this.v2RandMoveDir = -Microsoft.Xna.Framework.Vector2.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos);
							this.fCurrentRotation = SoG.Utility.Vector2ToRadians( this.v2RandMoveDir ); 
						} 
						else
						{
							this.v2RandMoveDir = this.v2TargetPos - this.xOwner.xTransform.v2Pos;
							this.v2RandMoveDir.Normalize();
						} 
					} 
				} 
				else if(!recBounds.Contains((int)this.xOwner.xTransform.v2Pos.X, (int)this.xOwner.xTransform.v2Pos.Y))
				{
					this.iNextHardUpdate = 70 + rRandom.Next(40);
					this.v2RandMoveDir = new Microsoft.Xna.Framework.Vector2(recBounds.Center.X,recBounds.Center.Y) - this.xOwner.xTransform.v2Pos;
					v2RandMoveDir.Normalize();
					byte byClosestAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
					this.xOwner.xRenderComponent.SwitchAnimation(byClosestAnimDir, SoG.Animation.CancelOptions.UseAnimationDefault);
					
				}
				else if(rRandom.Next(20) == 1)
				{
					this.iNextHardUpdate = 45;
					this.v2RandMoveDir = new Microsoft.Xna.Framework.Vector2(-1 + (float)rRandom.NextDouble()*2, -1 + (float)rRandom.NextDouble()*2);
					v2RandMoveDir.Normalize();
					byte byClosestAnimDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
					this.xOwner.xRenderComponent.SwitchAnimation(byClosestAnimDir, SoG.Animation.CancelOptions.UseAnimationDefault);
					
				} 
				else if(rRandom.Next(10) != 1)
				{
					this.iNextHardUpdate = 10;
					this.v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
					this.xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection, SoG.Animation.CancelOptions.UseAnimationDefault);
					
				}
			} 
			
			// Reached after every decision tick past the startup delay, keeping the server-side
			// position equal to the local one.
			this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
		}
	}
}
