/*
 * Scripts a kitchen boss fight against a fridge enemy and the room around it. OnAdd builds the
 * table, examine spots and candidate burn rectangles. Update runs frame counters for the intro,
 * awakening and defeat sequences, the spear fence and each burn. OnInstruction takes numbered
 * instructions that move floor fires through tiny, small and big stages, break the table and count
 * inspections. The fire methods share recCurrentBurn, recNextBurn, iFiresLit and the fire lists.
 * The server forwards damage, defeat and fire choices to clients with the same instruction
 * numbers, so both sides run the same methods.
 */
using SoG;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Behaviours;

namespace Bagmen
{
    public class GhostShip_F2_KitchenFightBagman : Bagman
    {
        /// <summary>
        /// Filled in OnAdd in a fixed order, and Update indexes it by inspection number 0 to 3, so
        /// a trigger's position in the list is its inspection id; it stays empty when the
        /// inspections flag was already set.
        /// </summary>
        public List<ShowExamineIconTrigger> lxExamineTriggers = new List<ShowExamineIconTrigger>();
        public int iCounter;
        public Enemy xFridge;
        /// <summary>
        /// Candidate burn areas. They start as the left and right walls, TakeDamage adds the top
        /// and bottom walls on the second hit, and version 2 replaces them with 15 grid tiles.
        /// Entries are picked either by iFiresLit modulo Count or at random.
        /// </summary>
        public List<Rectangle> lrecRectangles = new List<Rectangle>();
        /// <summary>
        /// Fires pass through three lists: tiny fires queued by LightTinyFire, small fires made by
        /// PrepareFire, and big burning fires made by LightFire; each step clears the list it
        /// consumed.
        /// </summary>
        public List<SortedAnimated> lxTinyFires = new List<SortedAnimated>();
        public List<SortedAnimated> lxSmallFires = new List<SortedAnimated>();
        public List<SortedAnimated> lxBigFires = new List<SortedAnimated>();
        /// <summary>
        /// Counts fires lit; PrepareFire and LightFire take it modulo the rectangle count, so with
        /// left and right only the walls go left, right, left and so on.
        /// </summary>
        public int iFiresLit;
        public int iTimesDamaged;
        /// <summary>
        /// In version 3, the number of burn cycles allowed to stay before the oldest is put out;
        /// TakeDamage raises it by one per hit.
        /// </summary>
        public int iMaxBigFires = 1;
        /// <summary>
        /// The area that is burning or about to burn; LightFire and the Update damage check read
        /// it. Rectangle.Empty is the "not chosen yet" value that PrepareFire tests for
        /// recNextBurn.
        /// </summary>
        public Rectangle recCurrentBurn = Rectangle.Empty;
        public Rectangle recNextBurn = Rectangle.Empty;
        /// <summary>
        /// Table items and debris spawned when the table breaks; LightFire blackens and removes any
        /// entry whose position lies inside the burn.
        /// </summary>
        public List<SortedAnimated> lxStuffOnTable = new List<SortedAnimated>();
        public List<StaticRenderComponent> lxShadowsOfTableStuff = new List<StaticRenderComponent>();
        public int iIntroState;//0 Normal / 1 Intro 1 / 2 Intro 2 / 3 Defeat
        public int iIntroCounter;
        /// <summary>
        /// Inspection ids already done; being a set, a repeated report of the same id does not
        /// count twice toward the four needed.
        /// </summary>
        public HashSet<byte> lbyInspectionsDone = new HashSet<byte>();

        public SortedAnimated xChefHead;
        public BoxCollider colChefHead;

        public Rectangle recLeft;
        public Rectangle recRight;
        public Rectangle recTop;
        public Rectangle recBot;

        public DialogueInteractionTrigger xTableInteraction;

        public bool bVersion2;
        public bool bVersion3;

        /// <summary>
        /// One version-3 burn: its rectangle plus the big fires and attack phases that must be
        /// removed together when the burn expires.
        /// </summary>
        public class BurnCycle
        {
            public Rectangle recBurn = Rectangle.Empty;
            public List<SortedAnimated> lxBigFires = new List<SortedAnimated>();
            public List<AttackPhase> lxAttackPhases = new List<AttackPhase>();
        }
        /// <summary>
        /// Version 3 only: live burns, oldest first; Update expires index 0.
        /// </summary>
        public List<BurnCycle> lxCurrentBurns = new List<BurnCycle>();
        /// <summary>
        /// Attack phases of the current burn outside version 3, unregistered all at once when the
        /// burn ends.
        /// </summary>
        public List<AttackPhase> lxAttackPhases = new List<AttackPhase>();



        /// <summary>
        /// Zero means no burn; LightFire sets it to 1 and Update counts up, dealing fridge damage
        /// and ending the burn at 60.
        /// </summary>
        public int iFireBurnCounter;
        /// <summary>
        /// Melting animations that SearchAndDestroyIceStuff triggers when a burn nears them;
        /// entries flagged for destruction are pruned during that search.
        /// </summary>
        public List<Watchers.PeriodicalAnimationSwitch> lxIceAnimationSwitches = new List<Watchers.PeriodicalAnimationSwitch>();
        public StaticEnvironment xMidTable;
        /// <summary>
        /// Registered with the collision master only while the table exists; instruction 4
        /// deactivates it.
        /// </summary>
        public Collider colMidTable;

        /// <summary>
        /// Blocks the bottom of the room once the spear fence starts; registered as an outline
        /// collider and deactivated by instruction 7.
        /// </summary>
        public Collider colBotCollider;
        /// <summary>
        /// Zero means idle; setting it to 1 starts the fence build that Update advances.
        /// </summary>
        private int iSpearCounter;
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();

        /// <summary>
        /// Rebuilds room state from story flags each time the bagman is added, then picks the fight
        /// version from debug flags.
        /// </summary>
        public override void OnAdd()
        {
            //Table's collider (for spears)
            colBotCollider = new BoxCollider(276, 315, 99, 42);

            //If the fight is not won, the table is restored
            if (!CAS.Flags.Contains(FlagCodex.FlagID.X_Secret5_SideQuest_Ghostship_FridgeDefeated))
            {
                // Removing the crushed flag lets a lost fight be retried with an intact table.
                CAS.Flags.Remove(FlagCodex.FlagID.X_Secret5_SideQuest_Ghostship_TableCrushed);
            }

            //Acquire examine triggers
            if (!CAS.Flags.Contains(FlagCodex.FlagID.X_Secret5_SideQuest_Ghostship_FightInspectionsDone))
            {
                // The four triggers are added in inspection-id order 0 to 3; Update and the
                // inspection instructions rely on that order.
                ShowExamineIconTrigger xEx1 = Program.game._SpecialConditions_AddExamineIcon(new Vector2(299, 203), new Rectangle(255, 183, 79, 55), 1);
                this.lxExamineTriggers.Add(xEx1);

                ShowExamineIconTrigger xEx2 = Program.game._SpecialConditions_AddExamineIcon(new Vector2(387, 108), new Rectangle(336, 93, 92, 99), 1);
                this.lxExamineTriggers.Add(xEx2);

                ShowExamineIconTrigger xEx3 = Program.game._SpecialConditions_AddExamineIcon(new Vector2(445, 140), new Rectangle(406, 114, 89, 114), 1);
                this.lxExamineTriggers.Add(xEx3);

                ShowExamineIconTrigger xEx4 = Program.game._SpecialConditions_AddExamineIcon(new Vector2(239, 103), new Rectangle(175, 86, 120, 90), 1);
                this.lxExamineTriggers.Add(xEx4);
            }


            //The table. It exists until the fridge is defeated
            if (!CAS.Flags.Contains(FlagCodex.FlagID.X_Secret5_SideQuest_Ghostship_FridgeDefeated) || CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                // In the refight arena the table is always rebuilt, even after the fridge has been
                // beaten.
                this.xMidTable = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/PropsF2/Kitchen_MidTable", new Vector2(269, 204), new Vector2(6, 18));
                this.colMidTable = new BoxCollider(new Rectangle(260, 203, 67, 26));
                Program.game.xCollisionMaster.RegisterStaticCollider(colMidTable);
            }

            


            //Fill the possible Fire areas
            this.recLeft = new Rectangle(220, 192, 37, 46);
            this.recRight = new Rectangle(383, 192, 37, 46);
            this.recTop = new Rectangle(262, 152, 116, 28);
            this.recBot = new Rectangle(262, 252, 116, 28);
            // Only the side walls are candidates at first; TakeDamage appends recTop and recBot on
            // the second hit, outside version 2.
            this.lrecRectangles.Add(recLeft);
            this.lrecRectangles.Add(recRight);

            //Fight version from debug flags
            if (CAS.IsDebugFlagSet("fridge2"))
            {
                this.bVersion2 = true;
            }
            else if (CAS.IsDebugFlagSet("fridge3"))
            {
                this.bVersion3 = true;
            }
            else
            {
                this.bVersion3 = false;
            }
            // Version 2 splits one large area into a 5 by 3 grid, x outer and y inner, so list
            // index is i * 3 + j.
            if (this.bVersion2)
            {
                this.lrecRectangles.Clear();

                Rectangle recUltimate = new Rectangle(198, 171, 248, 116);
                int iTilesX = 5;
                int iTilesY = 3;
                for (int i = 0; i < iTilesX; i++)
                {
                    for (int j = 0; j < iTilesY; j++)
                    {
                        // Integer division gives tiles of 248/5 = 49 by 116/3 = 38, so tile (1,2)
                        // is (247, 247, 49, 38); the leftover 3 pixels on the right and 2 at the
                        // bottom belong to no tile.
                        this.lrecRectangles.Add(new Rectangle(recUltimate.Left + (i * (recUltimate.Width / iTilesX)), recUltimate.Top + (j * (recUltimate.Height / iTilesY)), recUltimate.Width / iTilesX, recUltimate.Height / iTilesY));
                    }
                }
            }
        }

        /// <summary>
        /// The null check makes repeated calls do nothing, so instruction 21 can arrive more than
        /// once.
        /// </summary>
        public void CreateBruleHead()
        {
            if (this.xChefHead != null)
            {
                return;
            }
            Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();
            //Idle
            dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Ghost Ship/Chef/Idle/HeadShocked"), new Vector2(12, 23), 4, 1, 19, 27, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);

            this.xChefHead = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(174, 145), 0, dixAnim));
            this.xChefHead.bDestroyAtEnd = false;
            this.xChefHead.xRenderComponent.AsAnimated().TurnToTwilightOnly();
            // Pos is (174, 145), so the blocking collider is (162, 141, 24, 8), a thin strip at
            // the head's base.
            this.colChefHead = new BoxCollider((int)this.xChefHead.xTransform.v2Pos.X - 12, (int)this.xChefHead.xTransform.v2Pos.Y - 4, 24, 8);
            Program.game.xCollisionMaster.RegisterStaticCollider(this.colChefHead);

            FlagInteractionTrigger xTrig = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Ghostship_FinalKitchenBruleHead, Vector2.Zero) as FlagInteractionTrigger;
            // The pickup area is a 32 by 32 square centred on the head, (158, 129, 32, 32), and it
            // sets the pick-up flag when used.
            xTrig.SetInfo(new BoxCollider(new Rectangle((int)this.xChefHead.xTransform.v2Pos.X - 16, (int)this.xChefHead.xTransform.v2Pos.Y - 16, 32, 32)), 0, FlagCodex.FlagID._SideQuest_GhostShip_PickUpBrulesHead);
            xTrig.colInteractCollider.ibitLayers = Utility.CreateIntMask(1);
            xTrig.bIsPlate = false;
            xTrig.bClientForwardOnly = true;
        }

        /// <summary>
        /// Runs every frame. Both counters increase first, so the intro branches test values one
        /// higher than the frame they were reset on.
        /// </summary>
        public override void Update()
        {
            this.iCounter++;
            this.iIntroCounter++;

            //Inspections
            if (!CAS.Flags.Contains(FlagCodex.FlagID.X_Secret5_SideQuest_Ghostship_FightInspectionsDone))
            {
                // While the inspections flag is unset, each not-yet-done examine trigger is fired
                // every frame to keep its icon showing; ids index lxExamineTriggers directly.
                for (byte y = 0; y < 4; y++)
                {
                    if (!this.lbyInspectionsDone.Contains(y))
                    {
                        this.lxExamineTriggers[y].OnTrigger();
                    }
                }
            }


            //Spears
            if (iSpearCounter > 0)
            {
                // The fence grows one spear every 6 frames: counter 6 gives iF 0 at x 296, and
                // counter 48 gives iF 7 at x 345. After eight spears the counter resets to 0.
                iSpearCounter++;
                if (iSpearCounter % 6 == 0)
                {
                    int iF = (iSpearCounter / 6) - 1;
                    lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(296 + (7 * iF), 312), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small)));
                    if (iF >= 7)
                    {
                        this.iSpearCounter = 0;
                    }
                }
            }



            //Intro 1-1
            if (this.iIntroState == 1)
            {
                // Intro state 1, the waiting stance. Instruction 10 starts it at -30, so the
                // animation switch comes 31 frames later; instruction 5 starts it at 0, so the
                // switch comes on the next frame.
                if(this.iIntroCounter == 1)
                {
                    this.xFridge.xRenderComponent.SwitchAnimation(201);
                }
                if (this.iIntroCounter == 118)
                {
                    // A circular explosion at the fridge that stuns but marks itself non-damaging.
                    _EnemySpells_ArbitraryCircularExplosion xExpl = Program.game._Spells_CreateArbitraryCircularExplosion(this.xFridge.xTransform.v2Pos, 30, 0, 30);
                    xExpl.xAttackPhasePlayer.xStats.enNonDamaging = AttackStats.NonDamaging.True_WithHitStun;
                }
                if (this.iIntroCounter == 140)
                {
                    // From frame 140, a player entering a radius-20 circle around the fridge sets
                    // the table-crushed flag; the trigger does not run on clients.
                    GroundFlagTrigger xTrig = new GroundFlagTrigger(FlagCodex.FlagID.X_Secret5_SideQuest_Ghostship_TableCrushed, new SphereCollider(20, Vector2.Zero, new TransformComponent(this.xFridge.xTransform.v2Pos)), new List<Collider>());
                    xTrig.bCheckVsPlayers = true;
                    xTrig.bRunOnClients = false;
                    xTrig.bGatherFriends = false;
                    Program.game.xLevelMaster.lxSceneTriggers.Add(xTrig);
                }
            }
            //Intro 2-1
            else if (this.iIntroState == 2)
            {
                // State 2, the awakening, plays its animation and a stun blast and then hands the
                // fridge to its AI.
                if (this.iIntroCounter == 1)
                {
                    this.xFridge.xRenderComponent.SwitchAnimation(202);
                }
                if (this.iIntroCounter == 10)
                {
                    _EnemySpells_ArbitraryCircularExplosion xExpl = Program.game._Spells_CreateArbitraryCircularExplosion(this.xFridge.xTransform.v2Pos, 30, 0, 30);
                    xExpl.xAttackPhasePlayer.xStats.enNonDamaging = AttackStats.NonDamaging.True_WithHitStun;
                }
                int iH = 60;
                if (this.iIntroCounter == iH)
                {
                    // At frame 60 the AI is switched on in its jump action with table crushing
                    // enabled; before this the fridge is only animated.
                    this.xFridge.xRenderComponent.SwitchAnimation(3);
                    (this.xFridge.xBehaviour as LivingFridgeAI).enCurrentAction = LivingFridgeAI.Action.IntroJump;
                    (this.xFridge.xBehaviour as LivingFridgeAI).bCrushTableOnJump = true;
                    this.xFridge.xBehaviour.bActive = true;
                }
            }
            else if (this.iIntroState == 3)
            {
                // State 3 is the defeat sequence that Defeated starts from zero.
                if (this.iIntroCounter == 60)
                {
                    this.xFridge.xRenderComponent.SwitchAnimation(300);
                    // Every player is combat-revived at frame 60 of the defeat sequence.
                    foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
                    {
                        PlayerView xPlayer = xView;
                        Program.GetTheGame()._Player_CombatRevivePlayer(xPlayer);
                    }
                }
                if(this.iIntroCounter == 244)
                {
                    this.xFridge.xRenderComponent.SwitchAnimation(301);
                }
                if(this.iIntroCounter == 254)
                {
                    _EnemySpells_ArbitraryCircularExplosion xExpl = Program.game._Spells_CreateArbitraryCircularExplosion(this.xFridge.xTransform.v2Pos, 30, 0, 30);
                    xExpl.xAttackPhasePlayer.xStats.enNonDamaging = AttackStats.NonDamaging.True_WithHitStun;
                }
                if (this.iIntroCounter == 300)
                {
                    // At frame 300 a radius-5 trigger, offset 5 pixels down from the fridge, sets
                    // the defeated flag when a player touches it.
                    GroundFlagTrigger xTrig = new GroundFlagTrigger(FlagCodex.FlagID.X_Secret5_SideQuest_Ghostship_FridgeDefeated, new SphereCollider(5, new Vector2(0,5), new TransformComponent(this.xFridge.xTransform.v2Pos)), new List<Collider>());
                    xTrig.bCheckVsPlayers = true;
                    xTrig.bRunOnClients = false;
                    xTrig.bGatherFriends = false;
                    Program.game.xLevelMaster.lxSceneTriggers.Add(xTrig);
                }
            }
            else if(this.iIntroState == 10)
            {
                // The decrement cancels the increment at the top, so this state's timer is frozen
                // during a cutscene.
                if(Program.game.xCutsceneMaster.bInCutscene)
                {
                    this.iIntroCounter--;
                }
                // At frame 8 the fence starts and the state jumps to 2 with the counter at 20, so
                // state 2's frame 1 and frame 10 events are skipped and the AI starts 40 frames
                // later.
                if(this.iIntroCounter == 8)
                {
                    this.iSpearCounter = 1;
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colBotCollider);
                    this.iIntroState = 2;
                    this.iIntroCounter = 20;
                }
            }

            //Fire burn (wall)
            if (this.iFireBurnCounter > 0)
            {
                // Burn timer: counts from 1 up to 60, when the burn damages the fridge and is put
                // out.
                this.iFireBurnCounter++;
                int iLerpLength = 1;
                if (this.bVersion3)
                {
                    // Version 3 checks every live burn; other versions check only recCurrentBurn.
                    iLerpLength = this.lxCurrentBurns.Count;
                }


                for (int s = 0; s < iLerpLength; s++)
                {
                    Rectangle recNow = this.recCurrentBurn;
                    if (this.bVersion3)
                    {
                        recNow = this.lxCurrentBurns[s].recBurn;
                    }
                    // Uses the fridge's position rounded to a point, so only its origin needs to
                    // be inside the burn.
                    bool bIn = recNow.Contains(Utility.Vector2ToPoint(this.xFridge.xTransform.v2Pos));
                    if (bIn)
                    {
                        if (this.cueBurnDamage == null)
                        {
                            // The damage cue starts once per burn; the else branch below clears it
                            // after it stops playing.
                            this.cueBurnDamage = Program.game.xSoundSystem.PlayCue("Fridge_Damaged", this.xFridge.xTransform);
                        }
                        if (this.iFireBurnCounter % 10 == 0)
                        {
                            // Every 10 frames a red ghost image is drawn with alpha rising with
                            // the timer, 0.7 × 30/60 = 0.35 at frame 30, and the burn clears any
                            // ice around it again.
                            VFX_GenericGhostImage xG = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xFridge.xTransform.v2Pos, this.xFridge.xRenderComponent, Color.Red, 0.03f, 0.7f * (this.iFireBurnCounter / 60f), 0.1f));
                            xG.xRenderComponent.fVirtualHeight = 10;
                            //Search and destroy ice stuff
                            this.SearchAndDestroyIceStuff(recNow);
                        }
                        // While the fridge stands in fire during its Chillin action, its AI
                        // counter is held at zero.
                        if ((this.xFridge.xBehaviour as LivingFridgeAI).enCurrentAction == LivingFridgeAI.Action.Chillin)
                        {
                            (this.xFridge.xBehaviour as LivingFridgeAI).iCounter = 0;
                        }
                    }
                    // Damage comes only at frame 60 and only on non-clients; clients get the same
                    // TakeDamage through instruction 12.
                    if (this.iFireBurnCounter == 60)
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            if (bIn)
                            {
                                this.TakeDamage();
                            }
                        }
                    }
                }

                //Big fire particles
                if ((this.iFireBurnCounter % 1 == 0) && (this.lxBigFires.Count > 0))
                {
                    // Smoke puffs rise from a randomly chosen big fire, with a small random
                    // offset, using the visual random source so logic stays in step across the
                    // network.
                    SortedAnimated xG = this.lxBigFires[CAS.RandomInVisual.Next(this.lxBigFires.Count)];
                    SortedAnimated xShlav = Program.game._EffectMaster_AddEffect(new SortedAnimated(xG.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_SmokeDarkSmallOneshot));
                    xShlav.xRenderComponent.v2OffsetRenderPos.Y = -10 - CAS.RandomInVisual.Next(6);
                    xShlav.xRenderComponent.v2OffsetRenderPos.X = -1 + CAS.RandomInVisual.Next(3);
                    xShlav.xRenderComponent.fVirtualHeight = 3;
                }


                //End of burn
                if (this.iFireBurnCounter >= 60)
                {
                    //clear out all fires
                    if (!this.bVersion3)
                    {
                        // Outside version 3 every big fire scales out and every attack phase is
                        // unregistered, so only one burn exists at a time.
                        foreach (SortedAnimated xAn in this.lxBigFires)
                        {
                            Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xAn.xRenderComponent, 4, xAn.xRenderComponent.fScale, true, 0, (xAn)), false);
                        }
                        this.lxBigFires.Clear();
                        this.iFireBurnCounter = 0;
                        foreach (AttackPhase xPhase in this.lxAttackPhases)
                        {
                            xPhase.UnregisterCurrent();
                        }
                        this.lxAttackPhases.Clear();
                    }
                    else
                    {
                        // Version 3 removes only the oldest burn, and only when the live count has
                        // reached iMaxBigFires. Example: with the maximum at 2 and one burn live,
                        // nothing is removed and the fires stay.
                        if (this.lxCurrentBurns.Count >= this.iMaxBigFires)
                        {
                            foreach (SortedAnimated xAn in this.lxCurrentBurns[0].lxBigFires)
                            {
                                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xAn.xRenderComponent, 4, xAn.xRenderComponent.fScale, true, 0, (xAn)), false);
                            }
                            foreach (AttackPhase xPhase in this.lxCurrentBurns[0].lxAttackPhases)
                            {
                                xPhase.UnregisterCurrent();
                            }
                            this.lxCurrentBurns.RemoveAt(0);
                        }
                        this.iFireBurnCounter = 0;
                    }
                }
            }
            else
            {
                // With no burn running, the damage cue is dropped once it has stopped playing, so
                // the next burn can start a new one.
                if (this.cueBurnDamage != null)
                {
                    if (!this.cueBurnDamage.IsPlaying)
                    {
                        this.cueBurnDamage.Stop();
                        this.cueBurnDamage = null;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on server and client alike; only the HP loss and the defeat check are kept off
        /// clients, and the server forwards the rest through instruction 12.
        /// </summary>
        public void TakeDamage()
        {
            Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xFridge.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA)).xRenderComponent.fVirtualHeight = 20;

            // The guard is cleared only around the 999-damage call and set again at once, so other
            // hits keep meeting it.
            this.xFridge.xBaseStats.bUltimateGuard = false;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Program.game._Enemy_TakeArbitraryDamage(this.xFridge, 999, 0);
            }
            this.xFridge.xBaseStats.bUltimateGuard = true;
            this.iTimesDamaged++;
            // Each hit lets one more burn stay in version 3.
            this.iMaxBigFires = this.iMaxBigFires + 1;
            this.xFridge.xRenderComponent.SwitchAnimation(10);

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(12);
            }

            // On clients HP is not reduced here, and victory comes through instruction 13 instead.
            if (this.xFridge.xBaseStats.iHP <= 0)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.Defeated();
                }
            }

            // The second hit adds the top and bottom walls to the candidate list; version 2 keeps
            // its grid unchanged.
            if (this.iTimesDamaged == 2)
            {
                if (!this.bVersion2)
                {
                    this.lrecRectangles.Add(this.recTop);
                    this.lrecRectangles.Add(this.recBot);
                }
            }
        }

        /// <summary>
        /// Switches to the defeat timeline; the song change is skipped in the refight arena.
        /// </summary>
        public void Defeated()
        {
            if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                Program.game.xSoundSystem.QueueSong("GhostShip");
            }
            
            // Resets the timeline so Update runs state 3 events from frame 1.
            this.iIntroState = 3;
            this.iIntroCounter = 0;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(13);
            }

            if (this.cueFireprepareLoop != null)
            {
                this.cueFireprepareLoop.Stop();
                // Stops any fire-prepare loop that is still playing, since no fire will be lit
                // after defeat.
                this.cueFireprepareLoop = null;
            }
        }

        /// <summary>
        /// Two passes: entities positioned inside rec are destroyed, then animation switches are
        /// checked against a rec grown by 20 pixels on each side.
        /// </summary>
        public void SearchAndDestroyIceStuff(Rectangle rec)
        {
            //Search for ice blocks/crates in this particular area
            foreach (DynamicEnvironment xEnv in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                if (rec.Contains(Utility.Vector2ToPoint(xEnv.xTransform.v2Pos)))
                {
                    // Crates are destroyed outright, while slippery surfaces are only flagged for
                    // later removal.
                    if(xEnv is DamagingCrateArchetype)
                    {
                        (xEnv as DamagingCrateArchetype).Destroy();
                    }
                    if (xEnv is SlipperySurface)
                    {
                        (xEnv as SlipperySurface).bToBeDestroyed = true;
                    }
                }
            }
            // Rectangle is a struct passed by value, so growing it here leaves the caller's
            // rectangle unchanged. Example: recLeft (220, 192, 37, 46) becomes (200, 172, 77, 86)
            // for the melt check.
            rec.X -= 20;
            rec.Y -= 20;
            rec.Width += 40;
            rec.Height += 40;
            //Melting animations
            for (int i = 0; i < this.lxIceAnimationSwitches.Count; i++)
            {
                Watchers.PeriodicalAnimationSwitch xSw = this.lxIceAnimationSwitches[i];
                if (xSw.bToBeDestroyed)
                {
                    // Flagged switches are pruned as they are found; i-- keeps the next element
                    // from being skipped.
                    this.lxIceAnimationSwitches.RemoveAt(i--);
                    continue;
                }
                if (rec.Contains(Utility.Vector2ToPoint(xSw.rc.xTransform.v2Pos)))
                {
                    xSw.Trigger();
                    // Each switch triggers once and is then flagged, so the next search removes
                    // it.
                    xSw.bToBeDestroyed = true;
                }
            }
        }

        /// <summary>
        /// Loop cue kept from PrepareFire until LightFire replaces it with the blast cue, or until
        /// Defeated or a new PrepareFire stops it.
        /// </summary>
        public SoundSystem.CueWrapper cueFireprepareLoop;
        public SoundSystem.CueWrapper cueBurnDamage;

        /// <summary>
        /// Prepares the next burn without lighting it. Version 2 promotes tiny fires already placed
        /// by LightTinyFire; other versions lay a fixed grid of small fires on a wall. An index of
        /// 0 or more forces a rectangle, which is how clients replay the server's choice.
        /// </summary>
        public void PrepareFire(int iUseRec = -1)
        {
            if (this.bVersion2)
            {
                // Before the first LightTinyFire there is no next rectangle, so version 2 does
                // nothing.
                if(this.recNextBurn == Rectangle.Empty)
                {
                    return;
                }

                // Each tiny fire scales out and a scaled-down big-fire effect takes its place as a
                // small fire.
                foreach (SortedAnimated xAn in this.lxTinyFires)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xAn.xRenderComponent, 4, xAn.xRenderComponent.fScale, true, 0, (xAn)), false);

                    SortedAnimated xAnim = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAn.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaFireBig));
                    xAnim.xRenderComponent.fScale = 0.4f;
                    this.lxSmallFires.Add(xAnim);
                }
                this.lxTinyFires.Clear();

                this.recCurrentBurn = this.recNextBurn;
            }
            else
            {
                // The rectangle comes from iFiresLit modulo the count, and LightFire later reads
                // the same index because iFiresLit is not changed in between.
                int iRecNumber = this.iFiresLit % this.lrecRectangles.Count;
                Rectangle rec = this.lrecRectangles[iRecNumber];
                // Setting iFiresLit to the forced index keeps the client's later LightFire on the
                // same rectangle as the server.
                if (iUseRec >= 0)
                {
                    rec = this.lrecRectangles[iUseRec];
                    this.iFiresLit = iUseRec;
                }
                
                //Search and destroy ice stuff
                this.SearchAndDestroyIceStuff(rec);


                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // Sends the index so clients can run this method with it through instruction
                    // 11.
                    this.SendNetworkInstruction(11, iRecNumber);
                }
                List<Vector2> lv = new List<Vector2>();
                Vector2 v2Start;
                int iMaxX;
                int iMaxY;
                //One of 4 walls
                if (rec == this.recLeft)
                {
                    // The wall is found by comparing values with the four stored rectangles; any
                    // other rectangle, such as a version-2 tile, falls to the bottom-wall layout.
                    v2Start = new Vector2(228, 200);
                    iMaxX = 3;
                    iMaxY = 5;
                }
                else if (rec == this.recRight)
                {
                    v2Start = new Vector2(391, 200);
                    iMaxX = 3;
                    iMaxY = 5;
                }
                else if (rec == this.recTop)
                {
                    v2Start = new Vector2(270, 160);
                    iMaxX = 11;
                    iMaxY = 3;
                }
                else//Bottom wall
                {
                    v2Start = new Vector2(270, 260);
                    iMaxX = 11;
                    iMaxY = 3;
                }
                // Stops any earlier loop first, so only one prepare loop plays at a time.
                if (this.cueFireprepareLoop != null)
                {
                    this.cueFireprepareLoop.Stop();
                    this.cueFireprepareLoop = null;
                }
                // The cue sits at the grid's middle; for the left wall that is (228, 200) + (10,
                // 18) = (238, 218).
                this.cueFireprepareLoop = Program.game.xSoundSystem.PlayCue("Fridge_FloorFirePrepareLoop", v2Start + new Vector2((iMaxX / 2) * 10, (iMaxY / 2) * 9));
                // Fires are spaced 10 pixels across and 9 down: 3 by 5 = 15 on a side wall, 11 by
                // 3 = 33 on the top or bottom wall.
                for (int i = 0; i < iMaxX; i++)
                {
                    for (int j = 0; j < iMaxY; j++)
                    {
                        lv.Add(v2Start + new Vector2(10 * i, 9 * j));
                    }
                }
                foreach (Vector2 v2 in lv)
                {
                    Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();
                    //Start animation
                    dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/FireFloor/Fire"), new Vector2(6, 22), 4, 5, 12, 24, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);
                    // The start animation clamps and at its end plays animation 1, the loop.
                    dixAnim[0].lxAnimationInstructions = new List<AnimationInstruction> { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)) };
                    //Loop animation
                    dixAnim[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/FireFloor/Fire"), new Vector2(6, 22), 4, 2, 12, 24, 60, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);

                    SortedAnimated xAn = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2, 0, dixAnim));
                    this.lxSmallFires.Add(xAn);
                }
            }
        }

        /// <summary>
        /// Lights the prepared burn: clears ice and burns table items in it, turns every small fire
        /// into a big one, and registers one attack phase covering the whole rectangle. Version 3
        /// groups the fires and phase into a new BurnCycle.
        /// </summary>
        public void LightFire()
        {
            BurnCycle xBurn = null;

            if (!this.bVersion2)
            {
                // Version 2 already set recCurrentBurn from recNextBurn in PrepareFire.
                this.recCurrentBurn = this.lrecRectangles[this.iFiresLit % this.lrecRectangles.Count];
            }
            if (this.bVersion3)
            {
                xBurn = new BurnCycle();
                xBurn.recBurn = this.recCurrentBurn;
            }

            //Search and destroy ice stuff
            this.SearchAndDestroyIceStuff(this.recCurrentBurn);
            //Search for items on the table
            for (int i = 0; i < this.lxStuffOnTable.Count; i++)
            {
                // Items inside the burn fade to black and leave the list; i-- keeps the next
                // element from being skipped after RemoveAt.
                if (this.recCurrentBurn.Contains(Utility.Vector2ToPoint(this.lxStuffOnTable[i].xTransform.v2Pos)))
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.LerpToColor(lxStuffOnTable[i].xRenderComponent, Color.Black, 12, 12, true), true);
                    this.lxStuffOnTable.RemoveAt(i--);
                    continue;
                }
            }
            


            // Moves the wall rotation on after this rectangle has been picked.
            this.iFiresLit++;

            //Upscale fire
            foreach (SortedAnimated xAn in this.lxSmallFires)
            {
                // Each small fire is replaced at the same spot by a three-animation fire: start,
                // loop, stop.
                xAn.bToBeDestroyed = true;//small fire destroy
                Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();
                //Start animation
                dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/FireFloor/Fire"), new Vector2(6, 22), 4, 4, 12, 24, 84, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);
                dixAnim[0].lxAnimationInstructions = new List<AnimationInstruction> { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)) };
                //Loop animation
                dixAnim[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/FireFloor/Fire"), new Vector2(6, 22), 4, 2, 12, 24, 132, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                //Stop loop animation
                dixAnim[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/FireFloor/Fire"), new Vector2(6, 22), 4, 7, 12, 24, 156, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);

                SortedAnimated xAnim = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xAn.xTransform.v2Pos, 0, dixAnim));




                if (!this.bVersion3)
                {
                    this.lxBigFires.Add(xAnim);
                }
                else
                {
                    xBurn.lxBigFires.Add(xAnim);
                }
            }
            this.lxSmallFires.Clear();
            // The blast cue plays where the prepare loop was placed, and then that loop stops.
            if (this.cueFireprepareLoop != null)
            {
                Program.game.xSoundSystem.PlayCue("Fridge_FloorFireBlasting", this.cueFireprepareLoop.GetPosition());
                this.cueFireprepareLoop.Stop();
                this.cueFireprepareLoop = null;
            }

            // Starts the Update burn timer that ends this burn at 60.
            this.iFireBurnCounter = 1;
            //Attack phase
            AttackPhase xPh = new AttackPhase(new EntityShell(Utility.PointToVector2(this.recCurrentBurn.Center)));
            // The phase hits players and neutrals.
            xPh.lenLayers.Add(Collider.ColliderLayers.Players);
            xPh.lenLayers.Add(Collider.ColliderLayers.Neutrals);

            // The hitbox is the full burn rectangle, not the individual flame sprites.
            BoxCollider col = new BoxCollider(this.recCurrentBurn);
            xPh.lxCurrentColliders.Add(col);
            col.xAttackPhase = xPh;
            col.bIsLarge = false;
            col.bIsFlying = false;
            col.ibitLayers = 1;
            xPh.xStats.iBreakingPower = 9;
            xPh.xStats.fKnockBack = 35;
            if (this.xFridge != null)
            {
                // The fire's damage uses the fridge's attack stat when a fridge is set.
                xPh.xStats.iBaseDamage = this.xFridge.xBaseStats.iATK;
            }
            xPh.xStats.enAttackElement = AttackStats.Element.Neutral;
            xPh.xStats.enAttackType = AttackStats.Type.Physical;
            xPh.xStats.bIgnoreShield = true;
            // With hit memory off, the same target can be hit again during one burn.
            xPh.xStats.bRememberHitEntities = false;
            xPh.RegisterCurrent();
            // Version 3 stores the phase in its cycle and appends the cycle, so Update can expire
            // burns one at a time.
            if (!this.bVersion3)
            {
                this.lxAttackPhases.Add(xPh);
            }
            else
            {
                xBurn.lxAttackPhases.Add(xPh);
                this.lxCurrentBurns.Add(xBurn);
            }
        }

        /// <summary>
        /// Picks a random next rectangle and places tiny warning fires on it; PrepareFire in
        /// version 2 later promotes them.
        /// </summary>
        public void LightTinyFire()
        {
            int iCounter;
            if (!this.bVersion3)
            {
                //Next fire never lights in the current spot
                do
                {
                    // The loop retries until the pick differs from the current burn, so it needs
                    // at least one other rectangle in the list.
                    iCounter = CAS.RandomInLogic.Next(this.lrecRectangles.Count);
                }
                while (this.lrecRectangles[iCounter] == this.recCurrentBurn);
            }
            else
            {
                //Next fire never lights in a spot that is burning
                bool bTaken;
                do
                {
                    bTaken = false;
                    // Version 3 retries until the pick matches no live burn rectangle.
                    iCounter = CAS.RandomInLogic.Next(this.lrecRectangles.Count);
                    foreach (BurnCycle xBurn in this.lxCurrentBurns)
                    {
                        if (xBurn.recBurn == this.lrecRectangles[iCounter])
                        {
                            bTaken = true;
                        }
                    }
                }
                while (bTaken);
            }
            this.recNextBurn = this.lrecRectangles[iCounter];

            this.SearchAndDestroyIceStuff(this.recNextBurn);


            //Prepare tiny fires
            int iMaxX = this.recNextBurn.Width / 4;
            // One tiny fire per cell of about 4 by 7 pixels. Example: a 49 by 38 grid tile gives
            // 12 by 5 = 60 fires in 4 by 7 cells, each placed randomly inside its cell.
            int iMaxY = this.recNextBurn.Height / 7;
            int iStartX = this.recNextBurn.Width / iMaxX;
            int iStartY = this.recNextBurn.Height / iMaxY;
            for (int i = 0; i < iMaxX; i++)
            {
                for (int j = 0; j < iMaxY; j++)
                {
                    Vector2 v2Where = new Vector2(this.recNextBurn.X + iStartX * i + CAS.RandomInVisual.Next(iStartX), this.recNextBurn.Y + iStartY * j + CAS.RandomInVisual.Next(iStartY));
                    SortedAnimated xAn = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Where, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaFireSmall));
                    xAn.xRenderComponent.fScale = 0.2f;
                    this.lxTinyFires.Add(xAn);
                }
            }
        }

        /// <summary>
        /// Instructions 0 to 4 drive the fires and the table break, 5 to 7 and 10 the intro and
        /// ending stages, 8 to 10 inspections, 11 to 13 network replays, and 21 to 23 the chef's
        /// head.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Instructions 0 and 2 both only prepare; the fight version chosen in OnAdd decides
            // what PrepareFire does.
            if (byInstructionID == 0)//prepare fire
            {
                this.PrepareFire();
            }
            else if (byInstructionID == 1)//Light
            {
                // In version 2, lighting also queues the next tiny fires right away, so the next
                // prepare has a rectangle.
                this.LightFire();
                if (this.bVersion2)
                {
                    this.LightTinyFire();
                }
            }
            else if (byInstructionID == 2)//prepare fire-version 2
            {
                this.PrepareFire();
            }
            else if (byInstructionID == 3)//Light-version 2
            {
                this.LightFire();
                if (this.bVersion2)
                {
                    this.LightTinyFire();
                }
            }
            else if (byInstructionID == 4)//Table breaks
            {
                // Table break: the table prop and collider are replaced by a document prop, the
                // fridge's HP bar appears, and debris and food fly out.
                Program.game.xSoundSystem.PlayCue("Fridge_DestroyTable", this.xFridge.xTransform.v2Pos);
                Program.game._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone018_GhostShip/PropsF2/Kitchen_TableDocument", new Vector2(290, 210), Vector2.Zero);
                Program.game.xRenderMaster.RegisterGUIRenderComponent(this.xFridge.rcRegularHPRenderComponent);

                // The render component is unregistered at once, as well as the table being flagged
                // for destruction.
                this.xMidTable.bToBeDestroyed = true;
                (this.xMidTable.xRenderComponent).Unregister();
                this.colMidTable.bIsActive = false;

                CAS.Camera.SetShake(35);//Heavy shake

                List<Vector2> lv2 = new List<Vector2>();
                //Fine powder pieces
                lv2.Add(new Vector2(273, 209));
                lv2.Add(new Vector2(280, 202));
                lv2.Add(new Vector2(293, 213));
                lv2.Add(new Vector2(306, 205));
                lv2.Add(new Vector2(313, 219));
                foreach (Vector2 v2Po in lv2)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Po, SortedAnimated.SortedAnimatedEffects.PoofEffectC));
                }

                // Debris spawns across the table top (269, 203, 49, 20), whose centre is (293,
                // 213).
                Rectangle recLimits = new Rectangle(269, 203, 49, 20);
                for (int i = 0; i < 10; i++)
                {
                    // Ten pieces over a grid of 5 columns and 5 rows: i % 5 picks a column 9
                    // pixels wide and i / 2 a row 4 pixels tall. Example: i = 7 gives column 2 and
                    // row 3, which is (287, 215) plus up to 7 and 2 pixels of jitter.
                    int iX = i % 5;
                    int iY = i / 2;
                    
                    Animation xAn;
                    if (i % 2 == 1)
                    {
                        xAn = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/DebrisSmall"), new Vector2(6, 5), 4, 1, 12, 10, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        xAn = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/Debris"), new Vector2(10, 8), 4, 1, 20, 15, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    Vector2 v2StartPo = new Vector2(recLimits.Left + (iX * (recLimits.Width / 5)) + CAS.RandomInVisual.Next(recLimits.Width / 6), recLimits.Top + (iY * (recLimits.Height / 5)) + CAS.RandomInVisual.Next(recLimits.Height / 6));
                    SortedAnimated xDebris = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2StartPo, xAn));
                    xDebris.bDestroyAtEnd = false;
                    // Each piece arcs outward from the centre by 20 to 49 pixels, away from where
                    // it spawned.
                    Watchers.WhateverFlyingInArcWatcher xDebrisWatch = Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(xDebris, xDebris.xTransform.v2Pos, v2StartPo + Utility.Normalize(v2StartPo - Utility.PointToVector2(recLimits.Center)) * (20 + CAS.RandomInVisual.Next(30)), 30 + CAS.RandomInVisual.Next(15), 40 + CAS.RandomInVisual.Next(20), 65535, 0.5f, 0), true) as Watchers.WhateverFlyingInArcWatcher;
                    xDebrisWatch.fSecondLoopFraction = 0.5f;
                    
                    this.lxStuffOnTable.Add(xDebris);

                    // i % 3 picks the spin: 0 gives a quarter turn, 1 a reverse quarter turn, 2 a
                    // half turn.
                    float fRotation = (float)Math.PI / 2;
                    if (i % 3 == 1)
                    {
                        fRotation = (float)-Math.PI / 2;
                    }
                    else if (i % 3 == 2)
                    {
                        fRotation = (float)Math.PI;
                    }
                    Program.game._EntityMaster_AddWatcher(new Watchers.RotateInSteps(xDebris.xRenderComponent, fRotation, 4 + CAS.RandomInVisual.Next(2), 75, true), true);
                    

                    
                    //Destroy as well
                    #region Spinning debris
                    Vector2 v2Po = new Vector2(recLimits.Left + (iX * (recLimits.Width / 5)) + CAS.RandomInVisual.Next(recLimits.Width / 6), recLimits.Top + (iY * (recLimits.Height / 5)) + CAS.RandomInVisual.Next(recLimits.Height / 6));
                    if (i % 2 == 1)
                    {
                        xAn = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/DebrisSpin"), new Vector2(10, 46), 4, 1, 16, 20, 49, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 14), new AnimInsEvent(AnimInsEvent.EventType.Effect_SmallPoof)) });
                        // The spinning debris drifts outward from the centre, and its speed is
                        // scaled by 0.98 in each axis.
                        xDebris = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Po, xAn, Utility.Normalize(v2Po - Utility.PointToVector2(recLimits.Center)), 100000, 0, new Vector2(0.98f, 0.98f)));
                        xDebris.bDestroyAtEnd = false;
                        this.lxStuffOnTable.Add(xDebris);
                    }
                    else
                    {
                        xAn = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/DebrisSpinSmall"), new Vector2(6, 32), 4, 1, 15, 12, 35, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 14), new AnimInsEvent(AnimInsEvent.EventType.Effect_SmallPoof)) });
                        xDebris = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Po, xAn, Utility.Normalize(v2Po - Utility.PointToVector2(recLimits.Center)), 100000, 0, new Vector2(0.98f, 0.98f)));
                        xDebris.bDestroyAtEnd = false;
                        this.lxStuffOnTable.Add(xDebris);
                    }
                    #endregion
                }

                #region Row1
                //Red spice going to the right
                Animation xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/GreenSpice"), new Vector2(4, 6), 4, 1, 8, 10, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                // Each food item arcs to a fixed offset while rotating, and joins lxStuffOnTable
                // so a later burn can blacken it.
                SortedAnimated xAn1 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(306, 211), xAnim));
                xAn1.bDestroyAtEnd = false;
                Watchers.WhateverFlyingInArcWatcher xWatch = Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(xAn1, xAn1.xTransform.v2Pos, xAn1.xTransform.v2Pos + new Vector2(30, 10), 40, 50, 65535, 0.5f, 0), true) as Watchers.WhateverFlyingInArcWatcher;
                xWatch.fSecondLoopFraction = 0.5f;
                Program.game._EntityMaster_AddWatcher(new Watchers.RotateInSteps(xAn1.xRenderComponent, (float) Math.PI / 2, 6, 75, true), true);
                this.lxStuffOnTable.Add(xAn1);

                xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/RedSpice"), new Vector2(4, 6), 4, 1, 8, 10, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                xAn1 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(315, 211), xAnim));
                xAn1.bDestroyAtEnd = false;
                xWatch = Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(xAn1, xAn1.xTransform.v2Pos, xAn1.xTransform.v2Pos + new Vector2(40, 5), 35, 56, 65535, 0.5f, 0), true) as Watchers.WhateverFlyingInArcWatcher;
                xWatch.fSecondLoopFraction = 0.5f;
                Program.game._EntityMaster_AddWatcher(new Watchers.RotateInSteps(xAn1.xRenderComponent, (float)-Math.PI, 6, 80, true), true);
                this.lxStuffOnTable.Add(xAn1);
                
                xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/RedSpice"), new Vector2(4, 6), 4, 1, 8, 10, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                xAn1 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(310, 206), xAnim));
                xAn1.bDestroyAtEnd = false;
                xWatch = Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(xAn1, xAn1.xTransform.v2Pos, xAn1.xTransform.v2Pos + new Vector2(30, -15), 40, 56, 65535, 0.5f, 0), true) as Watchers.WhateverFlyingInArcWatcher;
                xWatch.fSecondLoopFraction = 0.5f;
                Program.game._EntityMaster_AddWatcher(new Watchers.RotateInSteps(xAn1.xRenderComponent, (float)-Math.PI, 6, 80, true), true);
                this.lxStuffOnTable.Add(xAn1);

                xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/GreenSpice"), new Vector2(4, 6), 4, 1, 8, 10, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                xAn1 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(310, 206), xAnim));
                xAn1.bDestroyAtEnd = false;
                xWatch = Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(xAn1, xAn1.xTransform.v2Pos, xAn1.xTransform.v2Pos + new Vector2(20, -25), 50, 50, 65535, 0.5f, 6), true) as Watchers.WhateverFlyingInArcWatcher;
                xWatch.fSecondLoopFraction = 0.5f;
                Program.game._EntityMaster_AddWatcher(new Watchers.RotateInSteps(xAn1.xRenderComponent, -(float)Math.PI / 2, 6, 75, true), true);
                this.lxStuffOnTable.Add(xAn1);
                #endregion

                #region Row2
                //Left Fish
                xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/LeftFish"), new Vector2(6, 7), 4, 1, 15, 13, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                xAn1 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(274, 215), xAnim));
                xAn1.bDestroyAtEnd = false;
                xWatch = Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(xAn1, xAn1.xTransform.v2Pos, xAn1.xTransform.v2Pos + new Vector2(-40, 5), 35, 56, 65535, 0.5f, 0), true) as Watchers.WhateverFlyingInArcWatcher;
                xWatch.fSecondLoopFraction = 0.5f;
                Program.game._EntityMaster_AddWatcher(new Watchers.RotateInSteps(xAn1.xRenderComponent, -(float)Math.PI / 2, 6, 80, true), true);
                this.lxStuffOnTable.Add(xAn1);
                //Right Fish
                xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/RightFish"), new Vector2(5, 4), 4, 1, 12, 7, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                xAn1 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(280, 220), xAnim));
                xAn1.bDestroyAtEnd = false;
                xWatch = Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(xAn1, xAn1.xTransform.v2Pos, xAn1.xTransform.v2Pos + new Vector2(-25, 15), 45, 46, 65535, 0.5f, 0), true) as Watchers.WhateverFlyingInArcWatcher;
                xWatch.fSecondLoopFraction = 0.5f;
                Program.game._EntityMaster_AddWatcher(new Watchers.RotateInSteps(xAn1.xRenderComponent, -(float)Math.PI / 2, 6, 80, true), true);
                this.lxStuffOnTable.Add(xAn1);
                #endregion

                #region Row3
                //Left Tomato
                xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/LeftTomato"), new Vector2(3, 4), 4, 1, 7, 8, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                xAn1 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(270, 205), xAnim));
                xAn1.bDestroyAtEnd = false;
                xWatch = Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(xAn1, xAn1.xTransform.v2Pos, xAn1.xTransform.v2Pos + new Vector2(-30, -5), 40, 60, 65535, 0.5f, 0), true) as Watchers.WhateverFlyingInArcWatcher;
                xWatch.fSecondLoopFraction = 0.5f;
                Program.game._EntityMaster_AddWatcher(new Watchers.RotateInSteps(xAn1.xRenderComponent, -(float)Math.PI / 2, 4, 80, true), true);
                this.lxStuffOnTable.Add(xAn1);
                //Right Tomato
                xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/RightTomato"), new Vector2(3, 3), 4, 1, 7, 7, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                xAn1 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(277, 203), xAnim));
                xAn1.bDestroyAtEnd = false;
                xWatch = Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(xAn1, xAn1.xTransform.v2Pos, xAn1.xTransform.v2Pos + new Vector2(-10, -25), 50, 50, 65535, 0.5f, 0), true) as Watchers.WhateverFlyingInArcWatcher;
                xWatch.fSecondLoopFraction = 0.5f;
                Program.game._EntityMaster_AddWatcher(new Watchers.RotateInSteps(xAn1.xRenderComponent, -(float)Math.PI / 2, 4, 80, true), true);
                this.lxStuffOnTable.Add(xAn1);
                #endregion

                //Spears close the bottom
                if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    // The spear fence and its collider are skipped in the refight arena.
                    this.iSpearCounter = 1;
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colBotCollider);
                }
                Program.game.xSoundSystem.PlaySong("MiniBossBattle03", false);

                //Inspections should appear
                this.xTableInteraction = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.LargeRecom_Documents, new Vector2(297, 231)) as DialogueInteractionTrigger;
                this.xTableInteraction.SetInfo(new BoxCollider(new Rectangle(280, 203, 35, 31)), "Inspect_Kitchen_JournalBruleLay", 0, false);
            }
            else if (byInstructionID == 5)//Waiting stance
            {
                // Restarts the waiting stance from frame 0.
                this.iIntroCounter = 0;
                this.iIntroState = 1;
            }
            else if (byInstructionID == 6)//Awakening
            {
                this.iIntroCounter = 0;
                // Starts the awakening timeline and fades the song out.
                this.iIntroState = 2;
                Program.game.xSoundSystem.StopSong(30);
                if(this.xTableInteraction != null)
                {
                    // The table interaction is moved far off-screen instead of being destroyed.
                    this.xTableInteraction.colInteractCollider.xMountTransform.v2Pos = new Vector2(10000, 10000);
                }
            }
            else if (byInstructionID == 7)
            {
                // Ending: spears switch to animation 2 and the bottom collider turns off, opening
                // the room, and the journal is made inspectable again.
                this.xFridge.xRenderComponent.SwitchAnimation(302);
                foreach (SortedAnimated xSp in this.lxSpears)
                {
                    xSp.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
                this.colBotCollider.bIsActive = false;

                this.xTableInteraction = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.LargeRecom_Documents, new Vector2(297, 231)) as DialogueInteractionTrigger;
                this.xTableInteraction.SetInfo(new BoxCollider(new Rectangle(280, 203, 35, 31)), "Inspect_Kitchen_JournalBruleLay", 0, false);
            }
            else if (byInstructionID == 8)
            {
                // Inspection reports are ignored once any intro or defeat state is running.
                if (this.iIntroState > 0)
                {
                    return;
                }
                this.lbyInspectionsDone.Add((byte)afParams[0]);
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                {
                    // Forwards the id as instruction 9 unless playing locally.
                    this.SendNetworkInstruction(9, afParams[0]);
                }
                this.CheckForFinishedInspection();
            }
            else if (byInstructionID == 9)
            {
                if (this.iIntroState > 0)
                {
                    return;
                }
                // The server relays a received inspection to all clients, then records it as well.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    this.SendNetworkInstruction(9, afParams[0]);
                }
                this.lbyInspectionsDone.Add((byte)afParams[0]);
                this.CheckForFinishedInspection();
            }
            else if (byInstructionID == 10)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    this.SendNetworkInstruction(byInstructionID);
                }
                // Inspections finished: starts the waiting stance 30 frames early, sets the flag,
                // and turns off every examine hitbox.
                this.iIntroState = 1;
                this.iIntroCounter = -30;
                CAS.Flags.Add(FlagCodex.FlagID.X_Secret5_SideQuest_Ghostship_FightInspectionsDone);
                foreach (ShowExamineIconTrigger xTrig in this.lxExamineTriggers)
                {
                    xTrig.colHitbox.bIsActive = false;
                }
            }
            else if (byInstructionID == 11)//Fire on client
            {
                // Uses the index the server sent, so the client burns the same rectangle.
                this.PrepareFire((int)afParams[0]);
            }
            else if (byInstructionID == 12)//Take Damage on client
            {
                this.TakeDamage();
            }
            else if(byInstructionID == 13)//Victory on Client
            {
                this.Defeated();
            }
            else if(byInstructionID == 14)//camera shake on Client
            {
            }
            else if (byInstructionID == 21)
            {
                // Creation stays idempotent through CreateBruleHead's own null check.
                this.CreateBruleHead();
            }
            else if (byInstructionID == 22)
            {
                // 22 and 23 are null-checked because they may arrive before the head exists.
                if (this.colChefHead != null)
                {
                    this.colChefHead.bIsActive = false;
                }
            }
            else if (byInstructionID == 23)
            {
                if (this.xChefHead != null)
                {
                    this.xChefHead.bToBeDestroyed = true;
                }
            }
        }

        /// <summary>
        /// Only a server or local game decides completion, so the start of instruction 10 comes
        /// from one place and is forwarded.
        /// </summary>
        private void CheckForFinishedInspection()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            // Four distinct ids are needed; the set ignores repeats, so reporting one spot twice
            // does not finish early.
            if (this.lbyInspectionsDone.Count == 4)
            {
                this.OnInstruction(10);
            }
        }
    }
}
