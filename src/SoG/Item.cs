using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// An item lying in the world (drops, coins, orbs). It flies in an arc along v2TravelDir when
    /// spawned, lands, and can then be picked up; with xForcedGravityToPlayer set it is pulled to
    /// that player.
    /// </summary>
    public class Item : IEntity
    {
        public enum ItemInstanceType
        {
            Interactable,
            Coin,
            Orb,
        }

        public static ushort iIDPool;

        /// <summary>Frames an item spends in the air after it is spawned.</summary>
        public const int iFlightFrames = 30;

        public ushort iID;
        public ItemCodex.ItemTypes enType;
        public ItemInstanceType enInstanceType = ItemInstanceType.Interactable;
        public string sFullName = "";

        public ItemRenderComponent xRenderComponent;
        public AnimatedRenderComponent xAnimatedRenderComponent;
        public StaticRenderComponent xShadowComponent;
        public CollisionComponent xCollisionComponent = new CollisionComponent();
        public IEffect xRareEffectBack;
        public IEffect xRareEffectFront;
        public IEffect xRareEffectGround;

        public Vector2 v2TravelDir;
        public float fTargetYOffset;
        public float fRotationSpeed;
        public int iFrameCount;

        public bool bTakeAble;
        public bool bGiveToServer;
        public bool bItemWasDropped;
        public bool bReducedPickupRange;
        public bool bMakeCoinSound;
        public int iDenyGravity;
        public int iDenyPickup;
        public PlayerView xForcedGravityToPlayer;
        public List<PlayerView> lxCantPickUp = new List<PlayerView>();
        public int iClearCantPickUpListIn;

        public Item()
        {
            this.enEntityType = EntityType.Item;
            this.xRenderComponent = new ItemRenderComponent(this.xTransform);
        }

        /// <summary>Advances the flight arc, the timers and the pull towards a forced player by one frame.</summary>
        public void UpdatePosition()
        {
            if (iDenyPickup > 0)
                iDenyPickup--;
            if (iClearCantPickUpListIn > 0 && --iClearCantPickUpListIn == 0)
                lxCantPickUp.Clear();
            if (iDenyGravity > 0)
                iDenyGravity--;

            if (iFrameCount < iFlightFrames)
            {
                iFrameCount++;
                xTransform.v2Pos += v2TravelDir;
                float fProgress = iFrameCount / (float)iFlightFrames;
                float fLift = 4f * fTargetYOffset * fProgress * (1f - fProgress);
                xRenderComponent.v2OffsetRenderPos.Y = -fLift;
                xRenderComponent.fRotation += fRotationSpeed;
                if (iFrameCount == iFlightFrames)
                {
                    xRenderComponent.v2OffsetRenderPos.Y = 0f;
                    xRenderComponent.fRotation = 0f;
                    v2TravelDir = Vector2.Zero;
                    bTakeAble = true;
                    // An orb gets no ghost collider when added (_EntityMaster_AddItem): a touch takes it once it has landed.
                    if (enInstanceType == ItemInstanceType.Orb)
                        Program.game.xCollisionMaster.RegisterGhostCollider(xCollisionComponent.xMovementCollider);
                }
            }
            else if (xForcedGravityToPlayer != null && iDenyGravity == 0 && xForcedGravityToPlayer.xEntity != null)
            {
                Vector2 v2Diff = xForcedGravityToPlayer.xEntity.xTransform.v2Pos - xTransform.v2Pos;
                float fDist = v2Diff.Length();
                if (fDist > 0f)
                    xTransform.v2Pos += v2Diff / fDist * System.Math.Min(fDist, 6f);
            }

            if (xAnimatedRenderComponent != null)
                xAnimatedRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;
        }

        /// <summary>
        /// A movement collider touches this item's ghost collider. A player takes a landed item
        /// that no pickup block holds back: the host or an offline game hands out shared loot,
        /// while local loot is taken by the local player only. The item is then gone.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            PlayerEntity xPlayer = xCollisionData.xOtherEntity as PlayerEntity;
            if (xPlayer == null || !bTakeAble || iDenyPickup > 0 || lxCantPickUp.Contains(xPlayer.Owner))
                return;
            Game1 xGame = Program.game;
            if (EntityMaster.UseLocalLoot ? xPlayer.Owner != xGame.xLocalPlayer : CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            bTakeAble = false;
            xGame._Item_PickUp(enType, xPlayer.Owner);
            xGame._EntityMaster_DestroyLoot(iID);
        }
    }
}
