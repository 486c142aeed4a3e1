/*
 * Drives the charge-up and release of the flamethrower spell. Enter starts the charge animation
 * and power-ball effect, and Update raises the charge level while the owner has enough EP, calling
 * EnterNewLevel to swap animations and add glows. While charging at level 3 or higher Update
 * pulses a white flash, and once casting it fades the flash out. Release starts the cast animation
 * and calls ExecuteSpellCallback, which on a client only cleans up and otherwise builds a
 * _Spells_FlamethrowerInstance, spends EP and marks the charge as cast; clients follow the server
 * through InstructionsFromServer.
 */
namespace SoG
{
	using Microsoft.Xna.Framework;

	public class FlamethrowerSpellCharge : SpellCharge
	{
		/// <summary>
		/// Strength of the white flash shader: while charging, Update moves it between a floor and
		/// a ceiling, and while casting it drops by 0.05 per update.
		/// </summary>
		public float fFlashGrade;
		public int iFlashDir = 1;
		/// <summary>
		/// Tint used while the flash pulses; Detach compares the render colour against it to decide
		/// whether to reset it.
		/// </summary>
		public Color cFlashCol = Color.Goldenrod;

		/// <summary>
		/// In liSPCosts, entry n-1 is the EP spent when casting at charge level n, and Update
		/// checks entry n before raising level n to n+1. The trailing 0 means the step to the last
		/// level and a cast at that level need no EP.
		/// </summary>
		public FlamethrowerSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
			: base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
		{
			// EP cost per level
			this.liSPCosts = new System.Collections.Generic.List<int>(){
						SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_EPL1),
						SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_EPL2),
						SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_EPL3),
						SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_EPL4),
                        0
			};

			enBaseSpell = SpellCodex.SpellTypes._Magic_Fire_Flamethrower;
			this.iMaxChargeLevel = iMaxChargeLevel;
			bIsMagicSpell = true;
			this.OnConstructed();
		}

		/// <summary>
		/// Applies the visuals for reaching iLevel, then defers to the base class. Levels 2 to 4
		/// restart the owner's charge animation only when this side is local or server and the move
		/// is cancelable, and step the power balls to animation iLevel - 1. Levels 3 to 5 add a
		/// successively stronger glow, and level 4 also attaches a fire buff effect.
		/// </summary>
		public override void EnterNewLevel(int iLevel, bool bSend)
		{
			if (iLevel == 2)
			{
				if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
				{
					xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
				}
				// Slows the owner's animation to 0.7; Update then raises it by 0.005 per update
				// toward 1.1.
				xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

				// Keeps the elapsed ticks across the switch, so the new power-ball animation
				// carries on from the same tick count.
				float f = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
				(xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				(xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = f;
			}
			else if (iLevel == 3)
			{
				if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
				{
					xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
				}
				float f = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
				(xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
				(xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = f;

				//Glow
				GlowParameters xGlowPar = new GlowParameters(Color.White, new Vector2(0.15f / 22.5f, 0.15f / 22.5f), 0f, 1, new [] { 1f, 0.5f, 0.25f });
				xGlowPar.SetExtraInfo(1.0f, 30, 10, 0.1f, 0.5f, 130);
				xGlowPartial = new GlowPartial(5, Color.Red, xGlowPar);
				xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
			}
			else if (iLevel == 4)
			{
				if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
				{
					xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
				}
				//Glow
				GlowParameters xGlowPar = new GlowParameters(Color.White, new Vector2(0.15f / 22.5f, 0.15f / 22.5f), 0f, 2, new[] { 1f, 0.5f, 0.25f }); 
				xGlowPar.SetExtraInfo(1.0f, 30, 20, 0.2f, 0.5f, 105);
				xGlowPartial = new GlowPartial(5, Color.Red, xGlowPar);
				xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

				float f = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
				(xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
				(xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = f;

				IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
																																									 SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Fire,
																																									 RenderMaster.SubRenderLayer.Unregistered,
																																									 Level.WorldRegion.NotLoaded));
				// Sharing the owner's transform makes the buff effect move with the owner, drawn
				// one height unit above; it is tracked in lxAttachedEffects alongside the power
				// balls.
				xEffect.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
				xEffect.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
				lxAttachedEffects.Add(xEffect);
			}
			else if (iLevel == 5)
			{
				//Glow
				GlowParameters xGlowPar = new GlowParameters(Color.White, new Vector2(0.15f / 22.5f, 0.15f / 22.5f), 0f, 3, new[] { 1f, 0.5f, 0.25f });
				xGlowPar.SetExtraInfo(1.0f, 30, 30, 0.3f, 0.6f, 80);
				xGlowPartial = new GlowPartial(5, Color.Red, xGlowPar);
				xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
			}
			base.EnterNewLevel(iLevel, bSend);
		}

		public override void PlayIdle()
		{ }

		public override void Update()
		{
			base.Update();

			// While casting, leftover flash fades by 0.05 per update, and the shader effect is
			// cleared on the update that takes it to zero or below; e.g. 0.12 goes 0.07, 0.02,
			// then -0.03 and is cleared.
			if (bInCast)
			{
				if (fFlashGrade > 0) {
					fFlashGrade -= .05f;
					xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
					xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
					if (fFlashGrade <= 0) {
						xOwnerView.xEntity.xRenderComponent.ClearEffect();
					}
				}
			}

			else
			{
				//Logic for leveling of spell
				if (iCounter > 20 * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
				{
					// Reached once iCounter exceeds 20 times fChargeSpeedModifier (above 10 at
					// 0.5), the level is below the cap, this side is local or server, and the
					// owner's EP covers liSPCosts at the current index, which is the next level's
					// cost.
					iChargeLevel++;
					iCounter = 0;
					this.EnterNewLevel(iChargeLevel, true);
				}

				// From level 2 on, the time warp set to 0.7 climbs 0.005 per update until it
				// reaches 1.1, about 80 updates.
				if (iChargeLevel >= 2 && xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
				{
					xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
				}

				if (iChargeLevel >= 3)
				{
					// The flash pulses between 0.05 and a ceiling that rises with level: level 3
					// steps 0.01 up to 0.2, about 15 updates each way; level 4 uses 0.3 with steps
					// of 0.015, level 5 uses 0.4 with steps of 0.02. Overshoot is clamped before
					// the direction flips.
					float fMaxGradeMod = 0.2f;
					float fMinGradeMod = 0.05f;
					float fGradeModIncr = 0.01f;
					if (iChargeLevel == 4)
					{
						fMaxGradeMod = 0.3f;
						fGradeModIncr = 0.015f;
					}
					else if (iChargeLevel == 5)
					{
						fMaxGradeMod = 0.4f;
						fGradeModIncr = 0.02f;
					}

					if (iFlashDir == 1)
					{
						fFlashGrade += fGradeModIncr;
						if (fFlashGrade > fMaxGradeMod)
						{
							iFlashDir = -1;
							fFlashGrade = fMaxGradeMod;
						}
					}
					else
					{
						fFlashGrade -= fGradeModIncr;
						if (fFlashGrade < fMinGradeMod)
						{
							iFlashDir = 1;
							fFlashGrade = fMinGradeMod;
						}
					}

					xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
					xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
					xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
				}
			}
		}

		/// <summary>
		/// Instruction 1 releases the charge where this side is local or server and only cleans up
		/// elsewhere; instruction 2 makes remote copies enter the level carried in afParams[0],
		/// with bSend false.
		/// </summary>
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			base.InstructionsFromServer(byInstructionID, afParams);

			if (byInstructionID == 1) //final release
			{
				if (bLocalOrServer)
				{
					Release();
				}
				else
				{
					this.CleanUp();
				}
			}

			if (byInstructionID == 2)
			{
				if (!bLocalOrServer)
				{
					EnterNewLevel((int)afParams[0], false);
				}
			}
		}

		public override void Abort()
		{
			base.Abort();
		}

		/// <summary>
		/// Colour and effect are reset only if the owner still has the flash tint, leaving a colour
		/// set by other code untouched.
		/// </summary>
		public override void Detach()
		{
			base.Detach();
			if (this.xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
			{
				this.xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
				this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
			}
		}

		public override void Enter(PlayerView xOwnerView)
		{
			base.Enter(xOwnerView);
			// The charge animation runs faster as fChargeSpeedModifier drops: a modifier of 0.8
			// gives speed 1.2.
			xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1 + (1 - fChargeSpeedModifier));

			// The power balls follow the owner's transform one height unit above it; EnterNewLevel
			// later switches their animation.
			xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(new Vector2(0, 0),
																																									 SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Fire,
																																									 RenderMaster.SubRenderLayer.Unregistered,
																																								 Level.WorldRegion.NotLoaded));
			xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
			xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
			lxAttachedEffects.Add(xefPowerBalls);
		}

		public override void Release()
		{
			// Once ExecuteSpellCallback has set bCasted, any further release does nothing.
			if (bCasted)
			{
				return;
			}
			base.Release();
			this.SendClientInstruction(1);

			// Charges below level 3 use the animation block at 1000, higher ones the block at
			// 1012, both offset by facing direction and scaled by the cast speed factor.
			if (iChargeLevel < 3)
			{
				this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(1000 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, this.xOwnerView.xEntity.xBaseStats.fCastSPDFactor);
			}
			else
			{
				this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(1012 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, this.xOwnerView.xEntity.xBaseStats.fCastSPDFactor);
			}
			this.ExecuteSpellCallback();
		}

		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			// Only charges of level 2 or more get the flash and the back and front cast effects at
			// the owner's position, each raised by the owner's height.
			if (iChargeLevel >= 2)
			{
				xOwnerView.xEntity.SetWhateverFlash(10, 5);
				this.xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
				Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos,
																																										SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Fire_Back,
																																										RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
				Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos,
																																										SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Fire_Front,
																																										RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
			}
		}

		public override void ExecuteSpellCallback()
		{
			Program.game._Player_MagicalSpellCast(xOwnerView, this.iChargeLevel, this.enBaseSpell);

			// A client only cleans up; any other role builds and configures the spell instance.
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
			{
				this.CleanUp();
			}
			else
			{
				// Spawn offset by facing direction: 1 gives (16, -3), 2 gives (0, 12), 3 gives
				// (-16, -3), any other value keeps (0, -16).
				Vector2 v2Offset = new Vector2(0, -16);
				if (xOwnerView.xEntity.byAnimationDirection == 1)
				{
					v2Offset = new Vector2(16, -3);
				}
				else if (xOwnerView.xEntity.byAnimationDirection == 2)
				{
					v2Offset = new Vector2(0, 12);
				}
				else if (xOwnerView.xEntity.byAnimationDirection == 3)
				{
					v2Offset = new Vector2(-16, -3);
				}

				// Damage is a share of magic attack by charge level: 0.42 at 2, 0.47 at 3, 0.65 at
				// 4, 0.40 otherwise, then scaled by 2% per spell level plus the spell level. E.g.
				// MATK 100 at level 3, spell level 5: 47, times 1.1 is 51.7, truncated to 51, plus
				// 5 gives 56.
				int iDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK * .40f);

				if (iChargeLevel == 2) {
					iDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK * .42f);
				}
				else if (iChargeLevel == 3)
				{
					iDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK * .47f);
				}
				else if (iChargeLevel == 4)
				{
					iDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK *.65f);
				}

				iDamage = (int)(iDamage * (1 + 0.02f *iSpellLevel)) + iSpellLevel;

				// fPen is 1 below level 3; from level 3 it is the owner's MovementModInCharge,
				// times 1.25 at level 4, and it is also used as the move speed debuff below.
				float fPen = 1f;
				if (iChargeLevel >= 3)
				{
					fPen = this.xOwnerView.xEntity.MovementModInCharge;
					if (iChargeLevel == 4)
						fPen *= 1.25f;
				}

				float fCSPD = xOwnerView.xEntity.xBaseStats.fCastSPDFactor;

				// Set Charge Stats per enemy
				xOwnerView.xEntity.xBaseStats.iArbitraryPoise = 2;
				//Create spell instance
				_Spells_FlamethrowerInstance xInstance = (_Spells_FlamethrowerInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(
					SpellCodex.SpellTypes._Magic_Fire_Flamethrower, xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos + v2Offset, true,
					iChargeLevel, fPen, fCSPD); // the osition is not accurate at this stage

				Program.GetTheGame().xSoundSystem.PlayCue("Fireball", xInstance);

				xInstance.xPlayer = xOwnerView;
				xInstance.iPowerLevel = iChargeLevel;
				xInstance.xSpellOwner = xOwnerView.xEntity;
				xInstance.fCSPDFactor = fCSPD;
				xInstance.v2Direction = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
				xInstance.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xInstance.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xOwnerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
				xInstance.xAttackPhaseEnemy.lxCurrentColliders[1].ibitLayers = xInstance.xAttackPhaseEnvironment.lxCurrentColliders[1].ibitLayers = xOwnerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;

				// The enemy phase hits enemies, and players too when PvP is on; the environment
				// phase hits dynamic environment.
				xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
				xInstance.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
				if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
				{
					xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
				}

				xInstance.xAttackPhaseEnemy.xStats.fKnockBack = 0;
				xInstance.xAttackPhaseEnemy.xStats.iBaseDamage = iDamage;
				xInstance.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = xInstance.v2Direction;
				xInstance.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Fire;
				xInstance.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
				xInstance.xAttackPhaseEnemy.xStats.bFlatArmorPenetration = true;

				xInstance.xAttackPhaseEnemy.xStats.enDotType = AttackStats.DOT.SemiDot;
				xInstance.iInitialDamage = iDamage;

				// From level 3 the owner gets a move speed debuff of fPen, kept on the instance as
				// xDeBuff.
				if (this.iChargeLevel >= 3)
				{
					xInstance.xDeBuff = new BaseStats.BuffFloat(600, fPen);
					xOwnerView.xEntity.xBaseStats.AddPercentageMoveSpeedDeBuff(xInstance.xDeBuff, false);
				}

				//Set positions
				Vector2 v2PositionShift = xInstance.xAttackPhaseEnvironment.lxCurrentColliders[0].xMountTransform.v2Pos
																					- xOwnerView.xEntity.xTransform.v2Pos;

				// The shift is each mount's position relative to the owner; adding it to the local
				// positions before remounting on the owner's transform keeps the colliders in
				// place while making them follow the owner.
				xInstance.xAttackPhaseEnvironment.lxCurrentColliders[0].xLocalTransform.v2Pos += v2PositionShift;
				xInstance.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos += v2PositionShift;
				xInstance.xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos += v2PositionShift;
				xInstance.xAttackPhaseEnemy.lxCurrentColliders[1].xLocalTransform.v2Pos += v2PositionShift;

				// Using view transform caused some weird behaviour.
				xInstance.xAttackPhaseEnvironment.lxCurrentColliders[0].xMountTransform = xOwnerView.xEntity.xTransform;
				xInstance.xAttackPhaseEnvironment.lxCurrentColliders[1].xMountTransform = xOwnerView.xEntity.xTransform;
				xInstance.xAttackPhaseEnemy.lxCurrentColliders[0].xMountTransform = xOwnerView.xEntity.xTransform;
				xInstance.xAttackPhaseEnemy.lxCurrentColliders[1].xMountTransform = xOwnerView.xEntity.xTransform;

				// Offset
				xInstance.xAttackPhaseEnvironment.lxCurrentColliders[0].xLocalTransform.v2Pos += xInstance.v2Direction * 10;
				// Each pair is then pushed along the facing direction, the first collider by 10
				// and the second by 15; facing direction 2 pulls the first enemy collider back by
				// 4, leaving it at 6.
				xInstance.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos += xInstance.v2Direction * 15;
				xInstance.xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos += xInstance.v2Direction * 10;
				xInstance.xAttackPhaseEnemy.lxCurrentColliders[1].xLocalTransform.v2Pos += xInstance.v2Direction * 15;

				if (xOwnerView.xEntity.byAnimationDirection == 2)
				{
					xInstance.xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos -= xInstance.v2Direction * 4;
				}

				// Set spell times
				float fBaseTime = 0f;
				// Base duration is read per charge level, with level 4 and above sharing the level
				// 4 value; any other level leaves 0.
				if (iChargeLevel == 1)
				{
					fBaseTime = SpellVariable.Get(SpellVariable.Handle.Spells_FlameThrower_BaseDurationL1);
				}
				else if (iChargeLevel == 2)
				{
					fBaseTime = SpellVariable.Get(SpellVariable.Handle.Spells_FlameThrower_BaseDurationL2);
				}
				else if (iChargeLevel == 3)
				{
					fBaseTime = SpellVariable.Get(SpellVariable.Handle.Spells_FlameThrower_BaseDurationL3);
				}
				else if (iChargeLevel >= 4)
				{
					fBaseTime = SpellVariable.Get(SpellVariable.Handle.Spells_FlameThrower_BaseDurationL4);
				}
				// Channel time is the base plus the per-spell-level bonus, both times 60, divided
				// by the cast speed factor, truncated, plus 1; e.g. base 2, bonus 0.5 at spell
				// level 2, factor 1.5: (120 + 60) / 1.5 = 120, plus 1 is 121.
				xInstance.iChannelTime = (int)(fBaseTime * 60f + this.iSpellLevel
																							 * SpellVariable.Get(SpellVariable.Handle.Spells_FlameThrower_AdditionalDuration) * 60f);
				xInstance.iChannelTime = (int)(xInstance.iChannelTime / fCSPD) + 1;

				xInstance.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
				xInstance.xRenderComponent.bReSortHeight = true;

				// Stats are adjusted before the EP for the current level, liSPCosts[iChargeLevel -
				// 1], is taken; bCasted is set before CleanUp so a later Release returns early.
				Program.game._Player_AdjustAttackStatsOfSpellOrSkill(xOwnerView, this.iChargeLevel, xInstance.xAttackPhaseEnemy.xStats, enBaseSpell);
				this.xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);
				bCasted = true;
				this.CleanUp();
			}
		}
	}
}
