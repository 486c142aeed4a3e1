/*
 * Drives a Mount Bloom challenge arena. Hits on a crystal, scaled by difficulty and player count,
 * raise a stage number that schedules beetle spawns, falling huge rocks, bursts of small falling
 * rocks and finally the crystal's destruction. Activate closes the arena with a bottom collider
 * and a row of gate rocks. Each Update advances the huge-rock list, recomputes the stage from
 * xCrystal.iTotalHits, runs the bomb and mushroom timers, then acts on the stage at fixed frame
 * counts. Non-client roles decide stage changes, and a server sends them out, while clients
 * receive stages and falling rocks through OnInstruction.
 */
using SoG;

namespace Bagmen
{
    public class MtBloomSpinsectChallengeBagman : Bagman
    {
        /// <summary>
        /// Player count taken in OnAdd. It is part of the stage divisor, so more players need more
        /// crystal hits per stage.
        /// </summary>
        public int iPlayers = 1;

        /// <summary>
        /// Has to be assigned before Update runs, since Update reads its hit total and hit flag
        /// every frame and beetles are linked to it.
        /// </summary>
        public SpinsectChallengeCrystal xCrystal;
        public System.Collections.Generic.List<FallingHugeRock> lxFallingRocks = new System.Collections.Generic.List<FallingHugeRock>();

        /// <summary>
        /// Closes the bottom of the arena. It is registered in Activate and unregistered when stage
        /// 5 ends the challenge.
        /// </summary>
        public Collider colBot = new BoxCollider(178, 575,
        272, 87);

        /// <summary>
        /// Current stage, derived from crystal hits. iCounter counts frames since the last stage
        /// change, and the stage actions key off it.
        /// </summary>
        public int iState = 0;
        public int iCounter = 0;

        /// <summary>
        /// While iBombState is 1, a small falling rock spawns every 9 frames until the counter
        /// reaches 110.
        /// </summary>
        public int iBombState = 0;
        public int iBombCounter = 0;

        /// <summary>
        /// While iShroomState is 1, a mushroom appears every 110 frames. Stage 5 sets it back to 0.
        /// </summary>
        public int iShroomState = 0;
        public int iShroomCounter = 0;
        
        /// <summary>
        /// Every beetle spawned, kept so stage 5 can deal damage to each one.
        /// </summary>
        public System.Collections.Generic.List<Enemy> lxSpinsects = new System.Collections.Generic.List<Enemy>();

        /// <summary>
        /// Gate rocks placed by Activate. In story mode, stage 5 switches them to animation 2.
        /// </summary>
        public System.Collections.Generic.List<SortedAnimated> lxGateRocks = new System.Collections.Generic.List<SortedAnimated>();

        public override void OnAdd()
        {
            this.iPlayers = SoG.CAS.NumberOfPlayers;
        }

        public void SpawnInsect()
        {
            // Picks a random point in this rectangle using the logic RNG, then spawns there.
            Microsoft.Xna.Framework.Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(
                new Microsoft.Xna.Framework.Rectangle(
                    141, 380,
                    137, 101), CAS.RandomInLogic);

            this.SpawnInsect(v2Pos);
        }

        public void SpawnInsect(Microsoft.Xna.Framework.Vector2 v2Pos)
        {
            // Spawns a red crystal beetle and links its AI to the same crystal this bagman tracks.
            Enemy xInsect = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed,
                v2Pos, 1);
            (xInsect.xBehaviour as Behaviours.RedCrystalBeetleAI).xCrystal =
                this.xCrystal;
            // Both max HP and current HP are set to 1,000,000.
            xInsect.xBaseStats.iBaseMaxHP = 1000000;
            xInsect.xBaseStats.iHP = 1000000;
            xInsect.xRenderComponent.SwitchAnimation(100);

            this.lxSpinsects.Add(xInsect);
        }

        public bool bActive = false;
        /// <summary>
        /// The bActive guard means repeated calls neither register colBot twice nor add another row
        /// of gate rocks.
        /// </summary>
        public void Activate()
        {
            if (this.bActive)
            {
                return;
            }
            this.bActive = true;

            this.colBot.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(this.colBot);

            SortedAnimated.SortedAnimatedEffects enEffectsA = SortedAnimated.SortedAnimatedEffects._Blocks_MtBloom_StoneSmall;
            SortedAnimated.SortedAnimatedEffects enEffectsB = SortedAnimated.SortedAnimatedEffects._Blocks_MtBloom_StoneBig;

            Microsoft.Xna.Framework.Vector2 v2RockPos = new Microsoft.Xna.Framework.Vector2(260, 579);
            // Nine rocks sit 14 px apart, from x 260 to 372. Each is randomly small or big and has
            // its y jittered by -2 to +2.
            for (int i = 0; i < 9; i++)
            {
                SortedAnimated.SortedAnimatedEffects enEffect = enEffectsA;
                if (SoG.CAS.RandomInVisual.Next(2) == 0)
                {
                    enEffect = enEffectsB;
                }

                this.lxGateRocks.Add(
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        v2RockPos +
                        new Microsoft.Xna.Framework.Vector2(i * 14, -2 + SoG.CAS.RandomInVisual.Next(5)),
                        enEffect, SoG.RenderMaster.SubRenderLayer.Unregistered)));
            }
        }

        /// <summary>
        /// Builds a static environment object: a sprite with a 16-radius sphere collider offset 4
        /// px up, registered as static, and placed on collision layers 1 and 31.
        /// </summary>
        public void SpawnObstructiveRock(Microsoft.Xna.Framework.Vector2 v2Pos)
        {
            SoG.Program.game.xSoundSystem.PlayCue("FallingBlockingBoulder", v2Pos);
            SoG.StaticEnvironment xEntity = new StaticEnvironment();
            xEntity.xTransform = new TransformComponent(v2Pos);
            xEntity.xRenderComponent = new StaticRenderComponent(
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Environment/Forest/Treestump"));
            xEntity.xRenderComponent.v2Offset = new Microsoft.Xna.Framework.Vector2(27, 17);
            xEntity.xRenderComponent.xTransform = xEntity.xTransform;
            SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(xEntity.xRenderComponent);
            xEntity.xCollisionComponent.xMovementCollider = new SphereCollider(16, new Microsoft.Xna.Framework.Vector2(0, -4), xEntity.xTransform, 0, null);
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(xEntity.xCollisionComponent.xMovementCollider);
            xEntity.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { 1, 31 }));
        }

        public void SpawnFallingRock()
        {
            Microsoft.Xna.Framework.Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(
                new Microsoft.Xna.Framework.Rectangle(144, 372, 359, 186),
                SoG.CAS.RandomInLogic);

            this.SpawnFallingRock(v2Pos);
        }
        /// <summary>
        /// Spawns a falling-rock object at the given point. On a server, the point is also sent as
        /// instruction 10 so clients spawn at the same spot; clients reach this through that
        /// instruction and do not send it back.
        /// </summary>
        public void SpawnFallingRock(Microsoft.Xna.Framework.Vector2 v2Pos)
        {
            FallingRock xRock = Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)59,
                v2Pos) as FallingRock;
            xRock.SetInfo(100, 25, 7);

            if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(10, new float[] {
                    v2Pos.X, v2Pos.Y
                });
            }
        }

        public override void Update()
        {
            // Stage equals hits divided by (1 + difficulty/2 + players) in integer arithmetic. For
            // example, difficulty 2 with one player gives a divisor of 3, so 9 hits mean stage 3.
            int iRockState = this.xCrystal.iTotalHits / (1 + CAS.DifficultySetting / 2 + this.iPlayers);
            // RemoveAt(i--) keeps the index on the element that moved into the freed slot, so no
            // rock is skipped.
            for (int i = 0; i < this.lxFallingRocks.Count; i++)
            {
                this.lxFallingRocks[i].Update();
                if (this.lxFallingRocks[i].bToBeDestroyed)
                {
                    this.lxFallingRocks.RemoveAt(i--);
                }
            }
            
            // Clients never raise the stage themselves; they wait for instruction 11. A stage can
            // only go up here, and each rise restarts the frame counter.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client &&
                iRockState > this.iState)
            {
                this.iState = iRockState;
                this.iCounter = 0;
                if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    this.SendNetworkInstruction(11, new float[] { iState });
                }
            }

            if (this.iBombState == 1)
            {
                this.iBombCounter++;

                // Over one burst, rocks fall on frames 9, 18, and so on up to 108, which makes 12
                // rocks before the state drops back at frame 110.
                if (this.iBombCounter % 9 == 0)
                {
                    this.SpawnFallingRock();
                }
                if (this.iBombCounter >= 110)
                {
                    this.iBombState = 0;
                }
            }
            if (this.iShroomState == 1)
            {
                this.iShroomCounter++;

                if (this.iShroomCounter % 110 == 0)
                {
                    Microsoft.Xna.Framework.Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(
                        new Microsoft.Xna.Framework.Rectangle(144, 372, 359, 186),
                        SoG.CAS.RandomInLogic);
                    // The mushroom type is picked at random from five consecutive object types
                    // starting at 60, and its cloud lasts 90.
                    BlindingMushroom xRock = Program.game._EntityMaster_AddDynamicEnvironment(
                        (DynamicEnvironmentCodex.ObjectTypes)(60 + CAS.RandomInVisual.Next(5)),
                    v2Pos, 0f, 1) as BlindingMushroom;
                    xRock.iCloudDuration = 90;
                }
            }

            // The counter is incremented after a possible reset, so a new stage sees 1 on its
            // first frame and its frame-10 action fires nine frames later.
            this.iCounter++;
            // Clearing the flag makes each crystal hit restart the bomb burst once. From stage 5
            // on, hits no longer start bursts.
            if (this.xCrystal.bWasHit && this.iState < 5)
            {
                this.xCrystal.bWasHit = false;

                this.iBombState = 1;
                this.iBombCounter = 0;
            }

            if (this.iState == 1)
            {
                // Clients skip the beetle spawn in stages 1 and 4.
                if (SoG.CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (this.iCounter == 10)
                    {
                        this.SpawnInsect(new Microsoft.Xna.Framework.Vector2(150 + 145, 510));
                    }
                }
            }
            else if (this.iState == 2)
            {
                if (this.iCounter == 10)
                {
                    // Huge rocks are advanced by the list loop at the top of Update until they
                    // land. The positions match the three blockers rebuilt by instruction 3.
                    this.lxFallingRocks.Add(new FallingHugeRock(new Microsoft.Xna.Framework.Vector2(322, 430)));
                }
            }
            else if (this.iState == 3)
            {
                if (this.iCounter == 10)
                {
                    this.lxFallingRocks.Add(new FallingHugeRock(new Microsoft.Xna.Framework.Vector2(217, 465)));
                    this.lxFallingRocks.Add(new FallingHugeRock(new Microsoft.Xna.Framework.Vector2(421, 465)));
                }
            }
            else if (this.iState == 4)
            {
                if (SoG.CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (this.iCounter == 10)
                    {
                        this.SpawnInsect(new Microsoft.Xna.Framework.Vector2(362, 490));
                    }
                }

            }
            else if (this.iState == 5)
            {
                // On frame 5 of stage 5, the challenge ends. It stops both timers, deals damage to
                // every beetle, breaks the crystal and opens the bottom collider.
                if (this.iCounter == 5)
                {
                    this.iBombState = 0;
                    this.iShroomState = 0;

                    foreach (var xInsect in this.lxSpinsects)
                    {
                        SoG.Program.game._Enemy_TakeArbitraryDamage(xInsect, 1,
                    4, new AttackPhase(this));
                    }

                    this.xCrystal.bToBeDestroyed = true;
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xCrystal.xTransform.v2Pos,
                        SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_HugeBreakingRock,
                        RenderMaster.SubRenderLayer.Unregistered));

                    Program.game.xCollisionMaster.UnregisterCollider(this.colBot);

                    // Story mode moves the camera back, plays the fanfare and music, switches the
                    // gate rocks to animation 2 and sets flag 250. Other modes instead report
                    // victory to the roguelike challenge bagman, if one exists, from non-client
                    // roles only.
                    if (SoG.CAS.GameMode == StateMaster.GameModes.Story)
                    {
                        Program.game._EntityMaster_AddWatcher(
                            new Watchers.MoveCameraToPlayer_UsingOffset(1), true);
                        for (int i = 0; i < this.lxGateRocks.Count; i++)
                        {
                            this.lxGateRocks[i].xRenderComponent.AsAnimated().SwitchAnimation(2);
                        }
                        SoG.Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
                        SoG.Program.game.xSoundSystem.QueueSong("MountBloom");

                        Program.game.xGameSessionData.henActiveFlags.Add((SoG.FlagCodex.FlagID)(ushort)250);
                    }
                    else
                    {
                        if (SoG.CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            var xRogulike = Program.game._EntityMaster_GetBagmanOfType< ArbitraryTimedRoguelikeChallenge>();
                            if (xRogulike != null)
                            {
                                xRogulike.Victory();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles instructions: 0 activates the arena, 1 spawns three beetles, 2 moves the camera
        /// to the arena centre, and 3 rebuilds the finished state of the huge rocks and crystal at
        /// once. Instruction 10 repeats a server's falling rock, and 11 applies a server's stage
        /// change.
        /// </summary>
        public override void OnInstruction(byte byInstructionID,
            params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.Activate();
                return;
            }
            else if (byInstructionID == 1)
            {
                // Beetles spawn at (217, 416), (402, 427) and (383, 539).
                this.SpawnInsect(new Microsoft.Xna.Framework.Vector2(150 + 67, 416));
                this.SpawnInsect(new Microsoft.Xna.Framework.Vector2(150 + 252, 854 / 2));
                this.SpawnInsect(new Microsoft.Xna.Framework.Vector2(383, 539));
                return;
            }
            else if (byInstructionID == 2)
            {
                Program.game._EntityMaster_AddWatcher(
                    new Watchers.MoveCameraToPosition(new Microsoft.Xna.Framework.Vector2(320,
                        424), 1), true);
                return;
            }
            else if (byInstructionID == 3)
            {
                // Each of the three ground rocks is shown in animation 1 with a blocker, the same
                // setup a FallingHugeRock builds when it lands, but registered with
                // RegisterStaticCollider instead of the outline variant.
                SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    new Microsoft.Xna.Framework.Vector2(322, 430),
                    SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingRock_Ground, SoG.RenderMaster.SubRenderLayer.Unregistered));
                xEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
                BoxCollider colBlocking = new BoxCollider(35, 16 - 1,
                    0.0f, Microsoft.Xna.Framework.Vector2.Zero, xEffect.xTransform, 10000f, xEffect);
                colBlocking.ibitLayers = Utility.CreateIntMask(new int[] { 1, 31 });
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colBlocking);

                xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    new Microsoft.Xna.Framework.Vector2(217, 465),
                    SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingRock_Ground, SoG.RenderMaster.SubRenderLayer.Unregistered));
                xEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
                colBlocking = new BoxCollider(35, 16 - 1,
                    0.0f, Microsoft.Xna.Framework.Vector2.Zero, xEffect.xTransform, 10000f, xEffect);
                colBlocking.ibitLayers = Utility.CreateIntMask(new int[] { 1, 31 });
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colBlocking);

                xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    new Microsoft.Xna.Framework.Vector2(421, 465),
                    SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingRock_Ground, SoG.RenderMaster.SubRenderLayer.Unregistered));
                xEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
                colBlocking = new BoxCollider(35, 16 - 1,
                    0.0f, Microsoft.Xna.Framework.Vector2.Zero, xEffect.xTransform, 10000f, xEffect);
                colBlocking.ibitLayers = Utility.CreateIntMask(new int[] { 1, 31 });
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colBlocking);

                var xEffectas = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    this.xCrystal.xTransform.v2Pos,
                    SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_HugeBreakingRock, SoG.RenderMaster.SubRenderLayer.Unregistered));
                // A large fPassedTicks value puts the breaking-rock effect far into its animation
                // instead of playing it from the start.
                xEffectas.xRenderComponent.AsAnimated().fPassedTicks = 10000;
                return;
            }
            else if (byInstructionID == 10)
            {
                this.SpawnFallingRock(new Microsoft.Xna.Framework.Vector2(afParams[0], afParams[1]));
                return;
            }
            else if (byInstructionID == 11)
            {
                this.iState = (int)afParams[0];
                this.iCounter = 0;

                // After applying the server's stage, the client runs extra Update calls, capped at
                // 10, to catch up with its delay. For example, with a delay of 4 the client runs 4
                // extra frames, so frame-10 actions land when they did on the server.
                int iDelayFrames = CAS.ClientDelayInFrames > 10 ? 
                    10 : CAS.ClientDelayInFrames;
                for (int i = 0; i < iDelayFrames; i++)
                {
                    this.Update();
                }
            }
        }

        /// <summary>
        /// A boulder that drops onto a fixed point. Its owner must call Update each frame until
        /// bToBeDestroyed is true. On landing it leaves a ground rock with a blocking collider, a
        /// camera shake and a spray of debris.
        /// </summary>
        public class FallingHugeRock
        {
            public Microsoft.Xna.Framework.Vector2 v2FallPosition;
            public SortedAnimated xFallingEffect;
            public SortedAnimated xGroundEffect;

            public int iCounter = 0;

            public bool bToBeDestroyed = false;
            public FallingHugeRock(Microsoft.Xna.Framework.Vector2 v2FallPosition)
            {
                this.v2FallPosition = v2FallPosition;
                this.xFallingEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    v2FallPosition, SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingRock_Falling, SoG.RenderMaster.SubRenderLayer.Unregistered));
                // The falling sprite starts 240 px above the ground point and fully transparent.
                this.xFallingEffect.xRenderComponent.v2OffsetRenderPos.Y = -240;
                this.xFallingEffect.xRenderComponent.fAlpha = 0;
                this.xGroundEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    v2FallPosition, SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingRock_Ground, SoG.RenderMaster.SubRenderLayer.Unregistered));
                
                SoG.Program.game.xSoundSystem.PlayCue("FallingBlockingBoulder", v2FallPosition);
            }

            public void Update()
            {
                this.iCounter++;

                // Fades in over the first 8 frames: alpha is 0.125 after one frame and 1 from
                // frame 8 on.
                float fAlpha = iCounter / 8f;

                if (fAlpha > 1)
                {
                    fAlpha = 1;
                }

                this.xFallingEffect.xRenderComponent.fAlpha = fAlpha;

                // It drops 240/34 px per frame, so the offset reaches about 0 on frame 34 and the
                // landing check fires then.
                float fRockDownSpeed = 240 / 34f;
                this.xFallingEffect.xRenderComponent.v2OffsetRenderPos.Y += fRockDownSpeed;
                if (this.iCounter % 3 == 0)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xFallingEffect.xTransform.v2Pos,
                        this.xFallingEffect.xRenderComponent,
                        0.025f, 0.75f,0.0f));
                }
                // The check uses -1 so float rounding near 0 still counts as landed, and the
                // offset is then snapped to exactly 0.
                if (this.xFallingEffect.xRenderComponent.v2OffsetRenderPos.Y >= -1)
                {
                    this.xFallingEffect.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    this.xFallingEffect.bToBeDestroyed = true;
                    this.bToBeDestroyed = true;

                    // The ground effect jumps to tick 36 of its animation at the moment of impact.
                    this.xGroundEffect.xRenderComponent.AsAnimated().fPassedTicks = 36;
                    BoxCollider colBlocking = new BoxCollider(35, 16 - 1, 0.0f, Microsoft.Xna.Framework.Vector2.Zero, this.xGroundEffect.xTransform, 10000f, this.xGroundEffect);
                    colBlocking.ibitLayers = Utility.CreateIntMask(new int[] { 1, 31 });
                    SoG.Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colBlocking);

                    SoG.Program.game.xCamera.SetShake(40);
                    int iParticles = 36;
                    for (int i = 0; i < iParticles; i++)
                    {
                        System.Random rand = SoG.CAS.RandomInVisual;

                        SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SpawnParticleA;
                        if (SoG.CAS.RandomInVisual.Next(2) == 0)
                        {
                            enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SpawnParticleB;
                        }

                        // Debris starts 12 px from the centre in a random direction, 1 px up. It
                        // flies outward with y squashed to 70% at speed 1 to 4 and lives 35 to 60.
                        Microsoft.Xna.Framework.Vector2 v2Pos = this.xGroundEffect.xTransform.v2Pos +
                            Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * (12) + new Microsoft.Xna.Framework.Vector2(0, -1);
                        float fRand = (float)rand.NextDouble();
                        _Effect_MovingAnimated effPart = Program.GetTheGame()._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(
                                new Microsoft.Xna.Framework.Vector2(v2Pos.X, v2Pos.Y),
                            enEffect,
                            Utility.Normalize(v2Pos - this.xGroundEffect.xTransform.v2Pos) * new Microsoft.Xna.Framework.Vector2(1, 0.7f) * (1f + (float)(Program.GetTheGame().randomInVisual.NextDouble()) * (3f)),
                            (int)(35 + 25 * fRand),
                            25,
                            0.9f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                        // Debris starts at the ground rock's height, and its animation speed
                        // ranges from 0.7 to 1.3 times normal.
                        effPart.xRenderComponent.fVirtualHeight += this.xGroundEffect.xRenderComponent.fVirtualHeight;
                         ((effPart.xRenderComponent) as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fRand * 0.6f;
                    }
                }
            }
        }
    }
}
