/*
 * Plays an end-of-run cutscene as a frame-driven state machine: Update advances iState and
 * iCounter each frame, OnInstruction jumps between states on commands, and Render draws the screen
 * overlays. OnAdd builds a pool of item types from the inventory, run loot, treasure tables and
 * fixed pickups, and spawns the catalyst orb. Instruction 0 starts state 1, where up to 100 items
 * are drawn from the pools and become FlyingThing effects that scatter and then home in on the
 * orb. Once 100 have arrived, states 2 and 3 light the orb and show a darkened label screen, then
 * state 4 waits. Instruction 3 drops the orb onto the main character, and states 11 and 20 close
 * black bars over the screen.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    /// <summary>
    /// Cutscene bagman whose field values carry over between states, so OnAdd must run before
    /// OnInstruction or Update touch xCatalystOrb or xCurrentOnTop.
    /// </summary>
    public class RogueEndRoomBagman : Bagman
    {
        /// <summary>
        /// Frames spent in the current state; every state transition in Update and OnInstruction 0,
        /// 3 resets it to 0.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// 0 idle until instruction 0, 1 item spew, 2 reveal, 3 label overlay, 4 waiting for
        /// pickup, 10 orb drop, 11 short pause, 20 closing bars; Render draws only in 3 and 20.
        /// </summary>
        private int iState   = 0;

        /// <summary>
        /// Orb effect created in OnAdd; its animations 0 to 5 are the growth stages and 10 is the
        /// looping pulse.
        /// </summary>
        public SoG.SortedAnimated xCatalystOrb;
        /// <summary>
        /// Light effect created at frame 12 of state 2, centred on the same point as the orb.
        /// </summary>
        public SoG.SortedAnimated xCatalystLight;

        /// <summary>
        /// Wraps Render so it can be registered as a GUI render component in OnAdd.
        /// </summary>
        public SoG.DelegateRenderComponent delRender;

        public bool bCatalyst = false;
        /// <summary>
        /// Player whose sprite gets fVirtualHeight 30 during state 1; starts as the main character
        /// and moves to the next player slot every 30 frames.
        /// </summary>
        private SoG.PlayerView xCurrentOnTop;
        /// <summary>
        /// Count of FlyingThings created; spewing stops at 100, and the count also sets camera
        /// shake and, minus those still in flight, the orb's growth stage.
        /// </summary>
        public int iItemsSpewed  = 0;
        /// <summary>
        /// Phase counter for the orb's bob; taken modulo 120 it gives one sine cycle every 120
        /// frames.
        /// </summary>
        private int iCatalystFloat = 0;
        /// <summary>
        /// Frames until the spawn sound plays; instruction 4 sets it to 1, so the sound plays on
        /// the very next Update.
        /// </summary>
        private int iStartCatalystSpawnSoundIn = 0;

        /// <summary>
        /// Folder name under the catalyst textures, chosen in OnAdd from the run's active flags.
        /// </summary>
        private string sCatalystColor;

        /// <summary>
        /// Third pool, drawn from only when both lists below are empty, whether padding in OnAdd or
        /// spewing in Update.
        /// </summary>
        private List<SoG.ItemCodex.ItemTypes> lenUltraReserveList = new List<SoG.ItemCodex.ItemTypes>();
        /// <summary>
        /// First pool: eligible inventory types, one Card per album entry, fixed pickups, padded to
        /// at least 100 entries.
        /// </summary>
        private List<SoG.ItemCodex.ItemTypes> lenMainList = new List<SoG.ItemCodex.ItemTypes>();
        /// <summary>
        /// Second pool: items gotten during the run minus one occurrence of each type already in
        /// the main list.
        /// </summary>
        private List<SoG.ItemCodex.ItemTypes> lenReserveList = new List<SoG.ItemCodex.ItemTypes>();
        /// <summary>
        /// Items currently in flight; entries leave the list when they reach the orb.
        /// </summary>
        public List<FlyingThing> lxFlyingThings = new List<FlyingThing>();

        /// <summary>
        /// Draws in 640x360 GUI space. In state 3 a black veil fades in over 60 frames, the event
        /// label fades in over the next 60, and both fade out from frame 400.
        /// </summary>
        public void Render(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            if (this.iState == 3)
            {
                float fFade = 1;
                if (this.iCounter >= 400)
                {
                    // Fade-out runs from frame 400 to 460; at frame 430 fFade is 1 - 30/60 = 0.5.
                    fFade = ((1f - (this.iCounter - 400) / 60f));
                }

                float fVeilRent = 60;
                // Veil alpha ramps to 0.7 over 60 frames; at frame 30 fRent is 0.5, so the alpha
                // is 0.35.
                float fRent = System.Math.Min(this.iCounter / fVeilRent, 1);
                spriteBatch.Draw(SoG.RenderMaster.txNoTex, new Microsoft.Xna.Framework.Rectangle(0, 0, 640, 360), Microsoft.Xna.Framework.Color.Black * 0.7f * fRent * fFade);

                if (this.iCounter >= 60)
                {
                    int iScarCounter = this.iCounter - 60;
                    
                    float fEnvelope = 60;
                    // Label alpha starts at frame 60 and reaches full at frame 120; at frame 90 f
                    // is 0.5.
                    float f = System.Math.Min(iScarCounter / fEnvelope, 1);

                    Texture2D txEventLabel = SoG.RenderMaster.xLocalizedTextures.txArcadeMode_CatalystPower;
                    // Same flag order as sCatalystColor in OnAdd: Spellcut is checked first, so it
                    // wins when both flags are set.
                    if (SoG.CAS.WorldRogueLikeData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.RL_Triggered_Spellcut))
                    {
                        txEventLabel = SoG.RenderMaster.xLocalizedTextures.txArcadeMode_CatalystAwakening;
                    }
                    else if (SoG.CAS.WorldRogueLikeData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.RL_Triggered_Spellcut_Hard))
                    {
                        txEventLabel = SoG.RenderMaster.xLocalizedTextures.txArcadeMode_CatalystMortality;
                    }

                    // Nothing is drawn if the localized texture is null.
                    if (txEventLabel != null)
                    {
                        spriteBatch.Draw(txEventLabel, new Microsoft.Xna.Framework.Vector2(320, 161), null, Microsoft.Xna.Framework.Color.White * f * fFade, 0, SoG.Utility.PointToVector2(txEventLabel), 1, SpriteEffects.None, 0);
                    }
                }
            }
            else if (this.iState == 20)
            {
                // State 20 closes black bars from the top and bottom over 12 frames until each
                // covers 180 px, half of the 360-px height.
                int iCloseFromTop = 12;

                float f = System.Math.Min(1, iCounter / (float)iCloseFromTop);

                // At frame 6, f is 0.5 and each bar is 90 px tall; from frame 12 on the bars meet
                // at the middle.
                int rent = (int)(f * 180);
                spriteBatch.Draw(SoG.RenderMaster.txNoTex, new Microsoft.Xna.Framework.Rectangle(0, 0, 640, rent), Microsoft.Xna.Framework.Color.Black);
                // The bottom bar always has height 180 and starts at 360 - rent, so any part past
                // the screen bottom is off-screen.
                spriteBatch.Draw(SoG.RenderMaster.txNoTex, new Microsoft.Xna.Framework.Rectangle(0, 360 - rent, 640, 180), Microsoft.Xna.Framework.Color.Black);
            }
        }

		/// <summary>
		/// Registers the overlay, fills the three item pools, picks the catalyst colour and creates
		/// the orb effect; runs once before the cutscene instructions.
		/// </summary>
		public override void OnAdd()
		{
            this.delRender = new SoG.DelegateRenderComponent(this.Render);
            SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent(this.delRender);

            // Takes each inventory entry with a positive amount that is neither a key item nor
            // no-drop/no-trade, adding its type once regardless of amount.
            foreach(SoG.Inventory.DisplayItem xItem in SoG.CAS.LocalPlayer.xInventory.denxInventory.Values)
            {
                if (xItem.iAmount > 0 && !xItem.xItemDescription.lenCategory.Contains(SoG.ItemCodex.ItemCategories.KeyItem) && !xItem.xItemDescription.lenCategory.Contains(SoG.ItemCodex.ItemCategories.NoDropNoTrade))
                {
                    this.lenMainList.Add(xItem.xItemDescription.enType);
                }
            }

            // ToList makes a new list, so the removals below leave the session's record of run
            // loot untouched.
            this.lenReserveList = SoG.CAS.RogueLikeSession.henItemsGottenDuringRun.ToList<SoG.ItemCodex.ItemTypes>();

            for (int i = 0; i < this.lenMainList.Count; i++)
            {
                // List.Remove drops only the first match, so each main-list entry removes at most
                // one reserve entry.
                this.lenReserveList.Remove(this.lenMainList[i]);
            }

            // Treasure tiers 3, 4, 5, 1, 2 and 6 are merged; every one of these keys must exist in
            // dilenSourceNormalTreasure or the indexer throws.
            this.lenUltraReserveList = SoG.CAS.RogueLikeSession.dilenSourceNormalTreasure[3].ToList<SoG.ItemCodex.ItemTypes>();
            this.lenUltraReserveList.AddRange(SoG.CAS.RogueLikeSession.dilenSourceNormalTreasure[4]);
            this.lenUltraReserveList.AddRange(SoG.CAS.RogueLikeSession.dilenSourceNormalTreasure[5]);
            this.lenUltraReserveList.AddRange(SoG.CAS.RogueLikeSession.dilenSourceNormalTreasure[1]);
            this.lenUltraReserveList.AddRange(SoG.CAS.RogueLikeSession.dilenSourceNormalTreasure[2]);
            this.lenUltraReserveList.AddRange(SoG.CAS.RogueLikeSession.dilenSourceNormalTreasure[6]);
            
            // Add memory items.
            foreach(SoG.EnemyCodex.EnemyTypes enCard in SoG.CAS.LocalPlayer.xJournalInfo.henCardAlbum)
            {
                // One Card per album entry; which enemy the card belongs to is not used.
                this.lenMainList.Add(SoG.ItemCodex.ItemTypes.Card);
            }
            if (SoG.CAS.DebugAssert(true))
            {
                this.lenMainList.Add(SoG.ItemCodex.ItemTypes.Card);
                this.lenMainList.Add(SoG.ItemCodex.ItemTypes.Card);
                this.lenMainList.Add(SoG.ItemCodex.ItemTypes.Card);
                this.lenMainList.Add(SoG.ItemCodex.ItemTypes.Card);
                this.lenMainList.Add(SoG.ItemCodex.ItemTypes.Card);
            }

            // Fixed pickups total 8 + 5 + 3 + 8 + 5 + 7 = 36 entries.
            for (int i = 0; i < 8; i++)
            {
                this.lenMainList.Add(SoG.ItemCodex.ItemTypes._Special_SilverSkillPointPickup);
            }
            for (int i = 0; i < 5; i++)
            {
                this.lenMainList.Add(SoG.ItemCodex.ItemTypes._Special_TalentOrbPickup);
            }
            for (int i = 0; i < 3; i++)
            {
                this.lenMainList.Add(SoG.ItemCodex.ItemTypes._Special_GoldSkillPointPickup);
            }
            for (int i = 0; i < 8; i++)
            {
                this.lenMainList.Add(SoG.ItemCodex.ItemTypes._Coin_BigGold);
            }
            for (int i = 0; i < 5; i++)
            {
                this.lenMainList.Add(SoG.ItemCodex.ItemTypes._Coin_BigSilver);
            }
            for (int i = 0; i < 7; i++)
            {
                this.lenMainList.Add(SoG.ItemCodex.ItemTypes._Coin_SmallSilver);
            }

            // Pads the main list to 100, first without replacement from the reserve and then with
            // replacement from the ultra reserve, which must be non-empty if reached. With 20
            // inventory types and 4 cards plus the 36 pickups, 40 entries are drawn here.
            while (this.lenMainList.Count < 100)
            {
                if (this.lenReserveList.Count > 0)
                {
                    int iTemp = SoG.CAS.RandomInVisual.Next(this.lenReserveList.Count);
                    this.lenMainList.Add(this.lenReserveList[iTemp]);
                    this.lenReserveList.RemoveAt(iTemp);
                }
                else
                {
                    this.lenMainList.Add(this.lenUltraReserveList[SoG.CAS.RandomInVisual.Next(this.lenUltraReserveList.Count)]);
                }
            }

            // The state-1 cycle starts from the main character; xCurrentOnTop must be non-null
            // before Update reaches state 1.
            this.xCurrentOnTop = SoG.Program.game.xGameSessionData.xMainCharacter;
            // Green by default, Red for Spellcut, Blue for Spellcut_Hard; Spellcut is checked
            // first.
            this.sCatalystColor = "Green";
            if (SoG.CAS.WorldRogueLikeData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.RL_Triggered_Spellcut))
            {
                this.sCatalystColor = "Red";
            }
            else if (SoG.CAS.WorldRogueLikeData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.RL_Triggered_Spellcut_Hard))
            {
                this.sCatalystColor = "Blue";
            }

            // Animation 0 is a blank placeholder until instruction 1 switches to 1; 1 plays to its
            // end and then plays 2; 2, 3 and 4 each jump to a later frame at start and replay
            // themselves at end, so they loop as growth stages; 10 is the looping pulse used after
            // the reveal.
            Dictionary<ushort, SoG.Animation> dixCatalystCreateAnims = new Dictionary<ushort,SoG.Animation>();
            dixCatalystCreateAnims[0] = new SoG.Animation(0, 0, SoG.RenderMaster.txNullTex, new Vector2(3, 3), 4, 9, 7, 7, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, false, false);
            dixCatalystCreateAnims[1] = new SoG.Animation(1, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + this.sCatalystColor + "/Start"), new Vector2(12, 12), 4, 3,  23, 23, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, false, false, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.PlayAnimation, 2)));
            dixCatalystCreateAnims[2] = new SoG.Animation(2, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + this.sCatalystColor + "/Start"), new Vector2(12, 12), 4, 6,  23, 23, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, false, false, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.GoToFrame, 4)), new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.PlayAnimation, 2)));
            dixCatalystCreateAnims[3] = new SoG.Animation(3, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + this.sCatalystColor + "/Start"), new Vector2(12, 12), 4, 9,  23, 23, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, false, false, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.GoToFrame, 7)), new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.PlayAnimation, 3)));
            dixCatalystCreateAnims[4] = new SoG.Animation(4, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + this.sCatalystColor + "/Start"), new Vector2(12, 12), 4, 12, 23, 23, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, false, false, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.GoToFrame, 10)), new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.PlayAnimation, 4)));
            dixCatalystCreateAnims[5] = new SoG.Animation(5, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + this.sCatalystColor + "/Start"), new Vector2(12, 12), 4, 16, 23, 23, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, false, false, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.GoToFrame, 13)), new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.PlayAnimation)));
            dixCatalystCreateAnims[10] = new SoG.Animation(10, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + this.sCatalystColor + "/CatalystPulse"), new Vector2(9, 10), 4, 8, 19, 20, 0, 0, 8, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.IgnoreIfPlaying, false, false);

            // (320, 138) is also the point FlyingThing homes in on and where the light effect
            // appears.
            this.xCatalystOrb = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(new Vector2(320, 138), 0, dixCatalystCreateAnims));
            this.xCatalystOrb.xRenderComponent.fVirtualHeight = 15;
            // bDestroyAtEnd is cleared; state 10 destroys the orb by setting bToBeDestroyed.
            this.xCatalystOrb.bDestroyAtEnd = false;

            Texture2D txCatalystLight = SoG.CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + this.sCatalystColor + "/LightEffect");
		}

		/// <summary>
		/// Runs the per-frame logic of the current state, plus the delayed spawn sound and the orb
		/// bob, which are checked before the state branches.
		/// </summary>
		public override void Update()
		{
            if (this.iStartCatalystSpawnSoundIn > 0)
            {
                this.iStartCatalystSpawnSoundIn -= 1;
                if (this.iStartCatalystSpawnSoundIn == 0)
                {
                    // The cue is registered as pausable only when one is returned.
                    var cue = SoG.CAS.SoundSystem.PlayTrackableInterfaceCue("CatalystSpawn");
                    if (cue != null)
                    {
                        SoG.CAS.SoundSystem.RegisterAsPausable(cue);
                    }
                }
            }

            // The bob applies in states 3 to 9 while the pulse animation is active, so it stops
            // during the drop in state 10.
            if ((this.iState >= 3 && this.iState < 10) &&
                this.xCatalystOrb.xRenderComponent.AsAnimated().iActiveAnimation == 10)
            {
                this.iCatalystFloat++;
                // The per-frame step is a sine of 0.15 px amplitude; summed over a 120-frame cycle
                // it moves the orb about 2.9 px to each side of its start.
                this.xCatalystOrb.xRenderComponent.v2OffsetRenderPos.Y += ((float)System.Math.Sin((this.iCatalystFloat % 120) / 120f * (float)System.Math.PI * 2)) * 0.15f;
            }

            if (this.iState == 1)
            {
                this.iCounter++;

                // Sets how often players switch slide frames: every 6 frames at first, one frame
                // sooner every 120 frames, never below 2; frame 250 gives 6 - 2 = 4.
                int iSlideDowEvery = System.Math.Max(2, 6 - this.iCounter / 120);
                if (this.iCounter % iSlideDowEvery == 0)
                {
                    foreach(SoG.PlayerView xPlayer in SoG.Program.game.dixPlayers.Values)
                    {
                        // Cycles animations 73 to 76, moving on every 8 frames of iCounter, but
                        // only sampled on frames divisible by iSlideDowEvery.
                        xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(this.iCounter / 8 % 4 + 73));
                    }
                }

                // Every 30 frames, steps to the next player number modulo 4, skipping empty slots;
                // the loop ends once any slot returns a player, the current one included.
                if (this.iCounter % 30 == 0)
                {
                    byte _iPlayerIterator = this.xCurrentOnTop.xEntity.byPlayerNumberOnServer;
                    do
                    {
                       _iPlayerIterator = (byte)((_iPlayerIterator + 1) % 4);
                       this.xCurrentOnTop = SoG.Program.game._Player_GetPlayerViewByNumber(_iPlayerIterator);
                    }
                    while (this.xCurrentOnTop == null);

                    // Only the current player gets height 30; every other player is reset to 0, so
                    // one sprite at a time is drawn on top.
                    this.xCurrentOnTop.xEntity.xRenderComponent.fVirtualHeight = 30;
                    foreach (SoG.PlayerView xPlayer in SoG.Program.game.dixPlayers.Values)
                    {
                        if (xPlayer != this.xCurrentOnTop)
                        {
                            xPlayer.xEntity.xRenderComponent.fVirtualHeight = 0;
                        }
                    }
                }

                // From frame 30 players drift up 1 px per frame, slowing linearly to a floor of
                // 0.1 px at frame 57, and stop once their offset reaches -20; at frame 45 the step
                // is 0.5 px.
                int iRise1Interval = 30;
                if (this.iCounter >= iRise1Interval)
                {
                    // Rise them up.
                    int iTempCounter = (this.iCounter - iRise1Interval);
                    foreach (SoG.PlayerView xPlayer in SoG.Program.game.dixPlayers.Values)
                    {
                        if (xPlayer.xEntity.xRenderComponent.v2OffsetRenderPos.Y > -20)
                        {
                            xPlayer.xEntity.xRenderComponent.v2OffsetRenderPos.Y -= 1 * System.Math.Max(0.1f, (1-(iTempCounter / 30f)));
                        }
                    }
                }

                int iFlyStopInterval = 100;
                int iFlyinStartInterval = 90;
                // From frame 90 one item is spawned every third frame until 100 have left, so the
                // 100th leaves at frame 90 + 99 * 3 = 387.
                if (this.iCounter >= iFlyinStartInterval && this.iItemsSpewed < iFlyStopInterval && this.iCounter % 3 == 0)
                {
                    for (int i = 0; i < 1; i++)
                    {
                        // Glitter colour cycles autumn, winter, summer with the spew count.
                        if (this.iItemsSpewed % 3 == 0)
                        {
                            SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn, SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * (0.5f + (float)SoG.CAS.RandomInVisual.NextDouble()), 60)).xRenderComponent.fVirtualHeight = 100;
                        }
                        if (this.iItemsSpewed % 3 == 1)
                        {
                            SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter, SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * (0.5f + (float)SoG.CAS.RandomInVisual.NextDouble()), 60)).xRenderComponent.fVirtualHeight = 100;
                        }
                        if (this.iItemsSpewed % 3 == 2)
                        {
                            SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.Glitter_Small_Summer, SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * (0.5f + (float)SoG.CAS.RandomInVisual.NextDouble()), 60)).xRenderComponent.fVirtualHeight = 100;
                        }
                    }

                    // Takes from the main list first, then the reserve, then the ultra reserve;
                    // when all are empty, nothing spawns and iItemsSpewed stays put.
                    List<SoG.ItemCodex.ItemTypes> xChosenStack = null;
                    if (this.lenMainList.Count > 0)
                    {
                        xChosenStack = this.lenMainList;
                    }
                    else if (this.lenReserveList.Count > 0)
                    {
                        xChosenStack = this.lenReserveList;
                    }
                    else if (this.lenUltraReserveList.Count > 0)
                    {
                        xChosenStack = this.lenUltraReserveList;
                    }

                    if (xChosenStack != null)
                    {
                        // A random index is taken and removed, so the main and reserve entries are
                        // used without replacement.
                        int iRand          = SoG.CAS.RandomInVisual.Next(xChosenStack.Count);
                        SoG.ItemCodex.ItemTypes enItem = xChosenStack[iRand];
                        xChosenStack.RemoveAt(iRand);

                        // Starts at the local player's position plus render offset, so the item
                        // leaves from the lifted sprite, 10 px higher.
                        FlyingThing xThing = new FlyingThing(enItem, SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos + SoG.CAS.LocalPlayer.xEntity.xRenderComponent.v2OffsetRenderPos + new Vector2(0, -10));
                        this.lxFlyingThings.Add(xThing);

                        this.iItemsSpewed++;
                    }
                }

                if (this.iItemsSpewed > 0)
                {
                    // Shake is the spew count / 4, clamped to 15..36; 60 items gives 15, 100 items
                    // gives 25.
                    SoG.CAS.Camera.SetShake(System.Math.Max(15, System.Math.Min(36, this.iItemsSpewed / 4)));
                }
                else
                {
                    SoG.CAS.Camera.SetShake(15);
                }

                // Updates every item; after RemoveAt, i-- keeps the index on the item that moved
                // into the gap.
                for (int i = 0; i < this.lxFlyingThings.Count; i++)
                {
                    this.lxFlyingThings[i].Update();
                    if (this.lxFlyingThings[i].iState == -1)
                    {
                        // State -1 means the item reached the orb; its effect is flagged for
                        // destruction here, not in FlyingThing.
                        this.lxFlyingThings[i].xEffect.bToBeDestroyed = true;
                        this.lxFlyingThings.RemoveAt(i--);
                        // Add vfx: Orb color burst
                        SoG.SortedAnimated.SortedAnimatedEffects enColor = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall;

                        // Burst colour follows the same flags as the catalyst colour: summer by
                        // default, autumn for Spellcut, winter for Spellcut_Hard.
                        if (SoG.CAS.WorldRogueLikeData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.RL_Triggered_Spellcut))
                        {
                            enColor = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall;
                        }
                        else if (SoG.CAS.WorldRogueLikeData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.RL_Triggered_Spellcut_Hard))
                        {
                            enColor = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;
                        }

                        SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(this.xCatalystOrb.xTransform.v2Pos, enColor, SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual), 60)).xRenderComponent.fVirtualHeight = 100;
                        // Each arrival also leaves a ghost image of the orb.
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(this.xCatalystOrb.xTransform.v2Pos, this.xCatalystOrb.xRenderComponent, 0.03f, 0.5f, 0.02f));
                    }
                }

                // Items that have arrived at the orb: spawned minus still flying.
                int iFloatyBits = this.iItemsSpewed - this.lxFlyingThings.Count;
                // Growth stages: animation 3 from 30 arrivals and 4 from 60; the stage-3 check
                // runs only while the orb is on animation 2 or lower.
                if (this.xCatalystOrb.xRenderComponent.AsAnimated().iActiveAnimation <= 2)
                {
                    if (iFloatyBits >= 30) this.xCatalystOrb.xRenderComponent.AsAnimated().SwitchAnimation(3);
                }
                else if (this.xCatalystOrb.xRenderComponent.AsAnimated().iActiveAnimation == 3 &&
                    iFloatyBits >= 60)
                {
                    this.xCatalystOrb.xRenderComponent.AsAnimated().SwitchAnimation(4);
                }

                // When exactly 100 have arrived, the orb plays its final stage, all players return
                // to animation 73, xCutsceneMaster.bBreak is cleared and state 2 starts; the main
                // list's 100-entry padding makes this count reachable.
                if (iFloatyBits == 100)
                {
                    this.xCatalystOrb.xRenderComponent.AsAnimated().SwitchAnimation(5);
                    this.iState = 2;
                    this.iCounter = 0;
                    SoG.Program.game.xCutsceneMaster.bBreak = false;
                    foreach (SoG.PlayerView xPlayer in SoG.Program.game.dixPlayers.Values)
                    {
                        xPlayer.xEntity.xRenderComponent.SwitchAnimation(73);
                    }
                }
		    }
            else if (this.iState == 2)
            {
                // Lifted players fall back with speed iCounter / 7 px per frame, so they
                // accelerate, and are clamped at offset 0.
                this.iCounter++;
                foreach (SoG.PlayerView xPlayer in SoG.Program.game.dixPlayers.Values)
                {
                    if (xPlayer.xEntity.xRenderComponent.v2OffsetRenderPos.Y < 0)
                    {
                        xPlayer.xEntity.xRenderComponent.v2OffsetRenderPos.Y += (this.iCounter / 7f);
                        if (xPlayer.xEntity.xRenderComponent.v2OffsetRenderPos.Y > 0)
                        {
                            xPlayer.xEntity.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        }
                    }
                }

                // State 2 timeline: frame 8 the named NPC's animation 5, frame 12 the light
                // effect, frame 16 shake 44, frame 32 the pulse animation and hover cue, frame 62
                // state 3.
                int iSpotHighlight = 12;
                int iAppearFromDarkness = iSpotHighlight + 20;
                if (this.iCounter == iSpotHighlight)
                {
                    Texture2D txCatalystLight = SoG.CAS.GlobalContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + this.sCatalystColor + "/LightEffect");
                    this.xCatalystLight = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(new Vector2(320, 138), new SoG.Animation(0, 0, txCatalystLight, new Vector2(127, 116), 4, 12, 255, 150, 0, 0, 6, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true)));
                    this.xCatalystLight.xRenderComponent.fVirtualHeight = 12;
                }

                // Four frames before the light appears, the Halloween_Bishop entity switches to
                // animation 5.
                if (this.iCounter == iSpotHighlight - 4)
                {
                    (SoG.CAS.GetNamedEntity(SoG.NPCCodex.NPCTypes.Halloween_Bishop) as SoG.NPC).xRenderComponent.SwitchAnimation(5);
                }

                if (this.iCounter == iAppearFromDarkness - 16)
                {
                    SoG.CAS.Camera.SetShake(44);
                }

                if (this.iCounter == iAppearFromDarkness)
                {
                    // The pulse animation also starts the bob at the top of Update on later
                    // frames.
                    this.xCatalystOrb.xRenderComponent.AsAnimated().SwitchAnimation(10);
                    this.cueHover = SoG.CAS.SoundSystem.PlayTrackableInterfaceCue("CatalystHover");
                }

                // The orb's render component moves to the above-all list for state 3 and returns
                // to the sorted list at frame 500 of that state.
                if (this.iCounter == iAppearFromDarkness + 30)
                {
                    this.iState   = 3;
                    this.iCounter = 0;

                    this.xCatalystOrb.xRenderComponent.Unregister();
                    SoG.Program.game.xRenderMaster.RegisterAboveAllRenderComponent(this.xCatalystOrb.xRenderComponent);
                    return; // Yes return.
                }
            }
            else if (this.iState == 3)
            {
                this.iCounter++;

                // Pressing Action before frame 400 jumps straight to the fade-out; after that
                // input is ignored.
                if (SoG.Program.game.xInput_Menu.Action.bDown && this.iCounter < 400)
                {
                    this.iCounter = 400;
                }

                // Frame 500 comes 40 frames after the 60-frame fade ends; state 4 has no branch
                // here and waits for instruction 3.
                if (this.iCounter == 500)
                {
                    this.xCatalystOrb.xRenderComponent.Unregister();
                    SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(this.xCatalystOrb.xRenderComponent);

                    this.iState = 4; // Waiting for pickup.
                    SoG.Program.game.xCutsceneMaster.bBreak = false;
                    return; // Yes return.
                }
            }
            else if (this.iState == 10)
            {
                this.iCounter++;

                // State 10 drops the orb 8 px per frame, leaving ghost images, while it is above
                // the main character.
                if (xCatalystOrb.xTransform.v2Pos.Y < SoG.Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos.Y)
                {
                    SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(this.xCatalystOrb.xTransform.v2Pos, this.xCatalystOrb.xRenderComponent, Color.White, 0.03f, 0.5f));

                    this.xCatalystOrb.xTransform.v2Pos.Y += 8;

                    // Lands once within 12 px above the character: starting at 138 with the
                    // character at 200, the orb lands at 194 after 7 steps.
                    if (xCatalystOrb.xTransform.v2Pos.Y > SoG.Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos.Y - 12)
                    {
                        // Landing spawns 5 small and 5 medium particles, a growing ghost of the
                        // main character, shake 54, and destroys the orb.
                        for (int i = 0; i < 5; i++)
                        {
                            SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(this.xCatalystOrb.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall, SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual), 60)).xRenderComponent.fVirtualHeight = 100;
                            SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(this.xCatalystOrb.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium, SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual), 60)).xRenderComponent.fVirtualHeight = 100;
                        }
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_PlayerGhostImage_Grow(SoG.Program.game.xGameSessionData.xMainCharacter, 0.07f));

                        this.iState   = 11; // Wait at zero-Z
                        this.iCounter = 0;;
                        SoG.CAS.Camera.SetShake(54);
                        this.xCatalystOrb.bToBeDestroyed = true;
                        return; // Yes return.
                    }
                }
            }
            else if (this.iState == 11)
            {
                // 12-frame pause before the closing bars of state 20.
                this.iCounter++;
                if (this.iCounter == 12)
                {
                    this.iState   = 20;
                    this.iCounter = 0;
                    return; // Yes return.
                }
            }
            else if (this.iState == 20)
            {
                this.iCounter++;
                // The bars finish closing at frame 12; xCutsceneMaster.bBreak is cleared at frame
                // 30.
                if (this.iCounter == 30)
                {
                    SoG.Program.game.xCutsceneMaster.bBreak = false;
                }
            }
		}

        /// <summary>
        /// Hover sound started in state 2 and stopped by instruction 3 when it is non-null.
        /// </summary>
        SoG.SoundSystem.CueWrapper cueHover;

        /// <summary>
        /// Cutscene commands: 0 starts the spew, 1 starts the orb's creation animation, 2 ends the
        /// run, 3 starts the orb drop, 4 schedules the spawn sound; any other id is ignored.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.iState   = 1;
                this.iCounter = 0;
            }
            else if (byInstructionID == 1) // Catalyst Start
            {
                this.xCatalystOrb.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
            else if (byInstructionID == 2) // Catalyst End
            {
                // Both flags are set before _State_GameOver is called.
                SoG.Program.game.xStateMaster.xGameOverControl.bDoNotTintNextGameOver = true;
                SoG.CAS.RogueLikeSession.bHasTimeShiftCrystal = false;
                SoG.Program.game._State_GameOver();

                // Each active spell instance gets OnDestroy before the dictionary is cleared.
                foreach (SoG.ISpellInstance xInstance in SoG.Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    xInstance.OnDestroy();
                }

                SoG.Program.game.xEntityMaster.dixActiveSpellInstances.Clear();
            }
            else if (byInstructionID == 3)
            {
                this.iState = 10;
                this.iCounter = 0;

                if (this.cueHover != null)
                {
                    this.cueHover.Stop();
                }

                SoG.CAS.SoundSystem.PlayInterfaceCue("CatalystReceive");
            }
            else if (byInstructionID == 4)
            {
                // Update decrements before testing for 0, so a value of 1 plays the sound on the
                // next frame.
                this.iStartCatalystSpawnSoundIn = 1;
            }
		}

        /// <summary>
        /// One spewed item: its effect scatters for 60 frames and then homes in on the orb point;
        /// the owning bagman destroys the effect when iState becomes -1.
        /// </summary>
        public class FlyingThing
        {
            public SoG.ItemCodex.ItemTypes enItemType;

            public int iCounter;
            public int iState; // -1 destroy, 0 travel, 1 home in
            public SoG.SortedAnimated xEffect;

            /// <summary>
            /// Set only for generic items; cards and coins keep 0 and do not spin.
            /// </summary>
            public float fRotationSpeed;

            /// <summary>
            /// Current per-frame velocity in phase 0, decaying each frame.
            /// </summary>
            public Vector2 v2InitialDirection;
            public Vector2 v2Position;

            /// <summary>
            /// Creates the item's effect at v2Position and picks a random start velocity whose Y
            /// points down the screen.
            /// </summary>
            public FlyingThing(SoG.ItemCodex.ItemTypes enItemType, Vector2 v2Position)
            {
                this.enItemType  = enItemType;
                this.v2Position  = v2Position;
                this.v2InitialDirection  = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual);
                // Negative Y is flipped and anything below 0.2 is raised to 0.2, so no item starts
                // moving upward or sideways only.
                if (this.v2InitialDirection.Y < 0)
                {
                    this.v2InitialDirection.Y *= -1;
                }

                if (this.v2InitialDirection.Y <= 0.2f)
                {
                    this.v2InitialDirection.Y = 0.2f;
                }

                // Speed multipliers by kind: cards 2, coins 2.5, other items 3.
                if (enItemType == SoG.ItemCodex.ItemTypes.Card)
                {
                    this.xEffect = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(v2Position, new SoG.Animation(0, 0, SoG.CAS.GlobalContent.Load<Texture2D>("Items/Card/Card"), new Vector2(7, 7), 4, 12, 15, 15, 0, 0, 30, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true)));
                    this.xEffect.xRenderComponent.fVirtualHeight = 200;
                    this.v2InitialDirection *= 2f;
                }
                else
                {
                    SoG.Animation xAnim;
                    // Coin range is First inclusive, Last exclusive; a coin in range that is not
                    // small silver, small gold or big silver gets the big gold texture.
                    if (enItemType >= SoG.ItemCodex.ItemTypes.__ValueCoins_First && enItemType < SoG.ItemCodex.ItemTypes.__ValueCoins_Last)
                    {
                        xAnim = null;

                        if (enItemType == SoG.ItemCodex.ItemTypes._Coin_SmallSilver)
                        {
                            xAnim = new SoG.Animation(0, 0, SoG.CAS.GlobalContent.Load<Texture2D>("Items/Coins/SmallSilver"), new Vector2(4, 4), 4, 6, 7, 7, 0, 0, 10, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.UseAnimationDefault, true, true);
                        }
                        else if (enItemType == SoG.ItemCodex.ItemTypes._Coin_SmallGold)
                        {
                            xAnim = new SoG.Animation(0, 0, SoG.CAS.GlobalContent.Load<Texture2D>("Items/Coins/SmallGold"), new Vector2(4, 4), 4, 6, 7, 7, 0, 0, 10, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.UseAnimationDefault, true, true);
                        }
                        else if (enItemType == SoG.ItemCodex.ItemTypes._Coin_BigSilver)
                        {
                            xAnim = new SoG.Animation(0, 0, SoG.CAS.GlobalContent.Load<Texture2D>("Items/Coins/BigSilver"), new Vector2(5, 5), 4, 6, 10, 10, 0, 0, 10, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.UseAnimationDefault, true, true);
                        }
                        else
                        {
                            xAnim = new SoG.Animation(0, 0, SoG.CAS.GlobalContent.Load<Texture2D>("Items/Coins/BigGold"), new Vector2(5, 5), 4, 6, 10, 10, 0, 0, 10, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.UseAnimationDefault, true, true);
                        }

                        this.xEffect = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(v2Position, xAnim));
                        this.xEffect.xRenderComponent.fVirtualHeight = 200;
                        this.v2InitialDirection *= 2.5f;
                    }       
                    else
                    {
                        SoG.ItemDescription xItem = SoG.ItemCodex.GetItemDescription(enItemType);

                        // Other items use their display image as a single-frame animation and get
                        // a FadeInRenderComponent watcher.
                        this.xEffect = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(v2Position, new SoG.Animation(0, 0, xItem.txDisplayImage, SoG.Utility.PointToVector2(xItem.txDisplayImage), 4, 1, xItem.txDisplayImage.Width, xItem.txDisplayImage.Height, 0, 0, 1, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true)));
                        this.xEffect.xRenderComponent.fVirtualHeight = 200;
                        SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(this.xEffect.xRenderComponent, 8, 1f, 0, 0), false);
                        // Magnitude is in [0, 0.4) per frame and the sign is a coin flip.
                        this.fRotationSpeed = ((float)SoG.CAS.RandomInVisual.NextDouble()) * 0.4f * (SoG.CAS.RandomInVisual.Next(2) == 0 ? 1 : -1);
                        this.v2InitialDirection *= 3f;
                    }
                }

            }

            /// <summary>
            /// Advances one frame: phase 0 drifts and spins for 60 frames, phase 1 homes in until
            /// within 5 px of the orb point and then sets -1.
            /// </summary>
            public void Update()
            {
                this.iCounter++;
                if (this.iState == 0)
                {
                    this.xEffect.xRenderComponent.fRotation += this.fRotationSpeed;

                    this.xEffect.xTransform.v2Pos += this.v2InitialDirection;
                    // With 2% decay, 60 frames move the item about 35 times its start velocity in
                    // total, since (1 - 0.98^60) / 0.02 is about 35.1.
                    this.v2InitialDirection *= 0.98f;

                    if (this.iCounter == 60)
                    {
                        this.iState = 1;
                        this.iCounter = 0;
                    }
                }
                else if (this.iState == 1)
                {
                    // (320, 138) matches the orb's spawn point in OnAdd.
                    Vector2 v2HomeInPos = new Vector2(320, 138);
                    float   fDestroyDistance = 5;
                    float   fScaleStartDistance = 80;

                    float dist = Vector2.Distance(v2HomeInPos, this.xEffect.xTransform.v2Pos);
                    // The arrival check runs before the move, so arrival is seen on the frame
                    // after coming within 5 px.
                    if (dist < fDestroyDistance)
                    {
                        this.iState = -1;
                        return;
                    }

                    Vector2 v2Direction = SoG.Utility.Normalize(v2HomeInPos - this.xEffect.xTransform.v2Pos);
                    // Moves a fixed 5 px per frame, so an item 100 px away arrives in about 20
                    // frames.
                    this.xEffect.xTransform.v2Pos += v2Direction * fDestroyDistance; // Move faster in state 1.

                    if (dist < fScaleStartDistance)
                    {
                        // Within 80 px the scale shrinks linearly from 1 to 0.3; at 40 px it is
                        // 0.3 + 0.7 * 0.5 = 0.65.
                        float f = (dist / fScaleStartDistance);
                        this.xEffect.xRenderComponent.fScale = 0.3f + 0.7f * f;
                    }

                    // Leaves a ghost image every 6 frames while homing.
                    if (this.iCounter % 6 == 0) 
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(this.xEffect.xTransform.v2Pos, this.xEffect.xRenderComponent));
                }
            }
        }
    }
}
