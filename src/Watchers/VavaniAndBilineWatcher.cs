/*
 * Plays a scripted scene in which one NPC walks to a fixed point and a second NPC fades in and
 * walks down to meet it, after which play is handed back. Each Update advances a counter that
 * times chat bubbles, Biline's appearance and its two-speed descent. Finish runs once, either when
 * Biline arrives or at update 600 as a fallback, and it re-enables zoning, completes the first
 * active quest and makes Vavani interactable. Both NPCs' server positions are overwritten with
 * their local positions on every update.
 */
namespace Watchers
{
    using Microsoft.Xna.Framework;
    using SoG;

    public class VavaniAndBilineWatcher : Watcher
    {
        public NPC xVavani;
        public NPC xBiline;

        public int iCounter = 0;

        public VavaniAndBilineWatcher(NPC xVavani, NPC xBiline)
        {
            this.xVavani = xVavani;
            this.xBiline = xBiline;
        }

        public void Finish()
        {
            // Guarding on bToBeDestroyed makes Finish run its effects only once, even though both
            // arrival and the timeout call it.
            if (!this.bToBeDestroyed)
            {
                Program.game.xLevelMaster.xZoningHelper.bDisallowZoning = false;
                this.bToBeDestroyed = true;

                // Only the first active quest is completed, and only when at least one is active.
                if (CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Count > 0)
                    CAS.LocalPlayer.xJournalInfo.xQuestLog.InstaFinishQuest(CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[0]);

                this.xVavani.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

                this.xVavani.bIsInteractable = true;
                (this.xVavani.colInteractCollider as SphereCollider).fRadius = 24;
                // After the scene Vavani answers through a 24-radius interaction sphere without
                // turning to the player.
                this.xVavani.bLookAtPlayerAtInteraction = false;
            }
        }
        
        public override void Update()
        {
            this.iCounter++;

            // Fallback end of the scene; with the motion below Biline normally arrives well before
            // this.
            int iMaxCounter = 600;
            Vector2 v2ToPoint = new Vector2(320, 180);

            Vector2 v2BilineTarget = new Vector2(320,165);

            if (this.xVavani.xTransform.v2Pos != v2ToPoint)
            {
                // Moving 2% of the remaining gap each update eases Vavani in: a 100-unit gap
                // becomes 98, then 96.04, and so on.
                this.xVavani.xTransform.v2Pos = Vector2.Lerp(this.xVavani.xTransform.v2Pos, v2ToPoint, 0.02f);

                // Within 8 units Vavani already shows animation 0; farther out the animation faces
                // along the remaining direction.
                if (Vector2.Distance(this.xVavani.xTransform.v2Pos, v2ToPoint) < 8f)
                {
                    this.xVavani.xRenderComponent.SwitchAnimation(0);
                }
                else
                {
                    this.xVavani.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(v2ToPoint - this.xVavani.xTransform.v2Pos)));
                }
                // Snapping at under 1 unit stops the lerp, which would otherwise keep shrinking
                // the gap without ever reaching exactly zero.
                if (Vector2.Distance(this.xVavani.xTransform.v2Pos, v2ToPoint) < 1f)
                {
                    this.xVavani.xTransform.v2Pos = v2ToPoint;
                    this.xVavani.xRenderComponent.SwitchAnimation(0);
                }
            }

            if (this.iCounter == 40)
            {
                ArbitraryChatBubble cb = new ArbitraryChatBubble(Vector2.Zero,"VavaniBubbleFoundBiline01",true,120);
                cb.xAttachToThis = this.xVavani.xTransform;
                Program.game._EntityMaster_AddWatcher(cb, true);
            }

            int iCounterOffset = 280;

            // At update 280 Biline is placed at (320, 90), 75 units above its target, and fades in
            // over 10 steps.
            if (this.iCounter == iCounterOffset)
            {
                this.xBiline.xTransform.v2Pos = new Vector2(320, 90);
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(this.xBiline.xRenderComponent, 10, 1f, 0f), true);
            }
            if (this.iCounter == iCounterOffset + 40)
            {
                ArbitraryChatBubble cb = new ArbitraryChatBubble(Vector2.Zero, "VavaniBubbleFoundBiline02", true, 120);
                cb.xAttachToThis = this.xBiline.xTransform;
                Program.game._EntityMaster_AddWatcher(cb, true);
            }

            if (this.iCounter >= iCounterOffset)
            {
                // Biline pauses on updates 340 to 380 inclusive and moves at all other times from
                // update 280 on.
                if ((this.iCounter < iCounterOffset + 60) || (this.iCounter > iCounterOffset + 100))
                {
                    if (this.xBiline.xTransform.v2Pos != v2BilineTarget)
                    {
                        // Updates 280 to 339 move 0.5 per update, for 30 units, reaching Y 120.
                        this.xBiline.xTransform.v2Pos.Y += 0.5f;

                        // Every moving update after 360 falls after the pause, so from update 381
                        // the speed is 1.0 and Y reaches 165 at update 425.
                        if (this.iCounter > iCounterOffset + 80)
                        {
                            this.xBiline.xTransform.v2Pos.Y += 0.5f;
                        }

                        this.xBiline.xRenderComponent.SwitchAnimation(2);

                        // Y moves in exact steps of 0.5 or 1 while X already matches, so the
                        // distance reaches 0 and the snap-and-finish triggers on arrival.
                        if (Vector2.Distance(this.xBiline.xTransform.v2Pos, v2BilineTarget) < 1f)
                        {
                            this.xBiline.xTransform.v2Pos = v2BilineTarget;
                            this.Finish();
                        }
                    }
                }
            }
            // Server positions mirror the scripted local positions so the moves made here are also
            // reflected there.
            this.xBiline.xTransform.v2ServerPos = this.xBiline.xTransform.v2Pos;
            this.xVavani.xTransform.v2ServerPos = this.xVavani.xTransform.v2Pos;

            if (this.iCounter == iMaxCounter)
            {
                this.Finish();
            }
        }
    }
}
