/*
 * Plays an ambient sound while the local player stands inside an activation rectangle, and keeps
 * the owner's settings in step on every machine. The owner opens a settings interface by
 * interacting. ChangeSound, SetVolume and SetActivationArea update the state and, when the owner
 * calls them outside a load, broadcast a kind byte plus an int value; receivers run the same
 * setter, and the server relays the message on. Each Update tests the local player's position
 * against recPlayWhileWithin, starting or stopping playback and running random timers for two
 * one-shot sounds. The render animation switches between a playing and an idle variant to match
 * the cue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#region Aditional Using
using Watchers;
#endregion

namespace SoG
{
    public class Housing_AmbienceBox : DynamicEnvironment
    {
        #region Members
        /// <summary>
        /// The list index is the value stored in iCurrentSound and sent over the network. Indices 0
        /// to 2 are never looped by TryPlaySound; 1 and 2 are played by Update as repeated
        /// one-shots instead.
        /// </summary>
        public List<String> lsSounds = new List<string>{"Silent","AmBox_Birds", "AmBox_Seagull", "AmBox_Wind", "AmBox_Fountain",
            "AmBox_SoftElectro","AmBox_Spark", "AmBox_Computer", "AmBox_Fire","AmBox_Gas","AmBox_TimeRift", "AmBox_Night",  "AmBox_Harbor",
            "AmBox_Rain","AmBox_Sea", "AmBox_Ship"};

        public int iCurrentSound;
        /// <summary>
        /// Held in the range 1 to 7 by SetVolume.
        /// </summary>
        public int iVolumeSetting = 4;
        public bool bPlayInOwnRoomOnly = true;

        public HousingItem xOwnerItem;

        public DelegateInteractionTrigger xInteractTrigger;

        /// <summary>
        /// Frames left before the next one-shot cue. It starts at 0, so the first one-shot plays on
        /// the first frame the player is inside.
        /// </summary>
        public int iCounter;


        public SoundSystem.CueWrapper cueSound;
        public Rectangle recPlayWhileWithin;
        /// <summary>
        /// Lets Update notice the frame the player leaves, so StopSound runs once on exit. Also
        /// gates the one-shot timers.
        /// </summary>
        public bool bWasInsideLastFrame;
        #endregion

        public void OnInteractedWith(PlayerView xPlayer)
        {
            // Only the house owner may open the settings interface.
            if (xOwnerItem.xOwnerHouse.xOwningPlayer != CAS.LocalPlayer) { return; }
            Program.game._EntityMaster_AddWatcher(new AmbienceBoxInterfaceWatcher(this), true);
        }

        public override void Setup()
        {
            base.Setup();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (xInteractTrigger != null) { xInteractTrigger.bToBeDestroyed = true; }
            // Stops the cue so it does not keep sounding after the object is gone.
            StopSound();
        }

        #region Network
        /// <summary>
        /// Message layout is a kind byte (0 sound, 1 volume, 2 area) followed by an int32 value,
        /// which OnAdvancedNetworkMessage reads back in the same order.
        /// </summary>
        public void CreateAndSendMessage(byte byMain, int iSub)
        {
            // Clients other than the owner never send.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && CAS.LocalPlayer != xOwnerItem.xOwnerHouse.xOwningPlayer) { return; }
            OutMessage xOutMessage = CreateMessage();
            xOutMessage.Write(byMain);
            xOutMessage.Write(iSub);
            SendMessage(xOutMessage);
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // The owner already applied the change locally, so a relayed copy is ignored.
            if (CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer) { return; }


            byte byMain = msg.ReadByte();
            int iSub = msg.ReadInt32();
            // Receivers are not the owner, so these setters do not send again. Only the server
            // relay below passes the message on.
            if (byMain == 0){ChangeSound(iSub);}
            else if (byMain == 1){ SetVolume(iSub); }
            else if (byMain == 2) { SetActivationArea(iSub == 1 ); }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                CreateAndSendMessage(byMain, iSub);
            }
        }
        #endregion

        public void SetVolume(int iVolume, bool bFromLoad = false)
        {
            int iLastVolume = iVolumeSetting;
            // Clamps the value: 9 becomes 7 and 0 becomes 1. The cue variable is a percentage, so
            // setting 4 gives 4/7*100 ≈ 57.1.
            iVolumeSetting = Math.Min(7, Math.Max(1, iVolume));
            if(cueSound != null && cueSound.IsPlaying)
            {
                cueSound.xCue.SetVariable("Volume", ((iVolumeSetting / 7f) * 100));
            }
            // Sends only when the value really changed, so re-applying the same volume to a new
            // cue causes no traffic.
            if (!bFromLoad && iLastVolume != iVolumeSetting && CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
            {
                CreateAndSendMessage(1, iVolumeSetting);
            }
        }

        public void ChangeSound(int iSelection, bool bFromLoad = false)
        {
            // An out-of-range index is ignored and nothing is sent.
            if (iSelection < 0 || iSelection >= lsSounds.Count) { return; }

            iCurrentSound = iSelection;

            string sSoundEffectName = lsSounds[iSelection];
            
            // Both branches stop the current cue. For looped sounds, clearing bWasInsideLastFrame
            // means an outside player triggers no extra StopSound. An inside player gets the new
            // cue from TryPlaySound on the next Update, because the old cue is no longer playing.
            if (sSoundEffectName == "Silent" || sSoundEffectName == "AmBox_Birds" || sSoundEffectName == "AmBox_Seagull")
            {
                if(cueSound != null)
                {
                    cueSound.Stop();
                }
            }
            else
            {
                if (cueSound != null)
                {
                    cueSound.Stop();
                }
                bWasInsideLastFrame = false;
            }
            if (!bFromLoad && CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
            {
                CreateAndSendMessage(0, iCurrentSound);
            }
        }

        public void SetActivationArea(bool bRoomOnly, bool bFromLoad = false)
        {
            bPlayInOwnRoomOnly = bRoomOnly;

            if (bRoomOnly)
            {
                // The house grid is widened by 15 on each side, 60 above and 10 below. For
                // example, offset (100,200) with 10 cells of width 16 gives x=85, y=140 and width
                // 190.
                Rectangle recRoomActivationArea = new Rectangle((int)xOwnerItem.xOwnerHouse.v2HousingGridOffset.X + -15, (int)xOwnerItem.xOwnerHouse.v2HousingGridOffset.Y - 60, (int)(xOwnerItem.xOwnerHouse.byHouseWidth * xOwnerItem.xOwnerHouse.v2CellSize.X) + 30, (int)(xOwnerItem.xOwnerHouse.byHouseHeight * xOwnerItem.xOwnerHouse.v2CellSize.Y) + 10 + 60);
                recPlayWhileWithin = recRoomActivationArea;
            }
            else
            {
                // Covers a whole 4000x4000 block chosen by the box's Y band. For example, Y 17500
                // selects Rectangle(0,15000,4000,4000). A Y outside 10000–30000 keeps the previous
                // rectangle.
                if (Utility.IsWithinRange(xTransform.v2Pos.Y, 10000, 15000))
                {
                    recPlayWhileWithin = new Rectangle(0, 10000, 4000, 4000);
                }
                else if (Utility.IsWithinRange(xTransform.v2Pos.Y, 15000, 20000))
                {
                    recPlayWhileWithin = new Rectangle(0, 15000, 4000, 4000);
                }
                else if (Utility.IsWithinRange(xTransform.v2Pos.Y, 20000, 25000))
                {
                    recPlayWhileWithin = new Rectangle(0, 20000, 4000, 4000);
                }
                else if (Utility.IsWithinRange(xTransform.v2Pos.Y, 25000, 30000))
                {
                    recPlayWhileWithin = new Rectangle(0, 25000, 4000, 4000);
                }
            }

            if (!bFromLoad && CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
            {
                // The bool travels as 1 or 0 and is decoded with iSub == 1.
                CreateAndSendMessage(2, bPlayInOwnRoomOnly ? 1 : 0);
            }
        }

        public void TryPlaySound()
        {
            if (iCurrentSound <= 2) { return; }

            // A new cue is created only when none is playing. Calling this every frame while
            // inside therefore restarts the sound once it ends, which makes it loop.
            if (cueSound == null || !cueSound.IsPlaying)
            {
                cueSound = CAS.SoundSystem.PlayTrackableInterfaceCue(lsSounds[Math.Min(lsSounds.Count - 1, Math.Max(iCurrentSound, 0))]);
                // Applies the stored volume to the new cue; the value is unchanged, so no message
                // is sent.
                SetVolume(iVolumeSetting);
            }
        }

        public void StopSound()
        {
            if (cueSound != null && cueSound.IsPlaying)
            {
                cueSound.Stop();
            }
        }

        public override void Update()
        {
            if (iCurrentSound == 1 && bWasInsideLastFrame)
            {
                iCounter--;

                if (iCounter <= 0)
                {
                    // Next(120) yields 0–119, so the next bird cue comes 60–179 frames later.
                    iCounter = CAS.RandomInVisual.Next(120) + 60;
                    cueSound = CAS.SoundSystem.PlayTrackableInterfaceCue("AmBox_Bird");
                    SetVolume(iVolumeSetting);
                }
            }
            else if(iCurrentSound == 2 && bWasInsideLastFrame)
            {
                iCounter--;
                if (iCounter <= 0)
                {
                    // Next(150) yields 0–149, so the next seagull cue comes 100–249 frames later.
                    iCounter = CAS.RandomInVisual.Next(150) + 100;
                    cueSound = CAS.SoundSystem.PlayTrackableInterfaceCue("AmBox_Seagull");
                    SetVolume(iVolumeSetting);
                }
            }

            if (cueSound != null && cueSound.IsPlaying)
            {
                // Animation ids are grouped in tens, and a last digit of 1 is the playing variant.
                // For example, 20 switches to 21, and back to 20 when the cue stops.
                if (xRenderComponent.iActiveAnimation % 10 != 1)
                {
                    xRenderComponent.SwitchAnimation((ushort)((xRenderComponent.iActiveAnimation / 10) * 10 + 1));
                }
            }
            else
            {
                if (xRenderComponent.iActiveAnimation % 10 == 1)
                {
                    // Returns to idle only on rendered frame 0 or 5, so the switch lands on those
                    // frames and not mid-motion.
                    if (xRenderComponent.GetCurrentAnimation().iRenderedFrame == 0 || xRenderComponent.GetCurrentAnimation().iRenderedFrame == 5)
                    {
                        xRenderComponent.SwitchAnimation((ushort)((xRenderComponent.iActiveAnimation / 10) * 10));
                    }
                }
            }

            // Each machine tests its own local player, so playback is decided per machine and is
            // never networked.
            if (recPlayWhileWithin.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
            {
                bWasInsideLastFrame = true;
                TryPlaySound();
            }
            else
            {
                if (bWasInsideLastFrame)
                {
                    bWasInsideLastFrame = false;
                    StopSound();
                }
            }
        }
        
    }
}
