/*
 * Runs scripted scene events: a seagull perched with a hat that flies off when a player walks into
 * a zone, an elite-enemy fight whose last survivor is given a key item, a staged sequence that
 * turns a bare tree into one with leaves, and several one-shot screen changes. OnAdd builds the
 * seagull and hat setup from a quest objective and a flag. Update then advances per-frame timers:
 * iLeafciferState with iLeafciferCounter for the tree sequence, iFlyAwayFiesta for the frames
 * after the bird leaves, and, on non-clients, pruning of the elite list and polling of the
 * fly-away zone. OnInstruction handles each discrete event; Update itself calls it with 0 when a
 * player enters the zone, and the server forwards that instruction over the network. The
 * _SideQuest_Desert_SailorHatDropped flag links later loads, which then place the hat on the
 * ground with a pickup instead of on the bird.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Watchers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    /// <summary>
    /// The public fields are shared across OnAdd, Update and OnInstruction. Update dereferences the
    /// Leafcifer and tree fields whenever iLeafciferState is nonzero, so they must be set before
    /// instruction 11 starts the sequence.
    /// </summary>
    public class DesertBotMidBagman : Bagman
    {
        /// <summary>
        /// Only set in OnAdd's perched branch. Instruction 0 dereferences it, and Update only
        /// issues that instruction when colSeagullFlyAway is non-null, which is set in the same
        /// branch.
        /// </summary>
        public AmbientBird xSpecialSeagull;
        public StaticEnvironment xSeagullHat;
        /// <summary>
        /// Null until fly-away frame 69 creates the falling hat, which is why instruction 1 checks
        /// it before use.
        /// </summary>
        public SortedAnimated xSeagullHat_Falling;
        /// <summary>
        /// 0 means the bird has not been startled. Instruction 0 sets it to 1 and Update then
        /// increments it every frame. Events fire at 20, 69 and 101, and it keeps counting
        /// afterwards with nothing more scheduled.
        /// </summary>
        public int iFlyAwayFiesta = 0;

        /// <summary>
        /// Never registered with the collision master. Update tests it directly, and it stays null
        /// unless OnAdd built the perched setup, which keeps zone polling off.
        /// </summary>
        public Collider colSeagullFlyAway;
        /// <summary>
        /// On layer 2 while the hat is perched. Once the hat lands it is replaced by the ground
        /// rectangle on layer 1, and the old one is unregistered first so only one is registered at
        /// a time.
        /// </summary>
        public Collider colSeagullHatCollider;

        /// <summary>
        /// Update removes defeated entries from this list; the moment a removal leaves exactly one
        /// entry drives the locket logic.
        /// </summary>
        public List<Enemy> lxEliteEnemies = new List<Enemy>();
        public bool bInEliteEnemyEncounter = false;

        public StaticEnvironment xDesertRose;
        public StaticEnvironment xBigTreeNoLeaves;
        public StaticEnvironment xBigTreeNoLeaves_Overlay;
        public StaticEnvironment xBigTreeWithLeaves;
        public SortedAnimated xBigTreeLeavesOnly;
        /// <summary>
        /// 0 is idle and 1 to 7 are phases. Every phase resets the counter to 0 when it hands over,
        /// and Update increments the counter before the phase code runs, so the first frame of each
        /// phase sees 1.
        /// </summary>
        public int iLeafciferState = 0;
        public int iLeafciferCounter;
        public SortedAnimated xLeafcifer;
        public SortedAnimated xLeafciferGreen;
        public SortedAnimated xLeafciferTreeEffect;
        public FlagInteractionTrigger xLeafciferTrigger;

        /// <summary>
        /// Acts only while the GoneWithTheWind quest is active at objective group 0. Otherwise
        /// nothing is created, colSeagullFlyAway stays null, and the fly-away polling in Update
        /// never runs.
        /// </summary>
        public override void OnAdd()
        {
            Quests.Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_GoneWithTheWind);
            if (xQuest != null && xQuest.byCurrentObjectiveGroup == 0)
            {
                // Flag not yet set: the hat is still on the bird, so build the perched hat, its
                // collider, the fly-away zone and the seagull.
                if (!CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Desert_SailorHatDropped))
                {
                    // Loads the same asset that Update loads again at fly-away frame 69 to build
                    // the falling-hat animation.
                    CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Port Town/Seagull/HatQuest/HatFall");
                    this.colSeagullHatCollider = new BoxCollider(new Rectangle(743, 576, 28, 14));
                    this.colSeagullHatCollider.ibitLayers = 2;
                    Program.game.xCollisionMaster.RegisterStaticCollider(this.colSeagullHatCollider);

                    // Initialize
                    this.colSeagullFlyAway = new BoxCollider(new Rectangle(659, 480, 160, 185));
                    // The zone rectangle (659,480,160,185) encloses the perched hat at (757,580).
                    // Update tests each player's movement collider against it with TryCollision
                    // rather than through registration.
                    this.colSeagullFlyAway.ibitLayers = 2;

                    this.xSeagullHat = Program.game._LoadObject_LoadArbitraryStatic("Sprites/NPC/Port Town/Seagull/HatQuest/Hat", new Vector2(757, 580), new Vector2(11, 8), 45);

                    // Dynamic environment id 40233. Instruction 0 later switches this bird to
                    // animation 100, sets iFlownAway and gives it a travel direction.
                    this.xSpecialSeagull = (AmbientBird)Program.game._EntityMaster_AddDynamicEnvironment(40233, (DynamicEnvironmentCodex.ObjectTypes)152, new Vector2(759, 577), 50, 3);
                    this.xSpecialSeagull.bDontFlyAway = true;
                    this.xSpecialSeagull.xRenderComponent.SwitchAnimation(1);
                }
                else
                {
                    this.xSeagullHat = Program.game._LoadObject_LoadArbitraryStatic("Sprites/NPC/Port Town/Seagull/HatQuest/Hat", new Vector2(758, 639 + 3), new Vector2(11, 8), 0);
                    this.colSeagullHatCollider = new BoxCollider(new Rectangle(737, 633, 37, 22));
                    this.colSeagullHatCollider.ibitLayers = 1;
                    Program.game.xCollisionMaster.RegisterStaticCollider(this.colSeagullHatCollider);

                    // Id 40234 is the same id that instruction 1 destroys. Update creates an
                    // identical trigger at frame 69.
                    var pickup = (FlagInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(40234, (DynamicEnvironmentCodex.ObjectTypes)395, new Vector2(757, 648), 0f, 1);
                    pickup.SetInfo(new BoxCollider(new Rectangle(740, 632, 34, 33)), 0, FlagCodex.FlagID._SideQuest_Desert_SailorHatPickup);
                    pickup.bIsPlate = false;
                    pickup.bEnforceDirection = true;
                    pickup.bClientForwardOnly = true;
                    pickup.fPartyRadius = 40;
                }
            }
        }

        /// <summary>
        /// Three independent blocks run every frame in this order: the tree sequence, elite-list
        /// pruning, then the fly-away timeline and zone polling.
        /// </summary>
        public override void Update()
        {
            if (iLeafciferState > 0)
            {
                iLeafciferCounter++;

                if (iLeafciferState == 1)
                {
                    float goal = -80;
                    // Each frame the offset moves 5% of the remaining distance toward -80.
                    // Starting from 0 it reaches -4, then -7.8, and after 60 frames it sits near
                    // -76.3 (80 × 0.95^60 ≈ 3.7 short), so it never quite reaches -80.
                    this.xLeafcifer.xRenderComponent.v2OffsetRenderPos.Y = MathHelper.Lerp(this.xLeafcifer.xRenderComponent.v2OffsetRenderPos.Y, goal, 0.05f);
                    // Ghost images appear every 4th frame only while the offset is above -50, that
                    // is, less than 30 px raised. From a start of 0 that lasts about 19 frames,
                    // giving ghosts at frames 4, 8, 12 and 16.
                    if (this.xLeafcifer.xRenderComponent.v2OffsetRenderPos.Y > goal + 30 && iLeafciferCounter % 4 == 0)
                    {
                        float alpha = 0.45f;
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xLeafcifer.xTransform.v2Pos,
                                                           this.xLeafcifer.xRenderComponent,
                                                           0.03f, alpha));
                    }
                    // The counter is incremented before this check, so the cue plays on the
                    // phase's first frame.
                    if (iLeafciferCounter == 1)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("LeafSpiritHealsTree");
                    }
                    if (iLeafciferCounter == 60)
                    {
                        iLeafciferCounter = 0;
                        this.iLeafciferState = 2;

                        // Vector2 is a struct, so this copies the value. The green copy stays
                        // where the Leafcifer ended, and the later X jitter on the Leafcifer does
                        // not move it.
                        this.xLeafciferGreen.xRenderComponent.v2OffsetRenderPos = this.xLeafcifer.xRenderComponent.v2OffsetRenderPos;
                    }
                }
                else if (iLeafciferState == 2)
                {
                    // One wisp every 8 frames in this phase; later phases spawn them every 6 and
                    // then every 4 frames.
                    if (iLeafciferCounter % 8 == 0)
                    {
                        var effect = (CAS.RandomInVisual.Next(2) == 0 ? SortedAnimated.SortedAnimatedEffects.Leaf_Wisps_Purple : SortedAnimated.SortedAnimatedEffects.LWT_Left);
                        Vector2 randomDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        float speed = 10 + CAS.RandomInVisual.Next(10);

                        // The wisp starts speed px (10 to 19) out in a random direction with
                        // velocity -dir × speed / 16. At that rate it covers its start offset in
                        // 16 frames, converging on the Leafcifer.
                        _Effect_MovingAnimated LWT = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xLeafcifer.xTransform.v2Pos + randomDir * speed, effect, -randomDir * speed / 16f, 16, 4, 1, RenderMaster.SubRenderLayer.AboveSorted));
                        LWT.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                        // Places the wisp at the Leafcifer's raised render offset, 8 px higher
                        // still.
                        LWT.xRenderComponent.v2OffsetRenderPos = xLeafcifer.xRenderComponent.v2OffsetRenderPos + new Vector2(0, -8);
                    }

                    // The X offset flips between -1 and +1 every 2 frames: counter % 4 of 0 or 1
                    // gives -1, and 2 or 3 gives +1.
                    xLeafcifer.xRenderComponent.v2OffsetRenderPos.X = (iLeafciferCounter % 4) < 2 ? -1 : 1;
                    this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha = 0.2f;

                    this.xBigTreeNoLeaves_Overlay.xRenderComponent.cColor = new Color(145, 255, 37);
                    
                    // step = counter / 4 and base_ = step % 4, so base_ only takes 0 to 3, giving
                    // alphas 0.2, 0.6, 0.5, 0.35 in a repeating 16-frame flicker.
                    int ALTERNATION = 4;
                    int TOTALALTERNATION = iLeafciferCounter / ALTERNATION;
                    int base_ = TOTALALTERNATION % ALTERNATION;
                    if (base_ == 0) { this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha = 0.2f; }
                    else if (base_ == 1) { this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha = 0.6f; }
                    else if (base_ == 2) { this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha = 0.5f; }
                    else if (base_ == 3) { this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha = 0.35f; }
                    else if (base_ == 4) { this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha = 0.2f; }
                    else if (base_ == 5) { this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha = 0.1f; }
                    else { this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha = 0; }

                    int NUMBERS = 4;
                    // step / 4 uses integer division, so the multiplier is 0.25 for steps 0 to 3,
                    // 0.5 for 4 to 7, 0.75 for 8 to 11, 1 for 12 to 15, and 1.25 for steps 16 and
                    // 17. Example: counter 20 gives step 5 and base 1, so 0.6 × 0.5 = 0.3.
                    this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha *= ((float)(TOTALALTERNATION / ALTERNATION) + 1) / NUMBERS;
                    // Step 17 is first reached at counter 68, where the alpha is 0.6 × 1.25 =
                    // 0.75.
                    if (TOTALALTERNATION == NUMBERS * ALTERNATION + 1)
                    {
                        iLeafciferCounter = 0;
                        iLeafciferState = 3;

                        float alpha = this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha;
                        // Passes the current 0.75 as the last argument; the other calls here pass
                        // the component's starting alpha in that position.
                        Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(this.xBigTreeNoLeaves_Overlay.xRenderComponent, 12, 1, alpha));
                    }
                }
                else if (iLeafciferState == 3)
                {
                    if (iLeafciferCounter % 6 == 0)
                    {
                        var effect = (CAS.RandomInVisual.Next(2) == 0 ? SortedAnimated.SortedAnimatedEffects.Leaf_Wisps_Grey : SortedAnimated.SortedAnimatedEffects.LWT_Left);
                        Vector2 randomDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        float speed = 10 + CAS.RandomInVisual.Next(10);

                        _Effect_MovingAnimated LWT = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xLeafcifer.xTransform.v2Pos + randomDir * speed, effect, -randomDir * speed / 16f, 16, 4, 1, RenderMaster.SubRenderLayer.AboveSorted));
                        LWT.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                        LWT.xRenderComponent.v2OffsetRenderPos = xLeafcifer.xRenderComponent.v2OffsetRenderPos + new Vector2(0, -8);
                    }

                    xLeafcifer.xRenderComponent.v2OffsetRenderPos.X = (iLeafciferCounter % 4) < 2 ? -1 : 1;

                    // The colour steps every 4 frames through three colours, a 12-frame cycle.
                    int ALTERNATION = 3;
                    int TOTALALTERNATION = iLeafciferCounter / 4;
                    int base_ = TOTALALTERNATION % ALTERNATION;
                    if (base_ == 0) { this.xBigTreeNoLeaves_Overlay.xRenderComponent.cColor = new Color(37, 255, 95); }
                    else if (base_ == 1) { this.xBigTreeNoLeaves_Overlay.xRenderComponent.cColor = new Color(244, 255, 191); }
                    else { this.xBigTreeNoLeaves_Overlay.xRenderComponent.cColor = new Color(141, 255, 143); }

                    // From step 7 (counter 28) one glitter per frame drifts down inside the
                    // rectangle (94,0,277,180).
                    if (TOTALALTERNATION > ALTERNATION * 2)
                    {
                        Rectangle area = new Rectangle(94, 0, 277, 180);
                        for (int i = 0; i < 1; i++)
                        {
                            Vector2 pos = Utility.RandomizePositionInsideRectangle(area, CAS.RandomInVisual);
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(pos,
                                SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, new Vector2(0, 1), 120, 12, 1, RenderMaster.SubRenderLayer.AboveSorted));
                        }
                    }

                    // Step 15 is reached at counter 60. The leaves-only layer then fades in over
                    // 30 frames, starting from 0.
                    if (TOTALALTERNATION == ALTERNATION * 5)
                    {
                        iLeafciferCounter = 0;
                        iLeafciferState = 4;

                        Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(this.xBigTreeLeavesOnly.xRenderComponent, 30, 1, 0));
                    }
                }
                else if (iLeafciferState == 4)
                {
                    if (iLeafciferCounter % 4 == 0)
                    {
                        var effect = (CAS.RandomInVisual.Next(2) == 0 ? SortedAnimated.SortedAnimatedEffects.Leaf_Wisps_Grey : SortedAnimated.SortedAnimatedEffects.Leaf_Wisps_Green);
                        Vector2 randomDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        float speed = 10 + CAS.RandomInVisual.Next(10);

                        _Effect_MovingAnimated LWT = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xLeafcifer.xTransform.v2Pos + randomDir * speed, effect, -randomDir * speed / 16f, 16, 4, 1, RenderMaster.SubRenderLayer.AboveSorted));
                        LWT.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                        LWT.xRenderComponent.v2OffsetRenderPos = xLeafcifer.xRenderComponent.v2OffsetRenderPos + new Vector2(0, -8);
                    }

                    xLeafcifer.xRenderComponent.v2OffsetRenderPos.X = (iLeafciferCounter % 4) < 2 ? -1 : 1;

                    int ALTERNATION = 3;
                    int TOTALALTERNATION = iLeafciferCounter / 4;
                    int base_ = TOTALALTERNATION % ALTERNATION;
                    if (base_ == 0) 
                    { 
                        this.xBigTreeNoLeaves_Overlay.xRenderComponent.cColor = new Color(37, 255, 95);
                    }
                    else if (base_ == 1) 
                    {
                        this.xBigTreeNoLeaves_Overlay.xRenderComponent.cColor = new Color(244, 255, 191);
                    }
                    else 
                    {
                        this.xBigTreeNoLeaves_Overlay.xRenderComponent.cColor = new Color(141, 255, 143);
                    }

                    // The leaves-only colour runs one index ahead of the overlay's, so the two
                    // layers never share a colour on the same frame.
                    base_ = (base_ + 1) % ALTERNATION;
                    if (base_ == 0) { this.xBigTreeLeavesOnly.xRenderComponent.cColor = new Color(37, 255, 95); }
                    else if (base_ == 1) { this.xBigTreeLeavesOnly.xRenderComponent.cColor = new Color(244, 255, 191); }
                    else { this.xBigTreeLeavesOnly.xRenderComponent.cColor = new Color(141, 255, 143); }

                    // The green copy's base alpha follows the shifted index: 0.6, 0.35 or 0.8.
                    if (base_ == 0) { this.xLeafciferGreen.xRenderComponent.fAlpha = 0.6f; }
                    else if (base_ == 1) { this.xLeafciferGreen.xRenderComponent.fAlpha = 0.35f; }
                    else { this.xLeafciferGreen.xRenderComponent.fAlpha = 0.8f; }

                    // The three checks stack. Steps 0 to 2 get 0.2 × 0.5 × 0.7 = 0.07, steps 3 to
                    // 5 get 0.35, steps 6 to 8 get 0.7, and step 9 onward is unscaled. Example:
                    // counter 14 gives step 3, base 0 and shifted index 1, so 0.35 × 0.35 =
                    // 0.1225.
                    if (TOTALALTERNATION < ALTERNATION)
                    {
                        this.xLeafciferGreen.xRenderComponent.fAlpha *= .2f;
                    }
                    if (TOTALALTERNATION < ALTERNATION * 2)
                    {
                        this.xLeafciferGreen.xRenderComponent.fAlpha *= .5f;
                    }
                    if (TOTALALTERNATION < ALTERNATION * 3)
                    {
                        this.xLeafciferGreen.xRenderComponent.fAlpha *= .7f;
                    }

                    // Two glitters per frame for the whole phase, against one per frame from step
                    // 7 in phase 3.
                    Rectangle area = new Rectangle(94, 0, 277, 180);
                    for (int i = 0; i < 2; i++)
                    {
                        Vector2 pos = Utility.RandomizePositionInsideRectangle(area, CAS.RandomInVisual);
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(pos,
                            SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, new Vector2(0, 1), 120, 12, 1, RenderMaster.SubRenderLayer.AboveSorted));
                    }

                    // Ends at counter 60. The full tree gets fVirtualHeight -5 and fades in over 8
                    // frames, starting from 0.
                    if (TOTALALTERNATION == ALTERNATION * 5)
                    {
                        iLeafciferCounter = 0;
                        iLeafciferState = 5;
                        this.xBigTreeWithLeaves.xRenderComponent.fVirtualHeight = -5;
                        Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(this.xBigTreeWithLeaves.xRenderComponent, 8, 1, 0));
                    }
                }
                else if (iLeafciferState == 5)
                {
                    if (iLeafciferCounter % 4 == 0)
                    {
                        var effect = (CAS.RandomInVisual.Next(2) == 0 ? SortedAnimated.SortedAnimatedEffects.Leaf_Wisps_Purple : SortedAnimated.SortedAnimatedEffects.LWT_Left);
                        Vector2 randomDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        float speed = 10 + CAS.RandomInVisual.Next(10);

                        _Effect_MovingAnimated LWT = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xLeafcifer.xTransform.v2Pos + randomDir * speed, effect, -randomDir * speed / 16f, 16, 4, 1, RenderMaster.SubRenderLayer.AboveSorted));
                        LWT.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                        LWT.xRenderComponent.v2OffsetRenderPos = xLeafcifer.xRenderComponent.v2OffsetRenderPos + new Vector2(0, -8);
                    }

                    xLeafcifer.xRenderComponent.v2OffsetRenderPos.X = (iLeafciferCounter % 4) < 2 ? -1 : 1;
                    // The overlay is fully opaque here. Both layers are green for counters 1 to 3
                    // and turn black from 4 on, before everything is swapped at 8.
                    this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha = 1;

                    int ALTERNATION = 3;
                    int TOTALALTERNATION = iLeafciferCounter / 4;
                    int base_ = TOTALALTERNATION % ALTERNATION;
                    
                    this.xBigTreeNoLeaves_Overlay.xRenderComponent.cColor = new Color(37, 255, 95);
                    base_ = (base_ + 1) % ALTERNATION;
                    this.xBigTreeLeavesOnly.xRenderComponent.cColor = new Color(37, 255, 95);

                    if (iLeafciferCounter >= 4)
                    {
                        this.xBigTreeLeavesOnly.xRenderComponent.cColor = Color.Black;
                        this.xBigTreeNoLeaves_Overlay.xRenderComponent.cColor = Color.Black;

                        this.xBigTreeWithLeaves.xRenderComponent.fVirtualHeight = -5;
                    }

                    // At counter 8 the layered pieces are hidden, the full tree's height goes back
                    // to 0, and the Leafcifer switches to animation 1 and is hidden along with its
                    // green copy.
                    if (iLeafciferCounter == 8)
                    {
                        iLeafciferCounter = 0;
                        iLeafciferState = 6;

                        this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha = 0;
                        this.xBigTreeLeavesOnly.xRenderComponent.fAlpha = 0;
                        this.xBigTreeNoLeaves.xRenderComponent.fAlpha = 0;
                        this.xBigTreeWithLeaves.xRenderComponent.fVirtualHeight = 0;

                        this.xLeafcifer.xRenderComponent.AsAnimated().SwitchAnimation(1);
                        this.xLeafcifer.xRenderComponent.fAlpha = 0;
                        this.xLeafciferGreen.xRenderComponent.fAlpha = 0;

                        Rectangle area = new Rectangle(94, 0, 277, 180);
                        for (int i = 0; i < 20; i++)
                        {
                            Vector2 pos = Utility.RandomizePositionInsideRectangle(area, CAS.RandomInVisual);
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(pos,
                                SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, new Vector2(0, 1), 120, 12, 1, RenderMaster.SubRenderLayer.AboveSorted));
                        }

                        CAS.Camera.SetShake(40);

                        // Leaf burst areas: four fixed rectangles plus a 20×20 box around the
                        // Leafcifer's drawn position (transform plus offset), from x-10 to x+10
                        // and y-14 to y+6. Five areas × 70 gives 350 leaves.
                        List<Rectangle> areas = new List<Rectangle>();
                        areas.Add(new Rectangle(68, 156, 58, 52));
                        areas.Add(new Rectangle(289, 97, 89, 64));
                        areas.Add(new Rectangle(95, 55, 111, 79));
                        areas.Add(new Rectangle(78, 4, 283, 72));
                        Vector2 pos_ = this.xLeafcifer.xTransform.v2Pos + this.xLeafcifer.xRenderComponent.v2OffsetRenderPos;
                        Rectangle area_ = new Rectangle((int)pos_.X - 10, (int)pos_.Y - 14, 20, 20);
                        areas.Add(area_);

                        int spctf = 70;
                        foreach (var area__ in areas)
                        {
                            for (int i = 0; i < spctf; i++)
                            {
                                // Alternating by index gives 35 green and 35 grey wisps per area.
                                var effect = (i % 2 == 0 ? SortedAnimated.SortedAnimatedEffects.Leaf_Wisps_Green : SortedAnimated.SortedAnimatedEffects.Leaf_Wisps_Grey);
                                Vector2 randomPos = Utility.RandomizePositionInsideRectangle(area__, CAS.RandomInVisual);
                                Vector2 randomDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                                // Every leaf's transform sits on a band from 295 to 324.
                                float newY = 295f + CAS.RandomInVisual.Next(30);

                                // Velocity is a random direction at magnitude 1 to 2, and the 600
                                // argument is widened by 0 to 19 per leaf.
                                _Effect_MovingAnimated LWT = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(randomPos.X, newY), effect,
                                    randomDir * (1f + 1f * (float)CAS.RandomInVisual.NextDouble()), 600 + CAS.RandomInVisual.Next(20), 10, 0.94f, RenderMaster.SubRenderLayer.Unregistered));
                                LWT.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                                // This offset draws the leaf back at its random point while its
                                // transform stays on the low band. Example: random Y 60 with newY
                                // 300 gives offset -240, so a transform at 300 is drawn at 60.
                                LWT.xRenderComponent.v2OffsetRenderPos.Y = randomPos.Y - newY;
                                LWT.iSlowFallVersion = 3;
                                LWT.xRenderComponent.fVirtualHeight = 12;

                                // Each leaf's animation speed is 0.7 to 1.3 times normal.
                                LWT.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f + (0.6f * (float)CAS.RandomInVisual.NextDouble());
                            }
                        }
                    }
                }
                else if (iLeafciferState == 6)
                {
                    // The tree's X offset runs -3, 2, -2, 1, -1 as step = counter / 4 advances.
                    // Step 0 covers counters 1 to 3 and every later step covers 4 frames. At
                    // counter 20 it returns to 0 and moves to phase 7.
                    int TOTALALTERNATION = iLeafciferCounter / 4;
                    if (TOTALALTERNATION == 0)
                    {
                        xBigTreeWithLeaves.xRenderComponent.v2OffsetRenderPos.X = -3f;
                    }
                    else if (TOTALALTERNATION == 1)
                    {
                        xBigTreeWithLeaves.xRenderComponent.v2OffsetRenderPos.X = 2f;
                    }
                    else if (TOTALALTERNATION == 2)
                    {
                        xBigTreeWithLeaves.xRenderComponent.v2OffsetRenderPos.X = -2f;
                    }
                    else if (TOTALALTERNATION == 3)
                    {
                        xBigTreeWithLeaves.xRenderComponent.v2OffsetRenderPos.X = 1f;
                    }
                    else if (TOTALALTERNATION == 4)
                    {
                        xBigTreeWithLeaves.xRenderComponent.v2OffsetRenderPos.X = -1f;
                    }
                    else if (TOTALALTERNATION == 5)
                    {
                        xBigTreeWithLeaves.xRenderComponent.v2OffsetRenderPos.X = 0f;
                        iLeafciferState = 7;
                        iLeafciferCounter = 0;
                    }
                }
                else if (iLeafciferState == 7)
                {
                    // Waits 45 frames, fades the tree effect in over 12, clears the cutscene's
                    // bBreak, and returns to idle. Nothing runs again until instruction 11.
                    if (iLeafciferCounter == 45)
                    {
                        Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(this.xLeafciferTreeEffect.xRenderComponent, 12, 1, 0));

                        Program.game.xCutsceneMaster.bBreak = false;
                        iLeafciferState = 0;
                        iLeafciferCounter = 0;
                    }
                }
            }


            // Clients skip this; defeats and loot are handled on the server or in single player.
            if (this.bInEliteEnemyEncounter && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The i-- after RemoveAt keeps the index on the element that shifts into slot i,
                // so no entry is skipped.
                for (int i = 0; i < this.lxEliteEnemies.Count; i++)
                {
                    if (this.lxEliteEnemies[i].bDefeated)
                    {
                        this.lxEliteEnemies.RemoveAt(i--);

                        // This only runs on the frame a defeat brings the list down to exactly
                        // one. The locket is added once per such drop, and it is never added if
                        // the list starts with a single enemy. If the last two fall on the same
                        // frame, the remaining one has already dropped its loot, so the locket is
                        // dropped where it fell instead.
                        if (this.lxEliteEnemies.Count == 1)
                        {
                            if (this.lxEliteEnemies[0].bDefeated)
                                Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._KeyItem_CatLocket, this.lxEliteEnemies[0].xTransform.v2Pos, 0, this.lxEliteEnemies[0].xCollisionComponent.xMovementCollider.ibitLayers, Vector2.Zero);
                            else
                                // Add Cat Locket to final remaining enemy
                                this.lxEliteEnemies[0].lxLootTable.Add(new DropChance(100000, ItemCodex.ItemTypes._KeyItem_CatLocket, 1));
                        }
                    }
                }
            }

            // The fly-away timeline, counted from the frame instruction 0 set the value to 1.
            if (this.iFlyAwayFiesta > 0)
            {
                this.iFlyAwayFiesta++;

                // The cue only plays if the local player is within 230 px of (758,647), next to
                // where the hat lands.
                if (iFlyAwayFiesta == 20 && Vector2.Distance(new Vector2(758, 639 + 8), CAS.LocalPlayer.xEntity.xTransform.v2Pos) < 230)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Seagull_DropHat");
                }

                // Frame 69: the falling hat starts at the bird's current position plus (-2,66)
                // with fVirtualHeight 200, which frame 101 lowers to 0. bDestroyAtEnd is false and
                // the animation clamps, so its last frame remains; it is stored for frame 101 and
                // instruction 1.
                if (iFlyAwayFiesta == 69)
                {
                    // Hat is flying away
                    this.xSeagullHat.xRenderComponent.fAlpha = 0;
                    SoG.Animation xHatAnimation = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Port Town/Seagull/HatQuest/HatFall"), new Vector2(12, 75), 4, 13, 24, 87, 0, 0, 13, Animation.LoopSettings.Clamp);
                    SortedAnimated xAnimation = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xSpecialSeagull.xTransform.v2Pos + new Vector2(-2, 66), xHatAnimation));
                    xAnimation.xRenderComponent.fVirtualHeight = 200;

                    xAnimation.bDestroyAtEnd = false;
                    xSeagullHat_Falling = xAnimation;

                    // The perched collider on layer 2 is unregistered before the ground one on
                    // layer 1 is registered, using the same rectangle as OnAdd's ground branch.
                    Program.game.xCollisionMaster.UnregisterCollider(this.colSeagullHatCollider);

                    this.colSeagullHatCollider = new BoxCollider(new Rectangle(737, 633, 37, 22));
                    this.colSeagullHatCollider.ibitLayers = 1;
                    Program.game.xCollisionMaster.RegisterStaticCollider(this.colSeagullHatCollider);

                    // Same id and settings as OnAdd's ground branch, so a later load with the flag
                    // set reproduces this state.
                    var pickup = (FlagInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(40234, (DynamicEnvironmentCodex.ObjectTypes)395, new Vector2(757, 648), 0f, 1);
                    pickup.SetInfo(new BoxCollider(new Rectangle(740, 632, 34, 33)), 0, FlagCodex.FlagID._SideQuest_Desert_SailorHatPickup);
                    pickup.bIsPlate = false;
                    pickup.bEnforceDirection = true;
                    pickup.bClientForwardOnly = true;
                    pickup.fPartyRadius = 40;
                }
                else if (iFlyAwayFiesta == 69 + 32)
                {
                    // Frame 101, 32 frames after the drop: the hat reaches height 0 and a sand
                    // puff spawns 8 px below it.
                    xSeagullHat_Falling.xRenderComponent.fVirtualHeight = 0;
                    SoG.Animation xHatAnimation = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Effects/Smoke Effects/Sand/Circle"), new Vector2(26, 24), 4, 8, 53, 41, 0, 0, 13, Animation.LoopSettings.Clamp);
                    SortedAnimated xAnimation = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xSeagullHat_Falling.xTransform.v2Pos + new Vector2(0, 8), xHatAnimation));
                    xAnimation.xRenderComponent.fVirtualHeight = 10;
                }
            }

            // Polls only on non-clients, only when the zone exists, and only before the timeline
            // starts. The first colliding player triggers instruction 0, which sets iFlyAwayFiesta
            // to 1 and so ends polling.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && this.colSeagullFlyAway != null && this.iFlyAwayFiesta == 0)
            {
                foreach (var player in Program.game.dixPlayers.Values)
                {
                    if (Program.game.xCollisionMaster.TryCollision(player.xEntity.xCollisionComponent.xMovementCollider, this.colSeagullFlyAway))
                    {
                        this.OnInstruction(0);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Ids not listed do nothing. Handlers use their objects without checks: 0 needs the
        /// seagull, hat and zone, 1 needs the hat and its collider, and 10 to 19 need the Leafcifer
        /// and tree fields.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0) // Bird flying away
            {
                this.iFlyAwayFiesta = 1;

                // Bird flies away
                this.xSpecialSeagull.xRenderComponent.SwitchAnimation(100);
                this.xSpecialSeagull.iFlownAway = 1;
                this.xSpecialSeagull.v2TravelDirection = new Vector2(-1, -0.5f);

                // The perched hat vanishes at once; the falling one only appears at frame 69.
                this.xSeagullHat.xRenderComponent.fAlpha = 0;
                this.colSeagullFlyAway.bIsActive = false;
                // With this flag set, OnAdd takes the ground branch on later loads.
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_Desert_SailorHatDropped);

                // Only the server forwards; clients run this handler when the instruction arrives,
                // since they never poll the zone themselves.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    this.SendNetworkInstruction(0);
                }
            }
            else if (byInstructionID == 1) // Ice cream exchange
            {
                // Removes the pickup trigger created under id 40234.
                Program.game._EntityMaster_DestroyDynamicEnvironment(40234);
                this.colSeagullHatCollider.bIsActive = false;

                // Exists only if this instance's fly-away timeline reached frame 69.
                if (this.xSeagullHat_Falling != null)
                {
                    xSeagullHat_Falling.bToBeDestroyed = true;
                }
                this.xSeagullHat.xRenderComponent.fAlpha = 0;
            }
            else if (byInstructionID == 2) // Reset ice cream quest
            {
                // Clears objective 0 and moves the quest back to group 0, then drops the
                // wrong-ice-cream flag. The quest must be active, because the result is used
                // without a null check.
                Quests.Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_IceCreamRun);
                xQuest.lxObjectives[0].bFinished = false;
                xQuest.byCurrentObjectiveGroup = 0;
                CAS.Flags.Remove(FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_GotWrongIceCream);
            }
            else if (byInstructionID == 3) // Darker and darker
            {
                // A 640×360 black overlay starts fully transparent and fades in over 60 frames.
                OverlayRenderComponent xOverlay = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                xOverlay.fAlpha = 0f;
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xOverlay);
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xOverlay, 60, 1, 0));
            }
            else if (byInstructionID == 4)
            {
                // Centred at (320,180), half of 640×360, with its own new Camera, then faded in
                // over 30 frames starting from 0.
                StaticRenderComponent xRender = new StaticRenderComponent(RenderMaster.xLocalizedTextures.txArcadeMode_Build_AWhileLater, new TransformComponent(new Vector2(640, 360) / 2));
                xRender.xCamera = new Camera();
                xRender.fAlpha = 0f;
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xRender);
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xRender, 30, 1, 0));
            }
            else if (byInstructionID == 5)
            {
                // The render component is unregistered before the object is marked for
                // destruction.
                xDesertRose.xRenderComponent.Unregister();
                xDesertRose.bToBeDestroyed = true;
            }
            else if(byInstructionID == 10)
            {
                this.xLeafcifer.xRenderComponent.fAlpha = 1;
            }
            else if (byInstructionID == 11)
            {
                // Phase 1 starts on the next Update, where the counter becomes 1.
                this.iLeafciferState = 1;
                this.iLeafciferCounter = 0;
            }
            else if (byInstructionID == 12)
            {
                var dialogueTrigger = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)397, new Vector2(0, 0));
                // Adds a dialogue trigger at the origin with its own box, and sets the flag
                // trigger's interact collider layers to 0.
                dialogueTrigger.SetInfo(new BoxCollider(203, 283, 39, 42), "Leafcifer01", 0, false, "");

                xLeafciferTrigger.colInteractCollider.ibitLayers = 0;
            }
            else if (byInstructionID == 19)
            {
                // Sets the final visuals directly: idle state, tree effect shown, Leafcifer and
                // green copy hidden, bare-tree pieces hidden, full tree opaque. No phase code runs
                // to get there.
                this.iLeafciferCounter = 0;
                this.iLeafciferState = 0;

                this.xLeafciferTreeEffect.xRenderComponent.fAlpha = 1;
                this.xLeafcifer.xRenderComponent.fAlpha = 0;
                this.xLeafciferGreen.xRenderComponent.fAlpha = 0;
                this.xBigTreeNoLeaves.xRenderComponent.fAlpha = 0;
                this.xBigTreeNoLeaves_Overlay.xRenderComponent.fAlpha = 0;
                this.xBigTreeWithLeaves.xRenderComponent.fAlpha = 1;
            }
        }
    }
}
