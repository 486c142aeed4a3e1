/*
 * Holds shared debug state and tools. A static float dictionary keyed by DebugValueKeys gets its
 * defaults from the constructor, is read through GetDebugFloat and is edited by
 * AlterableValueChanger. A static stopwatch only starts and stops when CAS.DebugAssert allows it.
 * Each instance is a sandbox that updates and draws its own enemies and render components into an
 * off-screen target, and can save a run of those frames as PNG files. SetRendertarget must be
 * called before Render, and RenderFrames starts a capture. TestTheBounce formats a reflected
 * direction for testing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Diagnostics;
using SoG.Provider;
using static SoG.RogueLikeMode;

namespace SoG
{
    public class DebugKing
    {

        public static List<PlayerView> lxFakePlayers = new List<PlayerView>();
        public static Dictionary<string, string> dssExtraErrorInfo = new Dictionary<string, string>();
        public static void StartWatch()
        {
            if (CAS.DebugAssert())
            {
                DebugStopwatch.Start();
            }
        }
        /// <summary>
        /// Reads the elapsed time even when the watch was never started, in which case it returns
        /// 0.
        /// </summary>
        public static long GetWatchMilliseconds()
        {
            return DebugStopwatch.ElapsedMilliseconds;
        }
        public static void StopWatch()
        {
            if (CAS.DebugAssert())
            {
                DebugStopwatch.Stop();
            }
        }
        public static Dictionary<string, string> dssArbitraryDebugStrings = new Dictionary<string, string>();

        private static Stopwatch DebugStopwatch = new Stopwatch();
        public RenderTarget2D rt2d;
        public List<Enemy> lxEnemies = new List<Enemy>();
        public List<RenderComponent> lxRenderComponents = new List<RenderComponent>();
        public RogueLikeMode.Floor xTestFloor = new RogueLikeMode.Floor();
        /// <summary>
        /// Starts at -1 so the first Update makes it 0, and 0 % step == 0 means that frame
        /// qualifies for capture.
        /// </summary>
        private int iCounter = -1;
        private int iFramesRendered = 0;
        public int iFramesToRender = 0;
        private int iRenderStep = 0;

        #region debug key most important part
        /// <summary>
        /// Only keys given a value in the constructor can be read. LatestArcadeBadges has no
        /// default, so GetDebugFloat returns 0 for it and posts an error message.
        /// </summary>
        public enum DebugValueKeys
        {
            SpeedUpF9,
            LatestArcadeBadges,
            Eye_ChillBetweenAttacksInWhatWeCallInSwedenTiondelar,
            Eye_DarknessEyesBetweenPatterns_WallPhase,
            Eye_DarknessEyesBetweenPatterns_GroundPhase,
            Eye_HarderWallPhasePatternsAtHPPercentage,
            Eye_JumpOutOfWallAtHPPercentage,
            Eye_ContinuousDarknessEyeSpawnEveryXSeconds,
            Eye_HardPhase_ContinuousDarknessEyeSpawnEveryXSeconds,
            Eye_DarknessEyes_AmountUntilMaxBlind,
            Eye_MaxHPModifierPercent,
            MathPuzzleOverride,
            Top_TaiMingTest,
            Right_TaiMingTest,
            Bottom_TaiMingTest,
            Left_TaiMingTest,
            Top_River,
            Right_River,
            Bottom_River,
            Left_River,
            Top_Exit,
            Right_Exit,
            Bottom_Exit,
            Left_Exit,
            ZhamlaExtraMoveStartup,

        }
        public static Dictionary<DebugValueKeys, float> dsfAlterableDebugFloats = new Dictionary<DebugValueKeys, float>();
        /// <summary>
        /// Writes into the static dictionary, so every new instance resets all listed values to
        /// these defaults and overwrites any edits.
        /// </summary>
        public DebugKing()
        {
            dsfAlterableDebugFloats[DebugValueKeys.MathPuzzleOverride] = -1;
            dsfAlterableDebugFloats[DebugValueKeys.Eye_ChillBetweenAttacksInWhatWeCallInSwedenTiondelar] = 35;
            dsfAlterableDebugFloats[DebugValueKeys.Eye_DarknessEyesBetweenPatterns_WallPhase] = 3;
            dsfAlterableDebugFloats[DebugValueKeys.Eye_DarknessEyesBetweenPatterns_GroundPhase] = 2;
            dsfAlterableDebugFloats[DebugValueKeys.Eye_HarderWallPhasePatternsAtHPPercentage] = 80;
            dsfAlterableDebugFloats[DebugValueKeys.Eye_JumpOutOfWallAtHPPercentage] = 40;
            dsfAlterableDebugFloats[DebugValueKeys.Eye_ContinuousDarknessEyeSpawnEveryXSeconds] = 8;
            dsfAlterableDebugFloats[DebugValueKeys.Eye_HardPhase_ContinuousDarknessEyeSpawnEveryXSeconds] = 8;
            dsfAlterableDebugFloats[DebugValueKeys.Eye_DarknessEyes_AmountUntilMaxBlind] = 9;
            dsfAlterableDebugFloats[DebugValueKeys.Eye_MaxHPModifierPercent] = 100;
            dsfAlterableDebugFloats[DebugValueKeys.SpeedUpF9] = 10;
            dsfAlterableDebugFloats[DebugValueKeys.Top_TaiMingTest] = 1;
            dsfAlterableDebugFloats[DebugValueKeys.Right_TaiMingTest] = 1;
            dsfAlterableDebugFloats[DebugValueKeys.Bottom_TaiMingTest] = 1;
            dsfAlterableDebugFloats[DebugValueKeys.Left_TaiMingTest] = 1;
            dsfAlterableDebugFloats[DebugValueKeys.Top_River] = 0;
            dsfAlterableDebugFloats[DebugValueKeys.Right_River] = 0;
            dsfAlterableDebugFloats[DebugValueKeys.Bottom_River] = 0;
            dsfAlterableDebugFloats[DebugValueKeys.Left_River] = 0;
            dsfAlterableDebugFloats[DebugValueKeys.ZhamlaExtraMoveStartup] = 0;
            dsfAlterableDebugFloats[DebugValueKeys.Top_Exit] = 0;
            dsfAlterableDebugFloats[DebugValueKeys.Right_Exit] = 0;
            dsfAlterableDebugFloats[DebugValueKeys.Bottom_Exit] = 0;
            dsfAlterableDebugFloats[DebugValueKeys.Left_Exit] = 0;
        }
        
        /// <summary>
        /// A missing key does not throw; it posts a chat error and returns 0.
        /// </summary>
        public static float GetDebugFloat(DebugValueKeys enKey)
        {
            if (!dsfAlterableDebugFloats.ContainsKey(enKey))
            {
                CAS.AddChatMessage("Error loading debug value!");
                return 0;
            }
            return dsfAlterableDebugFloats[enKey];
        }
        #endregion

        /// <summary>
        /// Starts a capture of iFramesToRender images, saving one every iRenderStep counter ticks.
        /// The step must be nonzero while a capture is pending, because Render uses it as a
        /// modulus.
        /// </summary>
        public void RenderFrames(int iFramesToRender, int iRenderStep)
        {
            this.iFramesToRender = iFramesToRender;
            this.iRenderStep = iRenderStep;
            this.iFramesRendered = 0;
        }

        /// <summary>
        /// Creates a new target on each call, with no mipmaps and no depth buffer, sized to the
        /// given width and height.
        /// </summary>
        public void SetRendertarget(int iWidth, int iHeight)
        {
            rt2d = new RenderTarget2D(Program.GetTheGame().GraphicsDevice, iWidth, iHeight, false, SurfaceFormat.Color, DepthFormat.None);
        }

        public static void ResetAsAppropriate()
        {
            ResetEnemies();
        }
        /// <summary>
        /// Clears the three codex collections before Init fills them again, so repeated resets do
        /// not duplicate entries.
        /// </summary>
        public static void ResetEnemies()
        {
            EnemyCodex.lxSortedCardEntries.Clear();
            EnemyCodex.lxSortedDescriptions.Clear();
            EnemyCodex.denxDescriptionDict.Clear();
            EnemyCodex.Init();
        }
        /// <summary>
        /// The counter advances here rather than in Render, so capture timing follows update ticks.
        /// Each enemy runs its own Update before its behaviour's OnUpdate.
        /// </summary>
        public void Update()
        {
            iCounter++;
            for (int i = 0; i < lxEnemies.Count; i++)
            {
                lxEnemies[i].Update();
                lxEnemies[i].xBehaviour.OnUpdate();
            }
            foreach (RenderComponent rc in lxRenderComponents)
            {
                rc.Update();
            }
        }
        /// <summary>
        /// With Deferred sorting, sprites draw in call order, so render components appear on top of
        /// enemies. The render target is reset to the back buffer before saving, which frees rt2d
        /// for SaveAsPng.
        /// </summary>
        public void Render(SpriteBatch spriteBatch, GraphicsDevice Device)
        {
            Device.SetRenderTarget(rt2d);
            Device.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            foreach (Enemy e in lxEnemies)
            {
                e.xRenderComponent.Render(spriteBatch);
            }
            foreach (RenderComponent rc in lxRenderComponents)
            {
                rc.Render(spriteBatch);
            }
            spriteBatch.End();
            Device.SetRenderTarget(null);
            
                // With step 3, frames are saved at counter values 0, 3, 6 and so on. The names are
                // "0" followed by the index, giving 00.png, 01.png and later 010.png, in a folder
                // one level above the working directory.
                if (iFramesToRender > 0 && iFramesRendered < iFramesToRender)
                {
                    if (iCounter % iRenderStep == 0)
                    {
                        if (!Directory.Exists("../Slashas"))
                        {
                            Directory.CreateDirectory("../Slashas");
                        }
                        FileStream CocioFilestream = new FileStream("../Slashas/0" + iFramesRendered + ".png", FileMode.Create, FileAccess.Write);
                        rt2d.SaveAsPng(CocioFilestream, rt2d.Width, rt2d.Height);
                        CocioFilestream.Close();
                        iFramesRendered++;
                        // Clearing the request ends the run; RenderFrames resets iFramesRendered
                        // when a later run starts.
                        if (iFramesRendered == iFramesToRender)
                        {
                            iFramesToRender = 0;
                        }
                    }
                }
            
        }

       /// <summary>
       /// Returns a string rather than a vector, and only computes when the summed per-axis
       /// distance is at least 2. For example, (1,0) against (-1,0), or against (0,-1), reaches 2.
       /// </summary>
       public static string TestTheBounce(Vector2 v2TravelDir, Vector2 v2Normal)
        {
            
            if(MathHelper.Distance(v2TravelDir.X, v2Normal.X) + MathHelper.Distance(v2TravelDir.Y, v2Normal.Y) >= 2)
            {
                // r = 2 × normal − reversed travel, which mirrors the reversed travel angle about
                // the normal angle. If the travel exactly opposes the normal, theta is 0 and the
                // result points along the normal.
                float travelRadian = Utility.Vector2ToRadiansReverse(-Vector2.Normalize(v2TravelDir));
                float normalRadian = Utility.Vector2ToRadiansReverse(Vector2.Normalize(v2Normal));
                float theta = travelRadian - normalRadian;
                float r = normalRadian - theta;
                Vector2 v2Maw = Utility.RadiansToVector2(r);
                return "(" + v2Maw.X + ", " + v2Maw.Y + ")";
            }
            return "no deal!";
           
        }
    }
}
