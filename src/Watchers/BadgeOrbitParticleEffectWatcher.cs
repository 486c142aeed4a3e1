/*
 * Draws a small animated orb that circles a player to show the progress of one pin's effect, and
 * plays a burst when that effect fires. The constructor claims a free orbit slot. OnAdd then
 * registers the watcher on the entity and builds the animation set, palette and thresholds for the
 * pin type. Each Update reads the tracked value, either from fOverrideValue or from the entity's
 * temporary-value dictionary under sKey, and moves the orb to a higher state as thresholds are
 * passed. On a server, value changes, creation and detonation for a non-local player are sent to
 * that player as SomeEntityEffectFlags messages with sub-codes 3, 4 and 5, and that player's orb
 * is not drawn locally.
 */
using System;
using System.Collections.Generic;
using SoG.Targetables;
using Watchers;
using SoG.StatusEffects;
using SoG.EnemyNodes;
using SoG.Extensions;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace Watchers
{
	public class BadgeOrbitParticleEffectWatcher : Watcher
	{
		/// <summary>
		/// The orb effect itself. It is created in OnAdd, and every other member reads it without a
		/// null check, so nothing may touch it before OnAdd has run.
		/// </summary>
		public SortedAnimated xEffect;
		/// <summary>
		/// Optional symbol drawn over the orb. Every use is guarded by a null check, and OnRemove
		/// marks it for destruction.
		/// </summary>
		public SortedAnimated xSymbol;
		public PinCodex.PinType enType;
		public PlayerView xView;
		public string sKey;
		public Vector4[] av4Palette;
		/// <summary>
		/// Value tracked by pin types whose sKey is "Override", in place of an entry in the entity
		/// dictionary. It changes through SetOverrideValue or IncrementAssociated.
		/// </summary>
		private float fOverrideValue;
		/// <summary>
		/// Highest tracked value seen so far. Update only raises it, and CalculateCubeSize compares
		/// against it to detect the moment the orb becomes loaded.
		/// </summary>
		public float fValueLastFrame;
		/// <summary>
		/// Starting state chosen per pin type in OnAdd. It is clamped to 0–3 to pick the initial
		/// animation, and a value of 1 or more also adds a scale-in.
		/// </summary>
		public int iBaseState;
		public int iCurrentState;
		/// <summary>
		/// Ascending thresholds. The state equals the number of leading entries that are less than
		/// or equal to the tracked value, so the order of the list matters.
		/// </summary>
		public List<float> lfThresholds;
		public bool bGenericOnHitEffect;
		public bool bGrayScaleUntilLoaded;
		/// <summary>
		/// Number of hits needed to fill a grayscale cube. CalculateCubeSize divides by it, so it
		/// must be positive wherever that method runs.
		/// </summary>
		public int iHitsUntilLoaded;
		/// <summary>
		/// Counts Update calls. It sets the rhythm of particle emission in high states.
		/// </summary>
		public int iCounter;
		public float fOnPlayerRadianOffset;
		/// <summary>
		/// Orbit slot index. It is unique among the watchers of the same PlayerView at construction
		/// time, and SetRadianOffsetBasedOnPositionSpot turns it into an angle.
		/// </summary>
		public byte byPositionSpot;
		public int iExtraDetonationParticles;
		public string sPalette = "KoboltBlue";
		/// <summary>
		/// Target position for this frame, computed by UpdateEffectPosition. The orb eases toward
		/// it rather than jumping.
		/// </summary>
		public Vector2 v2WantPos;
		
		/// <summary>
		/// Slot assignment must come before the offset calculation, because the offset is derived
		/// from byPositionSpot.
		/// </summary>
		public BadgeOrbitParticleEffectWatcher(PlayerView xView, PinCodex.PinType enType)
		{
			this.xView = xView;
			this.enType = enType;
			
			this.byPositionSpot = GetEarliestPosition(xView);
			SetRadianOffsetBasedOnPositionSpot();
		}
		
		/// <summary>
		/// Finds the lowest slot number not already taken by another orb watcher on the same view.
		/// It scans the global watcher list, not the entity's indicator list. For example, if slots
		/// {0, 1, 3} are in use, the result is 2; if none are in use, it is 0.
		/// </summary>
		public static byte GetEarliestPosition(PlayerView xView)
		{
			List<byte> lbyUsedSpots = new List<byte>();
			
			List<Watcher> lxWatchers = Program.game.xEntityMaster.lxWatchers;
			for (int i = 0; i < lxWatchers.Count; i++)
			{
				if (lxWatchers[i] is BadgeOrbitParticleEffectWatcher && ((lxWatchers[i] as BadgeOrbitParticleEffectWatcher).xView == xView))
				{
					lbyUsedSpots.Add((lxWatchers[i] as BadgeOrbitParticleEffectWatcher).byPositionSpot);
				}
			}
			
			byte byPotentialGoodSpot = 0;
			// The loop stops at the first gap, so freed slots are reused before any new, higher
			// ones.
			while (lbyUsedSpots.Contains(byPotentialGoodSpot))
			{
				byPotentialGoodSpot++;
			}
			
			return byPotentialGoodSpot;
		}
		
		/// <summary>
		/// Static entry point used by pin logic. It does nothing if the view has no orb of that pin
		/// type.
		/// </summary>
		public static void Detonate(PlayerView xView, PinCodex.PinType enBadgeType)
		{
			BadgeOrbitParticleEffectWatcher xIndicatorAssociated = GetAssociated(xView, enBadgeType);
			if(xIndicatorAssociated != null)
				xIndicatorAssociated.Detonate();
		}
		
		/// <summary>
		/// Returns the first indicator of the given pin type in the entity's list, or null if there
		/// is none. The list is filled in OnAdd and emptied in OnRemove, so lookups only succeed
		/// while the watcher is registered.
		/// </summary>
		public static BadgeOrbitParticleEffectWatcher GetAssociated(PlayerView xView, PinCodex.PinType enBadgeType)
		{
			List<BadgeOrbitParticleEffectWatcher> lxIndicators = xView.xEntity.lxAssociatedBadgeIndicators;
			for (int i = 0; i < lxIndicators.Count; i++)
			{
				if (lxIndicators[i].enType == enBadgeType)
					return lxIndicators[i];
			}
			return null;
		}
		/// <summary>
		/// Adds directly to fOverrideValue. Unlike SetOverrideValue, this path does not send the
		/// value to the client.
		/// </summary>
		public static void IncrementAssociated(PlayerView xView, PinCodex.PinType enBadgeType, float fIncrement=1)
		{
			BadgeOrbitParticleEffectWatcher xIndicatorAssociated = GetAssociated(xView, enBadgeType);
			if(xIndicatorAssociated != null)
				xIndicatorAssociated.fOverrideValue+=fIncrement;
		}
		/// <summary>
		/// Spots 0–3 sit on quarter turns (0, π/2, π, 3π/2), and spots 4–7 fall between them, so up
		/// to eight orbs stay apart. A spot above 7 leaves the offset at its current value, which
		/// is zero on a new instance.
		/// </summary>
		public void SetRadianOffsetBasedOnPositionSpot()
		{
			if (byPositionSpot == 0)
				fOnPlayerRadianOffset = 0;
			else if (byPositionSpot == 1)
				fOnPlayerRadianOffset = MathHelper.PiOver2;
			else if (byPositionSpot == 2)
				fOnPlayerRadianOffset = MathHelper.Pi;
			else if (byPositionSpot == 3)
				fOnPlayerRadianOffset = MathHelper.Pi + MathHelper.PiOver2;
			else if (byPositionSpot == 4)
				fOnPlayerRadianOffset = MathHelper.PiOver4;
			else if (byPositionSpot == 5)
				fOnPlayerRadianOffset = MathHelper.PiOver2 + MathHelper.PiOver4;
			else if (byPositionSpot == 6)
				fOnPlayerRadianOffset = MathHelper.Pi + MathHelper.PiOver4;
			else if (byPositionSpot == 7)
				fOnPlayerRadianOffset = MathHelper.Pi + MathHelper.PiOver4*3;
		}
		/// <summary>
		/// Only a real change is stored. On the server that change is also sent to the client, so
		/// repeated equal values cause no network traffic.
		/// </summary>
		public void SetOverrideValue(float fToSet)
		{
			if(fOverrideValue != fToSet)
			{
				this.fOverrideValue = fToSet;
				if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
				{
					SendValueToClient();
				}
			}
		}
		/// <summary>
		/// Applies a value received over the network. Override pins go through SetOverrideValue,
		/// which does not send anything again when this machine is not the server. Other pins write
		/// straight into the entity dictionary under sKey.
		/// </summary>
		public void Client_SetValue(float fToSet)
		{
			if(sKey == "Override")
				SetOverrideValue(fToSet);
			else xView.xEntity.dsfArbitraryTemporaryValues[sKey] = fToSet;
		}
		/// <summary>
		/// Sends sub-code 4 with the pin type and the current tracked value. Only a server does
		/// this, and only for a view that is not the local player.
		/// </summary>
		public void SendValueToClient()
		{
			if (xView != CAS.LocalPlayer)
			{
				if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
				{
					float fValue = 0;
					if(sKey == "Override")
						fValue = fOverrideValue;
					else fValue = xView.xEntity.dsfArbitraryTemporaryValues.TryGetValue(sKey, out fValue) ? fValue : 0;
					
					OutMessage om = Program.game._Network_CreateMessage((byte)NetworkMessageType.SomeEntityEffectFlags, false);
					// Sub-code 4 marks a value update. OnAdd uses 3 and Detonate uses 5, all under
					// SomeEntityEffectFlags.
					om.Write((byte)4);
					om.Write((ushort)this.enType);
					om.Write(fValue);
					
					Program.game._Network_SendMessage(om, xView, SequenceChannel.SpawnedEffects_9, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
				}
			}
		}
		
		/// <summary>
		/// Both the watcher and its orb are marked for destruction before the ownership check, so a
		/// remote player's orb is removed here too. Only the local player's orb plays the visual
		/// burst.
		/// </summary>
		public void Detonate()
		{
			this.bToBeDestroyed = true;
			this.xEffect.bToBeDestroyed = true;
			
			if (xView != CAS.LocalPlayer)
			{
				if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
				{
					OutMessage om = Program.game._Network_CreateMessage((byte)NetworkMessageType.SomeEntityEffectFlags, false);
					om.Write((byte)5);
					om.Write((ushort)this.enType);
					Program.game._Network_SendMessage(om, xView, SequenceChannel.SpawnedEffects_9, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
				}
				// For a non-local view, the server only sends sub-code 5. Neither side spawns
				// particles at this point.
				return;
			}
			
			Game1 game = Program.game;
			float fToTime = 0.05f;
			game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xEffect.xTransform.v2Pos, xEffect.xRenderComponent, 0.03f, 0.7f, fToTime));
			
			// The burst scale follows the state for pins with thresholds: 0.4 at state 0, 0.7 at
			// state 1, and 1 from state 2 upward. Pins without thresholds always use 1.
			float fMaxScale = 1;
			if(this.lfThresholds != null)
			{
				if(this.iCurrentState == 0)
					fMaxScale = 0.4f;
				else if(this.iCurrentState == 1)
					fMaxScale = 0.7f;
			}
			// The particle count grows with the state. For example, state 2 gives 6 particles, and
			// a thresholdless pin at state 0 gives 4.
			for (int i = 0; i < iCurrentState+4; i++)
			{
				Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Particle"), new Vector2(5, 5), 4, 7, 10, 10,  0, 0, 22, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {});
				Vector2 v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
				_Effect_MovingAnimated xThing = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xEffect.xTransform.v2Pos, xAnimation, v2Direction * (1 + (float)CAS.RandomInVisual.NextDouble() * 1f), 40 + CAS.RandomInVisual.Next(15), 18, new Vector2(0.93f), RenderMaster.SubRenderLayer.BelowSorted));
				// Particles start 4 units out along their direction from the orb's render offset.
				// With bMoveOffsetNotPosition set, they move their render offset rather than their
				// position.
				xThing.xRenderComponent.v2OffsetRenderPos = this.xEffect.xRenderComponent.v2OffsetRenderPos + v2Direction * 4;
				xThing.bMoveOffsetNotPosition = true;
				xThing.xRenderComponent.fScale = fMaxScale;
				if(this.av4Palette != null)
					xThing.xRenderComponent.AsAnimated().av4ColorReplace = this.av4Palette;
			}
			
			Animation xAnimation1 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Explosion"), new Vector2(19, 21), 4, 6, 39, 43,  0, 0, 22, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {});
			SortedAnimated xThing1 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, xAnimation1));
			xThing1.xRenderComponent.v2OffsetRenderPos = this.xEffect.xRenderComponent.v2OffsetRenderPos;
			xThing1.xRenderComponent.AsAnimated().av4ColorReplace = this.av4Palette;
			xThing1.xRenderComponent.fScale = fMaxScale;
			// The explosion sprite is rotated by a random multiple of a quarter turn, from 0 to 3
			// steps.
			xThing1.xRenderComponent.fRotation = MathHelper.PiOver2 * CAS.RandomInVisual.Next(4);
		}
		
		/// <summary>
		/// Called from Update whenever the tracked value rises. The server forwards the new value
		/// to a remote owner, and pins flagged bGenericOnHitEffect flash a ghost image.
		/// </summary>
		public void OnValueIncrease()
		{
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				if (xView != CAS.LocalPlayer)
				{
					SendValueToClient();
				}
			}
			if(bGenericOnHitEffect)
			{
				Game1 game = Program.game;
				float fToTime = 0.05f;
				game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xEffect.xTransform.v2Pos, xEffect.xRenderComponent, 0.03f, 0.7f, fToTime));
			}
		}
		
		/// <summary>
		/// Registering in the entity list first makes the static lookups (GetAssociated, Detonate,
		/// IncrementAssociated) find this watcher from now on.
		/// </summary>
		public override void OnAdd()
		{
			xView.xEntity.lxAssociatedBadgeIndicators.Add(this);
			
			Dictionary<ushort, Animation> dsxAnimations = new Dictionary<ushort, Animation>();
			string sShape = "";
			string sSymbol = "";
			// When true, the server tells a remote owner that this orb was added, using sub-code
			// 3. Some pin types clear it and skip that message.
			bool bAddAndSteal = true;
			// Each pin type picks a shape, a starting state, a tracking key and a palette. The
			// grayscale types also set a hit count, and the others mostly set thresholds. Types
			// not listed fall into the final else branch: a sphere with thresholds {2, 4, 8, 12,
			// 20} and no sKey, so Update never tracks a value for them.
			if(enType == PinCodex.PinType.EveryThirdSpellIsGuaranteedCrit)
			{
				sShape = "Cube";
				
				this.iBaseState = 0;
				this.bGrayScaleUntilLoaded = true;
				this.iHitsUntilLoaded = 2;
				this.sKey = "EveryThirdSpellCritTracker";
				this.sPalette = "Magenta";
				
			}else if(enType == PinCodex.PinType.EveryFifthSpellDealsExtraDamage)
			{
				sShape = "Cube";
				
				this.iBaseState = 0;
				this.bGrayScaleUntilLoaded = true;
				this.iHitsUntilLoaded = 4;
				this.sKey = "EveryFifthSpellExtraDamageTracker";
				this.sPalette = "Magenta";
			}else if(enType == PinCodex.PinType.FirstSpellEachRoomGuaranteedCrit)
			{
				sShape = "Cube";
				
				this.iBaseState = 0;
				// Pin types added here are also put in lxBadgeIndicatorsToDestroyOnSpellCast. They
				// set no sKey, so their orb stays in its starting state until it is removed.
				xView.xEntity.lxBadgeIndicatorsToDestroyOnSpellCast.Add(this);
				this.sPalette = "Magenta";
				
				bAddAndSteal = false;
			}else if(enType == PinCodex.PinType.StandInCirclesToGainGuaranteedCrit)
			{
				sShape = "Cube";
				
				this.iBaseState = 0;
				xView.xEntity.lxBadgeIndicatorsToDestroyOnSpellCast.Add(this);
				this.sPalette = "Magenta";
			}else if(enType == PinCodex.PinType.EveryOtherSpellIncreasedOtherDecreasedDamage)
			{
				sShape = "Cube";
				
				this.iBaseState = 0;
				xView.xEntity.lxBadgeIndicatorsToDestroyOnSpellCast.Add(this);
				this.sPalette = "Magenta";
			}else if(enType == PinCodex.PinType.DrinkingPotionGuaranteesCritNextSpell)
			{
				sShape = "Cube";
				
				this.iBaseState = 0;
				xView.xEntity.lxBadgeIndicatorsToDestroyOnSpellCast.Add(this);
				this.sPalette = "Magenta";
			}else if(enType == PinCodex.PinType.CastingSpellOnFullEPDealExtraDamage)
			{
				sShape = "Cube";
				
				this.iBaseState = 0;
				xView.xEntity.lxBadgeIndicatorsToDestroyOnSpellCast.Add(this);
				this.sPalette = "Magenta";
				
				bAddAndSteal = false;
			}else if(enType == PinCodex.PinType.FirstPGEachRoomRaisesMaxHP)
			{
				sShape = "Cube";
				
				this.iBaseState = 0;
				this.sPalette = "KoboltBlue";
				
				bAddAndSteal = false;
			}else if(enType == PinCodex.PinType.FiringArrowIncreasesNextBasicAttackDamage)
			{
				sShape = "Cube";
				
				this.iBaseState = 0;
				this.sPalette = "RubyRed";
				sSymbol = "Sword";
			}else if(enType == PinCodex.PinType.CastingSpellDoublesNextBasicAttackDamage)
			{
				sShape = "Cube";
				
				this.iBaseState = 0;
				this.sPalette = "RubyRed";
				sSymbol = "Sword";
			}else if(enType == PinCodex.PinType.BasicAttacksCreateSpiritSlashesEveryXHits)
			{
				sShape = "Cube";
				
				this.iBaseState = 0;
				this.bGrayScaleUntilLoaded = true;
				this.iHitsUntilLoaded = 4;
				this.sKey = "SpiritSlashEveryXBasicAttacks";
				this.sPalette = "RubyRed";
				sSymbol = "Sword";
			}else if(enType == PinCodex.PinType.BasicAttacksAddArcheryCharges)
			{
				sShape = "Sphere";
				
				this.iBaseState = 0;
				this.lfThresholds = new List<float>(){3, 7, 12, 16, 22};
				this.bGenericOnHitEffect = true;
				this.sKey = "ArcheryCharges";
				this.sPalette = "AutumnOrange";
				
				sSymbol = "Bow";
			}
			else if(enType == PinCodex.PinType.BasicAttacksAndWandProjectilesAddSpellCharges)
			{
				sShape = "Sphere";
				
				this.iBaseState = 0;
				this.lfThresholds = new List<float>(){3, 7, 12, 16, 22};
				this.bGenericOnHitEffect = true;
				this.sKey = "SpellCharges";
				this.sPalette = "Magenta";
			}
			else if(enType == PinCodex.PinType.BasicAttacksAddSwiftChargesActivatedByMobilitySkills)
			{
				sShape = "Sphere";
				
				this.iBaseState = 0;
				this.lfThresholds = new List<float>(){3, 7, 12, 16, 22};
				this.bGenericOnHitEffect = true;
				this.sKey = "SwiftCharges";
				this.sPalette = "Magenta";
			}
			else if(enType == PinCodex.PinType.BasicAttacksAddWindupChargesThatDetonate)
			{
				sShape = "Sphere";
				
				this.iBaseState = 0;
				this.lfThresholds = new List<float>(){3, 7, 12, 16, 22};
				this.bGenericOnHitEffect = true;
				this.sKey = "WindupCharges";
				this.sPalette = "KoboltBlue";
			}else if(enType == PinCodex.PinType.ShieldDamageGiveKineticCharges)
			{
				int iMaxHP = xView.xEntity.xBaseStats.iMaxHP;
				
				sShape = "Sphere";
				
				this.iBaseState = 0;
				// Thresholds scale with max HP and are truncated to int. For example, with iMaxHP
				// 200 they are 60, 120, 180, 240 and 300.
				this.lfThresholds = new List<float>(){(int)(iMaxHP*0.30f), (int)(iMaxHP*0.60f), (int)(iMaxHP*0.90f), (int)(iMaxHP*1.20f), (int)(iMaxHP*1.50f)};
				this.bGenericOnHitEffect = true;
				this.sKey = "KineticCharges";
				this.sPalette = "KoboltBlue";
			}else if(enType == PinCodex.PinType.IncreaseCritDMGPerBasicAttackForRestOfRoom)
			{
				sShape = "Crystal";
				
				this.iBaseState = 0;
				this.lfThresholds = new List<float>(){5, 12, 20, 30, 40};
				this.bGenericOnHitEffect = true;
				// An sKey of "Override" makes the value come from fOverrideValue instead of the
				// entity dictionary.
				this.sKey = "Override";
				this.sPalette = "DuskPink"; 
			}else if(enType == PinCodex.PinType.PerfectGuardIncreasesATKAndMATKForRestOfRoom)
			{
				sShape = "Crystal";
				
				this.iBaseState = 0;
				this.bGenericOnHitEffect = true;
				this.lfThresholds = new List<float>(){3, 5, 7, 9, 11};
				this.sKey = "Override";
				this.sPalette = "DuskPink"; 
			}else if(enType == PinCodex.PinType.CirclesAppear_IncreasedDamageForEverySuccessive)
			{
				sShape = "Crystal";
				
				this.iBaseState = 0;
				this.bGenericOnHitEffect = true;
				this.lfThresholds = new List<float>(){2, 4, 6, 8, 10};
				this.sKey = "SuccessiveIncreaseCircle";
				this.sPalette = "DuskPink";
			}else if(enType == PinCodex.PinType.MoreASPDCSPDWhileFocused)
			{
				sShape = "Crystal";
				
				this.iBaseState = 2;
				this.lfThresholds = new List<float>(){2, 3, 5, 10, 20};
				this.sKey = "Override";
				this.sPalette = "PaletteBase";
			}else if(enType == PinCodex.PinType.MoreDamageWhileFocused)
			{
				sShape = "Crystal";
				
				this.iBaseState = 2;
				this.lfThresholds = new List<float>(){2, 3, 5, 10, 20};
				this.sKey = "Override";
				this.sPalette = "DuskPink";
				
			}else if(enType == PinCodex.PinType.ForEveryUniqueSpellInRowIncreaseDamageOfNextSpell)
			{
				sShape = "Crystal";
				
				this.iBaseState = 0;
				this.lfThresholds = new List<float>(){1, 2, 3, 4, 5};
				this.bGenericOnHitEffect = true;
				this.sKey = "UniqueSpellsInRow_Charges";
				this.sPalette = "Magenta";
				
			}else if(enType == PinCodex.PinType.IncreaseASPDPerBasicAttackForRestOfRoom)
			{
				sShape = "Crystal";
				
				this.iBaseState = 0;
				this.lfThresholds = new List<float>(){5, 12, 20, 30, 40};
				this.bGenericOnHitEffect = true;
				this.sKey = "Override";
				this.sPalette = "PaletteBase";
				
			}else if(enType == PinCodex.PinType.CastingSpellIncreaseASPDAndCSPD)
			{
				sShape = "Crystal";
				
				this.iBaseState = 0;
				this.lfThresholds = new List<float>(){2, 3, 5, 10, 20};
				this.sKey = "Override";
				this.sPalette = "PaletteBase";
				
			}else if(enType == PinCodex.PinType.MoreASPDCSPDWhileFocused)
			{
				sShape = "Crystal";
				
				this.iBaseState = 2;
				this.lfThresholds = new List<float>(){2, 3, 5, 10, 20};
				this.sKey = "Override";
				this.sPalette = "PaletteBase";
			}
			else
			{
				sShape = "Sphere";
				
				this.iBaseState = 0;
				this.lfThresholds = new List<float>(){2, 4, 8, 12, 20};
			}
			
			// Builds the animation table that the orb switches through by key. Sphere uses keys
			// 0–4, Cube and Crystal use 0–3, and CubeSmall has only key 0.
			if(sShape == "Sphere")
			{
				dsxAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Sphere"), new Vector2(9, 9), 4, 5, 23, 23,  0, 0, 30, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {});
				// Higher sphere states use a start instruction with GoToFrame. Keys 3 and 4 also
				// end with an instruction that plays animation 4.
				dsxAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Sphere"), new Vector2(9, 9), 4, 11, 23, 23,  0, 0, 30, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[] {}), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] {6})),}); 
				dsxAnimations[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Sphere"), new Vector2(9, 9), 4, 17, 23, 23,  0, 0, 30, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[] {}), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] {12})),});
				dsxAnimations[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Sphere"), new Vector2(9, 9), 4,22, 23, 23,  0, 0, 30, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[] {}), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] {18})),
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[] {}), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] {4})),
				});
				
				dsxAnimations[4] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Sphere"), new Vector2(9, 9), 4,32, 23, 23,  0, 0, 40, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {
							new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[] {}), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] {23})),
							new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[] {}), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] {4})),
						});
			}else if(sShape == "Cube")
			{
				// Cube animations loop, and each key uses a different texture size.
				// CalculateCubeSize selects them by fill percentage.
				dsxAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Cube/Tiny"), new Vector2(10, 10), 4, 6, 20, 21,  0, 0, 6, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {});
				dsxAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Cube/Small"), new Vector2(10, 10), 4, 6, 20, 21,  0, 0, 6, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {});
				dsxAnimations[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Cube/Mid"), new Vector2(10, 10), 4, 6, 20, 21,  0, 0, 6, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {});
				dsxAnimations[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Cube/Big"), new Vector2(10, 10), 4, 6, 20, 21,  0, 0, 6, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {});
			}else if(sShape == "CubeSmall")
			{
				dsxAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/CubeSmall"), new Vector2(11, 12), 4, 6, 22, 23,  0, 0, 6, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {});
			}else if(sShape == "Crystal")
			{
				dsxAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Crystal/Crystal"), new Vector2(7, 16), 4, 4, 15, 22,  0, 0, 30, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {});
				dsxAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Crystal/Crystal"), new Vector2(7, 16), 4, 8, 15, 22,  0, 0, 30, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[] {}), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] {4 + 1})),}); 
				dsxAnimations[2] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Crystal/Crystal"), new Vector2(7, 16), 4, 13, 15, 22,  0, 0, 30, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[] {}), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] {8 + 1})),
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[] {}), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] {3})),
					}); 
				
				dsxAnimations[3] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Crystal/Crystal"), new Vector2(7, 16), 4, 20, 15, 22,  0, 0, 40, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {
							new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[] {}), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] {13 + 1})),
							new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[] {}), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] {3})),
						});
			}
			
			// The palette texture is loaded by name from the Palettes folder. Its colors replace
			// the orb's colors and those of its particles.
			if(sPalette != "")
			{
				this.av4Palette = new PlayerPalette.PaletteData("Standard", CAS.GlobalContent.Load<Texture2D>("Effects/Pins/Charges/Palettes/" + sPalette)).av4Palette;
			}
			
			
			{
				// Clamps iBaseState to 0–3 for the starting animation, so a negative value becomes
				// 0 and anything above 3 becomes 3.
				ushort usMaxState = 0;
				if(iBaseState == 1)
					usMaxState = 1;
				else if(iBaseState == 2)
					usMaxState = 2;
				else if(iBaseState >= 3)
					usMaxState = 3;
				this.iCurrentState = iBaseState;
				
				this.xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xView.xEntity.xTransform.v2Pos, usMaxState, dsxAnimations));
				// Keeps the orb alive after its animation ends. Only Detonate or outside code
				// destroys it.
				this.xEffect.bDestroyAtEnd = false;
				
				// Grayscale pins start desaturated and get their cube size from current progress
				// right away. CalculateCubeSize removes the shader once the hit count is reached.
				if(bGrayScaleUntilLoaded)
				{
					xEffect.xRenderComponent.AsAnimated().SetEffect(Program.game.dsxEffects["Desaturate"], 10);
					xEffect.xRenderComponent.AsAnimated().dsfFloatShaderParameters["Desaturation"] = 1;
					
					this.CalculateCubeSize();
					if(this.xSymbol != null && iBaseState < 2)
					{
						this.xSymbol.xRenderComponent.fAlpha = 0;
					}
				}else if(this.av4Palette != null)
				{
					this.xEffect.xRenderComponent.AsAnimated().av4ColorReplace = this.av4Palette;
					
					// Colored cubes start at once on key 3, the largest size, because they have no
					// fill progress to show.
					if(sShape == "Cube")
					{
						this.xEffect.xRenderComponent.AsAnimated().SwitchAnimation(3);
					}else
					{
						if(this.xSymbol != null && iBaseState < 2)
						{
							this.xSymbol.xRenderComponent.fAlpha = 0;
						}
					}
				}
				
				// An orb belonging to another player is unregistered from rendering on this
				// machine. The watcher keeps updating so the server can still forward values.
				if (xView != CAS.LocalPlayer)
				{
					if(this.xSymbol != null)
					{
						this.xSymbol.xRenderComponent.Unregister();
					}
					if(this.xEffect != null)
					{
						this.xEffect.xRenderComponent.Unregister();
					}
					if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
					{
						if(bAddAndSteal)
						{
							OutMessage om = Program.game._Network_CreateMessage((byte)NetworkMessageType.SomeEntityEffectFlags, false);
							om.Write((byte)3);
							om.Write((ushort)this.enType);
							
							Program.game._Network_SendMessage(om, xView, SequenceChannel.SpawnedEffects_9, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
						}
					}
				}
				
				// A starting state of 1 or more scales the orb in, where a state of 0 appears at
				// once.
				if(iBaseState >= 1)
					Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(xEffect.xRenderComponent, 8, 0, 0, ScaleInRenderComponent.DimensionToScale.Both, 1), true);
				
				// The target is computed first and the orb placed on it immediately, so the first
				// Update does not ease in from the entity's own position.
				UpdateEffectPosition();
				
				xEffect.xTransform.v2Pos = v2WantPos;
			}
		
		}
		/// <summary>
		/// The orbit takes 160 in-game frames per revolution, offset by the slot angle. The ellipse
		/// has a horizontal radius of 20, or 30 while xStaticTouchInstance is set, and a vertical
		/// radius of 0.56 times that (11.2 or 16.8). It is centred 6 units above the entity.
		/// </summary>
		public void UpdateEffectPosition()
		{
			int iCircleCycles = 160;
			float fRotationCloseness = 20;
			if(xView.xEntity.xBaseStats.xStaticTouchInstance != null)
				fRotationCloseness = 30;
			
			// For example, at frame 200 the value is 200 % 160 = 40, and 40 / 160 = 0.25, a
			// quarter turn before the slot offset is added.
			float fPercentOfCircle = (Program.game.xStateMaster.iInGameFrameUpdates % iCircleCycles) / (float)iCircleCycles;
			float fRadian = fPercentOfCircle * MathHelper.TwoPi + this.fOnPlayerRadianOffset;
			
			Vector2 v2Facing = Utility.RadiansToVector2(fRadian);
			
			v2WantPos = xView.xEntity.xTransform.v2Pos + new Vector2(0, -6) + v2Facing * new Vector2(1, 0.56f) * fRotationCloseness;
		}
		/// <summary>
		/// Picks the cube size from progress toward iHitsUntilLoaded, and switches to the loaded
		/// look at the moment the count is first reached.
		/// </summary>
		public void CalculateCubeSize()
		{
			float fCurrentAmountEffect = 0;
			if(sKey == "Override")
				fCurrentAmountEffect = fOverrideValue;
			else fCurrentAmountEffect = xView.xEntity.dsfArbitraryTemporaryValues.TryGetValue(sKey, out fCurrentAmountEffect) ? fCurrentAmountEffect : 0;
			// With iHitsUntilLoaded 4, each hit adds 0.25. Values of 1, 2 and 3 give 0.25, 0.5 and
			// 0.75, which select keys 0, 1 and 2.
			float fPercentPerStep = 1f/iHitsUntilLoaded;
			
			// At a fill of 1, and anything above 0.99, none of the bands match, so the size is
			// left to the loaded branch below.
			float fPercent = Math.Min(1, fPercentPerStep * fCurrentAmountEffect);
			if(fPercent <= 0.34f)
			{
				xEffect.xRenderComponent.AsAnimated().SwitchAnimation(0);
			}else if(fPercent > 0.34f && fPercent <= 0.67f)
			{
				xEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
			}else if(fPercent > 0.67f && fPercent <= 0.99f)
			{
				xEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
			}
			
			// Fires only on the crossing, when the previous recorded value was below the count and
			// the current one reaches it. It then clears the desaturation, flashes, applies the
			// palette and shows key 3.
			if(fValueLastFrame < iHitsUntilLoaded && fCurrentAmountEffect >= iHitsUntilLoaded)
			{
				xEffect.xRenderComponent.ClearEffect();
				
				Game1 game = Program.game;
				float fToTime = 0.03f;
				game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xEffect.xRenderComponent.xTransform.v2Pos, xEffect.xRenderComponent, 0.03f, 0.7f, fToTime));
				xEffect.xRenderComponent.AsAnimated().av4ColorReplace = this.av4Palette;
				xEffect.xRenderComponent.AsAnimated().SwitchAnimation(3);
				
				if(this.xSymbol != null)
				{
					xSymbol.xRenderComponent.fAlpha = 0.6f;
					Program.game._EntityMaster_AddWatcher(new WhiteFadeInWatcher(xSymbol.xRenderComponent, 4), true);
				}
			}
		}
		
		/// <summary>
		/// Called each update. It moves the orb, then, for pins with an sKey, reads the tracked
		/// value, refreshes the cube or threshold state, and reacts to increases.
		/// </summary>
		public override void Update()
		{
			this.iCounter++;
			UpdateEffectPosition();
			// Covers 80% of the remaining distance to the target on each call, which smooths the
			// motion.
			this.xEffect.xTransform.v2Pos = Vector2.Lerp(this.xEffect.xTransform.v2Pos, v2WantPos, 0.8f);
			
			// Debug flags only hide the orb through its alpha, while all logic keeps running.
			if(CAS.IsDebugFlagSet_Release("hidepinorbs") || CAS.IsDebugFlagSet_Release("hidepinindicators"))
			{
				if(this.xEffect != null)
					this.xEffect.xRenderComponent.fAlpha = 0;
			}
			
			if(!string.IsNullOrEmpty(sKey))
			{
				
				float fCurrentAmountEffect = 0;
				if(sKey == "Override")
					fCurrentAmountEffect = fOverrideValue;
				else fCurrentAmountEffect = xView.xEntity.dsfArbitraryTemporaryValues.TryGetValue(sKey, out fCurrentAmountEffect) ? fCurrentAmountEffect : 0;
				
				// Only grayscale-style pins set iHitsUntilLoaded, so this also keeps
				// CalculateCubeSize from dividing by zero.
				if(this.iHitsUntilLoaded > 0)
				{
					this.CalculateCubeSize();
				}
				if(lfThresholds != null)
				{
					// Counts the leading thresholds reached. For example, with {3, 7, 12, 16, 22}
					// and a value of 12 the state is 3, and with a value of 2 it is 0.
					int iState = 0;
					for(int i = 0; i < lfThresholds.Count;i++)
					{
						if(lfThresholds[i] <= fCurrentAmountEffect)
							iState++;
						else
							break;
					}
					// The state only rises here, so a falling value never shrinks the orb. Only
					// the first matching branch of the chain runs.
					if(iCurrentState < iState)
					{
						if(iCurrentState == 0 && iState == 1)
						{
							xEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
						}else if(iCurrentState < 2 && iState >= 2)
						{
							xEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
							if(this.xSymbol != null)
							{
								xSymbol.xRenderComponent.fAlpha = 0.7f;
								Program.game._EntityMaster_AddWatcher(new WhiteFadeInWatcher(xSymbol.xRenderComponent, 4), true);
							}
						}else if(iCurrentState < 3 && iState >= 3)
						{
							xEffect.xRenderComponent.AsAnimated().SwitchAnimation(3);
						}
						iCurrentState = iState;
					}
					
					if(iCurrentState >= 3)
					{
						// From state 3 upward, particles rise at an interval of 12 frames at state
						// 3, 8 at state 4 and 4 at state 5, never below 4.
						int iCounterMinThreshold = 12;
						iCounterMinThreshold -= (iCurrentState-3) * 4;
						if(iCounterMinThreshold < 4)
							iCounterMinThreshold = 4;
						
						if(iCounter % iCounterMinThreshold == 0)
						{
							Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Pins/Charges/Particle"), new Vector2(5, 5), 4, 7, 10, 10,  0, 0, 22, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {});
						
							Vector2 v2Facing = new Vector2(0, -1);
							Vector2 dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
							_Effect_MovingAnimated xThing = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xEffect.xTransform.v2Pos + dir * (float)CAS.RandomInVisual.NextDouble() * 5f, xAnimation, v2Facing * (1 + (float)CAS.RandomInVisual.NextDouble() * 1f), 40 + CAS.RandomInVisual.Next(15), 18, new Vector2(0.93f), RenderMaster.SubRenderLayer.BelowSorted));
							xThing.xRenderComponent.v2OffsetRenderPos = this.xEffect.xRenderComponent.v2OffsetRenderPos + dir * 4f;
							xThing.bMoveOffsetNotPosition = true;
							if(this.av4Palette != null)
								xThing.xRenderComponent.AsAnimated().av4ColorReplace = this.av4Palette;
							xThing.xRenderComponent.fScale = 0.3f;
						}
					}
				}
				// The recorded value moves only upward. Equal or lower readings neither trigger
				// OnValueIncrease nor change it.
				if(fCurrentAmountEffect > fValueLastFrame)
				{
					OnValueIncrease();
					fValueLastFrame = fCurrentAmountEffect;
				}
			}
		}
		
		/// <summary>
		/// Unregisters from the entity so the static lookups stop finding this watcher, and marks
		/// the symbol for destruction. The orb effect itself is not marked here.
		/// </summary>
		public override void OnRemove()
		{
			xView.xEntity.lxAssociatedBadgeIndicators.Remove(this);
			if(this.xSymbol != null)
			{
				this.xSymbol.bToBeDestroyed = true;
			}
		}
	}
}
