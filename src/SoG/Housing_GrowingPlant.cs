/*
 * Runs a potted plant placed in a player's house that grows over the owner's play time and is then
 * swapped for its grown form. CreateBase picks the pot sprite and growth time from the owning
 * item's type. On the owner's machine, Update runs a single growth check: it either triggers the
 * swap or builds the sprout and cloud visuals for the elapsed fraction. Other peers get the same
 * results through a two-field network message (a byte kind and an int value), which the server
 * passes on. Growth state is shared through the owning HousingItem and its house, whose owning
 * player decides who computes growth locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;


namespace SoG
{
    /// <summary>
    /// An environment object tied one-to-one to a HousingItem in xOwnerItem. It owns several
    /// separate render objects (pot base, sprout, cloud, rain watcher), and OnDestroy tears them
    /// down.
    /// </summary>
    public class Housing_GrowingPlant : DynamicEnvironment
    {
        /// <summary>
        /// Owner's iTimePlayed value when the plant was planted. Zero means not yet recorded; the
        /// first growth check in Update then fills it in.
        /// </summary>
        public uint iPlantedAt;

        //HousingItem made from it
        public HousingItem xOwnerItem;
        
        //Interaction
        public DelegateInteractionTrigger xInteractTrigger;

        //Content
        public StaticRenderComponent rcBase;
        /// <summary>
        /// Sprout effect. UpdateGrowingAppearance uses a non-null value to mean the growth visuals
        /// already exist, so they are built at most once.
        /// </summary>
        public SortedAnimated xSprout;
        /// <summary>
        /// Rain cloud effect shown above the pot, positioned from the same transform as the plant.
        /// </summary>
        public SortedAnimated xCloud;
        /// <summary>
        /// Watcher created with this plant as its argument when the cloud is made; it is flagged
        /// for destruction along with the cloud.
        /// </summary>
        public Watchers.Watcher xCloudRainWatcher;


        /// <summary>
        /// Update counter that only advances once the owning item has a positive iUniqueID. It
        /// delays the owner's growth check until the count passes 10, and it fires the non-owner
        /// fallback when it equals 200.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Growth duration in the same units as owner.iTimePlayed, since Update compares it with
        /// the difference of two such values. CreateBase sets it as 3600 times a configured minute
        /// count, so a setting of 10 gives 36000.
        /// </summary>
        public int iTimeToGrow;
        /// <summary>
        /// Countdown in updates before the current snapshot is sent to peers. Zero means nothing is
        /// pending; OnHousingGUIExited sets it to 60.
        /// </summary>
        public byte bySendDataToNetworkIn = 0;

        /// <summary>
        /// Elapsed time last used to build the appearance. It is what gets sent to peers, so they
        /// build the same growth stage.
        /// </summary>
        int iTimeGrownSnapshot = 0;
        /// <summary>
        /// Makes the owner's growth check in Update run only once per instance.
        /// </summary>
        public bool bHasDoneInitialGrowthCheck;


        public void OnInteractedWith(PlayerView xPlayer)
        {
            PlayerView owner = xOwnerItem.xOwnerHouse.xOwningPlayer;
        }


        public override void Setup()
        {
            base.Setup();
            
        }

        /// <summary>
        /// The sprout, cloud, rain watcher and interaction trigger are separate objects, so each is
        /// flagged here. The base pot is unregistered from the render master it was registered with
        /// in CreateBase. Each step is null-checked because the visuals may not have been built
        /// yet.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (xCloud != null)
                xCloud.bToBeDestroyed = true;
            if (xCloudRainWatcher != null)
                xCloudRainWatcher.bToBeDestroyed = true;

            if (xSprout != null)
                xSprout.bToBeDestroyed = true;

            if (rcBase != null)
                rcBase.Unregister();

            if (xInteractTrigger != null)
                xInteractTrigger.bToBeDestroyed = true;
        }

        /// <summary>
        /// Builds the pot sprite and sets iTimeToGrow from the owning item's type. The early return
        /// keeps it from creating and registering a second base. Each branch sets a per-sprite
        /// vertical offset. The power flower and mother plant read their own grow-time settings;
        /// the other types share the standard one. A type that matches no branch leaves rcBase null
        /// and iTimeToGrow at its earlier value, which is 0 on a new instance.
        /// </summary>
        public void CreateBase()
        {
            if (rcBase != null)
                return;
            if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_Bloomo)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/BigStuff/PotBloomo"), xTransform);
                rcBase.v2Offset = new Vector2(-1, 9);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_Halloweed)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/BigStuff/PotHalloweed"), xTransform);
                rcBase.v2Offset = new Vector2(-1, 9);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_Moss)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/BigStuff/PotMoss"), xTransform);
                rcBase.v2Offset = new Vector2(-1,10);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_PoisonFlower)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/BigStuff/PotPoisonFlower"), xTransform);
                rcBase.v2Offset = new Vector2(-1, 7);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_PowerFlower)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/BigStuff/PotPowerFlower"), xTransform);
                // The offset works out to (-1, -1).
                rcBase.v2Offset = new Vector2(-1, 7-8);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_PowerFlower);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_MotherPlant)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/BigStuff/PotMotherplant"), xTransform);
                rcBase.v2Offset = new Vector2(0, 5);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Shruboss);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Cactus)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/PotCactus"), xTransform);
                rcBase.v2Offset = new Vector2(0, 3);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_SuperSalad)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/PotSuperSalad"), xTransform);
                rcBase.v2Offset = new Vector2(0, 3);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Tomato)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/PotTomato"), xTransform);
                rcBase.v2Offset = new Vector2(0, 3);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Lettuce)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/PotLettuce"), xTransform);
                rcBase.v2Offset = new Vector2(0, 3);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Carrot)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/PotCarrot"), xTransform);
                rcBase.v2Offset = new Vector2(0, 3);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Onion)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/PotOnion"), xTransform);
                rcBase.v2Offset = new Vector2(0, 3);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Jumpkin)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/PotJumpkin"), xTransform);
                rcBase.v2Offset = new Vector2(0, 3);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_OneHandWeaponPlant)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/PotBladePlant"), xTransform);
                rcBase.v2Offset = new Vector2(0, 6);
                iTimeToGrow = 3600 * SpellVariable.GetInt(SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard);
            }
             // When CAS.DebugAssert(true) returns true, the configured time is replaced by 3600*2
             // = 7200, whatever the plant type.
             if (CAS.DebugAssert(true))
            {
                iTimeToGrow = 3600*2;
            }

            // Registered after the branches so that whichever branch ran has set rcBase. OnDestroy
            // undoes this registration.
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcBase);
        }


        /// <summary>
        /// Sends a message with a byte kind and an int value through this entity's network channel.
        /// Kind 0 carries elapsed growth time and kind 2 means the plant is fully grown. Nothing is
        /// sent in a local-only session.
        /// </summary>
        public void CreateAndSendMessage(byte byMain, int iSub)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                return;

            OutMessage msg = CreateMessage();
            msg.Write(byMain);
            msg.Write(iSub);
            SendMessage(msg);
        }

        /// <summary>
        /// Applies a growth message from the owner. The owner ignores these because it computes
        /// growth itself in Update. Fields are read in the order CreateAndSendMessage writes them:
        /// byte, then Int32. Kind 0 builds the appearance for the received time, kind 2 queues the
        /// swap to the grown plant, and any other kind is only relayed.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            if (CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
                return;

            byte main = msg.ReadByte();
            int sub = msg.ReadInt32();

            if (main == 0)
            {
                UpdateGrowingAppearance(sub);
            }
            else if (main == 2)
            {
                ReplaceWithFullPlant();
            }



            // The server passes every received message on with the same kind and value, so peers
            // that only talk to the server also get the owner's updates.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                CreateAndSendMessage(main, sub);
            }
        }

        /// <summary>
        /// Builds the sprout and cloud for a given elapsed time. It returns at once if a sprout
        /// exists, so later calls, including later network updates, change nothing. The power
        /// flower gets its own staged sprout with a big cloud. Other big pots get the generic
        /// sprout with a big cloud, and small pots get the generic sprout with a small cloud.
        /// Offsets depend on the type.
        /// </summary>
        public void UpdateGrowingAppearance(int iTime)
        {
            if (xSprout != null)
                return;

            // Saved before building so that a later send after the housing GUI closes reports the
            // time this appearance was built from.
            iTimeGrownSnapshot = iTime;

            #region Appearance determinations
            int iSproutType = 1;
            int iCloudType = 1;
            //0=None, 1=small, 2=big

            Vector2 v2CloudOffset = Vector2.Zero;
            Vector2 v2SproutOffset = Vector2.Zero;
            // The power flower has no generic sprout (iSproutType 0), because it builds its own
            // multi-stage animation here.
            if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_PowerFlower)
            {
                iSproutType = 0;
                iCloudType = 2;

                // Each animation's instructions chain the stages. Animation 0 plays animation 1
                // when it ends, and animation 2 plays animation 3 when it ends. Animations 1 to 4
                // each begin with a GoToFrame (6, 7, 12, 27). Animation 4 also goes back to frame
                // 27 when it ends.
                Dictionary<ushort, Animation> dicAnims = new Dictionary<ushort, Animation>();
                    dicAnims[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Mt Bloom/Superflower/Growing/Down"), new Vector2(44, 46), 4, 5, 87, 69, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))});

                    dicAnims[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Mt Bloom/Superflower/Growing/Down"), new Vector2(44, 46), 4, 6, 87, 69, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 6))});

                    dicAnims[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Mt Bloom/Superflower/Growing/Down"), new Vector2(44, 46), 4, 10, 87, 69, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 7)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3))});

                    dicAnims[3] = new Animation(3, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Mt Bloom/Superflower/Growing/Down"), new Vector2(44, 46), 4, 18, 87, 69, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 12))});

                    dicAnims[4] = new Animation(4, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Mt Bloom/Superflower/Growing/Down"), new Vector2(44, 46), 4, 29, 87, 69, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 27)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 27))});

                // bDestroyAtEnd is cleared so the clamped animation stays on screen. Sharing the
                // plant's transform keeps the sprout at the pot's position.
                xSprout = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dicAnims));
                xSprout.bDestroyAtEnd = false;
                xSprout.xRenderComponent.fVirtualHeight = 10;
                xSprout.xRenderComponent.v2OffsetRenderPos += new Vector2(75-36,50-7-17);
                xSprout.xTransform = xSprout.xRenderComponent.xTransform = xTransform;

                // Picks a stage from the grown fraction, using strict comparisons. For example,
                // 5400 of 10800 gives 0.5, which is not above .5, so animation 2 is chosen. 9000
                // of 10800 gives about 0.83, which selects animation 4. A fraction of .3 or less
                // keeps the starting animation.
                float fTimeGrownRatio = (float)iTime / iTimeToGrow;
                if (fTimeGrownRatio > .8f)
                    xSprout.xRenderComponent.AsAnimated().SwitchAnimation(4);
                else if (fTimeGrownRatio > .5f)
                    xSprout.xRenderComponent.AsAnimated().SwitchAnimation(3);
                else if (fTimeGrownRatio > .3f)
                    xSprout.xRenderComponent.AsAnimated().SwitchAnimation(2);
                v2CloudOffset = new Vector2(39, -14f);
                
            }
                else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_Bloomo)
            {
                v2SproutOffset = new Vector2(20,2-5);
                // Each cloud offset is the sprout offset plus an upward shift, so the cloud sits
                // directly above the sprout. For Bloomo that is (20,-3) plus (0,-25), which gives
                // (20,-28).
                v2CloudOffset = v2SproutOffset + new Vector2(0,-25);
                iCloudType = 2;
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_Halloweed)
            {
                v2SproutOffset = new Vector2(20,2-5);
                v2CloudOffset = v2SproutOffset + new Vector2(0,-25);
                iCloudType = 2;
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_Moss)
            {
                v2SproutOffset = new Vector2(20,4-5);
                v2CloudOffset = v2SproutOffset + new Vector2(0,-29);
                iCloudType = 2;
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_PoisonFlower)
            {
                v2SproutOffset = new Vector2(20,15-7);
                v2CloudOffset = v2SproutOffset + new Vector2(0,-32);
                iCloudType = 2;
            }
                else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_MotherPlant)
            {
                v2SproutOffset = new Vector2(29,16-7);
                v2CloudOffset = v2SproutOffset + new Vector2(0,-32);
                iCloudType = 2;
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Cactus)
            {
                v2SproutOffset = new Vector2(9,1);
                v2CloudOffset = v2SproutOffset + new Vector2(0,-15);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_SuperSalad)
            {
                v2SproutOffset = new Vector2(9,1);
                v2CloudOffset = v2SproutOffset + new Vector2(0,-15);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Tomato)
            {
                v2SproutOffset = new Vector2(9,1);
                v2CloudOffset = v2SproutOffset + new Vector2(0,-15);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Lettuce)
            {
                v2SproutOffset = new Vector2(9,1);
                v2CloudOffset = v2SproutOffset + new Vector2(0,-15);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Carrot)
            {
                v2SproutOffset = new Vector2(9, 1);
                v2CloudOffset = v2SproutOffset + new Vector2(0, -15);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Onion)
            {
                v2SproutOffset = new Vector2(9, 1);
                v2CloudOffset = v2SproutOffset + new Vector2(0, -15);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Jumpkin)
            {
                v2SproutOffset = new Vector2(9, 1);
                v2CloudOffset = v2SproutOffset + new Vector2(0, -15);
            }
            else if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_OneHandWeaponPlant)
            {
                v2SproutOffset = new Vector2(9, -2);
                v2CloudOffset = v2SproutOffset + new Vector2(1, -18);
            }
     #endregion

            // Generic sprout for every type except the power flower. It scales in over a watcher,
            // and its frame freezes at a random point after frame 1 (the event's 40 to 100
            // arguments). Growth-stage selection uses the same thresholds as the power-flower
            // case.
            if (iSproutType == 1)
            {
                Dictionary<ushort, Animation> dicAnims = new Dictionary<ushort, Animation>();
                dicAnims[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/BigStuff/PotSprout"), new Vector2(6, 6), 4, 11, 13, 10, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 40, 100)) });

                xSprout = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dicAnims));
                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xSprout.xRenderComponent, 20, 0.0f), true);
                
                xSprout.bDestroyAtEnd = false;
                xSprout.xRenderComponent.fVirtualHeight = 10;
                xSprout.xRenderComponent.v2OffsetRenderPos += v2SproutOffset;
                xSprout.xTransform = xSprout.xRenderComponent.xTransform = xTransform;

                float fTimeGrownRatio = (float)iTime / iTimeToGrow;
                if (fTimeGrownRatio > .8f)
                    xSprout.xRenderComponent.AsAnimated().SwitchAnimation(4);
                else if (fTimeGrownRatio > .5f)
                    xSprout.xRenderComponent.AsAnimated().SwitchAnimation(3);
                else if (fTimeGrownRatio > .3f)
                    xSprout.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }



            // Kind 1 uses the small cloud sheet and kind 2 the big one; 0 would skip the cloud.
            // The cloud loops and stays on screen. The rain watcher receives this plant and is
            // kept in xCloudRainWatcher so OnDestroy can remove it.
            if (iCloudType > 0)
            {
                Dictionary<ushort, Animation> dicAnims = new Dictionary<ushort, Animation>();
                if (iCloudType == 1)
                {
                    dicAnims[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/BigStuff/PotCloud"), new Vector2(10, 12), 4, 12, 20, 14, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                }
                else
                {
                    dicAnims[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/BigStuff/PotCloudBig"), new Vector2(16, 18), 4, 12, 32, 20, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                }

                xCloud = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dicAnims));
                xCloud.bDestroyAtEnd = false;
                xCloud.xRenderComponent.v2OffsetRenderPos = v2CloudOffset;
                xCloud.xTransform = xCloud.xRenderComponent.xTransform = xTransform;
                xCloud.xRenderComponent.fVirtualHeight = 10;
                xCloud.xRenderComponent.fAlpha = .8f;
                xCloud.xRenderComponent.fAlpha = 1;
                xCloudRainWatcher = Program.game._EntityMaster_AddWatcher(new Watchers.RainingCloudWatcher(this), true);
            }
        }

        /// <summary>
        /// Swaps this growing plant for its grown item in the same house cell. The completed type
        /// is the growing type's enum value minus 5200 plus 5230, so every growing type maps to the
        /// type 30 values above it. For example, 5200 maps to 5230. The old item is removed before
        /// the replacement is created with the house and cell set, and the replacement is then
        /// added at the same cell. Only the owner saves and sends the house afterwards.
        /// </summary>
        public override void Recall()
        {
            bToBeDestroyed = true;
            ItemCodex.ItemTypes enDisplay = ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_Tomato;
            enDisplay = (ItemCodex.ItemTypes)((int)xOwnerItem.enType - 5200 + 5230);
            
            xOwnerItem.xOwnerHouse.RemoveItem(xOwnerItem.pOwnerCell, false);
            HousingItem rep = HousingItemCodex.GetBasicInstance(enDisplay);
            rep.SetBasicInfo(xOwnerItem.xOwnerHouse, xOwnerItem.pOwnerCell);
            rep.Create(true);
            xOwnerItem.xOwnerHouse.AddItem(xOwnerItem.pOwnerCell, rep);


            if (xOwnerItem.xOwnerHouse.xOwningPlayer == CAS.LocalPlayer)
            {
                xOwnerItem.xOwnerHouse.xHouseBagman.SaveAndSendSoon(4);
            }

        }



        /// <summary>
        /// Adds this plant to the entity master's lxToRecall list instead of swapping it here; the
        /// swap itself is done in Recall.
        /// </summary>
        public void ReplaceWithFullPlant()
        {
            Program.game.xEntityMaster.lxToRecall.Add(this);
        }


        /// <summary>
        /// Schedules a growth broadcast 60 updates later, through the countdown in Update.
        /// </summary>
        public void OnHousingGUIExited()
        {
            bySendDataToNetworkIn = 60;
        }
        public void OnHousingGUIEntered()
        {
        }

        /// <summary>
        /// Runs each frame. It keeps the pot tinted like the entity's own render component and
        /// advances the counter. On the owner's machine it runs the one-time growth check. It also
        /// handles the pending broadcast countdown and the non-owner fallback.
        /// </summary>
        public override void Update()
        {
            // Before an owning item is assigned, nothing here can run, since every later step
            // reads xOwnerItem.
            if (xOwnerItem == null)
                return;

            rcBase.cColor = xRenderComponent.cColor;

            if (xOwnerItem.iUniqueID > 0)
                iCounter++;

            PlayerView owner = xOwnerItem.xOwnerHouse.xOwningPlayer;
            // Only the owning player decides growth, after more than 10 counted updates. Every
            // other peer learns the result from messages.
            if (owner == CAS.LocalPlayer && iCounter > 10)
            {
                if (!bHasDoneInitialGrowthCheck)
                {
                    bHasDoneInitialGrowthCheck = true;

                    // A zero planting time is taken as a fresh planting. It is stamped from the
                    // owner's current play time and also stored on the owning
                    // GrowingPlantHousingItem.
                    if (iPlantedAt == 0)
                    {
                        iPlantedAt = owner.iTimePlayed;
                        (xOwnerItem as GrowingPlantHousingItem).iPlantedAtTime = iPlantedAt;
                    }

                    // Elapsed play time since planting. For example, planted at 100000 and now at
                    // 130000 gives 30000. With iTimeToGrow 36000, that builds the appearance at
                    // about 0.83, the last stage. At 136000 or later it would trigger the swap
                    // instead.
                    int iTimePassed = (int)(owner.iTimePlayed - iPlantedAt);
                    if (iTimePassed >= iTimeToGrow)
                    {
                        // Queues the local swap and tells peers with kind 2. The return skips the
                        // rest of this update for a plant that is being replaced.
                        ReplaceWithFullPlant();
                        CreateAndSendMessage(2, 0);
                        return;
                    }
                    else
                    {
                        UpdateGrowingAppearance(iTimePassed);
                    }
                }
            }

            // Counts down once per update and sends the snapshot when the count reaches zero. For
            // example, 60 set on GUI exit sends on the 60th update after it. The send uses
            // whatever snapshot the last appearance build saved.
            if (bySendDataToNetworkIn > 0)
            {
                if ((bySendDataToNetworkIn = (byte)(bySendDataToNetworkIn- 1)) == 0)
                {
                    CreateAndSendMessage(0, iTimeGrownSnapshot);
                }
            }

            // Fallback for non-owners. The equality check means it runs once, when the counter
            // reaches 200. It only has an effect if no growth message has built the sprout by
            // then, and in that case the plant is shown at zero elapsed time.
            if (owner != CAS.LocalPlayer && iCounter == 200)
            {
                UpdateGrowingAppearance(0);
            }
        }
    }
}
