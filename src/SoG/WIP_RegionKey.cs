/*
 * Two pickups that fire when a living, unlocked player stands in a 10 by 10 box around their
 * position. Only non-client roles detect the pickup in Update. Claim then sends instruction 0 with
 * the claimer's connection id, and clients repeat the effects in OnAdvancedNetworkMessage.
 * RegionKey adds a key for its region to the local player's journal, raises enFlagToTrigger in the
 * session flags and removes itself. FlagTriggerItem switches to animation 100 and handles its flag
 * through the trigger system, and bClaimed stops any further pickups.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class RegionKey : DynamicEnvironment
    {
        public Rectangle recTriggerRec;
        public Level.WorldRegion enRegion;
        public FlagCodex.FlagID enFlagToTrigger;

        public void SetInfo(Level.WorldRegion enRegion, FlagCodex.FlagID enFlagToTrigger)
        {
            this.enRegion = enRegion;
            this.enFlagToTrigger = enFlagToTrigger;
            // The box is fixed from the position at the time of this call: at (100.7, 50.2) it
            // becomes (95, 45, 10, 10).
            recTriggerRec = new Rectangle((int)xTransform.v2Pos.X - 5, (int)xTransform.v2Pos.Y - 5, 10, 10);
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte iInstr = msg.ReadByte();

            if (iInstr == 0)
            {
                // A client applies the same key count and flag change as the host's Update, then
                // reads the claimer's id that Claim wrote after the instruction byte.
                this.bToBeDestroyed = true;

                if (Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys.ContainsKey(enRegion))
                    Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys[enRegion]++;
                else
                    Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys[enRegion] = 1;


                Program.GetTheGame().xGameSessionData.henActiveFlags.Add(enFlagToTrigger);


                long iAffected = msg.ReadInt64();
                // Only the claiming client replays Claim, for its sound and item message. Because
                // its role is Client, Claim sends nothing back.
                if (Program.GetTheGame().xLocalPlayer.iConnectionIdentifier == iAffected)
                {   //dude get's the item
                    Claim(Program.GetTheGame().dixPlayers[iAffected]);
                }
            }
        }

        public void Claim(PlayerView xView)
        {
            Program.GetTheGame().xSoundSystem.PlayCue("Itempickup", xView.xEntity.xTransform.v2Pos);

            // Clients pass an extra false to the item watcher, while the host uses the shorter
            // form.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                Program.GetTheGame()._Item_CreateItemGetWatcher(xView, ItemCodex.ItemTypes._KeyItem_Key, 80, 0);
            else Program.GetTheGame()._Item_CreateItemGetWatcher(xView, ItemCodex.ItemTypes._KeyItem_Key, 80, 0, false);

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage m = CreateMessage();
                m.Write((byte)0);
                m.Write(xView.iConnectionIdentifier);
                SendMessage(m);
            }
        }

        public override void Update()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;


            foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
            {
                if (!xView.xViewStats.bIsDead)
                {
                    if (!xView.xEntity.bInLockedState)
                        if (recTriggerRec.Contains(Utility.Vector2ToPoint(xView.xEntity.xTransform.v2Pos)))
                        {
                            Claim(xView);

                            // The count goes to the local player's journal, whichever player
                            // touched the key. The byte cast wraps 255 to 0.
                            if (Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys.ContainsKey(enRegion))
                                Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys[enRegion] =
                                    (byte)(Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys[enRegion] + 1);
                            else
                                Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys[enRegion] = 1;

                            this.bToBeDestroyed = true;
                            Program.GetTheGame().xGameSessionData.henActiveFlags.Add(enFlagToTrigger);

                            // Returning after the first claim means at most one player takes the
                            // key per tick.
                            return;
                        }
                }
            }
        }
    }

    public class FlagTriggerItem : DynamicEnvironment
    {
        public Rectangle recTriggerRec;
        public FlagCodex.FlagID enFlagToTrigger;
        public byte bySubTrigger;

        bool bClaimed = false;
        public void SetInfo(FlagCodex.FlagID enFlagToTrigger, byte bySubTrigger = 0)
        {
            this.enFlagToTrigger = enFlagToTrigger;
            recTriggerRec = new Rectangle((int)xTransform.v2Pos.X - 5, (int)xTransform.v2Pos.Y - 5, 10, 10);

            this.bySubTrigger = bySubTrigger;
        }
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte iInstr = msg.ReadByte();

            if (iInstr == 0)
            {
                bToBeDestroyed = true;

                long iAffected = msg.ReadInt64();
                if (Program.GetTheGame().dixPlayers.ContainsKey(iAffected))
                {
                    Claim(Program.GetTheGame().dixPlayers[iAffected]);
                }
            }
        }

        public void Claim(PlayerView xView)
        {
            // Once this is set, the host's Update stops looking for players after the first
            // pickup.
            bClaimed = true;
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage m = CreateMessage();
                m.Write((byte)0);
                m.Write(xView.iConnectionIdentifier);
                SendMessage(m);
            }
        }

        public override void Update()
        {
            // Only the host side applies the animation and the trigger event. Clients just mark
            // the item destroyed and run Claim when the message arrives.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            if (bClaimed) return;

            foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
            {
                if (!xView.xViewStats.bIsDead)
                {
                    if (!xView.xEntity.bInLockedState)
                        if (recTriggerRec.Contains(Utility.Vector2ToPoint(xView.xEntity.xTransform.v2Pos)))
                        {
                            Claim(xView);

                            this.xRenderComponent.SwitchAnimation(100, Animation.CancelOptions.IgnoreIfPlaying);

                            Program.GetTheGame()._Trigger_HandleTriggerEvent(enFlagToTrigger, bySubTrigger);
                            return;
                        }
                }
            }
        }
    }
}
