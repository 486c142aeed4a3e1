using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class _EnemySpells_ZhamlaFrostySlam : ISpellInstance
	{
		public AttackPhase xAttackPhase;
		public int iState = 0; //0 waiting for animation; 1 rising; 2 active
		public int iCounter = 0;
		public int iCrashDownAt = 82;
		public ushort iSpawningSpellIDStart; //this ability spawns more stuff which will have their IDs based off this.
		public int iIceSpikeAmount = 8; //number of ice spikes
		public _EnemySpells_ZhamlaMeteorInstance.Dependencies xDependencyDeclaration;

		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
		}

		public override void ClientUpdate()
		{
			Update();
		}

		public override void Recall()
		{
			CAS.Camera.SetShake(40);
			int iIceyDeathAt = 350 + (CAS.DifficultySetting > 0 ? 150 : 0);

			//show the extra stuff
			Vector2 v2CenterPos = xTransform.v2Pos + new Vector2(0, -10); //float the effects a bit up high
			int width = 146; //size of the extra effects spawned by this boss attack
			int height = 144;
			Rectangle rec = new Rectangle((int)(v2CenterPos.X - width / 2), (int)(v2CenterPos.Y - height / 2), width, height);
			int iEffectCheckerWidth = rec.Width / 10;
			int iEffectCheckerHeight = rec.Height / 10;
			for (int i = 0; i < iEffectCheckerWidth; i++)
			{
				for (int j = 0; j < iEffectCheckerHeight; j++)
				{
					//if I am not at the corners
					int right = i <= 1 ? 1 : 0;
					int left = j <= 1 ? 1 : 0;

					int strict = right + left;

					int right2 = i >= iEffectCheckerWidth - 2 ? 1 : 0;

					int left2 = j >= iEffectCheckerHeight - 2 ? 1 : 0;

					int strict2 = right2 + left2;
					//the extra condition makes 2x2 holes in the corners
					if (strict + strict2 < 2)
					{
						Vector2 v2BaseEffectPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5 * (float)CAS.RandomInVisual.NextDouble()
						//I guess I feel like the effects shouldn't be in a perfect grid .
						+ new Vector2(rec.X + (i * 10), rec.Y + (j * 10));

						SortedAnimated xAnim = new SortedAnimated(v2BaseEffectPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium
							, RenderMaster.SubRenderLayer.ShadowLayer, Level.WorldRegion.NotLoaded);
						SortedAnimated xAnimB = new SortedAnimated(v2BaseEffectPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium, RenderMaster.SubRenderLayer.ShadowLayer,
							Level.WorldRegion.NotLoaded);

						Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(xAnim).xRenderComponent.AsAnimated()
							, 2, iIceyDeathAt));
						Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(xAnimB).xRenderComponent.AsAnimated()
							, 2, iIceyDeathAt));
					}
				}
			}

			//the little effects above are done. Now for the giant effects

			Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(0, -2) //a little bit higher
				, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_IceNovaTop, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(0, -2) //a little bit higher
				, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_IceNovaBot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

			Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", xTransform.v2Pos);

			//spawn dynamic object
			SlipperySurface xObj = (SlipperySurface)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Puddle, v2CenterPos);
			xObj.colDebuffCollider = new SphereCollider(75, xTransform.v2Pos, 0, xObj); //should be same size as feet explosion hitbox
			xObj.colDebuffCollider.xOwnerObject = this;
			xObj.colDebuffCollider.ibitLayers = 1; //player only
			xObj.iDeath = iIceyDeathAt;

			//nova attack
			if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
			{
				_EnemySpells_ArbitraryCircularExplosion xBlast = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(iSpawningSpellIDStart++,
					SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularExplosion_100RadiusImpact, this, xTransform.v2Pos);
				xBlast.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1; //only player
				//damage dealer and avoidable, if wanted to be changed, here it is
				xBlast.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(xBlast.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, (int)Collider.ColliderLayers.DamageDealers);
				xBlast.xAttackPhasePlayer.xStats.iBreakingPower = 100; //wouldn't wanna break a guard, mess with time's flow .

				xBlast.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);

				xBlast.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
				xBlast.xAttackPhasePlayer.xStats.iBaseDamage = xAttackPhase.xStats.iBaseDamage;
				xBlast.xAttackPhasePlayer.xStats.bKnockBackOwner = false; //does not knock back the owner

				//increase knockback for this attack. This has to do with the shield redistribution that happens when owner gets knockback, and this attack ignores that redistribution
				xBlast.xAttackPhasePlayer.xStats.fKnockBack = 45;
				//slightly bigger so that the transition into spike raise(which is a different attack phase) isn't completely mind blowing .
				(xBlast.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 75;
				xBlast.iDelay = 8;
			}



			float fRadialSpeed = 6f;
			Vector2 v2SpawnPos = xTransform.v2Pos - new Vector2(0, 8);

			float fIncrementRad = MathHelper.TwoPi / iIceSpikeAmount;
			for (int i = 0; i < iIceSpikeAmount; i++)
			{
				Vector2 v2Dir = Utility.RadiansToVector2(fIncrementRad * i);

				//desired spike projection
				Watchers.FakeIceSpikesWatcher xObj2 = (Watchers.FakeIceSpikesWatcher)Program.game._EntityMaster_AddWatcher(new
					Watchers.FakeIceSpikesWatcher(v2SpawnPos, v2Dir * fRadialSpeed, 60));

				SphereCollider xSpike = new SphereCollider(8, Vector2.Zero, 0, null);

				xSpike.ibitLayers = Utility.CreateIntMask(new int[] { 30 });
				xObj2.SetCollider(xSpike);
				Program.game._EntityMaster_AddWatcher(new Watchers.DadIceSpikeColliderHandlerWatcher(
					v2SpawnPos, xSpike.xMountTransform, 1, 72));

				_EnemySpells_GenericStraightBullet xBullet = (_EnemySpells_GenericStraightBullet)Program.game._EntityMaster_AddNonReferentialSpellInstance(
					SpellCodex.SpellTypes._EnemySkill_PhasemanRedBullet, this, v2SpawnPos);
				xBullet.bReflectableOnPerfectGuard = false;
				//invisible
				xBullet.xRenderComponent.fAlpha = 0;
				//add custom hitbox aligned above ice spike - make it really small, like 14 radius
				(xBullet.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 14;
				(xBullet.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).ibitLayers = 1; //player only
				xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
				xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
				xBullet.v2Direction = v2Dir;
				xBullet.fVelocity = fRadialSpeed;
				xBullet.iDestroyAt = 90;
				xBullet.iRegisterAgainstStaticAt = 90;
				xBullet.xAttackPhasePlayer.xStats.iBaseDamage = xAttackPhase.xStats.iBaseDamage;
				xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
				xBullet.xAttackPhasePlayer.xStats.v2SideKnockbackOverride = v2Dir * 0.5f;
				xBullet.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2Dir;
				xBullet.xAttackPhasePlayer.xStats.fKnockBack = 20;
				xBullet.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 15;
				xBullet.xAttackPhasePlayer.xStats.bKnockbackShieldRedistribution = false; //counteracts the strange offset shield usually has for PGs.
			}
			//and now for the extra fake spike projection attacks .
			Animation xIceProj = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/Assist/Impact"), new
				Vector2(66, 77), 4, 10, 113, 130, 0, 0, 10, Animation.LoopSettings.Clamp);
			SortedAnimated xPrettyFx = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, xIceProj));
			xPrettyFx.xRenderComponent.fVirtualHeight = 1; //is rendered on top of anything below it (including player)
			xPrettyFx.bDestroyAtEnd = false;
			Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xPrettyFx.xRenderComponent, 40, 100, xPrettyFx));


		}

		public void Warn()
		{
			Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryHitboxWarningIndicatorEffectWatcher(xAttackPhase.lxCurrentColliders[0], Color.Red,
				0, 4f, 0.4f, 8f, 8, 0.15f, 8f, RenderMaster.SubRenderLayer.ShadowLayer));
		}

		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			if (xIns.xEvent.afAlterableValues[0] == 0)
			{
				iState = 1;
				iCounter = 0;
			}
			else if (xIns.xEvent.afAlterableValues[0] == 1)
			{
				float fIncrementRad = (MathHelper.TwoPi / iIceSpikeAmount);
				for (int i = 0; i < iIceSpikeAmount; i++)
				{
					Vector2 v2Dir = Utility.RadiansToVector2(fIncrementRad * i);
					CreateThrowIndicatorEffect(xTransform.v2Pos, v2Dir);
				}
			}
		}

		public override void Update()
		{
			if (bToBeDestroyed)
				return;

			iCounter++;
			if (iState == 0) //wait for falling animation
				return;
			if (iState == 1)
			{
				if (iCounter >= 0 && xRenderComponent.v2OffsetRenderPos.Y < 0) //animate clouds and whatnot .
				{
					xRenderComponent.v2OffsetRenderPos.Y += 8;
					if (xRenderComponent.v2OffsetRenderPos.Y >= 0) //when effect fully up
					{
						Program.game.xEntityMaster.lxToRecall.Add(this);
						iState = 2;
						iCounter = 0;
						xAttackPhase.RegisterCurrent();
						xRenderComponent.fAlpha = 0; //spell decay animation defaults to alpha 1, ruining effects .
					}
				}
			}
			else if (iState == 2)
			{
				if (iCounter == 6)
					xAttackPhase.UnregisterCurrent();
				if (iCounter == 30)
					bToBeDestroyed = true;
			}
		}

		public override void UpdatePosition()
		{
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
				xTransform.DoPush(1f);
		}

		public void CreateThrowIndicatorEffect(Vector2 v2Origin, Vector2 v2Dir)
		{
			int iWidthDiameter = 10;
			//NOTE: for this spell I'll gonna use _Effect_MovingAnimated instead of _Effect_ExpandingEffect so that I don't have to deal with the trajectory problems.
			//_Effect_ExpandingEffect would require to make the sphere corner align themselves.
			for (int i = 0; i < iWidthDiameter; i++)
			{
				_Effect_MovingAnimated xHeart = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Origin, SortedAnimated.SortedAnimatedEffects.
                    Particle_PhaseBreakA_Heart, v2Dir * i, 24, 12, .9f, RenderMaster.SubRenderLayer.Unregistered));

				xHeart.xRenderComponent.fScale = .4f;
			}



			Program.game.xSoundSystem.PlayCue("DalbedexPlotting", xTransform.v2Pos);
		}

		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			if (xBaseStats != null)
				bDidHitMonster = true;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
		}
	}

}
