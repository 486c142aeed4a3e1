/*
 * Runs a timed arena gauntlet: three scripted enemy waves, then a fourth stage with ice thorn
 * hazards and two Elder Boars, then a fifth that raises a trigger event outside refights. The
 * stages are driven by iGauntletState and the per-frame iGauntletSpawnCounter in Update. OnAdd
 * swaps player gear (not in refights), picks the starting state, and creates the door effects and
 * colliders that the Open/Close door methods toggle. Wave logic runs only on a non-client role; on
 * a server, door, spawn and dialogue steps are sent as byte instructions that OnInstruction
 * replays on clients, passing the sent IDs back into the same spawn methods. A stage advances only
 * once its timeline has reset the counter to 0, every tracked enemy is defeated and any
 * announcement has finished, and OnZoneOut undoes the flag, connect guard and teleport block set
 * in OnAdd.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class ElderBoarBattleBagman : Bagman
    {
        /// <summary>
        /// Byte IDs for the instructions passed through SendNetworkInstruction and OnInstruction;
        /// sender and receiver read the same numbers, so renumbering one changes what the other
        /// side runs.
        /// </summary>
        private static class InstructionID
        {
            /// <summary>
            /// Handled in OnInstruction, but OpenTopDoor and CloseTopDoor send OpenDoor or
            /// CloseDoor with parameter 2 rather than these two IDs.
            /// </summary>
            public const byte OpenTopDoor = 0;
            public const byte CloseTopDoor = 1;
            /// <summary>
            /// Parameter 1 to 4 picks which WordFromOurSponsors announcement the receiver shows.
            /// </summary>
            public const byte DisplayDialogue = 2;
            /// <summary>
            /// Parameter picks the door: 1 left, 2 top, 3 right; CloseDoor uses the same numbering.
            /// </summary>
            public const byte OpenDoor = 3;
            public const byte CloseDoor = 4;
            /// <summary>
            /// Parameters: enemy type as a number, X, Y, then the enemy ID.
            /// </summary>
            public const byte SpawnEnemy = 5;
            /// <summary>
            /// Single parameter is the left boar's ID; the right boar takes that ID plus one.
            /// </summary>
            public const byte SpawnBoar = 6;
            /// <summary>
            /// Parameters: X, Y, then the dynamic environment ID.
            /// </summary>
            public const byte SpawnBigIceThorn = 7;
            public const byte FadeOutEffect = 8;
            /// <summary>
            /// Starts the confetti loop in Update by setting iConfettiCounter to 1.
            /// </summary>
            public const byte SetConfetti = 9;
            /// <summary>
            /// Sets iGauntletState to 1, leaving the -1 wait state that OnAdd sets for a normal
            /// first run.
            /// </summary>
            public const byte Autostart = 10;
            public const byte DestroyIceThorns = 11;
            /// <summary>
            /// Sets the receiver's dialogue iTextSpeed to 1 while its watcher is still live.
            /// </summary>
            public const byte Speedup = 12;
        }

        /// <summary>
        /// Order matters: equipment and flags first (normal runs only), then the starting state,
        /// then the doors. The door effects and colliders must exist before Update or OnInstruction
        /// calls any Open/Close door method, since those methods use them directly.
        /// </summary>
        public override void OnAdd()
        {
            // Refight is decided only by the current zone; it skips the gear swap, suppresses
            // announcements in Update, rescales thorn damage and the boars, and blocks the state 5
            // trigger.
            bRefight = CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel;

            DynamicEnvironmentCodex.PreLoadMany(DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_ArenaVersion);

            if (!bRefight)
            {
                // Blocks teleporting under the reason "no"; OnZoneOut removes the same reason
                // string, so the two must match.
                Program.game.xLevelMaster.AddTeleportDisableReason("no");

                // The "arena" connect guard is removed again in OnZoneOut with the identical
                // string.
                Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("arena");

                // Snapshots are keyed by each player's connection identifier and taken before any
                // gear below is changed.
                dixLocalPlayerSnapshots = new Dictionary<long, PlayerView>();

                foreach (PlayerView pv in Program.game.dixPlayers.Values)
                {
                    dixLocalPlayerSnapshots[pv.iConnectionIdentifier] = GameSessionData.RogueLikeSession.ArcadeModeRunSnapshot.FloorSnapshot.GetPlayerSnapShot(pv);

                    // Both hide flags are cleared before the promo facegear and hat are equipped
                    // further down.
                    pv.xEquipment.bHideFacegear = false;
                    pv.xEquipment.bHideHat = false;

                    // Each of these eight armor and accessory slots is set to ItemTypes.Null
                    // before the promo set goes on.
                    Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.AlphaHat, pv, false);
                    Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Facegear, pv, false);
                    Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.GlovedLeft, pv, false);
                    Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.GlovedRight, pv, false);
                    Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Hat, pv, false);
                    Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Outfit, pv, false);
                    Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Shoulderguards, pv, false);
                    Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Shoes, pv, false);

                    // The promo weapon depends on the buffered weapon: null or Unarmed gets the
                    // one-handed promo, any other category the two-handed one. For example, a
                    // player whose buffered weapon is a one-handed weapon still gets
                    // _TwoHanded_Promo, since only null and Unarmed are tested.
                    WeaponInfo wi = pv.xEquipment.xBufferWeapon;
                    if (wi == null || wi.enWeaponCategory == WeaponInfo.WeaponCategory.Unarmed)
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._OneHanded_Promo, pv, false);
                    else
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._TwoHanded_Promo, pv, false);

                    // Shield, facegear and hat promos are equipped for every player whatever the
                    // weapon.
                    Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_Promo, pv, false);
                    Program.game._Item_Equipped(ItemCodex.ItemTypes._Facegear_Promo, pv, false);
                    Program.game._Item_Equipped(ItemCodex.ItemTypes._Hat_Promo, pv, false);
                }

                // Added once after the loop; OnZoneOut removes it.
                Program.game.xGameSessionData.hsActiveStringFlags.Add("noequip");
            }

            // Overwritten on both branches below, which choose -1 (wait for Autostart) or 4
            // (straight to the boar stage).
            this.iGauntletState = 0;

            // "instaboar" is added by BoarSpawn, so an entry after the boars have once spawned, or
            // any refight, skips waves 1 to 3.
            if (Program.game.xGameSessionData.hsActiveStringFlags.Contains("instaboar") || bRefight)
            {
                // Counter 1 rather than 0 stops Update from treating the empty enemy list as a
                // finished stage on the first frame. iWaveSpawnsCompleted 4 matches what the
                // normal path reaches when stage 4 begins, so the thorn loop and the later step to
                // state 5 behave the same.
                this.iGauntletState = 4;
                this.iGauntletSpawnCounter = 1;
                this.iWaveSpawnsCompleted = 4;
            }
            else
                this.iGauntletState = -1;

            #region Door stuff

            Game1 game = Program.game;

            // Each side door is two effects at fixed arena coordinates (left at 283, right at 750)
            // and the top door one effect at 516; the door methods switch their animations and
            // virtual heights.
            this.rcLeftDoor1 = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(283f, 322f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            this.rcLeftDoor2 = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(283f, 322f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            this.rcRightDoor1 = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(750f, 322f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            this.rcRightDoor2 = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(750f, 322f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            this.rcTopDoor = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(516f, 243f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_TopDoor, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            // The left and right door colliders are active only while their door is open; the top
            // door instead swaps between colMidClosed when closed and colMid1/colMid2 when open.
            this.colLeft1.bIsActive = false;
            this.colLeft2.bIsActive = false;

            this.colMid1.bIsActive = false;
            this.colMid2.bIsActive = false;
            this.colMidClosed.bIsActive = true;

            this.colRight1.bIsActive = false;
            this.colRight2.bIsActive = false;

            // All seven colliders are registered once here; afterwards the door methods only flip
            // bIsActive and never register or remove them.
            game.xCollisionMaster.RegisterStaticCollider(this.colLeft1);
            game.xCollisionMaster.RegisterStaticCollider(this.colLeft2);

            game.xCollisionMaster.RegisterStaticCollider(this.colMid1);
            game.xCollisionMaster.RegisterStaticCollider(this.colMid2);
            game.xCollisionMaster.RegisterStaticCollider(this.colMidClosed);

            game.xCollisionMaster.RegisterStaticCollider(this.colRight1);
            game.xCollisionMaster.RegisterStaticCollider(this.colRight2);
            #endregion
        }

        #region Doors
        /// <summary>
        /// Plays animation 1 on both left halves, raises their virtual heights and turns on the two
        /// left colliders. On a server it also sends OpenDoor with 1; a client runs this through
        /// OnInstruction, and the role check keeps it from sending the instruction back.
        /// </summary>
        private void OpenLeftDoor()
        {
            (this.rcLeftDoor1.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            // Open heights are 21 and -2 for the two halves; closing sets both to -50.
            this.rcLeftDoor1.xRenderComponent.fVirtualHeight = 21f;

            this.rcLeftDoor2.xRenderComponent.fVirtualHeight = -2f;
            (this.rcLeftDoor2.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

            this.colLeft1.bIsActive = true;
            this.colLeft2.bIsActive = true;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                this.SendNetworkInstruction(InstructionID.OpenDoor, 1f);
        }
        /// <summary>
        /// Mirror of OpenLeftDoor: animation 3, both halves at virtual height -50 and the left
        /// colliders off, with CloseDoor 1 sent on a server.
        /// </summary>
        private void CloseLeftDoor()
        {
            (this.rcLeftDoor1.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
            this.rcLeftDoor1.xRenderComponent.fVirtualHeight = -50f;

            this.rcLeftDoor2.xRenderComponent.fVirtualHeight = -50f;
            (this.rcLeftDoor2.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);

            this.colLeft1.bIsActive = false;
            this.colLeft2.bIsActive = false;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                this.SendNetworkInstruction(InstructionID.CloseDoor, 1f);
        }

        /// <summary>
        /// Unlike the side doors, the top door has a single effect, no virtual height change and a
        /// sound cue. It swaps colliders: the two narrow 14-wide colliders at x 488 and 531 come on
        /// and the 79-wide colMidClosed goes off. A server sends OpenDoor with 2, not the
        /// OpenTopDoor ID.
        /// </summary>
        private void OpenTopDoor()
        {
            (this.rcTopDoor.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

            this.colMid1.bIsActive = true;
            this.colMid2.bIsActive = true;
            this.colMidClosed.bIsActive = false;

            // The cue plays on every side that runs this method, clients included, since they
            // reach it through OnInstruction.
            Program.game.xSoundSystem.PlayInterfaceCue("Gates_open");

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                this.SendNetworkInstruction(InstructionID.OpenDoor, 2f);
        }
        /// <summary>
        /// Reverse of OpenTopDoor: animation 3, colMidClosed back on, the two narrow colliders off,
        /// the closing cue, and CloseDoor 2 on a server.
        /// </summary>
        private void CloseTopDoor()
        {
            (this.rcTopDoor.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);

            this.colMid1.bIsActive = false;
            this.colMid2.bIsActive = false;
            this.colMidClosed.bIsActive = true;

            Program.game.xSoundSystem.PlayInterfaceCue("Gates_close");

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                this.SendNetworkInstruction(InstructionID.CloseDoor, 2f);
        }

        /// <summary>
        /// Same steps as OpenLeftDoor for the right door, with open heights 16 and -8 and OpenDoor
        /// 3 sent on a server.
        /// </summary>
        private void OpenRightDoor()
        {
            (this.rcRightDoor1.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            this.rcRightDoor1.xRenderComponent.fVirtualHeight = 16f;

            this.rcRightDoor2.xRenderComponent.fVirtualHeight = -8f;
            (this.rcRightDoor2.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

            this.colRight1.bIsActive = true;
            this.colRight2.bIsActive = true;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                this.SendNetworkInstruction(InstructionID.OpenDoor, 3f);
        }
        /// <summary>
        /// Mirror of OpenRightDoor: animation 3, both halves at -50, right colliders off, CloseDoor
        /// 3 on a server.
        /// </summary>
        private void CloseRightDoor()
        {
            (this.rcRightDoor1.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
            this.rcRightDoor1.xRenderComponent.fVirtualHeight = -50f;

            this.rcRightDoor2.xRenderComponent.fVirtualHeight = -50f;
            (this.rcRightDoor2.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);

            this.colRight1.bIsActive = false;
            this.colRight2.bIsActive = false;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                this.SendNetworkInstruction(InstructionID.CloseDoor, 3f);
        }
        #endregion

        // ================================================================================================================

        #region Iceball
        public void SpawnBigThorn(Vector2 v2Position, ushort iID)
        {
            // Creates one arena thorn under the given dynamic environment ID, tags it, gives it
            // base damage 50 and tracks it in lxIceThorns, which the placement loops and the
            // respawn loop in Update read. The server passes a fresh ID from
            // DynamicEnvironment.iIDPool and sends that same ID, so a client creates its copy
            // under it.
            DamagingCrateArchetype dc = (DamagingCrateArchetype)Program.game._EntityMaster_AddDynamicEnvironment(iID, DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_ArenaVersion, v2Position, 0.0f, 1);
            dc.sTag = "gigaspike";
            dc.xAttackPhase.xStats.iBaseDamage = 50;
            if (bRefight)
            {
                // Refights pass the damage through BossRefightBagman.RecalculateATK with 50 and
                // level 10.
                dc.xAttackPhase.xStats.iBaseDamage = BossRefightBagman.RecalculateATK(dc.xAttackPhase.xStats.iBaseDamage, 10);
            }
            // Each new thorn joins the list before the next one is placed, so the 100-unit spacing
            // check in Update also covers thorns from the same batch of three.
            lxIceThorns.Add(dc);

            // The ushort ID travels as a float; every ushort value up to 65535 is exactly
            // representable as a float, so the cast back in OnInstruction restores it.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                this.SendNetworkInstruction(InstructionID.SpawnBigIceThorn, v2Position.X, v2Position.Y, iID);
        }
        #endregion

        // ================================================================================================================

        #region Enemy spawns

        public void SpawnEnemy(EnemyCodex.EnemyTypes enType, Vector2 v2Pos, ushort iEnemyID = ushort.MaxValue)
        {
            // The generic enemy-instantiation message is off while the enemy is added, because
            // this bagman sends its own SpawnEnemy instruction below; it is switched back on right
            // after the add.
            ServerHelper.SendEnemyInstantiation = false;

            Enemy e;
            // The default ushort.MaxValue marks a local spawn: the engine picks the ID and the
            // enemy fades in. Any other ID comes from OnInstruction on a client, which creates the
            // enemy under the server's ID with the FromFuture effect.
            if (iEnemyID == ushort.MaxValue)
            {
                e = Program.game._EntityMaster_AddEnemy(enType, v2Pos, 1, 0f, false, Enemy.SpawnEffectType.FadeIn);
                // The assigned ID is written back so the instruction sent below carries it.
                iEnemyID = e.iID;
            }
            else
                e = Program.game._EntityMaster_AddEnemy(iEnemyID, enType, v2Pos, 1, 0f, Enemy.SpawnEffectType.FromFuture, false, true);

            ServerHelper.SendEnemyInstantiation = true;

            // Every wave enemy is made aggressive, drops no health orbs and gets the home
            // rectangle from (250, 281), 530 wide and 351 high.
            e.xBehaviour.MakeAgressive();

            e.bDropsHealthOrbs = false;
            e.xBehaviour.recHomeRectangle = new Rectangle(250, 281, 530, 351);

            // Enemies above 2000 max HP get a 0.8 multiplier; the second test sets the same value,
            // so 2400 and 2500 both end at 0.8, while exactly 2000 keeps its multiplier.
            if (e.xBaseStats.iMaxHP > 2000)
                e.xBaseStats.fMaxHPMultiplier = 0.8f;
            if (e.xBaseStats.iMaxHP >= 2500)
                e.xBaseStats.fMaxHPMultiplier = 0.8f;

            // HP is filled after the multiplier change, so it starts at the maximum as read at
            // this point.
            e.xBaseStats.iHP = e.xBaseStats.iMaxHP;

            // Tracked so Update can count defeats for the announcements and hold the next stage
            // until the list is empty.
            this.lxEnemiesInWave.Add(e);

            // A client's call comes through OnInstruction with an ID, so it took the other branch
            // above and sends nothing.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) 
                this.SendNetworkInstruction(InstructionID.SpawnEnemy, (int)enType, v2Pos.X, v2Pos.Y, iEnemyID);
        }

        /// <summary>
        /// Spawns the stage 4 pair of Elder Boars under two consecutive IDs, iEnemyID at the left
        /// door and iEnemyID + 1 at the right. The caller in Update reserves both by adding 2 to
        /// Enemy.iIDPool, and clients get the first ID through SpawnBoar. Both sides use the
        /// FromFuture effect, and the generic instantiation message is off for the whole setup.
        /// </summary>
        public void BoarSpawn(ushort iEnemyID)
        {
            // Base max HP for each boar; outside refights nothing below changes it.
            int iMaxHP = 10000;

            ServerHelper.SendEnemyInstantiation = false;
            Enemy boarLeft = Program.game._EntityMaster_AddEnemy(iEnemyID, EnemyCodex.EnemyTypes.Special_ElderBoar, new Vector2(288f, 328f), 1, 0f, Enemy.SpawnEffectType.FromFuture, false, false);
            // Base max HP is set first, then HP is copied from iMaxHP, the same order SpawnEnemy
            // uses.
            boarLeft.xBaseStats.iBaseMaxHP = iMaxHP;
            boarLeft.xBaseStats.iHP = boarLeft.xBaseStats.iMaxHP;
            (boarLeft as Boss).EnterBattle();
            ((boarLeft as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos.X = -150f;
            // Each boar shows its boss bar instead of the regular one, the left bar offset by -150
            // and the right by +150, and no name appears on hit.
            boarLeft.rcRegularHPRenderComponent.Unregister();
            boarLeft.bDisplayNameOnHit = false;

            // Animation 1 for the left boar, 3 for the right.
            boarLeft.xRenderComponent.SwitchAnimation(1);

            // Both boars go into lxEnemiesInWave, so state 5 begins only after both are defeated.
            this.lxEnemiesInWave.Add(boarLeft);

            Enemy boarRight = Program.game._EntityMaster_AddEnemy((ushort)(iEnemyID + 1), EnemyCodex.EnemyTypes.Special_ElderBoar, new Vector2(741f, 329f), 1, 0f, Enemy.SpawnEffectType.FromFuture, false, false);
            boarRight.xBaseStats.iBaseMaxHP = iMaxHP;
            boarRight.xBaseStats.iHP = boarRight.xBaseStats.iMaxHP;
            (boarRight as Boss).EnterBattle();
            ((boarRight as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos.X = 150f;
            boarRight.rcRegularHPRenderComponent.Unregister();
            boarRight.bDisplayNameOnHit = false;

            boarRight.xRenderComponent.SwitchAnimation(3);

            // In a refight the BossRefightBagman is allowed to finish, both boars are attached to
            // it, set to level 10 and scaled. A BossRefightBagman must be present in the zone for
            // this branch.
            if (bRefight)
            {
                BossRefightBagman brb = Program.game._EntityMaster_GetBagmanOfType<BossRefightBagman>();
                brb.bAllowFinish = true;
                brb.AttachEnemy(boarLeft);
                brb.AttachEnemy(boarRight);

                boarLeft.xBaseStats.iLevel = boarRight.xBaseStats.iLevel = 10;
                BossRefightBagman.ScaleEnemy(boarLeft);
                BossRefightBagman.ScaleEnemy(boarRight);
            }

            // Re-enabled only after the refight scaling, so both spawns and their setup happen
            // with the generic message off.
            ServerHelper.SendEnemyInstantiation = true;

            this.lxEnemiesInWave.Add(boarRight);

            // Set on every side; OnZoneOut leaves it in place, so a later OnAdd starts straight at
            // state 4.
            Program.game.xGameSessionData.hsActiveStringFlags.Add("instaboar");

            // Only the left boar's ID is sent; the receiver derives the right one as ID plus one.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                this.SendNetworkInstruction(InstructionID.SpawnBoar, iEnemyID);
        }

        #endregion

        // ================================================================================================================

        public int iGauntletState;
        /// <summary>
        /// iGauntletState: -1 waits for Autostart, 0 means a stage's timeline is done and Update
        /// waits for its enemies to be cleared, 1 to 3 are enemy waves, 4 the thorn and boar stage,
        /// 5 the end stage. iGauntletSpawnCounter counts Update frames inside a stage; each
        /// timeline fires at fixed counter values and then resets it to 0.
        /// </summary>
        public int iGauntletSpawnCounter;

        /// <summary>
        /// When iRedSlimeSpawnState is 1, Update spawns red slime wave spawners on a 600-frame
        /// cycle counted by iRedSlimeSpawnCounter.
        /// </summary>
        public int iRedSlimeSpawnState;
        public int iRedSlimeSpawnCounter;

        /// <summary>
        /// When iBoarReinforcementState is 1, Update keeps up to two reinforcement boars alive,
        /// paced by iBoarReinforcementCounter.
        /// </summary>
        public int iBoarReinforcementState;
        public int iBoarReinforcementCounter;

        /// <summary>
        /// Frames counted while no thorn remains; reaching 120 spawns a new batch of three and
        /// resets it.
        /// </summary>
        private int iIceThornSpawnCounter;

        /// <summary>
        /// Equals n while wave n runs and after it ends, because it is raised when a stage starts;
        /// 4 or more enables the thorn respawn loop.
        /// </summary>
        public int iWaveSpawnsCompleted;
        /// <summary>
        /// Reset at each stage start; compared with fixed counts to time the announcements.
        /// </summary>
        private int iEnemiesDefeatedInWave;
        /// <summary>
        /// Keeps each announcement to one showing per stage; forced true every frame in refights.
        /// </summary>
        private bool bHasDisplayedDialogueThisWave;

        /// <summary>
        /// Confetti effects, moved every frame once iConfettiCounter is above 0.
        /// </summary>
        public List<SortedAnimated> lxConfettiLol = new List<SortedAnimated>();
        public int iConfettiCounter;

        /// <summary>
        /// The current announcement; a finished stage cannot advance while it exists and is not
        /// bToBeDestroyed.
        /// </summary>
        public Watchers.AutoDialogueDisplayWatcher xDialogueWatcher;

        public SortedAnimated rcLeftDoor1;
        public SortedAnimated rcLeftDoor2;

        public SortedAnimated rcTopDoor;

        public SortedAnimated rcRightDoor1;
        public SortedAnimated rcRightDoor2;


        /// <summary>
        /// Rotated box colliders for the side doors, with angles given in degrees and converted to
        /// radians.
        /// </summary>
        public BoxCollider colLeft1 = new BoxCollider(new Rectangle(256, 331, 41, 13), MathHelper.ToRadians(24f));
        public BoxCollider colLeft2 = new BoxCollider(new Rectangle(282, 307, 40, 13), MathHelper.ToRadians(26f));

        /// <summary>
        /// Top door colliders: two narrow uprights used while open, and one wide box used while
        /// closed.
        /// </summary>
        public BoxCollider colMid1 = new BoxCollider(new Rectangle(488, 207, 14, 55), MathHelper.ToRadians(00f));
        public BoxCollider colMid2 = new BoxCollider(new Rectangle(531, 207, 14, 55), MathHelper.ToRadians(00f));
        public BoxCollider colMidClosed = new BoxCollider(new Rectangle(477, 218, 79, 26), MathHelper.ToRadians(00f));

        public BoxCollider colRight1 = new BoxCollider(new Rectangle(709, 307, 43, 11), MathHelper.ToRadians(-27f));
        public BoxCollider colRight2 = new BoxCollider(new Rectangle(737, 330, 43, 11), MathHelper.ToRadians(-28f));

        /// <summary>
        /// Reinforcement boars; pruned at HP 0 or on defeat.
        /// </summary>
        public List<Enemy> lxBoarReinforcements = new List<Enemy>();
        /// <summary>
        /// Thorns spawned by SpawnBigThorn; destroyed ones are pruned in the respawn loop.
        /// </summary>
        public List<DamagingCrateArchetype> lxIceThorns = new List<DamagingCrateArchetype>();
        /// <summary>
        /// Enemies of the current stage still alive; defeated ones are removed and counted in
        /// Update.
        /// </summary>
        public List<Enemy> lxEnemiesInWave = new List<Enemy>();

        /// <summary>
        /// Dictionary player - id.
        /// </summary>
        public Dictionary<long, PlayerView> dixLocalPlayerSnapshots;

        /// <summary>
        /// Set once in OnAdd from the zone and read throughout.
        /// </summary>
        private bool bRefight;

        /// <summary>
        /// Runs every frame. The confetti part runs on every side; everything after the client
        /// check runs only on a non-client role: defeat counting and announcements, the stage
        /// switch, the current stage's timeline, then the thorn, boar and red slime loops.
        /// </summary>
        public override void Update()
        {
            // Marking the announcement as shown each frame means no WordFromOurSponsors dialogue
            // is ever started in a refight.
            if (bRefight)
            {
                bHasDisplayedDialogueThisWave = true;
            }


            // Every second frame adds a confetti effect at a random X from 0 to 629 and Y -10; all
            // confetti then drift 0.5 right and 1 down per frame. Example: counter 1 becomes 2 on
            // the first frame and spawns one, so 60 frames pass counters 2 to 61 and add 30
            // pieces.
            if (this.iConfettiCounter > 0)
            {
                this.iConfettiCounter++;

                // Uses the visual random source rather than CAS.RandomInLogic, so confetti draws
                // do not advance the logic random sequence.
                System.Random r = Program.game.randomInVisual;

                if (this.iConfettiCounter % 2 == 0)
                {
                    SortedAnimated sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(r.Next(630), -10f), SortedAnimated.SortedAnimatedEffects.Confetti01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    lxConfettiLol.Add(sa);
                }

                for (int i = 0; i < this.lxConfettiLol.Count; i++)
                {
                    this.lxConfettiLol[i].xTransform.v2Pos.X += 0.5f;
                    this.lxConfettiLol[i].xTransform.v2Pos.Y += 1f;
                }
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // A state below 0 returns at the else below, so nothing, including the thorn, boar and
            // red slime loops, runs until Autostart sets a state.
            if (this.iGauntletState >= 0)
            {
                // In a refight the whole step pauses while a cutscene plays.
                if (this.bRefight && Program.game.xCutsceneMaster.bInCutscene)
                    return;

                // i-- after RemoveAt keeps the index on the element that moved into the freed
                // slot.
                for (int i = 0; i < this.lxEnemiesInWave.Count; i++)
                    if (this.lxEnemiesInWave[i].bDefeated)
                    {
                        this.lxEnemiesInWave.RemoveAt(i--);
                        this.iEnemiesDefeatedInWave++;
                    }

                // Announcements fire mid-wave after a fixed number of defeats: 4 in wave 1, 3 in
                // waves 2 and 3. In wave 1 the first four enemies are the four green slimes
                // spawned at counter 40.
                if (this.iWaveSpawnsCompleted == 1 && this.iEnemiesDefeatedInWave == 4 && !this.bHasDisplayedDialogueThisWave)
                {
                    this.bHasDisplayedDialogueThisWave = true;
                    this.xDialogueWatcher = Program.game._EntityMaster_AddWatcher(new Watchers.AutoDialogueDisplayWatcher("EvergrindArena", "WordFromOurSponsors_Announcement01"), true) as Watchers.AutoDialogueDisplayWatcher;
                    this.SendNetworkInstruction(InstructionID.DisplayDialogue, 1f);
                }
                else if (this.iWaveSpawnsCompleted == 2 && this.iEnemiesDefeatedInWave == 3 && !this.bHasDisplayedDialogueThisWave)
                {
                    this.bHasDisplayedDialogueThisWave = true;
                    this.xDialogueWatcher = Program.game._EntityMaster_AddWatcher(new Watchers.AutoDialogueDisplayWatcher("EvergrindArena", "WordFromOurSponsors_Announcement02"), true) as Watchers.AutoDialogueDisplayWatcher;
                    this.SendNetworkInstruction(InstructionID.DisplayDialogue, 2f);
                }
                else if (this.iWaveSpawnsCompleted == 3 && this.iEnemiesDefeatedInWave == 3 && !this.bHasDisplayedDialogueThisWave)
                {
                    this.bHasDisplayedDialogueThisWave = true;
                    this.xDialogueWatcher = Program.game._EntityMaster_AddWatcher(new Watchers.AutoDialogueDisplayWatcher("EvergrindArena", "WordFromOurSponsors_Announcement03"), true) as Watchers.AutoDialogueDisplayWatcher;
                    this.SendNetworkInstruction(InstructionID.DisplayDialogue, 3f);
                }

                // A stage ends only when the list is empty and its timeline has reset the counter
                // to 0; an empty list between spawn times does not count because the counter is
                // then nonzero. Example: after wave 1 resets at counter 180, the frame its last
                // enemy falls moves the state to 2 and iWaveSpawnsCompleted to 2.
                if (this.lxEnemiesInWave.Count == 0 && this.iGauntletSpawnCounter == 0)
                {
                    // The stage switch also waits for any announcement to finish.
                    if (this.xDialogueWatcher == null || this.xDialogueWatcher.bToBeDestroyed)
                    {
                        // The next state comes from the completed count, not the current state.
                        // After Autostart sets state 1 with the count at 0, the first pass here
                        // keeps state 1 and raises the count to 1.
                        this.iGauntletState = this.iWaveSpawnsCompleted + 1;
                        this.iEnemiesDefeatedInWave = 0;
                        this.bHasDisplayedDialogueThisWave = false;
                        this.iWaveSpawnsCompleted++;
                    }
                    else if (this.xDialogueWatcher.iTextSpeed > 1)
                    {
                        this.xDialogueWatcher.iTextSpeed = 1;
                        SendNetworkInstruction(InstructionID.Speedup);
                    }
                }
            }
            else
                return;

            // The counter rises by 1 per frame in every positive state before the checks, so the
            // first value a stage sees is 1.
            if (this.iGauntletState > 0)
            {
                this.iGauntletSpawnCounter++;

                #region State == 1
                // Wave 1 timeline: doors open at 2, spawns at 40, 60 (2+ players), 80, 100 (2+),
                // 110 (3+) and 120, and the doors close with the state reset at 180. Solo this is
                // 4 + 4 + 3 = 11 enemies; two players 4 + 4 + 6 + 3 + 3 = 20; three players 4 + 4
                // + 8 + 3 + 1 + 3 = 23.
                if (this.iGauntletState == 1)
                {
                    // The door opening is a separate check; the spawn checks below form an else
                    // chain keyed on distinct counter values.
                    if (this.iGauntletSpawnCounter == 2)
                    {
                        this.OpenLeftDoor();
                        this.OpenRightDoor();
                        this.OpenTopDoor();
                    }

                    if (this.iGauntletSpawnCounter == 40)
                    {
                        //Spawn in
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(288.0f, 328.0f));
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(514.0f, 255.0f));
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(741.0f, 329.0f));
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(513.0f, 671.0f));
                    }
                    else
                    {
                        // Spawns gated by player count are skipped with fewer players; the counter
                        // still passes the value and the chain continues.
                        if (CAS.NumberOfPlayers >= 2 && this.iGauntletSpawnCounter == 60)
                        {
                            //Spawn in 
                            this.SpawnEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(288.0f, 328.0f));
                            this.SpawnEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(514.0f, 255.0f));
                            this.SpawnEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(741.0f, 329.0f));
                            this.SpawnEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(513.0f, 671.0f));
                        }
                        else
                        {
                            if (this.iGauntletSpawnCounter == 80)
                            {
                                //Spawn in 
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(442.0f, 366.0f));
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(573.0f, 366.0f));
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(573.0f, 480.0f));
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(442.0f, 480.0f));

                                if (CAS.NumberOfPlayers >= 2)
                                {
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(400.0f, 423.0f));
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(610.0f, 423.0f));
                                }

                                if (CAS.NumberOfPlayers >= 3)
                                {
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(507.0f, 320.0f));
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(507.0f, 520.0f));
                                }
                            }
                            else
                                if (CAS.NumberOfPlayers >= 2 && this.iGauntletSpawnCounter == 100)
                                {
                                    //Spawn in 
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(288.0f, 328.0f));
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.Rabbi, new Vector2(514.0f, 255.0f));
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(741.0f, 329.0f));
                                }
                                else
                                    if (CAS.NumberOfPlayers >= 3 && this.iGauntletSpawnCounter == 110)
                                    {
                                        //Spawn in 
                                        this.SpawnEnemy(EnemyCodex.EnemyTypes.RabbyWhite, new Vector2(513.0f, 671.0f));
                                    }
                                    else
                                        if (this.iGauntletSpawnCounter == 120)
                                        {
                                            //Spawn in 
                                            this.SpawnEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(514.0f, 255.0f));
                                            this.SpawnEnemy(EnemyCodex.EnemyTypes.Bee, new Vector2(288.0f, 328.0f));
                                            this.SpawnEnemy(EnemyCodex.EnemyTypes.Bee, new Vector2(741.0f, 329.0f));
                                        }
                                        else
                                            if (this.iGauntletSpawnCounter == 180)
                                            {
                                                // Resetting both the counter and the state to 0 lets
                                                // the stage-end check above advance to wave 2 once
                                                // the enemies are gone.
                                                this.iGauntletSpawnCounter = 0;
                                                this.iGauntletState = 0;
                                                this.CloseLeftDoor();
                                                this.CloseRightDoor();
                                                this.CloseTopDoor();
                                            }
                        }
                    }
                }
                #endregion
                #region Wave 2
                else if (this.iGauntletState == 2)
                {
                    // Wave 2 timeline: open at 2, spawns at 50, 80 (2+), 120, 180, 200 (2+) and
                    // 220 (3+), end at 240. Solo 4 + 4 + 3 = 11; two players 4 + 4 + 6 + 3 + 3 =
                    // 20; three players 4 + 4 + 8 + 3 + 3 + 3 = 25.
                    if (this.iGauntletSpawnCounter == 2)
                    {
                        this.OpenLeftDoor();
                        this.OpenRightDoor();
                        this.OpenTopDoor();
                    }

                    if (this.iGauntletSpawnCounter == 50)
                    {
                        //Spawn in
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(288.0f, 328.0f));
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.BlueSlime, new Vector2(514.0f, 255.0f));
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.BlueSlime, new Vector2(741.0f, 329.0f));
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(513.0f, 671.0f));
                    }
                    else
                        if (CAS.NumberOfPlayers >= 2 && this.iGauntletSpawnCounter == 80)
                        {
                            //Spawn in 
                            this.SpawnEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(288.0f, 328.0f));
                            this.SpawnEnemy(EnemyCodex.EnemyTypes.BlueSlime, new Vector2(514.0f, 255.0f));
                            this.SpawnEnemy(EnemyCodex.EnemyTypes.BlueSlime, new Vector2(741.0f, 329.0f));
                            this.SpawnEnemy(EnemyCodex.EnemyTypes.RedSlime, new Vector2(513.0f, 671.0f));
                        }
                        else
                        {
                            if (this.iGauntletSpawnCounter == 120)
                            {
                                //Spawn in 
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.Halloweed, new Vector2(442.0f, 366.0f));
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, new Vector2(573.0f, 366.0f));
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, new Vector2(573.0f, 480.0f));
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, new Vector2(442.0f, 480.0f));

                                if (CAS.NumberOfPlayers >= 2)
                                {
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, new Vector2(400.0f, 423.0f));
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, new Vector2(610.0f, 423.0f));
                                }

                                if (CAS.NumberOfPlayers >= 3)
                                {
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, new Vector2(507.0f, 320.0f));
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.Halloweed, new Vector2(507.0f, 520.0f));
                                }
                            }
                            else
                                if (this.iGauntletSpawnCounter == 180)
                                {
                                    //Spawn in 
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, new Vector2(514.0f, 255.0f));
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_FireShroom, new Vector2(288.0f, 328.0f));
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_FireShroom, new Vector2(741.0f, 329.0f));
                                }
                                else
                                    if (CAS.NumberOfPlayers >= 2 && this.iGauntletSpawnCounter == 200)
                                    {
                                        //Spawn in 
                                        this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_FireShroom, new Vector2(514.0f, 255.0f));
                                        this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_FireShroom, new Vector2(288.0f, 328.0f));
                                        this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_FireShroom, new Vector2(741.0f, 329.0f));
                                    }
                                    else
                                        if (CAS.NumberOfPlayers >= 3 && this.iGauntletSpawnCounter == 220)
                                        {
                                            //Spawn in 
                                            this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, new Vector2(514.0f, 255.0f));
                                            this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_FireShroom, new Vector2(288.0f, 328.0f));
                                            this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_FireShroom, new Vector2(741.0f, 329.0f));
                                        }
                                        else
                                            if (this.iGauntletSpawnCounter == 240)
                                            {
                                                // Same reset as wave 1; the next stage-end pass
                                                // moves to state 3.
                                                this.iGauntletState = 0;
                                                this.iGauntletSpawnCounter = 0;
                                                this.CloseLeftDoor();
                                                this.CloseRightDoor();
                                                this.CloseTopDoor();
                                            }
                        }
                }
                #endregion
                #region Wave 3
                else if (this.iGauntletState == 3)
                {
                    // Wave 3 timeline: open at 2, spawns at 40, 75 (2+), 100 and 130, end at 200.
                    // Solo 4 + 4 + 1 = 9; two players 4 + 4 + 6 + 1 = 15; three players 4 + 4 + 8
                    // + 1 = 17.
                    if (this.iGauntletSpawnCounter == 2)
                    {
                        this.OpenLeftDoor();
                        this.OpenRightDoor();
                        this.OpenTopDoor();
                    }

                    if (this.iGauntletSpawnCounter == 40)
                    {
                        //Spawn in
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(288.0f, 328.0f));
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_Shroom, new Vector2(514.0f, 255.0f));
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_Shroom, new Vector2(741.0f, 329.0f));
                        this.SpawnEnemy(EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(513.0f, 671.0f));
                    }
                    else
                        if (this.iGauntletSpawnCounter == 75 && CAS.NumberOfPlayers >= 2)
                        {
                            //Spawn in 
                            this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_Shroom, new Vector2(288.0f, 328.0f));
                            this.SpawnEnemy(EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(514.0f, 255.0f));
                            this.SpawnEnemy(EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(741.0f, 329.0f));
                            this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_Shroom, new Vector2(513.0f, 671.0f));
                        }
                        else
                        {
                            if (this.iGauntletSpawnCounter == 100)
                            {
                                //Spawn in 
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(442.0f, 366.0f));
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(573.0f, 366.0f));
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(573.0f, 480.0f));
                                this.SpawnEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(442.0f, 480.0f));

                                if (CAS.NumberOfPlayers >= 2)
                                {
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(400.0f, 423.0f));
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(610.0f, 423.0f));
                                }

                                if (CAS.NumberOfPlayers >= 3)
                                {
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(507.0f, 320.0f));
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(507.0f, 520.0f));
                                }
                            }
                            else
                                if (this.iGauntletSpawnCounter == 130)
                                {
                                    //Spawn in 
                                    this.SpawnEnemy(EnemyCodex.EnemyTypes.MtBloom_Larva, new Vector2(514.0f, 255.0f));
                                }
                                else
                                    if (this.iGauntletSpawnCounter == 200)
                                    {
                                        // Same reset; the next stage-end pass moves to state 4
                                        // with iWaveSpawnsCompleted at 4.
                                        this.iGauntletState = 0;
                                        this.iGauntletSpawnCounter = 0;
                                        this.CloseLeftDoor();
                                        this.CloseRightDoor();
                                        this.CloseTopDoor();
                                    }
                        }
                }
                #endregion
                #region State == 4
                else if (this.iGauntletState == 4) //iceball guys
                {
                    // Announcement 4 is started once at the start of stage 4; in refights the flag
                    // is already true, so it is skipped.
                    if (!this.bHasDisplayedDialogueThisWave)
                    {
                        this.xDialogueWatcher = Program.game._EntityMaster_AddWatcher(new Watchers.AutoDialogueDisplayWatcher("EvergrindArena", "WordFromOurSponsors_Announcement04"), true) as Watchers.AutoDialogueDisplayWatcher;
                        this.bHasDisplayedDialogueThisWave = true;

                        this.SendNetworkInstruction(InstructionID.DisplayDialogue, 4f);
                    }

                    // While the announcement is live the counter is pinned back to 1 after its
                    // increment, so the 30, 80 and 140 timings count from the dialogue's end.
                    // Example: the frame after it closes reads 2, and thorns appear 28 frames
                    // later at 30.
                    if (this.xDialogueWatcher != null && !this.xDialogueWatcher.bToBeDestroyed)
                    {
                        this.iGauntletSpawnCounter = 1;
                    }

                    // Only the side doors open in this stage; the top door stays as it was.
                    if (this.iGauntletSpawnCounter == 30)
                    {
                        this.OpenLeftDoor();
                        this.OpenRightDoor();

                        // Three thorns are placed by redrawing a random point in the rectangle
                        // from (310, 318), 412 wide and 267 high, until it is at least 100 units
                        // from every thorn in lxIceThorns, including those placed earlier in this
                        // loop. Each takes the next ID from DynamicEnvironment.iIDPool.
                        for (int i = 0; i < 3; i++)
                        {
                            Vector2 v2Pos = new Vector2();
                            bool bCheckAgainIfGood = false;
                            do
                            {
                                v2Pos = Utility.RandomizePositionInsideRectangle(new Rectangle(310, 318, 412, 267), CAS.RandomInLogic);
                                bCheckAgainIfGood = false;

                                foreach (IEntity iEntity in this.lxIceThorns)
                                    if (Vector2.Distance(v2Pos, iEntity.xTransform.v2Pos) < 100f)
                                        bCheckAgainIfGood = true;

                            } while (bCheckAgainIfGood);


                            this.SpawnBigThorn(v2Pos, DynamicEnvironment.iIDPool++);
                        }
                    }

                    // BoarSpawn reads Enemy.iIDPool as the left boar's ID; the pool then advances
                    // by 2 so both boar IDs are used up.
                    if (this.iGauntletSpawnCounter == 80)
                    {
                        //Spawn in
                        this.BoarSpawn(Enemy.iIDPool);
                        Enemy.iIDPool += 2;
                    }

                    // At 140 the side doors close and the state drops to 0; the thorn loop then
                    // runs until both boars are defeated, which moves the state to 5.
                    if (this.iGauntletSpawnCounter == 140)
                    {
                        this.iGauntletSpawnCounter = 0;
                        this.iGauntletState = 0;
                        this.CloseLeftDoor();
                        this.CloseRightDoor();
                    }
                }
                #endregion
                else if (this.iGauntletState == 5)
                {
                    // State 5 only counts frames; at 60 it raises the _ReachedScoterWisp trigger,
                    // unless this is a refight.
                    if (this.iGauntletSpawnCounter == 60 && !bRefight)
                    {
                        Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._ReachedScoterWisp);
                    }
                }
            }

            // Spawn iceball things
            if (this.iWaveSpawnsCompleted >= 4 && this.iGauntletState == 0)
            {
                // Runs only at state 0 once stage 4 has begun, so during the boar fight after the
                // stage 4 timeline; state 5 stops it. Destroyed thorns are dropped first, with the
                // same i-- removal pattern.
                for (int i = 0; i < this.lxIceThorns.Count; i++)
                    if (this.lxIceThorns[i].bToBeDestroyed)
                        this.lxIceThorns.RemoveAt(i--);

                // A new batch comes only after every thorn is gone: the counter climbs while the
                // list is empty and at 120 spawns three with the same spacing rule as stage 4.
                // Example: 120 frames after the last thorn is pruned, three new ones appear.
                if (this.lxIceThorns.Count == 0)
                {
                    if (++this.iIceThornSpawnCounter >= 120)
                    {
                        this.iIceThornSpawnCounter = 0;

                        for (int i = 0; i < 3; i++)
                        {
                            Vector2 v2Pos = new Vector2();
                            bool bCheckAgainIfGood = false;
                            do
                            {
                                v2Pos = Utility.RandomizePositionInsideRectangle(new Rectangle(310, 318, 412, 267), CAS.RandomInLogic);
                                bCheckAgainIfGood = false;

                                foreach (IEntity iEntity in this.lxIceThorns)
                                    if (Vector2.Distance(v2Pos, iEntity.xTransform.v2Pos) < 100f)
                                        bCheckAgainIfGood = true;

                            } while (bCheckAgainIfGood);


                            this.SpawnBigThorn(v2Pos, DynamicEnvironment.iIDPool++);
                        }
                    }
                }
            }

            // Boar reinforcements
            if (this.iBoarReinforcementState == 1)
            {
                // Reinforcements count as gone at HP 0 or when defeated.
                for (int i = 0; i < this.lxBoarReinforcements.Count; i++)
                    if (this.lxBoarReinforcements[i].xBaseStats.iHP <= 0 || this.lxBoarReinforcements[i].bDefeated)
                        this.lxBoarReinforcements.RemoveAt(i--);

                // The counter advances only while fewer than two remain, and a boar spawns when
                // counter % 400 is 200: at 200, 600, 1000 and so on. It is never reset, so after
                // the first spawn each further one needs 400 frames spent below two boars.
                if (this.lxBoarReinforcements.Count < 2)
                {
                    this.iBoarReinforcementCounter++;

                    if (this.iBoarReinforcementCounter % 400 == 200)
                    {
                        // Spawned at the top door position with base max HP 1000 and full HP;
                        // unlike SpawnEnemy, the generic instantiation message stays on and the
                        // boar is not added to lxEnemiesInWave.
                        Enemy boar = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, new Vector2(516f, 254f), 1, 0f, false, Enemy.SpawnEffectType.FadeIn);
                        boar.xBaseStats.iBaseMaxHP = 1000;
                        boar.xBaseStats.iHP = boar.xBaseStats.iMaxHP;

                        this.lxBoarReinforcements.Add(boar);
                    }
                }
            }

            // Red slime reinforcements
            if (this.iRedSlimeSpawnState == 1)
            {
                // On a 600-frame cycle, spawning is allowed only in the first half (counter % 600
                // below 300) at counter % 60 == 1. That gives counters 1, 61, 121, 181 and 241 in
                // the first cycle, then 601, 661 and so on: five attempts per cycle.
                this.iRedSlimeSpawnCounter++;

                if (this.iRedSlimeSpawnCounter % 600 < 300)
                {
                    if (this.iRedSlimeSpawnCounter % 60 == 1)
                    {
                        // Each attempt is skipped while 7 or more enemies are active.
                        if (Program.game.xEntityMaster.lxActiveEnemies.Count < 7)
                        {
                            Vector2 v2Spawn = Utility.RandomizePositionInsideRectangle(new Rectangle(310, 318, 412, 267), CAS.RandomInLogic);
                            // Places a RedSlime_WaveSpawner at a random point in the same
                            // rectangle used for thorns; no ID is passed and no instruction is
                            // sent here.
                            Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RedSlime_WaveSpawner, v2Spawn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Receiver side of SendNetworkInstruction: each case replays the local method with the
        /// sent parameters. Since these are the same methods the server runs, their role checks
        /// keep a client from sending the instruction back.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            switch (byInstructionID)
            {
                case InstructionID.OpenTopDoor:
                    this.OpenTopDoor();
                    break;

                case InstructionID.CloseTopDoor:
                    this.CloseTopDoor();
                    break;

                case InstructionID.OpenDoor:
                    // Parameter 1, 2 or 3 selects left, top or right; any other value does
                    // nothing.
                    if (afParams[0] == 1f)
                    {
                        this.OpenLeftDoor();
                    }
                    else if (afParams[0] == 2f)
                    {
                        this.OpenTopDoor();
                    }
                    else if (afParams[0] == 3f)
                    {
                        this.OpenRightDoor();
                    }
                    break;

                case InstructionID.CloseDoor:
                    // Same numbering as OpenDoor.
                    if (afParams[0] == 1f)
                    {
                        this.CloseLeftDoor();
                    }
                    else if (afParams[0] == 2f)
                    {
                        this.CloseTopDoor();
                    }
                    else if (afParams[0] == 3f)
                    {
                        this.CloseRightDoor();
                    }
                    break;

                case InstructionID.SpawnEnemy:
                    // Passing the sent ID makes SpawnEnemy take its given-ID branch with
                    // FromFuture, unless the ID equals ushort.MaxValue.
                    this.SpawnEnemy((EnemyCodex.EnemyTypes)afParams[0], new Vector2(afParams[1], afParams[2]), (ushort)afParams[3]);
                    break;

                case InstructionID.SpawnBoar:
                    // The right boar's ID is derived inside BoarSpawn as this value plus one.
                    this.BoarSpawn((ushort)afParams[0]);
                    break;

                case InstructionID.SpawnBigIceThorn:
                    // Rebuilds the thorn at the server's position and ID.
                    this.SpawnBigThorn(new Vector2(afParams[0], afParams[1]), (ushort)afParams[2]);
                    break;

                case InstructionID.FadeOutEffect:
                    // A black 640 by 360 rectangle on the GUI layer with its own Camera, starting
                    // at alpha 0; the FadeInRenderComponent watcher then drives its fade.
                    RectangleRenderComponent rcr = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                    rcr.xCamera = new Camera();
                    rcr.fAlpha = 0f;
                    Program.game.xRenderMaster.RegisterGUIRenderComponent(rcr);

                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcr, 180, 1f, 0f), true);
                    break;

                case InstructionID.SetConfetti:
                    // 1 starts the confetti loop in Update, which then counts up on its own.
                    this.iConfettiCounter = 1;
                    break;

                case InstructionID.Autostart:
                    // Skips the -1 wait; the next non-client Update pass confirms state 1 and
                    // raises iWaveSpawnsCompleted to 1.
                    this.iGauntletState = 1;
                    break;

                case InstructionID.DestroyIceThorns:
                    // Destroy is called on each thorn but the list is not changed here; Update
                    // later prunes thorns whose bToBeDestroyed is set, which lets the respawn
                    // counter start.
                    foreach (DamagingCrateArchetype dca in this.lxIceThorns)
                        dca.Destroy();
                    break;

                case InstructionID.DisplayDialogue:
                    {
                        // Parameters 1 to 4 pick the same announcements Update shows; only
                        // xDialogueWatcher is stored, and bHasDisplayedDialogueThisWave is left
                        // untouched.
                        if (afParams[0] == 1f)
                        {
                            this.xDialogueWatcher = Program.game._EntityMaster_AddWatcher(new Watchers.AutoDialogueDisplayWatcher("EvergrindArena", "WordFromOurSponsors_Announcement01"), true) as Watchers.AutoDialogueDisplayWatcher;
                        }
                        else if (afParams[0] == 2f)
                        {
                            this.xDialogueWatcher = Program.game._EntityMaster_AddWatcher(new Watchers.AutoDialogueDisplayWatcher("EvergrindArena", "WordFromOurSponsors_Announcement02"), true) as Watchers.AutoDialogueDisplayWatcher;
                        }
                        else if (afParams[0] == 3f)
                        {
                            this.xDialogueWatcher = Program.game._EntityMaster_AddWatcher(new Watchers.AutoDialogueDisplayWatcher("EvergrindArena", "WordFromOurSponsors_Announcement03"), true) as Watchers.AutoDialogueDisplayWatcher;
                        }
                        else if (afParams[0] == 4f)
                        {
                            this.xDialogueWatcher = Program.game._EntityMaster_AddWatcher(new Watchers.AutoDialogueDisplayWatcher("EvergrindArena", "WordFromOurSponsors_Announcement04"), true) as Watchers.AutoDialogueDisplayWatcher;
                        }
                    }
                    break;

                case InstructionID.Speedup:
                    // Applies only while the stored watcher is live; otherwise the Speedup does
                    // nothing.
                    if (this.xDialogueWatcher != null && !this.xDialogueWatcher.bToBeDestroyed)
                        this.xDialogueWatcher.iTextSpeed = 1;
                    break;
            }
        }

        /// <summary>
        /// Removes the equipment flag, connect guard and teleport block from OnAdd using the same
        /// strings; it runs in refights too, where OnAdd did not add them. The "instaboar" flag and
        /// the players' gear are left as they are.
        /// </summary>
        public override void OnZoneOut()
        {
            Program.game.xGameSessionData.hsActiveStringFlags.Remove("noequip");

            Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("arena");

            Program.game.xLevelMaster.RemoveTeleportDisableReason("no");
        }
    }
}
