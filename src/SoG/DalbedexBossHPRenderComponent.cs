/*
 * Draws a boss health bar that can crack and break apart, and spawns small falling sprites from it
 * when the boss is hit. Render runs once per frame. It advances the intro fade-in, the hit shake,
 * the white flash, the forced fade-out and the lagging damage strip, then draws the fill, the
 * shield, the bar frame for the current iHPBarState, the name and the crack overlays. Outside code
 * calls OnHit, SpawnCrackEffects and SpawnBarPiece; they set counters that Render reads and add
 * FallingThing effects to the GUI render list near the bar. Every position is measured from a base
 * point that centres the bar on x 320 at y 320.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoG.Interfaces;
using Watchers;
using Behaviours;

namespace SoG
{
    /// <summary>
    /// Extends the mini-boss bar with state that outside code steps forward: iCrackState adds crack
    /// overlays and iHPBarState swaps in broken bar textures.
    /// </summary>
    public class DalbedexBossHPRenderComponent : MiniBossHPRenderComponent
    {
        /// <summary>
        /// Whole-bar textures drawn instead of the three-part frame when iHPBarState is 1, 2 or 3;
        /// they are drawn at their own size, so they do not follow iBarLength.
        /// </summary>
        public Texture2D txBarBrokenA;
        public Texture2D txBarBrokenB;
        public Texture2D txBarBrokenC;
        /// <summary>
        /// Crack overlays; Render adds them as iCrackState rises, in the order D, B, A, C, E rather
        /// than alphabetically.
        /// </summary>
        public Texture2D txCrackA;
        public Texture2D txCrackB;
        public Texture2D txCrackC;
        public Texture2D txCrackD;
        public Texture2D txCrackE;
        /// <summary>
        /// Pieces thrown off by SpawnBarPiece: A for variant 1, C, D and E together for variant 3,
        /// and B for any other variant.
        /// </summary>
        public Texture2D txEndPieceA;
        public Texture2D txEndPieceB;
        public Texture2D txEndPieceC;
        public Texture2D txEndPieceD;
        public Texture2D txEndPieceE;
        /// <summary>
        /// Particle sprites for OnHit; MidA is also used by SpawnCrackEffects.
        /// </summary>
        public Texture2D txParticleTopA;
        public Texture2D txParticleTopB;
        public Texture2D txParticleMidA;
        public Texture2D txParticleBotA;
        public Texture2D txParticleBotB;

        /// <summary>
        /// While this is true, OnHit also passes the damage to the boss AI and spawns particles.
        /// </summary>
        public bool bInBerserk;//This will allow us to deal with damage in another style.
        /// <summary>
        /// Constant shake strength set from outside; unlike iShaker it is never lowered here, so
        /// the bar keeps shaking until a caller sets it to 0 or below.
        /// </summary>
        public float fPermaShake;
        /// <summary>
        /// Zero keeps the bar in place. Once SpawnBarPiece(3) sets it to 0.2, Render adds 0.025
        /// each frame and adds the result to the vertical offset, so the bar speeds up as it drops:
        /// about 57.75 pixels after 60 frames (0.2 × 60 + 0.025 × 1830).
        /// </summary>
        public float fFallingOff;
        /// <summary>
        /// Number of crack overlays shown, from 0 to 5; Render tests it with &gt;=, so any value
        /// above 5 shows all of them.
        /// </summary>
        public int iCrackState;
        /// <summary>
        /// Here only SpawnBarPiece(3) sets it, to 3; states 1 and 2 must be set by the caller.
        /// </summary>
        public int iHPBarState;//0 normal, 1 broken first , 2 broken second, 3 broken third and it should be falling anywho.
        public int iBattleState;

        /// <summary>
        /// Literally just spawns some particles, the 'little' ones.
        /// </summary>
        /// <param name="iDamage"></param>
        public void OnHit(int iDamage)
        {
            // Restarts the shake that Render applies at strength iShaker / 50 × 3.5: 3.5 on the
            // first frame, falling to zero over 50 frames.
            iShaker = 50;
            // Resetting this restarts the 45-frame wait before the faded damage strip in Render
            // begins to shrink, so rapid hits keep the strip visible longer.
            iFadedHealthCounter = 0;

            // While bInBerserk is set, xEnemy.xBehaviour must be a DalbedexBattleAI, because the
            // result of the as-cast is called without a null check. Outside berserk a hit only
            // shakes the bar and resets the strip delay.
            if (bInBerserk)
            {
                ((xEnemy.xBehaviour as DalbedexBattleAI)).HitWhileInBerserk(iDamage);

                // Top-left of the bar at rest; with the default width of 211 this is (215, 320),
                // since 211 / 2 is 105 in integer division. It leaves out v2OffsetRenderPos and
                // the shake, so particles start from the resting place even while the bar falls.
                Vector2 v2BaseLoc = new Vector2(320 - iBarLength/2, 320);

                // Damage bands of 1000 choose a value from 1 to 5: below 1500 gives 1, 3000 gives
                // 3, and 4500 or more gives 5.
                int chunkyness = 1;
                if (iDamage < 1500) { chunkyness = 1; }
                else if (iDamage < 2500) { chunkyness = 2; }
                else if (iDamage < 3500) { chunkyness = 3; }
                else if (iDamage < 4500) { chunkyness = 4; }
                else { chunkyness = 5; }

                // Runs while i is below chunkyness × 1.5, so values 1 to 5 give 2, 3, 5, 6 and 8
                // passes.
                for (int i = 0; i < chunkyness * 1.5f; i++)
                {
                    // Each pass uses all five particle sprites; the middle one is spawned four
                    // times, so a pass adds 8 particles and a 3000-damage hit makes 40.
                    for (int j = 0; j < 5; j++ )
                    {
                        Texture2D tx = txParticleTopA;
                        if (j == 1) { tx = txParticleTopB; }
                        else if (j == 2) { tx = txParticleMidA; }
                        else if (j == 3) { tx = txParticleBotA; }
                        else if (j == 4) { tx = txParticleBotB; }

                        // Top sprites start 5 pixels below the bar's top edge; the x range keeps
                        // each one at least 30 pixels from either end of the bar.
                        if (j <= 1)
                        {
                            Vector2 v2Actual = v2BaseLoc + new Vector2(30 + CAS.RandomInVisual.Next(iBarLength - 60), 5);
                            Animation xCurrentAnim = new Animation(0, 0, tx, new Vector2(0, 0));
                            SortedAnimated xAnimation = SortedAnimated.CreateChameleon(v2Actual, xCurrentAnim);

                            // The fall target is 1000 directly below the start point, and the
                            // distance passed is the gap down to it.
                            FallingThing xFall = Program.game._EffectMaster_AddEffect(new FallingThing(xAnimation, new Vector2(v2Actual.X, 1000), 1000 - v2Actual.Y, 2, 0f, 1f, ushort.MaxValue, true));
                            xFall.bDestroyAtEnd = false;
                            xFall.xRenderComponent.xCamera = new Camera();

                            // Bigger hits throw harder: for chunkyness 3 the start speed is -2.41
                            // minus up to 1.6 at random, so it lies between -2.41 and -4.01.
                            xFall.fFallSpeed = -1.9f - (chunkyness * 0.17f) - (float)(CAS.RandomInVisual.NextDouble() * (1 + 0.200f * chunkyness));
                            xFall.fFallAccelerationFlat = 0.15f;//Gravity affects!
                            // Random sideways drift between -1 and 1.
                            xFall.v2SurfaceMovement = new Vector2((float)((CAS.RandomInVisual.NextDouble() * 2) - 1), 0);

                            // Takes the particle off its current render registration and puts it
                            // on the GUI list, so it draws in the same pass as the bar; the new
                            // Camera set above gives it a view of its own.
                            xFall.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterGUIRenderComponent(xFall.xRenderComponent);
                            // Each particle's render component gets its own fade-out watcher.
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xFall.xRenderComponent, 1, 120, xFall, 1.0f, 0f), false);
                        }
                        else if (j == 2)
                        {
                            // Spawned four times per pass with a small random vertical spread,
                            // which makes the middle band denser than the others.
                            for (int k = 0; k < 4; k++)
                            {
                                Vector2 v2Actual = v2BaseLoc + new Vector2(30 + CAS.RandomInVisual.Next(iBarLength - 60), 9 + CAS.RandomInVisual.Next(5));
                                Animation xCurrentAnim = new Animation(0, 0, tx, new Vector2(0, 0));
                                SortedAnimated xAnimation = SortedAnimated.CreateChameleon(v2Actual, xCurrentAnim);

                                FallingThing xFall = Program.game._EffectMaster_AddEffect(new FallingThing(xAnimation, new Vector2(v2Actual.X, 1000), 1000 - v2Actual.Y, 2, 0f, 1f, ushort.MaxValue, true));
                                xFall.bDestroyAtEnd = false;
                                xFall.xRenderComponent.xCamera = new Camera();

                                xFall.fFallSpeed = -1.9f - (chunkyness * 0.17f) - (float)(CAS.RandomInVisual.NextDouble() * (1 + 0.200f * chunkyness));
                                xFall.fFallAccelerationFlat = 0.15f;//Gravity affects!
                                xFall.v2SurfaceMovement = new Vector2((float)((CAS.RandomInVisual.NextDouble() * 2) - 1), 0);

                                xFall.xRenderComponent.Unregister();
                                Program.game.xRenderMaster.RegisterGUIRenderComponent(xFall.xRenderComponent);
                                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xFall.xRenderComponent, 1, 120, xFall, 1.0f, 0f), false);
                            }
                        }
                        else if (j <= 4)
                        {
                            // Bottom sprites start 12 pixels below the bar's top edge.
                            Vector2 v2Actual = v2BaseLoc + new Vector2(30 + CAS.RandomInVisual.Next(iBarLength - 60), 12);
                            Animation xCurrentAnim = new Animation(0, 0, tx, new Vector2(0, 0));
                            SortedAnimated xAnimation = SortedAnimated.CreateChameleon(v2Actual, xCurrentAnim);

                            FallingThing xFall = Program.game._EffectMaster_AddEffect(new FallingThing(xAnimation, new Vector2(v2Actual.X, 1000), 1000 - v2Actual.Y, 2, 0f, 1f, ushort.MaxValue, true));
                            xFall.bDestroyAtEnd = false;
                            xFall.xRenderComponent.xCamera = new Camera();

                            xFall.fFallSpeed = -1.9f - (chunkyness * 0.17f) - (float)(CAS.RandomInVisual.NextDouble() * (1 + 0.200f * chunkyness));
                            xFall.fFallAccelerationFlat = 0.15f;//Gravity affects!
                            xFall.v2SurfaceMovement = new Vector2((float)((CAS.RandomInVisual.NextDouble() * 2) - 1), 0);

                            xFall.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterGUIRenderComponent(xFall.xRenderComponent);
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xFall.xRenderComponent, 1, 120, xFall, 1.0f, 0f), false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Spawns four MidA particles around a point given relative to the bar's resting top-left
        /// corner, each moved by a few pixels of random jitter.
        /// </summary>
        public void SpawnCrackEffects(Vector2 v2RelativePos)
        {
            Vector2 v2BaseLoc = new Vector2(320 - iBarLength / 2, 320);

            // iQuantity only sets how hard the particles are thrown, matching an OnHit chunkyness
            // of 3; the loop count stays 4.
            int iQuantity = 3;
            for (int i = 0; i < 4; i++)
            {
                Vector2 v2Actual = v2BaseLoc + v2RelativePos + new Vector2(-4 + CAS.RandomInVisual.Next(8), -3 + CAS.RandomInVisual.Next(6));
                Animation xCurrentAnim = new Animation(0, 0, txParticleMidA, new Vector2(0, 0));
                SortedAnimated xAnimation = SortedAnimated.CreateChameleon(v2Actual, xCurrentAnim);

                FallingThing xFall = Program.game._EffectMaster_AddEffect(new FallingThing(xAnimation, new Vector2(v2Actual.X, 1000), 1000 - v2Actual.Y, 2, 0f, 1f, ushort.MaxValue, true));
                xFall.bDestroyAtEnd = false;
                xFall.xRenderComponent.xCamera = new Camera();

                // With iQuantity 3 the start speed lies between -2.41 and -4.01.
                xFall.fFallSpeed = -1.9f - (iQuantity * 0.17f) - (float)(CAS.RandomInVisual.NextDouble() * (1 + 0.200f * iQuantity));
                xFall.fFallAccelerationFlat = 0.15f;
                xFall.v2SurfaceMovement = new Vector2((float)((CAS.RandomInVisual.NextDouble() * 2) - 1), 0);

                xFall.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xFall.xRenderComponent);
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xFall.xRenderComponent, 1, 120, xFall, 1.0f, 0f), false);
            }
        }

        /// <summary>
        /// Throws off one or three bar pieces depending on iVariant; only variant 3 changes state
        /// here.
        /// </summary>
        public void SpawnBarPiece(int iVariant)
        {
            Vector2 v2BaseLoc = new Vector2(320 - iBarLength / 2, 320);

            // Variant 3 returns early so that it does not also reach the piece B fallback at the
            // end.
            if (iVariant == 3)
            {
                iHPBarState = 3;
                // Starts the downward slide that Render speeds up each frame.
                fFallingOff = 0.2f;
                //a. Right
                Vector2 v2Actual = v2BaseLoc + new Vector2(161, 12);
                // Each of the three pieces has its own offset, start speed, spin and drift.
                Animation xCurrentAnim = new Animation(0, 0, txEndPieceC, new Vector2(23, 7));
                SortedAnimated xAnimation = SortedAnimated.CreateChameleon(v2Actual, xCurrentAnim);

                FallingThing xFall = Program.game._EffectMaster_AddEffect(new FallingThing(xAnimation, new Vector2(v2Actual.X, 1000), 1000 - v2Actual.Y, 2, 0f, 1f, ushort.MaxValue, true));
                xFall.bDestroyAtEnd = false;
                xFall.xRenderComponent.xCamera = new Camera();

                xFall.fFallSpeed = -2.0f;
                xFall.fFallAccelerationFlat = 0.15f;
                xFall.fRotation = 0.05f;
                // The right-hand piece always drifts right; the other two drift at random.
                xFall.v2SurfaceMovement = new Vector2(1, 0);

                // Unlike the hit particles, these pieces get no fade-out watcher here.
                xFall.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xFall.xRenderComponent);

                //b
                v2Actual = v2BaseLoc + new Vector2(114, 11);
                xCurrentAnim = new Animation(0, 0, txEndPieceD, new Vector2(25, 6));
                xAnimation = SortedAnimated.CreateChameleon(v2Actual, xCurrentAnim);

                xFall = Program.game._EffectMaster_AddEffect(new FallingThing(xAnimation, new Vector2(v2Actual.X, 1000), 1000 - v2Actual.Y, 2, 0f, 1f, ushort.MaxValue, true));
                xFall.bDestroyAtEnd = false;
                xFall.xRenderComponent.xCamera = new Camera();

                xFall.fFallSpeed = -2.5f;
                xFall.fFallAccelerationFlat = 0.15f;
                xFall.fRotation = -0.03f;
                xFall.v2SurfaceMovement = new Vector2((float)((CAS.RandomInVisual.NextDouble() * 2) - 1), 0);

                xFall.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xFall.xRenderComponent);

                //c
                v2Actual = v2BaseLoc + new Vector2(74, 11);
                xCurrentAnim = new Animation(0, 0, txEndPieceE, new Vector2(20, 6));
                xAnimation = SortedAnimated.CreateChameleon(v2Actual, xCurrentAnim);

                xFall = Program.game._EffectMaster_AddEffect(new FallingThing(xAnimation, new Vector2(v2Actual.X, 1000), 1000 - v2Actual.Y, 2, 0f, 1f, ushort.MaxValue, true));
                xFall.bDestroyAtEnd = false;
                xFall.xRenderComponent.xCamera = new Camera();

                xFall.fFallSpeed = -1.5f;
                xFall.fFallAccelerationFlat = 0.15f;
                xFall.fRotation = 0.04f;
                xFall.v2SurfaceMovement = new Vector2((float)((CAS.RandomInVisual.NextDouble() * 2) - 1), 0);

                xFall.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xFall.xRenderComponent);

                return;
            }

            // Variant 1 throws only piece A and leaves iHPBarState unchanged.
            if (iVariant == 1)
            {
                //Mr 'First to go'
                Vector2 v2Actual = v2BaseLoc + new Vector2(200, 12);
                Animation xCurrentAnim = new Animation(0, 0, txEndPieceA, new Vector2(6, 12));
                SortedAnimated xAnimation = SortedAnimated.CreateChameleon(v2Actual, xCurrentAnim);

                FallingThing xFall = Program.game._EffectMaster_AddEffect(new FallingThing(xAnimation, new Vector2(v2Actual.X, 1000), 1000 - v2Actual.Y, 2, 0f, 1f, ushort.MaxValue, true));
                xFall.bDestroyAtEnd = false;
                xFall.xRenderComponent.xCamera = new Camera();

                xFall.fFallSpeed = -1.5f;
                xFall.fFallAccelerationFlat = 0.15f;
                xFall.fRotation = 0.04f;
                xFall.v2SurfaceMovement = new Vector2((float)((CAS.RandomInVisual.NextDouble() * 2) - 1), 0);

                xFall.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xFall.xRenderComponent);

                return;
            }

            //Little piece to the right.
            Vector2 v2Actual2 = v2BaseLoc + new Vector2(182, 12);
            // Any variant other than 1 or 3, such as 0 or 2, reaches here and throws the small
            // piece B.
            Animation xCurrentAnim2 = new Animation(0, 0, txEndPieceB, new Vector2(5, 7));
            SortedAnimated xAnimation2 = SortedAnimated.CreateChameleon(v2Actual2, xCurrentAnim2);

            FallingThing xFall2 = Program.game._EffectMaster_AddEffect(new FallingThing(xAnimation2, new Vector2(v2Actual2.X, 1000), 1000 - v2Actual2.Y, 2, 0f, 1f, ushort.MaxValue, true));
            xFall2.bDestroyAtEnd = false;
            xFall2.xRenderComponent.xCamera = new Camera();

            xFall2.fFallSpeed = -1.5f;
            xFall2.fFallAccelerationFlat = 0.15f;
            xFall2.fRotation = -0.015f;
            xFall2.v2SurfaceMovement = new Vector2((float)((CAS.RandomInVisual.NextDouble() * 2) - 1), 0);

            xFall2.xRenderComponent.Unregister();
            Program.game.xRenderMaster.RegisterGUIRenderComponent(xFall2.xRenderComponent);
        }

        /// <summary>
        /// The base constructor receives the ContentManager that was passed in, but the parameter
        /// is then overwritten, so every texture below loads from CAS.GlobalContent.
        /// </summary>
        public DalbedexBossHPRenderComponent(Enemy p_xEnemy, ContentManager Content, int iWidth = 211)
            : base(p_xEnemy, Content, iWidth)
        {
            bDisappearWhenAtZero = false; //Because death is dramatic, and everyone has to see that it died with style.
            
            Content = CAS.GlobalContent;

            // Set again after the base constructor so that the width and enemy used by this class
            // match the arguments.
            iBarLength = iWidth;
            xEnemy = p_xEnemy;
            txBar = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/full");
            txBarBrokenA = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/brokenA");
            txBarBrokenB = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/brokenB");
            txBarBrokenC = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/brokenC");
            txCrackA = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/crack0");
            txCrackB = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/crack1");
            txCrackC = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/crack2");
            txCrackD = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/crack3");
            txCrackE = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/crack4");
            txEndPieceA = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/endpieceA");
            txEndPieceB = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/endpieceB");
            txEndPieceC = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/endpieceC");
            txEndPieceD = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/endpieceD");
            txEndPieceE = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/endpieceE");
            txParticleTopA = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/TopParticleA");
            txParticleTopB = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/TopParticleB");
            txParticleMidA = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/MidParticleA");
            txParticleBotA = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/BotParticleA");
            txParticleBotB = Content.Load<Texture2D>("GUI/HUD/MinibossHP/DalbedexHP/BotParticleB");
            font = FontManager.Reg7;
        }

        /// <summary>
        /// Also advances every timer, so calling it more or less often than once per frame changes
        /// all the timing.
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            Vector2 v2BaseLoc = new Vector2(320 - iBarLength / 2, 320);
            // The offset, including the fall from fFallingOff, is added before this frame's fall
            // step, so each new step shows one frame later.
            v2BaseLoc += v2OffsetRenderPos;


            iCounter++;

            if (fFallingOff > 0)
            {
                fFallingOff += 0.025f;
            }

            v2OffsetRenderPos.Y += fFallingOff;

            // Health fraction, for example 0.5 for 500 of 1000; the clamp below stops a negative
            // iHP from drawing a negative width.
            float fPercent = xEnemy.xBaseStats.iHP / (float)xEnemy.xBaseStats.iMaxHP;

            int iFixedLegnth = iBarLength;
            int iPixelLength = (int)(iFixedLegnth * fPercent);

            if (iPixelLength < 0) { iPixelLength = 0; }

            // Uses the same width scale as the health fill and is drawn over it.
            float fShieldPercent = xEnemy.xBaseStats.iShieldHP / (float)xEnemy.xBaseStats.iShieldMaxHP;
            int iShieldLength = (int)(iFixedLegnth * fShieldPercent);
            if (iShieldLength < 0) { iShieldLength = 0; }

            fAlpha = 1.0f;

            if (iShaker > 0)//Applying the shake.
            {
                float fCurrentShake = iShaker / 50f;
                fCurrentShake *= 3.5f;
                // Each axis moves by strength × random minus 0.5, so at the full 3.5 the offset
                // lies between -0.5 and 3.0.
                v2BaseLoc += new Vector2(fCurrentShake * (float)(Program.GetTheGame().randomInVisual.NextDouble()) - 0.5f, fCurrentShake * (float)(Program.GetTheGame().randomInVisual.NextDouble()) - 0.5f);
                iShaker--;
            }

            if (fPermaShake > 0)//Applying the shake.
            {
                float fCurrentShake = fPermaShake;
                // Same offset with no decay; an fPermaShake of 2 gives -0.5 to 1.5 on each axis.
                v2BaseLoc += new Vector2(fCurrentShake * (float)(Program.GetTheGame().randomInVisual.NextDouble()) - 0.5f, fCurrentShake * (float)(Program.GetTheGame().randomInVisual.NextDouble()) - 0.5f);
            }

            // The white flash needs its shader, so the current batch is ended and restarted with
            // FlashWhite. The end of Render restarts it plain, and later draws rely on that.
            if (iFlash > 0)
            {
                spriteBatch.End();
                float fAmount = 1f;
                // Full white until the last 10 frames, then it fades: iFlash 5 gives 0.5.
                if (iFlash <= 10) { fAmount = iFlash / (float)10; }
                Program.GetTheGame().dsxEffects["FlashWhite"].xEffect.Parameters["WhiteGrade"].SetValue(fAmount);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["FlashWhite"].xEffect);
            }

            // Fades the bar out over 60 frames once closing is forced; during the first 60 frames
            // the intro check below can still override this alpha.
            if (bForceClose)
            {
                iByeByeCounter++;
                if (iByeByeCounter < 60)
                {
                    fAlpha = 1 - iByeByeCounter / (float)60;
                }
                else
                {
                    fAlpha = 0f;
                }
            }



            // Because iCounter is raised first, this intro runs while iCounter is 1 to 59: the
            // fill grows from zero, the bar fades in, and the strip just follows current health.
            if (iCounter < 60)
            {
                iFadedHealthCounter = iCounter;
                fPreviousStop = fPercent;
                iPixelLength = (int)(iPixelLength * ((float)iCounter / 60));

                if (iCounter < 60) { fAlpha = iCounter / 60f;}
            }

            else if (fPercent < fPreviousStop)
            {
                // When health drops below the last stop, a half-alpha strip shows the part just
                // lost. It waits 45 frames, then shrinks by 0.003 of the bar per frame; a drop
                // from 0.8 to 0.5 takes 45 + 100 frames to close.
                iFadedHealthCounter++;
                if (iFadedHealthCounter > 45) //15 frames to act + 30 of stop
                {
                    fPreviousStop -= 0.003f;
                }
                if (fPreviousStop <= fPercent) 
                { 
                    // Snaps to current health so the last step cannot leave the strip shorter than
                    // the fill.
                    fPreviousStop = fPercent;
                    iFadedHealthCounter = 0;
                }
                else
                {
                    int iTempPixelLength = (int)(iFixedLegnth * fPreviousStop);
                    spriteBatch.Draw(txHP1px, v2BaseLoc + new Vector2(9, 8), new Rectangle(0, 0, iTempPixelLength, 7), Color.White * 0.5f * fAlpha);
                }
            }

            else
            {
                // Health is steady or rising, so the strip follows it at once.
                fPreviousStop = fPercent;
                iFadedHealthCounter = 0;
            }

            // The fill is 7 pixels tall at (9, 8) and is drawn before the frame, so the frame art
            // sits on top of it.
            spriteBatch.Draw(txHP1px, v2BaseLoc + new Vector2(9, 8), new Rectangle(0, 0, iPixelLength, 7), Color.White * fAlpha * (iShieldLength > 0 ? 1.0f : 1.0f));
            if (iShieldLength > 0)
            {
                spriteBatch.Draw(txShieldHP1px, v2BaseLoc + new Vector2(9, 8), new Rectangle(0, 0, iShieldLength, 7), Color.White * fAlpha);
            }

            // State 0 builds the frame from three slices: a 10-pixel left cap, a middle stretched
            // to iBarLength - 2 from source x 10, and a right cap from source x 229. This lets the
            // frame follow the bar width.
            if (iHPBarState == 0)
            {
                spriteBatch.Draw(txBar, v2BaseLoc, new Rectangle(0, 0, 10, 21), Color.White * fAlpha);
                spriteBatch.Draw(txBar, v2BaseLoc + new Vector2(10, 0), new Rectangle(10, 0, iBarLength - 2, 21), Color.White * fAlpha);
                spriteBatch.Draw(txBar, v2BaseLoc + new Vector2((10 + iBarLength - 2), 0), new Rectangle(229, 0, 10, 21), Color.White * fAlpha);
            }
            else if (iHPBarState == 1)
            {
                // States 1 to 3 use broken art of a fixed size.
                spriteBatch.Draw(txBarBrokenA, v2BaseLoc, null, Color.White * fAlpha);
            }
            else if (iHPBarState == 2)
            {
                spriteBatch.Draw(txBarBrokenB, v2BaseLoc, null, Color.White * fAlpha);
            }
            else if (iHPBarState == 3)
            {
                spriteBatch.Draw(txBarBrokenC, v2BaseLoc, null, Color.White * fAlpha);
            }


            // Gets the shaken position, so the name moves with the bar.
            RenderName(spriteBatch, iBarLength, v2BaseLoc);

            // The crack at x 178 shows only while iHPBarState is 0 or 1, and the one at x 195 only
            // while it is 0; the other three stay in every state.
            if (iCrackState >= 1 && iHPBarState <= 1)
            {
                spriteBatch.Draw(txCrackD, v2BaseLoc + new Vector2(178, 5), null, Color.White * fAlpha, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0f);
            }
            if (iCrackState >= 2)
            {
                spriteBatch.Draw(txCrackB, v2BaseLoc + new Vector2(86, 5), null, Color.White * fAlpha, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0f);
            }
            if (iCrackState >= 3)
            {
                spriteBatch.Draw(txCrackA, v2BaseLoc + new Vector2(50, 5), null, Color.White * fAlpha, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0f);
            }
            if (iCrackState >= 4)
            {
                spriteBatch.Draw(txCrackC, v2BaseLoc + new Vector2(133, 5), null, Color.White * fAlpha, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0f);
            }
            if (iCrackState >= 5 && iHPBarState <= 0)
            {
                spriteBatch.Draw(txCrackE, v2BaseLoc + new Vector2(195, 5), null, Color.White * fAlpha, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0f);
            }

            // Restores a plain batch for whatever draws after this component and counts the flash
            // down by one frame.
            if (iFlash > 0)
            {
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                iFlash--;
            }
        }
    }
}
