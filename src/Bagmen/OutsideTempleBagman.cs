/*
 * Keeps a teleport plate and reacts to numbered instructions: lighting the plate, starting a black
 * fade, and quitting the session with the Evergrind save point chosen.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class OutsideTempleBagman : Bagman
    {
        /// <summary>
        /// 0 until instruction 3 sets it to 1; nothing here sets it back, so after that instruction
        /// 4 no longer relights the plate.
        /// </summary>
        private int iPart = 0;
        public TeleportPlate xPlate;

        public OutsideTempleBagman(TeleportPlate xPlate)
        {
            this.xPlate = xPlate;
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            switch (byInstructionID)
            {
                case 0:
                { // Activate plate on quest completion
                    xPlate.xRenderComponent.fAlpha = 1.0f;
                    xPlate.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    break;
                }
                case 1:
                { // Start transfer effect
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.TotalBlackFade, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    break;
                }
                case 2:
                { // Move to Evergrind
                    // The save point is chosen before the session quits, so it is in place when
                    // _State_QuitSession runs.
                    Program.game.xGameSessionData.enSavePoint = SavePoint.SavePointID.EvergrindCity;
                    Program.game._State_QuitSession();
                    break;
                }
                case 3:
                { // Progress animation (anything other than 0, which is just bland old opening)
                    iPart = 1;
                    break;
                }
                case 4:
                { // Re-lit plate for part 0
                    if (iPart == 0)
                    {
                        xPlate.xRenderComponent.fAlpha = 1.0f; // This can happen offside.
                    }
                    break;
                }
            }
        }
    }
}
