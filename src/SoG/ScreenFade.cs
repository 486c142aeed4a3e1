/*
 * Runs a frame-driven screen fade. FadingOut raises fAlpha from 0 to 1 over iFadeCompleted
 * updates, then either holds in BlackPause until Resume is called or goes straight on. FadingIn
 * then lowers fAlpha back to 0 and ends in Complete. enState starts as FadingOut, its default
 * value, so a new fade begins darkening on the first Update. With loading text on, the constructor
 * builds run components from the local player's render component and from every other player's
 * non-null one. After 20 black frames these are told to fade in, and Resume tells them to fade
 * out.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    public class ScreenFade
    {
        public enum FadeState
        {
            FadingOut,
            BlackPause,
            FadingIn,
            Complete,
        }

        public bool bAuto;
        public FadeState enState;
        /// <summary>
        /// Counts updates in the current state; it is reset only when the fade enters FadingIn.
        /// </summary>
        public int iStateProgress;
        /// <summary>
        /// Length, in updates, of each fading phase.
        /// </summary>
        public int iFadeCompleted = 30;
        public int iCounterAtBlack;
        public bool bLockGame = true;
        public float fAlpha;
        public bool bPauseAtBlack;

        public bool bUseLoadingText;
        public List<PlayerLoadingRunRenderComponent> lxRunRCs = new List<PlayerLoadingRunRenderComponent>();
        public ScreenFade(int p_iFadeTime, bool p_bPauseAtFade, bool useLoadingLol)
        {
            iFadeCompleted = p_iFadeTime;
            bPauseAtBlack = p_bPauseAtFade;

            if (useLoadingLol)
            {
                bUseLoadingText = true;

                PlayerView lxLocalView = Program.GetTheGame().xLocalPlayer;

                lxRunRCs.Add(new PlayerLoadingRunRenderComponent(lxLocalView.xEntity.xRenderComponent));
                foreach (PlayerView lxView in Program.GetTheGame().dixPlayers.Values)
                {
                    if (lxView != lxLocalView && lxView.xEntity.xRenderComponent != null)
                    {
                        lxRunRCs.Add(new PlayerLoadingRunRenderComponent(lxView.xEntity.xRenderComponent));
                    }
                }
            }
        }


        public void Update()
        {
            iStateProgress++;

            foreach (PlayerLoadingRunRenderComponent lxPLRRC in lxRunRCs)
            {
                lxPLRRC.Update();
            }

            // FadingIn keeps alpha at 1 while progress is at most 1, including the negative start
            // set by Resume, and then falls in a straight line. With 30, progress 15 gives 0.5.
            if (enState == FadeState.FadingIn)
            {
                fAlpha = 1f;

                if (iStateProgress >= iFadeCompleted)
                {
                    enState = FadeState.Complete;
                    fAlpha = 0f;
                }
                else if (iStateProgress > 1)
                {
                    fAlpha = 1f - (iStateProgress / (float)iFadeCompleted);
                }
            }
            else if (enState == FadeState.FadingOut)
            {
                // FadingOut rises in a straight line, so progress 15 of 30 gives 0.5. At the end
                // it either holds at black or resets progress and starts fading in.
                if (iStateProgress >= iFadeCompleted)
                {
                    if (bPauseAtBlack)
                    {
                        fAlpha = 1f;
                        enState = FadeState.BlackPause;
                    }
                    else
                    {
                        fAlpha = 1f;
                        enState = FadeState.FadingIn;
                        iStateProgress = 0;
                    }
                }
                else
                {
                    fAlpha = iStateProgress / (float)iFadeCompleted;
                }
            }
            else if (enState == FadeState.BlackPause)
            {
                // BlackPause never ends by itself; only Resume leaves it. The equality test fires
                // the runners' fade-in exactly once, on the 20th black frame.
                fAlpha = 1f;

                iCounterAtBlack++;

                if (iCounterAtBlack == 20)
                {
                    foreach (PlayerLoadingRunRenderComponent lxPLRRC in lxRunRCs)
                    {
                        lxPLRRC.FadeIn();
                    }
                }
            }
        }

        /// <summary>
        /// Call this on a fading out transition to make it black.
        /// </summary>
        public void JumpToBlack()
        {
            // Sets progress one short of the end, so the next Update raises it to iFadeCompleted
            // and takes the normal end-of-fade-out branch.
            if (enState == FadeState.FadingOut)
            {
                this.iStateProgress = this.iFadeCompleted - 1;
                this.fAlpha = 1f;
            }
        }
        public void Resume()
        {
            if (enState == FadeState.BlackPause)
            {
                enState = FadeState.FadingIn;
                iStateProgress = 0;
                // If the runners were shown, starting at -10 keeps the screen fully black for 11
                // more updates while they fade out. Progress -9 through 1 all give alpha 1.
                // iCounterAtBlack is not reset here.
                if (iCounterAtBlack >= 20)
                {
                    iStateProgress = -10;
                    foreach (PlayerLoadingRunRenderComponent lxPLRRC in lxRunRCs)
                    {
                        lxPLRRC.FadeOut();
                    }
                }
            }
        }

    }

}
