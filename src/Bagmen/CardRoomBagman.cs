/*
 * Lights a wall of 41 flame slots to match how many enemy cards the players have collected, and
 * lowers the level's darkness overlay as more flames burn. The count is saved across visits under
 * the key "ConW". OnAdd restores the saved count and lights that many slots at once. On a host or
 * offline game, Update counts cards once, when the local player first stands inside a fixed
 * rectangle; if the count grew, it calls CardAmountIncreased and sends the count as instruction 0,
 * which OnInstruction turns back into the same call. A state machine in iCardAddState, timed by
 * iCardAddCounter, then adds the new flames one by one and starts a cutscene once every slot is
 * filled. Instruction 1 starts a second sequence (states 10 to 13) that turns the flames into
 * flying cards, pulls them into a ball and bursts it into a catalyst sprite, and the other
 * instruction ids move, fade or tidy up that catalyst and the room exit.
 */
namespace Bagmen
{
    using global::SoG;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;
    using Watchers;

    /// <summary>
    /// The ids handled in OnInstruction are also the ids passed to SendNetworkInstruction, so every
    /// step a host triggers goes through the same code path on each side that receives it.
    /// </summary>
    public class CardRoomBagman : Bagman
    {
        /// <summary>
        /// Set the first time the local player is inside the check rectangle; nothing in this class
        /// resets it, so cards are counted at most once per instance.
        /// </summary>
        public bool bCheckedCards;
        /// <summary>
        /// Set by CardAmountIncreased when the new count fills every slot; state 2 reads it once
        /// the displayed flames catch up, to start the cutscene.
        /// </summary>
        public bool bWallWillFinish;
        /// <summary>
        /// Near-black base colour; SetDarknessBasedOnCards multiplies it by the target darkness,
        /// and that scales all four channels, alpha included.
        /// </summary>
        public Color cDarknessColor = new Color(5, 5, 5);
        /// <summary>
        /// Kept so that a new fade can mark the previous one for destruction and two fades never
        /// fight over the overlay colour.
        /// </summary>
        public DarknessOverlayColorChange xCurrentDarknessWatcher;
        public float fCurrentDarkness = 0.95f;
        public float fTargetDarkness = 0.95f;
        /// <summary>
        /// Incremented once per Update before the state dispatch and reset on every state change or
        /// animation step, so each state measures ticks from its own start or from its last step.
        /// </summary>
        public int iCardAddCounter;
        /// <summary>
        /// 0 is idle; 1 waits before adding; 2 adds flames; 10 to 13 run the card-to-catalyst
        /// sequence; 20 lifts the catalyst.
        /// </summary>
        public int iCardAddState;
        /// <summary>
        /// Shortens the gap between flame additions in state 2. It is reset only by instruction 1
        /// and when the wall finishes, so a later increase in the same instance starts at the
        /// faster pace.
        /// </summary>
        public int iCardsAddedThisVisit;
        /// <summary>
        /// The card count the wall should show, clamped to the slot count; iDisplayCards is how
        /// many flames state 2 has lit so far and trails it during the animation.
        /// </summary>
        public int iCardsNow;
        public int iDisplayCards;
        /// <summary>
        /// lxActiveFlames and lxLights are kept parallel: AddFlameAt appends one to each, state 10
        /// removes the same index from both, and instruction 14 clears both. Index i of one list is
        /// therefore the light mounted on flame i.
        /// </summary>
        public List<SoG.SortedAnimated> lxActiveFlames = new List<SoG.SortedAnimated>();
        public List<SoG.DynamicLight> lxLights = new List<SoG.DynamicLight>();
        /// <summary>
        /// Top-left corner of each slot, in the shuffled order set by OnAdd; the first N entries
        /// are the slots that N cards light.
        /// </summary>
        public List<Vector2> lv2CardSlotsTL = new List<Vector2>();
        /// <summary>
        /// Created in state 12. States 13 and 20 and instructions 12 and 13 use it without a null
        /// check, so they depend on state 12 having run first.
        /// </summary>
        private SortedAnimated xCatalyst;
        /// <summary>
        /// The ball the cards fly into; it is created when state 10 hands over to state 11.
        /// </summary>
        private SortedAnimated xMidBall;
        private StaticRenderComponent rcCatalystShadow;
        /// <summary>
        /// Chooses which of the two texture sets counts as pre-catalyst. OnAdd always sets it to
        /// true, so flames start on the "Red" textures and post-catalyst flames use the plain ones.
        /// </summary>
        private bool bRedFirst;
        public List<CardKeeper> lxCardKeepers = new List<CardKeeper>();

        /// <summary>
        /// Builds and shuffles the slot list, preloads textures, and restores the saved count
        /// before lighting flames, so the first frame already shows the right wall.
        /// </summary>
        public override void OnAdd()
        {
            this.bRedFirst = true;
            // 41 slots; later code uses the value 0x29 (41) to stand for a full wall.
            this.lv2CardSlotsTL.Add(new Vector2(149f, 32f));
            this.lv2CardSlotsTL.Add(new Vector2(146f, 126f));
            this.lv2CardSlotsTL.Add(new Vector2(159f, 97f));
            this.lv2CardSlotsTL.Add(new Vector2(168f, 58f));
            this.lv2CardSlotsTL.Add(new Vector2(177f, 142f));
            this.lv2CardSlotsTL.Add(new Vector2(195f, 47f));
            this.lv2CardSlotsTL.Add(new Vector2(202f, 82f));
            this.lv2CardSlotsTL.Add(new Vector2(207f, 119f));
            this.lv2CardSlotsTL.Add(new Vector2(218f, 32f));
            this.lv2CardSlotsTL.Add(new Vector2(228f, 142f));
            this.lv2CardSlotsTL.Add(new Vector2(236f, 58f));
            this.lv2CardSlotsTL.Add(new Vector2(237f, 98f));
            this.lv2CardSlotsTL.Add(new Vector2(254f, 127f));
            this.lv2CardSlotsTL.Add(new Vector2(256f, 42f));
            this.lv2CardSlotsTL.Add(new Vector2(274f, 70f));
            this.lv2CardSlotsTL.Add(new Vector2(282f, 107f));
            this.lv2CardSlotsTL.Add(new Vector2(284f, 140f));
            this.lv2CardSlotsTL.Add(new Vector2(293f, 32f));
            this.lv2CardSlotsTL.Add(new Vector2(312f, 123f));
            this.lv2CardSlotsTL.Add(new Vector2(331f, 43f));
            this.lv2CardSlotsTL.Add(new Vector2(341f, 105f));
            this.lv2CardSlotsTL.Add(new Vector2(345f, 142f));
            this.lv2CardSlotsTL.Add(new Vector2(357f, 73f));
            this.lv2CardSlotsTL.Add(new Vector2(366f, 32f));
            this.lv2CardSlotsTL.Add(new Vector2(367f, 98f));
            this.lv2CardSlotsTL.Add(new Vector2(381f, 127f));
            this.lv2CardSlotsTL.Add(new Vector2(384f, 48f));
            this.lv2CardSlotsTL.Add(new Vector2(403f, 58f));
            this.lv2CardSlotsTL.Add(new Vector2(403f, 98f));
            this.lv2CardSlotsTL.Add(new Vector2(410f, 142f));
            this.lv2CardSlotsTL.Add(new Vector2(416f, 32f));
            this.lv2CardSlotsTL.Add(new Vector2(439f, 73f));
            this.lv2CardSlotsTL.Add(new Vector2(441f, 115f));
            this.lv2CardSlotsTL.Add(new Vector2(454f, 48f));
            this.lv2CardSlotsTL.Add(new Vector2(464f, 137f));
            this.lv2CardSlotsTL.Add(new Vector2(470f, 58f));
            this.lv2CardSlotsTL.Add(new Vector2(471f, 98f));
            this.lv2CardSlotsTL.Add(new Vector2(488f, 115f));
            this.lv2CardSlotsTL.Add(new Vector2(494f, 73f));
            this.lv2CardSlotsTL.Add(new Vector2(497f, 32f));
            this.lv2CardSlotsTL.Add(new Vector2(416f, 121f));
            // A fixed seed makes System.Random produce the same sequence on every visit. As long
            // as RandomizeList draws only from this generator, the shuffled order, and so which
            // positions the first N flames take, stays the same from visit to visit.
            System.Random random = new System.Random(0);
            this.lv2CardSlotsTL = SoG.Utility.RandomizeList<Vector2>(this.lv2CardSlotsTL, random);
            // The results are discarded; these loads run ahead of the animations in Update and
            // AddFlameAt that load the same paths.
            SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Card Room/Ball");
            SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Card Room/Light");
            SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Card Room/Card");
            SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow");
            SoG.CAS.RegionContent.Load<Texture2D>("Items/DropAppearance/Arcadia/catalystofawakening");
            SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/Red/CatalystPulse");
            // Reads back the value that OnZoneOut writes. It is used as a slot index bound below,
            // so it must not exceed 41; Update clamps the count before it is ever stored.
            this.iCardsNow = (int)SoG.CAS.GetPersistentValue("ConW");
            this.iDisplayCards = this.iCardsNow;
            // With 10 saved cards the target is 0.85 - 0.75 * 10/41, about 0.667. The next line
            // snaps the current value to it, so no fade from a stale value is implied.
            this.SetDarknessBasedOnCards(this.iDisplayCards, 0.85f);
            this.fCurrentDarkness = this.fTargetDarkness;
            // Once this flag is set, all 41 slots are lit in the post-catalyst colour whatever the
            // saved count is.
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._5thCatalyst))
            {
                for (int i = 0; i < this.lv2CardSlotsTL.Count; i++)
                {
                    this.AddFlameAt(this.lv2CardSlotsTL[i], true, true);
                }
            }
            else
            {
                // Passing true for bInstant starts each flame on its looping animation, so
                // restored flames skip the ignition animation.
                for (int j = 0; j < this.iCardsNow; j++)
                {
                    this.AddFlameAt(this.lv2CardSlotsTL[j], true, false);
                }
            }
        }

        /// <summary>
        /// Maps a flame count linearly from fMaxDarkness at 0 flames to 0.1 at a full wall. With
        /// the default 0.85 and 41 flames the result is 0.85 - 0.75 = 0.1. With 0.9 and 20 flames
        /// it is 0.9 - 0.8 * 20/41, about 0.51. The cast to float avoids integer division; the list
        /// must already hold its slots, or the division is by zero.
        /// </summary>
        public void SetDarknessBasedOnCards(int iCards, float fMaxDarkness = 0.85f)
        {
            this.fTargetDarkness = fMaxDarkness - ((fMaxDarkness - 0.1f) * (iCards / ((float)this.lv2CardSlotsTL.Count)));
            if (this.xCurrentDarknessWatcher != null)
            {
                this.xCurrentDarknessWatcher.bToBeDestroyed = true;
            }
            // The new watcher fades from the level's current cDark to the scaled colour, with 30
            // passed as its duration argument.
            this.xCurrentDarknessWatcher = (DarknessOverlayColorChange)SoG.Program.game._EntityMaster_AddWatcher(new DarknessOverlayColorChange(SoG.Program.game.xLevelMaster.xCurrentLevel.cDark, this.cDarknessColor * this.fTargetDarkness, 30), true);
        }

        /// <summary>
        /// Spawns one flame sprite and one light mounted on it, and appends them to the parallel
        /// lists. bInstant starts on the looping animation instead of the ignition animation.
        /// </summary>
        public void AddFlameAt(Vector2 v2, bool bInstant = false, bool bPostCatalystVersion = false)
        {
            string sColor = "";
            // An exclusive-or of bRedFirst and bPostCatalystVersion. With bRedFirst true, ordinary
            // flames get the "Red" suffix and post-catalyst flames get none, so they load plain
            // "Light".
            if ((bPostCatalystVersion && !this.bRedFirst) || (this.bRedFirst && !bPostCatalystVersion))
            {
                sColor = "Red";
            }
            Dictionary<ushort, Animation> animations = new Dictionary<ushort, Animation>();
            // Animation 0 plays once and hands over to 1 at its end. Animation 1 jumps to frame 8
            // when it starts and restarts itself at its end, so it loops over its later frames.
            // Animation 2 has no instructions.
            animations[0] = new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Card Room/Light" + sColor), new Vector2(12f, 15f), 4, 7, 0x15, 0x17, 0, 0, 0x11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { 1f })) });
            animations[1] = new Animation(1, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Card Room/Light" + sColor), new Vector2(12f, 15f), 4, 13, 0x15, 0x17, 0, 0, 0x11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 8f })), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { 1f })) });
            animations[2] = new Animation(2, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Card Room/Light" + sColor), new Vector2(12f, 15f), 4, 13, 0x15, 0x17, 0, 0, 0x11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);
            // The (3, 8) offset moves the sprite from the slot's top-left corner into the slot.
            SortedAnimated component = SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2 + new Vector2(3f, 8f), (ushort)(bInstant ? 1 : 0), animations));
            // A random speed between 0.86 and 1.16 keeps neighbouring flames from flickering in
            // step.
            component.xRenderComponent.AsAnimated().fPersistentTimeWarp = 0.86f + (((float)SoG.CAS.RandomInVisual.NextDouble()) * 0.3f);
            this.lxActiveFlames.Add(component);
            DynamicLight light = new DynamicLight();
            // Sharing the flame's transform makes the light follow the flame; xMountObject also
            // ties it to the flame.
            light.xRenderComponent.xTransform = component.xTransform;
            light.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, SoG.Program.GetTheGame().xRenderMaster.dstxLightSources["OmniLightRad100"], new Vector2(100f, 100f), 4, 1, 200, 200, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));
            light.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, 0f);
            // 0.15 of the 100-radius light source texture.
            light.SetScale(0.15f);
            light.xMountObject = component;
            light.enDestructionType = DynamicLight.DestructionType.Flash;
            light.fFlicker = 0.3f;
            light.iFlickerInterval = 15;
            SoG.Program.GetTheGame()._DynamicLight_CreateDynamicLight(light);
            this.lxLights.Add(light);
        }

        public void PlayFlameSound(Vector2 v2)
        {
            List<string> lsCues = new List<string> { "CardCatalyst_LanternLightC", "CardCatalyst_LanternLightD" };
            // Next(4) returns 0 to 3 for two cues; the loop retries on 0, so at least one cue
            // always plays.
            int iMask = 0;
            while (iMask == 0)
            {
                iMask = SoG.CAS.RandomInVisual.Next((int)Math.Pow(2.0, lsCues.Count));
            }
            for (int i = 0; i < lsCues.Count; i++)
            {
                // Bit i of the mask selects cue i (CreateIntMask's layers are 1-based); with two
                // cues the masks 1..3 map to C alone, D alone, or both.
                if (SoG.Utility.BitLayerOverlap(SoG.Utility.CreateIntMask(new int[] { i + 1 }), iMask))
                {
                    SoG.CAS.SoundSystem.PlayCue(lsCues[i], v2);
                }
            }
        }

        public override void Update()
        {
            // Runs only on a host or offline, only once, and only while the local player's
            // position lies in the rectangle from (87, 140) with size 458 by 126, that is x 87 to
            // 544 and y 140 to 265.
            if (((SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client) && !this.bCheckedCards) && new Rectangle(0x57, 0x8c, 0x1ca, 0x7e).Contains(SoG.Utility.Vector2ToPoint(SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
            {
                this.bCheckedCards = true;
                int iCards = 0;
                int count = SoG.CAS.LocalPlayer.xJournalInfo.henCardAlbum.Count;
                // Offline, the local album size is the count. Online, the albums of all players
                // are merged in a set, so a card type held by several players counts once: {A, B}
                // and {B, C} give 3.
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.LocalOnly)
                {
                    iCards = count;
                }
                else
                {
                    HashSet<SoG.EnemyCodex.EnemyTypes> set = new HashSet<SoG.EnemyCodex.EnemyTypes>();
                    foreach (SoG.PlayerView view in SoG.Program.game.dixPlayers.Values)
                    {
                        foreach (SoG.EnemyCodex.EnemyTypes types in view.xJournalInfo.henCardAlbum)
                        {
                            set.Add(types);
                        }
                    }
                    iCards = set.Count;
                }
                // Clamping to 41 keeps the count usable as a slot index in state 2 and OnAdd.
                iCards = Math.Min(this.lv2CardSlotsTL.Count, iCards);
                // Only a higher count starts the animation; an equal or lower one leaves the wall
                // alone. The count goes out as a float parameter and is cast back to int in
                // OnInstruction.
                if (iCards > this.iCardsNow)
                {
                    this.CardAmountIncreased(iCards);
                    base.SendNetworkInstruction(0, new float[] { iCards });
                }
            }
            // This also runs in state 0, where nothing reads it until the next state change resets
            // it.
            this.iCardAddCounter++;
            // State 1 is handled by the final else-if: it waits 60 + 20 ticks per player, 100
            // ticks for two players, and then switches to state 2.
            if (this.iCardAddState != 1)
            {
                if (this.iCardAddState == 2)
                {
                    // The gap is 30 - 4 * added, never below a floor that depends on how many
                    // flames were added. Successive gaps are 30, 26, 22, 18, 14 and 10, then 8
                    // through the 19th flame, 4 from the 20th to the 30th, and 6 after that.
                    int iMinDelay = 8;
                    if (this.iCardsAddedThisVisit > 0x1d)
                    {
                        iMinDelay = 6;
                    }
                    else if (this.iCardsAddedThisVisit > 0x12)
                    {
                        iMinDelay = 4;
                    }
                    int iDelay = Math.Max(30 - (this.iCardsAddedThisVisit * 4), iMinDelay);
                    if (this.iCardAddCounter >= iDelay)
                    {
                        this.iCardAddCounter = 0;
                        this.iCardsAddedThisVisit++;
                        // State 2 runs only while iDisplayCards is below iCardsNow, which is at
                        // most 41, so this index stays inside the slot list.
                        Vector2 v = this.lv2CardSlotsTL[this.iDisplayCards];
                        this.AddFlameAt(v, false, false);
                        this.PlayFlameSound(v);
                        this.iDisplayCards++;
                        this.SetDarknessBasedOnCards(this.iDisplayCards, 0.85f);
                        // Once the display catches up, the machine goes idle. If the wall is full,
                        // the counters are cleared and a non-client both sends instruction 10 and
                        // runs it locally, so the host plays the cutscene as well.
                        if (this.iDisplayCards >= this.iCardsNow)
                        {
                            this.iCardAddState = 0;
                            if (this.bWallWillFinish)
                            {
                                this.iCardAddState = 0;
                                this.iCardAddCounter = 0;
                                this.iCardsAddedThisVisit = 0;
                                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                                {
                                    base.SendNetworkInstruction(10, new float[0]);
                                    this.OnInstruction(10, new float[0]);
                                }
                            }
                        }
                    }
                }
                else if (this.iCardAddState == 10)
                {
                    // Each step removes one random flame. The gap is 30 - 4 * (41 - flames left),
                    // with a floor of 5: with 41 flames left it is 30, with 35 left it is 6, and
                    // from 34 left down it is 5.
                    if (this.lxActiveFlames.Count > 0)
                    {
                        int iMinDelay2 = 5;
                        int iDelay2 = Math.Max(30 - ((0x29 - this.lxActiveFlames.Count) * 4), iMinDelay2);
                        if (this.iCardAddCounter >= iDelay2)
                        {
                            this.iCardAddCounter = 0;
                            // Cards use the same colour rule as ordinary flames; with bRedFirst
                            // true they load "CardRed".
                            string sColor = this.bRedFirst ? "Red" : "";
                            int index = SoG.CAS.RandomInVisual.Next(this.lxActiveFlames.Count);
                            Vector2 v2Pos = this.lxActiveFlames[index].xTransform.v2Pos;
                            // The same index is removed from both lists, which keeps their pairing
                            // intact.
                            this.lxActiveFlames[index].bToBeDestroyed = true;
                            this.lxLights[index].bToBeDestroyed = true;
                            this.lxActiveFlames.RemoveAt(index);
                            this.lxLights.RemoveAt(index);
                            // Uses a 0.9 maximum here, so the room ends up darker with no flames
                            // than the 0.85 start value OnAdd gives for zero cards.
                            this.SetDarknessBasedOnCards(this.lxActiveFlames.Count, 0.9f);
                            SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang2, SoG.RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            SoG.Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall, SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * (1f + (2f * ((float)SoG.CAS.RandomInVisual.NextDouble()))), 70, 10, 0.94f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                            SoG.Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium, SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * (1f + (2f * ((float)SoG.CAS.RandomInVisual.NextDouble()))), 70, 10, 0.94f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                            SoG.Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig, SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * (1f + (2f * ((float)SoG.CAS.RandomInVisual.NextDouble()))), 70, 10, 0.94f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                            // The card replaces the flame at the same spot. It runs at triple
                            // animation speed, is moved to the GUI render layer and drops glitter
                            // while it flies.
                            Dictionary<ushort, Animation> dictionary2 = new Dictionary<ushort, Animation>();
                            dictionary2[0] = new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Card Room/Card" + sColor), new Vector2(5f, 6f), 4, 7, 12, 12, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);
                            if (SoG.CAS.RandomInVisual.Next(2) == 0)
                            {
                                dictionary2[0].enSpriteEffect = SpriteEffects.FlipHorizontally;
                            }
                            SortedAnimated animated2 = SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos + new Vector2(0f, 0f), 0, dictionary2));
                            animated2.xRenderComponent.AsAnimated().fPersistentTimeWarp = 3f;
                            animated2.xRenderComponent.Unregister();
                            SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent(animated2.xRenderComponent, true);
                            SoG.Program.game._EntityMaster_AddWatcher(new ParticlesFallFrom(animated2, SortedAnimated.SortedAnimatedEffects.Glitter_Small, 16, new Rectangle(-4, -4, 8, 8), new Vector2(0f, 0.25f), 40, 5, 1f, 0f), true);
                            // Drift direction: x is +1 for slots right of 320 and -1 otherwise, y
                            // is between 0.1 and 0.2, and the whole vector is scaled by 1 to 3.
                            // The card's own time scale is between 0.9 and 1.1.
                            this.lxCardKeepers.Add(new CardKeeper(animated2, new Vector2((v2Pos.X > 320f) ? 1 : -1, 0.1f + (0.1f * ((float)SoG.CAS.RandomInVisual.NextDouble()))) * (1f + (2f * ((float)SoG.CAS.RandomInVisual.NextDouble()))), 0.9f + (0.2f * ((float)SoG.CAS.RandomInVisual.NextDouble()))));
                        }
                    }
                    else if (this.iCardAddCounter == 90)
                    {
                        this.iCardAddState = 11;
                        this.iCardAddCounter = 0;
                        Dictionary<ushort, SoG.Animation> dictionary3 = new Dictionary<ushort, SoG.Animation>();
                        // The first animation uses txNullTex and hands over to the ball animation
                        // at its end, which delays when the ball becomes visible.
                        dictionary3[0] = new Animation(0, 0, SoG.RenderMaster.txNullTex, new Vector2(14f, 14f), 3, 3, 0x1d, 0x1d, 0, 0, 40, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { 1f })) });
                        dictionary3[1] = new Animation(1, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Card Room/Ball"), new Vector2(20f, 20f), 4, 0x23, 0x29, 0x29, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);
                        this.xMidBall = SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(319f, 81f), 0, dictionary3));
                        this.xMidBall.xRenderComponent.AsAnimated().fPersistentTimeWarp = 1f;
                        this.xMidBall.xRenderComponent.Unregister();
                        SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent(this.xMidBall.xRenderComponent, true);
                    }
                    // Runs on every state 10 tick, so cards keep moving after the last flame is
                    // gone. Over 60 card-ticks each direction bends from its drift vector toward
                    // (0, -2), its speed falls from 1.5 to 0, and its animation slows from 3 to 1.
                    // Example: with fTimeWarp 1 at fCounter 30, the direction is halfway there and
                    // the step is 1.5 * (1 - 31/60) = 0.725.
                    Vector2 v2Up = new Vector2(0f, -2f);
                    float fTurnTime = 60f;
                    for (int i = 0; i < this.lxCardKeepers.Count; i++)
                    {
                        CardKeeper keeper = this.lxCardKeepers[i];
                        Vector2 v2Direction = Vector2.Lerp(keeper.v2MainDirection, v2Up, keeper.fCounter / fTurnTime);
                        keeper.fCounter += keeper.fTimeWarp;
                        keeper.iGlitterCounter++;
                        if (keeper.fCounter < fTurnTime)
                        {
                            keeper.xCard.xTransform.v2Pos += v2Direction * (1.5f * (1f - (keeper.fCounter / fTurnTime)));
                            keeper.xCard.xRenderComponent.AsAnimated().fPersistentTimeWarp = 3f - (2f * (keeper.fCounter / fTurnTime));
                        }
                    }
                }
                else if (this.iCardAddState == 11)
                {
                    // Consumes cards in the order they were added. It takes one every 4 ticks
                    // while 28 or more remain, every 3 ticks for 14 to 27, and every 2 ticks below
                    // 14.
                    Vector2 v6 = new Vector2(319f, 81f);
                    int iDelay3 = 4;
                    if (this.lxCardKeepers.Count < 0x1c)
                    {
                        iDelay3 = 3;
                    }
                    if (this.lxCardKeepers.Count < 0xe)
                    {
                        iDelay3 = 2;
                    }
                    if (this.iCardAddCounter >= iDelay3)
                    {
                        this.iCardAddCounter = 0;
                        CardKeeper keeper2 = this.lxCardKeepers[0];
                        this.lxCardKeepers.RemoveAt(0);
                        keeper2.xCard.bToBeDestroyed = true;
                        Dictionary<ushort, SoG.Animation> dictionary4 = new Dictionary<ushort, SoG.Animation>();
                        // The card becomes a streak sprite, texture "EfeTest" plus 3 or 4, that
                        // fades in colour, is rotated to point at the ball centre (319, 81), and
                        // fades and scales out over 8.
                        dictionary4[0] = new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Card Room/EfeTest" + (SoG.CAS.RandomInVisual.Next(2) + 3)), new Vector2(4f, 2f), 4, 1, 9, 100, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);
                        SortedAnimated xCard = SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(keeper2.xCard.xTransform.v2Pos, 0, dictionary4));
                        SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent(xCard.xRenderComponent);
                        xCard.xRenderComponent.cColor = new Color(0xff, 0xec, 0x85);
                        xCard.xRenderComponent.cColor = Color.White;
                        // The target colour of the LerpToColor watcher depends on bRedFirst.
                        Color cFirstColor = new Color(0xff, 0xec, 0x85);
                        if (this.bRedFirst)
                        {
                            cFirstColor = new Color(0xff, 0x90, 0x8b);
                        }
                        SoG.Program.game._EntityMaster_AddWatcher(new LerpToColor(xCard.xRenderComponent, cFirstColor, 6, -1, false), true);
                        // A card 150 units from the ball gets scale 1.5, so farther cards produce
                        // longer streaks.
                        float fScale = Vector2.Distance(v6, xCard.xTransform.v2Pos) / 100f;
                        xCard.xRenderComponent.fRotation = SoG.Utility.Vector2ToRadiansReverse(v6 - keeper2.xCard.xTransform.v2Pos) - 1.57079637f;
                        SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xCard.xRenderComponent, 8, 1f, 0f), true);
                        SoG.Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(xCard.xRenderComponent, 8, fScale, true, 0, null), true);
                    }
                    // The camera shakes on every tick that still has cards left; with none left
                    // the machine moves to the burst.
                    if (this.lxCardKeepers.Count == 0)
                    {
                        this.iCardAddState = 12;
                        this.iCardAddCounter = 0;
                    }
                    else
                    {
                        SoG.CAS.Camera.SetShake(40);
                    }
                }
                else if (this.iCardAddState == 12)
                {
                    // At tick 26 the ball bursts. The level brightens to the full-wall value,
                    // particles scatter, and the catalyst appears at (319, 175) on the ground,
                    // drawn 94 units higher so that it shows at the ball's height of 81.
                    int iBurstTick = 0x1a;
                    if (this.iCardAddCounter == iBurstTick)
                    {
                        Vector2 v2BallCenter = new Vector2(319f, 81f);
                        SoG.CAS.Camera.SetShake(60);
                        // The camera top-left is subtracted to pass screen coordinates to the
                        // zoom. The same zoom is entered again at ticks 38 and 50.
                        SoG.Program.game.xRenderMaster.xCoolZoomControls.Enter(v2BallCenter - SoG.CAS.Camera.v2TopLeft, 30, 5, 50, 2, 0.3f, 0.1f, 0f);
                        this.SetDarknessBasedOnCards(0x29, 0.85f);
                        SoG.Program.game._EffectMaster_CreateParticleExplosion(v2BallCenter, new List<SortedAnimated.SortedAnimatedEffects> { SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall }, 0x28, 0f, 0f, 3f, 5f, 0.95f, 0x2d, 8, SoG.RenderMaster.SubRenderLayer.AboveAll);
                        SoG.Program.game._EffectMaster_CreateParticleExplosion(v2BallCenter, new List<SortedAnimated.SortedAnimatedEffects> { SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium }, 30, 1.0367256f, 0f, 3f, 4f, 0.95f, 0x2d, 8, SoG.RenderMaster.SubRenderLayer.AboveAll);
                        SoG.Program.game._EffectMaster_CreateParticleExplosion(v2BallCenter, new List<SortedAnimated.SortedAnimatedEffects> { SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig }, 20, 2.0734513f, 0f, 2.5f, 3f, 0.95f, 0x2d, 8, SoG.RenderMaster.SubRenderLayer.AboveAll);
                        this.xCatalyst = SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(319f, 175f), new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/Red/CatalystPulse"), new Vector2(9f, 10f), 4, 8, 0x13, 20, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[0])));
                        // Advancing the animation to tick 12 and updating once makes the first
                        // drawn frame come from mid-animation rather than frame 0.
                        this.xCatalyst.xRenderComponent.AsAnimated().fPassedTicks = 12f;
                        this.xCatalyst.xRenderComponent.Update();
                        this.xCatalyst.xRenderComponent.v2OffsetRenderPos.Y = v2BallCenter.Y - this.xCatalyst.xTransform.v2Pos.Y;
                        this.xCatalyst.xRenderComponent.fVirtualHeight = -10f;
                        this.xCatalyst.xRenderComponent.fAlpha = 1f;
                        // The sprite, its shadow and state 20 all share this transform, so moving
                        // it moves both images.
                        this.xCatalyst.xRenderComponent.xTransform = this.xCatalyst.xTransform;
                        this.rcCatalystShadow = new StaticRenderComponent(SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow"), this.xCatalyst.xTransform);
                        this.rcCatalystShadow.fScale = 0.4f;
                        SoG.Program.game.xRenderMaster.RegisterBelowSorted(this.rcCatalystShadow);
                    }
                    if (this.iCardAddCounter == (iBurstTick + 12))
                    {
                        SoG.Program.game.xRenderMaster.xCoolZoomControls.Enter(new Vector2(319f, 81f) - SoG.CAS.Camera.v2TopLeft, 30, 5, 50, 2, 0.3f, 0.1f, 0f);
                    }
                    if (this.iCardAddCounter == (iBurstTick + 0x18))
                    {
                        SoG.Program.game.xRenderMaster.xCoolZoomControls.Enter(new Vector2(319f, 81f) - SoG.CAS.Camera.v2TopLeft, 30, 5, 50, 2, 0.3f, 0.1f, 0f);
                    }
                    // From tick 27 one post-catalyst flame is added per tick, in slot order,
                    // refilling all 41 slots by tick 67. The state ends at tick 120.
                    if ((this.iCardAddCounter > iBurstTick) && (this.lxActiveFlames.Count < this.lv2CardSlotsTL.Count))
                    {
                        bool bPostCatalystVersion = true;
                        this.AddFlameAt(this.lv2CardSlotsTL[this.lxActiveFlames.Count], false, bPostCatalystVersion);
                    }
                    if (this.iCardAddCounter == 120)
                    {
                        this.iCardAddState = 13;
                        this.iCardAddCounter = 0;
                    }
                }
                else if (this.iCardAddState == 13)
                {
                    // Speed rises by 0.025 per tick up to 0.5 at tick 20. The offset starts at -94
                    // and moves toward 0.
                    float fSpeed = Math.Min((float)0.5f, (float)(iCardAddCounter * 0.025f));
                    if (this.xCatalyst.xRenderComponent.v2OffsetRenderPos.Y < -16f)
                    {
                        this.xCatalyst.xRenderComponent.v2OffsetRenderPos.Y += fSpeed;
                    }
                    else if (this.xCatalyst.xRenderComponent.v2OffsetRenderPos.Y < -13f)
                    {
                        // Between -16 and -13 the step shrinks with distance from -13: at -15,
                        // with full speed, it is 0.5 - 0.2 = 0.3.
                        this.xCatalyst.xRenderComponent.v2OffsetRenderPos.Y += fSpeed - (0.1f * (-this.xCatalyst.xRenderComponent.v2OffsetRenderPos.Y - 13f));
                    }
                    else
                    {
                        // Within 13 units of the ground, music returns to half volume, the machine
                        // idles and the cutscene's bBreak is cleared.
                        SoG.CAS.SoundSystem.AdjustMusicToSpecificVolumeMod(0.5f, 0.001f);
                        this.iCardAddState = 0;
                        SoG.Program.game.xCutsceneMaster.bBreak = false;
                    }
                }
                else if (this.iCardAddState == 20)
                {
                    // 40 ticks at 0.25 per tick lift the catalyst 10 units.
                    int iLiftTicks = 40;
                    if (this.iCardAddCounter < iLiftTicks)
                    {
                        this.xCatalyst.xTransform.v2Pos.Y -= 0.25f;
                    }
                }
            }
            else if (this.iCardAddCounter >= (60 + (SoG.CAS.NumberOfPlayers * 20)))
            {
                this.iCardAddState = 2;
                this.iCardAddCounter = 0;
            }
        }

        /// <summary>
        /// Called directly on the counting machine and through instruction 0 elsewhere.
        /// iDisplayCards is left alone, so state 2 animates only the new flames. A call during
        /// state 2 sends the machine back to the state 1 wait.
        /// </summary>
        public void CardAmountIncreased(int iNewAmount)
        {
            this.iCardsNow = iNewAmount;
            this.iCardAddState = 1;
            this.iCardAddCounter = 0;
            // A full wall quiets the music, turns off the level's first zoning field and adds a
            // "CARD" reason that disables teleports; instruction 11 undoes both.
            if (this.iCardsNow >= this.lv2CardSlotsTL.Count)
            {
                this.bWallWillFinish = true;
                SoG.CAS.SoundSystem.AdjustMusicToSpecificVolumeMod(0.1f, 0.001f);
                SoG.Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[0].bActive = false;
                SoG.Program.game.xLevelMaster.AddTeleportDisableReason("CARD");
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // The count arrives as a float and is truncated back to int.
                this.CardAmountIncreased((int)afParams[0]);
            }
            else if (byInstructionID == 1)
            {
                // Starts the card-to-catalyst sequence from a clean counter and resets the
                // add-speed counter.
                this.iCardAddState = 10;
                this.iCardAddCounter = 0;
                this.iCardsAddedThisVisit = 0;
            }
            else if (byInstructionID == 10)
            {
                // If a cutscene is already running, the call is ignored rather than loading a
                // second one.
                if (!SoG.Program.game.xCutsceneMaster.bInCutscene)
                {
                    SoG.Program.game.xCutsceneMaster.LoadCutscene(SoG.CutsceneLibrary.CutsceneID._MainStory_EndGame_GetCardCatalyst_Awakening);
                }
            }
            else if (byInstructionID == 11)
            {
                SoG.Program.game.xLevelMaster.RemoveTeleportDisableReason("CARD");
                SoG.Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[0].bActive = true;
            }
            else if (byInstructionID == 12)
            {
                // Puts the catalyst 22 units above the main character with a raised virtual height
                // and no render offset, hides its shadow, fades it in, and enters state 20 to lift
                // it.
                this.iCardAddState = 20;
                this.iCardAddCounter = 0;
                this.xCatalyst.xRenderComponent.fVirtualHeight = 100f;
                this.xCatalyst.xRenderComponent.v2OffsetRenderPos.Y = 0f;
                this.xCatalyst.xTransform.v2Pos = SoG.Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos + new Vector2(-1f, -22f);
                if (this.rcCatalystShadow != null)
                {
                    this.rcCatalystShadow.fAlpha = 0f;
                }
                SoG.Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(this.xCatalyst.xRenderComponent, 8, 1f, 0f, 0), true);
            }
            else if (byInstructionID == 13)
            {
                this.iCardAddState = 0;
                this.iCardAddCounter = 0;
                SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(this.xCatalyst.xRenderComponent, 20, 1f, 0f), true);
            }
            else if (byInstructionID == 14)
            {
                this.iCardAddState = 0;
                foreach (CardKeeper keeper in this.lxCardKeepers)
                {
                    keeper.xCard.bToBeDestroyed = true;
                }
                if (this.xCatalyst != null)
                {
                    this.xCatalyst.bToBeDestroyed = true;
                }
                if (this.rcCatalystShadow != null)
                {
                    this.rcCatalystShadow.Unregister();
                }
                for (int i = 0; i < this.lxActiveFlames.Count; i++)
                {
                    this.lxActiveFlames[i].bToBeDestroyed = true;
                }
                this.lxActiveFlames.Clear();
                for (int j = 0; j < this.lxLights.Count; j++)
                {
                    this.lxLights[j].bToBeDestroyed = true;
                }
                this.lxLights.Clear();
                for (int k = 0; k < this.lv2CardSlotsTL.Count; k++)
                {
                    this.AddFlameAt(this.lv2CardSlotsTL[k], true, true);
                }
                this.SetDarknessBasedOnCards(this.lv2CardSlotsTL.Count, 0.85f);
            }
            else if (byInstructionID == 15)
            {
                // Copies the level's darkness colour onto the first partition's overlay colour.
                SoG.Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[0].cOverlayColor = SoG.Program.game.xLevelMaster.xCurrentLevel.cDark;
            }
        }

        /// <summary>
        /// Stores the target count rather than iDisplayCards, so flames still waiting to be
        /// animated come back already lit on the next visit.
        /// </summary>
        public override void OnZoneOut()
        {
            SoG.CAS.SetPersistentValue("ConW", this.iCardsNow);
        }

        /// <summary>
        /// Motion state for one flying card. fCounter advances by fTimeWarp each state 10 tick, and
        /// state 11 takes the cards from the front of the list in the order they were created.
        /// </summary>
        public class CardKeeper
        {
            public int iGlitterCounter;
            public float fCounter;
            public SoG.SortedAnimated xCard;
            public Vector2 v2MainDirection;
            public float fTimeWarp;

            public CardKeeper(SoG.SortedAnimated xCard, Vector2 v2MainDirection, float fTimeWarp)
            {
                this.xCard = xCard;
                this.v2MainDirection = v2MainDirection;
                this.fTimeWarp = fTimeWarp;
            }
        }
    }
}
