/*
 * Tracks whether an NPC's crate still exists and switches the NPC into a dejected state once the
 * crate is gone. When an animation callback's first value is 0, the NPC plays animation 111 while
 * the crate is alive; otherwise it plays 120 with a dots emote, sets bDepressed and adds the
 * session flag "ptac". Network instance info writes the flag and, only when the NPC is not
 * depressed, the crate ID. Reading consumes the same fields in the same order, so the two methods
 * must change together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;

using SoG;
using SoundSystem = SoG.SoundSystem; // what.

namespace Behaviours
{
    ///**************************************************************************///
    /// NPC_TaiMing_Penta : ...all that remains...
    ///
    /////
    ///
    /// TAIMINGPENTAIDLE
    /// 
    /// _TaimingNPC_A1 = idle            a1
    /// _TaimingNPC_A2 = idle candle     a2
    /// _TaimingNPC_B1 = talk            a3
    /// _TaimingNPC_C1 = death           a4
    /// 
    ///**************************************************************************///
    public class NPC_TaiMing_Penta : EnemyBehaviour
    {
        public DynamicEnvironment xCrate;
        public bool bDepressed = false;

        public NPC_TaiMing_Penta(Enemy xEnemy, DynamicEnvironment xCrate)
        {
            this.xOwner = xEnemy;
            this.xCrate = xCrate;

            // Turns off server syncing of animation and position for this enemy, so its animation
            // switches come from local callbacks.
            xEnemy.bSyncAnimationWithServer = false;
            xEnemy.bSyncNetworkPosition = false;
        }

        public override void WriteNetworkInstanceInfo(OutMessage om)
        {
            om.Write(bDepressed);
            if (!bDepressed)
            {
                om.Write(xCrate.iID);
            }
        }

        public override void ReadNetworkInstanceInfo(InMessage msg)
        {
            bDepressed = msg.ReadBoolean();
            if (!bDepressed)
            {
                // Rebuilds the crate on this side with the ID read from the message, at a fixed
                // position, so later checks of xCrate have an object to inspect.
                xCrate = Program.game._EntityMaster_AddDynamicEnvironment(
                    msg.ReadUInt16(),
                    DynamicEnvironmentCodex.ObjectTypes._Misc_CrateOne,
                    new Vector2(12768, 10314),
                    0f, 1);
            }
            else
            {
                // An NPC that was already depressed gets the same session flag that the callback
                // path adds.
                Program.game.xGameSessionData.hsActiveStringFlags.Add("ptac");
            }
        }

        public override void OnClientUpdate()
        {
            OnUpdate();
        }

        public override void OnUpdate()
        {
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                // A crate that is flagged bToBeDestroyed already counts as gone.
                if (xCrate != null && !xCrate.bToBeDestroyed)
                {
                    xOwner.xRenderComponent.SwitchAnimation(111);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(120);
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        xOwner.xTransform.v2Pos + new Vector2(17, -23),
                        SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots,
                        RenderMaster.SubRenderLayer.AboveSorted,
                        Level.WorldRegion.NotLoaded)
                        );
                    bDepressed = true;
                    Program.game.xGameSessionData.hsActiveStringFlags.Add("ptac");
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
        }
    }
}
