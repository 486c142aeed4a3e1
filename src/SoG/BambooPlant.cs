/*
 * Breakable bamboo stalk built from a stack of sprite pieces: a top plus a number of body
 * segments, with each counted hit knocking the bottom-most segment off. Setup picks the segment
 * count from a generator seeded by the object ID, or a fixed 3 in the miki room, and SetInfo
 * builds the render components, random side twigs and their stacking; clients that are not yet
 * synched instead get the count through ReadNetworkInstanceInfo. OnHitByAttack and
 * OnNetworkInstruction both lead into RemovePiece, which restacks what remains, starts the shake
 * and falling timers, spawns flying effects and may drop loot. Update then plays those timers out
 * frame by frame and keeps each twig attached to its parent piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{ 
    public class BambooPlant : DynamicEnvironment
    {
        protected int iTimesToHitBeforeDestroy;
        protected int iTimesHit;

        /// <summary>
        /// Cue played in RemovePiece for every piece knocked off; an empty string plays nothing.
        /// </summary>
        public string sOnHitSound = "";
        /// <summary>
        /// Played by Destroy only when non-empty.
        /// </summary>
        public string sOnDestroySound = "";

        /// <summary>
        /// Frames left in the shake. RemovePiece sets it to 8 and Update counts it down, giving X
        /// offsets +1, +1, -1, -1, +1, +1, -1 for counter values 7 to 1, then 0.
        /// </summary>
        public int iShakeCounter;
        public int iShakeX;

        /// <summary>
        /// Zero means idle. RemovePiece sets it to 1 and Update advances it each frame until it
        /// reaches 14 and drops back to 0.
        /// </summary>
        public int iPieceFallingCounter;

        /// <summary>
        /// Number of segments. Setup adds a random amount to this default of 1 before building, and
        /// after a removal it is set to the list count, which includes the top piece.
        /// </summary>
        public int iPieces = 1;
        /// <summary>
        /// Twigs, each tied through rcParent to the body piece it was created on.
        /// </summary>
        public List<Twig> lxTwigs = new List<Twig>();
        /// <summary>
        /// Index 0 is the top sprite and the last entry is the lowest body piece, which is the one
        /// RemovePiece takes off.
        /// </summary>
        public List<StaticRenderComponent> lrcPieces = new List<StaticRenderComponent>();

        public BambooPlant()
            : base()
        {
            
        }

        public override void Update()
        {
            //Shaking back and forth.
            if (this.iShakeCounter > 0)
            {
                this.iShakeCounter--;
                if (this.iShakeCounter == 0)
                {
                    this.iShakeX = 0;
                }
                else
                {
                    this.iShakeX = ((this.iShakeCounter % 4) < 2 ? -1 : 1);
                }

                // The same X offset goes on the main sprite and every piece so the stalk sways as
                // one; twigs keep their own side offset on top of it.
                this.xRenderComponent.v2OffsetRenderPos.X = this.iShakeX;

                foreach (StaticRenderComponent rc in this.lrcPieces)
                {
                    rc.v2OffsetRenderPos.X = this.iShakeX;
                }

                foreach (Twig xTwig in this.lxTwigs)
                {
                    xTwig.rcTwig.v2OffsetRenderPos.X = this.iShakeX + xTwig.iSideOffset;
                }
            }

            int iPieceFallingTime = 14;

            //Falling animation.
            if (this.iPieceFallingCounter > 0)
            {
                // Incremented before use, so the first frame computes with 2/14 and the last with
                // 14/14, after which the counter resets.
                this.iPieceFallingCounter++;

                //Mostly follow the building animation but instead of a fade, slowly shift the last piece so that it looks like the last piece is coming off.
                float fTimeProgress = iPieceFallingCounter / (float)iPieceFallingTime;


                // The eased value is inverted, scaled to 0 to 7 and flipped again, so iYShift is
                // the extra offset subtracted from every piece this frame.
                fTimeProgress = 1.0f - Utility.Percent_RealAndragrad(0.5f + fTimeProgress * 0.5f);
                int iYShift = (int)(fTimeProgress * 7);
                iYShift = 7 - iYShift;

                for (int i = 0; i < this.lrcPieces.Count; i++)
                {
                    // The base stack position is recomputed every frame before the shift is
                    // subtracted, so the shift never accumulates; with 3 pieces the offsets start
                    // at -21, -14 and -7.
                    this.lrcPieces[i].v2OffsetRenderPos.Y = (this.lrcPieces.Count - i) * -7;
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(this.lrcPieces[i]);

                    this.lrcPieces[i].v2OffsetRenderPos.Y -= iYShift;
                }

                if (this.iPieceFallingCounter >= iPieceFallingTime)
                {
                    this.iPieceFallingCounter = 0;
                }
            }

            // Runs every frame whether or not anything is animating, so twigs follow their
            // parent's current Y, including the falling shift, and sit one virtual-height unit
            // above it.
            foreach (Twig xTwig in this.lxTwigs)
            {
                xTwig.rcTwig.v2OffsetRenderPos.Y = xTwig.rcParent.v2OffsetRenderPos.Y - xTwig.iHeightOffset;
                xTwig.rcTwig.fVirtualHeight = xTwig.rcParent.fVirtualHeight + 1;
            }
        }

        public override void Setup()
        {
            base.Setup();

            //For the miki room
            if (this.enType == DynamicEnvironmentCodex.ObjectTypes.BambooMiki)
            {
                // Miki room stalks skip the network check and the random sizing and always get 3
                // body pieces.
                this.xRenderComponent.fVirtualHeight -= 15.0f;
                this.SetInfo(3);
                return;
            }

            // Clients not yet synched build nothing here; the piece count arrives later through
            // ReadNetworkInstanceInfo, which calls SetInfo.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && !Program.game.xNetworkInfo.xClientHelper.P26Synched)
            {
                return;
            }

            this.xRenderComponent.fVirtualHeight -= 15.0f;
            // Seeding from the ID makes every machine that runs this path pick the same size for
            // the same object; ID 10 gives seed (240 + 7) / 3 = 82.
            Random rand = new Random((this.iID * 24 + 7) / 3);
            int iAdd = 4; //medium by default
            if (this.enType == DynamicEnvironmentCodex.ObjectTypes.BambooSmall)
            {
                iAdd = 2;
            }
            else if (this.enType == DynamicEnvironmentCodex.ObjectTypes.BambooTall)
            {
                iAdd = 5;
            }

             // rand.Next(iAdd) yields 0 to iAdd - 1, so with the default iPieces of 1, small
             // stalks get 1 to 2 body pieces, medium 1 to 4 and tall 1 to 5.
             this.SetInfo(this.iPieces + rand.Next(iAdd));
        }

        /// <summary>
        /// Builds the top sprite plus iPieces body sprites, all placed 2 pixels above the object's
        /// position, and stacks them 7 pixels apart. It appends to whatever the lists already hold
        /// rather than clearing them.
        /// </summary>
        public void SetInfo(int iPieces)
        { 
            this.iPieces = iPieces;

            StaticRenderComponent rc = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Containers/Bamboo/bamboo_top"), 
                new TransformComponent(this.xTransform.v2Pos + new Vector2(0, -2)));
            this.lrcPieces.Add(rc);

            int iTwigCount = 0;

            //Create algorithmic versions of all of the pieces and place them where they need to go.
            for (int i = 0; i < iPieces; i++)
            {
                rc = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Containers/Bamboo/bamboo_body"), 
                    new TransformComponent(this.xTransform.v2Pos + new Vector2(0, -2)));
                this.lrcPieces.Add(rc);

                // Each body piece has a one-in-three chance of getting a twig.
                if (CAS.RandomInVisual.Next(3) == 0)
                {
                    int iSide = CAS.RandomInVisual.Next(2);
                    // Adding 2 when the twig count is even puts the 1st, 3rd and later
                    // odd-numbered twigs on the right variants (2 or 3) and the rest on the left
                    // (0 or 1), so consecutive twigs alternate sides. Each variant pairs its
                    // sprite with its own v2Offset.
                    if (iTwigCount % 2 == 0)
                    {
                        iSide = iSide + 2;
                    }
                    string type = "bamboo_decorleft01";
                    Vector2 v = new Vector2(7, 8);
                    if (iSide == 1)
                    {
                        type = "bamboo_decorleft02";
                        v = new Vector2(9, 6);
                    }
                    else if (iSide == 2)
                    {
                        type = "bamboo_decorright01";
                        v = new Vector2(0, 4);
                    }
                    else if (iSide == 3)
                    {
                        type = "bamboo_decorright02";
                        v = new Vector2(0, 2);
                    }
                    iTwigCount++;
                    // The height offset is Next(2) - 2, so -2 or -1; Twig subtracts it, placing
                    // the twig 1 or 2 pixels lower than the piece's stack position.
                    Twig xTwig = new Twig(type, rc, CAS.RandomInVisual.Next(2) - 2);
                    xTwig.rcTwig.v2Offset = v;
                    this.lxTwigs.Add(xTwig);
                }
            }

            for (int i = 0; i < this.lrcPieces.Count; i++)
            {
                // With 4 entries the Y offsets are -28, -21, -14 and -7, and the virtual heights
                // run from base + 19 down to base + 16 before the last one loses 10.
                this.lrcPieces[i].v2OffsetRenderPos.Y = (this.lrcPieces.Count - i) * -7;
                Program.game.xRenderMaster.RegisterSortedRenderComponent(this.lrcPieces[i]);
                this.lrcPieces[i].fVirtualHeight = this.xRenderComponent.fVirtualHeight + (this.lrcPieces.Count - i) + 15;

                // The i != 0 check keeps a lone top piece from being lowered.
                if (i == this.lrcPieces.Count - 1 && i != 0) { this.lrcPieces[i].fVirtualHeight -= 10; }
            }
        }

        /// <summary>
        /// Sends the number of body pieces: the list count minus the top, clamped at 0.
        /// ReadNetworkInstanceInfo feeds that value straight into SetInfo.
        /// </summary>
        public override void WriteNetworkInstanceInfo(OutMessage om)
        {
            //Maximum 255 pieces can be sent. I shouldn't be that limited anyway though.
            om.Write((Byte)Math.Max(0, this.lrcPieces.Count - 1));
        }

        public override void ReadNetworkInstanceInfo(InMessage msg)
        {
            this.iPieces = msg.ReadByte();
            this.SetInfo(this.iPieces);
        }

        /// <summary>
        /// Breaks the stalk as a whole: it removes collisions, plays the hit effect, flags removal
        /// when bDestroyOnHit is set, drops loot and plays the destroy cue. It then sends a
        /// three-float instruction whose first value is 0.
        /// </summary>
        public virtual void Destroy()
        {
            this.xCollisionComponent.UnregisterAll();
            Game1 game = Program.GetTheGame();

            if (this.enHitEffect != SortedAnimated.SortedAnimatedEffects.None)
            {
                game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, this.enHitEffect,
                    RenderMaster.SubRenderLayer.Unregistered));
            }

            if (this.bDestroyOnHit)
            {
                this.bToBeDestroyed = true;
            }

            game._DynamicEnvironment_DropLoot(this);

            if (this.sOnDestroySound != "")
            {
                Program.GetTheGame().xSoundSystem.PlayCue(this.sOnDestroySound, this.xTransform.v2Pos);
            }

            float[] f = new float[3];
            base.SendNetworkInstruction(f); //send info to server
        }

        /// <summary>
        /// Removes the bottom-most piece and restacks the rest. A call on an empty list skips
        /// straight to the empty-stalk and server steps.
        /// </summary>
        public void RemovePiece(Vector2 v2FlyDir)
        {
            if (this.lrcPieces.Count > 0)
            {
                StaticRenderComponent rc = this.lrcPieces[this.lrcPieces.Count - 1];
                rc.Unregister();
                this.lrcPieces.RemoveAt(this.lrcPieces.Count - 1);
                // iPieces now counts the top piece too, so the stalk reaches 0 only once the top
                // has been knocked off.
                this.iPieces = this.lrcPieces.Count;

                // Starts the falling animation, which Update plays over the next 13 frames.
                this.iPieceFallingCounter = 1;

                int i;
                for (i = 0; i < this.lrcPieces.Count; i++)
                {
                    this.lrcPieces[i].v2OffsetRenderPos.Y = (this.lrcPieces.Count - i) * -7;
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(this.lrcPieces[i]);
                    this.lrcPieces[i].fVirtualHeight = this.xRenderComponent.fVirtualHeight + (this.lrcPieces.Count - i) + 15;

                    // Unlike SetInfo, there is no i != 0 check here, so a lone remaining top piece
                    // also gets the -10.
                    if (i == this.lrcPieces.Count - 1) { this.lrcPieces[i].fVirtualHeight -= 10; }
                }

                if (this.sOnHitSound != "")
                {
                    Program.GetTheGame().xSoundSystem.PlayCue(this.sOnHitSound, this.xTransform.v2Pos);
                }

                v2FlyDir = Utility.RotateDirectionVector(v2FlyDir, -0.15f + 0.3f * (float)CAS.RandomInVisual.NextDouble());
                v2FlyDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2.0f;

                _Effect_MovingAnimated eff = Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BambooPiece, v2FlyDir, 300, 30, new Vector2(0.95f),
                    RenderMaster.SubRenderLayer.Unregistered));

                // Only the first twig whose parent is the removed piece is taken; it is
                // unregistered and replaced by its own flying effect with a fresh random
                // direction.
                Twig xTakeOver = null;
                for (i = 0; i < this.lxTwigs.Count; i++)
                {
                    if (this.lxTwigs[i].rcParent == rc)
                    {
                        xTakeOver = this.lxTwigs[i];
                        this.lxTwigs.RemoveAt(i);
                        break;
                    }
                }

                if (xTakeOver != null)
                {
                    xTakeOver.rcTwig.Unregister();
                    v2FlyDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2.0f;
                    Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BambooTwig, v2FlyDir, 300, 30, new Vector2(0.94f),
                        RenderMaster.SubRenderLayer.Unregistered));
                }

                this.iShakeCounter = 8;

                // Loot is rolled on any machine that is not a client, or on a client when local
                // loot is on. Next(100) > 75 passes for 76 to 99, a 24% chance.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || EntityMaster.UseLocalLoot)
                {
                    bool success = CAS.RandomInLogic.Next(100) > 75;

                    if (success)
                    {
                        Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Misc_Bamboo, this.xTransform.v2Pos, this.xRenderComponent.fVirtualHeight, this.xCollisionComponent.xMovementCollider.ibitLayers,
                            new Vector2(((float)CAS.RandomInVisual.NextDouble() * 2.0f) - 1.0f, ((float)CAS.RandomInVisual.NextDouble() * 2.0f) - 1.0f));
                    }
                }
            }

            // Once nothing is left the stalk stops colliding, and its base sprite is raised 6
            // virtual-height units.
            if (this.iPieces == 0)
            {
                this.xCollisionComponent.UnregisterAll();
                this.xRenderComponent.fVirtualHeight += 6;
            }

            // The server mirrors each removal with instruction 0 and the final fly direction, plus
            // instruction 1 when the stalk is emptied so clients clear any pieces they still hold.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                float[] f = new float[3] { 0, v2FlyDir.X, v2FlyDir.Y };
                base.SendNetworkInstruction(f); //send info to client
                if (this.iPieces == 0)
                {
                    base.SendNetworkInstruction(new float[1] { 1 }); //send info to client
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Hits without an attack phase and shadow clone attacks are ignored before anything is
            // counted.
            if (xAtPhase == null || xAtPhase.xStats.sAttackHandle.Contains("ShadowClone"))
            {
                return;
            }

            this.iTimesHit++;

            if (this.iPieces > 0)
            {
                // Unit direction from the impact point toward the stalk, handed to RemovePiece as
                // the fly direction.
                Vector2 v2 = Utility.Normalize(this.xTransform.v2Pos - xAtColData.v2PointOfImpact);

                this.RemovePiece(v2);
            }
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Instruction 0 carries a fly direction in slots 1 and 2 and removes one piece.
            // Instruction 1 removes pieces until both iPieces and the list are empty, each with a
            // random direction.
            if (p_af[0] == 0)
            {
                this.RemovePiece(new Vector2(p_af[1], p_af[2]));
            }
            else if (p_af[0] == 1)
            {
                while (this.iPieces > 0 && this.lrcPieces.Count > 0)
                {
                    this.RemovePiece(Utility.RandomizeVector2Direction(CAS.RandomInVisual));
                }
            }
        }

        //Just a little class to make offsets easier to read and write from.
        public class Twig
        {
            /// <summary>
            /// Twig sprite, registered for rendering in the constructor.
            /// </summary>
            public StaticRenderComponent rcTwig;
            public StaticRenderComponent rcParent;
            /// <summary>
            /// Subtracted from the parent's Y offset, so negative values place the twig lower.
            /// </summary>
            public int iHeightOffset;
            /// <summary>
            /// -3 for left sprites and 4 for all others, chosen by whether the type name contains
            /// "left".
            /// </summary>
            public int iSideOffset;

            /// <summary>
            /// Loads the sprite named by sTwigType from the bamboo folder and positions it from the
            /// parent's offsets at construction time; Update keeps it following the parent after
            /// that.
            /// </summary>
            public Twig(string sTwigType, StaticRenderComponent rcParent, int iHeightOffset)
            {
                this.rcParent = rcParent;
                this.iHeightOffset = iHeightOffset;

                this.rcTwig = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Containers/Bamboo/" + sTwigType),
                    new TransformComponent(rcParent.xTransform.v2Pos));

                if (sTwigType.Contains("left")) { iSideOffset = -3; }
                else { iSideOffset = 4; }

                this.rcTwig.v2OffsetRenderPos = rcParent.v2OffsetRenderPos + new Vector2(this.iSideOffset, -this.iHeightOffset);
                this.rcTwig.fVirtualHeight = rcParent.fVirtualHeight + 1;

                Program.game.xRenderMaster.RegisterSortedRenderComponent(this.rcTwig);
            }
        }
    }
}
