/*
 * Runs the slime altar event. Four coloured goos are placed on slots around a statue, and once
 * every slot is filled, a shaking animated sequence replaces the goos with a spawn effect and
 * offers a weapon pickup. OnAdd rebuilds the scene from saved flags: filled slots get instant
 * PlaceGoo calls, and empty slots get dialogue and examine triggers. Network instruction 0 walks a
 * player to a slot and then runs one of the PlaceXGoo methods, which set that slot's flag. A
 * countdown in Update checks the four flags and calls GoEndSlime, which starts the iState 1
 * sequence in Update; that sequence ends in MakeStaffTakeable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Framework.Debounced;
using Microsoft.Xna.Framework.Input;
using Key = Microsoft.Xna.Framework.Input.Keys;
using Framework.Debounced.Pokes;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Lidgren.Network;
using System.IO.Compression;

namespace Bagmen
{
    public class SlimeAltarBagman : Bagman
    {
        /// <summary>
        /// Spawn effect for the finished altar. It is created in OnAdd when the event is already
        /// done, or at counter 30 of the end sequence. Instruction 2 later flags it for
        /// destruction. MakeStaffTakeable reads it, so it must be set before that call.
        /// </summary>
        public SortedAnimated xFinishEffect;
        public SortedAnimated xStatue;
        /// <summary>
        /// One effect per slot, null until PlaceGoo fills that slot. GoEndSlime uses the null
        /// checks to fill only missing slots, and the end sequence destroys all four.
        /// </summary>
        public SortedAnimated xGreenGoo;
        public SortedAnimated xRedGoo;
        public SortedAnimated xBlueGoo;
        public SortedAnimated xOrangeGoo;
        /// <summary>
        /// Update calls left before the four goo flags are checked; zero means no check is pending.
        /// OnAdd sets it to 90 and a non-instant PlaceGoo sets it to 60, both only on non-client
        /// roles.
        /// </summary>
        int iCheckForCompletionIn;

        /// <summary>
        /// These exist only for slots that were empty when OnAdd ran. Instruction 0 disables the
        /// matching pair so the filled slot stops responding.
        /// </summary>
        private DialogueInteractionTrigger xDialogTrigGreen, xDialogTrigRed, xDialogTrigBlue, xDialogTrigOrange;
        private ShowExamineIconTrigger xExamineTrigGreen, xExamineTrigRed, xExamineTrigBlue, xExamineTrigOrange;


        /// <summary>
        /// Set by MakeStaffTakeable; instruction 2 zeroes its collider layers so the pickup can no
        /// longer be used.
        /// </summary>
        private FlagInteractionTrigger xTakeWeaponTrigger;

        /// <summary>
        /// Creates the goo effect for one slot and stores it in the matching field. Only Red, Blue,
        /// Orange and Green are handled. Animation 0 is the 14-frame placement, clamped on its last
        /// frame, and animation 1 is a single frame. bInstant switches straight to animation 1,
        /// which OnAdd uses to restore saved slots.
        /// </summary>
        public void PlaceGoo(Color cCol, Boolean bInstant = false)
        {
            // Each colour branch overwrites this with the texture name under the Slime folder.
            String sCode = "Red";

            Dictionary<ushort, Animation> denxAnims = new Dictionary<ushort, Animation>();
            SortedAnimated sa = null;
            if (cCol == Color.Red)
            {
                sCode = "Red";

                denxAnims.Add(0, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/" + sCode), new Vector2(10, 13), 4, 14, 23, 19, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true));
                denxAnims.Add(1, new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/" + sCode), new Vector2(10, 13), 4, 1, 23, 19, 299, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true));
                sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(563, 327), 0, denxAnims));
                xRedGoo = sa;
            }
            if (cCol == Color.Blue)
            {
                sCode = "Blue";

                denxAnims.Add(0, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/" + sCode), new Vector2(10, 13), 4, 14, 23, 19, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true));
                denxAnims.Add(1, new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/" + sCode), new Vector2(10, 13), 4, 1, 23, 19, 299, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true));
                sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(544, 327), 0, denxAnims));
                xBlueGoo = sa;
            }
            if (cCol == Color.Orange)
            {
                sCode = "Orange";

                denxAnims.Add(0, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/" + sCode), new Vector2(10, 13), 4, 14, 23, 19, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true));
                denxAnims.Add(1, new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/" + sCode), new Vector2(10, 13), 4, 1, 23, 19, 299, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true));
                sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(576, 309), 0, denxAnims));
                xOrangeGoo = sa;
            }
            if (cCol == Color.Green)
            {
                sCode = "Green";

                
                // Only the green placement has instructions: the player speaks at frames 2 and 8
                // of animation 0. An instant placement switches to animation 1 right away.
                denxAnims.Add(0, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/" + sCode), new Vector2(10, 13), 4, 14, 23, 19, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 2f), new AnimInsEvent(AnimInsEvent.EventType.PlayerSpeak, "TrunkSurprised")),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8f), new AnimInsEvent(AnimInsEvent.EventType.PlayerSpeak, "RunHoney"))}));


                denxAnims.Add(1, new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/" + sCode), new Vector2(10, 13), 4, 1, 23, 19, 299, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true));
                sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(531, 309), 0, denxAnims));
                xGreenGoo = sa;

            }
            // Kept after its animation ends so the goo stays on the altar until the end sequence
            // destroys it at counter 30.
            sa.bDestroyAtEnd = false;
            sa.xRenderComponent.fVirtualHeight = 1f;
            if (bInstant)
            {
                sa.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
            else if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Only a freshly placed goo on a non-client role re-arms the completion check. Instant placements
                // during OnAdd restore saved state, and OnAdd itself arms the check on non-client
                // roles.
                iCheckForCompletionIn = 60;
            }
        }

        /// <summary>
        /// Builds the statue, then rebuilds either the finished scene or the per-slot state from
        /// flags. The statue's animation 0 is the plain texture and animation 1 is SlimeStatue2;
        /// animation 1 is used once the event is done, here or in SpawnSlimeParticles.
        /// </summary>
        public override void OnAdd()
        {
            Dictionary<ushort, Animation> denxAnims = new Dictionary<ushort, Animation>();

            denxAnims.Add(0, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/SlimeStatue"), new Vector2(13, 36), 4, 1, 27, 44, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true));
            denxAnims.Add(1, new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/SlimeStatue2"), new Vector2(13, 36), 4, 1, 27, 44, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true));

            xStatue = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(555, 312), 0, denxAnims));
            xStatue.bDestroyAtEnd = false;

            // Event already finished, so show the changed statue. Until BlobIslandStarted is set,
            // also rebuild the spawn effect and the weapon trigger. xFinishEffect must be assigned
            // before MakeStaffTakeable reads it.
            if (CAS.Flags.Contains(FlagCodex.FlagID._Event_SlimeAltar_GoneToBloomIsland))
            {
                xStatue.xRenderComponent.AsAnimated().SwitchAnimation(1);
                
                if (!CAS.Flags.Contains(FlagCodex.FlagID._Event_SlimeAltar_BlobIslandStarted))
                {
                    denxAnims = new Dictionary<ushort, Animation>();

                    denxAnims.Add(0, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/Spawn"), new Vector2(34, 56), 4, 66, 69, 83, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true));
                    // Animation 1 jumps to frame 66 at its start. MakeStaffTakeable switches to
                    // it, so the spawn effect shows that frame instead of replaying from the
                    // start.
                    denxAnims.Add(1, new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/Spawn"), new Vector2(34, 56), 4, 66, 69, 83, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] {new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 66))}));

                    xFinishEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xStatue.xTransform.v2Pos, 0, denxAnims));
                    xFinishEffect.bDestroyAtEnd = false;
                    xFinishEffect.xRenderComponent.fVirtualHeight = 1f;
                    MakeStaffTakeable();
                }
            }

            // Loads the spawn and goo textures now, before any PlaceGoo or end-sequence call asks
            // RegionContent for them.
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/Spawn");
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/Blue");
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/Red");
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/Green");
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/Orange");

            // Slots are only set up while the event is unfinished; once GoneToBloomIsland is set,
            // no goos or inspect triggers are created.
            if (!CAS.Flags.Contains(FlagCodex.FlagID._Event_SlimeAltar_GoneToBloomIsland))
            {
                if (CAS.Flags.Contains(FlagCodex.FlagID._Event_SlimeAltar_PutGreenGoo))
                {
                    PlaceGoo(Color.Green, true);
                }
                else
                {
                    // An empty slot gets a dialogue trigger whose collider SetInfo replaces, plus
                    // an examine icon over the same rectangle (526, 315, 14, 11 for green).
                    DialogueInteractionTrigger dit = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Misc_BigQuestion_Map15, new Vector2(597, 174));

                    dit.SetInfo(new BoxCollider(526, 315, 14, 11), "SlimeAltarInspect_Green", 0, false);
                    xDialogTrigGreen = dit;
                    xExamineTrigGreen = Program.game._SpecialConditions_AddExamineIcon(new Vector2(533, 302), new Rectangle(526, 315, 14, 11), 1);

                    xExamineTrigGreen.MakeIconSorted();
                }

                if (CAS.Flags.Contains(FlagCodex.FlagID._Event_SlimeAltar_PutBlueGoo))
                {
                    PlaceGoo(Color.Blue, true);
                }
                else
                {
                    DialogueInteractionTrigger dit = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Misc_BigQuestion_Map15, new Vector2(597, 174));

                    // Blue, red and orange choose their dialogue by whether the local player holds
                    // that goo item when the scene loads; otherwise the Unknown dialogue is used.
                    // Green always uses its own dialogue.
                    dit.SetInfo(new BoxCollider(540, 333, 12, 11), (CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Misc_IcyGoo)) ? "SlimeAltarInspect_Blue" : "SlimeAltarInspect_Unknown", 0, false);
                    xDialogTrigBlue = dit;
                    xExamineTrigBlue = Program.game._SpecialConditions_AddExamineIcon(new Vector2(546, 320), new Rectangle(540, 333, 12, 11), 1);
                    
                    xExamineTrigBlue.MakeIconSorted();
                }

                if (CAS.Flags.Contains(FlagCodex.FlagID._Event_SlimeAltar_PutRedGoo))
                {
                    PlaceGoo(Color.Red, true);
                }
                else
                {
                    DialogueInteractionTrigger dit = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Misc_BigQuestion_Map15, new Vector2(597, 174));

                    dit.SetInfo(new BoxCollider(559, 333, 12, 11), (CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Misc_RedGoo)) ? "SlimeAltarInspect_Red" : "SlimeAltarInspect_Unknown", 0, false);
                    xDialogTrigRed = dit;
                    xExamineTrigRed = Program.game._SpecialConditions_AddExamineIcon(new Vector2(565, 320), new Rectangle(559, 333, 12, 11), 1);
                    
                    xExamineTrigRed.MakeIconSorted();
                }
                if (CAS.Flags.Contains(FlagCodex.FlagID._Event_SlimeAltar_PutOrangeGoo))
                {
                    PlaceGoo(Color.Orange, true);
                }
                else
                {
                    DialogueInteractionTrigger dit = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Misc_BigQuestion_Map15, new Vector2(597, 174));

                    dit.SetInfo(new BoxCollider(572, 315, 12, 11), (CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Misc_Desert_OrangeGoo)) ? "SlimeAltarInspect_Orange" : "SlimeAltarInspect_Unknown", 0, false);
                    xDialogTrigOrange = dit;
                    xExamineTrigOrange = Program.game._SpecialConditions_AddExamineIcon(new Vector2(578, 302), new Rectangle(572, 315, 12, 11), 1);
                    
                    xExamineTrigOrange.MakeIconSorted();
                }


                // Only non-client roles run the completion check. After 90 Update calls, a save
                // whose four Put flags are all set, but whose event isn't finished, is completed
                // by Update.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    iCheckForCompletionIn = 90;
                }
            }
        }

        /// <summary>
        /// Handles three instruction IDs. ID 0 places goo, with afParams[0] as the colour index and
        /// afParams[1] as the player number. ID 1 runs GoEndSlime, which the server sends. ID 2
        /// turns off the weapon pickup and removes the spawn effect.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                byte byColour = (byte)afParams[0];
                byte byClientPlayerNumber = (byte)afParams[1];

                //0 Green, 1 Blue, 2 Red, 3 Orange

                Vector2 v2Pos;

                // Facing passed to the watcher: 1 for the green and blue spots left of the statue,
                // 3 for the red and orange spots to its right.
                ushort fFacing = 1;
                Utility.BaseFunction fFinaliseFunc;
                if (byColour == 0)
                {
                    fFinaliseFunc = new Utility.BaseFunction(PlaceGreenGoo);
                    v2Pos = new Vector2(516, 318);
                    // The flag is added at once, before the player reaches the spot; the finalise
                    // method adds it again when it runs.
                    CAS.Flags.Add(FlagCodex.FlagID._Event_SlimeAltar_PutGreenGoo);
                    xExamineTrigGreen.Cancel();
                    // Zeroing the collision layers takes both hitboxes out of play, so the slot
                    // can't be examined or talked to again while the placement is pending.
                    xExamineTrigGreen.colHitbox.ibitLayers = 0;
                    xDialogTrigGreen.colInteractCollider.ibitLayers = 0;
                }
                else if (byColour == 1)
                {
                    fFinaliseFunc = new Utility.BaseFunction(PlaceBlueGoo);
                    v2Pos = new Vector2(531, 333);
                    CAS.Flags.Add(FlagCodex.FlagID._Event_SlimeAltar_PutBlueGoo);

                    xExamineTrigBlue.Cancel();
                    xExamineTrigBlue.colHitbox.ibitLayers = 0;
                    xDialogTrigBlue.colInteractCollider.ibitLayers = 0;
                }
                else if (byColour == 2)
                {
                    fFacing = 3;
                    fFinaliseFunc = new Utility.BaseFunction(PlaceRedGoo);
                    v2Pos = new Vector2(582, 333);
                    CAS.Flags.Add(FlagCodex.FlagID._Event_SlimeAltar_PutRedGoo);

                    xExamineTrigRed.Cancel();
                    xExamineTrigRed.colHitbox.ibitLayers = 0;
                    xDialogTrigRed.colInteractCollider.ibitLayers = 0;
                }
                else
                {
                    // Any colour value other than 0, 1 or 2 lands here and is treated as orange.
                    fFinaliseFunc = new Utility.BaseFunction(PlaceOrangeGoo);
                    v2Pos = new Vector2(595, 315);
                    fFacing = 3;
                    CAS.Flags.Add(FlagCodex.FlagID._Event_SlimeAltar_PutOrangeGoo);

                    xExamineTrigOrange.Cancel();
                    xExamineTrigOrange.colHitbox.ibitLayers = 0;
                    xDialogTrigOrange.colInteractCollider.ibitLayers = 0;
                }

                // If no player view has that number, the flag and triggers are still changed, but
                // no watcher is added and no goo is placed by this call.
                PlayerView v = Program.game._Player_GetPlayerViewByNumber(byClientPlayerNumber);
                if (v != null)
                {
                    // The watcher moves the player to v2Pos with the given facing, then calls the
                    // finalise method, which runs PlaceGoo non-instantly.
                    Program.game._EntityMaster_AddWatcher(new Watchers.PlayerGoToThenRunMethod(v, v2Pos, fFinaliseFunc, fFacing));
                }

            }
            else if (byInstructionID == 1)
            {
                GoEndSlime();
            }
            else if (byInstructionID == 2)
            {
                // Both fields may be null, for example when no pickup has been created yet on this
                // machine, so each is checked before use.
                if (xTakeWeaponTrigger != null)
                {
                    xTakeWeaponTrigger.colInteractCollider.ibitLayers = 0;
                }
                if (xFinishEffect != null)
                {
                    xFinishEffect.bToBeDestroyed = true;
                }
            }
        }


        /// <summary>
        /// iState is 0 while idle, 1 while the end sequence runs and 2 when it is done. iCounter
        /// counts Update calls within state 1 and is reset by GoEndSlime.
        /// </summary>
        int iState = 0;
        int iCounter = 0;
        public override void Update()
        {
            // The pre-decrement makes the check run once, on the Update that takes the countdown
            // from 1 to 0. A value of 0 is skipped by the first test.
            if (iCheckForCompletionIn > 0 && --iCheckForCompletionIn == 0)
            {
                Boolean bComplete = true;

                // All four Put flags must be present; one missing flag leaves bComplete false and
                // nothing happens until the countdown is armed again.
                List<FlagCodex.FlagID> lsIDs = new List<FlagCodex.FlagID>() { FlagCodex.FlagID._Event_SlimeAltar_PutBlueGoo, FlagCodex.FlagID._Event_SlimeAltar_PutOrangeGoo, FlagCodex.FlagID._Event_SlimeAltar_PutRedGoo, FlagCodex.FlagID._Event_SlimeAltar_PutGreenGoo };
                foreach (FlagCodex.FlagID fidCheck in lsIDs)
                {
                    if (!CAS.Flags.Contains(fidCheck))
                    {
                        bComplete = false;
                    }
                }

                if (bComplete)
                {
                    GoEndSlime();
                }
            }


            if (iState == 1)
            {
                iCounter++;

                // Timeline of state 1: counters 1 to 29 shake the camera, counter 30 swaps the
                // goos for the spawn effect, and later counters shake while the rendered frame is
                // below 57, ending when the animation reaches its end.
                int iSlimeStart = 30;

                if (iCounter < iSlimeStart)
                {
                    Program.game.xCamera.SetShake(15);
                }
                else if (iCounter == iSlimeStart)
                {
                    // GoEndSlime fills any empty slot before setting iState to 1, so all four goo
                    // fields are set by this point.
                    xGreenGoo.bToBeDestroyed = true;
                    xRedGoo.bToBeDestroyed = true;
                    xBlueGoo.bToBeDestroyed = true;
                    xOrangeGoo.bToBeDestroyed = true;

                    Dictionary<ushort, Animation> denxAnims = new Dictionary<ushort, Animation>();

                    // Frame 58 of animation 0 calls SpawnSlimeParticles, one frame after the shake
                    // below stops at rendered frame 57.
                    denxAnims.Add(0, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/Spawn"), new Vector2(34, 56), 4, 66, 69, 83, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 58), new AnimInsEvent(SpawnSlimeParticles)) }));
                    denxAnims.Add(1, new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Slime Altar/Slime/Spawn"), new Vector2(34, 56), 4, 66, 69, 83, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] {new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 66))}));

                    xFinishEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xStatue.xTransform.v2Pos, 0, denxAnims));
                    xFinishEffect.bDestroyAtEnd = false;
                    xFinishEffect.xRenderComponent.fVirtualHeight = 1f;
                }
                else if (iCounter > iSlimeStart)
                {
                    if (xFinishEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame < 57)
                    {
                        Program.game.xCamera.SetShake(20);
                    }
                    if (xFinishEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().bAtEnd)
                    {
                        // Moving to state 2 stops the sequence, so MakeStaffTakeable runs once.
                        iState = 2;
                        iCounter = 0;

                        MakeStaffTakeable();
                    }
                }  
            }
        }

        /// <summary>
        /// Called from frame 58 of the spawn animation. Gives a strong camera shake, switches the
        /// statue to its changed animation and scatters 40 coloured particles from a rectangle
        /// above the statue.
        /// </summary>
        public void SpawnSlimeParticles()
        {
            CAS.Camera.SetShake(50);

            Rectangle recArea = new Rectangle(544, 281, 22, 20);

            xStatue.xRenderComponent.AsAnimated().SwitchAnimation(1);

            // Particle type cycles on i % 4: 0 is the plain slime particle, 1 blue, 2 red, 3
            // orange, so each type gets 10 particles.
            for (int i = 0; i < 40; i++)
            {
                SortedAnimated.SortedAnimatedEffects saeAis = SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle;
                if (i % 4 == 1)
                {
                    saeAis = SortedAnimated.SortedAnimatedEffects._HitEffect_BlueSlimeParticle;
                }
                else if (i % 4 == 2)
                {
                    saeAis = SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle;
                }
                else if (i % 4 == 3)
                {
                    saeAis = SortedAnimated.SortedAnimatedEffects._HitEffect_OrangeSlimeParticle;
                }
                // recArea.Center is (555, 291). For a random end point of (560, 285), the
                // difference (5, -6) normalises to about (0.64, -0.77).
                Vector2 v2Start = Utility.PointToVector2(recArea.Center);

                Vector2 v2EndPos = Utility.RandomizePositionInsideRectangle(recArea, CAS.RandomInVisual);

                Vector2 v2Velocity = Utility.Normalize(v2EndPos - v2Start);

                // The vertical component is made non-negative, so in the example -0.77 becomes
                // 0.77.
                if (v2Velocity.Y < 0)
                {
                    v2Velocity.Y *= -1;
                }

                // End points above y 294 get an extra 0.2 downward; in the example 285 < 294 gives
                // 0.97, and the speed factor below scales the vector by 2 to 3.
                if (v2EndPos.Y < 294)
                {
                    v2Velocity.Y += 0.2f;
                }

                v2Velocity *= (2f + 1 * (float)CAS.RandomInVisual.NextDouble());

                // Each particle starts at its random end point, not the centre; v2Start only sets
                // the direction. The fourth argument is 110 plus 0 to 39.
                _Effect_MovingAnimated ei = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2EndPos, saeAis, v2Velocity, 110 + CAS.RandomInVisual.Next(40), 20, 0.93f));
                ei.bDestroyAtEnd = false;
            }
        }

        /// <summary>
        /// Shows the spawn effect's animation 1 and adds a trigger over the statue that sets
        /// WeaponTaken. xFinishEffect must already be set, which OnAdd and the end sequence ensure
        /// before calling.
        /// </summary>
        public void MakeStaffTakeable()
        {
            xFinishEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);

            FlagInteractionTrigger fit = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Misc_BigQuestion_Map15_Red, Vector2.Zero) as FlagInteractionTrigger;
            // The trigger is added at Vector2.Zero, and SetInfo then gives it the 21 by 18 box at
            // (545, 306).
            fit.SetInfo(new BoxCollider(new Rectangle(545, 306, 21, 18)), 0, FlagCodex.FlagID._Event_SlimeAltar_WeaponTaken);
            fit.bIsPlate = false;
            fit.bEnforceDirection = false;
            fit.bClientForwardOnly = true;

            xTakeWeaponTrigger = fit;
        }

        /// <summary>
        /// Fills any slot whose goo field is null with a non-instant placement, starts the state 1
        /// sequence and sets GoneToBloomIsland. A server forwards instruction 1, so clients run the
        /// same method and fill their own missing goos.
        /// </summary>
        public void GoEndSlime()
        {
            if (xBlueGoo == null)
            {
                PlaceBlueGoo();
            }
            if (xRedGoo == null)
            {
                PlaceRedGoo();
            }
            if (xGreenGoo == null)
            {
                PlaceGreenGoo();
            }
            if (xOrangeGoo == null)
            {
                PlaceOrangeGoo();
            }

            // Resetting iCounter makes the sequence start from its first shake frame.
            iState = 1;
            iCounter = 0;
            CAS.SoundSystem.PlayInterfaceCue("SlimeAltarComplete");

            CAS.Flags.Add(FlagCodex.FlagID._Event_SlimeAltar_GoneToBloomIsland);
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }
        }

        /// <summary>
        /// Places the goo non-instantly and adds the slot's flag. Used as the walk watcher's
        /// finalise callback and by GoEndSlime. On non-client roles, PlaceGoo also re-arms the
        /// 60-call completion check.
        /// </summary>
        public void PlaceRedGoo()
        {
            PlaceGoo(Color.Red);
            CAS.Flags.Add(FlagCodex.FlagID._Event_SlimeAltar_PutRedGoo);
        }
        public void PlaceBlueGoo()
        {
            PlaceGoo(Color.Blue);
            CAS.Flags.Add(FlagCodex.FlagID._Event_SlimeAltar_PutBlueGoo);
        }
        public void PlaceGreenGoo()
        {
            PlaceGoo(Color.Green);
            CAS.Flags.Add(FlagCodex.FlagID._Event_SlimeAltar_PutGreenGoo);
        }
        public void PlaceOrangeGoo()
        {
            PlaceGoo(Color.Orange);
            CAS.Flags.Add(FlagCodex.FlagID._Event_SlimeAltar_PutOrangeGoo);
        }
    }
}
