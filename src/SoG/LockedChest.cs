/*
 * A chest that needs a key. Interacting with the required key in inventory uses up one key and
 * lets the base chest open. Interacting without it starts a short shake in Update, which ends in a
 * chat bubble over the local player. An already opened chest goes straight to the base behaviour,
 * and each call that reaches it records the chest opening in any replay being recorded.
 */
using Microsoft.Xna.Framework;
using Watchers;
namespace SoG
{
    public class LockedChest : BasicChest
    {
		public ItemCodex.ItemTypes enRequiredKey;
		public int iCantOpenShakeCounter;
        public override void Update()
        {
            bool flag = this.iCantOpenShakeCounter > 0;
            if (flag)
            {
                this.iCantOpenShakeCounter++;
                // The offset flips every 4 frames: counts 1 to 3 give -1, counts 4 to 7 give +1,
                // and so on. At count 32 the shake ends, the offset resets and the bubble is added
                // with a 12-frame delay, using Arcane tiles when GameMode is 0 and RogueLike tiles
                // otherwise.
                this.xRenderComponent.v2OffsetRenderPos.X = (this.iCantOpenShakeCounter / 4 % 2 != 0) ? 1 : -1;
                bool flag2 = this.iCantOpenShakeCounter / 4 == 8;
                if (flag2)
                {
                    this.iCantOpenShakeCounter = 0;
                    this.xRenderComponent.v2OffsetRenderPos.X = 0f;
                    bool bTranslate = true;
                    ChatbubbleRendercomponent.ChatTileSet enTiles = (CAS.GameMode == 0) ? ChatbubbleRendercomponent.ChatTileSet.Arcane : ChatbubbleRendercomponent.ChatTileSet.RogueLike;
                    ArbitraryChatBubble arbitraryChatBubble = new ArbitraryChatBubble(Vector2.Zero, "TrunkBubbleNeedKey01", true, 120, -1, false, bTranslate, enTiles, "DialogueSnippets");
                    arbitraryChatBubble.xAttachToThis = CAS.LocalPlayer.xEntity.xTransform;
                    Program.game._EntityMaster_AddWatcher(arbitraryChatBubble, true);
                    arbitraryChatBubble.DelayFor(12);
                }
            }
            base.Update();
        }
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
        }
        public override void InteractedWith(PlayerView xThisView)
        {
            bool flag = !this.bHasBeenOpened;
            if (flag)
            {
                bool flag2 = xThisView.xInventory.GetAmount(this.enRequiredKey) > 0;
                if (flag2)
                {
                    xThisView.xInventory.RemoveItem(this.enRequiredKey, 1);
                    // A non-empty sTag adds a string flag made of the chCas0 prefix and the tag.
                    bool flag3 = this.sTag != "";
                    if (flag3)
                    {
                        Program.game.xGameSessionData.hsActiveStringFlags.Add("chCas0" + this.sTag);
                    }
                }
                else
                {
                    // A press restarts the shake only before count 10; presses from count 10 on
                    // are ignored until the shake ends.
                    bool flag4 = this.iCantOpenShakeCounter < 10;
                    if (flag4)
                    {
                        this.iCantOpenShakeCounter = 1;
                        Program.game.xSoundSystem.PlayCue("door_open", this.xTransform.v2Pos + new Vector2(0f, -80f));
                    }
                    return;
                }
            }
            base.InteractedWith(xThisView);
            bool flag5 = CAS.RecordingReplay != null;
            if (flag5)
            {
                CAS.RecordingReplay.RecordChestOpen(base.enMainDrop);
            }
        }
    }
}
