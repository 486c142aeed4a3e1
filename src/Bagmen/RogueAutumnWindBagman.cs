/*
 * Blows gusts of wind across the room that push players and alternate direction. Instruction 0
 * starts the first gust with wind state 1. Each gust spawns leaf particles from a screen edge
 * every frame and, after 40 frames, nudges players each frame. When a gust has run iOscillateEvery
 * frames it stops, and iTimeBetweenEach frames later the next one starts with state (previous + 2)
 * % 4, so the wind alternates between states 1 and 3. Nothing runs during cutscenes unless
 * bUpdateInCutscene is set, nor once the current room is completed.
 */
using System.Xml.Linq;
using SoG;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG.Modding;

namespace Bagmen
{
    public class RogueAutumnWindBagman : Bagman
    {
        /// <summary>
        /// These are the gust length in frames, the pause between gusts in frames, and the push
        /// distance per frame.
        /// </summary>
        public int iOscillateEvery=240;
        public int iTimeBetweenEach=60;
        public float fBlowSpeed=1f;

        private int iWindState = 0;
        private int iWindCounter = 0;
        private int iState = 0;
        private int iCounter = 0;
        public override void OnAdd()
        {
        }
        public bool bUpdateInCutscene = false;
        public override void Update()
        {
            if(!bUpdateInCutscene && Program.game.xCutsceneMaster.bInCutscene)
                return;
            if (CAS.CurrentRoom.bCompleted)
                return;
            iCounter++;
            if (iWindState != 0)
            {
                iWindCounter++;
                Vector2 v2Start;
                // Leaves start just outside the camera view, at a random point along one edge: the
                // left edge for state 1, the top edge for state 2, and the right edge otherwise.
                if (iWindState == 1)
                    v2Start = new Vector2(Program.game.xCamera.v2TopLeft.X - 20, CAS.RandomInVisual.Next(360) + Program.game.xCamera.v2TopLeft.Y);
                else if (iWindState == 2)
                    v2Start = new Vector2(Program.game.xCamera.v2TopLeft.X + CAS.RandomInVisual.Next(640), Program.game.xCamera.v2TopLeft.Y - 20);
                else
                    v2Start = new Vector2(Program.game.xCamera.v2TopLeft.X + 660, CAS.RandomInVisual.Next(360) + Program.game.xCamera.v2TopLeft.Y);
                // Leaf colour cycles yellow, red, orange with the frame count; every leaf moves at
                // ten times the direction vector and lives 300 frames.
                if (iWindCounter % 3 == 0)
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Start, SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafYellow, Utility.AnimationDirectionToVector2(iWindState) * 10.0f, 300));
                if (iWindCounter % 3 == 1)
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Start, SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafRed, Utility.AnimationDirectionToVector2(iWindState) * 10.0f, 300));
                if (iWindCounter % 3 == 2)
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Start, SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafOrange, Utility.AnimationDirectionToVector2(iWindState) * 10.0f, 300));

                Vector2 v2Dir = Utility.AnimationDirectionToVector2(iWindState);

                // The first 40 frames of a gust only show leaves; pushing starts after that.
                if (iWindCounter >= 40)
                    foreach (PlayerView player in Program.game.dixPlayers.Values)
                    {
                        // Players whose current animation lies in the heavy-hit end range are not
                        // pushed.
                        if(!Utility.IsWithinRange(player.xEntity.xRenderComponent.iActiveAnimation, (ushort)Animations._Heavy_Hit_Right_End, (ushort)Animations._Heavy_Hit_Up_End))
                            player.xEntity.xTransform.v2Pos += v2Dir * fBlowSpeed;
                    }

                if (iWindCounter >= iOscillateEvery)
                {
                    iWindCounter = 0;
                    // The finished gust's direction is kept in iState, and iCounter restarts so
                    // the pause is measured from this point.
                    iState = iWindState;
                    iWindState = 0;
                    iCounter = 0;
                }
            }
            if (iState != 0)
                if (iCounter == iTimeBetweenEach)
                {
                    // State 1 becomes 3 and 3 becomes 1. With the defaults, a gust that ends on
                    // its 240th frame is followed by the reverse gust 60 frames later.
                    iWindState = (iState + 2) % 4;
                    iWindCounter = 0;
                    iState = 0;
                }
        }
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                iWindState = 1;
        }
    }
}
