/*
 * Runs a catch-the-circle minigame for one badge: while enemies remain and the room is not
 * completed, a circle appears every iPer frames at a spot the local player can reach, and the
 * player must step inside before its countdown ends. OnAdd must run first, because it sets the
 * timing, palette and circle texture. Update places circles, counts down iThingyCounter and, when
 * a circle resolves, calls the static OnSuccess or OnFailure. Those apply the badge's effect and,
 * on a network client, report the outcome. SpawnCircleAt resets the per-circle state that Update
 * reads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    public class BadgeSpawnCirclesThatBuff : Watcher
    {
        /// <summary>
        /// Frames between circle spawns; a spawn fires when iCounter % iPer equals iPer / 2, so
        /// with 300 the spawns fall at frames 150, 450, 750 and so on.
        /// </summary>
        public int iPer = 300;

        /// <summary>
        /// Countdown length given to each circle; it also sets the inner indicator's scale range in
        /// Update.
        /// </summary>
        public int iCircleCloseTime = 100;

        public int iCounter;

        public Vector2 v2CurrentPos;

        /// <summary>
        /// Frames left on the current circle; a value above zero means a circle is active.
        /// </summary>
        public int iThingyCounter;

        public SortedAnimated xIndicatorOuter;

        public SortedAnimated xIndicatorInner;

        public PinCodex.PinType enBadgeType;

        public Vector4[] av4Palette;

        public Texture2D txCircleTexture;

        /// <summary>
        /// Latches once the player enters the circle, so leaving it afterwards still counts as a
        /// success.
        /// </summary>
        public bool bHasBeenCaught;

        /// <summary>
        /// Frames spent caught; at 8, the circle resolves early.
        /// </summary>
        private int iCaughtForceCount;

        public BadgeSpawnCirclesThatBuff(PinCodex.PinType enBadgeType)
        {
            this.enBadgeType = enBadgeType;
        }

        public override void OnAdd()
        {
            // The default palette and the field initialiser timings (300/100) apply to any badge
            // type not matched below.
            string sPalette = "DuskPink";
            if (this.enBadgeType == PinCodex.PinType.StandInCirclesToGainGuaranteedCrit)
            {
                sPalette = "PaletteBase";
                this.iPer = 300;
                this.iCircleCloseTime = 100;
            }
            else if (this.enBadgeType == PinCodex.PinType.CirclesAppear_GivesFocus)
            {
                sPalette = "Magenta";
                this.iPer = 300;
                this.iCircleCloseTime = 100;
            }
            else if (this.enBadgeType == PinCodex.PinType.CirclesAppear_RepairsShield)
            {
                sPalette = "KoboltBlue";
                this.iPer = 200;
                this.iCircleCloseTime = 100;
            }
            else if (this.enBadgeType == PinCodex.PinType.CirclesAppear_IncreasedDamageForEverySuccessive)
            {
                sPalette = "RubyRed";
                this.iPer = 220;
                this.iCircleCloseTime = 120;
            }
            this.txCircleTexture = CAS.RegionContent.Load<Texture2D>("Effects/Targeting/PinCircle/CirclePin");
            Texture2D texture2D = CAS.RegionContent.Load<Texture2D>("Effects/Targeting/PinCircle/Success");
            Texture2D texture2D2 = CAS.RegionContent.Load<Texture2D>("Effects/Targeting/PinCircle/Fail");
            // The palette's colour array replaces the colours of both circle indicators and the
            // success and failure animations.
            this.av4Palette = new PlayerPalette.PaletteData("Standard", CAS.GlobalContent.Load<Texture2D>("Effects/Pins/Charges/Palettes/" + sPalette)).av4Palette;
        }

        /// <summary>
        /// Applies the badge's reward to the given player; it is also called from Update for the
        /// local player.
        /// </summary>
        public static void OnSuccess(PlayerView xView, PinCodex.PinType enBadgeType)
        {
            if (enBadgeType == PinCodex.PinType.StandInCirclesToGainGuaranteedCrit)
            {
                // The guaranteed-crit circle sets the temporary spell crit bonus to 100 rather
                // than adding to it.
                xView.xEntity.xBaseStats.iSpellTemporaryCritChanceBonus = 100;
                Program.game._Player_ShowArbitraryBuffIcon(xView, 0, CAS.RegionContent.Load<Texture2D>("GUI/HUD/Bufftimers/pin_critcircle"));
                // Only a non-client spawns the orbiting particle watcher, and only if none is
                // attached for this pin yet, so repeated successes do not stack orbits.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && BadgeOrbitParticleEffectWatcher.GetAssociated(xView, PinCodex.PinType.StandInCirclesToGainGuaranteedCrit) == null)
                {
                    IEntity entity = Program.game._EntityMaster_AddWatcher(new BadgeOrbitParticleEffectWatcher(xView, PinCodex.PinType.StandInCirclesToGainGuaranteedCrit), true);
                }
            }
            else if (enBadgeType == PinCodex.PinType.CirclesAppear_GivesFocus)
            {
                xView.xEntity.EnterFullFocus();
            }
            else if (enBadgeType == PinCodex.PinType.CirclesAppear_RepairsShield)
            {
                // Clearing the recovery cooldown before healing a large amount restores the shield
                // fully at once.
                xView.xEntity.xBaseStats.iShieldRecoveryCooldown = 0;
                xView.xEntity.xBaseStats.HealShieldDamage(10000f);
                Program.game._Player_ShowArbitraryBuffIcon(xView, 0, RogueLikeUniqueResources.txShrineBuff_ShieldUP);
            }
            else if (enBadgeType == PinCodex.PinType.CirclesAppear_IncreasedDamageForEverySuccessive)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && BadgeOrbitParticleEffectWatcher.GetAssociated(xView, PinCodex.PinType.CirclesAppear_IncreasedDamageForEverySuccessive) == null)
                {
                    IEntity entity2 = Program.game._EntityMaster_AddWatcher(new BadgeOrbitParticleEffectWatcher(xView, PinCodex.PinType.CirclesAppear_IncreasedDamageForEverySuccessive), true);
                }
                float fCircles;
                // The success count lives in the entity's temporary values under
                // "SuccessiveIncreaseCircle"; a missing key starts it at 0, so the first success
                // stores 1.
                fCircles = ((!xView.xEntity.dsfArbitraryTemporaryValues.TryGetValue("SuccessiveIncreaseCircle", out fCircles)) ? 0f : fCircles);
                fCircles += 1f;
                xView.xEntity.dsfArbitraryTemporaryValues["SuccessiveIncreaseCircle"] = fCircles;
                Program.game._Player_ShowArbitraryBuffIcon(xView, 1, RogueLikeUniqueResources.txShrineBuff_ATKUp);
                // The multiplier grows linearly with the count: with the spell variable at 5
                // (percent), three successes give 3 × 0.05 = 0.15.
                float fMultiplier = fCircles * (SpellVariable.Get(SpellVariable.Handle.Pin_CirclesIncreaseATKMATK_MultiplierAddPerCircleInPCT) / 100f);
                // ATK and MATK get the same multiplier under separate sources, so OnFailure can
                // remove each by its source.
                xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Badge_MountingCircleDamage_ATK, new BaseStats.EBuffFloat(1000000, fMultiplier, EquipmentInfo.StatEnum.ATKMultiplier, false), true);
                xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Badge_MountingCircleDamage_MATK, new BaseStats.EBuffFloat(1000000, fMultiplier, EquipmentInfo.StatEnum.MATKMultiplier, false), true);
            }
            // A non-client stops here; a client applies the effect locally and then reports it.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            // The message body is byte 123, the pin type as a ushort, then 0 for success
            // (OnFailure sends 1), sent reliable and ordered.
            OutMessage outMessage = Program.game._Network_CreateMessage(NetworkMessageType.ClientGeneralMessage, false);
            outMessage.Write((byte)123);
            outMessage.Write((ushort)enBadgeType);
            outMessage.Write((byte)0);
            Program.game._Network_SendMessage(outMessage, SequenceChannel.EquipmentChangesOrItemUse_3, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Only the successive-damage badge loses anything on failure; the other types just send
        /// the client report.
        /// </summary>
        public static void OnFailure(PlayerView xView, PinCodex.PinType enBadgeType)
        {
            if (enBadgeType == PinCodex.PinType.CirclesAppear_IncreasedDamageForEverySuccessive)
            {
                float fCircles;
                // The detonation, key removal and icon update happen only if a streak exists, but
                // both stat buffs are removed in every case.
                if (xView.xEntity.dsfArbitraryTemporaryValues.TryGetValue("SuccessiveIncreaseCircle", out fCircles))
                {
                    BadgeOrbitParticleEffectWatcher.Detonate(xView, PinCodex.PinType.CirclesAppear_IncreasedDamageForEverySuccessive);
                    xView.xEntity.dsfArbitraryTemporaryValues.Remove("SuccessiveIncreaseCircle");
                    Program.game._Player_ShowArbitraryBuffIcon(xView, -1, RogueLikeUniqueResources.txShrineBuff_ATKUp);
                }
                xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_MountingCircleDamage_ATK);
                xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_MountingCircleDamage_MATK);
            }
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            OutMessage outMessage = Program.game._Network_CreateMessage(NetworkMessageType.ClientGeneralMessage, false);
            outMessage.Write((byte)123);
            outMessage.Write((ushort)enBadgeType);
            outMessage.Write((byte)1);
            Program.game._Network_SendMessage(outMessage, SequenceChannel.EquipmentChangesOrItemUse_3, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Runs every frame, and the order matters: the enemy and room check comes first, then
        /// spawn timing, then the countdown of an active circle.
        /// </summary>
        public override void Update()
        {
            // With no enemies, or a completed room, no new circle should appear; an active circle
            // still finishes its countdown, so this return only happens once none is left.
            if (Program.game.xEntityMaster.lxActiveEnemies.Count == 0 || CAS.CurrentRoom.bCompleted)
            {
                if (this.iThingyCounter <= 0)
                {
                    if (this.xIndicatorInner != null)
                    {
                        this.xIndicatorInner.bToBeDestroyed = true;
                    }
                    if (this.xIndicatorOuter != null)
                    {
                        this.xIndicatorOuter.bToBeDestroyed = true;
                    }
                    return;
                }
            }
            else if (this.enBadgeType == PinCodex.PinType.CirclesAppear_RepairsShield && !CAS.LocalPlayer.xEntity.xBaseStats.bShieldBreak && this.iThingyCounter <= 0)
            {
                // The shield badge only runs while the shield is broken; holding iCounter at 0
                // makes the first circle appear iPer / 2 frames (100) after the break.
                this.iCounter = 0;
                return;
            }
            this.iCounter++;
            // iCounter keeps increasing without reset except in the shield case, so the modulo
            // keeps the spawn rhythm steady.
            if (this.iCounter % this.iPer == this.iPer / 2)
            {
                Rectangle recBounds = CAS.CurrentRoom.recBounds;
                this.v2CurrentPos = Utility.RandomizePositionInsideRectangle(recBounds, CAS.RandomInLogic);
                int iTries = 0;
                // The spot must not overlap static collision and must have a clear ray from the
                // player, so the circle is reachable.
                while (Program.game._CollisionMaster_CheckVsStatic(this.v2CurrentPos, 5f, 1) || Program.game._CollisionMaster_RayCastVsStatic(CAS.LocalPlayer.xEntity.xTransform.v2Pos, this.v2CurrentPos, 5f, 10, CAS.LocalPlayer.xEntity.xCollisionComponent.xMovementCollider.ibitLayers))
                {
                    // The first five retries draw fresh random spots across the whole room.
                    if (iTries < 5)
                    {
                        this.v2CurrentPos = Utility.RandomizePositionInsideRectangle(recBounds, CAS.RandomInLogic);
                    }
                    else
                    {
                        Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                        // Later retries cast up to 200 units from the player in a random direction
                        // and take the last free point along that ray.
                        Vector2 v2LastFree = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(CAS.LocalPlayer.xEntity.xTransform.v2Pos, CAS.LocalPlayer.xEntity.xTransform.v2Pos + v2Dir * 200f, 5f, 10, CAS.LocalPlayer.xEntity.xCollisionComponent.xMovementCollider.ibitLayers);
                        // The ray must reach more than 40 units from the player; the circle then
                        // lands at a random point between 40 units out and the free point, and the
                        // loop ends without rechecking it.
                        if (Vector2.Distance(v2LastFree, CAS.LocalPlayer.xEntity.xTransform.v2Pos) > 40f)
                        {
                            Vector2 v2MinPos = CAS.LocalPlayer.xEntity.xTransform.v2Pos + v2Dir * 40f;
                            this.v2CurrentPos = Vector2.Lerp(v2MinPos, v2LastFree, (float)CAS.RandomInLogic.NextDouble());
                            break;
                        }
                    }
                    iTries++;
                    // After 30 failed tries no circle spawns this cycle; iCounter has already
                    // advanced, so the next attempt comes iPer frames later.
                    if (iTries >= 30)
                    {
                        return;
                    }
                }
                this.SpawnCircleAt(this.v2CurrentPos, this.iCircleCloseTime);
            }
            if (this.iThingyCounter > 0)
            {
                this.iThingyCounter--;
                float fCatchRadius = 20f;
                // The catch radius is 20 units from the circle centre; once caught, bCaught stays
                // true for every later frame.
                bool bCaught = Vector2.Distance(CAS.LocalPlayer.xEntity.xTransform.v2Pos, this.v2CurrentPos) < fCatchRadius || this.bHasBeenCaught;
                this.bHasBeenCaught |= bCaught;
                // While caught, the countdown drops two per frame instead of one.
                if (bCaught && this.iThingyCounter > 0)
                {
                    this.iThingyCounter--;
                    this.iCaughtForceCount++;
                }
                // The inner ring shrinks from 1.2 at spawn down to 0.2: with a countdown of 100
                // and 50 frames left, the scale is 0.7.
                this.xIndicatorInner.xRenderComponent.fScale = iThingyCounter / (float)this.iCircleCloseTime + 0.2f;
                if (this.iThingyCounter % 10 == 0)
                {
                    Vector2 v2Dir2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    SortedAnimated sortedAnimated = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.v2CurrentPos + v2Dir2 * (float)CAS.RandomInVisual.NextDouble() * fCatchRadius, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftGroundParticleSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    sortedAnimated.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.6f + (float)CAS.RandomInVisual.NextDouble() * 0.6f;
                }
                // A circle resolves when time runs out, when it is caught with 8 or fewer frames
                // left, or after 8 caught frames. For example, caught with 60 left, it resolves on
                // the eighth caught frame with 44 left. Failure can only come from the timer
                // reaching 0, since the other two conditions need a catch.
                if (this.iThingyCounter == 0 || (bCaught && this.iThingyCounter <= 8) || (this.bHasBeenCaught && this.iCaughtForceCount == 8))
                {
                    for (int i = 0; i < 30; i++)
                    {
                        Vector2 v2Dir3 = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        SortedAnimated sortedAnimated2 = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.v2CurrentPos + v2Dir3 * (float)CAS.RandomInVisual.NextDouble() * fCatchRadius, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftGroundParticleSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        sortedAnimated2.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.6f + (float)CAS.RandomInVisual.NextDouble() * 0.6f;
                    }
                    // Both indicators fade out over 4 frames, whatever the outcome.
                    IEntity entity = Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(this.xIndicatorOuter.xRenderComponent, 4, 0, this.xIndicatorOuter, 1f, 0f), false);
                    IEntity entity2 = Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(this.xIndicatorInner.xRenderComponent, 4, 0, this.xIndicatorInner, 1f, 0f), false);
                    if (this.bHasBeenCaught)
                    {
                        BadgeSpawnCirclesThatBuff.OnSuccess(CAS.LocalPlayer, this.enBadgeType);
                        Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Targeting/PinCircle/Success"), new Vector2(21f, 21f), 4, 6, 43, 43, 0, 0, 30, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        SortedAnimated sortedAnimated3 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xIndicatorInner.xTransform.v2Pos, xAnimation));
                        sortedAnimated3.xRenderComponent.fVirtualHeight = -20f;
                        sortedAnimated3.xRenderComponent.AsAnimated().av4ColorReplace = this.av4Palette;
                        sortedAnimated3.bDestroyAtEnd = false;
                        IEntity entity3 = Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(sortedAnimated3.xRenderComponent, 20, 30, sortedAnimated3, 1f, 0f), true);
                        // A success can resolve with frames still left, so the counter is zeroed
                        // to stop further ticks and resolutions on later frames.
                        this.iThingyCounter = 0;
                    }
                    else
                    {
                        // Reached only when the countdown hit 0 without any catch.
                        BadgeSpawnCirclesThatBuff.OnFailure(CAS.LocalPlayer, this.enBadgeType);
                        Animation xAnimation2 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Targeting/PinCircle/Fail"), new Vector2(21f, 21f), 4, 7, 43, 43, 0, 0, 30, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        SortedAnimated sortedAnimated4 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xIndicatorInner.xTransform.v2Pos, xAnimation2));
                        sortedAnimated4.xRenderComponent.fVirtualHeight = -20f;
                        sortedAnimated4.xRenderComponent.AsAnimated().av4ColorReplace = this.av4Palette;
                        sortedAnimated4.bDestroyAtEnd = false;
                        IEntity entity4 = Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(sortedAnimated4.xRenderComponent, 20, 30, sortedAnimated4, 1f, 0f), true);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a new circle and resets every piece of per-circle state, so a catch from the
        /// previous circle cannot carry over.
        /// </summary>
        public void SpawnCircleAt(Vector2 v2Pos, int iCountDownTime)
        {
            this.bHasBeenCaught = false;
            this.iThingyCounter = iCountDownTime;
            this.v2CurrentPos = v2Pos;
            this.iCaughtForceCount = 0;
            // Both indicators share one looping animation and are tinted with the badge palette;
            // only the inner one is rescaled in Update, and the outer keeps its default size.
            Animation xAnimation = new Animation(0, 0, this.txCircleTexture, new Vector2(20f, 20f), 4, 3, 39, 39, 0, 0, 30, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            this.xIndicatorInner = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, xAnimation, Vector2.Zero, iCountDownTime, 0, new Vector2(1f), RenderMaster.SubRenderLayer.BelowSorted));
            this.xIndicatorInner.xRenderComponent.AsAnimated().av4ColorReplace = this.av4Palette;
            this.xIndicatorOuter = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, xAnimation, Vector2.Zero, iCountDownTime, 0, new Vector2(1f), RenderMaster.SubRenderLayer.BelowSorted));
            this.xIndicatorOuter.xRenderComponent.AsAnimated().av4ColorReplace = this.av4Palette;
        }
    }
}
