/*
 * Starts the boss's attack patterns and keeps host and client in step for each one. ExecuteChoice
 * maps a choice number to a main state, resets the matching counters, moves the orbiting fly
 * watchers and records per-attack values in dsoVariables. On a non-client the random values are
 * rolled from CAS.RandomInLogic and sent with the choice through SendClientInstruction(1, ...). A
 * client receiving those values in afParams rebuilds the same setup instead of rolling its own.
 * OnClientUpdate then runs extra updates to absorb network delay, and the remaining methods spawn
 * fire spells, toggle watcher stickiness and show chat bubbles.
 */
namespace Behaviours
{
    using Microsoft.Xna.Framework;
    using SoG;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Watchers;

    public partial class DadBossAI : EnemyBehaviour 
    {
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            int i = xIns.xEvent.afAlterableValues[0].IntegerPart;
        }
        /// <summary>
        /// Called on both sides: the host passes only iChoose, while a client also gets afParams,
        /// which are the host's transmitted values in the same order. bSetClientDelayToCover marks
        /// attacks whose client copy must run catch-up frames. afTransmitValues stays null when the
        /// client needs nothing but the choice number.
        /// </summary>
        public void ExecuteChoice(int iChoose, params float[] afParams)
        {
            this.bBackFromAction = true;
            this.iNumberOfChoicesDone++;
            bool bSetClientDelayToCover = false;
            bool bRequired = true;
            float[] afTransmitValues = null;
            
            
            // Swinging sword
            if (iChoose == 0)
            {
                this.CreateChatBubble("Spinning Sword Move!!");
                // Spinning sword: the spin sub-state starts at 1 with its own counter, and main
                // state 1 drives the rest.
                this.iSwordSpinState = 1;
                this.iSwordSpinCounter = 0;
                this.iMainState = 1;

                this.xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(40, 0);
                this.xBrandFlyW.xArc.SwitchAnimation(4);
                this.dsoVariables.Remove("SwordTargetingTimedOut");
                // Set on every role and not capped, unlike the capped iClientDelayToCover used by
                // other attacks.
                this.iClientDelayToCover_Sword = CAS.ClientDelayInFrames; 
            }
            // Targetted sword thrust
            else if (iChoose == 1)
            {
                this.CreateChatBubble("Prepare yourself!");
                // Clears leftovers from an earlier thrust so this one starts without a second
                // swing or a forbidden direction.
                this.dsoVariables.Remove("SecondTeleSwing");
                this.dsoVariables.Remove("ForbiddenSwingDir");
                // Client data is empty, as swing can continue further than client anticipates
                this.iMainState = 10;
                this.iCounter = 0;

                this.xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(40, 0);
                this.xBrandFlyW.xArc.SwitchAnimation(4);
            }
            // Fires aggregation
            else if (iChoose == 2)
            {
                this.CreateChatBubble("Pew pew!");
                // Stays 0 on a client until afParams[0] overwrites it. On the host, Next(3) + 1
                // gives a pattern from 1 to 3.
                int iFirePattern = 0;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    iFirePattern = CAS.RandomInLogic.Next(3) + 1;

                this.iMainState = 0;
                // The negative counter delays the main state's next step for 120 updates while the
                // bullets run.
                this.iCounter = -120;

                Rectangle recCentral = this.recHomeRectangle;
                // Inflate with negative values shrinks each side, 60 off left and right and 40 off
                // top and bottom, so a 640-wide home area gives a 520-wide target zone.
                recCentral.Inflate(-60, -40);
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.v2PassiveTargetPos = Utility.RandomizePositionInsideRectangle(recCentral, CAS.RandomInLogic);
                    // Sent order is pattern, X, Y, which the else branch reads back as
                    // afParams[0..2].
                    afTransmitValues = new float[3] { iFirePattern, this.v2PassiveTargetPos.X, this.v2PassiveTargetPos.Y };
                }
                else
                {
                    iFirePattern = (int)afParams[0];
                    this.v2PassiveTargetPos = new Vector2(afParams[1], afParams[2]);
                }
                
                
                this.iAmuletBulletCounter = 0;
                // Encodes the pattern in the hundreds: patterns 1, 2 and 3 give states 101, 201
                // and 301. The Dark Laser reuses this scheme with 401.
                this.iAmuletBulletState = 1 + iFirePattern * 100;

                this.xAmaletFlyW.fSpeedFactor = 0.12f;

                this.xOwner.xRenderComponent.SwitchAnimation(24);
            }
            // Freezing meteor
            else if (iChoose == 3)
            {
                this.CreateChatBubble("Make it rain, baby!");

                this.dsoVariables["MagicChoice"] = "Meteor";

                this.iMainState = 20;
                this.iCounter = 0;
                
                this.iGauntletState = 100;
                this.iGauntletCounter = 0;

                this.iChoicesSinceMeteor = 4;
            }
            // Novaspike Collapse
            else if (iChoose == 4)
            {
                this.CreateChatBubble("Freeze, criminal!");

                // Only the host decides between the normal and close-range variants. The client
                // takes that decision from afParams[0].
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    bool bCrownVersion = dsoVariables.ContainsKey("CrownVersion");
                    
                    this.iMainState = 25;
                    this.iCounter = 0;

                    Vector2 v2StartDir = Vector2.Zero;

                    if (bCrownVersion)
                    {
                        // The random start direction is rolled only in the crown version.
                        // Otherwise v2StartDir stays zero and zero is transmitted.
                        v2StartDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                        dsoVariables["NovaSpikeStartDir"] = v2StartDir;
                    }

                    var lpPlayers = Program.game._Players_GetPlayersSortedByNumber();
                    foreach (var pPlayer in lpPlayers)
                    {
                        // Any living player within 40 units switches the attack to the close-range
                        // state 27. The loop does not break, so with several close players the
                        // same setup is simply applied again.
                        if (!pPlayer.xViewStats.bIsDead && Vector2.Distance(pPlayer.xEntity.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) < 40f)
                        {
                            this.iCounter = 0;
                            this.iMainState = 27;

                            this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(30, 0);
                            this.xGaantletFlyW.fSpeedFactor = 0.5f;

                            this.xOwner.xRenderComponent.SwitchAnimation(20);
                        }
                    }

                    // Sends 0 for the normal state 25 and 1 for the close-range state 27, followed
                    // by the start direction's X and Y.
                    if (this.iMainState == 25)
                    {
                        afTransmitValues = new float[3] { 0, v2StartDir.X, v2StartDir.Y };
                    }
                    else
                    {
                        afTransmitValues = new float[3] { 1, v2StartDir.X, v2StartDir.Y };
                    }
                }
                else
                {
                    // The client stores the direction it received even when it is zero, then picks
                    // the state from the flag value.
                    this.dsoVariables["NovaSpikeStartDir"] = new Vector2(afParams[1], afParams[2]);

                    if (afParams[0] == 0)
                    {
                        this.iMainState = 25;
                        this.iCounter = 0;
                    }
                    else if (afParams[0] == 1)
                    {
                        this.iCounter = 0;
                        this.iMainState = 27;

                        this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(30, 0);
                        this.xGaantletFlyW.fSpeedFactor = 0.5f;

                        this.xOwner.xRenderComponent.SwitchAnimation(20);
                    }
                }
            }
            // Thunderbolt
            else if (iChoose == 5)
            {
                this.CreateChatBubble("Taste the lightning, sucker!");

                this.dsoVariables["MagicChoice"] = "Lightning";

                this.iMainState = 30;
                this.iCounter = 0;
                // The ground seal's transform is replaced by the locked-on player's own transform,
                // so the effect follows that player. xPlayerLockedOnto must therefore be set
                // before this choice runs.
                SortedAnimated xBoom = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xPlayerLockedOnto.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_GroundSeal, RenderMaster.SubRenderLayer.BelowSorted, Level.WorldRegion.NotLoaded));
                xBoom.xRenderComponent.xTransform = this.xPlayerLockedOnto.xTransform;
                dsoVariables["GroundSeal"] = xBoom;
                
                this.iGauntletState = 100;
                this.iGauntletCounter = 0;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // A seed from 0 to 9999 is stored so both sides can build the same lightning
                    // sequence. An integer this small survives the float transmission exactly.
                    int iRandomLightningSeed = CAS.RandomInLogic.Next(10000);
                    dsoVariables["LightningSeed"] = iRandomLightningSeed;

                    afTransmitValues = new float[1] { iRandomLightningSeed };
                }
                else
                {
                    dsoVariables["LightningSeed"] = (int)afParams[0];
                    // The client runs this attack late, so it gets catch-up frames, applied at the
                    // end of the method.
                    bSetClientDelayToCover = true;
                }
            }
            // Poison vines
            else if (iChoose == 6)
            {
                this.CreateChatBubble("You want some cheese with that vine?");

                this.dsoVariables["MagicChoice"] = "VineSlam";

                this.iMainState = 40;
                this.iCounter = 0;

                this.iGauntletState = 100;
                this.iGauntletCounter = 0;
                

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Rectangle recCentral = this.recHomeRectangle;
                    // Shrinks 100 off each horizontal side and 40 off each vertical side before
                    // picking a random point.
                    recCentral.Inflate(-100, -40);
                    Vector2 v2SquareTarget = Utility.RandomizePositionInsideRectangle(recCentral, CAS.RandomInLogic);
                    // The target is not the random point itself but a point 40 units from the boss
                    // in that point's direction. For example, a boss at (300,200) and a point at
                    // (400,200) give (340,200).
                    this.v2PassiveTargetPos = xOwner.xTransform.v2Pos + Utility.Normalize(v2SquareTarget - xOwner.xTransform.v2Pos) * 40;

                    afTransmitValues = new float[2] { this.v2PassiveTargetPos.X, this.v2PassiveTargetPos.Y };
                }
                else
                {
                    this.v2PassiveTargetPos = new Vector2(afParams[0], afParams[1]);
                }
            }
            // Electric gauntelt
            else if (iChoose == 7)
            {
                this.CreateChatBubble("Ooh, I'm electric, darling!");
                this.iMainState = 50;
                this.iCounter = 0;

                this.xOwner.xRenderComponent.SwitchAnimation(20);
                this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation(40);
                this.xGaantletFlyW.fSpeedFactor = 0.06f;
                this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(30, 0);
                this.xBrandFlyW.fSpeedFactor = 0.05f;
                this.xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(40, 0);
            }
            // Fireball Volley
            else if (iChoose == 8)
            {
                // Set before anything else so the client's copy of the volley starts with catch-up
                // frames.
                bSetClientDelayToCover = true;

                this.CreateChatBubble("Fire all the cannons!");
                this.iMainState = 60;
                this.iCounter = 0;
                this.dsoVariables["MagicChoice"] = "Fireballs";

                this.iGauntletState = 70;
                this.iGauntletCounter = 0;
                this.xGaantletFlyW.fSpeedFactor = 0;
                this.v2PassiveTargetPos = new Vector2(this.recHomeRectangle.X + 40, this.recHomeRectangle.Center.Y);
                this.xOwner.xRenderComponent.SwitchAnimation(1);

                dsoVariables["FireballVolleysFired"] = 0;
                // Three volleys normally and four in the crown version.
                dsoVariables["FireballVolleysToFire"] = 3 + (dsoVariables.ContainsKey("CrownVersion") ? 1 : 0);


                // Prepare fireball spawning rectangle alignment
                int iRange = 20;
                // Counts 20-unit bands needed to cover the home height, rounding up. For a height
                // of 170 this is 8 + 1 = 9 bands, a real span of 180, remainder 10 and iStart -5,
                // so the gauntlet target moves 5 up and then 4 down. A height of 160 gives 8
                // bands, remainder 0 and iStart 0.
                int iRanges = recHomeRectangle.Height / iRange + (recHomeRectangle.Height % iRange > 0 ? 1 : 0);
                int iRealWidth = iRanges * iRange;
                int iRemainder = iRealWidth % recHomeRectangle.Height;
                int iStart = -iRemainder / 2;


                Vector2 v2GauntletTargetPos = new Vector2(this.recHomeRectangle.X, recHomeRectangle.Y + iStart);
                v2GauntletTargetPos.Y += 4;
                // Stored so later volley steps can read where the gauntlet should line up.
                dsoVariables["GauntletTargetPos"] = v2GauntletTargetPos;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Only the host prepares the fireball row.
                    this.PrepareForFireballRow();
                }

                this.xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(-28, 9);
            }
            // Ice Spikes
            else if (iChoose == 9)
            {
                this.CreateChatBubble("Turbo Ice Slicer!");
                this.iMainState = 70;
                this.iCounter = 0;

                // Forces a fresh ice spike direction for this cast instead of reusing a previously
                // received one.
                this.dsoVariables.Remove("IceSpikeDirReceived");
                this.dsoVariables["MagicChoice"] = "IceSpikes";
                
                this.iGauntletState = 100;
                this.iGauntletCounter = 0;
            }
            // Frozen Gauntlet Blade
            else if (iChoose == 10)
            {
                this.CreateChatBubble("Frozen Gauntlet Blade!");
                this.iMainState = 80;
                this.iCounter = 0;
                this.xOwner.xRenderComponent.SwitchAnimation(20);
                this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation(30);
                this.xGaantletFlyW.fSpeedFactor = 0.06f;
                this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(30, 0);
                this.xBrandFlyW.fSpeedFactor = 0.05f;
                this.xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(40, 0);
                this.xBrandFlyW.xArc.SwitchAnimation(4);
                
                
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Vector2 v2FirstThrowDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                    dsoVariables["IceSpikesMainDir"] = v2FirstThrowDir;

                    // Takes the next dynamic environment ID and advances the shared pool. A ushort
                    // fits exactly in a float, so the client gets the same ID back through
                    // afParams[2].
                    ushort iGainID = DynamicEnvironment.iIDPool++;
                    this.dsoVariables["IceDynID"] = iGainID;
                    afTransmitValues = new float[3] { v2FirstThrowDir.X, v2FirstThrowDir.Y, iGainID };
                }
                else
                {
                    this.dsoVariables["IceSpikesMainDir"] = new Vector2(afParams[0], afParams[1]);
                    // Drops the flag so the client waits for a new sword throw direction for this
                    // cast.
                    this.dsoVariables.Remove("GotSwordThrowDir");
                    this.dsoVariables["IceDynID"] = (ushort)afParams[2];
                }

                

            }
            // Inferno Gauntlet Blade
            else if (iChoose == 11)
            {
                this.CreateChatBubble("Inferno Gauntlet Blade!");
                this.iMainState = 90;
                this.iCounter = 0;

                this.iChoicesSinceFireBlade = 4;

                this.xOwner.xRenderComponent.SwitchAnimation(20);
                this.xGaantletFlyW.xArc.AsAnimated().SwitchAnimation(30);
                this.xGaantletFlyW.fSpeedFactor = 0.06f;
                this.xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(30, 0);
                this.xBrandFlyW.fSpeedFactor = 0.05f;
                this.xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(40, 0);
                this.xBrandFlyW.xArc.SwitchAnimation(4);

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    int iSeed = CAS.RandomInLogic.Next(10000);
                    // Both sides build a Random from the same seed so the blade's later random
                    // choices match.
                    dsoVariables["FireBladeRandom"] = new Random(iSeed);

                    // Reserves a block of 20 spell IDs by advancing the pool past them. Both sides
                    // store the same start value under FireSpellIDStart.
                    ushort iSpellStartID = ISpellInstance.iIDPool;
                    ISpellInstance.iIDPool += 20;
                    afTransmitValues = new float[2] {iSeed, iSpellStartID};

                    this.dsoVariables["FireSpellIDStart"] = iSpellStartID;
                }
                else
                {
                    int iSeed = (int)afParams[0];
                    ushort iSpellStartID = (ushort)afParams[1];

                    dsoVariables["FireBladeRandom"] = new Random(iSeed);
                    this.dsoVariables["FireSpellIDStart"] = iSpellStartID;
                    this.dsoVariables.Remove("GotSwordThrowDir");
                }
            }
            // Stalker bullet
            else if (iChoose == 12)
            {
                this.CreateChatBubble("Ultimate Stalker Blade!");

                this.iMainState = 100;
                this.iCounter = 0;

                this.xBrandFlyW.fSpeedFactor = 0.05f;
                this.xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(40, 0);
                this.xBrandFlyW.xArc.SwitchAnimation(4);

                // Six brand throws in total, with the count starting at 1. Removing GotBrandAim
                // makes the first aim be received anew.
                this.dsoVariables["BrandThrowsToDo"] = 6;
                this.dsoVariables["BrandThrowsDone"] = 1;
                this.dsoVariables.Remove("GotBrandAim");
            }
            // Dark Laser
            else if (iChoose == 13)
            {
                this.CreateChatBubble("Lazeeerr!");
                this.iMainState = 0;
                this.iCounter = -120;
                if (dsoVariables.ContainsKey("CrownVersion"))
                    this.iCounter = -400;
                this.iAmuletBulletCounter = 0;
                this.iAmuletBulletState = 1 + 400;

                Rectangle recCentral = this.recHomeRectangle;
                recCentral.Inflate(-60, -40);
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.v2PassiveTargetPos = Utility.RandomizePositionInsideRectangle(recCentral, CAS.RandomInLogic);
                    afTransmitValues = new float[2] { this.v2PassiveTargetPos.X, this.v2PassiveTargetPos.Y };
                }
                else
                {
                    this.v2PassiveTargetPos = new Vector2(afParams[0], afParams[1]);
                    // The client's amulet side catches up by at most 10 frames of its measured
                    // delay.
                    iClientDelayToCover_Amalet = Math.Min(10, CAS.ClientDelayInFrames); 
                }
                
                this.xAmaletFlyW.fSpeedFactor = 0.12f;

                this.xOwner.xRenderComponent.SwitchAnimation(24);
            }

            // Scream at end of battle
            else if (iChoose == 100)
            {
                this.CreateChatBubble("UUUAUAUGUH CROWNURUUUUUU CROWN CROWN!!");
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Self talk dialogues are exclusive to server
                    List<string> lxFinalTalks = new List<string>()
                    {
                        "FinalTower_DadFight_DuringBattleE01",
                        "FinalTower_DadFight_DuringBattleE02"
                    };
                    // The line is picked with the visual generator, so picking it does not advance
                    // the logic generator that both sides must share.
                    string sFinalTalk = lxFinalTalks[CAS.RandomInVisual.Next(lxFinalTalks.Count)];
                    this.CreateChatBubbleV2(sFinalTalk, false, 0);
                    // Within the non-client branch only the Server role transmits. Other
                    // non-client roles show the line locally.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        // Transmit to client
                        OutMessage m = CreateMessage(false);
                        m.Write((byte)3);
                        // Sends only the suffix after the shared key prefix, for example "E01",
                        // behind message type byte 3.
                        sFinalTalk = sFinalTalk.Replace("FinalTower_DadFight_DuringBattle", "");
                        m.Write(sFinalTalk);
                        SendMessage(m);
                    }
                }

                this.iMainState = 110;
                this.iCounter = 0;
                this.xAmaletFlyW.v2CurrentOffsetFromDad += new Vector2(-8, 3);

                this.xCrownFlyW.bBobbing = false;
                this.xCrownFlyW.fSpeedFactor = 0.05f;
                this.xCrownFlyW.v2CurrentOffsetFromDad = new Vector2(-8, 2);

                this.xCrownFlyW.v2CurrentOffsetFromDad = new Vector2(-1, -4);

                this.xOwner.xRenderComponent.SwitchAnimation(70);
                // Render a black rectangle over the entire scene, so that we can cheaply make the background darker
                RectangleRenderComponent xDarkness = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                xDarkness.xTransform = new TransformComponent(Vector2.Zero);
                xDarkness.xCamera = new Camera();
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xDarkness);
                xDarkness.fVirtualHeight = 1000;

                // The boss cannot be killed during the scream, and its defence is multiplied
                // tenfold.
                this.xOwner.xBaseStats.fBaseDEFMultiplier = 10;
                this.xOwner.xBaseStats.bDeathImmune = true;

                // Adding 1000 to the crown, boss and every player lifts them above the darkness
                // rectangle so they stay visible.
                this.xCrownFlyW.xArc.fVirtualHeight += 1000;
                this.xOwner.xRenderComponent.fVirtualHeight += 1000;

                foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                {
                    xPlayer.xEntity.xRenderComponent.fVirtualHeight += 1000;
                }

                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xDarkness, 30, 0.22f, 0, 0), true);
                // Kept in dsoVariables so later states can reach the darkness component.
                this.dsoVariables["CrownDarkness"] = xDarkness;
            }

            // When values exist, the packet is the choice number followed by the values. For
            // example, Fires Aggregation with pattern 3 and target (300,180) sends [2, 3, 300,
            // 180].
            if (bRequired)
            {
                // There are cases where the client still needs to totally run the action so that data for the next action is in place
                if (afTransmitValues == null)
                    SendClientInstruction(1, iChoose);
                else
                {
                    float[] afValuesToProcess = new float[afTransmitValues.Length + 1];
                    afValuesToProcess[0] = iChoose;
                    for (int i = 0; i < afTransmitValues.Length; i++)
                    {
                        afValuesToProcess[i + 1] = afTransmitValues[i];
                    }

                    SendClientInstruction(1, afValuesToProcess);
                }
            }

            // Only a client applies the catch-up, capped at 10 frames no matter how large the
            // measured delay is.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (bSetClientDelayToCover)
                {
                    this.iClientDelayToCover = Math.Min(10, CAS.ClientDelayInFrames); 
                }
            }
        }
        
        /// <summary>
        /// The brand watcher is left alone while the sword is thrown, so a thrown sword is not tied
        /// back to the boss's movement.
        /// </summary>
        public void SetStickinessInAllFlyWatchers(bool bSetting)
        {
            this.xAmaletFlyW.bMatchDadMovementsPerfectly = bSetting;
            this.xBraazletFlyW.bMatchDadMovementsPerfectly = bSetting;
            if (!this.bSwordThrown)
            {
                this.xBrandFlyW.bMatchDadMovementsPerfectly = bSetting;
            }
            this.xCrownFlyW.bMatchDadMovementsPerfectly = bSetting;
            this.xGaantletFlyW.bMatchDadMovementsPerfectly = bSetting;
        }
        /// <summary>
        /// The spell is created at the boss's position, while v2Origin and v2Target describe the
        /// arc from v2SpawnPos. The passed ID lets host and client refer to the same spell
        /// instance.
        /// </summary>
        public void SpitFire(Vector2 v2SpawnPos, Vector2 v2Target, ushort iSpellID)
        {
            Vector2 diff = Utility.Normalize(v2Target - v2SpawnPos);
            _EnemySpells_MimicFireSpit xSpell = (_EnemySpells_MimicFireSpit)Program.game._EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes._EnemySpells_MimicFireSpit, this.xOwner, this.xOwner.xTransform.v2Pos, false, new float[] { });
            xSpell.v2Target = v2Target;
            xSpell.v2Origin = v2SpawnPos;
            // Burn damage is 75% of attack, truncated, so an ATK of 50 gives 37.
            xSpell.iBurnDamage = (int)(this.xOwner.xBaseStats.iATK * 0.75f);
            // Higher difficulty shortens the flight by 5 per level down to a floor of 55, plus 0
            // to 29 random updates from the logic generator. For example, difficulty 2 gives 70 to
            // 99.
            xSpell.iTravelTime = Math.Max(80 - CAS.DifficultySetting * 5, 55) + CAS.RandomInLogic.Next(30);
            xSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xSpell.xAttackPhasePlayer.xStats.fKnockBack = 20;
            xSpell.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
            // Arc height uses the visual generator, so it does not need to match across machines.
            xSpell.fMaxHeight = 50 + CAS.RandomInVisual.Next(30);
            xSpell.xRenderComponent.fVirtualHeight = 30;
            xSpell.iVersion = 0;
            xSpell.xDependencyDeclaration = new _EnemySpells_ZhamlaMeteorInstance.Dependencies();
            // FiresAdded is run through the dependency declaration, which is also kept in
            // lxActiveFires so the boss can track the fires that are live.
            xSpell.xDependencyDeclaration.delMethodToRun = this.FiresAdded;

            this.lxActiveFires.Add(xSpell.xDependencyDeclaration);

            xSpell.CreateTargetIndicator();
            // Duplicate cues are allowed only around this call, so overlapping spits can each play
            // their sound, and the setting is restored at once.
            SoundSystem.AllowDuplicateCues = true;
            xSpell.PlaySound();
            SoundSystem.AllowDuplicateCues = false;
            xSpell.bSharePositionToClient = true;
        }
        /// <summary>
        /// Runs the normal update first. While catch-up frames remain, it then runs one extra
        /// render update and one extra OnUpdate per call. A delay of 10 makes the next ten calls
        /// run double, leaving the client ten updates further along.
        /// </summary>
        public override void OnClientUpdate()
        {
            this.OnUpdate();
            if (iClientDelayToCover > 0 && this.bInCatchUpUpdate == false)
            {
                // The flag is raised during the extra pass so code that checks it can tell it is a
                // catch-up pass, and no nested catch-up starts.
                this.bInCatchUpUpdate = true;

                xOwner.xRenderComponent.Update();
                OnUpdate();

                iClientDelayToCover--;
                this.bInCatchUpUpdate = false;
            }
        }
        public void CreateChatBubble(string sText)
        {
        }
        public void CreateChatBubbleV2(string sText, bool bLiteral, int iAdditionalDisplayTime = 0)
        {
            // Resets the bubble timer, which other logic can use to space bubbles out.
            this.iTimeSinceLastBubble = 0;

            Rectangle recPossibles = this.recHomeRectangle;
            // The bubble opens leftward while the boss is left of 77% of the home width. With Left
            // 0 and Width 600 the cut-off is X 462.
            bool bGoLeft = this.xOwner.xTransform.v2Pos.X < (int)(recPossibles.Left + recPossibles.Width * 0.77f);
            Watchers.ArbitraryChatBubble xWatcher = new Watchers.ArbitraryChatBubble(Vector2.Zero, sText, bGoLeft, 120, -1, bLiteral, false, ChatbubbleRendercomponent.ChatTileSet.Regular, sLibraryCategory: "DialogueSnippets");
            // Attaching the bubble to the owner's transform makes it follow the boss, with the
            // zero position acting as the offset.
            xWatcher.xAttachToThis = xOwner.xTransform;
            xWatcher.iAdditionalDisplayTime = iAdditionalDisplayTime;
            Program.game._EntityMaster_AddWatcher(xWatcher);
        }
    }
}
