using System.Collections.Generic;
using System.Linq;
using SoG;
using CorruptionEngine;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using SoundEffectInstance2 = Microsoft.Xna.Framework.Audio.SoundEffectInstance;

namespace Bagmen
{
    public partial class EndGame_ZhamlaTombBagman : Bagman
    {
        /// <summary>
        /// These players are queued to be knocked back by the scene.
        /// </summary>
        public List<PlayerEntity> lxToKnockBack = new List<PlayerEntity>();
        #region Sea of Tears intro scene vars

        #region lbyMarinoDirs
        /* 
         * Indicating the order of directions that Marino should visit when fleeing.
         * 
         * 3 - 0
         * |   |
         * 2 - 1
         */
        private List<byte> lbyMarinoDirs = new List<byte>(); 
        #endregion

        #region lxArtifactsAsList
        /*
         * The list representation of the Artifacts.
         * 
         * Standard mapping:
         * 0 - 3
         * |   |
         * 1 - 2
         */
        private List<SortedAnimated> lxArtifactsAsList = new List<SortedAnimated>(); 
        #endregion

        #region lxPapaSummonEffects
        /*
         * A list of effects for showing the heart particles from the orb.
         */
        public List<SortedAnimated> lxPapaSummonEffects = new List<SortedAnimated>();
        #endregion

        #region rcWhiteScreen
        /*
         * A rectangle rendercomponent; a fullscreen white square.
         */
        public RectangleRenderComponent rcWhiteScreen = new RectangleRenderComponent(new Rectangle(0, 0, 2000, 2000), Color.White);

        #endregion

        #region lxCatalysts, indexing, etc.
        /*
         * CatalystVisuals class. These store the needed information for successive stages of completion that need to be triggered upon leaving the artifacts.
         */
        private partial class CatalystVisuals
        {
            public SortedAnimated xEffect;
            public SortedAnimated xPulse;
            public SortedAnimated xLine;
            public SortedAnimated xLineFlames;

            /// <summary>
            /// iState holds the stage code, and iCounter counts ticks within that stage. iCounter
            /// can start below zero, which works as a delay.
            /// </summary>
            public int iState;
            public int iCounter;

            public int iColor;

            /// <summary>
            /// bGoodEnding is stored but is not read by any of the methods shown.
            /// </summary>
            private bool bGoodEnding;

            public CatalystVisuals(SortedAnimated xEffect, int iColor, bool bGoodEnding)
            {
                this.xEffect = xEffect;
                // The effect joins the forced update list as soon as it is made, so it keeps
                // animating even when the normal update pass would skip it.
                Program.game.xEntityMaster.lxForcedUpdateList.Add(xEffect);

                this.iColor = iColor;

                this.bGoodEnding = bGoodEnding;
            }

            public void Appear()
            {
                // Animation 10 is the appear animation and 11 is the fill animation; these IDs
                // have to match the effect's animation set.
                xEffect.xRenderComponent.AsAnimated().SwitchAnimation(10);
            }

            /// <summary>
            /// The line is removed at once, while the effect and pulse fade over 8 ticks from full
            /// to zero opacity. xLine and xPulse must be set before this is called.
            /// </summary>
            public void SuccessDisappear()
            {
                xLine.bToBeDestroyed = true;

                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xEffect.xRenderComponent, 8, 1.0f, 0.0f), true);
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xPulse.xRenderComponent, 8, 1.0f, 0.0f), true);
            }

            /// <summary>
            /// Every visual is null-checked because a catalyst can be cleaned up at any stage,
            /// before its pulse, line or flames were ever assigned. Resetting iState and iCounter
            /// makes the object read as idle afterwards.
            /// </summary>
            public void CleanUpInstantly()
            {
                if (xEffect != null)
                    xEffect.bToBeDestroyed = true;

                if (xLine != null)
                    xLine.bToBeDestroyed = true;

                if (xLineFlames != null)
                    xLineFlames.bToBeDestroyed = true;

                if (xPulse != null)
                    xPulse.bToBeDestroyed = true;

                iState = 0;
                iCounter = 0;
            }

            /// <summary>
            /// Only the flames fade here; xLineFlames must be set before this call.
            /// </summary>
            public void RemoveFlames()
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xLineFlames.xRenderComponent, 8, 1.0f, 0.0f), true);
            }

            /// <summary>
            /// The state codes used by this class are: 1 filling, 2 flames on, 3 failed, 4 failed
            /// after filling. Each transition clears iCounter so the per-state timer starts again
            /// from zero.
            /// </summary>
            public void Fill()
            {
                xEffect.xRenderComponent.AsAnimated().SwitchAnimation(11);

                iState = 1;
                iCounter = 0;
            }

            /// <summary>
            /// A ghost image is spawned from the current sprite, and then the effect is tinted to
            /// black over 30 ticks.
            /// </summary>
            public void Fail()
            {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xEffect.xRenderComponent.xTransform.v2Pos, xEffect.xRenderComponent, 0.03f, 0.7f, 0.01f));
                Program.game._EntityMaster_AddWatcher(new Watchers.LerpToColor(xEffect.xRenderComponent, Color.Black, 30, -1, false), true);

                iState = 3;
                iCounter = 0;
            }

            #region Alternative trigger method to putting it into a soft-locked state until leaving the artifacts.
            public void FilledFail()
            {
                iState = 4;
                // FilledFail starts iCounter below zero and staggered by colour: iColor 0, 1, 2
                // gives -1, -7, -13, so each catalyst reaches zero six ticks after the previous
                // one. iColor is expected to be 0 to 2 here.
                iCounter = (iColor * -6 - 1); // -1, -7, -13
            }
            #endregion

            /// <summary>
            /// Only iColor 0, 1 and 2 have textures; any other value leaves the beam textures as
            /// they are. xLine and xLineFlames must already be set, because they are dereferenced
            /// without a null check.
            /// </summary>
            public void TurnElmevoColored()
            {
                if (this.iColor == 0)
                {
                    // The beam line keeps its texture in animation slot 1 but the flames keep
                    // theirs in slot 0, so the two indices differ on purpose and must stay matched
                    // to how each animation is built.
                    this.xLine.xRenderComponent.AsAnimated().dixAnimations[1].txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/ElmevoBlue/Red");
                    this.xLineFlames.xRenderComponent.AsAnimated().dixAnimations[0].txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/ElmevoBlue/RedFlames");
                }
                else if (this.iColor == 1)
                {
                    this.xLine.xRenderComponent.AsAnimated().dixAnimations[1].txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/ElmevoBlue/Blue");
                    this.xLineFlames.xRenderComponent.AsAnimated().dixAnimations[0].txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/ElmevoBlue/BlueFlames");
                }
                else if (this.iColor == 2)
                {
                    this.xLine.xRenderComponent.AsAnimated().dixAnimations[1].txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/ElmevoBlue/Green");
                    this.xLineFlames.xRenderComponent.AsAnimated().dixAnimations[0].txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/ElmevoBlue/GreenFlames");
                }
            }

            public void FlameOn()
            {
                iState = 2;
                iCounter = 0;
            }
        }

        /// <summary>
        /// There is one entry per catalyst, and each entry's iColor gives the colour used for its
        /// beam textures.
        /// </summary>
        private List<CatalystVisuals> lxCatalysts = new List<CatalystVisuals>();
        #endregion

        #region v2CatalystAppearMid, etc.
        /*
         * Position where all Catalyst effects meet ("top centre" of where the Catalyst effects should appear).
         */
        private Vector2 v2CatalystAppearMid = new Vector2(324, 320); // top centre
        #endregion

        #region perIndex lists

        /*
         * Lists designed to indiciate Catalyst information through index-relative listing.
         */

        private List<int> liObtainedCatalystsPerIndex = new List<int>();
        private List<int> liUnobtainedCatalystsPerIndex = new List<int>();

        #endregion

        #region fHQShakeScale, v2TLOfPIPWindow
        /*
         * The multiplier used to fade in the shake of the "HQ" as Silhouette & Elmevo lose connection.
         */
        private float fHQShakeScale = 1.0f;

        /*
         * Control vector as to the "top left" of the monitor used to connect to "HQ" by Silhouette.
         */
        private Vector2 v2TLOfPIPWindow = new Vector2(406, 131);
        #endregion

        #region Zhamla Tomb vars

        #region lxSmallWindows
        private List<SortedAnimated> lxSmallWindows = new List<SortedAnimated>();
        #endregion

        #region lxDadClouds, colour-based textures
        /*
         * Cloud lists; main cloud type and the red colour shift type respectively.
         */
        private List<_Effect_MovingAnimated> lxDadClouds = new List<_Effect_MovingAnimated>();
        private List<_Effect_MovingAnimated> lxDadClouds_Red = new List<_Effect_MovingAnimated>();

        /*
         * Counter to see what the remaining timer is til spawning a cloud effect.
         */
        private int iCloudSpawnState = 1;

        /*
         * Texture lists to store all textures created for each colour scheme type.
         */
        private List<Texture2D> lxCloudTexturesFar = new List<Texture2D>();
        private List<Texture2D> lxCloudTexturesFar_Red = new List<Texture2D>();
        #endregion

        #region iSkyTransitionTargetTime
        /*
         * A target amount of time for the sky colour transition for time-of-day shifts.
         */
        private int iSkyTransitionTargetTime = 30;
        #endregion

        #region lxCandles
        private List<CandlePrefab> lxCandles = new List<CandlePrefab>();
        #endregion

        #endregion

        #endregion
    }
}
