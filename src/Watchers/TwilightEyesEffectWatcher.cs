/*
 * Manages a set of eye effects that reopen one by one after a shift into twilight. AddEye spawns
 * each eye and keeps it. OnAdd registers the watcher with the twilight control, which is how
 * OnTwilightShift gets called. Entering twilight closes every eye and starts a countdown of 30 to
 * 44 frames. Update then opens a random remaining eye each time the countdown reaches zero,
 * waiting 4 or 8 frames between eyes until none are left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class TwilightEyesEffectWatcher : Watcher
    {
        public List<SortedAnimated> lxEyes = new List<SortedAnimated>();
        public List<SortedAnimated> lxEyesToOpen = new List<SortedAnimated>();
        
        /// <summary>
        /// Frames until the next eye opens; 0 means no eye is pending.
        /// </summary>
        public int iNextEyeOpenIn = 0;

        public void AddEye (SortedAnimated.SortedAnimatedEffects enType, Vector2 v2Pos )
        {
            SortedAnimated xEye = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, enType));

            lxEyes.Add(xEye);
        }

        public override void OnAdd()
        {
            Program.game.xEntityMaster.xTwilightControl.lxAffectedThings.Add(this);
        }

        public override void OnTwilightShift(bool bIntoTwilight)
        {
            if (bIntoTwilight)
            {
                iNextEyeOpenIn = 30 + CAS.RandomInVisual.Next(15);
                lxEyesToOpen.Clear();
                foreach (SortedAnimated xEye in lxEyes)
                {
                    xEye.xRenderComponent.AsAnimated().SwitchAnimation((ushort)TwilightEyeStates.Closed);
                    lxEyesToOpen.Add(xEye);
                }
            }
        }

        public override void Update()
        {
            if (iNextEyeOpenIn > 0)
            {
                // Removing the opened eye keeps it from being picked twice. Once the list is empty
                // the countdown stays at zero and Update does nothing more.
                if (--iNextEyeOpenIn == 0)
                {
                    SortedAnimated xChosenEye = (lxEyesToOpen[CAS.RandomInVisual.Next(lxEyesToOpen.Count)]);
                    xChosenEye.xRenderComponent.AsAnimated().SwitchAnimation((ushort)TwilightEyeStates.Opening);
                    lxEyesToOpen.Remove(xChosenEye);

                    if (lxEyesToOpen.Count > 0)
                    {
                        // 4 or 8
                        iNextEyeOpenIn = 4 + (CAS.RandomInVisual.Next(2) * 4);
                    }
                }
            }
        }
    }
}
