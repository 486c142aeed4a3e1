/*
 * Scripts an arena for a boss fight. OnAdd spawns five door effects and registers seven box
 * colliders. Instructions then open or close door groups by switching door animations, changing
 * their virtual heights and toggling collider bIsActive. Other instructions lower high-up players
 * and summon clouds, spawn a one-way teleporter and pre-rolled loot after victory, move named NPCs
 * away and add a black fade. A non-client rolls the loot. The server sends it to clients as
 * ServerSync_SetLoot, and each side drops its own copy once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class GigaSlimeMemoryBattleBagman : Bagman
    {
        public Boss xGigaSlime;
        Game1 master;
        public List<Enemy> lxHalloweeds = new List<Enemy>(), lxGhosts = new List<Enemy>();
        public SortedAnimated rcLeftDoor1, rcLeftDoor2, rcTopDoor,
            rcRightDoor1, rcRightDoor2;
        /// <summary>
        /// Each collider is a rectangle with a rotation given in degrees and converted to radians.
        /// The left and right pairs are active only while their doors are open. colMidClosed is
        /// active while the top door is closed; colMid1 and colMid2 are active while it is open.
        /// </summary>
        public BoxCollider
            colLeft1 = new BoxCollider(new Rectangle(256, 331, 41, 13), MathHelper.ToRadians(24.0f)),
            colLeft2 = new BoxCollider(new Rectangle(282, 307, 40, 13), MathHelper.ToRadians(26.0f)),
            colMid1 = new BoxCollider(new Rectangle(488, 207, 14, 55), MathHelper.ToRadians(0.0f)),
            colMid2 = new BoxCollider(new Rectangle(531, 207, 14, 55), MathHelper.ToRadians(0.0f)),
            colMidClosed = new BoxCollider(new Rectangle(477, 218, 79, 26), MathHelper.ToRadians(0.0f)),
            colRight1 = new BoxCollider(new Rectangle(709, 307, 43, 11), MathHelper.ToRadians(-27.0f)),
            colRight2 = new BoxCollider(new Rectangle(737, 330, 43, 11), MathHelper.ToRadians(-28.0f));
        /// <summary>
        /// Makes the victory instruction drop the pre-rolled loot once, even if it is sent again.
        /// </summary>
        bool bLootDropped = false;
        public bool bRageMode = false;
        int iCounter = 0;
        /// <summary>
        /// Stays empty until GenerateRandomLoot runs or the server sync arrives; if it is still
        /// empty at victory, no loot spawns.
        /// </summary>
        List<PreSeededLoot> lxLoot = new List<PreSeededLoot>();

        /// <summary>
        /// Only stores the boss. Doors and colliders are set up in OnAdd, so the door instructions
        /// need OnAdd to have run first.
        /// </summary>
        public GigaSlimeMemoryBattleBagman(Boss xGigaSlime)
        {
            this.xGigaSlime = xGigaSlime;
            this.master = Program.game;
        }

        public override void OnAdd()
        {
            Game1 level = Program.game;
            rcLeftDoor1 = level._EffectMaster_AddEffect(new SortedAnimated(new Vector2(283, 322), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            rcLeftDoor2 = level._EffectMaster_AddEffect(new SortedAnimated(new Vector2(283, 322), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            rcRightDoor1 = level._EffectMaster_AddEffect(new SortedAnimated(new Vector2(750, 322), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            rcRightDoor2 = level._EffectMaster_AddEffect(new SortedAnimated(new Vector2(750, 322), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            rcTopDoor = level._EffectMaster_AddEffect(new SortedAnimated(new Vector2(516, 243), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_TopDoor, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            // At start only colMidClosed is active; the left, right and top-opening colliders stay
            // off until a door opens.
            colLeft1.bIsActive = false;
            colLeft2.bIsActive = false;
            colMid1.bIsActive = false;
            colMid2.bIsActive = false;
            colMidClosed.bIsActive = true;
            colRight1.bIsActive = false;
            colRight2.bIsActive = false;
            // All seven colliders are registered once here. The door methods only flip bIsActive
            // and never register or unregister them.
            level.xCollisionMaster.RegisterStaticCollider(colLeft1);
            level.xCollisionMaster.RegisterStaticCollider(colLeft2);
            level.xCollisionMaster.RegisterStaticCollider(colMid1);
            level.xCollisionMaster.RegisterStaticCollider(colMid2);
            level.xCollisionMaster.RegisterStaticCollider(colMidClosed);
            level.xCollisionMaster.RegisterStaticCollider(colRight1);
            level.xCollisionMaster.RegisterStaticCollider(colRight2);
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Side doors play animation 1 to open and 3 to close, with IgnoreIfPlaying. Opening sets
        /// the two left heights to 21 and -2; closing sets both to -50.
        /// </summary>
        void OpenLeftDoor()
        {
            ((AnimatedRenderComponent)rcLeftDoor1.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            rcLeftDoor1.xRenderComponent.fVirtualHeight = 21.0f;
            rcLeftDoor2.xRenderComponent.fVirtualHeight = -2.0f;
            ((AnimatedRenderComponent)rcLeftDoor2.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

            colLeft1.bIsActive = true;
            colLeft2.bIsActive = true;
        }

        void CloseLeftDoor()
        {
            ((AnimatedRenderComponent)rcLeftDoor1.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
            rcLeftDoor1.xRenderComponent.fVirtualHeight = -50.0f;
            rcLeftDoor2.xRenderComponent.fVirtualHeight = -50.0f;
            ((AnimatedRenderComponent)rcLeftDoor2.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);

            colLeft1.bIsActive = false;
            colLeft2.bIsActive = false;
        }

        /// <summary>
        /// Only the top door plays sound cues; the side doors open and close silently.
        /// </summary>
        void OpenTopDoor()
        {
            ((AnimatedRenderComponent)rcTopDoor.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

            colMid1.bIsActive = true;
            colMid2.bIsActive = true;
            colMidClosed.bIsActive = false;
            Program.game.xSoundSystem.PlayInterfaceCue("Gates_open");
        }

        void CloseTopDoor()
        {
            ((AnimatedRenderComponent)rcTopDoor.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);

            colMid1.bIsActive = false;
            colMid2.bIsActive = false;
            colMidClosed.bIsActive = true;
            Program.game.xSoundSystem.PlayInterfaceCue("Gates_close");
        }

        /// <summary>
        /// Same pattern as the left door, with open heights of 16 and -8 for the two right parts.
        /// </summary>
        void OpenRightDoor()
        {
            ((AnimatedRenderComponent)rcRightDoor1.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            rcRightDoor1.xRenderComponent.fVirtualHeight = 16.0f;
            rcRightDoor2.xRenderComponent.fVirtualHeight = -8.0f;
            ((AnimatedRenderComponent)rcRightDoor2.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

            colRight1.bIsActive = true;
            colRight2.bIsActive = true;
        }

        void CloseRightDoor()
        {
            ((AnimatedRenderComponent)rcRightDoor1.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
            rcRightDoor1.xRenderComponent.fVirtualHeight = -50.0f;
            rcRightDoor2.xRenderComponent.fVirtualHeight = -50.0f;
            ((AnimatedRenderComponent)rcRightDoor2.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);

            colRight1.bIsActive = false;
            colRight2.bIsActive = false;
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // The first byte picks the message type. For ServerSync_SetLoot, a count byte follows,
            // then for each entry a UInt16 ID, an Int32 item type and two floats, read in the same
            // order GenerateRandomLoot writes them.
            byte byInstruction = msg.ReadByte();
            if(byInstruction == (byte)bagmanproxies.GigaSlimeMemoryBattleBagman.InstructionsInstructions.ServerSync_SetLoot)
            {
                // The received list replaces any local one, so a client always drops the server's
                // roll.
                lxLoot = new List<PreSeededLoot>();
                byte byLength = msg.ReadByte();
                for(int i = 0; i < byLength; ++i)
                {
                    // C# evaluates arguments left to right, so the first float read becomes X and
                    // the second becomes Y, matching the write order.
                    lxLoot.Add(new PreSeededLoot(msg.ReadUInt16(), (ItemCodex.ItemTypes)msg.ReadInt32(), new Vector2(msg.ReadSingle(), msg.ReadSingle())));
                }
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)bagmanproxies.GigaSlimeMemoryBattleBagman.Instructions.OpenDoors)
            {
                OpenLeftDoor();
                OpenRightDoor();
                OpenTopDoor();
                return;
            }

            if (byInstructionID == (byte)bagmanproxies.GigaSlimeMemoryBattleBagman.Instructions.CloseDoors)
            {
                // Closing runs right, top, left; the top door's close cue plays once because only
                // CloseTopDoor plays sound.
                CloseRightDoor();
                CloseTopDoor();
                CloseLeftDoor();
                return;
            }

            // Instructions 2 and 3 move only the top door.
            if (byInstructionID == 2)
            {
                OpenTopDoor();
                return;
            }

            if (byInstructionID == 3)
            {
                CloseTopDoor();
                return;
            }

            if (byInstructionID == 4)
            {
                // Plays the normal top-door close, including its collider toggle and cue, then
                // switches the top door to animation 0.
                CloseTopDoor();
                ((AnimatedRenderComponent)rcTopDoor.xRenderComponent).SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                return;
            }

            if (byInstructionID == (byte)bagmanproxies.GigaSlimeMemoryBattleBagman.Instructions.ActivateMegaHeal)
            {
                // Only heights of 500 or more are lowered, each by 1000. Example: 600 becomes
                // -400, while 499 is left unchanged.
                foreach(var v in Program.game.dixPlayers.Values)
                {
                    if (v.xEntity.xRenderComponent.fVirtualHeight >= 500.0f)
                        v.xEntity.xRenderComponent.fVirtualHeight -= 1000.0f;
                }

                foreach(var v in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (v.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud &&
                        v.xRenderComponent.fVirtualHeight >= 500.0f)
                        v.xRenderComponent.fVirtualHeight -= 1000.0f;
                }

                return;
            }

            if(byInstructionID == (byte)bagmanproxies.GigaSlimeMemoryBattleBagman.Instructions.OpenTeleportFieldToLightHouseAfterVictory)
            {
                // The boss's own loot is turned off so items drop only from lxLoot. Each item
                // keeps its pre-rolled ID and direction and spawns at the boss's current position.
                if(!bLootDropped)
                {
                    bLootDropped = true;
                    xGigaSlime.bDropsAnyLoot = false;
                    for (int i = 0; i < lxLoot.Count; ++i)
                    {
                        Vector2 v2Direction = lxLoot[i].v2Direction;

                        Program.game._EntityMaster_AddItem(lxLoot[i].iID, lxLoot[i].enItem, xGigaSlime.xTransform.v2Pos, 0.0f, 1, v2Direction, true);
                    }
                }
                Vector2 v2SpawnPoint = new Vector2(515.0f, 428.0f);

                // Becomes false as soon as any player is within 50 units of the lower point.
                bool bNobodyInAlcove = true;
                foreach(var v in Program.game.dixPlayers.Values)
                {
                    if(Vector2.Distance(v.xEntity.xTransform.v2Pos, v2SpawnPoint) <= 50.0f)
                    {
                        bNobodyInAlcove = false;
                        break;
                    }
                }

                // When any player is within 50 units of the lower point, the teleporter goes to
                // the upper point.
                if(!bNobodyInAlcove)
                    v2SpawnPoint = new Vector2(515.0f, 275.0f);

                // The result is used without a null check, so the spawned object must be a
                // TeleportField. The field is one-way, leads to CollectorsHQ_MainHall with
                // argument 1, and has its virtual height set to 0.
                TeleportField xTeleporter = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Telefield_OneWay, v2SpawnPoint) as TeleportField;
                xTeleporter.SetInfo(Level.ZoneEnum.CollectorsHQ_MainHall, 1, new PlayerView());
                xTeleporter.xDistortedRC.fVirtualHeight = 0;
                return;
            }

            // One named NPC is moved far off to (10000, 10000); the other two are marked for
            // destruction.
            if(byInstructionID == (byte)bagmanproxies.GigaSlimeMemoryBattleBagman.Instructions.MoveSummonerJustOutsideArena)
            {
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01].xTransform.v2Pos = new Vector2(10000, 10000);
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02].bToBeDestroyed = true;
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03].bToBeDestroyed = true;

                return;
            }

            if(byInstructionID == (byte)bagmanproxies.GigaSlimeMemoryBattleBagman.Instructions.TotalBlackFade)
            {
                Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.TotalBlackFade, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                return;
            }

            if(byInstructionID == (byte)bagmanproxies.GigaSlimeMemoryBattleBagman.Instructions.GenerateRandomLoot)
            {
                // Both the server and an unnetworked game roll the loot; a client keeps its list
                // until the server's sync message replaces it.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Rolled from the boss's own loot table using CAS.RandomInLogic, with 20
                    // passed as the last argument.
                    lxLoot = PreSeededLoot.GenerateListFromDropTable(xGigaSlime.xEnemyDescription.lxLootTable, CAS.RandomInLogic, 20);
                }

                if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage msg = CreateMessage(true);
                    msg.Write((byte)bagmanproxies.GigaSlimeMemoryBattleBagman.InstructionsInstructions.ServerSync_SetLoot);
                    // The count is written as a single byte, matching the one ReadByte in
                    // OnAdvancedNetworkMessage.
                    msg.Write((byte)lxLoot.Count);
                    for(int i = 0; i < lxLoot.Count; ++i)
                    {
                        msg.Write(lxLoot[i].iID);
                        msg.Write((int)lxLoot[i].enItem);
                        msg.Write(lxLoot[i].v2Direction.X);
                        msg.Write(lxLoot[i].v2Direction.Y);
                    }
                    SendMessage(msg);
                }
                return;
            }
        }
    }
}
