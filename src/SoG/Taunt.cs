/*
 * Implements the taunt spell: an instance links one player to one enemy, and the activation class
 * prices and starts the cast. Init resolves both sides from network floats and calls Spawn. Spawn
 * attaches an emote to the enemy, flashes a red ghost image, notifies the enemy's behaviour and
 * adds a pair of resistance modifiers between the two. Update counts ticks and pulses the emote;
 * once an end condition holds it calls Break. Break reverses the taunt and sends instruction 1,
 * which makes clients run Break too.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
	public class _Spells_TauntInstance : ISpellInstance
	{
		public PlayerView xPlayer;
		public Enemy xEnemy;
		public int iExistTimer;
		public SortedAnimated xAngryAmote;
		public int Duration
		{
			// Converts the seconds settings into Update ticks by multiplying by 60. With a base of
			// 3, a per-level value of 1 and power level 2, this gives 180 + 120 = 300 ticks of
			// iExistTimer.
			get { return (int)((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_BaseDurationInSeconds) * 60) + (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_PerLevelDurationInSeconds) * 60 * iPowerLevel)); }
		}

		/// <summary>
		/// Returns the first active taunt on the given enemy, or null if there is none.
		/// </summary>
		public static _Spells_TauntInstance GetActiveInstanceOfEnemy(Enemy xEnemy)
		{
			_Spells_TauntInstance xInst = null;
			foreach (ISpellInstance xIS in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
				if (xIS is _Spells_TauntInstance && ((xIS as _Spells_TauntInstance).xEnemy == xEnemy))
					return (xIS as _Spells_TauntInstance);
			return xInst;
		}

		#region ISpellInstance Members

		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
			// Float slots: 0 is the enemy id, 1 the player number and 2 the power level. If either
			// lookup fails, the instance is only marked for destruction, Spawn never runs and
			// xEnemy stays null.
			ushort usiEnemy = (ushort)p_afInitFloats[0];
			byte byPlayerNumber = (byte)p_afInitFloats[1];
			iPowerLevel = (int)p_afInitFloats[2];

			xPlayer = Program.game._Player_GetPlayerViewByNumber(byPlayerNumber, true);
			if ((xPlayer != null) && (Program.game.dixEnemyList.ContainsKey(usiEnemy)))
			{
				xEnemy = Program.game.dixEnemyList[usiEnemy];
				Spawn();
			}
			else
				bToBeDestroyed = true;
		}

		public void Spawn()
		{
			if (xEnemy.xBaseStats.bAnnoyInsteadOfTaunt)
			{
				xAngryAmote = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Annoyed_NoAutoFade, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
				// Sharing the enemy's transform object makes the emote follow the enemy. The
				// offset lifts it to the damage-number spot, and Update refreshes that offset
				// every tick.
				xAngryAmote.xRenderComponent.xTransform = xAngryAmote.xTransform = xEnemy.xTransform;
				xAngryAmote.xRenderComponent.v2OffsetRenderPos = xEnemy.v2DamageNumberPos - xEnemy.xTransform.v2Pos;
			} else {
				xAngryAmote = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Angry_NoAutoFade, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
				xAngryAmote.xRenderComponent.xTransform = xAngryAmote.xTransform = xEnemy.xTransform;
				xAngryAmote.xRenderComponent.v2OffsetRenderPos = xEnemy.v2DamageNumberPos - xEnemy.xTransform.v2Pos;
			}

			IEffect xEff = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xEnemy.xTransform.v2Pos, xEnemy.xRenderComponent, Color.Red, 0.04f, 0.7f, 0.03f));
			xEff.xRenderComponent.fVirtualHeight = xEnemy.xRenderComponent.fVirtualHeight + 4;

			xEnemy.xBehaviour.OnTaunted(xPlayer.xEntity);

			// Each side's table is keyed by the other entity, and indexer assignment replaces an
			// existing entry instead of throwing. A percentage setting of 25 gives a value of
			// 1.25.
			xEnemy.xBaseStats.dxfModifiedResistanceVsTarget[xPlayer.xEntity] = ((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_DamageIncreaseOnEnemyInPCT) / 100) + 1);
			xPlayer.xEntity.xBaseStats.dxfModifiedResistanceVsTarget[xEnemy] = ((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_DamageIncreaseOnPlayerInPCT) / 100) + 1);
		}

		public override void ClientUpdate()
		{
			base.ClientUpdate();
			Update();
		}

		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
				return;
			if (byInstructionID == 1)
				Break();
		}

		public override void Update()
		{
			// bToBeDestroyed is checked first, so after a failed Init (xEnemy null) the method
			// returns before touching xEnemy. Stasis pauses both the timer and the end checks.
			if ((bToBeDestroyed) || (xEnemy.bInStasis))
				return;

			iExistTimer++;

			xAngryAmote.xRenderComponent.v2OffsetRenderPos = xEnemy.v2DamageNumberPos - xEnemy.xTransform.v2Pos;

			int iBubbleCycle = 40;
			// The pulse starts after 60 ticks and repeats every 40. The target scale ranges from
			// 0.25 to about 0.75, and the lerp moves halfway to it each tick. Example: local frame
			// 25 gives Max 5 and fTemp 0.25, which is flipped to 0.75, for a target of 0.625.
			if (iExistTimer > iBubbleCycle * 1.5f)
			{
				int iLocalFrameCount = (iExistTimer % iBubbleCycle);
				int Max = (iLocalFrameCount % (iBubbleCycle / 2));
				float fTemp = (Max / (float)(iBubbleCycle / 2));
				if (iLocalFrameCount > iBubbleCycle / 2)
				{
					fTemp = 1 - fTemp;
				}
				xAngryAmote.xRenderComponent.fScale = MathHelper.Lerp(xAngryAmote.xRenderComponent.fScale, (fTemp) * 0.5f + 0.25f, 0.5f);
			}

			if ((xPlayer.xViewStats.bIsDead) ||
				(xPlayer.xEntity.bInLockedState) ||
				(xEnemy.bDefeated) ||
				(xEnemy.xBaseStats.iHP <= 0) ||
				(xEnemy.xBehaviour.xTauntSource == null) ||
				(iExistTimer >= Duration) ||
				(Vector2.Distance(xEnemy.xTransform.v2Pos, xPlayer.xEntity.xTransform.v2Pos) > SpellVariable.Get(SpellVariable.Handle.Spells_Utility_Taunt_LeashRange)))
			{
				Break();
				bToBeDestroyed = true;
			}
		}

		public void Break()
		{		
			// Clearing xTauntSource also trips the null check in any later Update, and both
			// modifier entries are removed so that neither outlives the taunt.
			xEnemy.xBehaviour.xTauntSource = null;
			bToBeDestroyed = true;
			if (xAngryAmote != null)
				xAngryAmote.xRenderComponent.AsAnimated().SwitchAnimation(2);
			xEnemy.xBaseStats.dxfModifiedResistanceVsTarget.Remove(xPlayer.xEntity);
			xPlayer.xEntity.xBaseStats.dxfModifiedResistanceVsTarget.Remove(xEnemy);
			SendClientInstruction_ThroughCutscene(1);
		}

		public override void UpdatePosition()
		{
		}

		public override void OnDestroy()
		{
			// Repeats Break's emote switch, so it also happens when the instance is destroyed by
			// some other path.
			if (xAngryAmote != null)
				xAngryAmote.xRenderComponent.AsAnimated().SwitchAnimation(2);
 			base.OnDestroy();
		}

		#endregion
	}

	public class _Spells_TauntActivation : ISpellActivation
	{
		#region ISpellActivation Members

		public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
		{
			// A zero-level charge is built only to compute the cost, which is truncated and stored
			// in iSPCost. EP equal to the cost is enough to be eligible.
			SpellCharge xTemp = new TauntSpellCharge(0, 0, 0);
			xTemp.AdjustBaseCosts(xView);
			iSPCost = (int)(xTemp.liSPCosts[0] * xTemp.GetCostMod(xView));

			if (xView.xEntity.xBaseStats.iEP < iSPCost)
				return PrereqConditionsMet.NotEnoughMana;
			else
				return PrereqConditionsMet.Eligible;
		}

		public override void SuccessfulActivation()
		{
			byte byLevel = 1;
			int i = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Taunt);

			byte byCharges = 1;
			float fPower = 1;
			Program.GetTheGame();

			xOwnerView.xEntity.xCurrentSpellCharge = new TauntSpellCharge(byLevel, byCharges, fPower);
			xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
		}

		public override void AnimationActivationCallback(string leString)
		{
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
			{
			}
		}

		#endregion
	}
}
