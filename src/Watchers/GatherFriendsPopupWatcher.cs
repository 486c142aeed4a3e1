/*
 * Shows a GUI popup with how many players stand in a gather area, but only while some player is
 * near its display hitbox. Each Update checks the display hitbox first, then counts players in the
 * gather area and passes the count to the render component. That component is registered in the
 * constructors and unregistered in OnRemove.
 */
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class GatherFriendsPopupWatcher : Watcher
    {
        public SoG.GatherFriendsRendercomponent xRC;

        public SoG.Collider colDisplayHitbox;
        public SoG.Collider colGatherAreaHitbox;

        public int iGatherCount;
        public bool bActive = true;

        public GatherFriendsPopupWatcher(Vector2 v2PopupPosition, SoG.Collider colTriggerCollider)
        {
            this.xRC = new SoG.GatherFriendsRendercomponent();
            this.xRC.xTransform = new SoG.TransformComponent(v2PopupPosition);
            SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent(this.xRC);

            this.colDisplayHitbox = colTriggerCollider;
            // With one collider, the same area both shows the popup and is the area where players
            // are counted.
            this.colGatherAreaHitbox = colTriggerCollider;
        }

        public GatherFriendsPopupWatcher(Vector2 v2PopupPosition, SoG.Collider colTriggerCollider,SoG.Collider colSecondaryHitbox)
        {
            this.xRC = new SoG.GatherFriendsRendercomponent();
            this.xRC.xTransform = new SoG.TransformComponent(v2PopupPosition);
            SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent(this.xRC);

            // The secondary collider decides when the popup shows; the trigger collider is the
            // area where players are counted.
            this.colDisplayHitbox = colSecondaryHitbox;
            this.colGatherAreaHitbox = colTriggerCollider;
        }

        public override void OnRemove()
        {
            this.xRC.Unregister();
        }

        public override void Update()
        {
            SoG.Game1 game = SoG.Program.game;

            bool bSomethingIsNear = false;

            foreach (SoG.PlayerView view in game.dixPlayers.Values)
            {
                // Dead or locked players cannot make the popup appear.
                if (view.xViewStats.bIsDead || view.xEntity.bInLockedState)
                {
                    continue;
                }
                bool bIsIn = SoG.Program.GetTheGame().xCollisionMaster.TryCollision(
                    this.colDisplayHitbox, view.xEntity.xCollisionComponent.xMovementCollider);

                if (bIsIn)
                {
                    bSomethingIsNear = true;
                }
            }


            if (bSomethingIsNear)
            {
                this.iGatherCount = 0;
                foreach (SoG.PlayerView view in game.dixPlayers.Values)
                {
                    // The count skips dead players and players not yet initialized to the server.
                    // Unlike the first pass, it does include locked players.
                    if (view.xViewStats.bIsDead || !view.bInitializedToServer)
                    {
                        continue;
                    }
                    bool bIsIn = SoG.Program.GetTheGame().xCollisionMaster.TryCollision(
                        this.colGatherAreaHitbox, view.xEntity.xCollisionComponent.xMovementCollider);

                    if (bIsIn)
                    {
                        this.iGatherCount++;
                    }
                }
            }
            else
            {
                // With nobody near, the popup shows zero even if players stand in the gather area.
                this.iGatherCount = 0;
            }

            this.xRC.iNumberOfGuys = this.iGatherCount;

            this.xRC.Update();
        }
    }
}
