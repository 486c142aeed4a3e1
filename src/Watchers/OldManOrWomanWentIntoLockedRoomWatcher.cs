/*
 * Runs a scripted exit for an NPC. At tick 60 a chat bubble appears above it if the local player
 * is in twilight mode. From tick 180 on, the NPC plays animation 100 and moves one unit right per
 * tick. Once its X reaches 543, the watcher sets bToBeDestroyed and fades the NPC's render
 * component out.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class OldManOrWomanWentIntoLockedRoomWatcher : Watcher
    {
        public NPC xNPC;
        public int iCounter = 0;

        public OldManOrWomanWentIntoLockedRoomWatcher(NPC xNPC)
        {
            this.xNPC = xNPC;
        }

        public override void Update()
        {
            this.iCounter++;

            // Equality rather than a range means the bubble is added at most once.
            if (this.iCounter == 60 && CAS.LocalPlayer.xEntity.bInTwilightMode)
            {
                Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(this.xNPC.xTransform.v2Pos + new Vector2(0, -8), "PiaPerChatBubble_ThisIsWrong", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
            }
            if (this.iCounter >= (60 * 3))
            {
                this.xNPC.xRenderComponent.SwitchAnimation(100);
                this.xNPC.xTransform.v2Pos.X += 1;

                if (this.xNPC.xTransform.v2Pos.X >= 543)
                {
                    this.bToBeDestroyed = true;
                    Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(this.xNPC.xRenderComponent, 12, 1f, 0f), true);
                }
            }


        }
    }
}
