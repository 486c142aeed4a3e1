/*
 * Builds a picture inside a mirror made of 8×8 pieces that fly in, reveal the picture, and then
 * shatter outward. The constructors size a grid from a texture or an animated renderer and
 * register a delegate renderer whose Render method draws the scene. AddMirror launches one piece
 * from the spawn source toward its grid slot. Update runs the pieces through their states and adds
 * afterimages or a bloom. Render shows the picture only through pieces flagged
 * bRevealMirrorObject, and counts iFinishCounter up once every piece is flagged. Update then plays
 * a sound and, at the shatter count, scatters the pieces and spawns shard particles.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SoG
{
    /// <summary>
    /// The mirror image can be supplied as an animated renderer. Keep in mind that this effect will apply its own TransformComponent to that renderer.
    /// </summary>
    public class Effect_MirrorSummonEffect : IEffect
    {
        /// <summary>
        /// txImageInMirror_End is not set by either constructor; Render draws it after the shatter
        /// only when a caller has assigned it.
        /// </summary>
        public Texture2D txImageInMirror = null, txImageInMirror_End = null, txGroupShineOverlay = null;
        public AnimatedRenderComponent rcImageInMirror = null;

        public Vector2 v2TopLeft = Vector2.Zero;
        public List<MirrorSummonPieceRC> lxPieces = new List<MirrorSummonPieceRC>();
        /// <summary>
        /// Optional callback, invoked once at the moment of the shatter, before the pieces are
        /// scattered.
        /// </summary>
        public Utility.BaseFunction delRunOnExplode = null;
        /// <summary>
        /// The piece size is fixed at 8×8 by the constructors, and the per-row and per-column
        /// counts are derived from the picture size. iDelayBeforeShatter adds update ticks between
        /// full reveal and the blast.
        /// </summary>
        public int iMirrorSizeX = 0, iMirrorSizeY = 0, iMirrorsPerRow = 0, iMirrorsPerColumn = 0, iDelayBeforeShatter = 0;
        /// <summary>
        /// Width and Height are the grid size rounded up to whole pieces, so they can exceed the
        /// picture. For example, a picture 20 pixels wide gives 3 pieces and a Width of 24.
        /// </summary>
        public int Width { get { return iMirrorsPerRow * iMirrorSizeX; } }
        public int Height { get { return iMirrorsPerColumn * iMirrorSizeY; } }
        public int TotalPieces { get { return iMirrorsPerRow * iMirrorsPerColumn; } }

        public bool bUseAfterImages = true;
        /// <summary>
        /// Advances in Render once all pieces reveal the picture, and is compared in Update to time
        /// the sound and the shatter.
        /// </summary>
        public int iFinishCounter = 0;
        public DelegateRenderComponent delRenderComponent = null;
        /// <summary>
        /// Copied into each piece's fVirtualHeight when AddMirror creates it; changing it later
        /// does not affect pieces already added.
        /// </summary>
        public float fVirtualHeightOnMirrors = 0f;


        /// <summary>
        /// Texture variant. The effect's own transform sits at the spawn source, which is where
        /// AddMirror starts every piece.
        /// </summary>
        public Effect_MirrorSummonEffect(Texture2D txImageInMirror, Texture2D txGroupShineOverlay, Vector2 v2TopLeft, Vector2 v2MirrorSpawnSource)
        {
            Program.game.dsiDebugInts.Remove("Abra");
            this.xTransform = new TransformComponent(v2MirrorSpawnSource);
            this.txImageInMirror = txImageInMirror;
            this.txGroupShineOverlay = txGroupShineOverlay;
            this.v2TopLeft = v2TopLeft;
            iMirrorSizeX = 8;
            iMirrorSizeY = 8;
            // The integer division rounds down, so a leftover strip adds one more column. Example:
            // width 20 gives 20/8 = 2, and because 16 < 20 the count becomes 3.
            this.iMirrorsPerRow = (txImageInMirror.Width / iMirrorSizeX);
            if ((iMirrorSizeX * iMirrorsPerRow) < txImageInMirror.Width)
            {
                this.iMirrorsPerRow++;
                // This half-piece shift changes only the local v2TopLeft parameter, which
                // afterwards feeds only the delegate renderer's position; the field keeps the
                // unshifted value.
                v2TopLeft.X = v2TopLeft.X - (iMirrorSizeX / 2);
            }
            this.iMirrorsPerColumn = (txImageInMirror.Height / iMirrorSizeY);
            if ((iMirrorSizeY * iMirrorsPerColumn) < txImageInMirror.Height)
            {
                this.iMirrorsPerColumn++;
                v2TopLeft.Y = v2TopLeft.Y - (iMirrorSizeY / 2);
            }
            
            delRenderComponent = new DelegateRenderComponent(Render);
            // The delegate renderer is anchored at the grid's bottom-left, so sorted rendering
            // places the whole mirror by its bottom edge. CreateParticle also uses this Y as the
            // ground line for its particles.
            delRenderComponent.xTransform = new TransformComponent(v2TopLeft + new Vector2(0, this.Height));
            Program.game.xRenderMaster.RegisterSortedRenderComponent(delRenderComponent);
        }

        /// <summary>
        /// Animated variant. The renderer's bounds take the place of the texture size when sizing
        /// the grid.
        /// </summary>
        public Effect_MirrorSummonEffect(AnimatedRenderComponent rcImageInMirror, Texture2D txGroupShineOverlay, Vector2 v2TopLeft, Vector2 v2MirrorSpawnSource)
        {
            Program.game.dsiDebugInts.Remove("Abra");
            this.xTransform = new TransformComponent(v2MirrorSpawnSource);
            this.rcImageInMirror = rcImageInMirror;
            this.txGroupShineOverlay = txGroupShineOverlay;
            this.v2TopLeft = v2TopLeft;
            iMirrorSizeX = 8;
            iMirrorSizeY = 8;
            // The renderer is moved to the top-left before GetBounds is read, so the bounds that
            // size the grid are measured at the mirror's position.
            rcImageInMirror.xTransform = new TransformComponent(v2TopLeft);
            Rectangle recMirrorBounds = rcImageInMirror.GetBounds();
            this.iMirrorsPerRow = (recMirrorBounds.Width / iMirrorSizeX);
            if ((iMirrorSizeX * iMirrorsPerRow) < recMirrorBounds.Width)
            {
                this.iMirrorsPerRow++;
                v2TopLeft.X = v2TopLeft.X - (iMirrorSizeX / 2);
            }
            this.iMirrorsPerColumn = (recMirrorBounds.Height / iMirrorSizeY);
            if ((iMirrorSizeY * iMirrorsPerColumn) < recMirrorBounds.Height)
            {
                this.iMirrorsPerColumn++;
                v2TopLeft.Y = v2TopLeft.Y - (iMirrorSizeY / 2);
            }

            delRenderComponent = new DelegateRenderComponent(Render);
            delRenderComponent.xTransform = new TransformComponent(v2TopLeft + new Vector2(0, this.Height));
            Program.game.xRenderMaster.RegisterSortedRenderComponent(delRenderComponent);
        }

        /// <summary>
        /// Creates one piece and assigns it a grid slot. By default the slot is the next free
        /// index, so calling this TotalPieces times fills the grid.
        /// </summary>
        public void AddMirror(int iIndex = -1)
        {
            if (iIndex == -1)
                iIndex = lxPieces.Count;
            MirrorSummonPieceRC rcTargettedMirror = new MirrorSummonPieceRC(this);
            // Chooses among four piece looks. Only type 0 sets a spin speed; types 1 to 3 use
            // shard sprites that play in slot 0 and switch to the mirror-piece sprite in slot 10.
            int iType = CAS.RandomInVisual.Next(4);
            if (iType == 0)
            {
                //is a mirror piece
                int iSpinType = CAS.RandomInVisual.Next(2);
                if (iSpinType == 0)
                {
                    rcTargettedMirror.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Special/Tower Mirror/Summon/MirrorPiece"), new Vector2(4, 4), 4, 1, 8, 8, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true);
                    
                    // With nine outcomes, white is picked for 0 and each of the four blues for two
                    // values, so each blue is twice as likely as white.
                    int iColorType = CAS.RandomInVisual.Next(9);
                    if (iColorType == 0)
                        rcTargettedMirror.cColor = Color.White;
                    else if (iColorType <= 2)
                        rcTargettedMirror.cColor = new Color(160, 231, 244);
                    else if (iColorType <= 4)
                        rcTargettedMirror.cColor = new Color(65, 207, 232);
                    else if (iColorType <= 6)
                        rcTargettedMirror.cColor = new Color(51, 156, 216);
                    else if (iColorType <= 8)
                        rcTargettedMirror.cColor = new Color(45, 134, 209);
                }
                else
                {
                    //Still frame that later switches to the mirror sliver animation
                    rcTargettedMirror.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/StillFrame"), new Vector2(4, 4), 4, 1, 8, 8, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true);
                    // Slot 10 is the animation Update switches to when a piece reaches state 1.
                    rcTargettedMirror.dixAnimations[10] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Special/Tower Mirror/Summon/MirrorPiece"), new Vector2(4, 4), 4, 1, 8, 8, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true);
                }
                // The magnitude lies between 0.1 and 0.3, and the sign is flipped on a coin toss,
                // so the spin direction is random.
                rcTargettedMirror.fSpinSpeed = ((float)CAS.RandomInVisual.NextDouble() * 0.2f) + 0.1f; //Faster spin
                if (CAS.RandomInVisual.Next(2) == 0)
                    rcTargettedMirror.fSpinSpeed *= -1;


            }
            else if (iType == 1)
            {
                rcTargettedMirror.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/ShardA"), new Vector2(5, 6), 3 + CAS.RandomInVisual.Next(2), 8, 11, 13, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);
                rcTargettedMirror.dixAnimations[1] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/ShardA"), new Vector2(5, 6), 3 + CAS.RandomInVisual.Next(2), 1, 11, 13, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);
                rcTargettedMirror.dixAnimations[10] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Special/Tower Mirror/Summon/MirrorPiece"), new Vector2(4, 4), 4, 1, 8, 8, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true);
            }
            else if (iType == 2)
            {
                rcTargettedMirror.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/ShardANoShine"), new Vector2(5, 6), 3 + CAS.RandomInVisual.Next(2), 8, 11, 13, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);
                rcTargettedMirror.dixAnimations[1] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/ShardANoShine"), new Vector2(5, 6), 3 + CAS.RandomInVisual.Next(2), 1, 11, 13, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);
                rcTargettedMirror.dixAnimations[10] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Special/Tower Mirror/Summon/MirrorPiece"), new Vector2(4, 4), 4, 1, 8, 8, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true);
            }
            else if (iType == 3)
            {
                rcTargettedMirror.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/ShardB"), new Vector2(5, 6), 3 + CAS.RandomInVisual.Next(2), 8, 11, 13, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);
                rcTargettedMirror.dixAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/ShardB"), new Vector2(5, 6), 3 + CAS.RandomInVisual.Next(2), 1, 11, 13, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);
                rcTargettedMirror.dixAnimations[10] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Special/Tower Mirror/Summon/MirrorPiece"), new Vector2(4, 4), 4, 1, 8, 8, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true);
            }


            rcTargettedMirror.iActiveAnimation = 0;
            rcTargettedMirror.xTransform = new TransformComponent(this.xTransform.v2Pos);
            // The launch direction is (0,-1) rotated by a random angle between -π/2 and π/2,
            // giving a half-turn spread around that axis.
            rcTargettedMirror.v2CurrentDir = Utility.RotateDirectionVector(new Vector2(0, -1), -MathHelper.PiOver2 + ((float)CAS.RandomInVisual.NextDouble() * MathHelper.Pi));
            // The draw is offset by half a piece, which matches the half-piece subtracted from the
            // target at the end of the slot calculation.
            rcTargettedMirror.v2OffsetRenderPos = new Vector2(iMirrorSizeX, iMirrorSizeY) / 2f;

            rcTargettedMirror.fBaseVelocity = 4;
            rcTargettedMirror.fVirtualHeight = this.fVirtualHeightOnMirrors;
            Vector2 v2MirrorBotLeft = this.v2TopLeft + new Vector2(0, Height);
            // Slots fill row by row starting at the bottom. Example: with 3 per row, index 4 gives
            // column 1 and row 1.
            int iCol = iIndex % iMirrorsPerRow;
            int iRow = iIndex / iMirrorsPerRow;
            // Row 0 sits one piece above the bottom edge. For index 4 with 3 per row, the offset
            // is (8, -16), and after removing half a piece it becomes (4, -20) from the
            // bottom-left.
            Vector2 v2TargetTopLeft = v2MirrorBotLeft + new Vector2(iCol * iMirrorSizeX, -iRow * iMirrorSizeY - iMirrorSizeY);
            v2TargetTopLeft = v2TargetTopLeft - (new Vector2(this.iMirrorSizeX, this.iMirrorSizeY) / 2f);
            rcTargettedMirror.v2TargetTopLeft = v2TargetTopLeft;
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcTargettedMirror);
            lxPieces.Add(rcTargettedMirror);
        }
        public override IEffect Clone()
        {
            return null;
        }
        /// <summary>
        /// Pieces are updated before their state is read, so a piece that enters state 1 during its
        /// own Update is converted in the same tick.
        /// </summary>
        public override void Update()
        {
            if (this.rcImageInMirror != null)
                this.rcImageInMirror.Update();
            for (int i = 0; i < lxPieces.Count; i++)
            {
                lxPieces[i].Update();

                if (lxPieces[i].iState == 0)
                {
                    // In state 0, while a piece is flying in, a faint ghost copy is left behind
                    // every fourth tick of that piece's counter.
                    if (bUseAfterImages && lxPieces[i].iCounter % 4 == 0)
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(lxPieces[i].xTransform.v2Pos, lxPieces[i], 0.03f, 0.76f / 2f, 0f));
                }
                else if (lxPieces[i].iState == 1)
                {
                    //The mirror revealed the thing! So let's set the mirror to act as a floating pieces of a broken mirror + add an outline sprite to bloom it a little

                    lxPieces[i].SwitchAnimation(10);
                    // The bloom is a brighter, larger ghost image. Its virtual height of 200
                    // separates it from the piece it copies.
                    RenderComponent bloom = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(lxPieces[i].xTransform.v2Pos, lxPieces[i], Color.White, 0.03f, 1.4f / 2f, 0f)).xRenderComponent;
                    bloom.fVirtualHeight = 200f;
                    // Moving to state 2 makes the switch to slot 10 and the bloom happen only once
                    // per piece.
                    lxPieces[i].iState = 2;
                }
            }

            // The smash sound is timed to play 7 counts before the blast check below.
            if (iFinishCounter == 10 + this.iDelayBeforeShatter - 7)
                CAS.SoundSystem.PlayInterfaceCue(@"Memorir_SummoningSmash");
            if (iFinishCounter == 10 + this.iDelayBeforeShatter) //Finish counter
            {
                //The blast has occurred!! Let's make all those mirrors pieces spin and separate and spawn particles
                CAS.Camera.SetShake(36);

                if (delRunOnExplode != null)
                    delRunOnExplode();
                // Moving the counter one past the blast value keeps this block from running again.
                // Render also stops counting here, because its counting branch needs the counter
                // below 10 + iDelayBeforeShatter.
                iFinishCounter++;
                foreach (MirrorSummonPieceRC pc in lxPieces)
                {
                    Vector2 v2Ctr = this.v2TopLeft + (new Vector2(this.Width, this.Height) / 2f);
                    // Each piece is sent straight away from the mirror's centre at speed 4. State
                    // 3 with its counter reset starts its scatter behaviour.
                    pc.v2CurrentDir = Utility.Normalize(pc.xTransform.v2Pos - v2Ctr);
                    pc.fBaseVelocity = 4;
                    pc.iState = 3;
                    pc.iCounter = 0;
                }
                // In all, 22 shard particles are spawned at random points within the mirror: 4 of
                // type 1, 6 of type 2 and 12 of type 0.
                Rectangle recBounds = new Rectangle((int)v2TopLeft.X, (int)v2TopLeft.Y, Width, Height);
                for (int i = 0; i < 4; i++)
                    CreateParticle(Utility.RandomizePositionInsideRectangle(recBounds, CAS.RandomInVisual), 1);
                for (int i = 0; i < 6; i++)
                    CreateParticle(Utility.RandomizePositionInsideRectangle(recBounds, CAS.RandomInVisual), 2);
                for (int i = 0; i < 12; i++)
                    CreateParticle(Utility.RandomizePositionInsideRectangle(recBounds, CAS.RandomInVisual), 0);
            }
        }
        /// <summary>
        /// Unregisters the delegate renderer, the optional animated picture and any own renderer.
        /// The pieces in lxPieces are not unregistered here.
        /// </summary>
        public override void Destroy()
        {
            if (this.delRenderComponent != null)
                this.delRenderComponent.Unregister();
            if (this.rcImageInMirror != null)
                this.rcImageInMirror.Unregister();
            if (this.xRenderComponent != null)
                this.xRenderComponent.Unregister();
        }
        /// <summary>
        /// Type 0 spawns an ice particle. Any other value spawns a shard using one of five random
        /// sheets, scaled down for types 2 and 3. All particles start on the mirror's bottom edge
        /// and are knocked up from there.
        /// </summary>
        public void CreateParticle(Vector2 v2Pos, byte byType = 1)
        {
            if (byType == 0)
            {
                Rectangle recBounds = new Rectangle((int)v2TopLeft.X, (int)v2TopLeft.Y, Width, Height);
                // This is the height of the point above the bottom edge. It becomes the Y render
                // offset below, so the particle is drawn at the picked point while its position
                // sits on the bottom line.
                float fRareY = v2Pos.Y - delRenderComponent.xTransform.v2Pos.Y;
                Vector2 v2Dir = Utility.Normalize(v2Pos - Utility.PointToVector2(recBounds.Center));
                // Y is replaced by 1 - |X|, so it lies between 0 and 1 and the particle drifts
                // sideways and down. Example: a point directly above the centre gives (0,-1),
                // which becomes (0,1).
                v2Dir.Y = 1 - (Math.Abs(v2Dir.X));
                // The speed factor is between 0.3 and 0.9 of the direction vector.
                _Effect_MovingAnimated eMA = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(v2Pos.X, delRenderComponent.xTransform.v2Pos.Y), SortedAnimated.SortedAnimatedEffects._HitEffect_IceParticle, v2Dir * (0.3f + ((float)CAS.RandomInVisual.NextDouble() * 0.6f)), 100));
                eMA.xRenderComponent.fVirtualHeight = delRenderComponent.fVirtualHeight + 1;
                if (v2Dir.X < 0)
                    eMA.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                eMA.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + ((float)CAS.RandomInVisual.NextDouble() * 0.3f);
                if (v2Dir.Y < 0)
                    eMA.xTransform.v2Pos.Y--;
                eMA.xRenderComponent.v2OffsetRenderPos.Y = fRareY;
                String sA = @"Effects/Freeze/Particles/ShardCShadow";

                // The knockup watcher raises the renderer and lets it fall, using a random start
                // value between -1 and -2. On landing it switches the renderer to animation 1.
                Watchers.ArbitraryRenderComponentKnockup rck = new Watchers.ArbitraryRenderComponentKnockup(eMA.xRenderComponent, -1f - ((float)CAS.RandomInVisual.NextDouble() * 1f), 0.1f, 0, 0, sA);
                rck.iAnimationOnLanding = 1;
                rck.bSpawnTrails = false;
                Program.game._EntityMaster_AddWatcher(rck, true);
            }
            else
            {
                Rectangle recBounds = new Rectangle((int)v2TopLeft.X, (int)v2TopLeft.Y, Width, Height);
                float fRareY = v2Pos.Y - delRenderComponent.xTransform.v2Pos.Y;
                Vector2 v2Dir = Utility.Normalize(v2Pos - Utility.PointToVector2(recBounds.Center));
                v2Dir.Y = 1 - (Math.Abs(v2Dir.X));

                // Five outcomes choose among the sheets A, B, C, FatA and FatB; a result of 0
                // keeps "A".
                int iVarietySelection = Program.GetTheGame().randomInVisual.Next(5);
                String sVariety = "A";
                if (iVarietySelection == 1)
                    sVariety = "B";
                else if (iVarietySelection == 2)
                    sVariety = "C";
                else if (iVarietySelection == 3)
                    sVariety = "FatA";
                else if (iVarietySelection == 4)
                    sVariety = "FatB";

                Dictionary<ushort, Animation> DICAnimations = new Dictionary<ushort, Animation>();
                // The integer divisions give an origin of (14, 19) for the 29×39 frames.
                DICAnimations[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorBreak/Shard" + sVariety), new Vector2(29 / 2, 39 / 2), 4, 8, 29, 39, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);

                // This is the landing animation chosen by iAnimationOnLanding. It plays once and
                // flags the effect for destruction at its end.
                DICAnimations[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>(@"Effects/Freeze/Particles/ShardA"), new Vector2(12, 3), 4, 5, 23, 16, 115, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.ToBeDestroyed, 1)));

                _Effect_MovingAnimated eMA = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(new Vector2(v2Pos.X, delRenderComponent.xTransform.v2Pos.Y), 0, DICAnimations, v2Dir * (0.3f + ((float)CAS.RandomInVisual.NextDouble() * 0.6f)), 100, 0, Vector2.One, RenderMaster.SubRenderLayer.Unregistered));
                // Turning off destruction at the end of movement leaves removal to the landing
                // animation's end instruction.
                eMA.bDestroyAtEnd = false;
                eMA.xRenderComponent.fVirtualHeight = delRenderComponent.fVirtualHeight + 1;
                if (v2Dir.X < 0)
                    eMA.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                eMA.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + ((float)CAS.RandomInVisual.NextDouble() * 0.3f);
                if (v2Dir.Y < 0)
                    eMA.xTransform.v2Pos.Y--;
                eMA.xRenderComponent.v2OffsetRenderPos.Y = fRareY;
                String sA = @"Effects/Freeze/Particles/ShardCShadow";

                Watchers.ArbitraryRenderComponentKnockup rck = new Watchers.ArbitraryRenderComponentKnockup(eMA.xRenderComponent, -1f - ((float)CAS.RandomInVisual.NextDouble() * 1f), 0.1f, 0, 0, sA);
                rck.iAnimationOnLanding = 1;
                rck.bSpawnTrails = false;
                Program.game._EntityMaster_AddWatcher(rck, true);
                if (byType == 2)
                {
                    eMA.xRenderComponent.fScale = 0.72f;
                }
                else if (byType == 3)
                {
                    eMA.xRenderComponent.fScale = 0.5f;
                }
            }
        }
        /// <summary>
        /// Runs through the delegate renderer registered in the constructors. Before the shatter it
        /// draws the picture clipped to the revealing pieces; after it, it draws only the optional
        /// end texture.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            
            if (this.iFinishCounter < 10 + this.iDelayBeforeShatter)
            {



                Program.game._RenderMaster_BeginStencil_CustomPartA();
                // This flag stays true when lxPieces is empty, so with no pieces the finish
                // counter starts advancing at once.
                bool bAllRevealed = true;
                //Stencil any piece that is over this mirror
                for (int i = 0; i < lxPieces.Count; i++)
                {
                    if (lxPieces[i].bRevealMirrorObject)
                    {
                        // Pieces drawn between the two stencil calls set the mask, so the picture
                        // shows only where revealing pieces are.
                        lxPieces[i].Render(spriteBatch);
                    }
                    else
                        bAllRevealed = false;
                }
                if (bAllRevealed)
                {
                    // The counter advances once per Render call while every piece reveals the
                    // picture, so the shatter timing follows render calls.
                    iFinishCounter++;
                    float c = Math.Min(1, iFinishCounter / 30f);
                }

                Program.game._RenderMaster_BeginStencil_CustomPartB(null);

                // The animated picture is used when one was supplied; otherwise the texture is
                // drawn at the mirror's top-left relative to the camera.
                if (rcImageInMirror != null)
                    rcImageInMirror.Render(spriteBatch);
                else
                    spriteBatch.Draw(txImageInMirror, Utility.Vector2_ToInts(v2TopLeft - CAS.Camera.v2TopLeft), Color.White);
                // The shine overlay is drawn at half opacity on top of the picture and is clipped
                // by the same stencil.
                if (txGroupShineOverlay != null)
                    spriteBatch.Draw(txGroupShineOverlay, Utility.Vector2_ToInts(v2TopLeft - CAS.Camera.v2TopLeft), Color.White * 0.5f);

                Program.game._RenderMaster_EndStencil();
            }
            else
            {
                if (this.txImageInMirror_End != null)
                    spriteBatch.Draw(this.txImageInMirror_End, Utility.Vector2_ToInts(v2TopLeft - CAS.Camera.v2TopLeft), Color.White);
            }
        }
    }
}
