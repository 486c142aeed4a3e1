/*
 * Runs the aiming phase of the Stasis spell: a target marker starts just ahead of the caster, the
 * owner's movement input steers it, and it is held inside a maximum range. Each update picks the
 * nearest valid enemy to the marker, or a closer giant worm part standing in for its worm, and the
 * local player sees a dotted line to it. Release sends the chosen enemy's ID to the server, or a
 * "nothing selected" request, and then tears down the colliders and render components that Enter
 * registered. ExecuteSpellCallback then spawns the stasis instance: a temporary prediction on a
 * client, the real one elsewhere.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
namespace SoG
{
	public class StasisSpellCharge : TargetableSpellCharge
	{
		/// <summary>
		/// Strength of the owner's white flash; Update lowers it by 0.05 each frame and clears the
		/// shader effect once it reaches zero, so a value of 1 fades in 20 updates.
		/// </summary>
		public float fFlashGrade;
		public Enemy xSelectedEnemy;
		/// <summary>
		/// Transform of a worm tail or head spell chosen by FindEnemy; when set, the dotted line
		/// aims here instead of at the selected enemy.
		/// </summary>
		public TransformComponent xOverrideTarget;
		/// <summary>
		/// Screen-space anchor for the selection icon when a worm part is targeted; Vector2.Zero
		/// means there is no override, and RenderInterface and Release test for that value.
		/// </summary>
		public Vector2 v2OverrideIndicatorPosition;
		public int iFlashDir = 1;
		/// <summary>
		/// Detach resets the owner's colour to white only if it still equals this colour.
		/// </summary>
		public Color cFlashCol = Color.PaleGoldenrod;
		public DelegateRenderComponent rcDelegate;
		public Vector2 v2MoveDir;
		public Vector2 v2LastPos;
		public int iNetworkCounter;
		/// <summary>
		/// Only the first charge level has an EP cost, taken from a spell variable; the other four
		/// entries are zero. OnConstructed runs last, after all fields are set.
		/// </summary>
		public StasisSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier) : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
		{
			this.liSPCosts = new List<int>
			{
				SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_StasisEPCost),
				0,
				0,
				0,
				0
			};
			this.enBaseSpell = SpellCodex.SpellTypes._Magic_Support_Stasis;
			this.fMaxRange = SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_DeathMarkMaxRange);
			this.iMaxChargeLevel = iMaxChargeLevel;
			this.bIsMagicSpell = true;
			this.OnConstructed();
		}
		/// <summary>
		/// Creates the marker effect and its colliders, places the marker by probing forward from
		/// the owner, and makes the first target choice; Abort undoes every registration made here.
		/// </summary>
		public override void Enter(PlayerView xOwnerView)
		{
			// On other players' machines the marker is unregistered from rendering, so only the
			// caster sees it.
			bool bIsLocalPlayer = Program.GetTheGame().xLocalPlayer == xOwnerView;
			this.xTargetEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeTarget_BlinkLike, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			base.Enter(xOwnerView);
			// The marker's starting animation depends on how many blink casts came just before:
			// more than one selects animation 4, exactly one selects animation 2.
			if (xOwnerView.xEntity.iSubsequentBlinkCasts > 1)
			{
				this.xTargetEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
			}
			else if (xOwnerView.xEntity.iSubsequentBlinkCasts > 0)
			{
				this.xTargetEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
			}
			// Playback speed is 1 + (1 − fChargeSpeedModifier); a modifier of 0.5, for example,
			// plays the charge animation at 1.5×.
			xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - this.fChargeSpeedModifier));
			this.xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Fire, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			// The power-ball effect shares the owner's transform so it follows the caster, and it
			// is drawn one height unit above them.
			this.xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
			this.xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
			this.lxAttachedEffects.Add(this.xefPowerBalls);
			if (!bIsLocalPlayer)
			{
				Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(this.xTargetEffect.xRenderComponent);
			}
			// Provisional position 20 units ahead in the facing direction; the probe below
			// replaces it.
			this.xTargetEffect.xTransform = new TransformComponent(xOwnerView.xEntity.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection) * 20f);
			this.xTargetEffect.xRenderComponent.xTransform = this.xTargetEffect.xTransform;
			// The check collider is bound to the marker's transform, so it moves with the marker.
			// It has no layer bits and accepts only the static-outline special layer.
			this.colCheckCollider = new SphereCollider(12f, new Vector2(0f, 0f), this.xTargetEffect.xTransform, 0f, this.xTargetEffect);
			this.colCheckCollider.ibitLayers = 0;
			Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(this.colCheckCollider);
			Program.game.xCollisionMaster.RegisterHitboxCollider(this.colCheckCollider, Collider.ColliderLayers.HeighDifferenceIntercept, false);
			this.colCheckCollider.bReceiveSpecialOnly = true;
			this.colCheckCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
			// Steps a 1-unit probe from the owner's position in 4-unit increments. With 15/4 =
			// 3.75, the loop runs for i = 0..3, so the probe stops at the first spot that hits
			// static spell-blocking geometry, or otherwise ends 16 units ahead.
			float fProbeDistance = 15f;
			Vector2 v2Direction = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
			Vector2 pos = xOwnerView.xEntity.xTransform.v2Pos;
			SphereCollider colliderA = new SphereCollider(1f, pos, 1f, null);
			colliderA.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
			float fProbeStep = 4f;
			for (int i = 0; i < fProbeDistance / fProbeStep; i++)
			{
				if (Program.game._CollisionMaster_CheckVsStatic_SpellTarget(colliderA))
				{
					break;
				}
				colliderA.xLocalTransform.v2Pos += v2Direction * fProbeStep;
			}
			Vector2 v2Pos = colliderA.xLocalTransform.v2Pos;
			this.xTargetEffect.xTransform.SetBoth(v2Pos);
			TransformComponent mountTransform = new TransformComponent(this.xTargetEffect.xTransform.v2Pos);
			// This collider has its own mount transform on layer 31, so Update copies the marker
			// position into it every frame.
			this.colCheckColliderAdjusted = new SphereCollider(6f, new Vector2(0f, 0f), mountTransform, 0f, new IEntity());
			this.colCheckColliderAdjusted.ibitLayers = Utility.CreateIntMask(new int[]
			{
				31
			});
			Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(this.colCheckColliderAdjusted);
			// Uses the owner's current collider layer so that height-difference intercepts match
			// the caster's floor.
			this.colHeightMan = new SphereCollider(12f, new Vector2(0f, 0f), this.xTargetEffect.xTransform, 0f, this.xTargetEffect);
			this.colHeightMan.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
			Program.GetTheGame().xCollisionMaster.RegisterHitboxCollider(this.colHeightMan, Collider.ColliderLayers.HeighDifferenceIntercept, false);
			// Invisible sorted render component that shares the marker's transform and starts at
			// the owner's virtual height; re-sorting by height lets the marker's height follow the
			// ground.
			this.rcTroll = new StaticRenderComponent(RenderMaster.txNullTex, null);
			this.rcTroll.xTransform = this.xTargetEffect.xTransform;
			this.rcTroll.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
			this.rcTroll.bReSortHeight = true;
			Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(this.rcTroll);
			Program.game.xSoundSystem.PlayCue("frosty_idle04", xOwnerView.xEntity.xTransform);
			v2LastPos = this.xTargetEffect.xTransform.v2Pos;
			// Picks a first target right away, so Release has a selection even before the first
			// Update.
			this.xSelectedEnemy = FindEnemy(true);
			// The dotted-line overlay is created only for the local player, which is why Abort
			// checks rcDelegate for null.
			if (CAS.LocalPlayer == xOwnerView)
			{
				this.rcDelegate = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(this.RenderInterface));
				Program.game.xRenderMaster.RegisterAboveSorted(this.rcDelegate);
			}
		}
		public override void EnterNewLevel(int iLevel, bool bSend)
		{
			base.EnterNewLevel(iLevel, bSend);
		}
		/// <summary>
		/// Server-side handling of the caster's choice. Instruction 100 carries an enemy ID as a
		/// float and is checked again against the same rules FindEnemy uses, except the distance
		/// limits. An unknown ID, or an enemy that fails the checks, clears the selection.
		/// Instruction 101 means nothing was selected. Every path then calls Release.
		/// </summary>
		public override void RequestFromClient(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 100)
			{
				ushort key = (ushort)afParams[0];
				if (Program.game.dixEnemyList.ContainsKey(key))
				{
					this.xSelectedEnemy = Program.game.dixEnemyList[key];
					if (this.xSelectedEnemy.xBaseStats.bStasisImmune || (this.xSelectedEnemy.xBaseStats.bUntargetableForNonTwilight && !this.xOwnerView.xEntity.bInTwilightMode) || (this.xSelectedEnemy.xBaseStats.bUntargetable && !this.xSelectedEnemy.xBaseStats.bCanStasisDespiteUntargetable) || this.xSelectedEnemy.bInStasis || this.xSelectedEnemy.bDefeated || this.xSelectedEnemy.xBaseStats.iHP <= 0 || this.xSelectedEnemy.xCollisionComponent.lxHitboxColliders.Count == 0 || (!this.xSelectedEnemy.xCollisionComponent.lxHitboxColliders[0].bIsActive && !this.xSelectedEnemy.xBaseStats.bCanStasisDespiteUntargetable))
					{
						this.xSelectedEnemy = null;
					}
					this.Release();
					return;
				}
				this.xSelectedEnemy = null;
				this.Release();
				return;
			}
			else if (byInstructionID == 101)
			{
				this.xSelectedEnemy = null;
				this.Release();
			}
		}
		public override void Update()
		{
			base.Update();
			// bReleaseHammer forces a release from inside Update; once bInCast is set, steering
			// and retargeting stop.
			if (this.bReleaseHammer)
			{
				this.Release();
			}
			if (this.bInCast)
			{
				return;
			}
			// Each held direction moves the marker by 3 + fChargeSpeedModifier per update,
			// independently, so diagonal input moves it on both axes.
			float fMoveSpeed = 3f + this.fChargeSpeedModifier;
			if (this.xOwnerView.xEntity.xInput.bMoveRight)
			{
                this.xTargetEffect.xTransform.v2Pos.X = this.xTargetEffect.xTransform.v2Pos.X + fMoveSpeed;
            }
            if (this.xOwnerView.xEntity.xInput.bMoveLeft)
			{
                this.xTargetEffect.xTransform.v2Pos.X = this.xTargetEffect.xTransform.v2Pos.X - fMoveSpeed;
            }
            if (this.xOwnerView.xEntity.xInput.bMoveUp)
			{
                this.xTargetEffect.xTransform.v2Pos.Y = this.xTargetEffect.xTransform.v2Pos.Y - fMoveSpeed;
            }
            if (this.xOwnerView.xEntity.xInput.bMoveDown)
			{
				this.xTargetEffect.xTransform.v2Pos.Y = this.xTargetEffect.xTransform.v2Pos.Y + fMoveSpeed;
			}
			float fDistance = Vector2.Distance(this.xTargetEffect.xTransform.v2Pos, this.xOwnerView.xEntity.xTransform.v2Pos);
			// Pulls the marker back onto the range circle around the owner; with the owner at
			// (0,0), a range of 100 and the marker at (120,0), the marker becomes (100,0).
			if (fDistance > this.fMaxRange)
			{
				Vector2 v2Pos = Vector2.Normalize(this.xTargetEffect.xTransform.v2Pos - this.xOwnerView.xEntity.xTransform.v2Pos) * this.fMaxRange + this.xOwnerView.xEntity.xTransform.v2Pos;
				this.xTargetEffect.xTransform.v2Pos = v2Pos;
			}
			this.iNetworkCounter++;
			if (this.fFlashGrade > 0f)
			{
				this.fFlashGrade -= 0.05f;
				this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
				this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;
				if (this.fFlashGrade <= 0f)
				{
					this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
				}
			}
			// Once no blink casts remain, the marker switches to animation 10 if it still shows
			// one of the higher blink animations.
			if (this.xOwnerView.xEntity.iSubsequentBlinkCasts == 0 && this.xTargetEffect.xRenderComponent.AsAnimated().iActiveAnimation > 1)
			{
				this.xTargetEffect.xRenderComponent.AsAnimated().SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);
			}
			this.colCheckColliderAdjusted.xMountTransform.v2Pos = this.xTargetEffect.xTransform.v2Pos;
			// The movement direction is only recomputed when the marker actually moved, so a zero
			// vector is never normalized and the last heading is kept while the marker is still.
			if (this.v2LastPos != this.xTargetEffect.xTransform.v2Pos)
			{
				this.v2MoveDir = Utility.Normalize(this.xTargetEffect.xTransform.v2Pos - this.v2LastPos);
				this.v2LastPos = this.xTargetEffect.xTransform.v2Pos;
			}
			this.xSelectedEnemy = this.FindEnemy(false);
		}
		/// <summary>
		/// Builds a list of eligible enemies sorted by distance to the marker and returns the
		/// first, or null. An enemy is eligible within fMaxRange + 100 of the marker and within 300
		/// of the owner. It must not be stasis-immune, already in stasis, defeated, or at zero HP,
		/// and it must have an active first hitbox unless flagged to allow stasis anyway. The
		/// method also sets or clears the worm override fields as a side effect.
		/// </summary>
		public Enemy FindEnemy(bool bTakeAnything)
		{
			List<Enemy> lxEnemies = Program.game.xEntityMaster.lxActiveEnemies;
			List<Enemy> lxSorted = new List<Enemy>();
			Dictionary<Enemy, float> dixDistances = new Dictionary<Enemy, float>();
			foreach (Enemy xEnemy in lxEnemies)
			{
				if ((!xEnemy.xBaseStats.bUntargetableForNonTwilight || this.xOwnerView.xEntity.bInTwilightMode) && (!xEnemy.xBaseStats.bUntargetable || xEnemy.xBaseStats.bCanStasisDespiteUntargetable) && !xEnemy.bInStasis && !xEnemy.bDefeated && xEnemy.xBaseStats.iHP > 0 && xEnemy.xCollisionComponent.lxHitboxColliders.Count != 0 && (xEnemy.xCollisionComponent.lxHitboxColliders[0].bIsActive || xEnemy.xBaseStats.bCanStasisDespiteUntargetable) && !xEnemy.xBaseStats.bStasisImmune && Vector2.Distance(xEnemy.xTransform.v2Pos, this.xTargetEffect.xTransform.v2Pos) <= this.fMaxRange + 100f && Vector2.Distance(xEnemy.xTransform.v2Pos, this.xOwnerView.xEntity.xTransform.v2Pos) <= 300f)
				{
					float fDistance = Vector2.Distance(xEnemy.xTransform.v2Pos, this.xTargetEffect.xTransform.v2Pos);
					dixDistances[xEnemy] = fDistance;
					// Insertion sort: a new enemy goes before the first entry that is strictly
					// farther, so enemies at equal distance keep their list order.
					int iInsertAt = lxSorted.Count;
					for (int i = 0; i < lxSorted.Count; i++)
					{
						if (dixDistances[lxSorted[i]] > fDistance)
						{
							iInsertAt = i;
							break;
						}
					}
					lxSorted.Insert(iInsertAt, xEnemy);
				}
			}
			lxEnemies = lxSorted;
			// While giant thorn worms exist, a worm tail or head spell instance closer to the
			// marker than the nearest enemy (or than 1000 units if there is none) wins. Its parent
			// worm is placed at the front of the list, and the indicator is raised 40 units for
			// the head or 60 for the tail.
			if (Behaviours.GiantThornWormAI.TotalWorms > 0)
			{
				float fClosest = 1000f;
				ISpellInstance xOverrideSpell = null;
				if (lxEnemies.Count > 0)
				{
					fClosest = dixDistances[lxEnemies[0]];
				}
				foreach (ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
				{
					if (xSpell is _EnemySpells_GiantWormTail)
					{
                        if (Vector2.Distance(xSpell.xTransform.v2Pos, this.xTargetEffect.xTransform.v2Pos) < fClosest)
                        {
                            fClosest = Vector2.Distance(xSpell.xTransform.v2Pos, this.xTargetEffect.xTransform.v2Pos);
                            xOverrideSpell = xSpell;
                        }
					} else if (xSpell is _EnemySpells_GiantWormOstkrok)
                    {
						if (Vector2.Distance(xSpell.xTransform.v2Pos, this.xTargetEffect.xTransform.v2Pos) < fClosest)
						{
							fClosest = Vector2.Distance(xSpell.xTransform.v2Pos, this.xTargetEffect.xTransform.v2Pos);
							xOverrideSpell = xSpell;
						}
					}
                }
				if (xOverrideSpell != null)
				{
					xOverrideTarget = xOverrideSpell.xTransform;
					if (xOverrideSpell is _EnemySpells_GiantWormOstkrok xOstkrok)
					{
						v2OverrideIndicatorPosition = xOverrideTarget.v2Pos + new Vector2(0f, -40f);
						lxEnemies.Insert(0, xOstkrok.xParentWorm);
					} else
					{
						v2OverrideIndicatorPosition = xOverrideTarget.v2Pos + new Vector2(0f, -60f);
						lxEnemies.Insert(0, (xOverrideSpell as _EnemySpells_GiantWormTail).xParentWorm);
					}
				}
				else
				{
					this.xOverrideTarget = null;
					this.v2OverrideIndicatorPosition = Vector2.Zero;
				}
			}
			else
			{
				this.xOverrideTarget = null;
				this.v2OverrideIndicatorPosition = Vector2.Zero;
			}
			if (lxEnemies.Count == 0)
			{
				return null;
			}
			return lxEnemies[0];
		}
		/// <summary>
		/// Draws 2×2 dots every 8 units from the marker towards the target. A phase that cycles
		/// over 5 frames slides the dots forward; the first dot grows during the first half of the
		/// cycle and the last shrinks during the second, so the line appears to flow. A distance of
		/// 40, for example, gives 5 dots.
		/// </summary>
		public void RenderInterface(SpriteBatch spriteBatch)
		{
			if (this.xSelectedEnemy == null)
			{
				return;
			}
			TransformComponent transformComponent = this.xSelectedEnemy.xTransform;
			if (this.xOverrideTarget != null)
			{
				transformComponent = this.xOverrideTarget;
			}
			float fSpacing = 8f;
			int iFrame = (int)Program.game.xStateMaster.iInGameFrameUpdates % 5;
			float fPhase = iFrame / 5f;
			int iDots = (int)(Vector2.Distance(this.xTargetEffect.xTransform.v2Pos, transformComponent.v2Pos) / fSpacing);
			Vector2 v2Direction = Utility.Normalize(transformComponent.v2Pos - this.xTargetEffect.xTransform.v2Pos);
			for (int i = 0; i < iDots; i++)
			{
				Vector2 v2Dot = this.xTargetEffect.xTransform.v2Pos + v2Direction * (i + fPhase) * fSpacing;
				float fScale = 1f;
				if (i == 0 && fPhase < 0.5f)
				{
					fScale = fPhase / 0.5f;
				}
				else if (i == iDots - 1 && fPhase > 0.5f)
				{
					fScale = 1f - (fPhase - 0.5f) / 0.5f;
				}
				spriteBatch.Draw(RenderMaster.txNoTex, Utility.Vector2_ToInts(v2Dot - CAS.Camera.v2TopLeft), new Rectangle(0, 0, 2, 2), Color.White, 0f, new Vector2(1f, 1f), 1f * fScale, SpriteEffects.None, 0f);
			}
			// Without a worm override, the faded selection icon sits above the enemy's
			// damage-number height; otherwise it sits at the override anchor.
			if (this.v2OverrideIndicatorPosition == Vector2.Zero)
			{
				spriteBatch.Draw(_Spells_StasisInstance.txPreIcon, Utility.Vector2_ToInts(new Vector2(this.xSelectedEnemy.xTransform.v2Pos.X, this.xSelectedEnemy.v2DamageNumberPos.Y - 3f) - CAS.Camera.v2TopLeft), new Rectangle?(new Rectangle(0, 0, 19, 35)), Color.White * 0.4f, 0f, new Vector2(10f, 31f), 1f, SpriteEffects.None, 0f);
				return;
			}
			spriteBatch.Draw(_Spells_StasisInstance.txPreIcon, Utility.Vector2_ToInts(this.v2OverrideIndicatorPosition - CAS.Camera.v2TopLeft), new Rectangle?(new Rectangle(0, 0, 19, 35)), Color.White * 0.4f, 0f, new Vector2(10f, 31f), 1f, SpriteEffects.None, 0f);
		}
		/// <summary>
		/// Instruction 1 releases only on the local or server side; instruction 2 carries a new
		/// charge level for remote copies and is applied without sending it again.
		/// </summary>
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			base.InstructionsFromServer(byInstructionID, afParams);
			if (byInstructionID == 1)
			{
				if (this.bLocalOrServer)
				{
					this.Release();
					return;
				}
			}
			else if (byInstructionID == 2 && !this.bLocalOrServer)
			{
				this.EnterNewLevel((int)afParams[0], false);
			}
		}
		/// <summary>
		/// Removes the three colliders and the render components that Enter registered before the
		/// base class finishes the abort.
		/// </summary>
		public override void Abort()
		{
			Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colCheckCollider);
			Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colHeightMan);
			Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colCheckColliderAdjusted);
			Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(this.rcTroll);
			if (this.rcDelegate != null)
			{
				this.rcDelegate.Unregister();
			}
			base.Abort();
		}
		public override void Detach()
		{
			base.Detach();
			if (this.xOwnerView.xEntity.xRenderComponent.cColor == this.cFlashCol)
			{
				this.xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
				this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
			}
		}
		/// <summary>
		/// The guard makes repeated calls harmless after casting starts. With a target, Release
		/// plays the cast animation (900 + direction), sends request 100 with the enemy ID, and
		/// shows the selection effect at the same spot the icon used. Without one, it returns to
		/// the facing animation and sends 101. Abort then removes the aiming colliders in both
		/// cases.
		/// </summary>
		public override void Release()
		{
			if (this.bCasted || this.bInCast)
			{
				return;
			}
			base.Release();
			if (this.xSelectedEnemy != null)
			{
				this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(900 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f);
				this.SendServerRequest(100, SequenceChannel.Input_2, new float[]
				{
                    xSelectedEnemy.iID
                });
				if (this.v2OverrideIndicatorPosition == Vector2.Zero)
				{
					Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(this.xSelectedEnemy.xTransform.v2Pos.X, this.xSelectedEnemy.v2DamageNumberPos.Y - 3f), SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_StasisSelection, RenderMaster.SubRenderLayer.GUI, Level.WorldRegion.NotLoaded));
				}
				else
				{
					Program.game._EffectMaster_AddEffect(new SortedAnimated(this.v2OverrideIndicatorPosition, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_StasisSelection, RenderMaster.SubRenderLayer.GUI, Level.WorldRegion.NotLoaded));
				}
			}
			else
			{
				this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation(xOwnerView.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying, 1f);
				this.SendServerRequest(101, SequenceChannel.Input_2, new float[0]);
			}
			this.Abort();
		}
		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
		}
		public override void ExecuteSpellCallback()
		{
			this.bCasted = true;
			// A client spawns only a local temporary stasis for its own player, first waking and
			// removing that player's earlier temporary ones; the i-- keeps the loop from skipping
			// the element that shifts into the removed slot.
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
			{
				if (this.xOwnerView == CAS.LocalPlayer)
				{
					for (int i = 0; i < Program.game.xEntityMaster.lxTemporarySpellInstances.Count; i++)
					{
						ISpellInstance xInstance = Program.game.xEntityMaster.lxTemporarySpellInstances[i];
						if (xInstance is _Spells_StasisInstance)
						{
							_Spells_StasisInstance xOldStasis = xInstance as _Spells_StasisInstance;
							if (xOldStasis.xSpellOwner == CAS.LocalPlayer.xEntity)
							{
								xOldStasis.Wake();
								Program.game.xEntityMaster.lxTemporarySpellInstances.RemoveAt(i--);
							}
						}
					}
					int skillLevel = this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Stasis);
					_Spells_StasisInstance xNewStasis = (_Spells_StasisInstance)Program.game._EntityMaster_AddTemporarySpellInstance(SpellCodex.SpellTypes._Magic_Support_Stasis, this.xOwnerView.xEntity, this.xSelectedEnemy.xTransform.v2Pos);
					xNewStasis.xEnemy = this.xSelectedEnemy;
					xNewStasis.iPowerLevel = this.iSpellLevel;
					xNewStasis.Spawn();
					xNewStasis.bAutoDestructInNetwork = false;
					xNewStasis.bTemporary = true;
				}
				return;
			}
			if (this.xSelectedEnemy == null)
			{
				return;
			}
			// Only one active stasis is kept: any existing one is told to wake soon before the new
			// one is spawned.
			_Spells_StasisInstance xActiveStasis = _Spells_StasisInstance.GetActiveInstanceIfAny();
			if (xActiveStasis != null)
			{
				xActiveStasis.WakeSoon();
			}
			// The cost is indexed by iChargeLevel − 1, so charge level 1 reads the first list
			// entry.
			this.xOwnerView.xEntity.xBaseStats.RemoveEP(this.liSPCosts[this.iChargeLevel - 1]);
			int skillLevel2 = this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Stasis);
			// The enemy ID and the caster's skill level are passed as init floats so the instance
			// can find its target.
			_Spells_StasisInstance xStasis = (_Spells_StasisInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.SPECIAL_GENIE_STASIS, this.xOwnerView.xEntity, this.xSelectedEnemy.xTransform.v2Pos, false, new float[]
			{
                xSelectedEnemy.iID,
                skillLevel2
            });
			xStasis.xEnemy = this.xSelectedEnemy;
			xStasis.iPowerLevel = this.iSpellLevel;
			xStasis.Spawn();
			xStasis.bAutoDestructInNetwork = false;
			// The server tells clients about the new stasis with message 119: enemy ID, instance
			// ID, then the power level as a byte.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				OutMessage outMessage = Program.game._Network_CreateMessage();
				outMessage.Write((byte)119);
				outMessage.Write(this.xSelectedEnemy.iID);
				outMessage.Write(xStasis.iID);
				outMessage.Write((byte)xStasis.iPowerLevel);
				Program.game._Network_SendMessage(outMessage, SequenceChannel.PrioritySpells_20, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
			}
		}
	}
}
