using Microsoft.Xna.Framework;

namespace SoG
{
    public class WorldActor : IEntity
    {
        #region Fields
        
        public BaseStats xBaseStats;

        public CollisionComponent xCollisionComponent = new CollisionComponent();

        // Decoy positions are the fauxed positions of a WorldActor that monsters believe to be its position instead of its real position.
        Vector2 v2DecoyPosition = Vector2.Zero;
        uint iDecoyPositionSetAt;
        #endregion
        #region Functions
        public void SetDecoyPosition(Vector2 v2Pos)
        {
            v2DecoyPosition = v2Pos;
            // The timestamp starts the reaction window measured by GetBelievedPosition.
            iDecoyPositionSetAt = Program.game.xStateMaster.iInGameFrameUpdates;
        }
        public Vector2 GetBelievedPosition(float fReactionTimeInSeconds = 0.4f)
        {
            // Assumes 60 updates per second. For example, the 0.4 second default gives 24 ticks.
            int iReactionTimeInTicks = (int)(fReactionTimeInSeconds * 60.0f);
            uint iCurrentTime = Program.game.xStateMaster.iInGameFrameUpdates;
            // A decoy at exactly (0,0) counts as no decoy. The decoy is believed only while fewer
            // than the reaction ticks have passed since it was set.
            if (iDecoyPositionSetAt + iReactionTimeInTicks > iCurrentTime && v2DecoyPosition != Vector2.Zero) return v2DecoyPosition;
            return xTransform.v2Pos;
        }
        #endregion
    }
}
