/*
 * Runs the roguelike hub town between runs. It starts runs, spawns and syncs town pets and
 * hatching eggs, and switches the farm gate's colliders, day and night, and the catalyst-menu
 * darkness. A solo game switches to the first floor at once. In multiplayer the server sends the
 * run setup and, every 60 frames in Update, sends it again until every connected player has
 * answered. Network messages begin with a type byte: 0 is a run start with quest and treat/curse
 * slots, 1 a run start with a bishop challenge, 2 one pet, 3 a full pet snapshot and 4 pet
 * relocations; clients answer run starts with 0. Update counts frames in iCounter: frame 0 undoes
 * a returning run, replay or arena practice, and frame 60 handles achievements, the server egg
 * queue, trunk banter and trophy rewards.
 */
using System;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using Bagmen.Puzzles;
using System.Xml.Serialization;
using System.Xml.Linq;
using Quests;
using Steamworks;
using SoG;
using static SoG.SoundSystem;

namespace Bagmen
{
    /// <summary>
    /// Overrides OnAdd, Update, OnAdvancedNetworkMessage and OnInstruction from Bagman. The type
    /// bytes this class writes with CreateMessage match the cases that OnAdvancedNetworkMessage
    /// reads, so the same class both sends and receives them.
    /// </summary>
    public class ArcadiaBagman : Bagman
    {
        public enum SubInstruction : byte
        {
            PlacePetEgg = 0,
        }
        /// <summary>
        /// Frame counter, incremented as the last step of Update. The values 0 and 60 trigger
        /// one-shot work, and multiples of 40 and 60 trigger repeating work. Both run-start methods
        /// set it to 10, so the server's first handshake poll (at a multiple of 60) comes 50 frames
        /// after a run is requested.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Chooses which form of the start message Update sends again while waiting: type 1 with
        /// the active bishop challenge, or type 0 with quest and slots.
        /// </summary>
        private bool bStartRunWithBishopChallenge;
        /// <summary>
        /// Seeded in OnAdd from the session's first floor seed, or from 0 when there are none; the
        /// same seed gives the same sequence on every visit.
        /// </summary>
        public System.Random rand;
        /// <summary>
        /// Counts down by one per frame in Update, but only while no dialogue is open, so time
        /// spent talking does not use up the cooldown.
        /// </summary>
        public int iEnterHouseCooldown;
        /// <summary>
        /// 0 means idle and 1 means a multiplayer run start is waiting for replies. InitiateRun
        /// refuses to start again while it is nonzero. The server resets it to 0 once all players
        /// have replied.
        /// </summary>
        public int iStartRunState;
        public StaticEnvironment xStatue;
        public SortedAnimated xCatalystOne;
        public SortedAnimated xCatalystTwo;
        public SortedAnimated xCatalystThree;
        /// <summary>
        /// Aquarium entity created in OnAdd and filled once by FillAquarium; Update spawns bubbles
        /// in the rectangle below it.
        /// </summary>
        public Aquarium xBigAquarium;
        /// <summary>
        /// The four return flags are read by Update's frame-0 and frame-60 blocks. Any of run,
        /// replay or arena return triggers the player reset. Random trunk banter needs
        /// bReturnFromRun with the other three false.
        /// </summary>
        public bool bReturnFromReplay;
        public bool bReturnFromRun;
        public bool bInDojoPractice;
        public bool bReturnedViaEndRun;
        public bool bReturnedFromArenaThing;
        /// <summary>
        /// Handle to the looping night ambience; null means it is not playing. ChangeTimeOfDay
        /// starts it only when null and stops and nulls it on the switch to day, so no more than
        /// one copy plays.
        /// </summary>
        private CueWrapper cueNightTimeAmbience;
        /// <summary>
        /// 0 means inactive. Once set above 0, Update counts it up each frame. When it reaches
        /// 72000 it sends player action 44/2, clears the cinema menu's replay players and sending
        /// flag, and returns to 0.
        /// </summary>
        public int iCinemaWaitCounter;
        /// <summary>
        /// 0 means no banter. The frame-60 roll sets it to 1, and Update counts it up; the chosen
        /// NPC answers at iBanterWithFriendsTarget and the special follow-up comes at 420.
        /// </summary>
        private int iBanterWithFriendsCounter;
        /// <summary>
        /// Set when the candy NPC's first reply is chosen; it lets the trunk add a follow-up bubble
        /// at banter frame 420.
        /// </summary>
        private bool bSpecialCandyBanter;
        public SortedAnimated xClockTowerView;
        public SortedAnimated xClockTowerClock;
        public SortedAnimated xFarmGate;
        public long iInspectedEggID;
        /// <summary>
        /// Timeline for the first-spawn beam effect. 0 is off, and OnInstruction id 0 sets it to 1.
        /// Update advances it each frame, fires effects at fixed frames, and resets it to 0 at
        /// frame 146.
        /// </summary>
        public int iFirstPlayerSpawnEffect;
        /// <summary>
        /// Set by the server in OnAdd after spawning the town pets. The next Update sends one full
        /// type 3 pet snapshot and clears it, so clients get every pet in a single message.
        /// </summary>
        public bool bServerToSendPets;
        /// <summary>
        /// Fade state for the catalyst menu darkness. 1 to 40 fades in and holds at 40. -1 to -40
        /// fades out. 0 means the menu is closed and the render components are back in the world
        /// layer.
        /// </summary>
        public int iInCatalystMenu;
        /// <summary>
        /// Score and floor of the last finished run, recorded in Update's frame-0 block; the
        /// frame-60 banter roll compares them with the top high score and the highest floor.
        /// </summary>
        public int iLastRunScore;
        public int iLastRunFloor;
        /// <summary>
        /// Starts a run without a bishop challenge. The local perk slots are copied into the
        /// player's stats first. A solo player switches straight to the new floor. In multiplayer
        /// the method only sets up the handshake, and the level switch happens in the server's
        /// reply handler or in Update's 60-frame poll once every player has answered.
        /// </summary>
        public void InitiateRun()
        {
            // Guards against a second request while a handshake is pending. Note that
            // InitiateRunWithBishopChallenge has no such check.
            if (iStartRunState != 0) { return; }
            CAS.LocalPlayer.xViewStats.enPerk01 = Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot01;
            CAS.LocalPlayer.xViewStats.enPerk02 = Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot02;
            CAS.LocalPlayer.xViewStats.enPerk03 = Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot03;
            // With one player there is nobody to wait for, so the floor switch is queued and the
            // run-start bookkeeping runs right away.
            if (Program.game.dixPlayers.Count == 1)
            {
                Program.game._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                OnArcadiaRunStart();
                return;
            }
            // The reply set starts with this machine's own connection id, so the host counts as
            // answered and the poll only waits on the other players.
            liPlayerViewsReplies.Clear();
            liPlayerViewsReplies.Add(CAS.LocalPlayer.iConnectionIdentifier);
            iStartRunState = 1;
            bStartRunWithBishopChallenge = false;
            iCounter = 10;
            // Only the server broadcasts the setup. A client that calls this just enters state 1,
            // which blocks further InitiateRun calls on that client.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage();
                // Type 0 is followed by four 16-bit values, in the order the client reads them:
                // active quest, then treat/curse slots 1, 2 and 3.
                msg.Write((byte)0);
                msg.Write((ushort)Program.game.xGlobalData.WorldRelevantData.enActiveQuest);
                msg.Write((ushort)Program.game.xGlobalData.WorldRelevantData.enCurseTreatSlot01);
                msg.Write((ushort)Program.game.xGlobalData.WorldRelevantData.enCurseTreatSlot02);
                msg.Write((ushort)Program.game.xGlobalData.WorldRelevantData.enCurseTreatSlot03);
                SendMessage(msg);
            }
        }
        /// <summary>
        /// Same flow as InitiateRun, but it first stores the challenge in the session, parks the
        /// active quest, and clears the HUD's tracked quest. The broadcast is type 1 with the
        /// challenge as a single byte; it carries no quest or slots.
        /// </summary>
        public void InitiateRunWithBishopChallenge(GameSessionData.RogueLikeSession.BishopRunChallenges enChallenge)
        {
            Program.game.xGameSessionData.xRogueLikeSession.enBishopChallengeActive = enChallenge;
            CAS.LocalPlayer.xViewStats.enPerk01 = Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot01;
            CAS.LocalPlayer.xViewStats.enPerk02 = Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot02;
            CAS.LocalPlayer.xViewStats.enPerk03 = Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot03;
            // Only the first active quest is parked in xQuestInStasis, and the world's active
            // quest is cleared so the challenge run starts with no active quest.
            if (Program.game.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Count > 0)
            {
                CAS.WorldRogueLikeData.xQuestInStasis = CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[0];
                CAS.WorldRogueLikeData.enActiveQuest = QuestCodex.QuestID.None;
            }
            Program.game.xHUD.xTrackedQuest = null;
            if (Program.game.dixPlayers.Count == 1)
            {
                Program.game._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                OnArcadiaRunStart();
                return;
            }
            liPlayerViewsReplies.Clear();
            liPlayerViewsReplies.Add(CAS.LocalPlayer.iConnectionIdentifier);
            iStartRunState = 1;
            bStartRunWithBishopChallenge = true;
            iCounter = 10;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage();
                // Type 1 carries nothing but the challenge byte. Clients keep their own quest and
                // slot data and park their quest themselves when they handle this message.
                msg.Write((byte)1);
                msg.Write((byte)enChallenge);
                SendMessage(msg);
            }
        }
        /// <summary>
        /// Clients handle run starts (0, 1) and pet sync (2, 3, 4). The server handles only the
        /// clients' replies (0). Any other type byte is read and then ignored.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                var typeOfMsg = msg.ReadByte();
                if (typeOfMsg == 0)
                {
                    // Fields are read in the order the server wrote them. The three slots are
                    // overwritten before the score multiplier is recomputed.
                    var enQuest = (QuestCodex.QuestID)msg.ReadUInt16();
                    CAS.WorldRogueLikeData.enCurseTreatSlot01 = (RogueLikeMode.TreatsCurses)msg.ReadUInt16();
                    CAS.WorldRogueLikeData.enCurseTreatSlot02 = (RogueLikeMode.TreatsCurses)msg.ReadUInt16();
                    CAS.WorldRogueLikeData.enCurseTreatSlot03 = (RogueLikeMode.TreatsCurses)msg.ReadUInt16();
                    Program.game._RogueLike_ChangeScoreMultiplier();
                    // The quest log is rebuilt only when the host's quest differs from the local
                    // one: it is emptied, and then holds only the host's quest unless that is
                    // None.
                    if (enQuest != Program.game.xGlobalData.WorldRelevantData.enActiveQuest)
                    {
                        Program.game.xGlobalData.WorldRelevantData.enActiveQuest = enQuest;
                        CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Clear();
                        if (enQuest != QuestCodex.QuestID.None)
                        {
                            CAS.LocalPlayer.xJournalInfo.xQuestLog.AddQuest(QuestCodex.GetQuestInstance(enQuest));
                        }
                    }
                    // A tracked quest that is not the host's quest is dropped from the HUD, so the
                    // HUD never points at a quest the log no longer holds.
                    if (Program.game.xHUD.xTrackedQuest != null && Program.game.xHUD.xTrackedQuest.enQuestID != enQuest)
                    {
                        Program.game.xHUD.xTrackedQuest = null;
                    }
                    CAS.LocalPlayer.xViewStats.enPerk01 = Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot01;
                    CAS.LocalPlayer.xViewStats.enPerk02 = Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot02;
                    CAS.LocalPlayer.xViewStats.enPerk03 = Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot03;
                    // The client does its run-start bookkeeping as soon as the message arrives and
                    // answers with a one-byte type 0. It does not switch level in this handler.
                    OnArcadiaRunStart();
                    OutMessage msgResponse = CreateMessage();
                    msgResponse.Write((byte)0);
                    SendMessage(msgResponse);
                }
                else if (typeOfMsg == 1)
                {
                    // The client parks its quest only when its world data names an active quest
                    // and its log is not empty. After that the handling matches the type 0 path.
                    var enChallenge = (GameSessionData.RogueLikeSession.BishopRunChallenges)msg.ReadByte();
                    Program.game.xGameSessionData.xRogueLikeSession.enBishopChallengeActive = enChallenge;
                    if (CAS.WorldRogueLikeData.enActiveQuest != QuestCodex.QuestID.None)
                    {
                        if (Program.game.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Count > 0)
                        {
                            CAS.WorldRogueLikeData.xQuestInStasis = CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[0];
                            CAS.WorldRogueLikeData.enActiveQuest = QuestCodex.QuestID.None;
                        }
                    }
                    Program.game.xHUD.xTrackedQuest = null;
                    CAS.LocalPlayer.xViewStats.enPerk01 = Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot01;
                    CAS.LocalPlayer.xViewStats.enPerk02 = Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot02;
                    CAS.LocalPlayer.xViewStats.enPerk03 = Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot03;
                    OnArcadiaRunStart();
                    OutMessage msgResponse = CreateMessage();
                    msgResponse.Write((byte)0);
                    SendMessage(msgResponse);
                }
                else if (typeOfMsg == 2)
                {
                    // Type 2 layout, in the order AddPet writes it: 16-bit id, owner player number
                    // byte, 32-bit NPC type, then 16-bit unsigned x and y.
                    var iID = msg.ReadUInt16();
                    var iOwner = msg.ReadByte();
                    var enType = (NPCCodex.NPCTypes)msg.ReadInt32();
                    var v2Pos = new Vector2(msg.ReadUInt16(), msg.ReadUInt16());
                    // If no player view has that number, the pet goes to the main character, so a
                    // pet whose owner is unknown is still spawned rather than dropped.
                    var xOwner = Program.game._Player_GetPlayerViewByNumber(iOwner, true);
                    if (xOwner == null) { xOwner = Program.game.xGameSessionData.xMainCharacter; }
                    AddPet(enType, xOwner, v2Pos, iID);
                }
                else if (typeOfMsg == 3)
                {
                    // Type 3 layout: owner count byte; then for each owner its player number byte
                    // and pet count byte; then for each pet its 32-bit type, 16-bit id, and x and
                    // y. Inside each pet the type comes before the id, the reverse of type 2.
                    var iNumOfOwners = msg.ReadByte();
                    for (int i = 0; i < iNumOfOwners; i++)
                    {
                        var iOwner = msg.ReadByte();
                        var xOwner = Program.game._Player_GetPlayerViewByNumber(iOwner, true);
                        if (xOwner == null) { xOwner = Program.game.xGameSessionData.xMainCharacter; }
                        var iNumOfPets = msg.ReadByte();
                        for (int j = 0; j < iNumOfPets; j++)
                        {
                            var enType = (NPCCodex.NPCTypes)msg.ReadInt32();
                            var iID = msg.ReadUInt16();
                            var v2Pos = new Vector2(msg.ReadUInt16(), msg.ReadUInt16());
                            AddPet(enType, xOwner, v2Pos, iID);
                        }
                    }
                }
                else if (typeOfMsg == 4)
                {
                    // Type 4 layout: pet count byte, then for each pet its id and signed 16-bit x
                    // and y. The position is read even for ids this client lacks, so the following
                    // entries stay aligned.
                    var iNumOfPets = msg.ReadByte();
                    for (int j = 0; j < iNumOfPets; j++)
                    {
                        var iID = msg.ReadUInt16();
                        var v2Pos = new Vector2(msg.ReadInt16(), msg.ReadInt16());
                        if (Program.game.dixNPCList.ContainsKey(iID))
                        {
                            var xNPC = Program.game.dixNPCList[iID];
                            // Leaves a fading snapshot at the old spot, moves the pet, and fades
                            // it in at the new one. This is the same effect CloseFarmGate plays on
                            // the server, so both sides look alike.
                            Program.game._EffectMaster_AddEffect(new _Effect_GenericFadeOut(new SnapshotAnimatedRenderComponent(xNPC.xTransform.v2Pos, xNPC.xRenderComponent,
                                                                        xNPC.xRenderComponent.GetCurrentAnimation().iRenderedFrame), 0, 0.1f, 1f));
                            xNPC.xTransform.SetBoth(v2Pos);
                            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xNPC.xRenderComponent, 12, 1f, 0f, 0), true);
                        }
                    }
                }
            }
            else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                var typeOfMsg = msg.ReadByte();
                if (typeOfMsg == 0)
                {
                    // Replies that arrive after the run already started (state back to 0) are
                    // ignored.
                    if (iStartRunState == 0) { return; }
                    // The set ignores duplicate replies, so a client answering both the first
                    // message and a resend is counted once.
                    liPlayerViewsReplies.Add(msg.iConnectionIdentifier);
                    bool AllTrue = true;
                    // Every key currently in dixPlayers must be in the reply set. A player who
                    // joins during the wait is awaited too.
                    foreach (long itPlayerViewIndex in Program.game.dixPlayers.Keys)
                    {
                        if (!liPlayerViewsReplies.Contains(itPlayerViewIndex))
                        { AllTrue = false; }
                    }
                    if (AllTrue)
                    {
                        // The server does its bookkeeping before queuing the switch, then returns
                        // to state 0, which stops both Update's poll and this handler from
                        // starting the run again.
                        OnArcadiaRunStart();
                        Program.game._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                        iStartRunState = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Draws one egg for a hatching PetEgg and records it under the egg's iArcadiaID. A second
        /// call for the same id does nothing. A negative spot draws nothing and records nothing, so
        /// a later call can still add the egg.
        /// </summary>
        public void CreatePetEgg(PetEgg xSource)
        {
            if (dixPetEggsInWorld.ContainsKey(xSource.iArcadiaID)) { return; }
            int byCurrentSpot = xSource.byCurrentSpot;
            if (byCurrentSpot >= 0)
            {
                // Chicken egg is the default for any hatch type not matched below.
                SortedAnimated.SortedAnimatedEffects enEgg = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_Egg_Chicken;
                if (xSource.enTypeToHatch == NPCCodex.NPCTypes.Pet_Arcadia_MiniChicken)
                {
                    enEgg = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_Egg_Chick;
                }
                else if (xSource.enTypeToHatch == NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers)
                {
                    enEgg = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_Egg_FluffyFeathers;
                }
                else if (xSource.enTypeToHatch == NPCCodex.NPCTypes.Pet_Arcadia_HealthLood)
                {
                    enEgg = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_Egg_HealthLood;
                }
                else if (xSource.enTypeToHatch == NPCCodex.NPCTypes.Pet_Arcadia_GoldenLood)
                {
                    enEgg = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_Egg_GoldenLood;
                }
                else if (xSource.enTypeToHatch == NPCCodex.NPCTypes.Pet_Arcadia_TreasureLood)
                {
                    enEgg = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_Egg_TreasureLood;
                }
                else if (xSource.enTypeToHatch == NPCCodex.NPCTypes.Pet_Arcadia_TalentLood)
                {
                    enEgg = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_Egg_TalentLood;
                }
                else if (xSource.enTypeToHatch == NPCCodex.NPCTypes.Pet_Arcadia_PinLood)
                {
                    enEgg = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_Egg_PinLood;
                }
                // Eggs sit in a row 27 px apart, starting at x 442 and y 125, shifted by (10000,
                // 10000). For example, spot 2 gives (442 + 54, 125) + offset = (10496, 10125).
                var xNewEgg = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(442 + byCurrentSpot * 27, 125) + new Vector2(10000, 10000), enEgg, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Hatching progress picks the animation: 0.75 and above uses 20, from 0.25 up to
                // 0.75 uses 10, and below 0.25 uses 100. For example, 0.5 shows animation 10.
                if (xSource.fHatchingProgress >= 0.75f)
                {
                    xNewEgg.xRenderComponent.AsAnimated().SwitchAnimation(20);
                }
                else if (xSource.fHatchingProgress >= 0.25f)
                {
                    xNewEgg.xRenderComponent.AsAnimated().SwitchAnimation(10);
                }
                else
                {
                    xNewEgg.xRenderComponent.AsAnimated().SwitchAnimation(100);
                }
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xNewEgg.xRenderComponent, 8, 1f, 0f, 15), true);
                // Recording the egg lets ClearPetEggs remove it and lets Update's server loop
                // count the eggs in the world against its limit of three.
                dixPetEggsInWorld.Add(xSource.iArcadiaID, xNewEgg);
            }
        }
        /// <summary>
        /// Marks each egg effect for destruction and empties the map, so later CreatePetEgg calls
        /// for the same ids draw new eggs.
        /// </summary>
        public void ClearPetEggs()
        {
            foreach (var itEgg in dixPetEggsInWorld.Values)
            {
                itEgg.bToBeDestroyed = true;
            }
            dixPetEggsInWorld.Clear();
        }
        /// <summary>
        /// Works only when the gate shows animation 2. It swaps the open gate's post colliders for
        /// one bar, plays animation 3, sets the closed flag that AddPet checks, and moves every pet
        /// outside the farm rectangle into the pen. On the server the new positions go out as one
        /// type 4 message.
        /// </summary>
        public void CloseFarmGate()
        {
            if (xFarmGate.xRenderComponent.AsAnimated().iActiveAnimation == 2)
            {
                foreach (var itCol in lcolFarmGateColliders)
                {
                    Program.game.xCollisionMaster.UnregisterStaticCollider(itCol);
                }
                lcolFarmGateColliders.Clear();
                // The bar runs from x 634 to 693 (634 + 59) and is 4 px tall. It spans the gap
                // between the open gate's posts at x 635 and x 681 (681 + 10 = 691).
                Collider newColA = new BoxCollider(634, 627, 59, 4);
                Program.game.xCollisionMaster.RegisterStaticCollider(newColA);
                lcolFarmGateColliders.Add(newColA);
                xFarmGate.xRenderComponent.AsAnimated().SwitchAnimation(3);
                CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_FarmGateClosed);
                OutMessage msgX = null;
                // Farm area from (614, 629) to (855, 830). Pets whose position is already inside
                // it are not moved.
                Rectangle rectFarm = new Rectangle(614, 629, 241, 201);
                List<NPC> lxMovingPets = new List<NPC>();
                foreach (var itList in dxlPetsInTown.Values)
                {
                    foreach (var itPet in itList)
                    {
                        if (!rectFarm.Contains(Utility.Vector2ToPoint(itPet.xTransform.v2Pos)))
                        {
                            lxMovingPets.Add(itPet);
                        }
                    }
                }

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    msgX = CreateMessage();
                    msgX.Write((byte)4);
                    msgX.Write((byte)lxMovingPets.Count);
                }
                for (int i = 0; i < lxMovingPets.Count; i++)
                {
                    var xNPC = lxMovingPets[i];
                    Vector2 v2NewPos;
                    // One pet in five goes into the smaller pen area (618 to 717, 632 to 685), and
                    // the rest go into the larger one (620 to 848, 681 to 826). The branch is
                    // chosen with RandomInVisual and the point with RandomInLogic.
                    if (CAS.RandomInVisual.Next(5) == 0)
                    {
                        v2NewPos = Utility.RandomizePositionInsideRectangle(new Rectangle(618, 632, 99, 53), CAS.RandomInLogic);
                    }
                    else
                    {
                        v2NewPos = Utility.RandomizePositionInsideRectangle(new Rectangle(620, 681, 228, 145), CAS.RandomInLogic);
                    }
                    Program.game._EffectMaster_AddEffect(new _Effect_GenericFadeOut(new SnapshotAnimatedRenderComponent(xNPC.xTransform.v2Pos, xNPC.xRenderComponent,
                                                                xNPC.xRenderComponent.GetCurrentAnimation().iRenderedFrame), 0, 0.1f, 1f));
                    xNPC.xTransform.SetBoth(v2NewPos);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xNPC.xRenderComponent, 12, 1f, 0f, 0), true);
                    // The server sends the exact new spot of each pet, so clients place pets where
                    // the server did instead of rolling their own positions.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        msgX.Write(xNPC.iID);
                        msgX.Write((short)v2NewPos.X);
                        msgX.Write((short)v2NewPos.Y);
                    }
                }
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // msgX exists only on the server, so sending it is guarded by the same role
                    // check.
                    SendMessage(msgX);
                }
            }
        }
        /// <summary>
        /// Works only from animation 0. It plays animation 1, replaces the colliders with two 10 by
        /// 23 posts at x 635 and x 681, leaving a 36 px passage between 645 and 681, and clears the
        /// closed flag so new pets use the town spots again.
        /// </summary>
        public void OpenFarmGate()
        {
            if (xFarmGate.xRenderComponent.AsAnimated().iActiveAnimation == 0)
            {
                xFarmGate.xRenderComponent.AsAnimated().SwitchAnimation(1);
                foreach (var itCol in lcolFarmGateColliders)
                {
                    Program.game.xCollisionMaster.UnregisterStaticCollider(itCol);
                }
                lcolFarmGateColliders.Clear();
                Collider newColA = new BoxCollider(635, 627, 10, 23);
                Program.game.xCollisionMaster.RegisterStaticCollider(newColA);
                lcolFarmGateColliders.Add(newColA);
                Collider newColB = new BoxCollider(681, 627, 10, 23);
                Program.game.xCollisionMaster.RegisterStaticCollider(newColB);
                lcolFarmGateColliders.Add(newColB);
                CAS.WorldRogueLikeData.henActiveFlags.Remove(FlagCodex.FlagID._Roguelike_FarmGateClosed);
            }
        }
        /// <summary>
        /// Picks a spawn point and hands it to the four-argument overload with the next id from
        /// iNPCIDForPets, which is post-incremented so each call gets a new id.
        /// </summary>
        public void AddPet(NPCCodex.NPCTypes enType, PlayerView xOwner)
        {
            Vector2 v2Pos;
            // With the gate closed, new pets appear inside the pen using the same one-in-five
            // split between the small and large areas as CloseFarmGate.
            if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_FarmGateClosed))
            {
                if (CAS.RandomInVisual.Next(5) == 0)
                {
                    v2Pos = Utility.RandomizePositionInsideRectangle(new Rectangle(618, 632, 99, 53), CAS.RandomInLogic);
                }
                else
                {
                    v2Pos = Utility.RandomizePositionInsideRectangle(new Rectangle(620, 681, 228, 145), CAS.RandomInLogic);
                }
            }
            else
            {
                // Otherwise the pet goes to a random allowed spot plus up to 20 px in a random
                // direction. For example, spot (862, 244), direction (0.6, 0.8) and factor 0.5
                // give (868, 252). This needs lv2AllowedPetSpots to be filled, which OnAdd does
                // before its own AddPet calls.
                v2Pos = lv2AllowedPetSpots[CAS.RandomInLogic.Next(lv2AllowedPetSpots.Count)] + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (float)CAS.RandomInLogic.NextDouble() * 20f;
            }
            AddPet(enType, xOwner, v2Pos, iNPCIDForPets++);
        }
        /// <summary>
        /// Spawns the pet NPC with the given id, ties it to the owner's entity as an unequipped
        /// PetAI, and records it under the owner. The server announces it as type 2 unless a zone
        /// change is in progress. Pets spawned during OnAdd also reach clients through the type 3
        /// snapshot.
        /// </summary>
        public void AddPet(NPCCodex.NPCTypes enType, PlayerView xOwner, Vector2 v2Pos, ushort iID)
        {
            NPC newPet = Program.game._EntityMaster_AddNPC(iID, enType, v2Pos);
            ((newPet.xBehaviour as Behaviours.PetAI)).xPlayerOwner = xOwner.xEntity;
            (newPet.xBehaviour as Behaviours.PetAI).bEquipped = false;
            // Every pet except FluffyFeathers is made a ghost in all collider groups, so those
            // pets do not block movement.
            if (newPet.enType != NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers) { newPet.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Ghost); }
            // Owners get a list the first time one of their pets is added; dxlPetsInTown never
            // holds an owner with no list.
            if (!dxlPetsInTown.ContainsKey(xOwner)) { dxlPetsInTown.Add(xOwner, new List<NPC>()); }
            dxlPetsInTown[xOwner].Add(newPet);
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(newPet.xRenderComponent, 30, 1f, 0f, 0), true);
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && !Program.game.xLevelMaster.xZoningHelper.IsZoning)
            {
                OutMessage msgForAdd = CreateMessage(false);
                msgForAdd.Write((byte)2);
                msgForAdd.Write(iID);
                msgForAdd.Write(xOwner.xEntity.byPlayerNumberOnServer);
                msgForAdd.Write((int)enType);
                // Positions are sent as unsigned 16-bit values, matching the client's type 2 read.
                msgForAdd.Write((ushort)v2Pos.X);
                msgForAdd.Write((ushort)v2Pos.Y);
                SendMessage(msgForAdd);
            }
        }
        /// <summary>
        /// Removes only the first pet of the given type owned by xOwner, deleting it through its
        /// PetAI. An unknown owner or a type that owner doesn't have changes nothing.
        /// </summary>
        public void RemovePet(NPCCodex.NPCTypes enType, PlayerView xOwner)
        {
            if (dxlPetsInTown.ContainsKey(xOwner))
            {
                for (int i = 0; i < dxlPetsInTown[xOwner].Count; i++)
                {
                    var looking = dxlPetsInTown[xOwner][i];
                    if (looking.enType == enType)
                    {
                        ((looking.xBehaviour as Behaviours.PetAI)).DeleteFromArcadia();
                        dxlPetsInTown[xOwner].RemoveAt(i);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Deletes every pet of the owner through its PetAI, then drops the owner's key. Removing
        /// an owner that has no entry does nothing.
        /// </summary>
        public void RemovePetsOfOwner(PlayerView xOwner)
        {
            if (dxlPetsInTown.ContainsKey(xOwner))
            {
                for (int i = 0; i < dxlPetsInTown[xOwner].Count; i++)
                {
                    var looking = dxlPetsInTown[xOwner][i];
                    ((looking.xBehaviour as Behaviours.PetAI)).DeleteFromArcadia();
                }
            }
            dxlPetsInTown.Remove(xOwner);
        }
        /// <summary>
        /// Builds a catalyst as a chameleon effect with four animations. 0 is invisible (null
        /// texture). 1 plays the placement from the colour's "Placed" sheet and then starts 2. 2
        /// jumps to frame 12 at its start and clamps there, showing the placed state. 3 plays the
        /// same sheet in reverse.
        /// </summary>
        private SortedAnimated LoadCatalyst(string sColor, Vector2 v2Pos)
        {
            Dictionary<ushort, Animation> dxnewAnims = new Dictionary<ushort, Animation>();
            dxnewAnims[0] = new Animation(0, 0, RenderMaster.txNullTex, new Vector2(3, 3), 4, 9, 7, 7, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying,
                false, false);

            dxnewAnims[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + sColor + "/Placed"),
                new Vector2(10, 12), 4, 12, 21, 25, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2)),
                });
            dxnewAnims[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + sColor + "/Placed"),
                new Vector2(10, 12), 4, 12, 21, 25, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 12)),
                });
            dxnewAnims[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + sColor + "/Placed"),
                new Vector2(10, 12), 4, 12, 21, 25, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.NULL)),
                });
            dxnewAnims[3].bReversePlayback = true;
            var newRenderComponent = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, 0, dxnewAnims));
            // Keeps the effect alive after an animation ends, so a catalyst stays in the world
            // between animation switches.
            newRenderComponent.bDestroyAtEnd = false;
            return newRenderComponent;
        }
        /// <summary>
        /// Builds the town for this visit. In order it seeds rand, places the three catalysts and
        /// the statue, fills the pet spot list, redraws hatching eggs, spawns pets on non-clients,
        /// creates and fills the aquarium, and registers the darkness overlay.
        /// </summary>
        public override void OnAdd()
        {
            int iSeed = 0;
            if (Program.game.xGameSessionData.xRogueLikeSession.liFloorSeeds.Count > 0)
            {
                iSeed = Program.game.xGameSessionData.xRogueLikeSession.liFloorSeeds[0];
            }
            rand = new System.Random(iSeed);

            // Catalysts
            xCatalystOne = LoadCatalyst("Green", new Vector2(1031, 180));
            // Catalysts fill bottom to top by the equipped count. For example, 2 equipped shows
            // green and blue placed, while red stays on invisible animation 0.
            if (CAS.WorldRogueLikeData.byCatalystsEquipped >= 1)
            {
                xCatalystOne.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            xCatalystTwo = LoadCatalyst("Blue", new Vector2(1031, 165));
            if (CAS.WorldRogueLikeData.byCatalystsEquipped >= 2)
            {
                xCatalystTwo.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            xCatalystThree = LoadCatalyst("Red", new Vector2(1031, 148));
            if (CAS.WorldRogueLikeData.byCatalystsEquipped >= 3)
            {
                xCatalystThree.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            // Statue
            xStatue = Program.game._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/staty", new Vector2(1031, 194), new Vector2(35, 118), -100f);

            // 45 base spots where town pets can appear when the farm gate is open.
            lv2AllowedPetSpots.Add(new Vector2(862, 244));
            lv2AllowedPetSpots.Add(new Vector2(899, 235));
            lv2AllowedPetSpots.Add(new Vector2(961, 231));
            lv2AllowedPetSpots.Add(new Vector2(1024, 237));
            lv2AllowedPetSpots.Add(new Vector2(1055, 302));
            lv2AllowedPetSpots.Add(new Vector2(1039, 346));
            lv2AllowedPetSpots.Add(new Vector2(952, 369));
            lv2AllowedPetSpots.Add(new Vector2(905, 362));
            lv2AllowedPetSpots.Add(new Vector2(863, 349));
            lv2AllowedPetSpots.Add(new Vector2(853, 300));
            lv2AllowedPetSpots.Add(new Vector2(798, 238));
            lv2AllowedPetSpots.Add(new Vector2(805, 302));
            lv2AllowedPetSpots.Add(new Vector2(756, 303));
            lv2AllowedPetSpots.Add(new Vector2(685, 297));
            lv2AllowedPetSpots.Add(new Vector2(662, 335));
            lv2AllowedPetSpots.Add(new Vector2(656, 391));
            lv2AllowedPetSpots.Add(new Vector2(654, 459));
            lv2AllowedPetSpots.Add(new Vector2(655, 504));
            lv2AllowedPetSpots.Add(new Vector2(665, 546));
            lv2AllowedPetSpots.Add(new Vector2(705, 550));
            lv2AllowedPetSpots.Add(new Vector2(749, 551));
            lv2AllowedPetSpots.Add(new Vector2(794, 550));
            lv2AllowedPetSpots.Add(new Vector2(803, 507));
            lv2AllowedPetSpots.Add(new Vector2(849, 551));
            lv2AllowedPetSpots.Add(new Vector2(899, 548));
            lv2AllowedPetSpots.Add(new Vector2(957, 547));
            lv2AllowedPetSpots.Add(new Vector2(954, 499));
            lv2AllowedPetSpots.Add(new Vector2(953, 460));
            lv2AllowedPetSpots.Add(new Vector2(954, 412));
            lv2AllowedPetSpots.Add(new Vector2(1005, 553));
            lv2AllowedPetSpots.Add(new Vector2(1049, 551));
            lv2AllowedPetSpots.Add(new Vector2(1092, 548));
            lv2AllowedPetSpots.Add(new Vector2(1125, 537));
            lv2AllowedPetSpots.Add(new Vector2(1122, 502));
            lv2AllowedPetSpots.Add(new Vector2(1166, 551));
            lv2AllowedPetSpots.Add(new Vector2(1238, 555));
            lv2AllowedPetSpots.Add(new Vector2(1281, 543));
            lv2AllowedPetSpots.Add(new Vector2(1280, 499));
            lv2AllowedPetSpots.Add(new Vector2(1279, 452));
            lv2AllowedPetSpots.Add(new Vector2(1281, 401));
            lv2AllowedPetSpots.Add(new Vector2(1279, 353));
            lv2AllowedPetSpots.Add(new Vector2(1269, 310));
            lv2AllowedPetSpots.Add(new Vector2(1223, 300));
            lv2AllowedPetSpots.Add(new Vector2(1178, 299));
            lv2AllowedPetSpots.Add(new Vector2(1113, 301));

            // Each of the three flags with these raw ids adds a further group of spots: 11, 19 and
            // 14 of them.
            if (CAS.WorldRogueLikeData.henActiveFlags.Contains((FlagCodex.FlagID)(ushort)22816))
            {
                lv2AllowedPetSpots.Add(new Vector2(1192, 276));
                lv2AllowedPetSpots.Add(new Vector2(1323, 398));
                lv2AllowedPetSpots.Add(new Vector2(1388, 385));
                lv2AllowedPetSpots.Add(new Vector2(1389, 349));
                lv2AllowedPetSpots.Add(new Vector2(1462, 361));
                lv2AllowedPetSpots.Add(new Vector2(1513, 425));
                lv2AllowedPetSpots.Add(new Vector2(1530, 500));
                lv2AllowedPetSpots.Add(new Vector2(1496, 550));
                lv2AllowedPetSpots.Add(new Vector2(1422, 557));
                lv2AllowedPetSpots.Add(new Vector2(1372, 553));
                lv2AllowedPetSpots.Add(new Vector2(1329, 552));
            }
            if (CAS.WorldRogueLikeData.henActiveFlags.Contains((FlagCodex.FlagID)(ushort)22817))
            {
                lv2AllowedPetSpots.Add(new Vector2(1396, 591));
                lv2AllowedPetSpots.Add(new Vector2(1390, 658));
                lv2AllowedPetSpots.Add(new Vector2(1374, 709));
                lv2AllowedPetSpots.Add(new Vector2(1035, 589));
                lv2AllowedPetSpots.Add(new Vector2(1000, 622));
                lv2AllowedPetSpots.Add(new Vector2(1023, 692));
                lv2AllowedPetSpots.Add(new Vector2(1002, 742));
                lv2AllowedPetSpots.Add(new Vector2(1013, 790));
                lv2AllowedPetSpots.Add(new Vector2(945, 801));
                lv2AllowedPetSpots.Add(new Vector2(881, 802));
                lv2AllowedPetSpots.Add(new Vector2(797, 770));
                lv2AllowedPetSpots.Add(new Vector2(770, 717));
                lv2AllowedPetSpots.Add(new Vector2(744, 766));
                lv2AllowedPetSpots.Add(new Vector2(721, 726));
                lv2AllowedPetSpots.Add(new Vector2(692, 696));
                lv2AllowedPetSpots.Add(new Vector2(651, 721));
                lv2AllowedPetSpots.Add(new Vector2(672, 768));
                lv2AllowedPetSpots.Add(new Vector2(697, 807));
                lv2AllowedPetSpots.Add(new Vector2(788, 802));
            }
            if (CAS.WorldRogueLikeData.henActiveFlags.Contains((FlagCodex.FlagID)(ushort)22818))
            {
                lv2AllowedPetSpots.Add(new Vector2(490, 440));
                lv2AllowedPetSpots.Add(new Vector2(430, 430));
                lv2AllowedPetSpots.Add(new Vector2(369, 435));
                lv2AllowedPetSpots.Add(new Vector2(306, 431));
                lv2AllowedPetSpots.Add(new Vector2(247, 434));
                lv2AllowedPetSpots.Add(new Vector2(352, 500));
                lv2AllowedPetSpots.Add(new Vector2(347, 576));
                lv2AllowedPetSpots.Add(new Vector2(343, 631));
                lv2AllowedPetSpots.Add(new Vector2(353, 689));
                lv2AllowedPetSpots.Add(new Vector2(415, 711));
                lv2AllowedPetSpots.Add(new Vector2(488, 711));
                lv2AllowedPetSpots.Add(new Vector2(268, 634));
                lv2AllowedPetSpots.Add(new Vector2(220, 535));
                lv2AllowedPetSpots.Add(new Vector2(207, 595));
            }
            // Hatching eggs are redrawn on every machine, clients included, from the session's
            // list.
            for (int i = 0; i < CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Count; i++)
            {
                CreatePetEgg(CAS.RogueLikeSession.lxCurrentlyHatchingEggs[i]);
            }
            // Only the server or a solo game spawns pets; clients get them through the type 3
            // snapshot and type 2 messages.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                foreach (var itOwner in CAS.RogueLikeSession.dxdPetsInTown)
                {
                    var xOwner = itOwner.Key;
                    foreach (var itPetData in itOwner.Value)
                    {
                        // dxdPetsInTown maps each owner to counts per pet type. Each count spawns
                        // that many pets at freshly rolled positions, so where pets stood on an
                        // earlier visit is not kept.
                        for (int j = 0; j < itPetData.Value; j++)
                        {
                            AddPet(itPetData.Key, xOwner);
                        }
                    }
                }
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    bServerToSendPets = true;
                }
            }
            // Places the aquarium at the origin with the raw environment type shown; SetInfo
            // supplies its rectangles and the 10 shown.
            xBigAquarium = ((Aquarium)Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)(ushort)211, Vector2.Zero));
            xBigAquarium.SetInfo(new Rectangle(7218, 6997, 208, 89), new Rectangle(7218, 7088, 208, 21), 10, null);
            xBigAquarium.fVirtualHeight = 0f;
            FillAquarium();

            // The darkness overlay uses its own Camera and starts at alpha 0, so it stays
            // invisible until the catalyst menu raises its alpha in Update.
            Program.game.xRenderMaster.RegisterGUIRenderComponent(rcDarkness);
            rcDarkness.xCamera = new Camera();
            rcDarkness.fAlpha = 0f;
        }
        /// <summary>
        /// Moves six render components into the GUI layer so they draw above rcDarkness: statue,
        /// bishop, local player and the three catalysts. It then starts the fade-in. The bishop
        /// must be a named entity in the level.
        /// </summary>
        public void EnterCatalystMenu()
        {
            List<RenderComponent> lRCs = new List<RenderComponent>();
            lRCs.Add(this.xStatue.xRenderComponent);
            lRCs.Add(((CAS.GetNamedEntity(NPCCodex.NPCTypes.Halloween_Bishop) as NPC).xRenderComponent));
            lRCs.Add((CAS.LocalPlayer.xEntity.xRenderComponent));
            lRCs.Add((this.xCatalystOne.xRenderComponent));
            lRCs.Add((this.xCatalystTwo.xRenderComponent));
            lRCs.Add((this.xCatalystThree.xRenderComponent));
            foreach (var itRC in lRCs)
            {
                itRC.Unregister();
                Program.game.xRenderMaster.RegisterGUIRenderComponent(itRC);
            }
            iInCatalystMenu = 1;
        }
        /// <summary>
        /// Starts the fade-out only; Update calls TrueExitCatalystMenu once the counter reaches
        /// -40.
        /// </summary>
        public void ExitCatalystMenu()
        {
            iInCatalystMenu = -1;
        }
        /// <summary>
        /// Undoes EnterCatalystMenu by moving the same six components back into the sorted world
        /// layer. The two lists must stay the same, or a component would be left in the GUI layer.
        /// </summary>
        public void TrueExitCatalystMenu()
        {
            List<RenderComponent> lRCs = new List<RenderComponent>();
            lRCs.Add(this.xStatue.xRenderComponent);
            lRCs.Add(((CAS.GetNamedEntity(NPCCodex.NPCTypes.Halloween_Bishop) as NPC).xRenderComponent));
            lRCs.Add((CAS.LocalPlayer.xEntity.xRenderComponent));
            lRCs.Add((this.xCatalystOne.xRenderComponent));
            lRCs.Add((this.xCatalystTwo.xRenderComponent));
            lRCs.Add((this.xCatalystThree.xRenderComponent));
            foreach (var itRC in lRCs)
            {
                itRC.Unregister();
                Program.game.xRenderMaster.RegisterSortedRenderComponent(itRC);
            }
        }
        /// <summary>
        /// With the option set, shows the union of every player's aquarium fishes, and the HashSet
        /// collapses species that appear more than once. Otherwise it shows the local set. It only
        /// adds fish and is called once from OnAdd.
        /// </summary>
        public void FillAquarium()
        {
            HashSet<ItemCodex.ItemTypes> difishes = new HashSet<ItemCodex.ItemTypes>();
            if (CAS.LocalRogueLikeData.bShowOtherPeoplesFishes)
            {
                foreach (var itHashset in CAS.RogueLikeSession.dxhenFishesInAquarium.Values)
                {
                    foreach (var itItem in itHashset)
                    {
                        difishes.Add(itItem);
                    }
                }
            }
            else
            {
                difishes = CAS.LocalRogueLikeData.henFishesCaughtWithAquariumBuilt;
            }
            foreach (var itItem in difishes)
            {
                xBigAquarium.AddFish(new Aquarium.Fish(xBigAquarium, itItem));
            }
        }
        /// <summary>
        /// Run-start bookkeeping that runs on each machine: on solo start, on a client when the
        /// start message arrives, and on the server when the handshake ends. It records the seed,
        /// counts the round, saves, advances town flags, copies the score multiplier, marks the
        /// session as in a run and starts replay recording.
        /// </summary>
        public void OnArcadiaRunStart()
        {
            Program.game.xGlobalData.xLocalRoguelikeData.AddLatestSeed(CAS.RogueLikeSession.iRunSeed);
            Program.game.xGlobalData.xLocalRoguelikeData.xStats.iRoundsPlayed++;
            Program.game._Saving_SaveRogueToFile();
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Only the host's inventory and owned pets decide this world flag.
                if (CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Egg_FluffyFeathers) || CAS.LocalRogueLikeData.deniPetsOwned.ContainsKey(NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers))
                {
                    CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_WorldOwnerBoughtDragonEgg);
                }
            }
            // Each of the three arrival checks empties lenFlagsToAddAtRunEnd before adding its
            // flag, so at most one arrival is queued per run. A later match replaces an earlier
            // one, and the well check runs last. This first check also needs the highest floor to
            // be 5 or more.
            if (!CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_OldmanHasComeToTown) && CAS.WorldRogueLikeData.lenCompletedQuests.Contains(QuestCodex.QuestID._RogueLikeQuest_GiantsEssenceForPlott)
                && CAS.WorldRogueLikeData.iHighestFloor >= 5)
            {
                CAS.RogueLikeSession.lenFlagsToAddAtRunEnd.Clear();
                CAS.RogueLikeSession.lenFlagsToAddAtRunEnd.Add(FlagCodex.FlagID._Roguelike_OldmanHasComeToTown);
            }
            if (CAS.WorldRogueLikeData.lenCompletedQuests.Contains(QuestCodex.QuestID._RogueLikeQuest_RobinHuntingQuest) && CAS.WorldRogueLikeData.lenCompletedQuests.Contains(QuestCodex.QuestID._RogueLikeQuest_LoodHunt))
            {
                if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_BridgeBuilt) || CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared) || CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared))
                {
                    if (!CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_CammyHasComeToTown))
                    {
                        CAS.RogueLikeSession.lenFlagsToAddAtRunEnd.Clear();
                        CAS.RogueLikeSession.lenFlagsToAddAtRunEnd.Add(FlagCodex.FlagID._Roguelike_CammyHasComeToTown);
                    }
                }
            }
            if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Well) && !CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_LuigiHasComeToTown))
            {
                CAS.RogueLikeSession.lenFlagsToAddAtRunEnd.Clear();
                CAS.RogueLikeSession.lenFlagsToAddAtRunEnd.Add(FlagCodex.FlagID._Roguelike_LuigiHasComeToTown);
            }
            if (CAS.WorldRogueLikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_NPC_PapaGuard))
            {
                CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_Seen_PapaGuard);
            }
            if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_HasTalkedTo_Pine))
            {
                CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_PineGonnaGiveDistressSignalQuest);
            }
            // Two-step arrival. The first run start after the quest sets ArriveNextTurn and raises
            // bNewNPCWillAppearAfterRun. The next run start swaps that flag for Seen, and from
            // then on neither branch matches.
            if (Program.game.xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(QuestCodex.QuestID._RogueLikeQuest_CarpenterFirstHuntingQuest) && 
                !Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Seen_WorkmanCavelings) &&  
                !Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_ArriveNextTurn_WorkmanCavelings)) 
            {
                Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_ArriveNextTurn_WorkmanCavelings);
                CAS.RogueLikeSession.bNewNPCWillAppearAfterRun = true;
            }
            else if (Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_ArriveNextTurn_WorkmanCavelings))                         
            {
                Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Remove(FlagCodex.FlagID._Roguelike_ArriveNextTurn_WorkmanCavelings);
                Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_Seen_WorkmanCavelings);
            }
            if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_LittleJHasBeenRescued))
            {
                CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_LittleJIsReadyForBusiness);
            }
            if (CAS.WorldRogueLikeData.lenCompletedQuests.Contains(QuestCodex.QuestID._RogueLikeQuest_DistressSignal))
            {
                CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_Seen_TannieSaved);
            }
            if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_NPCSaved_Pott))
            {
                CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_Seen_PottSaved);
            }
            // The run's score is multiplied by what its treats, curses and catalysts set
            // (fScoreMultiplierInRun was read by the score code but set nowhere).
            Program.game.xGameSessionData.xRogueLikeSession.fScoreMultiplierInRun = CAS.WorldRogueLikeData.fScoreMultiplier;
            // bInRun stays true until Update's frame-0 block clears it on return from a run,
            // replay or arena practice.
            Program.game.xGameSessionData.xRogueLikeSession.bInRun = true;
            Program.game._RogueLike_Replays_StartRecording();
        }
        /// <summary>
        /// Queues a trunk tip for the next frame-60 check. The tip shown last time is not queued
        /// again, and a newer tip replaces one still waiting.
        /// </summary>
        public void TryQueueTrunkTip(string sTip)
        {
            if (sTip == CAS.WorldRogueLikeData.sLastShownTrunkTips)
            {
                return;
            }
            _sTrunkTipOnSpawn = sTip;
        }
        /// <summary>
        /// Counts how many of the 17 listed improvement flags are set, so the result runs from 0 to
        /// 17. Update's banter uses this count to pick town-size lines.
        /// </summary>
        public int GetTotalBuildings()
        {
            int iBuildings = 0;
            List<FlagCodex.FlagID> liFlags = new List<FlagCodex.FlagID>() {
            FlagCodex.FlagID._Roguelike_Improvement_Alchemist,
            FlagCodex.FlagID._Roguelike_Improvement_Aquarium,
            FlagCodex.FlagID._Roguelike_Improvement_Arena,    
            FlagCodex.FlagID._Roguelike_Improvement_Bank,    
            FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared,
            FlagCodex.FlagID._Roguelike_Improvement_BridgeBuilt,    
            FlagCodex.FlagID._Roguelike_Improvement_Cinema,                
            FlagCodex.FlagID._Roguelike_Improvement_ClockTower,
            FlagCodex.FlagID._Roguelike_Improvement_Dojo,    
            FlagCodex.FlagID._Roguelike_Improvement_FaeTree,    
            FlagCodex.FlagID._Roguelike_Improvement_Farm,    
            FlagCodex.FlagID._Roguelike_Improvement_Park,
            FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse,    
            FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared,
            FlagCodex.FlagID._Roguelike_Improvement_Statue,    
            FlagCodex.FlagID._Roguelike_Improvement_Tavern,    
            FlagCodex.FlagID._Roguelike_Improvement_Well,    
            };
            foreach (var itFlag in liFlags)
            {
                if (CAS.Flags.Contains(itFlag))
                {
                    iBuildings++;
                }
            }
            return iBuildings;
        }
        /// <summary>
        /// Shows the queued tip when input is not stolen, and records it as the last one shown even
        /// when it is empty. Update calls this only at frame 60, so a tip blocked by stolen input
        /// then is not retried on that visit. The queued value is not cleared here.
        /// </summary>
        public void CheckForWaitingTrunkTip()
        {
            if (Program.game.xStolenInput != null) { return; }
            if (_sTrunkTipOnSpawn != "")
            {
                Program.game.xLocalPlayer.xGUIStuff.SetTrunkOfTricks(CAS.GetLibraryText("NoticesAndTips", _sTrunkTipOnSpawn), CAS.TranslationExists("NoticesAndTips", _sTrunkTipOnSpawn));
            }
            CAS.WorldRogueLikeData.sLastShownTrunkTips = _sTrunkTipOnSpawn;
        }
        /// <summary>
        /// An absent NPC counts as 10000 px away, so every "&lt; 300" banter check fails for it.
        /// </summary>
        public float DistanceToNPC(NPCCodex.NPCTypes enNPC)
        {
            if (!Program.game.xLevelMaster.denxNamedEntities.ContainsKey(enNPC))
            {
                return 10000f;
            }
            return Vector2.Distance(CAS.LocalPlayer.xEntity.xTransform.v2Pos, Program.game.xLevelMaster.denxNamedEntities[enNPC].xTransform.v2Pos);

        }
        /// <summary>
        /// Per-frame town logic. In order it handles catalyst fade, pet snapshot, cinema timeout,
        /// house cooldown, client ping tip, spawn beam timeline, HUD gold hold, NPC banter, then
        /// the frame-60 and frame-0 blocks, the server handshake poll and aquarium bubbles. It ends
        /// by incrementing iCounter.
        /// </summary>
        public override void Update()
        {
            // Fade-in: alpha is the counter divided by 40. For example, 20 gives 0.5, and from 40
            // on the alpha stays at 1.
            if (iInCatalystMenu > 0)
            {
                if (iInCatalystMenu < 40)
                {
                    iInCatalystMenu++;
                }
                float fPerct = iInCatalystMenu / 40f;
                rcDarkness.fAlpha = fPerct;
            }
            else if (iInCatalystMenu < 0)
            {
                // Fade-out compares the value before decrementing. With -1 the counter becomes -2
                // and alpha is 1 - 2/40 = 0.95. With -39 it becomes -40, alpha reaches 0, the
                // counter resets to 0 and the components go back to the world layer.
                if ((iInCatalystMenu--) > -40)
                {
                    rcDarkness.fAlpha = 1f - ((-iInCatalystMenu) / 40f);
                    if (iInCatalystMenu == -40)
                    {
                        iInCatalystMenu = 0;
                        TrueExitCatalystMenu();
                    }
                }
            }
            if (bServerToSendPets)
            {
                OutMessage msgForPets = CreateMessage();
                msgForPets.Write((byte)3);
                // Owner and pet counts are written as single bytes. The layout matches the
                // client's type 3 read: type, id, x, y for each pet.
                msgForPets.Write((byte)dxlPetsInTown.Count);
                foreach (var itList in dxlPetsInTown)
                {
                    var xOwner = itList.Key;
                    msgForPets.Write(xOwner.xEntity.byPlayerNumberOnServer);
                    msgForPets.Write((byte)itList.Value.Count);
                    foreach (var xNPC in itList.Value)
                    {
                        msgForPets.Write((int)xNPC.enType);
                        msgForPets.Write(xNPC.iID);
                        msgForPets.Write((ushort)xNPC.xTransform.v2Pos.X);
                        msgForPets.Write((ushort)xNPC.xTransform.v2Pos.Y);
                    }
                }
                SendMessage(msgForPets);
                bServerToSendPets = false;
            }
            if (iCinemaWaitCounter > 0)
            {
                iCinemaWaitCounter++;
                // Fires once, 72000 frames after the counter was started at 1, then resets it to
                // 0. The 44 and 2 are raw action bytes.
                if (iCinemaWaitCounter == 72000)
                {
                    OutMessage msg = Program.game._Network_CreateMessage(NetworkMessageType.PlayerAction, false);
                    msg.Write((byte)44);
                    msg.Write((byte)2);
                    Program.game._Network_SendMessage(msg, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                    iCinemaWaitCounter = 0;
                    Program.game.xShopMenu.xCinemaMenu.hxPlayersWithReplay.Clear();
                    Program.game.xShopMenu.xCinemaMenu.bSendingReplay = false;
                }
            }
            if (iEnterHouseCooldown > 0 && !Program.game.xDialogueSystem.bInDialogue) { iEnterHouseCooldown--; }
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // Client only. The first time per session the player's x lies in [9000, 10000), a
                // ping tip is shown. HashSet.Add returns false after the first add, so the tip is
                // not repeated. The delay picks the tip: up to 4 frames is low, 5 to 7 is medium,
                // 8 or more is high.
                if (CAS.LocalPlayer.xEntity.xTransform.v2Pos.X >= 9000 && CAS.LocalPlayer.xEntity.xTransform.v2Pos.X < 10000)
                {
                    if (Program.game.xGameSessionData.hsActiveStringFlags.Add("DoJooo"))
                    {
                        string key = "TrunkTips_PingHigh";
                        if (CAS.ClientDelayInFrames <= 4) { key = "TrunkTips_PingLow"; }
                        else if (CAS.ClientDelayInFrames < 8) { key = "TrunkTips_PingMedium"; }
                        string text = CAS.GetLibraryText("NoticesAndTips", key);
                        Program.game.xLocalPlayer.xGUIStuff.SetTrunkOfTricks(text, CAS.TranslationExists("NoticesAndTips", key));
                    }
                }
            }
            // Spawn-beam timeline. Frame 2 plays the charge sound, 76 the beam circle, 108 the
            // beam columns (and ends dialogue), and 144 the beam base, dust rings, shake and cast
            // sounds. Soul sparks appear on even frames below 92. At 146 the timeline stops.
            if (iFirstPlayerSpawnEffect > 0)
            {
                iFirstPlayerSpawnEffect++;
                int iBeamHappensAt = 76;
                int iChestAppearsAt = 146;
                if (iFirstPlayerSpawnEffect == 2)
                {
                    Program.game.xSoundSystem.PlayCue("ZhamlaBattle_MagicPrepare", CAS.LocalPlayer.xEntity.xTransform.v2Pos);
                }
                if (iFirstPlayerSpawnEffect == iBeamHappensAt)
                {
                    foreach (var itPlayerView in Program.game.dixPlayers.Values)
                    {
                        Vector2 v2BeamPoint = itPlayerView.xEntity.xTransform.v2Pos + new Vector2(0, 3);
                        var xNewBeamFX = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2BeamPoint,
                                                                              SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_PlayerSpawn_BeamCircle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                }
                if (iFirstPlayerSpawnEffect == iBeamHappensAt + 32)
                {
                    foreach (var itPlayerView in Program.game.dixPlayers.Values)
                    {
                        Vector2 v2BeamPoint = itPlayerView.xEntity.xTransform.v2Pos + new Vector2(0, 3);
                        // Six column segments per player, stacked 46 px apart upward: offsets 0,
                        // -46, and so on up to -230.
                        for (int i = 0; i < 6; i++)
                        {
                            var xNewBeamFX = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2BeamPoint + new Vector2(0, i * -46),
                                                                              SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_PlayerSpawn_BeamTop, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        }
                    }
                    Program.game.xDialogueSystem.EndDialogue();
                }
                if (iFirstPlayerSpawnEffect == iBeamHappensAt + 32 + 36)
                {
                    foreach (var itPlayerView in Program.game.dixPlayers.Values)
                    {
                        Vector2 v2BeamPoint = itPlayerView.xEntity.xTransform.v2Pos + new Vector2(0, 3);
                        var xNewBeamFX = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2BeamPoint,
                                                                              SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_PlayerSpawn_BeamBot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xNewBeamFX.xRenderComponent.fVirtualHeight = 1f;
                        // Effects:
                        Vector2 v2Pt = v2BeamPoint;
                        int iParticlesInFlash = 16;
                        // Each of the two dust rings gets 16 - 8 = 8 particles per player, with
                        // the circle flattened to 0.7 vertically. The first ring starts 24 px out
                        // and the second 20 px out, more slowly.
                        for (int i = 0; i < iParticlesInFlash - 8; i++)
                        {
                            Vector2 v2PartOfCircle = Utility.RadiansToVector2(Utility.RandomizeRadianFromPartOfCircle(iParticlesInFlash, i, CAS.RandomInVisual)) * new Vector2(1f, 0.7f);
                            var xEffect = Program.game._EffectMaster_AddEffect(
                                new _Effect_MovingAnimated(v2Pt + v2PartOfCircle * 24, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01, v2PartOfCircle * (2f + 1f * (float)CAS.RandomInVisual.NextDouble()), 40, 10, 0.915f, RenderMaster.SubRenderLayer.Sorted));
                            xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                            xEffect.xRenderComponent.v2OffsetRenderPos.Y = -12f;
                            xEffect.xRenderComponent.fVirtualHeight = -12f;
                            xEffect.fRotationMod += (float)CAS.RandomInVisual.NextDouble() * 0.5f - 0.25f;
                        }
                        for (int i = 0; i < iParticlesInFlash - 8; i++)
                        {
                            Vector2 v2PartOfCircle = Utility.RadiansToVector2(Utility.RandomizeRadianFromPartOfCircle(iParticlesInFlash, i, CAS.RandomInVisual)) * new Vector2(1f, 0.7f);
                            var xEffect = Program.game._EffectMaster_AddEffect(
                                new _Effect_MovingAnimated(v2Pt + v2PartOfCircle * 20, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall02, v2PartOfCircle * (1f + 2f * (float)CAS.RandomInVisual.NextDouble()) * 0.6f, 40, 10, 0.945f, RenderMaster.SubRenderLayer.Sorted));
                            xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                            xEffect.xRenderComponent.v2OffsetRenderPos.Y = -12f;
                            xEffect.xRenderComponent.fVirtualHeight = -12f;
                            xEffect.fRotationMod += (float)CAS.RandomInVisual.NextDouble() * 0.5f - 0.25f;
                        }
                    }
                    CAS.Camera.SetShake(30);
                    Program.game.xSoundSystem.PlayInterfaceCue("PostBattle_ZhamlaPicksUpPlayer");
                    Program.game.xSoundSystem.PlayInterfaceCue("ZhamlaBattle_MagicCast");
                }
                var iMaxFlashiess = iBeamHappensAt + 16;
                // Before frame 92 (76 + 16), every even frame spawns one rising soul per player
                // within 18 px. Big souls need frames past 46 (92 × 0.5) and dark ones past 69 (92
                // × 0.75). Too-early rolls stay small. For example, frame 50 rolling 2 gives
                // small, while a roll of 3 always gives medium.
                if (iFirstPlayerSpawnEffect < iMaxFlashiess && (iFirstPlayerSpawnEffect % 2) == 0)
                {
                    int iSpawnMax = 1;
                    foreach (var itPlayerView in Program.game.dixPlayers.Values)
                    {
                        for (int i = 0; i < iSpawnMax; i++)
                        {
                            Vector2 v2Pt = itPlayerView.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * CAS.RandomInVisual.Next(18) * (new Vector2(1f, 0.7f)) + new Vector2(0, 3f);
                            var newSpawnSouly = SortedAnimated.SortedAnimatedEffects._HitEffect_LostSoulSpawn_Small;
                            int iRandomForSoul = CAS.RandomInVisual.Next(4);
                            if (iRandomForSoul == 1 && iFirstPlayerSpawnEffect > iMaxFlashiess * 0.5f)
                            {
                                newSpawnSouly = SortedAnimated.SortedAnimatedEffects._HitEffect_LostSoulSpawn_Big;
                            }
                            else if (iRandomForSoul == 2 && iFirstPlayerSpawnEffect > iMaxFlashiess * 0.75f)
                            {
                                newSpawnSouly = SortedAnimated.SortedAnimatedEffects._HitEffect_LostSoulSpawn_Dark;
                            }
                            else if (iRandomForSoul == 3)
                            {
                                newSpawnSouly = SortedAnimated.SortedAnimatedEffects._HitEffect_LostSoulSpawn_Medium;
                            }
                            Vector2 v2Vel = new Vector2(0f, -1f);
                            float fMaxSpeed = (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble());
                            int iEffectTotalTime = 40;
                            var xEffect = Program.game._EffectMaster_AddEffect(
                                new _Effect_MovingAnimated(v2Pt, newSpawnSouly, v2Vel * fMaxSpeed, iEffectTotalTime, 10, (float)1f, RenderMaster.SubRenderLayer.AboveSorted));
                            xEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.5f;
                        }
                    }
                }
                else if (iFirstPlayerSpawnEffect == iChestAppearsAt)
                {
                    // Reached only at frame 146 because the branch above is false from 92 on. It
                    // stops the timeline and sets every player's alpha back to 1.
                    iFirstPlayerSpawnEffect = 0;
                    foreach (var itPlayerView in Program.game.dixPlayers.Values)
                    {
                        itPlayerView.xEntity.xRenderComponent.fAlpha = 1f;
                    }
                }
            }
            // During the first 60 frames of a visit, a pending HUD gold add keeps
            // iArcadiaGoldAddCounter at 1.
            if (Program.game.xHUD.iArcadiaGoldAddAmount > 0 && iCounter < 60)
            {
                Program.game.xHUD.iArcadiaGoldAddCounter = 1;
            }
            // The NPC chosen at frame 60 answers at iBanterWithFriendsTarget (140 for the bishop,
            // otherwise the field's value) if it is within 300 px of the local player.
            if (iBanterWithFriendsCounter > 0)
            {
                iBanterWithFriendsCounter++;
                if (iBanterWithFriendsCounter == iBanterWithFriendsTarget)
                {
                    if (enBanterWithThisOne == NPCCodex.NPCTypes.Halloween_CandyWitch && DistanceToNPC(NPCCodex.NPCTypes.Halloween_CandyWitch) < 300)
                    {
                        var lsPossible = new List<string>() {
                            "TrunkBubbleArcadiaSpawnGreetCandy01_Reply01",
                            "TrunkBubbleArcadiaSpawnGreetCandy01_Reply02",
                            "TrunkBubbleArcadiaSpawnGreetCandy01_Reply03",
                        };
                        // Shuffles the candidates and takes the first, giving one reply chosen
                        // uniformly at random.
                        var sChosen = Utility.RandomizeList<string>(lsPossible, CAS.RandomInVisual)[0];
                        Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_CandyWitch].xTransform.v2Pos + new Vector2(4f, 0f),
                            sChosen, true, 140, 240, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
                        if (sChosen == "TrunkBubbleArcadiaSpawnGreetCandy01_Reply01")
                        {
                            bSpecialCandyBanter = true;
                        }
                    }
                    else if (enBanterWithThisOne == NPCCodex.NPCTypes.Halloween_Bishop && DistanceToNPC(NPCCodex.NPCTypes.Halloween_Bishop) < 300)
                    {
                        var xChatBubble = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                                                                            SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        // The dots emote shares the bishop's transform, so it moves with the
                        // bishop and is drawn 6 px right and 28 px above it.
                        xChatBubble.xRenderComponent.xTransform = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Bishop].xTransform;
                        xChatBubble.xRenderComponent.v2OffsetRenderPos = new Vector2(6, -28);
                    }
                    else if (enBanterWithThisOne == NPCCodex.NPCTypes.Winterland_Muffin && DistanceToNPC(NPCCodex.NPCTypes.Winterland_Muffin) < 300)
                    {
                        var lsPossible = new List<string>() {
                            "TrunkBubbleArcadiaSpawnGreetMuffin01_Reply01",
                            "TrunkBubbleArcadiaSpawnGreetMuffin01_Reply02",
                            "TrunkBubbleArcadiaSpawnGreetMuffin01_Reply03",
                        };
                        var sChosen = Utility.RandomizeList<string>(lsPossible, CAS.RandomInVisual)[0];
                        Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Winterland_Muffin].xTransform.v2Pos + new Vector2(0f, 7f),
                            sChosen, true, 140, 240, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
                    }
                    else if (enBanterWithThisOne == NPCCodex.NPCTypes.Evergrind_Gardener && DistanceToNPC(NPCCodex.NPCTypes.Evergrind_Gardener) < 300)
                    {
                        var lsPossible = new List<string>() {
                            "TrunkBubbleArcadiaSpawnGreetLuigi01_Reply01",
                            "TrunkBubbleArcadiaSpawnGreetLuigi01_Reply02",
                        };
                        var sChosen = Utility.RandomizeList<string>(lsPossible, CAS.RandomInVisual)[0];
                        Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Gardener].xTransform.v2Pos + new Vector2(0f, 0f),
                            sChosen, true, 140, 200, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
                    }

                }
                // Follow-up fires once, at banter frame 420, and only if the candy NPC is still
                // within 300 px.
                if (bSpecialCandyBanter && iBanterWithFriendsCounter == 420)
                {
                    if (DistanceToNPC(NPCCodex.NPCTypes.Halloween_CandyWitch) < 300)
                    {
                        Program.game._RogueLike_TrunkChat_ShowBubble("TrunkBubbleArcadiaSpawnGreetCandy01_Reply01_ReReply");
                    }
                }
            }
            // Runs once per visit, one second after entry if the game runs at 60 frames per
            // second.
            if (iCounter == 60)
            {
                // Every awarded trophy is sent to Steam again on each visit; trophies already sent
                // are not filtered out.
                if (SteamworksMan.bUsingSteam)
                {
                    foreach (var itTrophy in CAS.LocalPlayer.xJournalInfo.henAwardedTrophies)
                    {
                        SteamworksMan.Achieve(itTrophy);
                    }
                }
                var xRogueData = Program.game.xGlobalData.xLocalRoguelikeData;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    // A client that has neither accepted nor declined the gold transfer sees the
                    // transfer notice dialogue on every visit until it does.
                    if (!CAS.LocalRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_AcceptedOrDeclinedGoldTransfer))
                    {
                        Program.game._Dialogue_EnterWorldDialogue("Notice_TransferToNewArcadia");
                    }
                }
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // The server moves queued eggs, first in first out, into the world until three
                    // are shown or the queue is empty. For example, one egg shown and four queued
                    // draws two and leaves two queued. Each moved egg is announced as player
                    // action 39/1 with owner, spot and egg data.
                    while (dixPetEggsInWorld.Count < 3 && CAS.RogueLikeSession.lxEggsInServerQueue.Count > 0)
                    {
                        var xEgg = CAS.RogueLikeSession.lxEggsInServerQueue[0];
                        CreatePetEgg(xEgg);
                        CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Add(xEgg);
                        CAS.RogueLikeSession.lxEggsInServerQueue.RemoveAt(0);
                        OutMessage msgX = Program.game._Network_CreateMessage(NetworkMessageType.PlayerAction);
                        msgX.Write((byte)39);
                        msgX.Write((byte)1);
                        msgX.Write(false);
                        msgX.Write(xEgg.byPlayerOwner);
                        msgX.Write(xEgg.byCurrentSpot);
                        xEgg.Write(msgX);
                        Program.game._Network_SendMessage(msgX, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                    }
                }
                CheckForWaitingTrunkTip();
                if (!Program.game.xCutsceneMaster.bInCutscene)
                {
                    // Random banter needs the trunk option on, no tip or banter already queued, a
                    // plain return from a run (not arena, replay or end-run) and input not stolen.
                    // Otherwise a queued banter line is shown instead.
                    if (CAS.LocalRogueLikeData.bOption_TrunkActivated && sTrunkBanterOnSpawn == "" && sTrunkTipOnSpawn == "" && bReturnFromRun && !bReturnedFromArenaThing && !bReturnFromReplay && !bReturnedViaEndRun && Program.game.xStolenInput == null)
                    {
                        // The roll shadows the rand field. Out of 0 to 34: 0-1 bishop, 2-3 muffin,
                        // 4-5 candy, 6-7 gardener, 8-13 run score, 14-17 town size, 18-21 generic
                        // town (needs 8+ buildings). Rolls of 22 to 34 show nothing.
                        var rand = CAS.RandomInVisual.Next(35);
                        if (rand < 2)
                        {
                            // The bishop is looked up without a ContainsKey check and greets only
                            // when it has no quest to offer or update.
                            var npc = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Bishop] as NPC;
                            if (npc.enQuestAvailable == QuestCodex.QuestID.None && npc.enQuestUpdate == QuestCodex.QuestID.None)
                            {
                                if (Program.game._RogueLike_TryShowTrunkChat(new List<string>() { "TrunkBubbleArcadiaSpawnGreetBishop01" }, 100, true, "TBASGBi", true, 0, 174))
                                {
                                    enBanterWithThisOne = NPCCodex.NPCTypes.Halloween_Bishop;
                                    iBanterWithFriendsCounter = 1;
                                    iBanterWithFriendsTarget = 140;
                                }
                            }
                        }
                        else if (rand < 4)
                        {
                            if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.Winterland_Muffin))
                            {
                                if (Program.game._RogueLike_TryShowTrunkChat(new List<string>() { "TrunkBubbleArcadiaSpawnGreetMuffin01" }, 100, true, "TBASGMuf", true, 0, 174))
                                {
                                    enBanterWithThisOne = NPCCodex.NPCTypes.Winterland_Muffin;
                                    iBanterWithFriendsCounter = 1;
                                }
                            }
                        }
                        else if (rand < 6)
                        {
                            if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.Halloween_CandyWitch))
                            {
                                if (Program.game._RogueLike_TryShowTrunkChat(new List<string>() { "TrunkBubbleArcadiaSpawnGreetCandy01" }, 100, true, "TBASGCa", true, 0, 174))
                                {
                                    enBanterWithThisOne = NPCCodex.NPCTypes.Halloween_CandyWitch;
                                    iBanterWithFriendsCounter = 1;
                                }
                            }
                        }
                        else if (rand < 8)
                        {
                            if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.Evergrind_Gardener))
                            {
                                if (Program.game._RogueLike_TryShowTrunkChat(new List<string>() { "TrunkBubbleArcadiaSpawnGreetLuigi01" }, 100, true, "TBASGLu", true, 0, 174))
                                {
                                    enBanterWithThisOne = NPCCodex.NPCTypes.Evergrind_Gardener;
                                    iBanterWithFriendsCounter = 1;
                                }
                            }
                        }
                        else if (rand < 14)
                        {
                            // Compared with the top high score entry, which must exist. With a top
                            // score of 10000, a last run above 8000 counts as good. Below 5000
                            // counts as bad, but only if the floor reached is under the highest
                            // floor minus one: with a highest floor of 7, floor 5 qualifies and
                            // floor 6 does not. The two cases cannot both match.
                            if (iLastRunScore > Program.game.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[0].iScore * 0.8f)
                            {
                                Program.game._RogueLike_TryShowTrunkChat(new List<string>() {
                                                    "TrunkBubbleArcadiaSpawnGoodRun01",
                                                    "TrunkBubbleArcadiaSpawnGoodRun02",
                                                    "TrunkBubbleArcadiaSpawnGoodRun03"
                                                }, 60, true, "ArGoR", true, 0, -1);
                            }
                            if (iLastRunScore < Program.game.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[0].iScore / 2 && iLastRunFloor < (CAS.LocalRogueLikeData.iHighestFloor - 1))
                            {
                                Program.game._RogueLike_TryShowTrunkChat(new List<string>() {
                                                    "TrunkBubbleArcadiaSpawnBadRun01",
                                                    "TrunkBubbleArcadiaSpawnBadRun02",
                                                    "TrunkBubbleArcadiaSpawnBadRun03"
                                                }, 60, true, "ArBaR", true, 0, -1);
                            }
                        }
                        else if (rand < 18)
                        {
                            // Town size bands by building count: 0-4 is few, split by saved gold
                            // below or from 30000; 5-12 is medium; 13-16 is large; 17 is full.
                            int iTown = GetTotalBuildings();
                            if (iTown <= 4)
                            {
                                if (CAS.LocalRogueLikeData.iSavedGold < 30000)
                                {
                                    Program.game._RogueLike_TryShowTrunkChat(new List<string>() {
                                                    "TrunkBubbleArcadiaSpawnFewBuildingsNoMoney01",
                                                    "TrunkBubbleArcadiaSpawnFewBuildingsNoMoney02"
                                                }, 60, true, "Ah3", true, 0, -1);
                                }
                                else
                                {
                                    Program.game._RogueLike_TryShowTrunkChat(new List<string>() {
                                                    "TrunkBubbleArcadiaSpawnFewBuildingsHaveMoney01",
                                                    "TrunkBubbleArcadiaSpawnFewBuildingsHaveMoney02"
                                                }, 60, true, "Ah4", true, 0, -1);
                                }
                            }
                            else if (iTown <= 12)
                            {
                                Program.game._RogueLike_TryShowTrunkChat(new List<string>() {
                                                    "TrunkBubbleArcadiaSpawnMediumSizedTown01",
                                                    "TrunkBubbleArcadiaSpawnMediumSizedTown02",
                                                    "TrunkBubbleArcadiaSpawnMediumSizedTown03"
                                                }, 60, true, "Ah5", true, 0, -1);
                            }
                            else if (iTown < 17)
                            {
                                Program.game._RogueLike_TryShowTrunkChat(new List<string>() {
                                                    "TrunkBubbleArcadiaSpawnLargeSizedTown01",
                                                    "TrunkBubbleArcadiaSpawnLargeSizedTown02",
                                                    "TrunkBubbleArcadiaSpawnLargeSizedTown03"
                                                }, 60, true, "Ah6", true, 0, -1);
                            }
                            else
                            {
                                Program.game._RogueLike_TryShowTrunkChat(new List<string>() {
                                                    "TrunkBubbleArcadiaSpawnFullSizedTown01",
                                                    "TrunkBubbleArcadiaSpawnFullSizedTown02",
                                                    "TrunkBubbleArcadiaSpawnFullSizedTown03"
                                                }, 60, true, "Ah7", true, 0, -1);
                            }
                        }
                        else if (rand < 22 && GetTotalBuildings() >= 8)
                        {
                            Program.game._RogueLike_TryShowTrunkChat(new List<string>() {
                                                    "TrunkBubbleArcadiaSpawnGenericTown01",
                                                    "TrunkBubbleArcadiaSpawnGenericTown02",
                                                    "TrunkBubbleArcadiaSpawnGenericTown03"
                                                    }, 60, true, "Ah8", true, 0, -1);
                        }
                    }
                    else if (sTrunkBanterOnSpawn != "")
                    {
                        Program.game._RogueLike_TrunkChat_ShowBubble(sTrunkBanterOnSpawn);
                    }
                }
                // Each trophy below grants its item once. The item is recorded in
                // lenAquiredTransferrableItems before the pickup, so later visits skip it.
                if (xRogueData.lenCompletedQuests.Contains(QuestCodex.QuestID._RogueLikeQuest_OldmanRedGigaSlime))
                {
                    Program.game._Trophies_CheckTrophy(Trophies.TrophyTypes.RedTerror);
                }
                if (xRogueData.xStats.lenTrophies.Contains(Trophies.TrophyTypes.RedTerror) && !xRogueData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Hat_RedSlimeKingHat))
                {
                    xRogueData.lenAquiredTransferrableItems.Add(ItemCodex.ItemTypes._Hat_RedSlimeKingHat);
                    Program.game._Item_PickUp(ItemCodex.ItemTypes._Hat_RedSlimeKingHat, CAS.LocalPlayer, true);
                }
                if (xRogueData.xStats.lenTrophies.Contains(Trophies.TrophyTypes.SEvergrindFields) && !xRogueData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Hat_BoarHat))
                {
                    xRogueData.lenAquiredTransferrableItems.Add(ItemCodex.ItemTypes._Hat_BoarHat);
                    Program.game._Item_PickUp(ItemCodex.ItemTypes._Hat_BoarHat, CAS.LocalPlayer, true);
                }
                if (xRogueData.xStats.lenTrophies.Contains(Trophies.TrophyTypes.SFlyingFortress) && !xRogueData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Hat_PeckoHat))
                {
                    xRogueData.lenAquiredTransferrableItems.Add(ItemCodex.ItemTypes._Hat_PeckoHat);
                    Program.game._Item_PickUp(ItemCodex.ItemTypes._Hat_PeckoHat, CAS.LocalPlayer, true);
                }
                if (xRogueData.xStats.lenTrophies.Contains(Trophies.TrophyTypes.SSnowland) && !xRogueData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Hat_SnowbaccaHat))
                {
                    xRogueData.lenAquiredTransferrableItems.Add(ItemCodex.ItemTypes._Hat_SnowbaccaHat);
                    Program.game._Item_PickUp(ItemCodex.ItemTypes._Hat_SnowbaccaHat, CAS.LocalPlayer, true);
                }
                if (xRogueData.xStats.lenTrophies.Contains(Trophies.TrophyTypes.SPillarMountains) && !xRogueData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._KeyItem_BeeTamingFlower))
                {
                    xRogueData.lenAquiredTransferrableItems.Add(ItemCodex.ItemTypes._KeyItem_BeeTamingFlower);
                    Program.game._Item_PickUp(ItemCodex.ItemTypes._KeyItem_BeeTamingFlower, CAS.LocalPlayer, true);
                }
                if (xRogueData.xStats.lenTrophies.Contains(Trophies.TrophyTypes.STempleOfSeasons) && !xRogueData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Usable_FaeCharm))
                {
                    xRogueData.lenAquiredTransferrableItems.Add(ItemCodex.ItemTypes._Usable_FaeCharm);
                    Program.game._Item_PickUp(ItemCodex.ItemTypes._Usable_FaeCharm, CAS.LocalPlayer, true);
                }
                if (xRogueData.xStats.lenTrophies.Contains(Trophies.TrophyTypes.SHalloweenForest) && !xRogueData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Usable_GhostCharm))
                {
                    xRogueData.lenAquiredTransferrableItems.Add(ItemCodex.ItemTypes._Usable_GhostCharm);
                    Program.game._Item_PickUp(ItemCodex.ItemTypes._Usable_GhostCharm, CAS.LocalPlayer, true);
                }
            }
            if (iCounter == 0)
            {
                // Runs only on entering the town after a run, replay or arena practice. It ends
                // the in-run state and resets each player in player-number order before the
                // return-specific steps.
                if (bReturnFromRun || bReturnFromReplay || bReturnedFromArenaThing)
                {
                    Program.game.xGameSessionData.xRogueLikeSession.bInRun = false;
                    bDoReset = false;
                    var plvsPlayers = Program.game._Players_GetPlayersSortedByNumber();
                    for (int i = 0; i < plvsPlayers.Count; i++)
                    {
                        Program.game._Player_RogueLikeReset(plvsPlayers[i]);
                    }
                    if (bReturnFromRun)
                    {
                        // The run's game-over gold goes into the saved gold the player gets back
                        // (and to the HUD's "+gold"); its floor and score stay for the trunk's
                        // banter (the game-over screen drained iScore, its checksum holds three
                        // times the run's score). The next run starts from a new session.
                        CAS.LocalRogueLikeData.iSavedGold += CAS.RogueLikeSession.iTotalGoldRewardFromRun;
                        Program.game.xHUD.iArcadiaGoldAddAmount = CAS.RogueLikeSession.iTotalGoldRewardFromRun;
                        iLastRunFloor = CAS.RogueLikeSession.iCurrentFloor;
                        // For example, a checksum of 3000 gives a last-run score of 1000.
                        iLastRunScore = CAS.RogueLikeSession.xCurrentRunMetaData.chk_scoreChecksum / 3;
                        CAS.RogueLikeSession.NewSession();
                    }
                    // After any return, in-run money is replaced with the saved gold, which
                    // already includes this run's reward.
                    CAS.LocalPlayer.xInventory.SetMoney(CAS.LocalRogueLikeData.iSavedGold);

                    if (bReturnedFromArenaThing)
                    {
                        // The practice ends: each player gets back the look saved when it
                        // started (ArcadeModeArenaMenu.StartChallenge), over the practice
                        // snapshot's.
                        CAS.RogueLikeSession.bInArenaPractice = false;
                        foreach (KeyValuePair<PlayerView, GameSessionData.RogueLikeSession.SavedAppearance> kvSaved in CAS.RogueLikeSession.dxxSavedAppearances)
                        {
                            PlayerView xView = kvSaved.Key;
                            xView.xViewStats.bIsMale = kvSaved.Value.bIsMale;
                            xView.xEquipment.xClothingSet = kvSaved.Value.xSavedClothingSet;
                            xView.xEntity.xRenderComponent.RefreshColorShader(xView.xEquipment.xClothingSet);
                            // The save wrote _NoArmor for an empty style slot, which Null empties again.
                            Program.game._Item_Equipped(kvSaved.Value.enSavedHatStyle == ItemCodex.ItemTypes._NoArmor ? ItemCodex.ItemTypes.Null : kvSaved.Value.enSavedHatStyle, Equipment.EquipSlot.HatStyle, xView, false);
                            Program.game._Item_Equipped(kvSaved.Value.enSavedFacegearStyle == ItemCodex.ItemTypes._NoArmor ? ItemCodex.ItemTypes.Null : kvSaved.Value.enSavedFacegearStyle, Equipment.EquipSlot.FacegearStyle, xView, false);
                            // The hairdo is equipped as saved, with no _NoArmor mapping.
                            Program.game._Item_Equipped(kvSaved.Value.enSavedHairStyle, Equipment.EquipSlot.Hairdo, xView, false);
                        }
                        // Cleared so a later return does not apply these looks again.
                        CAS.RogueLikeSession.dxxSavedAppearances.Clear();
                    }
                    // The backup is taken after the run's gold was added to the saved gold.
                    if (bReturnFromRun)
                    {
                        Program.game._Saving_BackupRogue();
                    }
                    if (bReturnFromReplay)
                    {
                        // The next run starts from a new session, not from the replay's.
                        CAS.RogueLikeSession.NewSession();
                        foreach (PlayerView itPlayer in Program.game.dixPlayers.Values)
                        {
                            itPlayer.xEntity.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        // Only the player who owned the replay gets the cinema menu reopened, at
                        // the entry that was selected when it started.
                        if (Program.game.xShopMenu.xCinemaMenu.byPlayerOwningReplay == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                        {
                            Program.game.xShopMenu.bInMenu = true;
                            Program.game.xShopMenu.iOpenCloseCounter = 1;
                            Program.game.xShopMenu.iShopPosition = Program.game.xShopMenu.xCinemaMenu.iSelectedEntryOnStart;
                        }
                    }
                }
            }
            // This frame-0 step runs on every entry, not just returns: furniture comes out of its
            // box, key items are removed when their pet is not owned, and quests are checked.
            if (iCounter == 0)
            {
                Program.game._RogueLike_TakeFurnitureOutOfBox();
                if (!CAS.LocalRogueLikeData.deniPetsOwned.ContainsKey(NPCCodex.NPCTypes.Pet_Arcadia_RedSlime))
                {
                    CAS.LocalPlayer.xInventory.denxInventory.Remove(ItemCodex.ItemTypes._KeyItem_CursedRedApple);
                }
                if (!CAS.LocalRogueLikeData.deniPetsOwned.ContainsKey(NPCCodex.NPCTypes.Pet_Arcadia_WhiteRabby))
                {
                    CAS.LocalPlayer.xInventory.denxInventory.Remove(ItemCodex.ItemTypes._KeyItem_WhiteCarrot);
                }
                Program.game._NPC_CheckForQuests();
            }
            // Server poll every 60 frames while a start is pending. When every player has
            // answered, it starts the run. Otherwise it sends the start message again in its type
            // 0 or type 1 form, so a client that missed the first one still gets it.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && iStartRunState == 1 && iCounter % 60 == 0)
            {
                bool bSend = true;
                foreach (var itPlayerViewIndex in Program.game.dixPlayers.Keys)
                {
                    if (!liPlayerViewsReplies.Contains(itPlayerViewIndex))
                    { bSend = false; }
                }
                if (bSend)
                {
                    OnArcadiaRunStart();
                    Program.game._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                    iStartRunState = 0;
                }
                else
                {
                    OutMessage msg = CreateMessage();
                    if (bStartRunWithBishopChallenge)
                    {
                        msg.Write((byte)1);
                        msg.Write((byte)Program.game.xGameSessionData.xRogueLikeSession.enBishopChallengeActive);
                    }
                    else
                    {
                        msg.Write((byte)0);
                        msg.Write((ushort)Program.game.xGlobalData.WorldRelevantData.enActiveQuest);
                        msg.Write((ushort)Program.game.xGlobalData.WorldRelevantData.enCurseTreatSlot01);
                        msg.Write((ushort)Program.game.xGlobalData.WorldRelevantData.enCurseTreatSlot02);
                        msg.Write((ushort)Program.game.xGlobalData.WorldRelevantData.enCurseTreatSlot03);
                    }
                    SendMessage(msg);
                }
            }
            // With the aquarium built, a bubble rises every 40 frames from a random point in (7223
            // to 7398, 7090 to 7107). The last argument grows with depth: for example, y 7100
            // gives 80 + 10 × 2 = 100.
            if (CAS.Flags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Aquarium) && iCounter % 40 == 0)
            {
                var v2Pos = Utility.RandomizePositionInsideRectangle(new Rectangle(7223, 7090, 175, 17), CAS.RandomInVisual);
                var newSnowFlake = Program.game._EffectMaster_AddEffect(new _Effect_SnowFlakeAnimated(v2Pos, Utility.RandomizeAnEnumFromSelected(CAS.RandomInVisual, new SortedAnimated.SortedAnimatedEffects[] {
                                                                                    SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BigAquarium_BubbleSmall,
                                                                                    SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BigAquarium_BubbleMedium,
                                                                                    SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BigAquarium_BubbleBig,
                }), 0f, -0.5f, 210, 0.2f + ((float)CAS.RandomInVisual.NextDouble() * 0.5f), 80 + ((int)(v2Pos.Y - 7090)) * 2));
            }
            // Incremented last, so on the first Update after entering the town the frame-0 blocks
            // see 0.
            ++iCounter;
        }
        /// <summary>
        /// Update's return branch sets this to false; nothing else in this class reads it.
        /// </summary>
        public bool bDoReset = true;
        /// <summary>
        /// Night tint colour. ChangeTimeOfDay uses it times 0.5, which roughly halves every
        /// channel, alpha included, and uses times 0 for day.
        /// </summary>
        public Color cMultiplyAtNight = new Color(29, 55, 237);
        /// <summary>
        /// Toggles between day and night according to _Roguelike_IsNightInArcadia in CAS.Flags.
        /// With bInLevelLoad set, the bell and the day-to-night cue are skipped and the night tint
        /// is also copied into the level's cDark, so a level loading at night starts dark.
        /// </summary>
        public void ChangeTimeOfDay(bool bInLevelLoad = false)
        {
            if (!bInLevelLoad)
            {
                // The bell sounds at a fixed world point, (4309, 4221).
                Program.game.xSoundSystem.PlayCue("Clocktower_BellHit", new Vector2(4000, 4000) + new Vector2(309, 221));
            }
            if (!CAS.Flags.Contains(FlagCodex.FlagID._Roguelike_IsNightInArcadia))
            {
                // Only the level's first partition gets the overlay colour.
                var xPartition = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[0];
                xPartition.cOverlayColor = cMultiplyAtNight * 0.5f;
                if (bInLevelLoad)
                {
                    Program.game.xLevelMaster.xCurrentLevel.cDark = xPartition.cOverlayColor;
                }
                xClockTowerView.xRenderComponent.AsAnimated().SwitchAnimation(1);
                xClockTowerClock.xRenderComponent.AsAnimated().SwitchAnimation(1);
                // The night flag is added to, and removed from, both flag sets together.
                CAS.Flags.Add(FlagCodex.FlagID._Roguelike_IsNightInArcadia);
                CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_IsNightInArcadia);
                (Program.game.xLevelMaster.xCurrentLevel.lxBackgroundRenderComponents[0] as ParallaxRenderComponent).txTexture = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/ArcadiaParallax_Night");
                if (!bInLevelLoad)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Clocktower_DayToNight");
                }
                // Torches swap between day animations 10 and 11 and night animations 0 and 1;
                // torches showing any other animation keep it.
                for (int i = 0; i < lxTorchesThatSwitchAtNight.Count; i++)
                {
                    if (lxTorchesThatSwitchAtNight[i].xRenderComponent.AsAnimated().iActiveAnimation == 10)
                    {
                        lxTorchesThatSwitchAtNight[i].xRenderComponent.AsAnimated().SwitchAnimation(0);
                    }
                    if (lxTorchesThatSwitchAtNight[i].xRenderComponent.AsAnimated().iActiveAnimation == 11)
                    {
                        lxTorchesThatSwitchAtNight[i].xRenderComponent.AsAnimated().SwitchAnimation(1);
                    }
                }
                // Starts the ambience only if none is held, so toggling to night twice does not
                // stack cues.
                if (cueNightTimeAmbience == null)
                {
                    cueNightTimeAmbience = Program.game.xSoundSystem.PlayTrackableInterfaceCue("NightAmbience");
                }
            }
            else
            {
                var xPartition = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[0];
                xPartition.cOverlayColor = cMultiplyAtNight * 0;
                xClockTowerView.xRenderComponent.AsAnimated().SwitchAnimation(3);
                xClockTowerClock.xRenderComponent.AsAnimated().SwitchAnimation(0);
                CAS.Flags.Remove(FlagCodex.FlagID._Roguelike_IsNightInArcadia);
                CAS.WorldRogueLikeData.henActiveFlags.Remove(FlagCodex.FlagID._Roguelike_IsNightInArcadia);
                (Program.game.xLevelMaster.xCurrentLevel.lxBackgroundRenderComponents[0] as ParallaxRenderComponent).txTexture = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/ArcadiaParallax");
                Program.game.xSoundSystem.PlayInterfaceCue("Clocktower_NightToDay");
                for (int i = 0; i < lxTorchesThatSwitchAtNight.Count; i++)
                {
                    if (lxTorchesThatSwitchAtNight[i].xRenderComponent.AsAnimated().iActiveAnimation == 0)
                    {
                        lxTorchesThatSwitchAtNight[i].xRenderComponent.AsAnimated().SwitchAnimation(10);
                    }
                    if (lxTorchesThatSwitchAtNight[i].xRenderComponent.AsAnimated().iActiveAnimation == 1)
                    {
                        lxTorchesThatSwitchAtNight[i].xRenderComponent.AsAnimated().SwitchAnimation(11);
                    }
                }
                if (cueNightTimeAmbience != null)
                {
                    cueNightTimeAmbience.Stop();
                    cueNightTimeAmbience = null;
                }
            }
        }
        /// <summary>
        /// Marks every pending NPC as seen but shows and removes only the first notice. Further
        /// pending notices need further calls, such as instruction 4.
        /// </summary>
        public void CheckForNPCNotice()
        {
            if (Program.game.xHUD.NPCPresentationsPending)
            {
                for (int i = 0; i < Program.game.xHUD.lenNPCPresentationsPending.Count; i++)
                {
                    Program.game.xGlobalData.WorldRelevantData.henNPCSeen.Add(Program.game.xHUD.lenNPCPresentationsPending[i]);
                }
                Program.game._RogueLike_ShowNewNPCNotice(Program.game.xHUD.lenNPCPresentationsPending[0]);
                Program.game.xHUD.lenNPCPresentationsPending.RemoveAt(0);
            }
        }
        /// <summary>
        /// Handles instruction ids 0 to 6 and 8; other ids and afParams are ignored.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                iFirstPlayerSpawnEffect = 1;
            }
            else if (byInstructionID == 1)
            {
                // Full-screen 640 by 360 black overlay drawn above everything, faded in from alpha
                // 0 by a watcher.
                var xOverlay = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                xOverlay.fAlpha = 0f;
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xOverlay);
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xOverlay, 60, 1f, 0f, 0), true);
            }
            else if (byInstructionID == 2)
            {
                // Centred at (320, 180) with its own Camera, so world camera movement does not
                // move it.
                var xMessage = new StaticRenderComponent(RenderMaster.xLocalizedTextures.txArcadeMode_Build_AWhileLater, new TransformComponent(new Vector2(640, 360) / 2));
                xMessage.xCamera = new Camera();
                xMessage.fAlpha = 0f;
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xMessage);
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xMessage, 30, 1f, 0f, 0), true);
            }
            else if (byInstructionID == 3)
            {
                // Only the server or a solo game requests the Arcadia level change.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    byte byConnectionIdentifier = 0;
                    Program.GetTheGame()._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewArcadia), byConnectionIdentifier, 0,
                        -1, Level.ZoneEnum.None, false);
                }
            }
            else if (byInstructionID == 4)
            {
                CheckForNPCNotice();
            }
            else if (byInstructionID == 5)
            {
                // The flag is added to both the session and the world flags, and the potion cap is
                // set to 1. Instruction 8 does the same with the second flag and a cap of 2.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._Event_GetPotionFlaskFromRemedi);
                Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._Event_GetPotionFlaskFromRemedi);
                Program.game._Item_CreateItemGetWatcher(CAS.LocalPlayer, ItemCodex.ItemTypes._PotionType_EMPTY, 120);
                CAS.LocalPlayer.xInventory.iMaxPotions = 1;
            }
            else if (byInstructionID == 6)
            {
                Program.game._RogueLike_TrunkChat_ShowBubble("TrunkBubbleLetsGo01", 20, 180);
            }
            else if (byInstructionID == 8)
            {
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._Event_GetSecondPotionFlask);
                Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._Event_GetSecondPotionFlask);
                Program.game._Item_CreateItemGetWatcher(CAS.LocalPlayer, ItemCodex.ItemTypes._PotionType_EMPTY, 120);
                CAS.LocalPlayer.xInventory.iMaxPotions = 2;
            }
        }
        /// <summary>
        /// Connection ids of players who answered the current run start, including the host's own.
        /// </summary>
        public HashSet<long> liPlayerViewsReplies = new HashSet<long>();
        /// <summary>
        /// Default answer frame for the NPC banter; the bishop banter sets it to 140.
        /// </summary>
        int iBanterWithFriendsTarget = 190;
        NPCCodex.NPCTypes enBanterWithThisOne = NPCCodex.NPCTypes.NULL;
        /// <summary>
        /// Colliders currently registered for the farm gate; each gate change unregisters them all
        /// before registering its own.
        /// </summary>
        public List<Collider> lcolFarmGateColliders = new List<Collider>();
        /// <summary>
        /// Egg effects by iArcadiaID. The server's frame-60 loop keeps at most three here from its
        /// queue.
        /// </summary>
        public Dictionary<long, SortedAnimated> dixPetEggsInWorld = new Dictionary<long, SortedAnimated>();
        /// <summary>
        /// Next id for pets spawned here; starts at 10000 and is advanced by each call to the
        /// two-argument AddPet.
        /// </summary>
        public ushort iNPCIDForPets = 10000;
        /// <summary>
        /// Spawned town pets per owning PlayerView; the key set decides the owner count in the type
        /// 3 snapshot.
        /// </summary>
        public Dictionary<PlayerView, List<NPC>> dxlPetsInTown = new Dictionary<PlayerView, List<NPC>>();
        /// <summary>
        /// Torches whose animations ChangeTimeOfDay swaps between day and night.
        /// </summary>
        public List<SortedAnimated> lxTorchesThatSwitchAtNight = new List<SortedAnimated>();
        /// <summary>
        /// 70% black screen overlay behind the catalyst menu; Update sets its alpha.
        /// </summary>
        public RectangleRenderComponent rcDarkness = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black * 0.7f);
        private string _sTrunkTipOnSpawn = "";
        /// <summary>
        /// Read-only view of the queued tip; it is set through TryQueueTrunkTip.
        /// </summary>
        public string sTrunkTipOnSpawn { get { return _sTrunkTipOnSpawn; } }
        /// <summary>
        /// Spawn points for town pets while the gate is open; OnAdd fills it and AddPet picks from
        /// it.
        /// </summary>
        public List<Vector2> lv2AllowedPetSpots = new List<Vector2>();
        /// <summary>
        /// A non-empty value makes the frame-60 block show this bubble in place of the random
        /// banter.
        /// </summary>
        public string sTrunkBanterOnSpawn = "";
    }
}
