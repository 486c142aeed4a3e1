/*
 * Makes one named NPC keep facing another. Every update it picks the directional animation closest
 * to the vector between them.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace CutsceneEvents
{
    public class LookAtOtherEntity : CutsceneEvent
    {
        public ushort iAnimQuadStart; //this is where in the entity's animation the directions start
        public TransformComponent xSourceTransform;
        public TransformComponent xTargetTransform;
        public NPCCodex.NPCTypes enToTrack, enDoingTheTracking;

        public IEntity xEntity;

        public LookAtOtherEntity(NPCCodex.NPCTypes enToTrack, NPCCodex.NPCTypes enDoingTheTracking, ushort iAnimQuadStart)
        {
            this.enToTrack = enToTrack;
            this.enDoingTheTracking = enDoingTheTracking;
            this.iAnimQuadStart = iAnimQuadStart;
        }

        public override void OnEnter()
        {
            // If either NPC is missing from the level the step ends at once, and Update then does
            // nothing.
            if (!Program.game.xLevelMaster.denxNamedEntities.ContainsKey(enToTrack) || !Program.game.xLevelMaster.denxNamedEntities.ContainsKey(enDoingTheTracking))
            { bToBeDestroyed = true; return; }

            xEntity = Program.game.xLevelMaster.denxNamedEntities[enDoingTheTracking];
            xSourceTransform = Program.game.xLevelMaster.denxNamedEntities[enDoingTheTracking].xTransform;
            xTargetTransform = Program.game.xLevelMaster.denxNamedEntities[enToTrack].xTransform;
        }

        public override void Update()
        {
            if (bToBeDestroyed) { return; }

            // Recomputed on each update, so the facing follows both entities as they move.
            Vector2 s = Utility.Normalize(xTargetTransform.v2Pos - xSourceTransform.v2Pos);
            byte byDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(s);

            // The direction index is an offset from iAnimQuadStart: with a start of 10 and a
            // direction of 2, animation 12 is played.
            Program.game._Entity_SwitchAnimationInUnknown((ushort)(iAnimQuadStart + byDirection), xEntity);
        }
    }
}
