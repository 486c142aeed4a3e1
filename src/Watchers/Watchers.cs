/*
 * Runs per-tick watchers that drive scripted scene effects. They cover a wall of animated eyes
 * that open in a staggered random order and close where colliders block them, a goo wall that
 * knocks players back and jiggles when hit, texture crossfades and drifting music pitch for a
 * haunted house, and small helpers for moving an entity, spawning rain rings and trailing heart
 * particles. Each class keeps its own counters and an integer state, and its Update advances them
 * once per call. The eye wall passes eyes from a waiting queue to an opening queue as their
 * blockers expire, then opens queued eyes one at a time. Some watchers need a setup call before
 * Update is useful, such as ScanForEyes, SetupPreSpawn or SetAttackPhase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    /// <summary>
    /// Update branches on iState: 1 (set by ScanForEyes) runs blinking, blocker expiry and
    /// staggered opening; -1 only drains lxNowOpening; 10 closes the eyes one by one.
    /// </summary>
    public class WallOfEyesWatcher : Watcher
    {
        /// <summary>
        /// An eye may be opened by Update only while liBlockers is empty.
        /// </summary>
        public class EyeSlot
        {
            public Collider colBounds;
            public SortedAnimated xEye;
            /// <summary>
            /// Ids here are keys of dixActiveEyeBlockers; Update prunes ids whose blocker is gone,
            /// but only for eyes sitting in lxWaitingToOpen.
            /// </summary>
            public List<int> liBlockers = new List<int>();

            public EyeSlot(Collider colBounds, SortedAnimated xEye)
            {
                this.colBounds = colBounds;
                this.xEye = xEye;
            }
        }

        /// <summary>
        /// Update checks xDeleteWhenDestroyed first, so when it is set the countdown is never read.
        /// </summary>
        public class EyeBlocker
        {
            //should stay blocked until deleted explicity or until the time is zero, can ignore deleteWhenDestroyed which is used to keep the blocker open as long as the object exists
            public int iTimeUntilDelete;
            public IEntity xDeleteWhenDestroyed;
        }

        /// <summary>
        /// Keyed by the random id made in BlockEyes; an entry is removed once it expires, after
        /// which eyes drop that id.
        /// </summary>
        public Dictionary<int, EyeBlocker> dixActiveEyeBlockers = new Dictionary<int, EyeBlocker>();

        /// <summary>
        /// Every registered eye; the two queues below hold subsets of these.
        /// </summary>
        public List<EyeSlot> lxEyes = new List<EyeSlot>();
        public List<EyeSlot> lxWaitingToOpen = new List<EyeSlot>();
        public List<EyeSlot> lxNowOpening = new List<EyeSlot>();

        /// <summary>
        /// Ticks until the next eye in lxNowOpening is picked; recomputed from the queue size after
        /// each pick.
        /// </summary>
        public int iNextOpenIn;

        public int iState;

        /// <summary>
        /// Counts down to the next random blink in state 1, and is reused as a counting-up timer in
        /// state 10.
        /// </summary>
        public int iRandomBlinkCooldown;

        /// <summary>
        /// Created only in SetupPreSpawn, so that must run before OpenNextRandom,
        /// OpenUntilThisNumber or OpenAll, which all draw from it.
        /// </summary>
        public System.Random randCutsceneOpenings;

        public void ScanForEyes()
        {
            // Entering state 1 turns on blinking, blocker handling and automatic opening in
            // Update.
            iState = 1;

            foreach (IEffect effEffect in Program.game.lxEffects)
            {
                SortedAnimated xEffect = effEffect as SortedAnimated;

                if (xEffect != null)
                {
                    // Lower bound inclusive, upper exclusive, so this relies on the enum order;
                    // types in range other than Big, Medium and Small still register with the
                    // default radius of 4.
                    if (xEffect.enEffectType >= SortedAnimated.SortedAnimatedEffects._Unique_GhostShip_TwilightEffects_EyeBig01
                        && xEffect.enEffectType < SortedAnimated.SortedAnimatedEffects._Unique_GhostShip_TwilightEffects_JrPiloteWink01)
                    {
                        AddEye(xEffect);
                    }
                }
            }
        }

        public void AddEye(SortedAnimated xEye)
        {
            Rectangle recArea = Rectangle.Empty;

            float fRad = 4f;

            if (xEye.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_GhostShip_TwilightEffects_EyeBig01)
            {
                recArea = new Rectangle((int)(xEye.xTransform.v2Pos.X - 6), (int)(xEye.xTransform.v2Pos.Y - 4), 12, 7);
                fRad = 6;
            }
            else if (xEye.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_GhostShip_TwilightEffects_EyeMedium01)
            {
                recArea = new Rectangle((int)(xEye.xTransform.v2Pos.X - 4), (int)(xEye.xTransform.v2Pos.Y - 3), 8, 5);
                fRad = 4;
            }
            else if (xEye.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_GhostShip_TwilightEffects_EyeSmall01)
            {
                recArea = new Rectangle((int)(xEye.xTransform.v2Pos.X - 3), (int)(xEye.xTransform.v2Pos.Y - 3), 6, 4);
                fRad = 3;
            }

            // Switching to 17 and then 12 leaves the eye on animation 12, the animation the random
            // blink in Update requires.
            xEye.xRenderComponent.AsAnimated().SwitchAnimation(17);
            xEye.xRenderComponent.AsAnimated().SwitchAnimation(12);
            // The sphere is centred on the eye's position; BlockEyes tests colliders against it.
            lxEyes.Add(new EyeSlot(new SphereCollider(fRad, xEye.xTransform.v2Pos), xEye));
        }

        public void SetupPreSpawn()
        {
            // Fixed seed 1 gives the same opening order every time for the same eye list order.
            randCutsceneOpenings = new System.Random(1);

            //add all eyes to waiting for opening, but close them instantly
            for (int i = 0; i < lxEyes.Count; i++)
            {
                lxEyes[i].xEye.xRenderComponent.AsAnimated().SwitchAnimation(17);

                // If both queues were empty before, GetNumberOfOpenEyes now returns 0.
                lxWaitingToOpen.Add(lxEyes[i]);
            }
        }

        /// <summary>
        /// In state -1 Update never moves eyes out of lxWaitingToOpen, so these open methods are
        /// what release them there; in state 1 Update releases any unblocked waiting eye by itself.
        /// The actual opening still happens later in Update.
        /// </summary>
        public void OpenNextRandom(int iAmount = 1)
        {
            for (int i = 0; i < iAmount && lxWaitingToOpen.Count > 0; i++)
            {
                int iIndex = randCutsceneOpenings.Next(lxWaitingToOpen.Count);

                lxNowOpening.Add(lxWaitingToOpen[iIndex]);
                lxWaitingToOpen.RemoveAt(iIndex);
            }
        }

        public void OpenUntilThisNumber(int iEyesToBeOpen)
        {
            int iAlreadyOpen = GetNumberOfOpenEyes();

            // Example: 20 eyes with 5 waiting and 3 opening gives 12 open; a target of 15 moves 3
            // eyes, and a target of 12 or less gives zero or a negative count, so the loop does
            // not run.
            int iEyesToOpen = iEyesToBeOpen - iAlreadyOpen;

            for (int i = 0; i < iEyesToOpen && lxWaitingToOpen.Count > 0; i++)
            {
                int iIndex = randCutsceneOpenings.Next(lxWaitingToOpen.Count);

                lxNowOpening.Add(lxWaitingToOpen[iIndex]);
                lxWaitingToOpen.RemoveAt(iIndex);
            }
        }

        public void OpenAll()
        {
            // Only the order in which eyes join lxNowOpening is seeded; which queued eye opens
            // next is still chosen in Update with CAS.RandomInVisual.
            while (lxWaitingToOpen.Count > 0)
            {
                int iIndex = randCutsceneOpenings.Next(lxWaitingToOpen.Count);

                lxNowOpening.Add(lxWaitingToOpen[iIndex]);
                lxWaitingToOpen.RemoveAt(iIndex);
            }
        }

        /// <summary>
        /// Skips the staggered timer in Update and ignores liBlockers, switching every queued eye
        /// straight to animation 10, the same animation Update uses to open an eye.
        /// </summary>
        public void OpenAllInstantly()
        {
            while (lxWaitingToOpen.Count > 0)
            {
                // Always takes the front, since order does not matter when every eye opens in the
                // same call.
                int iIndex = 0;

                lxNowOpening.Add(lxWaitingToOpen[iIndex]);
                lxWaitingToOpen.RemoveAt(iIndex);
            }

            while (lxNowOpening.Count > 0)
            {
                lxNowOpening[0].xEye.xRenderComponent.AsAnimated().SwitchAnimation(10);

                lxNowOpening.RemoveAt(0);
            }
        }

        //prevents eyes from opening, eyes that are already open will close
        public void BlockEyes(ushort iTimeToBlock = 300, IEntity xEndWhenDestroeyd = null, params Collider[] aCols)
        {
            // A repeated random id overwrites the existing entry through the indexer below instead
            // of throwing, and the eyes then share that id between both blocks.
            int iId = CAS.RandomInVisual.Next();

            //first, check all arguments against the existing eyes
            foreach (Collider colThing in aCols)
            {
                foreach (EyeSlot eslotEye in lxEyes)
                {
                    // Each collider is tested against each eye, so an eye touched by several
                    // colliders gets the id once per collider; the pruning in Update removes every
                    // copy.
                    if (Program.game.xCollisionMaster.TryCollision(colThing, eslotEye.colBounds))
                    {
                        //close the eye
                        if (eslotEye.xEye.xRenderComponent.AsAnimated().iActiveAnimation == 10 || eslotEye.xEye.xRenderComponent.AsAnimated().iActiveAnimation == 13)
                        {
                            eslotEye.xEye.xRenderComponent.AsAnimated().SwitchAnimation(16);
                        }
                        else if (eslotEye.xEye.xRenderComponent.AsAnimated().iActiveAnimation == 11 || eslotEye.xEye.xRenderComponent.AsAnimated().iActiveAnimation == 12)
                        {
                            eslotEye.xEye.xRenderComponent.AsAnimated().SwitchAnimation(15);
                        }

                        //add this blocker to the list of blockers for this eye
                        eslotEye.liBlockers.Add(iId);

                        //add the eye to the waiting list, the eye will ignore this if it is already waiting
                        if (!lxWaitingToOpen.Contains(eslotEye))
                        {
                            lxWaitingToOpen.Add(eslotEye);
                        }
                    }
                }
            }

            //create and add the blocker
            EyeBlocker xBlocker = new EyeBlocker();

            // With an entity the countdown stays 0 and is ignored; an empty aCols still registers
            // a blocker that simply blocks no eye.
            if (xEndWhenDestroeyd != null)
            {
                xBlocker.xDeleteWhenDestroyed = xEndWhenDestroeyd;
            }
            else
            {
                xBlocker.iTimeUntilDelete = iTimeToBlock;
            }

            dixActiveEyeBlockers[iId] = xBlocker;
        }

        public int GetNumberOfOpenEyes()
        {
            // Example: 30 eyes with 8 waiting and 2 opening gives 20.
            return lxEyes.Count - (lxWaitingToOpen.Count + lxNowOpening.Count);
        }

        public override void Update()
        {
            if (iState == -1)
            {
                if (lxNowOpening.Count > 0)
                {
                    // State -1 never expires blockers, so eyes it picks with blockers are simply
                    // dropped.
                    iNextOpenIn--;

                    if (iNextOpenIn <= 0)
                    {
                        int iIndex = CAS.RandomInVisual.Next(lxNowOpening.Count);

                        //only open if no blockers
                        if (lxNowOpening[iIndex].liBlockers.Count == 0)
                        {
                            lxNowOpening[iIndex].xEye.xRenderComponent.AsAnimated().SwitchAnimation(10);
                        }

                        lxNowOpening.RemoveAt(iIndex);

                        // Queue sizes of 12 or more give 1 or less, so one eye per tick; 6 to 11
                        // give 2, one every second tick; below 6 give 3, one every third tick.
                        iNextOpenIn = 3 - (lxNowOpening.Count / 6);
                    }
                }


            }
            else if (iState == 1)
            {
                iRandomBlinkCooldown--;

                if (iRandomBlinkCooldown <= 0)
                {
                    // If the chosen eye is not on animation 12, this cooldown passes with no
                    // blink.
                    EyeSlot slotToBlink = lxEyes[CAS.RandomInVisual.Next(lxEyes.Count)];

                    if (slotToBlink.xEye.xRenderComponent.AsAnimated().iActiveAnimation == 12)
                    {
                        slotToBlink.xEye.xRenderComponent.AsAnimated().SwitchAnimation(13);
                    }

                    // Example: 40 eyes give 50 plus Next(16), so 50 to 65 ticks; 240 eyes give 0
                    // plus Next(1), which the clamp below raises to 10.
                    iRandomBlinkCooldown = 60 - (lxEyes.Count / 4) + CAS.RandomInVisual.Next(Math.Max(1, 20 - (lxEyes.Count / 10)));

                    if (iRandomBlinkCooldown < 10)
                    {
                        iRandomBlinkCooldown = 10;
                    }
                }

                //update the blockers
                List<int> liToDelete = new List<int>();
                foreach (KeyValuePair<int, EyeBlocker> kvBlocker in dixActiveEyeBlockers)
                {
                    if (kvBlocker.Value.xDeleteWhenDestroyed != null)
                    {
                        if (kvBlocker.Value.xDeleteWhenDestroyed.bToBeDestroyed)
                        {
                            liToDelete.Add(kvBlocker.Key);
                        }
                    }
                    else
                    {
                        kvBlocker.Value.iTimeUntilDelete--;

                        if (kvBlocker.Value.iTimeUntilDelete <= 0)
                        {
                            liToDelete.Add(kvBlocker.Key);
                        }
                    }
                }

                //remove the blocker id from the eyes
                for (int i = 0; i < liToDelete.Count; i++)
                {
                    dixActiveEyeBlockers.Remove(liToDelete[i]);
                }

                // The i-- and j-- keep the indices right after RemoveAt, so no element is skipped.
                for (int i = 0; i < lxWaitingToOpen.Count; i++)
                {
                    for (int j = 0; j < lxWaitingToOpen[i].liBlockers.Count; j++)
                    {
                        if (!dixActiveEyeBlockers.ContainsKey(lxWaitingToOpen[i].liBlockers[j]))
                        {
                            lxWaitingToOpen[i].liBlockers.RemoveAt(j--);
                        }
                    }

                    //if there are no blockers remaining for this eye, move it to the list of eyes currently opening
                    if (lxWaitingToOpen[i].liBlockers.Count == 0)
                    {
                        lxNowOpening.Add(lxWaitingToOpen[i]);
                        lxWaitingToOpen.RemoveAt(i--);
                    }
                }

                // Same staggered opening as state -1, with identical timing.
                if (lxNowOpening.Count > 0)
                {
                    iNextOpenIn--;

                    if (iNextOpenIn <= 0)
                    {
                        int iIndex = CAS.RandomInVisual.Next(lxNowOpening.Count);

                        //only open if no blockers
                        if (lxNowOpening[iIndex].liBlockers.Count == 0)
                        {
                            lxNowOpening[iIndex].xEye.xRenderComponent.AsAnimated().SwitchAnimation(10);
                        }

                        lxNowOpening.RemoveAt(iIndex);

                        iNextOpenIn = 3 - (lxNowOpening.Count / 6);
                    }
                }
            }
            else if (iState == 10) //closing the eyes down
            {
                // Every 14 ticks the first eye switches to animation 15 and leaves lxEyes; for
                // example 28 eyes finish after 392 ticks, and nothing happens once the list is
                // empty.
                iRandomBlinkCooldown++;

                int iBlinkFactor = 14;

                if (iRandomBlinkCooldown >= iBlinkFactor && lxEyes.Count > 0)
                {
                    iRandomBlinkCooldown = 0;

                    lxEyes[0].xEye.xRenderComponent.AsAnimated().SwitchAnimation(15);
                    lxEyes.RemoveAt(0);
                }
            }
        }
    }

    /// <summary>
    /// Knocks players back along a set direction with a non-damaging attack, and jiggles the goo
    /// and speeds its bubbles for 60 ticks after a hit. SetAttackPhase and xGoo must be set before
    /// a hit reaches Update, which reads both.
    /// </summary>
    public class GooWallWatcher : Watcher
    {
        public StaticEnvironment xGoo;

        public List<Effect_FloatyThing> lxFloatyThings = new List<Effect_FloatyThing>();

        int iboso = 0;

        int iCounter = 0;

        AttackPhase xAP;
        CollisionComponent xColCom;

        /// <summary>
        /// Both hit callbacks restart the sequence at 1, so a hit during a running sequence starts
        /// it over.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            iCounter = 1;
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            iCounter = 1;
        }

        /// <summary>
        /// Needs SetAttackPhase first, and only touches the first collider in the list.
        /// </summary>
        public void ToggleAttackPhase(bool bTurnOn)
        {
            if (bTurnOn)
            {
                xAP.lxCurrentColliders[0].bIsActive = true;
            }
            else
            {
                xAP.lxCurrentColliders[0].bIsActive = false;
            }
        }

        /// <summary>
        /// Builds a non-damaging attack with hitstun, knockback 12 in the given direction, shield
        /// ignored and hit entities not remembered, backed by one box collider the size of
        /// recHitbox placed at its centre. The collider sits in a new CollisionComponent on the
        /// Enemies layer while the attack targets Players.
        /// </summary>
        public void SetAttackPhase(Rectangle recHitbox, Vector2 v2KnockBackDir)
        {
            xAP = new AttackPhase(this);
            xAP.xStats.v2KnockbackDirectionOverride = v2KnockBackDir;
            xAP.xStats.fKnockBack = 12f;
            xAP.xStats.enNonDamaging = AttackStats.NonDamaging.True_WithHitStun;
            xAP.xStats.bSuperShortStunTime = true;
            xAP.xStats.bIgnoreShield = true;

            xAP.xStats.bRememberHitEntities = false;

            BoxCollider xBoxCol = new BoxCollider(recHitbox.Width, recHitbox.Height, 0, Vector2.Zero, new TransformComponent(Utility.PointToVector2(recHitbox.Center)), 0, this);
            xBoxCol.xAttackPhase = xAP;
            xBoxCol.ibitLayers = Utility.CreateIntMask((int)Collider.ColliderLayers.PlayersPlayerAttacks);

            xAP.lxCurrentColliders.Add(xBoxCol);

            xAP.lenLayers.Add(Collider.ColliderLayers.Players);

            xAP.RegisterCurrent();

            xColCom = new CollisionComponent();

            xColCom.AddHitboxCollider(xBoxCol, Collider.ColliderLayers.Enemies);

            xBoxCol.xBaseStats = new BaseStats(this);
        }



        public override void Update()
        {
            iboso++;
            if (iboso == 180)
            {
                iboso = 0;
            }

            // iCounter 0 means idle; any positive value is a running sequence.
            if (iCounter > 0)
            {
                iCounter++;

                if (iCounter < 12)
                {
                    // iCounter / 3 is integer division: ticks 2 to 2 give -1, 3 to 5 give +1, 6 to
                    // 8 give -1 and 9 to 11 give +1, so the goo shakes in 3-tick steps.
                    float fOffset = (iCounter / 3) % 2 == 0 ? -1 : 1;

                    // A zero Y in the knockback direction shakes horizontally; any other value
                    // shakes vertically.
                    if (xAP.xStats.v2KnockbackDirectionOverride.Y == 0)
                    {
                        xGoo.xRenderComponent.v2OffsetRenderPos = new Vector2(fOffset, 0f);
                    }
                    else
                    {
                        xGoo.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, fOffset);
                    }
                }
                else if (iCounter == 12)
                {
                    xGoo.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                }

                int iTotalTime = 60;
                float fPercentComplete = iCounter / (float)iTotalTime;

                // Example: at tick 30 the input is 30/60 * 0.5 = 0.25, and the result is
                // subtracted from 1.
                fPercentComplete = 1f - Utility.Percent_RealAndragrad(fPercentComplete * 0.5f);

                foreach (Effect_FloatyThing gooBubble in lxFloatyThings)
                {
                    // The loop runs the ceiling of fPercentComplete * 10 times, for example 6
                    // extra bubble updates when it is 0.55.
                    for (int i = 0; i < fPercentComplete * 10f; i++)
                    {
                        gooBubble.Update();
                    }
                }

                // The counter runs from 2 up to 60 and then returns to idle.
                if (iCounter == iTotalTime)
                {
                    iCounter = 0;
                }
            }
        }
    }
    //gradually replaces the nice textures with worn ones
    public class SpookingtonTextureReplacementWatcher : Watcher
    {
        /// <summary>
        /// Decides whether added things start visible; ReplaceTextures does not change it.
        /// </summary>
        public bool bHouseIsNice = true;

        private List<RenderComponent> lxNiceThingsToFadeOut = new List<RenderComponent>();
        private List<RenderComponent> lxWornThingsToFadeIn = new List<RenderComponent>();

        /// <summary>
        /// While the house is nice, nice things stay visible and are queued to fade out; otherwise
        /// they are hidden at once and not tracked.
        /// </summary>
        public void AddNiceThing(RenderComponent rc)
        {
            if (!bHouseIsNice)
            {
                rc.fAlpha = 0f;
            }
            else
            {
                lxNiceThingsToFadeOut.Add(rc);
            }
        }
        /// <summary>
        /// Worn things start hidden while the house is nice, and are always queued to fade in.
        /// </summary>
        public void AddWornThing(RenderComponent rc)
        {
            if (bHouseIsNice)
            {
                rc.fAlpha = 0f;
            }

            lxWornThingsToFadeIn.Add(rc);
        }

        public void ReplaceTextures()
        {
            // Both sets fade over the same 16 frames starting in the same call, so the textures
            // crossfade.
            int iFrames = 16;

            foreach (RenderComponent rcNice in lxNiceThingsToFadeOut)
            {
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcNice, iFrames, 1, 0));
            }
            foreach (RenderComponent rcWorn in lxWornThingsToFadeIn)
            {
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(rcWorn, iFrames, 1, 0));
            }
        }
    }
    /// <summary>
    /// Drifts the background music's PitchAdjustment variable according to how many of three
    /// challenge flags are set. It holds pitch, drifts randomly around fCenterPitch, or ramps down
    /// to -12 and then swaps to another song.
    /// </summary>
    public class SpookingtonPitchAdjustWatcher : Watcher
    {
        public float fTargetPitch;
        public float fCurrentPitch;

        /// <summary>
        /// Besides the values listed below, -2 makes Update do nothing and -1 holds the pitch at 3.
        /// </summary>
        public int iState;

        //0 -> random amounts to the left of center
        //1 -> random amounts to the right of center
        //10 -> wind down pitch, the spookington piano is over
        //11 -> drop down pitch, get ready to swap spookington songs!

        public float fCenterPitch;

        int iChallengesWon;
        int iExistTimer;

        /// <summary>
        /// Ticks until the next target change in states 0 and 1; states 10 and 11 reuse it as a
        /// counting-up timer.
        /// </summary>
        public int iChangePitchIn = 200;

        public override void OnAdd()
        {
            //check for which challenge is beaten and adjust accordingly

            //get the amount of challenges the player has won
            if (CAS.Flags.Contains(FlagCodex.FlagID.spook_floorD_1))
            {
                iChallengesWon++;
            }
            if (CAS.Flags.Contains(FlagCodex.FlagID.spook_floorC_1el))
            {
                iChallengesWon++;
            }
            if (CAS.Flags.Contains(FlagCodex.FlagID.spook_floorB_1yuv))
            {
                iChallengesWon++;
            }

            // 0 or 1 challenges give the idle state -2, 2 give random drift, and 3 give the
            // wind-down.
            if (iChallengesWon == 0)
            {
                iState = -2;
                return;
            }
            else if (iChallengesWon == 1)
            {
                iState = -2;
            }
            else if (iChallengesWon == 2)
            {
                iState = 1;

                fCenterPitch = 0f;

                if (Program.game.xSoundSystem.cueBackgroundMusic != null && Program.game.xSoundSystem.cueBackgroundMusic.IsPlaying)
                {
                    // Starting from the cue's current value avoids a jump when drifting begins.
                    fTargetPitch = fCurrentPitch = Program.game.xSoundSystem.cueBackgroundMusic.GetVariable("PitchAdjustment");
                }
            }
            else if (iChallengesWon == 3)
            {
                iState = 10;

                // Resets the counter so the 220-tick delay in state 10 is measured from here.
                iChangePitchIn = 0;
            }
        }

        public override void Update()
        {
            // Returning early pauses every timer, including iExistTimer, during cutscenes.
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                return;
            }

            iExistTimer++;

            if (iState == 0 || iState == 1)
            {
                if (--iChangePitchIn <= 0)
                {
                    // Next(2) is 0 or 1, so state 0 targets the centre or one below it, and state
                    // 1 the centre or one above it, alternating each change.
                    fTargetPitch = fCenterPitch + (CAS.RandomInVisual.Next(2) * (iState == 0 ? -1 : 1));

                    iState = iState == 0 ? 1 : 0;

                    // Waits grow with time: after 1200 counted ticks they are 100 ticks longer
                    // than at the start.
                    iChangePitchIn = 200 + CAS.RandomInVisual.Next(300) + (iExistTimer / 12);
                }

                if (Program.game.xSoundSystem.cueBackgroundMusic != null && Program.game.xSoundSystem.cueBackgroundMusic.IsPlaying)
                {
                    // Moves 5% of the remaining gap each tick, so the pitch eases toward its
                    // target.
                    fCurrentPitch = MathHelper.Lerp(fCurrentPitch, fTargetPitch, 0.05f);
                    Program.game.xSoundSystem.cueBackgroundMusic.SetVariable("PitchAdjustment", fCurrentPitch);
                }
            }
            else if (iState == 10)
            {
                iChangePitchIn++;

                int iStartAt = 220;

                if (iChangePitchIn > iStartAt)
                {
                    // Example: at tick 370 the pitch is (150 / 300) * -12 = -6; it reaches -12 at
                    // tick 520.
                    float fTargetPitchHolder = ((iChangePitchIn - iStartAt) / 300f) * -12f;

                    if (fTargetPitchHolder < -12)
                    {
                        fTargetPitchHolder = -12;
                    }

                    if (Program.game.xSoundSystem.cueBackgroundMusic != null && Program.game.xSoundSystem.cueBackgroundMusic.IsPlaying)
                    {
                        Program.game.xSoundSystem.cueBackgroundMusic.SetVariable("PitchAdjustment", fTargetPitchHolder);
                    }

                    // The exact comparison works because the clamp above assigns -12 exactly.
                    if (fTargetPitchHolder == -12)
                    {
                        iState = 11;
                        iChangePitchIn = 0;
                    }
                }
            }
            else if (iState == 11)
            {
                iChangePitchIn++;

                int iCrossFadeTime = 300;
                int iStartFade = 120;
                
                // Timeline: the current song fades out over 300 ticks starting at tick 120, and
                // the new song starts at tick 424, four ticks after the fade ends.
                if (iChangePitchIn == iStartFade)
                {
                    Program.game.xSoundSystem.StopSong(iCrossFadeTime);
                }

                if (iChangePitchIn == iStartFade + iCrossFadeTime + 4)
                {
                    Program.game.xSoundSystem.PlaySong("GhostShipPiano", true);
                    Program.game.xSoundSystem.xMusicVolumeMods.fVolumeChangeSpeed = 0.001f;

                    // Records a string flag in the session data.
                    Program.game.xGameSessionData.hsActiveStringFlags.Add("gopia_no+");

                    // Changes the ship ambience volume only if that cue exists.
                    if (Bagmen.GhostShip_F0_ArrivalBagman.cueShipAmbient != null)
                    {
                        Program.game._EntityMaster_AddWatcher(new GraduallyChangeVolumeInCueWatcher(Bagmen.GhostShip_F0_ArrivalBagman.cueShipAmbient, 50, 0.01f));
                    }
                }
            }

            if (iState == -1)
            {
                if (Program.game.xSoundSystem.cueBackgroundMusic != null && Program.game.xSoundSystem.cueBackgroundMusic.IsPlaying)
                {
                    // The pitch is held at -12 + 15 = 3 every tick in this state.
                    Program.game.xSoundSystem.cueBackgroundMusic.SetVariable("PitchAdjustment", -12 + 15);
                }
            }
        }
    }
    /// <summary>
    /// Moves an entity by a fixed amount each tick while a chosen render component is visible.
    /// </summary>
    public class MoveWhenAlphaIsGreaterThanZeroWatcher : Watcher
    {
        public Vector2 v2MovePerTick;

        public IEntity xToMove;
        public RenderComponent xRenderComponent;

        public MoveWhenAlphaIsGreaterThanZeroWatcher(RenderComponent xRenderComponent, IEntity xToMove, Vector2 v2MovePerTick)
        {
            this.xRenderComponent = xRenderComponent;
            this.xToMove = xToMove;
            this.v2MovePerTick = v2MovePerTick;
        }
        public override void Update()
        {
            // At zero alpha the entity stays where it is, so moving follows the fade.
            if (xRenderComponent.fAlpha > 0)
            {
                xToMove.xTransform.v2Pos += v2MovePerTick;
            }
        }
    }

    public class RainEffectInDalbedexBattleWatcher : Watcher
    {
        /// <summary>
        /// Works out to x 368, y 186, width 830 and height 187.
        /// </summary>
        public Rectangle recSpawnWaterRings = new Rectangle(132 + 236, 102 + 84, 415 * 2, 187);

        public override void OnAdd()
        {

        }

        public override void Update()
        {
            // Spawns one ring every 6 in-game frames, timed by the global frame counter.
            if (Program.game.xStateMaster.iInGameFrameUpdates % 6 == 0)
            {
                Vector2 v2SpawnPos = SoG.Utility.RandomizePositionInsideRectangle(recSpawnWaterRings, CAS.RandomInVisual);

                SortedAnimated sortAnim = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2SpawnPos, SortedAnimated.SortedAnimatedEffects.WaterLeafRings, RenderMaster.SubRenderLayer.Unregistered));
                // Sets the ring's time warp to 3 and squashes it to 60% of its height.
                sortAnim.xRenderComponent.AsAnimated().fPersistentTimeWarp = 3;
                sortAnim.xRenderComponent.v2Scale = new Vector2(1f, 0.6f);
            }
        }
    }

    /// <summary>
    /// Lays a trail of heart particles from v2OriginPos, one every 3 ticks, following the zigzag
    /// named by sSubPatternName, and destroys itself after the last one.
    /// </summary>
    public class DalbedexWhirlslashPatternIndicator : Watcher
    {
        public string sSubPatternName;

        public Vector2 v2OriginPos;
        public int iCounter;

        public List<Vector2> lv2EffectSpawnAt;

        public DalbedexWhirlslashPatternIndicator(Vector2 v2OriginPos, string sSubPatternName)
        {
            this.v2OriginPos = v2OriginPos;
            this.sSubPatternName = sSubPatternName;
        }

        public override void OnAdd()
        {
            int iDistBetween = 5;
            if (sSubPatternName == "ZigZagUp")
            {
                lv2EffectSpawnAt = new List<Vector2>()
            {
                new Vector2(0f, 0f),
                new Vector2(-3f, -3f),
                new Vector2(-6f, -5f),
                new Vector2(-9f, -3f),
                new Vector2(-12f, 0f),
                new Vector2(-15f, 3f),
                new Vector2(-18f, 5f),
                new Vector2(-21f, 3f),
                new Vector2(-24f, 0f),
                new Vector2(-27f, -3f),
                new Vector2(-30f, -5f)
            };
            }
            else if (sSubPatternName == "ZigZagDown")
            {
                lv2EffectSpawnAt = new List<Vector2>()
            {
                new Vector2(0f, 0f),
                new Vector2(-3f, 3f),
                new Vector2(-6f, 5f),
                new Vector2(-9f, 3f),
                new Vector2(-12f, 0f),
                new Vector2(-15f, -3f),
                new Vector2(-18f, -5f),
                new Vector2(-21f, -3f),
                new Vector2(-24f, 0f),
                new Vector2(-27f, 3f),
                new Vector2(-30f, 5f)
            };
            }

            // The X values in the tables are replaced with -i times 5 and only Y is kept; for
            // example, index 2 of ZigZagUp becomes (-10, 5).
            for (int i = 0; i < lv2EffectSpawnAt.Count; i++)
            {
                lv2EffectSpawnAt[i] = new Vector2(-i * iDistBetween, lv2EffectSpawnAt[i].Y);
            }
        }

        public override void Update()
        {
            int iSpawnEveryFrames = 3;

            // Hearts spawn on ticks 0, 3, ..., 30 for the 11 points; on tick 33 the index runs
            // past the list and the watcher is marked for destruction.
            if (iCounter % iSpawnEveryFrames == 0)
            {
                int iSpawnNumber = iCounter / iSpawnEveryFrames;

                if (iSpawnNumber < lv2EffectSpawnAt.Count)
                {
                    Vector2 v2SpawnHere = v2OriginPos + lv2EffectSpawnAt[iSpawnNumber];

                    SortedAnimated animHeart = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2SpawnHere, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, RenderMaster.SubRenderLayer.AboveSorted));
                    // Each heart gets its own fade-out watcher tied to its render component.
                    Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(animHeart.xRenderComponent, 8, 12, animHeart, 1, 0));
                }
                else
                {
                    //nomore on this list
                    bToBeDestroyed = true;
                }
            }

            iCounter++;
        }
    }

}
