/*
 * Shows one weapon on a house stand, in a one-handed or two-handed variant, and keeps that choice
 * in step across the network. When the local player owns the house, interacting opens a take or
 * place query dialogue, or a wrong-size notice. NewWeapon and RemoveWeapon swap the displayed
 * sprite and add or remove a glow light for a few weapons. When the caller is the owner or the
 * server, they also send a two-field message, and the owner saves the house.
 * OnAdvancedNetworkMessage applies incoming changes on other machines, and the server passes them
 * on. Setup must run before Update or NewWeapon, because it creates the weapon render component
 * they both use.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;

namespace SoG
{
    public class Housing_WeaponStand : DynamicEnvironment
    {
        /// <summary>
        /// Housing item this stand belongs to. Its house supplies the owning player, the bagman
        /// used for saving and shop detection, and the item width and cell size used to mirror the
        /// light offset.
        /// </summary>
        public HousingItem xOwnerItem;
        /// <summary>
        /// Within this class it is only touched in OnDestroy, where it is marked for destruction if
        /// set.
        /// </summary>
        public DelegateInteractionTrigger xInteractTrigger;
        /// <summary>
        /// Draws either the current weapon sprite or the empty-stand sprite. It is null until Setup
        /// runs, and Update and NewWeapon use it without a null check.
        /// </summary>
        public StaticRenderComponent rcCurrentWeaponRenderComponent;
        /// <summary>
        /// Picks the variant. It decides which weapon category is accepted, which Empty texture is
        /// shown, the virtual height passed to the watcher in Setup, and which range of item values
        /// the shop cycle uses.
        /// </summary>
        public bool bForOneHanded = true;
        /// <summary>
        /// Null means the stand is empty, and OnInteractedWith offers to take a weapon only when
        /// this is not Null.
        /// </summary>
        public ItemCodex.ItemTypes enCurrentWeapon = ItemCodex.ItemTypes.Null;

        /// <summary>
        /// Exists only while a weapon with a glow is shown: the two laser swords, the lantern or
        /// the laser claymore. NewWeapon and RemoveWeapon mark it for destruction and clear this
        /// reference before anything else.
        /// </summary>
        public DynamicLight xLight;
        /// <summary>
        /// Keeps the light at a fixed offset from the stand's render offset. Update mirrors its X
        /// whenever the sprite flips, but only while xLight is not null.
        /// </summary>
        public Watchers.MatchRenderOffsetWatcher xLightOffsetWatcher;

        /// <summary>
        /// Frame counter for the shop display cycle. It only advances while the shop condition in
        /// Update holds.
        /// </summary>
        public int iInShopCounter;

        /// <summary>
        /// Set to true whenever a take or place query line is opened. This class never sets it back
        /// to false.
        /// </summary>
        public bool bAwaitingReply;

        /// <summary>
        /// Only acts on the machine of the house owner. With a weapon on the stand it always asks
        /// to take it. With an empty stand it needs a held weapon, meaning an xBufferWeapon that is
        /// not null and not Null. If the player holds nothing, nothing happens.
        /// </summary>
        public void OnInteractedWith(PlayerView xPlayer)
        {
            if (xOwnerItem.xOwnerHouse.xOwningPlayer == CAS.LocalPlayer)
            {
                if (enCurrentWeapon != ItemCodex.ItemTypes.Null)
                {
                    // The dialogue is entered first, so that xCurrentDialogue refers to it. The
                    // query script is then attached to its first line.
                    Program.game._Dialogue_EnterCustomDialogueLine(CAS.GetLibraryText("NoticesAndTips", "Housing_WeaponStand_TakeWeapon"), false);
                    Program.game.xDialogueSystem.xCurrentDialogue.lxDialogueLines[0].lsOnScripts.Add("Query TakeWeapon");
                    // Clears the pressed state of the menu action so the press that opened this
                    // dialogue is used up here.
                    Program.game.xInput_Menu.Action.bPressed = false;
                    bAwaitingReply = true;
                }
                else if (CAS.LocalPlayer.xEquipment.xBufferWeapon != null && CAS.LocalPlayer.xEquipment.xBufferWeapon.enItemType != ItemCodex.ItemTypes.Null)
                {
                    // A two-handed weapon fits only when bForOneHanded is false, and a one-handed
                    // weapon only when it is true. Any other pairing, or any other category, gets
                    // the wrong-size notice and no query.
                    if ((CAS.LocalPlayer.xEquipment.xBufferWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.TwoHanded && !bForOneHanded) ||
                        (CAS.LocalPlayer.xEquipment.xBufferWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.OneHanded && bForOneHanded))
                    {
                        Program.game._Dialogue_EnterCustomDialogueLine(CAS.GetLibraryText("NoticesAndTips", "Housing_WeaponStand_PlaceWeapon"), false);
                        Program.game.xDialogueSystem.xCurrentDialogue.lxDialogueLines[0].lsOnScripts.Add("Query PlaceWeapon");
                        Program.game.xInput_Menu.Action.bPressed = false;
                        bAwaitingReply = true;
                    }
                    else
                        Program.game._Dialogue_EnterCustomDialogueLine(CAS.GetLibraryText("NoticesAndTips", "Housing_WeaponStand_WrongSize"), false);
                }
            }
        }
        /// <summary>
        /// In LocalOnly play this does nothing. Otherwise it writes a byte for the kind and then an
        /// int for the item. OnAdvancedNetworkMessage must read them in that same order.
        /// </summary>
        public void CreateAndSendMessage(byte byMain, int iSub)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                return;
            OutMessage om = CreateMessage();
            om.Write(byMain);
            om.Write(iSub);
            SendMessage(om);
        }
        /// <summary>
        /// The owner ignores incoming changes, so its own state wins. Kind 0 places the item whose
        /// value is iSub, and kind 1 empties the stand. Any other kind changes nothing locally but
        /// is still relayed by a server. Changes are applied with bSend false, so NewWeapon and
        /// RemoveWeapon do not send on their own. For example, a client owner places a sword and
        /// sends (0, sword). The server applies it, then calls CreateAndSendMessage with the same
        /// pair so the other players get it.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            if(CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
                return;
            byte byMain = msg.ReadByte();
            int iSub = msg.ReadInt32();

            if (byMain == 0)
                NewWeapon((ItemCodex.ItemTypes)iSub, false);
            else if (byMain == 1)
                RemoveWeapon(false);

            //Propagate to all
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                CreateAndSendMessage(byMain, iSub);
        }


        /// <summary>
        /// Stores the new type, then destroys any old light first. This way, switching from a laser
        /// sword to a plain one drops the glow. Passing Null returns early: the texture, the
        /// message and the save are all skipped, which leaves the empty sprite to RemoveWeapon. A
        /// type that matches no branch keeps the previous texture but is still sent and saved.
        /// </summary>
        public void NewWeapon(ItemCodex.ItemTypes enNewWeapon, bool bSend = true)
        {
            enCurrentWeapon = enNewWeapon;
            if (xLight != null)
            { xLight.bToBeDestroyed = true; xLight = null; }

            if (enCurrentWeapon == ItemCodex.ItemTypes.Null)
                return;

            // One branch per weapon type chooses its stand sprite. One-handed textures come from
            // the WeaponStand1H folder and two-handed ones from WeaponStand2H.
            if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_AncientFan)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Fan");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_AutumnSword)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/AutumnSword");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_BambooSword)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Bamboo");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_CarrotSword)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/CarrotSword");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_IronSword)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/IronSword");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_LaserSword)
            {
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/LaserSwordGreen");

                // The light shares the stand's transform and uses the OmniLightRad100 light
                // source. It is scaled to 0.15, mounted on this stand, fades out when destroyed
                // and flickers by 0.1 every 6 ticks. The watcher keeps it offset by (7, -1) from
                // the stand.
                xLight = new DynamicLight();
                xLight.xRenderComponent.xTransform = xTransform;
                xLight.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, Program.GetTheGame().xRenderMaster.dstxLightSources["OmniLightRad100"], new Vector2(100, 100), 4, 1, 200, 200, 0, 0, 1, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xLight.SetScale(0.15f);
                xLight.SetAlpha(1);
                xLight.xMountObject = this;
                xLight.enDestructionType = DynamicLight.DestructionType.Fade;
                xLight.fFlicker = 0.1f;
                xLight.iFlickerInterval = 6;
                xLightOffsetWatcher = (Watchers.MatchRenderOffsetWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(xRenderComponent, xLight.xRenderComponent, new Vector2(7, -1)));
                Program.GetTheGame()._DynamicLight_CreateDynamicLight(xLight);
            }
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_Morningstar)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/MorningStar");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_Pickaxe)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/PickAxe");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_RedFlowerWhip)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/RedFlower");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_RedLaserSword)
            {
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/LaserSwordRed");

                // Same light setup as the green laser sword, with the same scale, flicker and (7,
                // -1) offset.
                xLight = new DynamicLight();
                xLight.xRenderComponent.xTransform = xTransform;
                xLight.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, Program.GetTheGame().xRenderMaster.dstxLightSources["OmniLightRad100"], new Vector2(100, 100), 4, 1, 200, 200, 0, 0, 1, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xLight.SetScale(0.15f);
                xLight.SetAlpha(1);
                xLight.xMountObject = this;
                xLight.enDestructionType = DynamicLight.DestructionType.Fade;
                xLight.fFlicker = 0.1f;
                xLight.iFlickerInterval = 6;
                xLightOffsetWatcher = (Watchers.MatchRenderOffsetWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(xRenderComponent, xLight.xRenderComponent, new Vector2(7, -1)));
                Program.GetTheGame()._DynamicLight_CreateDynamicLight(xLight);
            }
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_Rod)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Rod");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_RubyRod)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/RubyRod");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_Scimitar)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Scimitar");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_SteelSword)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/SteelSword");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_Stinger)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Stinger");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_ToyWand)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Wand");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_WoodenSword)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/WoodenSword");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_Mace)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Mace");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_MarinoRapier)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Rapier");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_EggstraDeliciousRecipes)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/CookBook");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_BestOfEggstraDeliciousRecipes)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/CookBookRed");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_TheQuill)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Quill");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_WarlockRod)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/ScepterBlue");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_SkeletonHand)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/SkeletonHand");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_CrabClaw)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/CrabClaw");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_WoodenLeg)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/WoodenLeg");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_EmptyBottle)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Bottle");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_Promo)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Razr");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_UgrasScroll)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Scroll");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._OneHanded_PlantBlade)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/PlantBlade");


            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_AngelsThirst)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/AngelsThirst");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_BirchBranch)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/BirchBranch");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_BladeOfEchoes)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Katana");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_Broadsword)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/BroadSword");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_Claymore)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Claymore");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_Club)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Club");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_GreatAxe)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/GreatAxe");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_Icicle)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Icicle");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_Lantern)
            {
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Lantern");

                // Compared with the laser lights, the lantern's light is larger at 0.2 scale and
                // flickers harder (0.2) and more slowly (every 32 ticks). It is offset by (6, 1).
                xLight = new DynamicLight();
                xLight.xRenderComponent.xTransform = xTransform;
                xLight.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, Program.GetTheGame().xRenderMaster.dstxLightSources["OmniLightRad100"], new Vector2(100, 100), 4, 1, 200, 200, 0, 0, 1, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xLight.SetScale(0.2f);
                xLight.SetAlpha(1);
                xLight.xMountObject = this;
                xLight.enDestructionType = DynamicLight.DestructionType.Fade;
                xLight.fFlicker = 0.2f;
                xLight.iFlickerInterval = 32;
                xLightOffsetWatcher = (Watchers.MatchRenderOffsetWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(xRenderComponent, xLight.xRenderComponent, new Vector2(6, 1)));
                Program.GetTheGame()._DynamicLight_CreateDynamicLight(xLight);
            }
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_LumberAxe)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/LumberAxe");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_Mushroom)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Mushroom");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_SlimeHammer)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/SlimeHammer");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_SpikedClub)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/SpikedClub");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_Staff)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Staff");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_Stick)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Stick");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_SummerHammer)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/SummerHammer");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_WinterSpear)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/FrostSpear");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_CactusClub)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Cactus");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_CurvedSpear)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/CurvedSpear");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_GiantScimitar)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Scimitar");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_LaserClaymore)
            {
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/LaserRed");

                xLight = new DynamicLight();
                xLight.xRenderComponent.xTransform = xTransform;
                xLight.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, Program.GetTheGame().xRenderMaster.dstxLightSources["OmniLightRad100"], new Vector2(100, 100), 4, 1, 200, 200, 0, 0, 1, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                // A scale of 0.21 by 0.12 makes the glow wider than it is tall. The (15, -1)
                // offset places it further along the stand than the one-handed lasers.
                xLight.SetScale(new Vector2(0.21f, 0.12f));
                xLight.SetAlpha(1);
                xLight.xMountObject = this;
                xLight.enDestructionType = DynamicLight.DestructionType.Fade;
                xLight.fFlicker = 0.1f;
                xLight.iFlickerInterval = 6;
                xLightOffsetWatcher = (Watchers.MatchRenderOffsetWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(xRenderComponent, xLight.xRenderComponent, new Vector2(15, -1)));
                Program.GetTheGame()._DynamicLight_CreateDynamicLight(xLight);
            }
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_Promo || enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_PromoLocked)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Razr");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_BugNet)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/BugNet");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_RedSlimeHammer)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/SlimeHammerRed");
            else if (enCurrentWeapon == ItemCodex.ItemTypes._TwoHanded_SlimeStaff)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/AppleStaff");

            // Only the owner or the server sends. A non-owner client calling with bSend true
            // changes only its own display. Only the owner saves the house afterwards.
            if (bSend)
            {
                if (CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer || CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    CreateAndSendMessage(0, (int)enCurrentWeapon);
                    if (CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
                        xOwnerItem.xOwnerHouse.xHouseBagman.SaveHouseTo(0);
                }
            }
        }
        /// <summary>
        /// Destroys the light, sets the type to Null and shows the Empty sprite for this variant.
        /// The message is (1, 0). Its int is not read by the receiver for kind 1.
        /// </summary>
        public void RemoveWeapon(bool bSend = true)
        {
            if (xLight != null)
            { xLight.bToBeDestroyed = true; xLight = null; }

            enCurrentWeapon = ItemCodex.ItemTypes.Null;
            if(bForOneHanded)
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Empty");
            else
                rcCurrentWeaponRenderComponent.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Empty");

            if (bSend)
            {
                if (CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer || CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    CreateAndSendMessage(1, 0);
                    if (CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
                        xOwnerItem.xOwnerHouse.xHouseBagman.SaveHouseTo(0);
                }
            }
        }


        /// <summary>
        /// Base setup runs first, since this code reads the current animation of xRenderComponent.
        /// The weapon sprite starts as the empty stand. Its offset is the stand animation's
        /// position offset minus one unit on Y. The watchers keep the weapon's virtual height and
        /// render offset tied to the stand: height 1 for one-handed stands and -0.2 for two-handed
        /// ones. The weapon sprite is then registered for sorted drawing, and OnDestroy unregisters
        /// it.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            if(bForOneHanded)
                rcCurrentWeaponRenderComponent = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand1H/Empty"), xTransform);
            else
                rcCurrentWeaponRenderComponent = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/WeaponStand2H/Empty"), xTransform);

            rcCurrentWeaponRenderComponent.v2Offset = xRenderComponent.GetCurrentAnimation().v2PositionOffset - new Vector2(0, 1);
            Program.game._EntityMaster_AddWatcher(new Watchers.MatchVirtualHeightWatcher(xRenderComponent, rcCurrentWeaponRenderComponent, bForOneHanded ? 1f : -0.2f));
            Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(xRenderComponent, rcCurrentWeaponRenderComponent));
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcCurrentWeaponRenderComponent);
        }

        /// <summary>
        /// The null checks cover a stand destroyed before Setup ran, or one that never got a
        /// trigger.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            if (rcCurrentWeaponRenderComponent != null)
                rcCurrentWeaponRenderComponent.Unregister();
            if (xInteractTrigger != null)
                xInteractTrigger.bToBeDestroyed = true;
        }

        /// <summary>
        /// Copies the stand's alpha each frame so the weapon fades together with it.
        /// </summary>
        public override void Update()
        {
            rcCurrentWeaponRenderComponent.fAlpha = xRenderComponent.fAlpha;

            // With animation direction 3 and a weapon shown, the sprite is flipped; otherwise it
            // is not, so an empty stand is never flipped. The light offset X is mirrored only when
            // the flip state changes, as width × cell X − old X. For example, with a width of 1, a
            // cell X of 16 and an offset of 7, the result is 9. Flipping back gives 16 − 9 = 7
            // again.
            if (xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection == 3 && enCurrentWeapon != ItemCodex.ItemTypes.Null)
            {
                if (rcCurrentWeaponRenderComponent.enSpriteEffect == SpriteEffects.None && xLight != null)
                    xLightOffsetWatcher.v2Difference.X = xOwnerItem.iItemWidth * xOwnerItem.xOwnerHouse.v2CellSize.X - xLightOffsetWatcher.v2Difference.X;
                rcCurrentWeaponRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
            }
            else
            {
                if (rcCurrentWeaponRenderComponent.enSpriteEffect == SpriteEffects.FlipHorizontally && xLight != null)
                    xLightOffsetWatcher.v2Difference.X = xOwnerItem.iItemWidth * xOwnerItem.xOwnerHouse.v2CellSize.X - xLightOffsetWatcher.v2Difference.X;
                rcCurrentWeaponRenderComponent.enSpriteEffect = SpriteEffects.None;
            }

            // Runs only while the house bagman's byOwner is 4.
            if (xOwnerItem.xOwnerHouse.xHouseBagman.byOwner == 4)
            {
                //Force scroll through shop weapons
                int iSwitchCounter = 60;
                // Switches every 60 frames. At frame 60 the index is 60/60 % 5 = 1, giving 50001,
                // or 60001 on a two-handed stand. At frame 300 the index wraps to 0, giving 50000.
                // The cycle is applied with bSend false, so it is neither networked nor saved.
                iInShopCounter++;
                if (iInShopCounter % iSwitchCounter == 0)
                {
                    if (bForOneHanded)
                        NewWeapon((ItemCodex.ItemTypes)(50000 + (iInShopCounter / iSwitchCounter % 5)), false);
                    else
                        NewWeapon((ItemCodex.ItemTypes)(60000 + (iInShopCounter / iSwitchCounter % 5)), false);
                }
            }
        }
    }
}
