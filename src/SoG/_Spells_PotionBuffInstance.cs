/*
 * Tracks one timed potion buff on one player. Init reads the player number, power, duration and
 * potion type from network floats, and Spawn maps the type to a status-effect handle. Except on
 * clients, Spawn applies the effect, plus attack and magic-attack multipliers for damage potions.
 * Update counts ticks, and off-client it calls Cancel once the duration is reached. Cancel removes
 * the effect, marks the instance destroyed and sends instruction 1 so clients cancel too;
 * OnDestroy removes the effect again for other endings.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
	public class _Spells_PotionBuffInstance : ISpellInstance
	{
		public PlayerView xBuffedPlayer;
		public ItemCodex.ItemTypes enPotionType;
		public int iExistTimer;

		public float fBuffPower;
		public int iDuration;

		private BaseStats.StatusEffectSource enBuffHandle;

		/// <summary>
		/// Matches on both player and potion type, so one player can hold separate instances for
		/// different potions.
		/// </summary>
		public static _Spells_PotionBuffInstance GetActiveInstanceOfPlayer(PlayerView xView, ItemCodex.ItemTypes enPotionType)
		{
			_Spells_PotionBuffInstance xInst = null;
			foreach (ISpellInstance xIS in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
				if (xIS is _Spells_PotionBuffInstance && (xIS as _Spells_PotionBuffInstance).xBuffedPlayer == xView && ((xIS as _Spells_PotionBuffInstance).enPotionType == enPotionType))
					return (xIS as _Spells_PotionBuffInstance);
			return xInst;
		}

		#region ISpellInstance Members

		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
			byte byPlayerNumber = (byte)p_afInitFloats[1];
			fBuffPower = p_afInitFloats[2];
			iDuration = (int)p_afInitFloats[3];
			enPotionType = (ItemCodex.ItemTypes)p_afInitFloats[4];

			xBuffedPlayer = Program.game._Player_GetPlayerViewByNumber(byPlayerNumber, true);
			if (xBuffedPlayer != null)
				Spawn();
			else
				bToBeDestroyed = true;
		}

		public void Spawn(bool bFromRefresh = false)
		{
			// Any type other than these three leaves enBuffHandle at its default value.
			if (enPotionType == ItemCodex.ItemTypes._PotionType_Health)
				enBuffHandle = BaseStats.StatusEffectSource.NewPotion_HEALTH;
			if (enPotionType == ItemCodex.ItemTypes._PotionType_Damage)
			{
				enBuffHandle = BaseStats.StatusEffectSource.NewPotion_DAMAGE;
				Program.game._EntityMaster_AddWatcher(new Watchers.EmpowerEffectWatcher(xBuffedPlayer, false), true);
			}
			if (enPotionType == ItemCodex.ItemTypes._PotionType_Arrow)
				enBuffHandle = BaseStats.StatusEffectSource.NewPotion_ARROWS;

			// Status effects are changed only off-client; Cancel and OnDestroy use the same check
			// when removing them.
			if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
			{
				xBuffedPlayer.xEntity.xBaseStats.AddStatusEffect(enBuffHandle, new BaseStats.EBuffFloat(iDuration, fBuffPower, EquipmentInfo.StatEnum.PLACEBO), true);

				if (enPotionType == ItemCodex.ItemTypes._PotionType_Damage)
				{
					xBuffedPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.NewPotion_DAMAGE_ATTACK, new BaseStats.EBuffFloat(iDuration, fBuffPower, EquipmentInfo.StatEnum.ATKMultiplier), true);
					xBuffedPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.NewPotion_DAMAGE_MAGIC_ATTACK, new BaseStats.EBuffFloat(iDuration, fBuffPower, EquipmentInfo.StatEnum.MATKMultiplier), true);
				}
			}
		}
		
		public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
		{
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
				Cancel();
		}

		public override void Update()
		{
			// During a cutscene the timer does not advance.
			if (Program.game.xCutsceneMaster.bInCutscene)
				return;
			if (bToBeDestroyed)
				return;

			if (xBuffedPlayer != null)
			{
				// The check runs before the increment: with iDuration 600, the timer reads 600 on
				// the 601st counted Update, and that is when Cancel runs.
				if ((iExistTimer >= iDuration) && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client))
					Cancel();
			}
			else
				bToBeDestroyed = true;

			iExistTimer++;
		}

		public void Cancel()
		{
			if ((xBuffedPlayer != null) && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client))
				xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(enBuffHandle);

			bToBeDestroyed = true;

			SendClientInstruction_ThroughCutscene(1);
		}

		public override void UpdatePosition()
		{
		}

		public override void OnDestroy()
		{
			if ((xBuffedPlayer != null) && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client))
				xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(enBuffHandle);

			base.OnDestroy();
		}

		#endregion
	}
}
