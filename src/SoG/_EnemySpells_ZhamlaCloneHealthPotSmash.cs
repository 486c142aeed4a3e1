/*
 * Runs a timed sequence in which the spell sweeps in beside a target player, shoves it with a
 * decaying slide, and then turns every equipped health potion of that player into the disabled
 * health type. Update drives everything from two fields: iState picks the phase (0 wait, 1 sweep,
 * slide and swap, 2 aftermath) and iCounter counts frames within it, being reset to 0 on each
 * phase change. ClientUpdate just calls Update, so clients replay the same frame timeline locally.
 * The whole run lasts 40 + 72 + 30 = 142 frames before bToBeDestroyed is set, and
 * OnAnimationCallback adds a break effect when the spell's own animation signals it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_ZhamlaCloneHealthPotSmash : ISpellInstance
    {
        #region Variables

        /// <summary>
        /// Phase selector read by Update: 0 waits, 1 runs the sweep, slide and potion swap, 2
        /// releases the target and ends the spell.
        /// </summary>
        private int iState;
        /// <summary>
        /// Frames spent in the current phase; it is incremented before any check, so the first
        /// frame of a phase sees 1, not 0.
        /// </summary>
        private int iCounter;

        /// <summary>
        /// Created at the end of phase 0 and moved by phase 1, which reads it without a null check,
        /// so phase 0 has to run before phase 1.
        /// </summary>
        private SortedAnimated xPotionStealStartEffect;

        /// <summary>
        /// Per-frame slide offset, set to (-10, 0) on frame 7 of phase 1 and shrunk by 10% on each
        /// later frame.
        /// </summary>
        private Vector2 v2RandMoveDir;

        /// <summary>
        /// Has to be assigned before phase 1 begins; Init leaves it untouched and Update
        /// dereferences it directly.
        /// </summary>
        public PlayerView xTarget;
        /// <summary>
        /// Its Left edge plus 10 is the lowest X the spell may reach while sliding.
        /// </summary>
        public Rectangle recHomeRectangle;

        #endregion

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        public override void ClientUpdate()
        {
            Update();
        }
        public override void Update()
        {
            if (bToBeDestroyed)
                return;
            iCounter++;
            if (iState == 0)
            {
                if (iCounter == 20 * 2)
                {
                    // Placed at (-100, -100) until phase 1 moves it beside the target on its first
                    // frame; the virtual height of 10 is set right after creation.
                    SortedAnimated s = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(-100, -100), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Zhamla/PotionBreak/Down"), new Vector2(34, 79), 4, 2, 63, 88, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault)));
                    s.xRenderComponent.fVirtualHeight = 10;
                    xPotionStealStartEffect = s;
                    iState = 1;
                    iCounter = 0;
                }
            }
            else
                if (iState == 1)
                {
                    SortedAnimated s = xPotionStealStartEffect;
                    float fLocalHomeEndX = recHomeRectangle.Left + 10;

                    // Frames 1 to 7 step the effect left by 10 per frame relative to the target
                    // (frame 1 gives 60 - 10 = 50, frame 7 gives -10), trailing five smoke puffs 2
                    // units apart with up to 3 units of random jitter.
                    if (iCounter <= 7)
                    {
                        s.xTransform.v2Pos = xTarget.xEntity.xTransform.v2Pos + new Vector2(60 - iCounter * 10, 0);
                        for (int i = 0; i < 5; i++)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(s.xTransform.v2Pos + new Vector2(2 * i, 0) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(CAS.RandomInVisual.NextDouble()) * 3, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.BelowSorted));
                        }

                        if (iCounter == 7)
                        {
                            // On the last approach frame the spell snaps onto the effect's
                            // position and gets its leftward push, clamped so it never starts left
                            // of the home limit.
                            xTransform.SetBoth(s.xTransform.v2Pos);
                            xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                            v2RandMoveDir = new Vector2(-10, 0);
                            if (xTransform.v2Pos.X < fLocalHomeEndX)
                            {
                                xTransform.v2Pos.X = fLocalHomeEndX;
                            }

                            // The target switches to animation 5021, and an exclamation emote
                            // shares the target's transform so it follows the target at offset
                            // (18, -34).
                            xTarget.xEntity.xRenderComponent.SwitchAnimation(5021, Animation.CancelOptions.IgnoreIfPlaying);

                            var se = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.AboveSorted));
                            se.xRenderComponent.xTransform = xTarget.xEntity.xTransform;
                            se.xRenderComponent.v2OffsetRenderPos = new Vector2(18, -34);
                        }
                    }
                    else
                        if (iCounter <= 26)
                        {
                            // Frames 8 to 26: the push decays geometrically (9, 8.1, 7.29 and so
                            // on), so over these 19 frames the spell travels about 78 units left
                            // unless the limit stops it.
                            v2RandMoveDir *= 0.9f;
                            xTransform.v2Pos += v2RandMoveDir;
                            // When the slide would cross the home limit, the spell is held there
                            // and the target moves right by half the overshoot; an overshoot of 6
                            // shoves the target 3 units. Smoke then appears at the target.
                            if (xTransform.v2Pos.X < fLocalHomeEndX)
                            {
                                float fOver = fLocalHomeEndX - xTransform.v2Pos.X;
                                xTransform.v2Pos.X = fLocalHomeEndX;
                                xTarget.xEntity.xTransform.v2Pos.X += fOver * 0.5f;
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(xTarget.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(CAS.RandomInVisual.NextDouble()) * 3, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.BelowSorted));
                            }
                            else
                                if (iCounter <= 18)
                                {
                                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(CAS.RandomInVisual.NextDouble()) * 3, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.BelowSorted));

                                }
                        }
                        else
                            if (iCounter == 30)
                            {
                                // Frame 30 switches the spell to its animation 2; nothing else
                                // happens until frame 72.
                                xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            else
                                if (iCounter == 72)
                                {
                                    // Frame 72 performs the swap: a session string flag is added,
                                    // and each equipped potion of the health type is changed to
                                    // the disabled health type while other potion types are left
                                    // as they are. Phase 2 then starts from counter 0.
                                    xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                                    Program.game.xGameSessionData.hsActiveStringFlags.Add("CheckForNoPot");
                                    for (int i = 0; i < xTarget.xInventory.lxEquippedPotions.Count; i++)
                                    {
                                        if (xTarget.xInventory.lxEquippedPotions[i].enType == ItemCodex.ItemTypes._PotionType_Health)
                                        {
                                            xTarget.xInventory.lxEquippedPotions[i].ChangePotionType(ItemCodex.ItemTypes._PotionType_HealthDISABLED);
                                        }
                                    }
                                    iState = 2;
                                    iCounter = 0;
                                }
                }
                    else
                        if (iState == 2)
                        {
                            if (iCounter == 10)
                            {
                                // Ten frames into phase 2, only a machine whose local player is
                                // the target shows the chat bubble, attached to the target's
                                // transform and then delayed with DelayFor(30). The target's
                                // animation switch runs on every machine.
                                if (xTarget == CAS.LocalPlayer)
                                {
                                    Watchers.ArbitraryChatBubble xWatcher;
                                    const int DURATION = 140;
                                    bool bPlayTextSound = true;
                                    ChatbubbleRendercomponent.ChatTileSet enChatTileEmblem = ChatbubbleRendercomponent.ChatTileSet.Bag;
                                    xWatcher = new Watchers.ArbitraryChatBubble(new Vector2(8, -8), "FinalTower_HealthPotionStolen01", true, 120, DURATION, false, bPlayTextSound, enChatTileEmblem, "DialogueSnippets");
                                    xWatcher.xAttachToThis = xTarget.xEntity.xTransform;
                                    Program.game._EntityMaster_AddWatcher(xWatcher, true);
                                    xWatcher.DelayFor(30);
                                }
                                xTarget.xEntity.xRenderComponent.SwitchAnimation(5022, Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            else
                                if (iCounter == 30)
                                {
                                    // Frame 30 hands control back: the target leaves its locked
                                    // state, gets post-hit invincibility of 50 and blinking of 4,
                                    // and a cloud effect marks the spell's spot. The spell then
                                    // flags itself, so the next Update returns at once.
                                    xTarget.xEntity.ExitLockedState();
                                    xTarget.xEntity.iPostHitInvincibility = 50;
                                    xTarget.xEntity.xRenderComponent.iBlinking = 4;
                                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv4));

                                    bToBeDestroyed = true;
                                }
                        }
        }
        public override void UpdatePosition()
        {
            // Position pushing runs only when this machine's role is Client; other roles skip it.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;
            xTransform.DoPush(1);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // A hit that carries stats sets bDidHitMonster; a hit with null stats changes nothing.
            if (xBaseStats != null)
                bDidHitMonster = true;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Only an animation event whose first value is 24 reacts here, spawning a clamped
            // break effect at the spell's current position.
            if (xIns.xEvent.afAlterableValues[0] == 24)
            {
                Animation xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Zhamla/PotionBreak/Effect"), new Vector2(46, 25), 4, 13, 89, 58, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                SortedAnimated s = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, xAnim));
                s.xRenderComponent.fVirtualHeight = 2;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
