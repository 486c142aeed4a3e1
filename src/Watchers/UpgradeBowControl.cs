/*
 * Runs the local player's bow upgrade as a timed sequence. OnAdd records the upgrade in any active
 * replay, starts the upgrade animation and makes the attack uncancelable. Update pauses while a
 * dialogue is open. At update 30 it charges the cost, switches to the next bow and shows the
 * item-get effect. From update 90 it unlocks the player, opens a follow-up dialogue and ends.
 */
namespace Watchers
{
    using Microsoft.Xna.Framework;
    using SoG;

    public class UpgradeBowControl : Watcher
    {
        int iCounter = 0;

        public override void OnAdd()
        {
            if (CAS.RecordingReplay != null)
            {
                CAS.RecordingReplay.RecordBowUpgrade();
            }

            // Animation 77 plus the facing direction picks the directional variant;
            // RestartIfPlaying replays it from the start.
            CAS.LocalPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(77 + CAS.LocalPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
            CAS.LocalPlayer.xEntity.bAttackCancelable = false;
        }

        public override void Update()
        {
            if (Program.game.xDialogueSystem.bInDialogue)
            {
                // Returning before the increment freezes the timer, so dialogue time does not
                // count toward the 30 and 90 update marks.
                return;
            }

            this.iCounter = this.iCounter + 1;
            // BowLevel is reread on every update, so checks made after the upgrade at update 30
            // use whatever level the player has by then.
            int level = CAS.LocalPlayer.xEntity.BowLevel;
            int number;
            ItemCodex.ItemTypes item;
            // GameMode 0 takes costs from the Equipment handles and any other mode takes them from
            // the arcade handles, for levels 1 to 3 only.
            if (level == 1)
            {
                 number = CAS.GameMode == 0 ? SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel2)
                   : SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_BowUpgradeCost01);

                item = ItemCodex.ItemTypes._Bow_Level2;
            }
            else if (level == 2)
            {
                number = CAS.GameMode == 0 ? SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel3)
                    : SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_BowUpgradeCost02);
                item = ItemCodex.ItemTypes._Bow_Level3;
            }
            else if (level == 3)
            {
                number = CAS.GameMode == 0 ? SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel4)
                    : SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_BowUpgradeCost03);
                item = ItemCodex.ItemTypes._Bow_Level4;
            }
            else if (level == 4)
            {
                number = SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel5);
                item = ItemCodex.ItemTypes._Bow_Level5;
            }
            else 
            {
                number = SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel6);
                item = ItemCodex.ItemTypes._Bow_Level6;
            }

            // Cost and item are worked out on every update but only used here, once, when the
            // counter hits 30.
            if (this.iCounter == 30)
            {
                CAS.LocalPlayer.xInventory.SubtractMoney(number);
                // The new bow level is one above the level read on this update, for example 2
                // becomes 3.
                Program.game._Player_SwitchBow(CAS.LocalPlayer, level+ 1, true);
                Program.game._Item_CreateItemGetWatcher(CAS.LocalPlayer, item, 60, 0, true);
            }

            // Using >= rather than == makes this run even if 90 is passed without being hit
            // exactly; destruction then stops further updates.
            if (this.iCounter >= 90)
            {
                CAS.LocalPlayer.xEntity.ExitLockedState();
                if (CAS.GameMode == 0)
                {
                    // Story mode picks between two follow-up lines depending on the level read on
                    // this update.
                    if (level <= 3)
                    {
                        Program.game._Dialogue_EnterWorldDialogue("LittleJohn_CanUpgradeBow_SayYes02", false, "");
                    }
                    else
                    {
                        Program.game._Dialogue_EnterWorldDialogue("LittleJohn_CanUpgradeBow_SayYes02b", false, "");
                    }
                }
                else
                {
                    Program.game._Dialogue_EnterWorldDialogue("LittleJ_Upgraded01", false, "");
                }
                this.bToBeDestroyed = true;
            }
        }
    }
}
