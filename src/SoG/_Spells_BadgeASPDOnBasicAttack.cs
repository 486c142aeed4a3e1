/*
 * Keeps a stacking attack speed bonus for one player's badge, worth two ASPD points per stack.
 * AddStack raises the count, and RefreshBuff rebuilds the status effect and the orbit particle
 * display on the server or in a solo game. RefreshBuff then sends the count to clients as
 * instruction 0. Kill, RefreshPersistent and OnDestroy each remove the status effect, and Kill
 * also tells clients to destroy their copy with instruction 2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public class _Spells_BadgeASPDOnBasicAttack : ISpellInstance
    {
        public PlayerView xOwningPlayer;

        public int iCurrentBuff;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // The first init float is the owner's server player number.
            byte byOwnerNumber = (byte)p_afInitFloats[0];

            xOwningPlayer = Program.game._Player_GetPlayerViewByNumber(byOwnerNumber, true);
        }
        public static _Spells_BadgeASPDOnBasicAttack GetInstanceOwnedByPlayer(PlayerView xView)
        {
            // Linear search of all active spell instances; it returns the first instance of this
            // type owned by the player, or null.
            foreach (ISpellInstance xIns in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xIns is _Spells_BadgeASPDOnBasicAttack && (xIns as _Spells_BadgeASPDOnBasicAttack).xOwningPlayer == xView)
                {
                    return xIns as _Spells_BadgeASPDOnBasicAttack;
                }
            }
            return null;
        }
        public void AddStack()
        {
            iCurrentBuff++;
            RefreshBuff();
        }
        public void RefreshBuff()
        {
            // Example: 3 stacks give a bonus of 3 * 2 = 6 ASPD.
            float fASPDPerStack = 2;
            // The particle watcher is found or created for this owner and badge and shows the
            // stack count. With zero stacks it is left alone.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client &&
                iCurrentBuff > 0)
            {
                Watchers.BadgeOrbitParticleEffectWatcher xWatcher = Watchers.BadgeOrbitParticleEffectWatcher.GetAssociated(xOwningPlayer,
                    PinCodex.PinType.IncreaseASPDPerBasicAttackForRestOfRoom);
                if (xWatcher == null)
                {
                    xWatcher = (Watchers.BadgeOrbitParticleEffectWatcher)Program.game._EntityMaster_AddWatcher(
                        new Watchers.BadgeOrbitParticleEffectWatcher(xOwningPlayer, PinCodex.PinType.IncreaseASPDPerBasicAttackForRestOfRoom), true);
                }
                xWatcher.SetOverrideValue(iCurrentBuff);

            }

            // On a client neither block runs, so instruction 0 only updates the stored count.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The effect is added again with the new total on each refresh, using a fixed
                // duration of 1000000.
                xOwningPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Badge_ASPDAfterBasicAttack,
                    new BaseStats.EBuffFloat(1000000, iCurrentBuff * fASPDPerStack, EquipmentInfo.StatEnum.ASPD, false), true);
                SendClientInstruction(0, iCurrentBuff);


            }
        }
        public void Kill()
        {
            SendClientInstruction_ThroughCutscene(2);
            bToBeDestroyed = true;
           xOwningPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_ASPDAfterBasicAttack);
        }

        public override void ClientUpdate()
        {
            Update();
        }
        public override void Update()
        {
        }
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // A client keeps its server position equal to its local position.
                xTransform.v2ServerPos = xTransform.v2Pos;
            }
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                iCurrentBuff = (int)afParams[0];
                RefreshBuff();
            }
            else if (byInstructionID == 1)
            {

            }
            else if (byInstructionID == 2)
            {
                bToBeDestroyed = true;
            }
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
            bToBeDestroyed = true;
        }

        public override void RefreshPersistent()
        {
            // Resets the stacks to zero and removes the bonus, while the instance itself stays
            // alive.
            iCurrentBuff = 0;
            if (xOwningPlayer != null)
            {
                xOwningPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_ASPDAfterBasicAttack);
            }
        }

        public override void OnDestroy()
        {
            if (xOwningPlayer != null)
            {
                xOwningPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_ASPDAfterBasicAttack);
            }

            base.OnDestroy();
        }
        
    }
}
