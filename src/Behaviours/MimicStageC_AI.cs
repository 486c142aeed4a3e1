/*
 * Drives a multi-stage boss as a frame-counted state machine. OnUpdate advances iCounter on each
 * active update and branches on enCurrentAction, moving from Sleeping through WakeUp into a
 * Chillin loop. That loop alternates small spits with large timed spit waves and ends in a
 * scripted TrueDeath sequence. Each launched object is first described by a SpitOutThing that
 * holds a spawn ID and a random seed; these descriptions are collected in lxNextSpit or the
 * frame-keyed dilxNextPlatinumShower. InstantiateThing builds them after the boss is put on the
 * entity master's lxToRecall and Recall runs. The server or single player decides what to spit and
 * when, and clients either receive the serialized lists or, for the last two waves, an instruction
 * to rebuild them from the shared fixed-seed randFinalSpawn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;
namespace Behaviours
{
    /// <summary>
    /// Holds all per-boss state. iCounter is the clock every state reads, and each state change
    /// resets or offsets it, so any iCounter comparison only means something relative to the
    /// enCurrentAction that was set last.
    /// </summary>
    public class MimicStageC_AI : EnemyBehaviour
    {
        /// <summary>
        /// States read by OnUpdate and carried over the network as an int. The reached path is
        /// Sleeping, WakeUp, Chillin, then either SmallSpit_Prepare and SmallSpit_Spit or
        /// PlatinumShower_Prepare and PlatinumShower_Spitting back to Chillin, and finally
        /// TrueDeath. Message type 1 sends the numeric value and casts it back, so server and
        /// client must share the same member order.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack,

            /// <summary>
            /// Entered after FillSpitList_Minor fills lxNextSpit; OnUpdate keeps the boss here for
            /// 60 updates before switching to SmallSpit_Spit.
            /// </summary>
            SmallSpit_Prepare,
            SmallSpit_Spit,

            /// <summary>
            /// Entered after FillSpitList_Major fills dilxNextPlatinumShower;
            /// PlatinumShower_Spitting then drains that dictionary one frame key at a time.
            /// </summary>
            PlatinumShower_Prepare,
            PlatinumShower_Spitting,
            PlatinumShower_End,

            /// <summary>
            /// While sleeping, OnUpdate only ticks iCounter for the idle effect and then returns
            /// early because bActive is false; enough breaking power or a taunt moves the boss to
            /// WakeUp.
            /// </summary>
            Sleeping,
            WakeUp,
            TrueDeath,
        }

        /// <summary>
        /// Describes one object the boss will launch before that object exists. The spawn ID and
        /// seed are fixed when the description is made, so every machine that instantiates the same
        /// description creates an entity with the same ID at the same landing spot. For
        /// bySpitOutThingType, InstantiateThing builds 0 as an enemy of enEnemyType, 1 as a Bomb, 2
        /// as a fire-spit spell, 4 as a rocket spell, 5 as a dynamic object of enDynamicType, 6 as
        /// a PapaPrison_Rain object and 7 as a poison DebuffSporeBall; PrepareExplodingSeed
        /// produces 3.
        /// </summary>
        public class SpitOutThing
        {
            /// <summary>
            /// Kind code; Write and Read both test it to decide whether an extra int follows in the
            /// stream.
            /// </summary>
            public byte bySpitOutThingType;
            /// <summary>
            /// Entity ID the spawned object receives. Passing 65535 to a factory means "allocate
            /// from a pool" instead of using a given ID.
            /// </summary>
            public ushort iSpawnID;
            /// <summary>
            /// Seeds the System.Random that InstantiateThing uses for landing spot, flight time and
            /// height, so equal seeds give equal flights.
            /// </summary>
            public ushort iRandSeed;
            public EnemyCodex.EnemyTypes enEnemyType;
            public bool bMakeElite;
            public DynamicEnvironmentCodex.ObjectTypes enDynamicType;
            /// <summary>
            /// When not Vector2.Zero, replaces the rolled landing spot; the final fire-bomb wave
            /// uses it to place bombs at set points.
            /// </summary>
            public Vector2 v2PlacementOverride = Vector2.Zero;

            /// <summary>
            /// Private, so instances come only from Read or the Prepare factories, which always set
            /// the kind and the ID fields.
            /// </summary>
            private SpitOutThing()
            {
            }

            /// <summary>
            /// Wire format: one byte for the kind, a ushort spawn ID and a ushort seed, then an int
            /// type only for kinds 0 and 5. bMakeElite and v2PlacementOverride are not written, so
            /// Read leaves them at their defaults.
            /// </summary>
            public void Write(BinaryWriter bw)
            {
                bw.Write(bySpitOutThingType);
                bw.Write(iSpawnID);
                bw.Write(iRandSeed);
                if (bySpitOutThingType == 0)
                    bw.Write((int)enEnemyType);
                else if (bySpitOutThingType == 5)
                    bw.Write((int)enDynamicType);
            }

            /// <summary>
            /// Mirror of Write. Fields must be read in the same order and widths, or every later
            /// entry in the same message is misread.
            /// </summary>
            public static SpitOutThing Read(BinaryReader br)
            {
                SpitOutThing xThing = new SpitOutThing();
                xThing.bySpitOutThingType = br.ReadByte();
                xThing.iSpawnID = br.ReadUInt16();
                xThing.iRandSeed = br.ReadUInt16();
                if (xThing.bySpitOutThingType == 0)
                    xThing.enEnemyType = (EnemyCodex.EnemyTypes)br.ReadInt32();
                else if (xThing.bySpitOutThingType == 5)
                    xThing.enDynamicType = (DynamicEnvironmentCodex.ObjectTypes)(ushort)br.ReadInt32();
                return xThing;
            }

            /// <summary>
            /// 65535 means no seed was given. Any other value is returned unchanged (123 gives
            /// 123), while 65535 draws 0 to 49999 from CAS.RandomInLogic.
            /// </summary>
            private static ushort _PickSeed(ushort iRandSeed)
            {
                if (iRandSeed != 65535)
                    return iRandSeed;
                return (ushort)CAS.RandomInLogic.Next(50000);
            }

            /// <summary>
            /// Enemy factory. When iSpawnID is left at 65535, it takes the current Enemy.iIDPool
            /// value and advances the pool by one. A caller that passes an explicit ID, as the
            /// final wave does for the chicken, leaves the pool untouched.
            /// </summary>
            public static SpitOutThing PrepareEnemy(EnemyCodex.EnemyTypes enEnemyType, ushort iSpawnID = 65535, ushort iRandSeed = 65535, bool bMakeElite = false)
            {
                SpitOutThing xThing = new SpitOutThing();
                xThing.bySpitOutThingType = 0;
                xThing.iSpawnID = iSpawnID != 65535 ? iSpawnID : Enemy.iIDPool++;
                xThing.iRandSeed = _PickSeed(iRandSeed);
                xThing.enEnemyType = enEnemyType;
                xThing.bMakeElite = bMakeElite;
                return xThing;
            }

            /// <summary>
            /// Bomb IDs come from DynamicEnvironment.iIDPool, which kinds 5, 6 and 7 also use;
            /// kinds 2, 3 and 4 draw from ISpellInstance.iIDPool.
            /// </summary>
            public static SpitOutThing PrepareBomb(ushort iSpawnID = 65535, ushort iRandSeed = 65535)
            {
                SpitOutThing xThing = new SpitOutThing();
                xThing.bySpitOutThingType = 1;
                xThing.iSpawnID = iSpawnID != 65535 ? iSpawnID : DynamicEnvironment.iIDPool++;
                xThing.iRandSeed = _PickSeed(iRandSeed);
                return xThing;
            }

            public static SpitOutThing PrepareFireBomb(ushort iSpawnID = 65535, ushort iRandSeed = 65535)
            {
                SpitOutThing xThing = new SpitOutThing();
                xThing.bySpitOutThingType = 2;
                xThing.iSpawnID = iSpawnID != 65535 ? iSpawnID : ISpellInstance.iIDPool++;
                xThing.iRandSeed = _PickSeed(iRandSeed);
                return xThing;
            }

            public static SpitOutThing PrepareExplodingSeed(ushort iSpawnID = 65535, ushort iRandSeed = 65535)
            {
                SpitOutThing xThing = new SpitOutThing();
                xThing.bySpitOutThingType = 3;
                xThing.iSpawnID = iSpawnID != 65535 ? iSpawnID : ISpellInstance.iIDPool++;
                xThing.iRandSeed = _PickSeed(iRandSeed);
                return xThing;
            }

            public static SpitOutThing PrepareGundamRocket(ushort iSpawnID = 65535, ushort iRandSeed = 65535)
            {
                SpitOutThing xThing = new SpitOutThing();
                xThing.bySpitOutThingType = 4;
                xThing.iSpawnID = iSpawnID != 65535 ? iSpawnID : ISpellInstance.iIDPool++;
                xThing.iRandSeed = _PickSeed(iRandSeed);
                return xThing;
            }

            public static SpitOutThing PrepareDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes enDynamicType, ushort iSpawnID = 65535, ushort iRandSeed = 65535)
            {
                SpitOutThing xThing = new SpitOutThing();
                xThing.enDynamicType = enDynamicType;
                xThing.bySpitOutThingType = 5;
                xThing.iSpawnID = iSpawnID != 65535 ? iSpawnID : DynamicEnvironment.iIDPool++;
                xThing.iRandSeed = _PickSeed(iRandSeed);
                return xThing;
            }

            /// <summary>
            /// Unlike the other factories, an allocated slow slime reserves two consecutive dynamic
            /// IDs. It takes the pool value n and moves the pool to n + 2, so the next allocated
            /// object gets n + 2, not n + 1.
            /// </summary>
            public static SpitOutThing PrepareSlowSlime(ushort iSpawnID = 65535, ushort iRandSeed = 65535)
            {
                SpitOutThing xThing = new SpitOutThing();
                xThing.bySpitOutThingType = 6;
                if (iSpawnID != 65535)
                {
                    xThing.iSpawnID = iSpawnID;
                }
                else
                {
                    xThing.iSpawnID = DynamicEnvironment.iIDPool;
                    DynamicEnvironment.iIDPool += 2;
                }
                xThing.iRandSeed = _PickSeed(iRandSeed);
                return xThing;
            }

            public static SpitOutThing PreparePoisonSpore(ushort iSpawnID = 65535, ushort iRandSeed = 65535)
            {
                SpitOutThing xThing = new SpitOutThing();
                xThing.bySpitOutThingType = 7;
                xThing.iSpawnID = iSpawnID != 65535 ? iSpawnID : DynamicEnvironment.iIDPool++;
                xThing.iRandSeed = _PickSeed(iRandSeed);
                return xThing;
            }
        }

        /// <summary>
        /// Current state. Some code writes it directly; code that must also clear sSubAction goes
        /// through ChangeAction.
        /// </summary>
        public Action enCurrentAction;
        private Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Secondary state label. OnUpdate tests only for "Wait", and a value reaches it through
        /// message type 1 from the server.
        /// </summary>
        public string sSubAction = "";

        /// <summary>
        /// Frame clock of the current state. OnUpdate adds one per active update, and states
        /// compare it with exact frame numbers, so a skipped or doubled update shifts every timed
        /// event that follows.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Set once wave 5 is built. It enables low-cost fire spits, the final-phase block in
        /// OnUpdate and the Chillin or TrueDeath choice when a wave ends.
        /// </summary>
        public bool bHasEnteredFinalSpit;
        /// <summary>
        /// Frame on the spitting clock at which the last wave's chicken is launched; OnUpdate times
        /// dbyxBagmen[1] instruction 51 and the explosion cues from it.
        /// </summary>
        public int iSpawnChickenAt;


        /// <summary>
        /// Starts at 200. The constructor raises it to 1000 in roguelike, and the first hit raises
        /// it to at least 500.
        /// </summary>
        public float fAggroDistance = 200;
        private bool bGonnaDie;
        /// <summary>
        /// Set only in roguelike; the picture of this item becomes the crown shown in the death
        /// sequence.
        /// </summary>
        public ItemCodex.ItemTypes enArcadeModeChestItem;

        private int iCurrentSpeed;

        /// <summary>
        /// Looping spew sound for the spitting state. It is null when no loop is playing, which
        /// lets PlatinumShower_Prepare start at most one loop and lets the end of a wave stop it.
        /// </summary>
        SoundSystem.CueWrapper cueSpewLoop;
        public SoundSystem.CueWrapper cueDeath;

        /// <summary>
        /// Receives the item notices from the second and third spew of the death sequence; notices
        /// from the first spew are not added here.
        /// </summary>
        public List<NoticeImage> lxDeathBeamItems = new List<NoticeImage>();
        public SortedAnimated xDeathBeam;
        public StaticRenderComponent rcCrown;

        /// <summary>
        /// Black overlay of 640 by 360. It fades in while the crown rises and fades out after
        /// release, with its alpha driven by OnUpdate.
        /// </summary>
        public OverlayRenderComponent rcOverlay = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);

        /// <summary>
        /// Request flag. While it is set, the next InstantiateThing call first spawns the Angel's
        /// Thirst pickup.
        /// </summary>
        public bool bSpitOutAngelThirstIfPossible;
        private bool bHasSpitOutAngelsThirst = false;
        /// <summary>
        /// Count of major waves built so far, from 0 to 6. Chillin compares it with the HP stage,
        /// and FillSpitList_Minor chooses its patterns by it.
        /// </summary>
        public int iMajorSpitsPerformed = 0;
        /// <summary>
        /// Counts minor spits since the last major wave or since the field was last clear of
        /// minions. Each one adds 20 frames to the wait before the next minor spit.
        /// </summary>
        public int iMinorSpitsPerformedThisCycle = 0;

        /// <summary>
        /// First IDs of the blocks the server reserves for waves 5 and 6. FillSpitList_Major
        /// advances them as it hands IDs out, and clients receive the starting values through
        /// instruction 3.
        /// </summary>
        public ushort iFinaleDynamicIDStart;
        public ushort iFinaleSpellIDStart;

        /// <summary>
        /// Next spell ID for a poison spore. Each spore uses three, so InstantiateThing adds 3
        /// after each one.
        /// </summary>
        public ushort iPoisonSpellID = 60000;
        /// <summary>
        /// Fixed-seed generator shared by the final waves and the item picks of the death spew.
        /// Server and client both start it at 1337, so they draw the same seeds and offsets as long
        /// as they draw from it in the same order.
        /// </summary>
        System.Random randFinalSpawn = new System.Random(1337);

        /// <summary>
        /// Item pictures for the first death spew until just before the first beam ends. They are
        /// shown as NoticeImage effects and are not dropped as items.
        /// </summary>
        public static List<ItemCodex.ItemTypes> lenValuableSpewItems = new List<ItemCodex.ItemTypes>
        {
            ItemCodex.ItemTypes._TwoHanded_Claymore,
            ItemCodex.ItemTypes._TwoHanded_Club,
            ItemCodex.ItemTypes._TwoHanded_Staff,
            ItemCodex.ItemTypes._TwoHanded_SummerHammer,
            ItemCodex.ItemTypes._OneHanded_AncientFan,
            ItemCodex.ItemTypes._OneHanded_IronSword,
            ItemCodex.ItemTypes._OneHanded_Pickaxe,
            ItemCodex.ItemTypes._OneHanded_RedFlowerWhip,
            ItemCodex.ItemTypes._Armor_AdventureShirt,
            ItemCodex.ItemTypes._Armor_ArmorOfAutumn,
            ItemCodex.ItemTypes._Armor_ChainMail,
            ItemCodex.ItemTypes._Armor_GoblinJacket,
            ItemCodex.ItemTypes._Shoes_BirdFeet,
            ItemCodex.ItemTypes._Shoes_CrystalPumps,
            ItemCodex.ItemTypes._Shoes_PhasemanBoots,
            ItemCodex.ItemTypes._Shoes_Rollerblades,
            ItemCodex.ItemTypes._Hat_AnglerFish,
            ItemCodex.ItemTypes._Hat_AppleHat,
            ItemCodex.ItemTypes._Hat_ArchersApple,
            ItemCodex.ItemTypes._Hat_Beret,
            ItemCodex.ItemTypes._Hat_BunnyEars,
            ItemCodex.ItemTypes._Hat_ChefHat,
            ItemCodex.ItemTypes._Hat_ChickenHat,
            ItemCodex.ItemTypes._Hat_Crown,
            ItemCodex.ItemTypes._Hat_Eggshell,
            ItemCodex.ItemTypes._Hat_Garland_BluePetals,
            ItemCodex.ItemTypes._Hat_GoblinHat,
            ItemCodex.ItemTypes._Hat_GuardHat,
            ItemCodex.ItemTypes._Hat_Helmet,
            ItemCodex.ItemTypes._Hat_HoodOfDarkness,
            ItemCodex.ItemTypes._Hat_HornedCap,
            ItemCodex.ItemTypes._Hat_IronCap,
            ItemCodex.ItemTypes._Hat_Mushroom,
            ItemCodex.ItemTypes._Hat_OrnateHelmet,
            ItemCodex.ItemTypes._Hat_PopeHat,
            ItemCodex.ItemTypes._Hat_Rosett_Green,
            ItemCodex.ItemTypes._Hat_SantaHat,
            ItemCodex.ItemTypes._Hat_SeasonKnight_Autumn,
            ItemCodex.ItemTypes._Hat_SeasonMage_Autumn,
            ItemCodex.ItemTypes._Hat_Strawboater,
            ItemCodex.ItemTypes._Hat_Turban,
            ItemCodex.ItemTypes._Hat_Ushanka,
            ItemCodex.ItemTypes._Hat_WitchHat,
        };

        /// <summary>
        /// Used for the end of the first spew and the start of the second spew.
        /// </summary>
        public static List<ItemCodex.ItemTypes> lenCommonSpewItems = new List<ItemCodex.ItemTypes>
        {
            ItemCodex.ItemTypes._Misc_Bamboo,
            ItemCodex.ItemTypes._Misc_BasicJarShard,
            ItemCodex.ItemTypes._Misc_Branch,
            ItemCodex.ItemTypes._Misc_Button,
            ItemCodex.ItemTypes._Misc_CandyCane,
            ItemCodex.ItemTypes._Misc_CrystalCrumbs,
            ItemCodex.ItemTypes._Misc_Ectoplasm,
            ItemCodex.ItemTypes._Misc_Fabric,
            ItemCodex.ItemTypes._Misc_Fish_Anglerfish,
            ItemCodex.ItemTypes._Misc_Fish_Clam,
            ItemCodex.ItemTypes._Misc_Fish_Crabby,
            ItemCodex.ItemTypes._Misc_Fish_Crystalfish,
            ItemCodex.ItemTypes._Misc_Fish_Fishie,
            ItemCodex.ItemTypes._Misc_Fish_Octopus,
            ItemCodex.ItemTypes._Misc_Fish_Penguish,
            ItemCodex.ItemTypes._Misc_Fish_Rockfish,
            ItemCodex.ItemTypes._Misc_Fish_Salmon,
            ItemCodex.ItemTypes._Misc_Fish_SeaHorse,
            ItemCodex.ItemTypes._Misc_Fish_Shrimp,
            ItemCodex.ItemTypes._Misc_Fish_Squid,
            ItemCodex.ItemTypes._Misc_Fur,
            ItemCodex.ItemTypes._Misc_Hay,
            ItemCodex.ItemTypes._Misc_Honey,
            ItemCodex.ItemTypes._Misc_Icicle,
            ItemCodex.ItemTypes._Misc_MetalPiece,
            ItemCodex.ItemTypes._Misc_MtBloom_CaveMoss,
            ItemCodex.ItemTypes._Misc_MtBloom_SmallMushroom,
            ItemCodex.ItemTypes._Misc_MtBloom_SpinsectLeg,
            ItemCodex.ItemTypes._Misc_PeckoFeather,
            ItemCodex.ItemTypes._Misc_PetalPurple,
            ItemCodex.ItemTypes._Misc_Pinecone,
            ItemCodex.ItemTypes._Misc_Root,
            ItemCodex.ItemTypes._Misc_Season_BrokenGreave,
            ItemCodex.ItemTypes._Misc_Season_ShieldPiece,
            ItemCodex.ItemTypes._Misc_TaiMing_Lettuce,

        };

        /// <summary>
        /// Used once the second spew has narrowed and throughout the third spew.
        /// </summary>
        public static List<ItemCodex.ItemTypes> lenSmallSpewItems = new List<ItemCodex.ItemTypes>
        {
            ItemCodex.ItemTypes._Misc_Button,
            ItemCodex.ItemTypes._Misc_Fur,
            ItemCodex.ItemTypes._Special_BloomoSeed,
            ItemCodex.ItemTypes._Misc_Honey,
            ItemCodex.ItemTypes._Misc_MtBloom_SmallMushroom,
            ItemCodex.ItemTypes._Hat_Can,
            ItemCodex.ItemTypes._Misc_PetalPurple,
            ItemCodex.ItemTypes._Misc_PeckoFeather,
            ItemCodex.ItemTypes._Misc_Stinger,

            ItemCodex.ItemTypes.Apple,
            ItemCodex.ItemTypes.Carrot,
            ItemCodex.ItemTypes._KeyItem_JuicyApple,
            ItemCodex.ItemTypes._KeyItem_GoldenCarrot,
        };

        /// <summary>
        /// Stores the owning enemy; the only mode-specific setup here is the larger roguelike aggro
        /// range.
        /// </summary>
        public MimicStageC_AI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000f;
            }
        }

        public override void OnCreation()
        {
            // lenSmallSpewItems is static, so this removal affects every instance. List.Remove
            // changes nothing once the entry is gone, so later creations leave the list as it is.
            lenSmallSpewItems.Remove(ItemCodex.ItemTypes._Misc_Honey);

            // The crown built here stays unregistered until iCrownAppear in the death sequence. In
            // roguelike it shows the picked treasure's image; elsewhere it uses a texture loaded
            // from region content.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                enArcadeModeChestItem = Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();
                rcCrown = new StaticRenderComponent(
                    ItemCodex.GetItemDescription(enArcadeModeChestItem).txDisplayImage,
                    new TransformComponent(xOwner.xTransform.v2Pos));
            }
            else
            {
                rcCrown = new StaticRenderComponent(
                    CAS.RegionContent.Load<Texture2D>("Items/DropAppearance/Tai Ming/zhamlacrown"),
                    new TransformComponent(xOwner.xTransform.v2Pos));
            }
        }

        /// <summary>
        /// Only the server or single player acts here: it runs Kill locally and sends instruction
        /// 0, so each client runs Kill through InstructionsFromServer.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2KBDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fKBModifier = xKillingAP.xStats.fDamageModifier;
                if (fKBModifier > 1.5f)
                    fKBModifier = 1.5f;
                v2KBDir *= fKBModifier;

                Kill();
                SendClientInstruction(0);
            }
        }

        /// <summary>
        /// Acts only in the arena refight zone, where it turns off the body's Combat collider
        /// group; in any other zone it does nothing.
        /// </summary>
        public void Kill()
        {
            if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
        }

        /// <summary>
        /// Clears sSubAction together with the state, so a leftover "Wait" cannot block the new
        /// state.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Builds message type 1, which OnAdvancedNetworkMessage reads back: byte 1, the action as
        /// an int, the sub-action string and the reset flag. Only the server sends it.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msgSend = CreateMessage();
                msgSend.Write((byte)1);
                msgSend.Write((int)enCurrentAction);
                msgSend.Write(sSubAction);
                msgSend.Write(bResetCounter);
                SendMessage(msgSend);
            }
        }

        /// <summary>
        /// Arms the Angel's Thirst spawn here and on clients through instruction 6. If the boss is
        /// chilling, iCounter 600 meets the minor-spit wait of 180 plus 20 per cycle spit for up to
        /// 21 spits. The next Chillin check under animation 0 therefore starts a small spit at once
        /// unless a major wave is due.
        /// </summary>
        public void PuzzleSolved()
        {
            bSpitOutAngelThirstIfPossible = true;
            SendClientInstruction(6);
            if (enCurrentAction == Action.Chillin)
            {
                iCounter = 600;
            }
        }

        /// <summary>
        /// Spawns the pickup at most once per boss. bHasSpitOutAngelsThirst blocks repeats, and
        /// clearing the request flag stops InstantiateThing from calling here again.
        /// </summary>
        public void SpitOutAngelsThirst()
        {
            if (bHasSpitOutAngelsThirst)
                return;
            SendClientInstruction(5);
            bHasSpitOutAngelsThirst = true;
            bSpitOutAngelThirstIfPossible = false;
            // Uses the fixed entity ID 60999 and a fixed world position, so every machine creates
            // the same pickup without exchanging IDs.
            Item xAngelsThirst = Program.game._EntityMaster_AddItem(
                60999,
                ItemCodex.ItemTypes._Special_AngelsThirstPickup,
                new Vector2(321, 10102),
                0, 1, new Vector2(4, 1));
            // The pickup starts raised at virtual height 50 with movement collisions off and
            // pickup delayed by iDenyPickup 78. An AdjustVirtualHeight watcher then takes over its
            // height.
            xAngelsThirst.iDenyPickup = 78;
            xAngelsThirst.xRenderComponent.fVirtualHeight = 50;
            xAngelsThirst.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
            Program.game._EntityMaster_AddWatcher(new AdjustVirtualHeight(
                xAngelsThirst.xRenderComponent, 30, 30, 0, 10));
        }

        /// <summary>
        /// A taunt wakes a sleeping boss at once, in the same way that enough breaking power does.
        /// Clients return early and wait for instruction 2.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            if (enCurrentAction == Action.Sleeping)
            {
                SendClientInstruction(2);
                xOwner.xRenderComponent.SwitchAnimation(101);
                enCurrentAction = Action.WakeUp;
                iCounter = 0;
                bActive = true;
            }
        }

        /// <summary>
        /// Pauses the spew loop during stasis but skips frozen owners. OnStasisExit resumes only a
        /// paused cue, so a cue that ended in the meantime is not restarted.
        /// </summary>
        public override void OnStasisEnter()
        {
            if (xOwner.bFrozen)
                return;
            if (cueSpewLoop != null && cueSpewLoop.xCue.IsPlaying)
                cueSpewLoop.xCue.Pause();
        }

        public override void OnStasisExit()
        {
            if (xOwner.bFrozen)
                return;
            if (cueSpewLoop != null && cueSpewLoop.xCue.IsPaused)
                cueSpewLoop.xCue.Resume();
        }

        /// <summary>
        /// Adds a hit effect at the impact point, raised by the boss's virtual height and given the
        /// transform of xBaseStats.xOwner so it moves with that actor, 10 units up.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                SortedAnimated xHitEffect = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                xHitEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xHitEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xHitEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        /// <summary>
        /// Breaking power adds up only while the boss sleeps, and each hit counts at least 1. Four
        /// weak hits, or two hits of power 2, wake the boss. Waking sends instruction 2 first so
        /// clients also switch to WakeUp.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            if (enCurrentAction == Action.Sleeping)
            {
                iTotalSleepingBreakingPower += Math.Max(xAtPhase.xStats.iBreakingPower, 1);
                if (iTotalSleepingBreakingPower >= 4)
                {
                    SendClientInstruction(2);
                    xOwner.xRenderComponent.SwitchAnimation(101);
                    enCurrentAction = Action.WakeUp;
                    iCounter = 0;
                    bActive = true;
                }
            }

            // Once the boss is hit, aggro range is at least 500; the 1000 of roguelike stays.
            fAggroDistance = Math.Max(fAggroDistance, 500);
        }

        /// <summary>
        /// Sum of breaking power received while Sleeping; the wake-up threshold is 4.
        /// </summary>
        int iTotalSleepingBreakingPower;

        /// <summary>
        /// Client side of the server's boss messages. The first byte selects the kind: 0 for a
        /// target update, 1 for a state change from SendAction, 2 for a major-wave schedule, 3 for
        /// a minor spit list.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte dataType = msg.ReadByte();

            if (dataType == 0)// target update
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

                // A null target sends the boss back to Chillin with a fresh counter.
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                    return;
                }
            }
            else if (dataType == 1)// action
            {
                Action enChangeTo = (Action)msg.ReadInt32();
                ChangeAction(enChangeTo);
                // ChangeAction clears sSubAction, and the string read here then replaces it, so
                // the received sub-action is what remains.
                sSubAction = msg.ReadString();
                bool bResetCounter = msg.ReadBoolean();
                if (bResetCounter)
                {
                    iCounter = 0;
                    return;
                }
            }
            else if (dataType == 2)
            {
                // Same layout that OnUpdate writes for a major wave: a byte key count, then for
                // each key a ushort frame and a byte item count followed by that many SpitOutThing
                // entries.
                dilxNextPlatinumShower.Clear();
                byte byNumberOfInfluenced = msg.ReadByte();

                for (int i = 0; i < byNumberOfInfluenced; i++)
                {
                    int iTiming = msg.ReadUInt16();
                    byte byICount = msg.ReadByte();
                    List<SpitOutThing> lxIThings = new List<SpitOutThing>();
                    for (int k = 0; k < byICount; k++)
                    {
                        lxIThings.Add(SpitOutThing.Read(msg));
                    }
                    dilxNextPlatinumShower[iTiming] = lxIThings;
                }

                // Enters the wave the same way the server's Chillin branch does. It then sets
                // iClientDelayToCover so OnClientUpdate runs extra updates until the client
                // catches up.
                enCurrentAction = Action.PlatinumShower_Prepare;
                xOwner.xRenderComponent.SwitchAnimation(20);
                iCounter = 0;
                iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            else if (dataType == 3)
            {
                // Replaces the minor list with the server's copy. The boss then spends 60 updates
                // in SmallSpit_Prepare, as it does on the server.
                lxNextSpit.Clear();
                byte byICount = msg.ReadByte();
                for (int k = 0; k < byICount; k++)
                {
                    lxNextSpit.Add(SpitOutThing.Read(msg));
                }

                enCurrentAction = Action.SmallSpit_Prepare;
                xOwner.xRenderComponent.SwitchAnimation(10);
                iCounter = 0;
                iClientDelayToCover = CAS.ClientDelayInFrames;
            }
        }

        /// <summary>
        /// Instruction IDs: 0 runs Kill, 2 wakes the boss, 3 starts wave 5 with the server's
        /// reserved ID starts, 4 starts wave 6, 5 spawns Angel's Thirst, and 6 arms it.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
            else if (byInstructionID == 2)
            {
                xOwner.xRenderComponent.SwitchAnimation(101);
                enCurrentAction = Action.WakeUp;
                iCounter = 0;
                bActive = true;
            }
            else if (byInstructionID == 3)
            {
                // The IDs arrive as floats. A float holds every whole number up to 16,777,216
                // exactly, so ushort values survive the round trip.
                iFinaleSpellIDStart = (ushort)afParams[0];
                iFinaleDynamicIDStart = (ushort)afParams[1];
                iPoisonSpellID = (ushort)afParams[2];
                // Set one below the target wave so FillSpitList_Major's increment lands on 5. That
                // call builds the final wave locally from randFinalSpawn and skips its reservation
                // branch on the client, which keeps the server's IDs.
                iMajorSpitsPerformed = 4;
                FillSpitList_Major();

                enCurrentAction = Action.PlatinumShower_Prepare;
                xOwner.xRenderComponent.SwitchAnimation(20);
                iCounter = 0;
                iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            else if (byInstructionID == 4)
            {
                // Wave 6 continues handing out IDs from iFinaleSpellIDStart where the locally
                // built wave 5 left it, so both sides stay in step without new values being sent.
                iMajorSpitsPerformed = 5;
                FillSpitList_Major();

                enCurrentAction = Action.PlatinumShower_Prepare;
                xOwner.xRenderComponent.SwitchAnimation(20);
                iCounter = 0;
                iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            else if (byInstructionID == 5)
            {
                // Clients spawn the pickup when the server does; this check and the flag inside
                // SpitOutAngelsThirst keep it to one.
                if (!bHasSpitOutAngelsThirst)
                    SpitOutAngelsThirst();
            }
            else if (byInstructionID == 6)
            {
                if (bHasSpitOutAngelsThirst)
                    bSpitOutAngelThirstIfPossible = true;
            }
        }

        /// <summary>
        /// Handles events fired by the boss's animations. Value 0 hands lxNextSpit over as the
        /// recall batch, queues the boss on lxToRecall and returns it to Chillin; value 2 only adds
        /// particles.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)// recall
            {
                // lxRecallSpit now points to the same list object as lxNextSpit, so Recall must
                // consume it before FillSpitList_Minor clears lxNextSpit again.
                lxRecallSpit = lxNextSpit;
                Program.game.xEntityMaster.lxToRecall.Add(xOwner);
                enCurrentAction = Action.Chillin;
                iCounter = 0;

                for (int i = 0; i < 28; i++)
                {
                    // Spreads 28 particles over an 81 by 13 area from (-40, -44) to (40, -32)
                    // relative to the boss. Each is pushed outward from the boss's origin at speed
                    // 1 to 3 and half of them, on average, use the small sprite.
                    Vector2 v2PlacementEffect = xOwner.xTransform.v2Pos - new Vector2(40, 44) + new Vector2(CAS.RandomInVisual.Next(81), CAS.RandomInVisual.Next(13));
                    SortedAnimated.SortedAnimatedEffects enHighlightEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_SpewParticleABig;
                    if (CAS.RandomInVisual.Next(2) == 1)
                        enHighlightEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_SpewParticleASmall;
                    int iParticleSpeed = 16 * (1 + CAS.RandomInVisual.Next(2));
                    _Effect_MovingAnimated xNewCircleEffect = Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(
                            v2PlacementEffect,
                            enHighlightEffect,
                            Utility.Normalize(v2PlacementEffect - xOwner.xTransform.v2Pos) * (1f + 2f * (float)CAS.RandomInVisual.NextDouble()),
                            iParticleSpeed,
                            0, 0.96f, RenderMaster.SubRenderLayer.Unregistered));
                    xNewCircleEffect.xRenderComponent.fVirtualHeight = 300f;
                }

            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Adds 40 particles from a point 5 right and 23 up from the boss, each moving in a
                // random direction at speed 1 to 4.
                Vector2 v2DirectionalVector = new Vector2(0, 1);

                for (int i = 0; i < 40; i++)
                {
                    Vector2 v2PlacementEffect = xOwner.xTransform.v2Pos - new Vector2(0, 28) + new Vector2(5, 5);
                    SortedAnimated.SortedAnimatedEffects enHighlightEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_SpewParticleABig;
                    if (CAS.RandomInVisual.Next(2) == 1)
                        enHighlightEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_SpewParticleASmall;
                    int iParticleSpeed = 16 * (1 + CAS.RandomInVisual.Next(2));

                    float fMaxRadians = (float)Math.PI * 0.35f / 2;
                    Vector2 v2Direction = Utility.RotateDirectionVector(v2DirectionalVector, -fMaxRadians + (float)CAS.RandomInVisual.NextDouble() * fMaxRadians * 2);
                    v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

                    _Effect_MovingAnimated xNewCircleEffect = Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(
                            v2PlacementEffect,
                            enHighlightEffect,
                            v2Direction * (1f + 3f * (float)CAS.RandomInVisual.NextDouble()),
                            iParticleSpeed,
                            0, 0.96f, RenderMaster.SubRenderLayer.Unregistered));
                    xNewCircleEffect.xRenderComponent.fVirtualHeight = 300f;
                }
            }
        }

        /// <summary>
        /// Instantiates each queued description in list order. lxRecallSpit is filled either by the
        /// value-0 animation event or by the spitting state, and both also add the boss to
        /// xEntityMaster.lxToRecall.
        /// </summary>
        public override void Recall()
        {
            for (int i = 0; i < lxRecallSpit.Count; i++)
            {
                InstantiateThing(lxRecallSpit[i]);
            }
        }

        /// <summary>
        /// Turns one SpitOutThing into a live object. Everything random here comes from a Random
        /// seeded with iRandSeed, so the same description gives the same landing spot, flight time
        /// and height on each machine, as long as the draws happen in the same order.
        /// </summary>
        public void InstantiateThing(SpitOutThing xThing)
        {
            if (bSpitOutAngelThirstIfPossible)
                SpitOutAngelsThirst();

            System.Random randMinorHelp = new System.Random(xThing.iRandSeed);

            ushort iSpawnID = xThing.iSpawnID;
            Rectangle recLanding = recHomeRectangle;

            // The loop below overwrites this first draw, but the draw still advances
            // randMinorHelp, so it is part of the sequence every machine must repeat.
            Vector2 v2LandingSpot = Utility.RandomizePositionInsideRectangle(recLanding, randMinorHelp);
            // A landing spot inside this rectangle is rerolled; the loop runs until it draws a
            // point outside the rectangle.
            Rectangle recInnerAvoid = new Rectangle(236, 10104, 169, 60);
            do
            {
                v2LandingSpot = Utility.RandomizePositionInsideRectangle(recLanding, randMinorHelp);
            }
            while (recInnerAvoid.Contains(Utility.Vector2ToPoint(v2LandingSpot)));
            // An override replaces the spot, but the random draws above have already been made, so
            // the flight time and height rolled below are the same as without the override.
            if (xThing.v2PlacementOverride != Vector2.Zero)
            {
                v2LandingSpot = xThing.v2PlacementOverride;
            }

            Vector2 v2FireFrom = xOwner.xTransform.v2Pos + new Vector2(0, -47);
            // Pushes the launch point 5 units toward the target, stretched four times
            // horizontally. A target straight to the right moves it by (20, 0); a target straight
            // below moves it by (0, 5).
            v2FireFrom += Utility.Normalize(v2LandingSpot - v2FireFrom) * new Vector2(4, 1) * 5;

            // Flight time is 60 to 99 and peak height 120 to 179, drawn in this order after the
            // landing spot.
            int iTravelTimeRND = 60 + randMinorHelp.Next(40);
            float fTravelHeightRND = 120 + randMinorHelp.Next(60);
            if (xThing.bySpitOutThingType == 0)
            {
                // Held false while the enemy is set up and set back to true at the end of this
                // branch. Each machine builds the enemy itself from the same description.
                ServerHelper.SendEnemyInstantiation = false;

                Enemy xNewEnemy = Program.game._EntityMaster_AddEnemy(
                    iSpawnID, xThing.enEnemyType,
                    v2FireFrom, xOwner.xCollisionComponent.ibitCurrentColliderLayer,
                    0, Enemy.SpawnEffectType.ToBattleMap,
                    xThing.bMakeElite);
                xNewEnemy.xRenderComponent.fVirtualHeight = 100;
                xNewEnemy.xBehaviour.recHomeRectangle = recHomeRectangle;

                // Every enemy flies to v2LandingSpot under an EnemyFlyingInArcWatcher. The cases
                // below differ in starting animation, extra setup and watcher arguments.
                if (xNewEnemy.enType == EnemyCodex.EnemyTypes.TimeTemple_Echo)
                {
                    xNewEnemy.xRenderComponent.SwitchAnimation(0);
                    EchoOfMadnessAI xEchoAI = xNewEnemy.xBehaviour as EchoOfMadnessAI;
                    // The echo gets its own update delegate on the watcher, so its AI runs during
                    // the flight.
                    xEchoAI.MakeReadyForSpitSpawn();
                    EnemyFlyingInArcWatcher xEnemyFlyingWatcher = new EnemyFlyingInArcWatcher(xNewEnemy, v2FireFrom, v2LandingSpot, fTravelHeightRND, iTravelTimeRND, 65535, 1, true);
                    xEnemyFlyingWatcher.delUpdateDelegate = new Utility.BaseFunction(xEchoAI.SpitSpawnUpdate);
                    xEnemyFlyingWatcher.fVirtualHeightOnEnd = 0;
                    Program.game._EntityMaster_AddWatcher(xEnemyFlyingWatcher);
                }
                else if (xNewEnemy.enType == EnemyCodex.EnemyTypes.TimeTemple_Moss)
                {
                    xNewEnemy.xRenderComponent.SwitchAnimation(5);
                    xNewEnemy.xBaseStats.bUltimateGuard = false;
                    (xNewEnemy.xBehaviour as MossClumpAI).enCurrentAction = MossClumpAI.Action.Chillin;
                    EnemyFlyingInArcWatcher xEnemyFlyingWatcher = new EnemyFlyingInArcWatcher(xNewEnemy, v2FireFrom, v2LandingSpot, fTravelHeightRND, iTravelTimeRND, 0, 1, true);
                    xEnemyFlyingWatcher.fVirtualHeightOnEnd = 0;
                    Program.game._EntityMaster_AddWatcher(xEnemyFlyingWatcher);
                }
                else if (xNewEnemy.enType == EnemyCodex.EnemyTypes.Chicken)
                {
                    xNewEnemy.xRenderComponent.SwitchAnimation(2);
                    EnemyFlyingInArcWatcher xEnemyFlyingWatcher = new EnemyFlyingInArcWatcher(xNewEnemy, v2FireFrom, v2LandingSpot, fTravelHeightRND, iTravelTimeRND, 0, 1, true);
                    xEnemyFlyingWatcher.fVirtualHeightOnEnd = 0;
                    Program.game._EntityMaster_AddWatcher(xEnemyFlyingWatcher);
                    Program.game.xSoundSystem.PlayInterfaceCue("Chicken");
                }
                else if (xNewEnemy.enType == EnemyCodex.EnemyTypes.RedPapaSlime)
                {
                    // Papa slimes get a fixed base HP of 8000, scaled by 0.4 + 0.6 per player: 1.0
                    // for one player, 1.6 for two, 2.8 for four. They also get a regular enemy HP
                    // bar, and their boss HP bar is offset 1000 units down.
                    xNewEnemy.xBehaviour.bActive = true;
                    xNewEnemy.xBaseStats.iBaseMaxHP = 8000;
                    xNewEnemy.xBaseStats.fMaxHPMultiplier = .4f + .6f * CAS.NumberOfPlayers;
                    // HP is filled after the multiplier is set, so iHP matches the new iMaxHP.
                    xNewEnemy.xBaseStats.iHP = xNewEnemy.xBaseStats.iMaxHP;
                    xNewEnemy.rcRegularHPRenderComponent = new RegularEnemyHPRenderComponent(xNewEnemy);
                    xNewEnemy.v2DamageNumberPosOffset += new Vector2(0, -4);
                    xNewEnemy.iOverrideDamageNumberWidth = 46;
                    Program.game.xRenderMaster.RegisterGUIRenderComponent(xNewEnemy.rcRegularHPRenderComponent);

                    (xNewEnemy as Boss).xHPRenderComponent.v2OffsetRenderPos = new Vector2(0, 1000);

                    xNewEnemy.xBehaviour.recHomeRectangle = recHomeRectangle;

                    // Scales the render component in over 10 frames while the arc watcher carries
                    // the body.
                    ScaleInRenderComponent xScaleInComponent = new ScaleInRenderComponent(xNewEnemy.xRenderComponent,
                        10, .3f, 0, ScaleInRenderComponent.DimensionToScale.Both, 1f);
                    Program.game._EntityMaster_AddWatcher(xScaleInComponent, false);

                    EnemyFlyingInArcWatcher xEnemyFlyingWatcher = new EnemyFlyingInArcWatcher(xNewEnemy, v2FireFrom, v2LandingSpot, fTravelHeightRND, iTravelTimeRND, 0, 1, true);
                    xEnemyFlyingWatcher.fBaseShadowSize = 2f;
                    xEnemyFlyingWatcher.fVirtualHeightOnEnd = 0;
                    Program.game._EntityMaster_AddWatcher(xEnemyFlyingWatcher);
                }
                else if (xNewEnemy.enType == EnemyCodex.EnemyTypes.PapaSlime)
                {
                    xNewEnemy.xBehaviour.bActive = true;
                    xNewEnemy.xBaseStats.iBaseMaxHP = 8000;
                    xNewEnemy.xBaseStats.fMaxHPMultiplier = .4f + .6f * CAS.NumberOfPlayers;
                    xNewEnemy.xBaseStats.iHP = xNewEnemy.xBaseStats.iMaxHP;
                    xNewEnemy.rcRegularHPRenderComponent = new RegularEnemyHPRenderComponent(xNewEnemy);
                    xNewEnemy.v2DamageNumberPosOffset += new Vector2(0, -4);
                    xNewEnemy.iOverrideDamageNumberWidth = 46;
                    Program.game.xRenderMaster.RegisterGUIRenderComponent(xNewEnemy.rcRegularHPRenderComponent);

                    (xNewEnemy as Boss).xHPRenderComponent.v2OffsetRenderPos = new Vector2(0, 1000);

                    xNewEnemy.xBehaviour.recHomeRectangle = recHomeRectangle;

                    ScaleInRenderComponent xScaleInComponent = new ScaleInRenderComponent(xNewEnemy.xRenderComponent,
                        10, .3f, 0, ScaleInRenderComponent.DimensionToScale.Both, 1f);
                    Program.game._EntityMaster_AddWatcher(xScaleInComponent, false);

                    EnemyFlyingInArcWatcher xEnemyFlyingWatcher = new EnemyFlyingInArcWatcher(xNewEnemy, v2FireFrom, v2LandingSpot, fTravelHeightRND, iTravelTimeRND, 0, 1, true);
                    xEnemyFlyingWatcher.fBaseShadowSize = 2f;
                    xEnemyFlyingWatcher.fVirtualHeightOnEnd = 0;
                    Program.game._EntityMaster_AddWatcher(xEnemyFlyingWatcher);
                }
                else
                {
                    xNewEnemy.xRenderComponent.SetEffect(Program.game.dsxEffects["FrackingAA"], 10);

                    EnemyFlyingInArcWatcher xEnemyFlyingWatcher = new EnemyFlyingInArcWatcher(xNewEnemy, v2FireFrom, v2LandingSpot, fTravelHeightRND, iTravelTimeRND, 65535, 1, true);
                    xEnemyFlyingWatcher.fVirtualHeightOnEnd = 0;
                    Program.game._EntityMaster_AddWatcher(xEnemyFlyingWatcher);
                }

                // Scales stats by context. In the arena refight, papa slimes use multiplier 0.5
                // and puzzle blocks 0.4 before BossRefightBagman.ScaleEnemy runs. Elsewhere,
                // regular minions are buffed toward the main character's level.
                if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    if (xNewEnemy.enType == EnemyCodex.EnemyTypes.PapaSlime || xNewEnemy.enType == EnemyCodex.EnemyTypes.RedPapaSlime)
                    {
                        xNewEnemy.xBaseStats.fMaxHPMultiplier = .5f;
                    }
                    else if (xNewEnemy.enType == EnemyCodex.EnemyTypes.LivingPuzzleBlock)
                    {
                        xNewEnemy.xBaseStats.fMaxHPMultiplier = .4f;
                    }

                    Bagmen.BossRefightBagman.ScaleEnemy(xNewEnemy);
                }
                else if (!(xNewEnemy is Boss) && xNewEnemy.enType != EnemyCodex.EnemyTypes.LivingPuzzleBlock)
                {
                    // The buff is player level divided by enemy level, times 1.2, and applies only
                    // above 1. Player level 20 against enemy level 10 gives 2.4: base HP times 2.4
                    // and base ATK plus 6, because the modifier is truncated to 2 before it is
                    // multiplied by 3. Equal levels give 1.2: HP times 1.2 and ATK plus 3.
                    float fBuffModifier = Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel / (float)xNewEnemy.xBaseStats.iLevel;
                    fBuffModifier *= 1.2f;

                    if (fBuffModifier > 1)
                    {
                        xNewEnemy.xBaseStats.iBaseMaxHP = (int)(xNewEnemy.xBaseStats.iBaseMaxHP * fBuffModifier);
                        xNewEnemy.xBaseStats.iHP = xNewEnemy.xBaseStats.iMaxHP;
                        xNewEnemy.xBaseStats.iBaseATK += (int)fBuffModifier * 3;
                    }
                }
                else if (xNewEnemy.enType == EnemyCodex.EnemyTypes.RedPapaSlime)
                {
                    // Outside the arena, a RedPapaSlime skips the level buff because its setup
                    // treats it as a Boss. It ends here with multiplier 2 in place of the
                    // per-player value set earlier.
                    xNewEnemy.xBaseStats.fMaxHPMultiplier = 2;
                    xNewEnemy.xBaseStats.iHP = xNewEnemy.xBaseStats.iMaxHP;
                }

                // Spat minions give loot and experience but no health orbs. They start aggressive
                // and engaged, so they attack as soon as they land.
                xNewEnemy.bDropsAnyLoot = true;
                xNewEnemy.bExpAwarded = true;
                xNewEnemy.bDropsHealthOrbs = false;
                xNewEnemy.xBehaviour.MakeAgressive();
                xNewEnemy.xBehaviour.bAggro = xNewEnemy.xBehaviour.bEngaged = xNewEnemy.xBehaviour.bHasBeenAttacked = true;

                ServerHelper.SendEnemyInstantiation = true;
            }
            else if (xThing.bySpitOutThingType == 1)
            {
                // A bomb draws one more value, 120 to 239, for its later phase, and its fall lasts
                // 40 frames longer than the rolled flight time.
                int iTravelTimeBackend = 120 + randMinorHelp.Next(120);
                Bomb xNewBomb = (Bomb)Program.game._EntityMaster_AddDynamicEnvironment(
                    iSpawnID, DynamicEnvironmentCodex.ObjectTypes.Bomb, v2FireFrom, xOwner.xRenderComponent.fVirtualHeight,
                    xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                xNewBomb.SetInfo_ArcFall(v2FireFrom, v2LandingSpot, fTravelHeightRND, iTravelTimeRND + 40, iTravelTimeBackend);
                xNewBomb.fExplosionRadius = 26;
                xNewBomb.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                xNewBomb.xRenderComponent.fVirtualHeight = 60;
            }
            else if (xThing.bySpitOutThingType == 2)
            {

                // For a fire spit, burn damage is 70 percent of the boss's ATK (ATK 100 gives 70),
                // and the flight lasts twice the rolled time, 120 to 198 frames.
                _EnemySpells_MimicFireSpit xMimicFireSpit = (_EnemySpells_MimicFireSpit)Program.game._EntityMaster_AddSpellInstance(iSpawnID, SpellCodex.SpellTypes._EnemySpells_MimicFireSpit, xOwner, xOwner.xTransform.v2Pos, false);
                xMimicFireSpit.v2Target = v2LandingSpot;
                xMimicFireSpit.v2Origin = v2FireFrom;
                xMimicFireSpit.iBurnDamage = (int)(xOwner.xBaseStats.iATK * .7f);
                xMimicFireSpit.iTravelTime = iTravelTimeRND * 2;
                xMimicFireSpit.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                xMimicFireSpit.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                xMimicFireSpit.fMaxHeight = fTravelHeightRND;
                // Before the final waves every fire spit plays its sound. Once they start, only
                // IDs divisible by 5 do, so one in five of the consecutive IDs the final wave
                // hands out is heard.
                xMimicFireSpit.bWithSound = !bHasEnteredFinalSpit || iSpawnID % 5 == 0;
                if (xMimicFireSpit.bWithSound)
                    xMimicFireSpit.PlaySound();
                if (bHasEnteredFinalSpit)
                {
                    xMimicFireSpit.iBurnDurationOverride = 420;
                    xMimicFireSpit.bLowEffect = true;
                }

                xMimicFireSpit.CreateTargetIndicator();
                xMimicFireSpit.xRenderComponent.fVirtualHeight = 40;
            }
            else if (xThing.bySpitOutThingType == 4)
            {
                // The rocket starts straight up and is turned by pi/2 times the horizontal part of
                // the launch point's direction from the boss. A launch point fully to one side
                // turns it a quarter turn; a centred one leaves it vertical.
                Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_MissileFire_B");
                _EnemySpells_Rocket xNewSpell;
                xNewSpell = Program.game._EntityMaster_AddSpellInstance(xThing.iSpawnID,
                    SpellCodex.SpellTypes._EnemySpells_Gund4mRocket, xOwner, v2FireFrom, false) as _EnemySpells_Rocket;
                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2FireFrom, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketSmoke));

                xNewSpell.v2EndTarget = v2LandingSpot;
                Vector2 v2Dir = new Vector2(0, -1);
                v2Dir = Utility.RotateDirectionVector(v2Dir, (float)Math.PI * Utility.Normalize(v2FireFrom - xOwner.xTransform.v2Pos).X / 2);

                xNewSpell.v2Direction = v2Dir;
                xNewSpell.v2FireDirection = v2Dir;
                // Speed is 3 to 5 from the seeded generator. Damage (50 plus twice the difficulty
                // modifier) and knockback are set only off the client.
                xNewSpell.fVelocity = 3.0f + (float)randMinorHelp.NextDouble() * 2.0f;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xNewSpell.xAttackPhasePlayer.xStats.iBaseDamage = 50 + Program.game._Enemy_GetDifficultyModifier() * 2;
                    xNewSpell.xAttackPhasePlayer.xStats.fKnockBack = 15f;
                }
                xNewSpell.xRenderComponent.fRotation = -Utility.Vector2ToRadians(v2Dir) + (float)Math.PI;
            }
            else if (xThing.bySpitOutThingType == 5)
            {
                // Client creation is switched off around this addition and back on after it,
                // because every machine creates the object from the same description.
                DynamicEnvironmentCodex.bClientCreationEnabled = false;

                DynamicEnvironment xNewEnvironment = Program.game._EntityMaster_AddDynamicEnvironment(iSpawnID,
                    xThing.enDynamicType, v2FireFrom, xOwner.xRenderComponent.fVirtualHeight, xOwner.xCollisionComponent.ibitCurrentColliderLayer);

                DynamicEnvironmentFlyingInArcWatcher xEnemyFlyingWatcher = new Watchers.DynamicEnvironmentFlyingInArcWatcher(xNewEnvironment, v2FireFrom, v2LandingSpot, fTravelHeightRND, iTravelTimeRND, 65535, 1, true);
                xEnemyFlyingWatcher.fVirtualHeightOnEnd = 0;
                Program.game._EntityMaster_AddWatcher(xEnemyFlyingWatcher);

                DynamicEnvironmentCodex.bClientCreationEnabled = true;
            }
            else if (xThing.bySpitOutThingType == 6)
            {
                DynamicEnvironmentCodex.bClientCreationEnabled = false;
                // For the slow-slime kind, a PapaPrison_Rain object is placed 6 below the launch
                // point, at height 60 on collider layer 1, and then aimed at the landing spot.
                PapaSlimePrisonRain xNewSlimePrison = Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(
                    xThing.iSpawnID, DynamicEnvironmentCodex.ObjectTypes.PapaPrison_Rain,
                    v2FireFrom + new Vector2(0, 6), 60, 1) as PapaSlimePrisonRain;
                xNewSlimePrison.SetTarget(v2LandingSpot);

                DynamicEnvironmentCodex.bClientCreationEnabled = true;
            }
            else if (xThing.bySpitOutThingType == 7)
            {
                DynamicEnvironmentCodex.bClientCreationEnabled = false;

                DebuffSporeBall xNewBomb = (DebuffSporeBall)Program.game._EntityMaster_AddDynamicEnvironment(
                    xThing.iSpawnID, DynamicEnvironmentCodex.ObjectTypes.DebuffSporeBall, xOwner.xTransform.v2Pos, xOwner.xRenderComponent.fVirtualHeight,
                    xOwner.xCollisionComponent.ibitCurrentColliderLayer);

                DynamicEnvironmentCodex.bClientCreationEnabled = true;

                // The poison spore is thrown from the boss's own position. It takes the current
                // poison spell ID, after which the counter moves on by three, and it keeps using
                // randMinorHelp for its own randomness.
                xNewBomb.SetInfo(DebuffSporeBall.SporeType.Poison,
                    fTravelHeightRND, v2LandingSpot, iTravelTimeRND,
                    iPoisonSpellID,
                    DebuffSporeBall.CreatePoisonParams(300));
                iPoisonSpellID += 3;
                xNewBomb.randLocal = randMinorHelp;
            }
        }

        /// <summary>
        /// Schedule of the current major wave: each key is a frame on the spitting clock and its
        /// value is the list of things launched on that frame. For message type 2, keys must fit a
        /// ushort and the key count and list sizes must fit a byte.
        /// </summary>
        public Dictionary<int, List<SpitOutThing>> dilxNextPlatinumShower =
            new Dictionary<int, List<SpitOutThing>>();

        /// <summary>
        /// Batch waiting for Recall. Each new batch replaces or extends it; nothing here clears it.
        /// </summary>
        public List<SpitOutThing> lxRecallSpit = new List<SpitOutThing>();
        /// <summary>
        /// Minor spit batch built by FillSpitList_Minor and sent as message type 3.
        /// </summary>
        public List<SpitOutThing> lxNextSpit = new List<SpitOutThing>();

        /// <summary>
        /// Chooses the next small spit from iMajorSpitsPerformed; with 0, 5 or 6 waves done the
        /// list stays empty. The pattern comes from CAS.RandomInLogic, so only the server or single
        /// player builds it, and clients receive the result.
        /// </summary>
        public void FillSpitList_Minor()
        {
            lxNextSpit.Clear();

            if (iMajorSpitsPerformed == 1)
            {
                int iPick = CAS.RandomInLogic.Next(2);
                if (iPick == 0)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        lxNextSpit.Add(SpitOutThing.PrepareBomb());
                    }
                }
                else
                {
                    for (int i = 0; i < 7; i++)
                    {
                        lxNextSpit.Add(SpitOutThing.PrepareSlowSlime());
                        // A slime pick resets iSpitsSinceSlime to 0, and the increment at the end
                        // of the method leaves it at 1.
                        iSpitsSinceSlime = 0;
                    }
                }
            }
            else if (iMajorSpitsPerformed == 2)
            {
                int iPick = CAS.RandomInLogic.Next(3);
                // On difficulty above 1, a slime pick becomes bombs or rockets while
                // iSpitsSinceSlime is 3 or less. After a slime spit the counter reads 1, 2 and 3
                // on the next three calls, so at least three other minor spits come between two
                // slime spits.
                if (CAS.DifficultySetting > 1 && iSpitsSinceSlime <= 3 && iPick == 0)
                    iPick += 1 + CAS.RandomInLogic.Next(2);
                if (iPick == 0)
                {
                    for (int i = 0; i < 7; i++)
                    {
                        lxNextSpit.Add(SpitOutThing.PrepareSlowSlime());
                        iSpitsSinceSlime = 0;
                    }
                }
                else if (iPick == 1)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        lxNextSpit.Add(SpitOutThing.PrepareBomb());
                    }
                }
                else
                {
                    for (int i = 0; i < 6; i++)
                    {
                        lxNextSpit.Add(SpitOutThing.PrepareGundamRocket());
                    }
                }
            }
            else if (iMajorSpitsPerformed == 3)
            {
                // Stage 3 uses rockets on difficulty above 1. Otherwise it alternates 40 poison
                // spores on even cycle counts with slimes on odd ones, starting with spores after
                // each reset.
                if (CAS.DifficultySetting > 1)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        lxNextSpit.Add(SpitOutThing.PrepareGundamRocket());
                    }
                }
                else
                {
                    if (iMinorSpitsPerformedThisCycle % 2 == 0)
                    {
                        for (int i = 0; i < 40; i++)
                        {
                            lxNextSpit.Add(SpitOutThing.PreparePoisonSpore());
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 7; i++)
                        {
                            lxNextSpit.Add(SpitOutThing.PrepareSlowSlime());
                            iSpitsSinceSlime = 0;
                        }
                    }
                }
            }
            else if (iMajorSpitsPerformed == 4)
            {

                int iPick = CAS.RandomInLogic.Next(3);
                if (CAS.DifficultySetting > 1 && iSpitsSinceSlime <= 3 && iPick == 0)
                    iPick += 1 + CAS.RandomInLogic.Next(2);
                if (iPick == 0)
                {
                    for (int i = 0; i < 7; i++)
                    {
                        lxNextSpit.Add(SpitOutThing.PrepareSlowSlime());
                        iSpitsSinceSlime = 0;
                    }
                }
                else if (iPick == 1)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        lxNextSpit.Add(SpitOutThing.PrepareGundamRocket());
                    }
                }
                else
                {
                    for (int i = 0; i < 3; i++)
                    {
                        lxNextSpit.Add(SpitOutThing.PrepareFireBomb());
                    }
                }
            }

            // Both counters advance on every call, including calls that leave the list empty.
            iSpitsSinceSlime++;

            iMinorSpitsPerformedThisCycle++;
        }

        /// <summary>
        /// Builds the next major wave into dilxNextPlatinumShower and advances iMajorSpitsPerformed
        /// by one, so waves play in order even when HP drops past several thresholds at once.
        /// OnUpdate sends waves 1 to 4 to clients as lists; clients rebuild waves 5 and 6 through
        /// instructions 3 and 4.
        /// </summary>
        public void FillSpitList_Major()
        {
            dilxNextPlatinumShower.Clear();

            iMinorSpitsPerformedThisCycle = 0;
            iMajorSpitsPerformed++;
            // More than five active enemies replaces the preferred game-over hint.
            if (Program.game.xEntityMaster.lxActiveEnemies.Count > 5)
            {
                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBMimic_FocusMinions");
            }

            // Wave 1 timing in spitting frames: bushes every 9 from 0 to 81, crates at 10, 19 and
            // 28, barrels at 20, 29 and 38, slimes at 0, 6, 12, 18, 24 and 30, a guardian at 18
            // and a boar at 42. Frame 18 therefore launches a bush, a green slime and a guardian
            // together.
            if (iMajorSpitsPerformed == 1)
            {
                int iTiming = 6;

                for (int i = 0; i < 10; i++)
                {
                    _AddToSpitList(3 * i * 3, SpitOutThing.PrepareDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Bush));
                }

                for (int i = 0; i < 3; i++)
                {
                    _AddToSpitList(20 + 3 * i * 3, SpitOutThing.PrepareDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Barrel));
                }

                for (int i = 0; i < 3; i++)
                {
                    _AddToSpitList(10 + 3 * i * 3, SpitOutThing.PrepareDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Crate));
                }

                for (int i = 0; i < 2; i++)
                {
                    _AddToSpitList(iTiming * (i * 3), SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.GreenSlime));
                    _AddToSpitList(iTiming * (1 + i * 3), SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.RedSlime));
                    _AddToSpitList(iTiming * (2 + i * 3), SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.BlueSlime));
                    // Extra players add slimes at frames 6 and 24, and further down guardians and
                    // a boar at frame 30.
                    if (CAS.NumberOfPlayers >= 2)
                    {
                        _AddToSpitList(iTiming * (1 + i * 3), SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.GreenSlime));
                    }
                    if (CAS.NumberOfPlayers >= 3)
                    {
                        _AddToSpitList(iTiming * (1 + i * 3), SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.RedSlime));
                    }
                    if (CAS.NumberOfPlayers >= 3)
                    {
                        _AddToSpitList(iTiming * (1 + i * 3), SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.BlueSlime));
                    }
                }
                _AddToSpitList(iTiming * 3, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Guardian));
                _AddToSpitList(iTiming * 7, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Boar, bMakeElite: CAS.DifficultySetting > 1));
                if (CAS.NumberOfPlayers >= 2)
                {
                    _AddToSpitList(iTiming * 5, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Guardian));
                }
                if (CAS.NumberOfPlayers >= 3)
                {
                    _AddToSpitList(iTiming * 5, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Boar));
                }
                if (CAS.NumberOfPlayers >= 4)
                {
                    _AddToSpitList(iTiming * 5, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Guardian));
                }
            }
            else if (iMajorSpitsPerformed == 2)
            {
                int iTiming = 6;

                if (CAS.GameMode != StateMaster.GameModes.RogueLike)
                {
                    for (int i = 0; i < CAS.NumberOfPlayers; i++)
                    {
                        // One health crystal per player, at frames 5, 26, 47 and 68.
                        _AddToSpitList(5 + 3 * i * 7, SpitOutThing.PrepareDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.HealthCrystal));
                    }
                }

                for (int i = 0; i < 5; i++)
                {
                    // Five cyber jars every 9 frames, and five objects of the consecutive type
                    // values 75 to 79 every 21 frames, both from frame 0.
                    _AddToSpitList(3 * i * 3, SpitOutThing.PrepareDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.CyberJar));
                }
                for (int i = 0; i < 5; i++)
                {
                    _AddToSpitList(7 * i * 3, SpitOutThing.PrepareDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)(75 + i)));
                }

                // Wave 2 enemies land at 6k + 2: a puzzle block at 8, a guardian at 20, red slimes
                // at 26 and 32, a worm at 38, a pyro pumpkin at 44 and a pumpkin at 50.
                _AddToSpitList(iTiming + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.LivingPuzzleBlock));
                _AddToSpitList(iTiming * 3 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Guardian));
                _AddToSpitList(iTiming * 4 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.RedSlime));
                _AddToSpitList(iTiming * 5 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.RedSlime));
                // The worm and pyro pumpkin come only on difficulty 0 or lower, or with two or
                // more players.
                if (CAS.DifficultySetting <= 0 || CAS.NumberOfPlayers >= 2)
                {
                    _AddToSpitList(iTiming * 6 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                    _AddToSpitList(iTiming * 7 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin));
                }
                if (CAS.NumberOfPlayers >= 3)
                {
                    _AddToSpitList(iTiming * 4 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.RedSlime));
                    _AddToSpitList(iTiming * 3 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Guardian));
                    _AddToSpitList(iTiming * 8 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Pumpkin));
                }
                if (CAS.NumberOfPlayers >= 4)
                {
                    _AddToSpitList(iTiming * 4 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin));
                    _AddToSpitList(iTiming * 3 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin));
                }
                _AddToSpitList(iTiming * 8 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Pumpkin));
            }
            else if (iMajorSpitsPerformed == 3)
            {
                int iTiming = 6;
                if (CAS.GameMode != StateMaster.GameModes.RogueLike && CAS.DifficultySetting < 3)
                {
                    for (int i = 0; i < CAS.NumberOfPlayers; i++)
                    {
                        _AddToSpitList(5 + 3 * i * 7, SpitOutThing.PrepareDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.HealthCrystal));
                    }
                }
                // Wave 3 ends in a papa slime. On difficulty 1 or lower, 12 plus 3 per player
                // green slimes arrive every 3 frames (for two players, 18 slimes at 0 to 51), then
                // a PapaSlime at 44. Above difficulty 1, 1 plus 2 per player red slimes arrive,
                // then a RedPapaSlime at 12.
                if (CAS.DifficultySetting <= 1)
                {
                    for (int i = 0; i < 12 + CAS.NumberOfPlayers * 3; i++)
                    {
                        _AddToSpitList(i * 3, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.GreenSlime));
                    }
                    _AddToSpitList(iTiming * 7 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.PapaSlime));
                }
                else if (CAS.DifficultySetting > 1)
                {
                    for (int i = 0; i < 1 + CAS.NumberOfPlayers * 2; i++)
                    {
                        _AddToSpitList(i * 3, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.RedSlime));
                    }
                    _AddToSpitList(iTiming * 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.RedPapaSlime));
                }
            }
            else if (iMajorSpitsPerformed == 4)
            {
                int iTiming = 6;

                // Wave 4 reuses wave 1's prop timings with winter bushes and whole barrels and
                // crates, plus slimes at 0, 12, 18, 30, 36 and 48.
                for (int i = 0; i < 3; i++)
                {
                    _AddToSpitList(iTiming * (i * 3), SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.GreenSlime));
                    _AddToSpitList(iTiming * (2 + i * 3), SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.BlueSlime));
                }

                if (CAS.GameMode != StateMaster.GameModes.RogueLike)
                {
                    for (int i = 0; i < CAS.NumberOfPlayers; i++)
                    {
                        _AddToSpitList(5 + 3 * i * 7, SpitOutThing.PrepareDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.HealthCrystal));
                    }
                }

                for (int i = 0; i < 10; i++)
                {
                    _AddToSpitList(3 * i * 3, SpitOutThing.PrepareDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Bush_Winter));
                }

                for (int i = 0; i < 3; i++)
                {
                    _AddToSpitList(20 + 3 * i * 3, SpitOutThing.PrepareDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMingWhole));
                }

                for (int i = 0; i < 3; i++)
                {
                    _AddToSpitList(10 + 3 * i * 3, SpitOutThing.PrepareDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMingWhole));
                }

                _AddToSpitList(iTiming * 3 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Guardian));
                // Wave 4 enemies land at 6k + 2: a guardian at 20, an echo at 26, a scoundrel at
                // 32, moss at 38 and three poison flowers at 44, with more for each extra player.
                _AddToSpitList(iTiming * 4 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.TimeTemple_Echo));

                _AddToSpitList(iTiming * 5 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel));
                _AddToSpitList(iTiming * 6 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                _AddToSpitList(iTiming * 7 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower));
                _AddToSpitList(iTiming * 7 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower));
                _AddToSpitList(iTiming * 7 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower));
                if (CAS.NumberOfPlayers >= 2)
                {
                    _AddToSpitList(iTiming * 7 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower));
                    _AddToSpitList(iTiming * 6 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                    _AddToSpitList(iTiming * 3 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Guardian));
                }
                if (CAS.NumberOfPlayers >= 3)
                {
                    _AddToSpitList(iTiming * 7 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.TimeTemple_Echo));
                    _AddToSpitList(iTiming * 6 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                    _AddToSpitList(iTiming * 3 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower));
                }
                if (CAS.NumberOfPlayers >= 4)
                {
                    _AddToSpitList(iTiming * 6 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                    _AddToSpitList(iTiming * 3 + 2, SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Guardian));
                }
            }
            else if (iMajorSpitsPerformed == 5)
            {
                // Final wave: burning gas clouds are set to end 120 frames from now, the hint is
                // replaced, and the ID blocks are reserved.
                bHasEnteredFinalSpit = true;
                foreach (ISpellInstance xIns in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (xIns.enType == SpellCodex.SpellTypes._EnemySkill_GasCloud_Burn)
                    {
                        (xIns as _EnemySpells_GasCloud).iDestroyAt = (xIns as _EnemySpells_GasCloud).iExistTimer + 120;
                    }
                }

                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBMimic_LastStand");

                // iTiming 30 and iHalfTiming 40 set the round counts below; together with the
                // other two values they also size the reserved ID blocks.
                int iTiming = 30;
                int iHalfTiming = 40;
                int iWholeTiming = 40;
                int iNoticeTiming = 200;

                int iSpawnModifiers = 6;

                // Reserves 320 dynamic IDs and 320 spell IDs for the final waves, plus 240 poison
                // spell IDs, then tells clients where the blocks start. Wave 5 uses 210 of the
                // dynamic IDs and 40 spell IDs; wave 6 uses a further 181 spell IDs.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    iFinaleSpellIDStart = ISpellInstance.iIDPool;
                    iFinaleDynamicIDStart = DynamicEnvironment.iIDPool;
                    DynamicEnvironment.iIDPool += (ushort)
                        (iTiming * 2 + iTiming * 2 + iWholeTiming * 2 + iHalfTiming + iHalfTiming * 2);
                    ISpellInstance.iIDPool += (ushort)
                        (iHalfTiming + iNoticeTiming + iWholeTiming * 2);
                    iPoisonSpellID = ISpellInstance.iIDPool;
                    ISpellInstance.iIDPool += (ushort)(iWholeTiming * 2 * 3);
                    SendClientInstruction(3, iFinaleSpellIDStart, iFinaleDynamicIDStart, iPoisonSpellID);
                }

                // randLocal is the shared randFinalSpawn, not a copy, so its position carries over
                // into wave 6 and the death spew.
                System.Random randLocal = randFinalSpawn;
                ushort iSeed = 0;
                int iInspiral = 0;

                // 30 rounds, 6 frames apart from 6 to 180, each with one slow slime and one bomb.
                // The extra increment after each slime skips one dynamic ID.
                for (int i = 0; i < iTiming; i++)
                {
                    iInspiral++;
                    _AddToSpitList(iInspiral * iSpawnModifiers, SpitOutThing.PrepareSlowSlime(iFinaleDynamicIDStart++, (iSeed = (ushort)(randLocal.Next(20000)))));
                    iFinaleDynamicIDStart++;
                    _AddToSpitList(iInspiral * iSpawnModifiers, SpitOutThing.PrepareBomb(iFinaleDynamicIDStart++, (iSeed = (ushort)(randLocal.Next(20000)))));
                }

                // 40 more rounds at frames 186 to 420, each with two slow slimes, one rocket and
                // one skipped dynamic ID.
                for (int i = 0; i < iHalfTiming; i++)
                {
                    iInspiral++;
                    _AddToSpitList(iInspiral * iSpawnModifiers, SpitOutThing.PrepareSlowSlime(iFinaleDynamicIDStart++, (iSeed = (ushort)(randLocal.Next(20000)))));
                    _AddToSpitList(iInspiral * iSpawnModifiers, SpitOutThing.PrepareGundamRocket(iFinaleSpellIDStart++, (iSeed = (ushort)(randLocal.Next(20000)))));
                    _AddToSpitList(iInspiral * iSpawnModifiers, SpitOutThing.PrepareSlowSlime(iFinaleDynamicIDStart++, (iSeed = (ushort)(randLocal.Next(20000)))));
                    iFinaleDynamicIDStart++;
                }
            }
            else if (iMajorSpitsPerformed == 6)
            {
                // On clients this wave is started by instruction 4, and each machine then builds
                // it from the values wave 5 left behind.
                int iTiming = 20;
                int iInflation = 5;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    SendClientInstruction(4);
                }

                // Any slow slime whose counter is more than 180 below iDeath is moved up to iDeath
                // - 180.
                foreach (DynamicEnvironment xDyn in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (xDyn is SlowSlime)
                    {
                        SlowSlime xSlowSlime = xDyn as SlowSlime;
                        if (xSlowSlime.iCounter < xSlowSlime.iDeath - 180)
                        {
                            xSlowSlime.iCounter = xSlowSlime.iDeath - 180;
                        }
                    }
                }

                System.Random randLocal = randFinalSpawn;
                ushort iHelper = 0;
                int iInspiral = 0;
                SpitOutThing xFireBomb;

                // 20 rounds of two rockets at frames 5k and 5k + 2, from 5 and 7 up to 100 and
                // 102.
                for (int i = 0; i < iTiming; i++)
                {
                    iInspiral++;
                    if (CAS.DifficultySetting > 1)
                    {
                        _AddToSpitList(iInspiral * iInflation, SpitOutThing.PrepareGundamRocket(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000)))));
                        _AddToSpitList(iInspiral * iInflation + iInflation / 2, SpitOutThing.PrepareGundamRocket(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000)))));
                    }
                    else
                    {
                        _AddToSpitList(iInspiral * iInflation, SpitOutThing.PrepareGundamRocket(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000)))));
                        _AddToSpitList(iInspiral * iInflation + iInflation / 2, SpitOutThing.PrepareGundamRocket(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000)))));
                    }
                }

                // Jumps the clock to 120 / 5 = 24, so the fire bombs start at frame 125 after a
                // gap.
                iInspiral = 120 / iInflation;

                // Each fire bomb lands on a fixed point plus this offset, with a small random
                // jitter, instead of a spot rolled inside recHomeRectangle.
                Vector2 v2BaseOffset = new Vector2(0, 10000);

                // Seven loops each lay a left column and a mirrored right column of seven bombs,
                // moving inward from x 75 and 565 to x 225 and 415. Each row's pair shares a
                // frame, rows are 5 frames apart, and the seven loops cover frames 125 to 365.
                for (int i = 0; i < 7; i++)
                {
                    iInspiral++;
                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(75 + randLocal.Next(20), 130 + (30 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);

                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(565 - randLocal.Next(20), 131 + (30 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);
                }
                for (int i = 0; i < 7; i++)
                {
                    iInspiral++;
                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(100 + randLocal.Next(20), 130 + (30 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);

                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(540 - randLocal.Next(20), 131 + (30 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);
                }

                for (int i = 0; i < 7; i++)
                {
                    iInspiral++;
                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(125 + randLocal.Next(20), 146 + (28 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);

                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(515 - randLocal.Next(20), 146 + (28 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);
                }
                for (int i = 0; i < 7; i++)
                {
                    iInspiral++;
                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(150 + randLocal.Next(20), 147 + (28 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);

                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(490 - randLocal.Next(20), 147 + (28 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);
                }

                for (int i = 0; i < 7; i++)
                {
                    iInspiral++;
                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(175 + randLocal.Next(20), 147 + (28 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);

                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(465 - randLocal.Next(20), 147 + (28 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);
                }

                for (int i = 0; i < 7; i++)
                {
                    iInspiral++;
                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(200 + randLocal.Next(20), 147 + (28 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);

                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(430 - randLocal.Next(20), 147 + (28 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);
                }

                for (int i = 0; i < 7; i++)
                {
                    iInspiral++;
                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(225 + randLocal.Next(20), 147 + (28 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);

                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(415 - randLocal.Next(20), 147 + (28 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);
                }

                // Seven single bombs at fixed points, one every 5 frames from 365 to 395.
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(245, 146) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(260, 167) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(290, 169) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(320, 172) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(354, 169) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(386, 160) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(397, 141) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;

                // Two more mirrored column pairs with rows 20 apart, at frames 405 to 435 and 440
                // to 470.
                for (int i = 0; i < 7; i++)
                {
                    iInspiral++;
                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(245 + randLocal.Next(20), 189 + (20 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);

                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(385 - randLocal.Next(20), 189 + (20 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);
                }

                for (int i = 0; i < 7; i++)
                {
                    iInspiral++;
                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(265 + randLocal.Next(20), 189 + (20 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);

                    xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                    xFireBomb.v2PlacementOverride = new Vector2(365 - randLocal.Next(20), 189 + (20 * i) + randLocal.Next(4)) + v2BaseOffset;
                    _AddToSpitList(iInspiral * iInflation, xFireBomb);
                }
                // Eight more fixed points at frames 470 to 505; the first shares frame 470 with
                // the last row above.
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(342, 202) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(315, 204) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(286, 312) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(356, 307) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(321, 310) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;

                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(300, 292) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;
                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(335, 287) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;

                xFireBomb = SpitOutThing.PrepareFireBomb(iFinaleSpellIDStart++, (iHelper = (ushort)(randLocal.Next(20000))));
                xFireBomb.v2PlacementOverride = new Vector2(288, 213) + v2BaseOffset;
                _AddToSpitList(iInspiral * iInflation, xFireBomb);
                iInspiral++;

                // The chicken comes 180 frames after the next step: iInspiral ends at 102, so it
                // is launched at frame 690 with the fixed enemy ID 59999.
                iSpawnChickenAt = iInspiral * iInflation + 180;
                _AddToSpitList(
                       iSpawnChickenAt,
                       SpitOutThing.PrepareEnemy(EnemyCodex.EnemyTypes.Chicken, 59999, (iHelper = (ushort)(randLocal.Next(20000)))));
            }
        }

        /// <summary>
        /// Appends to the list for a frame and creates that list on first use. Several things can
        /// share a frame; they launch together in insertion order.
        /// </summary>
        public void _AddToSpitList(int iTiming, SpitOutThing xThing)
        {
            if (!dilxNextPlatinumShower.ContainsKey(iTiming))
            {
                dilxNextPlatinumShower[iTiming] = new List<SpitOutThing>();
            }
            dilxNextPlatinumShower[iTiming].Add(xThing);
        }

        /// <summary>
        /// Clients receive a wave message late by about CAS.ClientDelayInFrames. While
        /// iClientDelayToCover is above zero, every client frame runs one extra animation and
        /// behaviour step so the client catches up with the server. The bInCatchUpUpdate flag stops the nested
        /// OnUpdate from starting another catch-up step of its own.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }

        /// <summary>
        /// Counts minor spits since the last slime spit, including that slime spit. It is read on
        /// difficulty above 1 to hold back slime picks.
        /// </summary>
        public int iSpitsSinceSlime;

        /// <summary>
        /// One behaviour step. The sleeping idle effect runs even while the boss is inactive, and
        /// after it an inactive boss does nothing. Active updates first set defence from the living
        /// minions and then run the branch for the current state; a state change inside one branch
        /// can let a later branch run in the same update.
        /// </summary>
        public override void OnUpdate()
        {
            if (enCurrentAction == Action.Sleeping)
            {
                iCounter++;
                // Every 45 updates, an effect appears at a random offset from x -31 to 36 and y
                // -76 to -68 relative to the boss.
                if (iCounter % 45 == 0)
                {
                    float fOffsetRandY = -31 + CAS.RandomInVisual.Next(68);
                    float fRandHeight = -76 + CAS.RandomInVisual.Next(9);
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(
                            xOwner.xTransform.v2Pos + new Vector2(fOffsetRandY, fRandHeight),
                            SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_BranDiZ));
                    xEffect.xRenderComponent.fVirtualHeight = 200;
                }
            }

            if (!bActive)
            {
                return;
            }

            iCounter++;
            // A "Wait" sub-action blocks the rest of the update while iCounter is negative and
            // clears itself on the first update where the counter reaches 0.
            if (sSubAction == "Wait")
            {
                if (iCounter >= 0)
                    sSubAction = "";
                else
                    return;
            }
            // Counts the other enemies still alive; the boss's defence and the slime cleanup
            // depend on this count.
            int iTotalAlive = 0;
            foreach (Enemy xActiveE in Program.game.xEntityMaster.lxActiveEnemies)
            {
                if (xActiveE.bDefeated == false && xActiveE != xOwner)
                {
                    iTotalAlive++;
                }
            }

            // Defence is 12 per living minion plus 50 when any are alive: three minions give 86.
            // With none alive it is 0, and fDamageResistance is 1.25 instead of 1.
            xOwner.xBaseStats.iBaseDEF = iTotalAlive * 12 + (iTotalAlive > 0 ? 50 : 0);
            if (iTotalAlive == 0)
                xOwner.xBaseStats.fDamageResistance = 1.25f;
            else
                xOwner.xBaseStats.fDamageResistance = 1;

            // With the field clear, the minor-spit wait shrinks back to 180 frames. Any slow slime
            // whose counter is more than 220 below iDeath is moved up to iDeath - 220.
            if (iTotalAlive <= 0)
            {
                iMinorSpitsPerformedThisCycle = 0;

                foreach (DynamicEnvironment xDyn in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (xDyn is SlowSlime)
                    {
                        SlowSlime xSlowSlime = xDyn as SlowSlime;
                        if (xSlowSlime.iCounter < xSlowSlime.iDeath - 220)
                        {
                            xSlowSlime.iCounter = xSlowSlime.iDeath - 220;
                        }
                    }
                }
            }

            // Decisions are made only while animation 0 plays and only off the client. Clients
            // learn the outcome through message types 2 and 3 or through instructions.
            if (enCurrentAction == Action.Chillin)
            {
                if (xOwner.xRenderComponent.iActiveAnimation == 0)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // The HP stage comes from four quarters: 75 percent or more gives 1, 50 to
                        // 75 gives 2, 25 to 50 gives 3, and anything lower gives 4. At 60 percent
                        // with one wave done, stage 2 beats 1 and wave 2 starts. At full HP stage
                        // 1 beats 0, so the first wave starts as soon as the boss first chills.
                        int iStagesCount = 4;
                        int iStageAtM = 1;
                        float fTick = 1.0f / iStagesCount;
                        for (int i = 0; i < iStagesCount; i++)
                        {
                            if (xOwner.xBaseStats.HPAsPercentage >= 1 - (i + 1) * fTick)
                            {
                                iStageAtM = i + 1;
                                break;
                            }
                        }

                        // At zero HP the stage is forced past the count. If four or fewer waves
                        // are done, iMajorSpitsPerformed becomes 4 and the next build is wave 5;
                        // otherwise it becomes 5 and the next build is wave 6.
                        if (xOwner.xBaseStats.iHP <= 0)
                        {
                            if (iMajorSpitsPerformed <= 4)
                            {
                                iStageAtM = iStagesCount + 1;
                                iMajorSpitsPerformed = iStageAtM - 1;
                            }
                            else
                            {
                                iMajorSpitsPerformed = 5;
                                iStageAtM = 6;
                            }
                        }

                        // Only one wave is built per check, and Chillin compares again after it,
                        // so no stage is skipped.
                        if (iStageAtM > iMajorSpitsPerformed)
                        {
                            FillSpitList_Major();
                            enCurrentAction = Action.PlatinumShower_Prepare;
                            xOwner.xRenderComponent.SwitchAnimation(20);
                            iCounter = 0;
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            {
                                // Waves 5 and 6 are not sent as lists, because FillSpitList_Major
                                // has already sent instruction 3 or 4 for them.
                                if (iMajorSpitsPerformed < 5)
                                {
                                    OutMessage msgSendIt = CreateMessage();
                                    msgSendIt.Write((byte)2);
                                    // Counts and keys are narrowed to byte and ushort to match
                                    // what OnAdvancedNetworkMessage reads.
                                    msgSendIt.Write((byte)dilxNextPlatinumShower.Count);
                                    foreach (KeyValuePair<int, List<SpitOutThing>> pair in dilxNextPlatinumShower)
                                    {
                                        msgSendIt.Write((ushort)pair.Key);
                                        msgSendIt.Write((byte)pair.Value.Count);
                                        for (int i = 0; i < pair.Value.Count; i++)
                                        {
                                            pair.Value[i].Write(msgSendIt);
                                        }
                                    }
                                    SendMessage(msgSendIt);
                                }
                            }
                        }
                        else if (iCounter >= 60 * 3 + iMinorSpitsPerformedThisCycle * 20)
                        {
                            // The minor wait is 180 frames plus 20 per minor spit in this cycle,
                            // so the third spit of a cycle waits 220. After a major wave iCounter
                            // starts at -120, which adds 120 frames before the first minor spit.
                            FillSpitList_Minor();
                            enCurrentAction = Action.SmallSpit_Prepare;
                            xOwner.xRenderComponent.SwitchAnimation(10);
                            iCounter = 0;
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            {
                                OutMessage msgSendIt = CreateMessage();
                                msgSendIt.Write((byte)3);
                                msgSendIt.Write((byte)lxNextSpit.Count);
                                for (int i = 0; i < lxNextSpit.Count; i++)
                                {
                                    lxNextSpit[i].Write(msgSendIt);
                                }
                                SendMessage(msgSendIt);
                            }
                        }
                    }
                }
            }
            // Wake-up timeline in updates after waking. At 30 the music fades and, on the server,
            // the "bossphase" connect guard is added. At 68 the boss enters battle; at 76 damage
            // starts to count, the defeat flag and freeze immunity are cleared, and story mode
            // shows the boss name; at 120 Chillin takes over.
            if (enCurrentAction == Action.WakeUp)
            {
                if (iCounter == 30)
                {
                    Program.game.xSoundSystem.iMixTrackFadeDirection = -1;
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("bossphase");
                    }
                }
                if (iCounter == 68)
                {
                    (xOwner as Boss).EnterBattle();
                }
                else if (iCounter == 76)
                {
                    if (CAS.GameMode == StateMaster.GameModes.Story)
                        Program.GetTheGame().xRenderMaster.xBossPresentation =
                            new BossNameAppears(EnemyCodex.EnemyTypes.TimeTemple_MimicStage3, false);
                    xOwner.xBaseStats.bDamageIneffective = false;
                    xOwner.bDefeated = false;
                    Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();

                    xOwner.xBaseStats.bFreezeImmunity = false;
                }
                else if (iCounter == 120)
                {
                    enCurrentAction = Action.Chillin;
                }
            }
            // At 40 and 80 the prepare animations advance. At 80 the state becomes spitting with
            // iCounter -1, so the first spitting update makes it 0 and frame-0 entries launch
            // first.
            if (enCurrentAction == Action.PlatinumShower_Prepare)
            {
                if (iCounter == 40)
                {
                    xOwner.xRenderComponent.SwitchAnimation(22);
                }
                if (iCounter == 80)
                {
                    xOwner.xRenderComponent.SwitchAnimation(24);
                    enCurrentAction = Action.PlatinumShower_Spitting;
                    iCounter = -1;
                    // Starts the loop only when none is playing, so consecutive waves cannot stack
                    // loops.
                    if (cueSpewLoop == null)
                        cueSpewLoop = Program.game.xSoundSystem.PlayCue(
                            "MimicBig_Spew_Loop",
                            xOwner.xTransform);
                }
            }
            else if (enCurrentAction == Action.PlatinumShower_Spitting)
            {
                // Until animation 25 plays, the counter is stepped back so it stays put; wave
                // frames count from the first update of that animation.
                if (xOwner.xRenderComponent.iActiveAnimation != 25)
                {
                    iCounter--;
                    return;
                }

                if (iCounter % 3 <= 2)
                {
                    Vector2 v2PlacementEffect = xOwner.xTransform.v2Pos - new Vector2(39, 44) +
                        new Vector2(CAS.RandomInVisual.Next(90), CAS.RandomInVisual.Next(13));
                    SortedAnimated.SortedAnimatedEffects enHighlightEffect =
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_SpewParticleABig;
                    if (CAS.RandomInVisual.Next(2) == 1)
                        enHighlightEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_SpewParticleASmall;
                    int iParticleSpeed = 16 * (1 + CAS.RandomInVisual.Next(2));
                    _Effect_MovingAnimated xNewCircleEffect = Program.game._EffectMaster_AddEffect(
                        new SoG._Effect_MovingAnimated(
                            v2PlacementEffect,
                            enHighlightEffect,
                            Utility.Normalize(v2PlacementEffect - xOwner.xTransform.v2Pos) * (1f + 2f * (float)CAS.RandomInVisual.NextDouble()),
                            iParticleSpeed,
                            0, 0.96f, RenderMaster.SubRenderLayer.Unregistered));

                    xNewCircleEffect.xRenderComponent.fVirtualHeight = 300f;
                }

                if (dilxNextPlatinumShower.ContainsKey(iCounter))
                {
                    // The boss is queued for recall, and Recall then instantiates lxRecallSpit. If
                    // two keys come due before a recall runs, the later list is appended to a
                    // copy of the earlier one and the boss is queued only once.
                    if (Program.game.xEntityMaster.lxToRecall.Contains(xOwner))
                    {
                        lxRecallSpit = new List<SpitOutThing>(lxRecallSpit);
                        lxRecallSpit.AddRange(dilxNextPlatinumShower[iCounter]);
                    }
                    else
                    {
                        Program.game.xEntityMaster.lxToRecall.Add(xOwner);
                        lxRecallSpit = dilxNextPlatinumShower[iCounter];
                    }
                    // Removing each key as it fires is what ends the wave: once the last key is
                    // gone, the check below sees an empty dictionary.
                    dilxNextPlatinumShower.Remove(iCounter);
                }
                // Wave end. Before the final waves the boss returns to Chillin at -120. After wave
                // 5 it returns at 0, and with HP at zero Chillin then builds wave 6; after wave 6
                // it moves to TrueDeath.
                if (dilxNextPlatinumShower.Count == 0)
                {
                    if (cueSpewLoop != null)
                    {
                        cueSpewLoop.Stop();
                        cueSpewLoop = null;
                    }

                    if (bHasEnteredFinalSpit)
                    {
                        if (iMajorSpitsPerformed == 5)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(26);
                            enCurrentAction = Action.Chillin;
                            iCounter = 0;
                        }
                        else if (iMajorSpitsPerformed == 6)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(26);
                            enCurrentAction = Action.TrueDeath;
                            iCounter = 0;
                        }
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(26);
                        enCurrentAction = Action.Chillin;
                        iCounter = -120;
                    }
                }
            }

            // Final-phase effects, checked on every active update once wave 5 has been built, in
            // any state.
            if (bHasEnteredFinalSpit)
            {
                if (iMajorSpitsPerformed == 6 && enCurrentAction != Action.TrueDeath)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // During wave 6, from frame 60 and every 30 frames after, the server kills
                        // one remaining minion with 99999 damage and a green explosion.
                        if (iCounter >= 60 && iCounter % 30 == 0)
                        {
                            // Works on a copy so entries can be removed without touching the
                            // entity master's list; i-- keeps the index correct after each
                            // removal.
                            List<Enemy> lxEnemies = Program.game.xEntityMaster.lxActiveEnemies.ToList();
                            for (int i = 0; i < lxEnemies.Count; i++)
                            {
                                if (lxEnemies[i].bDefeated || lxEnemies[i] == xOwner)
                                    lxEnemies.RemoveAt(i--);
                            }

                            if (lxEnemies.Count > 0)
                            {
                                Enemy xKilledEnemy = lxEnemies[0];
                                // Walks to the first enemy without bUltimateGuard, stopping at the
                                // last entry if every one has it.
                                int iForwards = -1;
                                do
                                {
                                    iForwards++;
                                    xKilledEnemy = lxEnemies[iForwards];
                                }
                                while (xKilledEnemy.xBaseStats.bUltimateGuard && iForwards < lxEnemies.Count - 1);
                                if (iForwards < lxEnemies.Count)
                                {
                                    Program.game._Enemy_TakeArbitraryDamage(lxEnemies[iForwards], 99999, 0, new AttackPhase(xOwner));
                                    Program.game._EffectMaster_AddEffect(new SortedAnimated(lxEnemies[iForwards].xTransform.v2Pos,
                                        SortedAnimated.SortedAnimatedEffects.ExplosionGreen, RenderMaster.SubRenderLayer.AboveSorted));
                                }
                            }
                        }
                    }
                }

                // Plays an explosion cue every 5 frames while fewer than 20 wave keys remain, some
                // are still left, and the clock is more than 30 frames before iSpawnChickenAt.
                if (iMajorSpitsPerformed >= 6)
                {
                    if (dilxNextPlatinumShower.Count < 20 && iCounter < iSpawnChickenAt - 30)
                    {
                        if (dilxNextPlatinumShower.Count > 0 && iCounter % 5 == 0)
                        {
                            Program.game.xSoundSystem.PlayCue("Explode2a", xOwner.xTransform);
                        }
                    }
                }

                // 60 frames before the chicken, dbyxBagmen[1] receives instruction 51.
                if (iCounter == iSpawnChickenAt - 60)
                {
                    Program.game.xEntityMaster.dbyxBagmen[1].OnInstruction(51);
                }

                // Adds green explosions over the body every 16 frames during wave 6, in a 90 by
                // 108 area above the boss.
                if (iMajorSpitsPerformed >= 6 && enCurrentAction != Action.TrueDeath)
                {
                    int iTiming = 1;

                    if (enCurrentAction == Action.TrueDeath)
                        iTiming = 8;
                    else
                        iTiming = 16;

                    if (iCounter % iTiming == 0)
                    {
                        Vector2 v2PlacementEffect = xOwner.xTransform.v2Pos + new Vector2(-45, -108) +
                            new Vector2(CAS.RandomInVisual.Next(90), CAS.RandomInVisual.Next(108));
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(v2PlacementEffect, SortedAnimated.SortedAnimatedEffects.ExplosionGreen, RenderMaster.SubRenderLayer.AboveSorted));
                    }
                }
            }

            // Death sequence on a fixed timeline, with each step an exact iCounter value built
            // from two base steps of 8 and 16. The common part puts the flickers at 80, 156 and
            // 184, the growth at 260 and 284, the beam at 296 and the first spew at 304. In story
            // mode the beams step at 344, 392 and 432, the second spew starts at 476, and the
            // crown appears at 696 and is released at 867.
            if (enCurrentAction == Action.TrueDeath)
            {
                int iGroanThing = 8;
                int iDragGoon = 16;
                int iFlicker1 = iGroanThing * 10;
                int iFlicker2 = iFlicker1 + (44 + iGroanThing * 4);
                int iFlicker3 = iFlicker2 + (4 + iGroanThing * 3);
                int iGrow = iFlicker3 + (4 + iGroanThing * 3) + 48;
                int iGrowFinish = iGrow + 24;
                int iBeamAppear = iGrowFinish + 12;
                int iSpewStart = iBeamAppear + 8;

                int iBeam1Start = iSpewStart + iGroanThing * 5;
                int iBeam1Repeat = iBeam1Start + iDragGoon + iGroanThing * 4;
                int iBeam1End = iBeam1Repeat + iDragGoon + iGroanThing * 3;
                int iSpew2Start = iBeam1End + 44;
                int iBeam2Start = iSpew2Start + iGroanThing * 5;
                int iBeam2Repeat = iBeam2Start + iDragGoon + iGroanThing * 4;
                int iBeam2End = iBeam2Repeat + iDragGoon + iGroanThing * 3;
                int iSpew3Start = iBeam2End + 44;
                int iCrownAppear = iSpew3Start + 48;
                int iCrownRise = iCrownAppear + iGroanThing * 21;
                int iCrownRelease = iCrownRise + 3;

                // Roguelike and the arena refight shorten the beam and crown phases: beams at 312,
                // 336 and 360, second spew at 404, crown at 552 and release at 635.
                if (CAS.GameMode == StateMaster.GameModes.RogueLike || CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    iBeam1Start = iSpewStart + iGroanThing;
                    iBeam1Repeat = iBeam1Start + iDragGoon + iGroanThing;
                    iBeam1End = iBeam1Repeat + iDragGoon + iGroanThing;
                    iSpew2Start = iBeam1End + 44;
                    iBeam2Start = iSpew2Start + iGroanThing;
                    iBeam2Repeat = iBeam2Start + iDragGoon + iGroanThing;
                    iBeam2End = iBeam2Repeat + iDragGoon + iGroanThing;
                    iSpew3Start = iBeam2End + 44;
                    iCrownAppear = iSpew3Start + 48;
                    iCrownRise = iCrownAppear + iGroanThing * 10;
                    iCrownRelease = iCrownRise + 3;
                }

                // From here on the boss updates during cutscenes, so the timeline keeps running
                // after the defeat cutscene loads.
                if (iCounter == iFlicker1)
                {
                    xOwner.bUpdateInCutscene = true;
                    xOwner.xRenderComponent.SwitchAnimation(220);
                }
                if (iCounter == iFlicker1 + 8)
                    cueDeath = Program.game.xSoundSystem.PlayCue("MimicBig_DeathSequence", xOwner.xTransform.v2Pos);
                if (iCounter == iFlicker2)
                {
                    xOwner.xRenderComponent.SwitchAnimation(222);
                }
                if (iCounter == iFlicker3)
                {
                    xOwner.xRenderComponent.SwitchAnimation(224);
                }
                if (iCounter == iGrow)
                {
                    xOwner.xRenderComponent.SwitchAnimation(226);
                }
                if (iCounter == iGrowFinish)
                {
                    xOwner.xRenderComponent.SwitchAnimation(227);
                }
                // When the beam appears, its effect is added above the boss with its tick count
                // set back one and the music stops. Unless the game-over screen is up, players
                // lose their Combat collider group and any _MiscSource_MimicBeam status entry.
                if (iCounter == iBeamAppear)
                {
                    xDeathBeam = Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(
                            xOwner.xTransform.v2Pos + new Vector2(0, -109),
                            SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_MimicDeathBeam,
                            RenderMaster.SubRenderLayer.AboveSorted));
                    xDeathBeam.xRenderComponent.AsAnimated().SwitchAnimation(200);
                    xDeathBeam.xRenderComponent.AsAnimated().fPassedTicks = -1;
                    xOwner.xRenderComponent.SwitchAnimation(200);
                    Program.game.xSoundSystem.StopSong(60);

                    if (SoG.Program.game.xStateMaster.enPlayingState != SoG.StateMaster.GameplayStates.GameOverScreen)
                    {
                        foreach (PlayerView xPlayer in SoG.Program.game.dixPlayers.Values)
                        {
                            xPlayer.xEntity.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                            xPlayer.xEntity.xBaseStats.deniStatusChangeDuration.Remove(
                                SoG.BaseStats.StatusEffectSource._MiscSource_MimicBeam);
                        }
                    }
                }

                // Server side of the beam: every other living enemy except chickens has
                // bUltimateGuard cleared and takes damage of one more than its HP. The outer loop
                // repeats until a pass damages nothing.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (iCounter == iBeamAppear)
                    {
                        List<Enemy> lxEnemies = Program.game.xEntityMaster.lxActiveEnemies.ToList();
                        for (int i = 0; i < lxEnemies.Count; i++)
                        {
                            if (lxEnemies[i].bDefeated || lxEnemies[i] == xOwner || lxEnemies[i].enType == EnemyCodex.EnemyTypes.Chicken)
                                lxEnemies.RemoveAt(i--);
                        }

                        while (lxEnemies.Count > 0)
                        {
                            int iDead = 0;
                            for (int i = 0; i < lxEnemies.Count; i++)
                            {
                                lxEnemies[i].xBaseStats.bUltimateGuard = false;
                                if (!lxEnemies[i].xBaseStats.bUltimateGuard)
                                {
                                    iDead++;
                                    Program.game._Enemy_TakeArbitraryDamage(lxEnemies[i], lxEnemies[i].xBaseStats.iHP + 1, 0, new AttackPhase(xOwner));
                                    Program.game._EffectMaster_AddEffect(new SortedAnimated(lxEnemies[i].xTransform.v2Pos,
                                        SortedAnimated.SortedAnimatedEffects.ExplosionGreen, RenderMaster.SubRenderLayer.AboveSorted));
                                    lxEnemies.RemoveAt(i--);
                                }
                            }
                            if (iDead == 0)
                                break;
                        }
                    }
                }

                // Beam animation steps play on the boss and the beam together, and the beam's tick
                // count is set back one each time.
                if (iCounter == iBeam1Start || iCounter == iBeam1Repeat)
                {
                    xOwner.xRenderComponent.SwitchAnimation(202);
                    xDeathBeam.xRenderComponent.AsAnimated().SwitchAnimation(202);
                    xDeathBeam.xRenderComponent.AsAnimated().fPassedTicks -= 1;
                }

                if (iCounter == iBeam1End)
                {
                    xOwner.xRenderComponent.SwitchAnimation(203);
                    xDeathBeam.xRenderComponent.AsAnimated().SwitchAnimation(203);
                    xDeathBeam.xRenderComponent.AsAnimated().fPassedTicks -= 1;
                }

                if (iCounter == iBeam2Start || iCounter == iBeam2Repeat)
                {
                    xOwner.xRenderComponent.SwitchAnimation(206);
                    xDeathBeam.xRenderComponent.AsAnimated().SwitchAnimation(206);
                    xDeathBeam.xRenderComponent.AsAnimated().fPassedTicks -= 1;
                }

                if (iCounter == iBeam2End)
                {
                    xOwner.xRenderComponent.SwitchAnimation(207);
                    xDeathBeam.xRenderComponent.AsAnimated().SwitchAnimation(207);
                    xDeathBeam.xRenderComponent.AsAnimated().fPassedTicks -= 1;
                }

                // Eight frames before the crown's release, boss and beam switch to their final
                // animation.
                if (iCounter == iCrownRelease - 8)
                {
                    xOwner.xRenderComponent.SwitchAnimation(211);
                    xDeathBeam.xRenderComponent.AsAnimated().SwitchAnimation(211);
                    xDeathBeam.xRenderComponent.AsAnimated().fPassedTicks -= 1;
                }

                // First spew, every other frame from iSpewStart up to iSpew2Start.
                if (iCounter >= iSpewStart && iCounter < iSpew2Start && iCounter % 2 == 0)
                {
                    // This check sits inside the every-other-frame branch, so it fires only
                    // because iBeam1End is even in both timelines (432 and 360). In story mode
                    // outside the arena it loads the defeat cutscene, and in both story cases the
                    // server drops the "bossphase" guard.
                    if (iCounter == iBeam1End && Program.game.xStateMaster.enPlayingState != StateMaster.GameplayStates.GameOverScreen)
                    {
                        if (CAS.GameMode == SoG.StateMaster.GameModes.Story)
                        {
                            if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                            {
                                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                                {
                                    Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("bossphase");
                                }
                            }
                            else
                            {
                                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_MimicDefeated);
                                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                                {
                                    Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("bossphase");
                                }
                            }
                        }
                    }

                    // Horizontal spread is 72, and the height offset is 22 reduced by 9, 14 or 17
                    // depending on the rendered frame. Frame 12 gives 5, so items appear 5 above
                    // the boss.
                    int iOffset3 = 72;
                    int iOffset2 = -1;
                    if (iOffset2 == -1)
                        iOffset2 = 0 + 22;
                    int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                    if (iFrame == 10)
                        iOffset2 -= 9;
                    else if (iFrame == 11)
                        iOffset2 -= 14;
                    else if (iFrame == 12)
                        iOffset2 -= 17;
                    else if (iFrame == 13)
                        iOffset2 -= 9;
                    else if (iFrame == 14)
                        iOffset2 -= 14;
                    else if (iFrame == 15)
                        iOffset2 -= 17;
                    else if (iFrame == 16)
                        iOffset2 -= 9;
                    else if (iFrame == 17)
                        iOffset2 -= 14;
                    else if (iFrame == 18)
                        iOffset2 -= 17;
                    else if (iFrame == 19)
                        iOffset2 -= 14;
                    else if (iFrame == 20)
                        iOffset2 -= 17;
                    else if (iFrame == 21)
                        iOffset2 -= 14;

                    // Over the last 4 frames before iBeam1End the spread shrinks toward 30, and it
                    // stays at 30 from then on. Three frames before the end the factor is 0.25,
                    // which gives 61; items also switch to the common list at that point.
                    int iAddOffset3 = 4;
                    if (iCounter > iBeam1End - iAddOffset3)
                    {
                        float fLerpNumber = (iCounter - (iBeam1End - iAddOffset3)) / (float)(iBeam1End - (iBeam1End - iAddOffset3));
                        iOffset3 = (int)MathHelper.Lerp(iOffset3, 30, Math.Min(fLerpNumber, 1.0f));
                    }

                    Program.game.xCamera.SetShake(30);

                    for (int i = 0; i < 1; i++)
                    {
                        // x is 2 - iOffset3/2 plus 0 to iOffset3 - 1, which is -34 to 37 for a
                        // spread of 72.
                        Vector2 v2TrueBornPos = xOwner.xTransform.v2Pos + new Vector2(2 + -iOffset3 / 2 + CAS.RandomInVisual.Next(iOffset3), -iOffset2);
                        // Item picks draw from randFinalSpawn, while positions use the visual
                        // generator.
                        ItemCodex.ItemTypes enItemTrueBorn = lenValuableSpewItems[randFinalSpawn.Next(lenValuableSpewItems.Count)];
                        if (iCounter > iBeam1End - iAddOffset3)
                        {
                            enItemTrueBorn = lenCommonSpewItems[randFinalSpawn.Next(lenCommonSpewItems.Count)];
                        }
                        NoticeImage xNewItemNotice = Program.game._EffectMaster_AddEffect(
                            new NoticeImage(v2TrueBornPos, enItemTrueBorn, NoticeImage.ItemNoticeType.Immediate));
                        xNewItemNotice.fMoveSpeed = -6.0f;
                        xNewItemNotice.iStopFrame = 100;
                        xNewItemNotice.iFinishFrame = 110;
                        xNewItemNotice.iFadeInFinishFrame = 2;
                        xNewItemNotice.xRenderComponent.fVirtualHeight = 1000;
                        xNewItemNotice.xRenderComponent.cColor = Color.Black * 0.85f;
                        xNewItemNotice.xRenderComponent.fAlpha = 0.85f;
                    }
                }
                else if (iCounter >= iSpew2Start && iCounter < iSpew3Start && iCounter % 3 == 0)
                {
                    // Second spew, every third frame: spread 30 and height 4, adjusted by the
                    // rendered frame. Frame 30 gives 4 - 11 = -7, so the y offset is +7.
                    int iOffset3 = 30;
                    int iOffset2 = -1;
                    if (iOffset2 == -1)
                        iOffset2 = 0 + 4;
                    int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                    if (iFrame == 28)
                        iOffset2 -= -2;
                    else if (iFrame == 29)
                        iOffset2 -= 5;
                    else if (iFrame == 30)
                        iOffset2 -= 11;
                    else if (iFrame == 31)
                        iOffset2 -= -2;
                    else if (iFrame == 32)
                        iOffset2 -= 5;
                    else if (iFrame == 33)
                        iOffset2 -= 11;
                    else if (iFrame == 34)
                        iOffset2 -= -2;
                    else if (iFrame == 35)
                        iOffset2 -= 5;
                    else if (iFrame == 36)
                        iOffset2 -= 11;
                    else if (iFrame == 37)
                        iOffset2 -= 5;
                    else if (iFrame == 38)
                        iOffset2 -= 11;
                    else if (iFrame == 39)
                        iOffset2 -= 5;

                    Program.game.xCamera.SetShake(20);

                    // In the last 4 frames before iBeam2End the spread narrows toward 2, and any
                    // spread under 30 switches items to the small list.
                    int iAddOffset3 = 4;
                    if (iCounter > iBeam2End - iAddOffset3)
                    {
                        float fLerpNumber = (iCounter - (iBeam2End - iAddOffset3)) / (float)(iBeam2End - (iBeam2End - iAddOffset3));
                        iOffset3 = (int)MathHelper.Lerp(iOffset3, 2, Math.Min(fLerpNumber, 1.0f));
                    }

                    for (int i = 0; i < 1; i++)
                    {
                        Vector2 v2TrueBornPos = xOwner.xTransform.v2Pos + new Vector2(2 + -iOffset3 / 2 + CAS.RandomInVisual.Next(iOffset3), -iOffset2);
                        ItemCodex.ItemTypes enItemTrueBorn = lenCommonSpewItems[randFinalSpawn.Next(lenCommonSpewItems.Count)];
                        if (iOffset3 < 30)
                        {
                            enItemTrueBorn = lenSmallSpewItems[randFinalSpawn.Next(lenSmallSpewItems.Count)];
                        }
                        NoticeImage xNewItemNotice = Program.game._EffectMaster_AddEffect(
                            new NoticeImage(v2TrueBornPos, enItemTrueBorn, NoticeImage.ItemNoticeType.Immediate));
                        xNewItemNotice.fMoveSpeed = -6.0f;
                        xNewItemNotice.iStopFrame = 100;
                        xNewItemNotice.iFinishFrame = 110;
                        xNewItemNotice.iFadeInFinishFrame = 2;
                        xNewItemNotice.xRenderComponent.fVirtualHeight = 1000;
                        xNewItemNotice.xRenderComponent.cColor = Color.Black * 0.85f;
                        xNewItemNotice.xRenderComponent.fAlpha = 0.85f;
                        // Notices from the second and third spew are kept in lxDeathBeamItems.
                        lxDeathBeamItems.Add(xNewItemNotice);
                    }
                }
                else if (iCounter >= iSpew3Start && iCounter < iCrownAppear && iCounter % 6 == 0)
                {
                    // Third spew, every sixth frame: one small item straight out at (2, 9) from
                    // the boss.
                    Program.game.xCamera.SetShake(15);

                    int iOffset2 = -1;
                    if (iOffset2 == -1)
                        iOffset2 = -9;

                    {
                        Vector2 v2TrueBornPos = xOwner.xTransform.v2Pos + new Vector2(2, -iOffset2);
                        ItemCodex.ItemTypes enItemTrueBorn = lenSmallSpewItems[randFinalSpawn.Next(lenSmallSpewItems.Count)];
                        NoticeImage xNewItemNotice = Program.game._EffectMaster_AddEffect(
                            new NoticeImage(v2TrueBornPos, enItemTrueBorn, NoticeImage.ItemNoticeType.Immediate));
                        xNewItemNotice.fMoveSpeed = -6.0f;
                        xNewItemNotice.iStopFrame = 100;
                        xNewItemNotice.iFinishFrame = 110;
                        xNewItemNotice.iFadeInFinishFrame = 2;
                        xNewItemNotice.xRenderComponent.fVirtualHeight = 1000;
                        xNewItemNotice.xRenderComponent.cColor = Color.Black * 0.85f;
                        lxDeathBeamItems.Add(xNewItemNotice);
                    }
                }
                else if (iCounter == iCrownAppear)
                {
                    // When the crown appears, the boss is raised to virtual height 500, the crown
                    // is registered in black 18 above the boss, and the overlay is registered at
                    // alpha 0.
                    xOwner.xRenderComponent.fVirtualHeight = 500;

                    Program.game.xRenderMaster.RegisterAboveSorted(rcCrown);
                    rcCrown.xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(1, -18);
                    rcCrown.cColor = Color.Black;

                    Program.game.xRenderMaster.RegisterSortedRenderComponent(rcOverlay);
                    rcOverlay.fAlpha = 0;
                    rcOverlay.xTransform = new TransformComponent(xOwner.xTransform.v2Pos);
                    rcOverlay.fVirtualHeight = 400;
                }
                else if (iCounter > iCrownAppear && iCounter < iCrownRise)
                {
                    // Each frame the crown moves by -6 times 0.88 to the power n, where n is the
                    // frames since it appeared: -5.28 after one frame and about -1.67 after ten,
                    // so it eases to a stop.
                    float fVanishRay = -6.0f;
                    for (int i = 0; i < iCounter - iCrownAppear; i++)
                        fVanishRay *= .88f;

                    rcCrown.xTransform.v2Pos.Y += fVanishRay;

                    if (iCounter > iCrownAppear)
                    {
                        int iBegin = iCrownAppear;
                        // fVanishMod runs from 0 to 1 over the rise and scales the jitter up to 2,
                        // the overlay alpha up to 0.8 and the black-to-white colour. Above 0.4 it
                        // also shakes the camera by 40 times (mod - 0.4), giving 20 at 0.9, until
                        // 4 frames before the rise ends.
                        float fVanishMod = (iCounter - iBegin) / (float)(iCrownRise - iBegin);
                        rcCrown.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * fVanishMod * 2;

                        if (iCounter < iCrownRise - 4)
                            if (fVanishMod > 0.4f)
                                Program.game.xCamera.SetShake((int)(40 * (fVanishMod - 0.4f)));

                        rcOverlay.fAlpha = fVanishMod * 0.8f;
                        rcCrown.cColor = Color.Lerp(Color.Black, Color.White, fVanishMod);
                    }
                }
                else if (iCounter >= iCrownRise && iCounter < iCrownRelease)
                {
                    // Each of the three release frames leaves a ghost image on the above-sorted
                    // layer, moves the crown 12 along y, and adds 4 glitter particles (i = 2, 5, 8
                    // and 11).
                    VFX_GenericGhostImage xNewGeneric = Program.game._EffectMaster_AddEffect(
                        new VFX_GenericGhostImage(rcCrown.xTransform.v2Pos, rcCrown, .07f, .7f, 0));
                    xNewGeneric.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(xNewGeneric.xRenderComponent);

                    rcCrown.v2OffsetRenderPos = Vector2.Zero;
                    rcCrown.xTransform.v2Pos.Y += 12;

                    int iElpased = iCounter - iCrownRise;
                    for (int i = 0; i < 12; i++)
                    {
                        if (i % 3 > 1)
                        {
                            _Effect_MovingAnimated xNewSilhouetteEffect =
                                Program.game._EffectMaster_AddEffect(
                                    new SoG._Effect_MovingAnimated(
                                        rcCrown.xTransform.v2Pos + new Vector2(-3 + CAS.RandomInVisual.Next(8), -i + 12),
                                        SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn,
                                        new Vector2(0, -1),
                                        50 + i + iElpased * 12,
                                        30,
                                        0.9f,
                                        RenderMaster.SubRenderLayer.AboveSorted));
                            xNewSilhouetteEffect.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(20);
                        }
                    }
                }
                else if (iCounter == iCrownRelease)
                {
                    // In roguelike the boss is marked not defeated at release and defeated again 8
                    // frames later.
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    {
                        xOwner.bDefeated = false;
                    }

                    VFX_GenericGhostImage xNewGeneric = Program.game._EffectMaster_AddEffect(
                        new VFX_GenericGhostImage(rcCrown.xTransform.v2Pos, rcCrown, .07f, .7f, 0));
                    xNewGeneric.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(xNewGeneric.xRenderComponent);

                    // The crown leaves the render lists, and ten orb particles burst from the
                    // boss: five at speed 2 and five at speed 1.
                    rcCrown.Unregister();

                    for (int i = 0; i < 5; i++)
                    {
                        Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(2, -8),
                            SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium,
                            Utility.RandomizeVector2Direction(randFinalSpawn) * 2.0f, 60, 0, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(2, -8),
                            SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium,
                            Utility.RandomizeVector2Direction(randFinalSpawn) * 1.0f, 60, 0, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                    }
                }
                else if (iCounter > iCrownRelease)
                {
                    // After release, dbyxBagmen[1] receives 41 with 40 at +4 frames, 42 on every
                    // later frame, and 46 at +8, which is also when roguelike and the arena mark
                    // the boss defeated.
                    if (iCounter == iCrownRelease + 4)
                    {
                        Program.game.xEntityMaster.dbyxBagmen[1].OnInstruction(41, 40);
                    }
                    else if (iCounter > iCrownRelease + 4)
                    {
                        Program.game.xEntityMaster.dbyxBagmen[1].OnInstruction(42);
                    }

                    if (iCounter == iCrownRelease + 8)
                    {
                        Program.game.xEntityMaster.dbyxBagmen[1].OnInstruction(46);
                        if (CAS.GameMode == StateMaster.GameModes.RogueLike || CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                        {
                            xOwner.bDefeated = true;
                        }
                    }

                    // The overlay fades from 0.8 over 20 frames. It reaches 0 at +20 and goes
                    // negative at +21, where it is unregistered and bActive is cleared, after
                    // which OnUpdate returns early.
                    rcOverlay.fAlpha = 0.8f * (1.0f - (iCounter - iCrownRelease) / 20.0f);
                    if (rcOverlay.fAlpha < 0)
                    {
                        rcOverlay.Unregister();
                        bActive = false;
                    }
                }
            }

            // After 60 updates the spit animation starts. Launching lxNextSpit is left to
            // OnAnimationCallback's value-0 event, which also returns the boss to Chillin.
            if (enCurrentAction == Action.SmallSpit_Prepare)
            {
                if (iCounter >= 60)
                {
                    enCurrentAction = Action.SmallSpit_Spit;
                    xOwner.xRenderComponent.SwitchAnimation(12);
                    iCounter = 0;
                }
            }
        }
    }
}
