/*
 * Cutscene step that hands a prepared chat bubble watcher to the entity master. If a named NPC is
 * requested and present in the level, the bubble is first pinned to that NPC's transform.
 */
using Microsoft.Xna.Framework;
using SoG;
using Watchers;

namespace CutsceneEvents
{
    public class CreateChatBubble : CutsceneEvent
    {
        private ArbitraryChatBubble xWatcher;
        private NPCCodex.NPCTypes enAttachTo = NPCCodex.NPCTypes.NULL;

        /// <summary>
        /// This just adds the chat bubble to the master's list.
        /// </summary>
        public CreateChatBubble(ArbitraryChatBubble xChatBubbleWatcher, NPCCodex.NPCTypes enAttachTo = NPCCodex.NPCTypes.NULL)
        {
            xWatcher = xChatBubbleWatcher;
            this.enAttachTo = enAttachTo;
        }

        public override void OnEnter()
        {
            // With the default NULL, or when that NPC is not in the level, the watcher keeps
            // whatever attachment it already had.
            if (enAttachTo != NPCCodex.NPCTypes.NULL && CAS.GetNamedEntity(enAttachTo) != null)
            {
                xWatcher.xAttachToThis = CAS.GetNamedEntity(enAttachTo).xTransform;
            }
            Program.game._EntityMaster_AddWatcher(xWatcher, true);
        }
    }
}
