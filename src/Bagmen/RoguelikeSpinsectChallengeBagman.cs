/*
 * Drives a crystal challenge whose stage is the crystal's hit count divided by a divisor that
 * grows with difficulty and player count. Each Update first advances and prunes the falling huge
 * rocks, then lets the host raise the stage and tell clients through instruction 11, then runs a
 * short falling-rock burst whenever the crystal reports a hit. Stages 1 and 2 each drop a blocking
 * rock at a fixed spot ten ticks in. Stage 3 ends the fight by damaging every tracked insect and
 * destroying the crystal, and on the host it calls Victory on the timed challenge. Clients mirror
 * rock spawns and stage changes through instructions 10 and 11.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public class RoguelikeSpinsectChallengeBagman : Bagman
    {
        public int iPlayers = 1;

        public SoG.SpinsectChallengeCrystal xCrystal;

        public List<FallingHugeRock> lxFallingRocks = new List<FallingHugeRock>();
        public List<SoG.Enemy> lxSpinsects = new List<SoG.Enemy>();

        public List<SoG.SortedAnimated> lxGateRocks = new List<SoG.SortedAnimated>();

        public int iState;
        public int iCounter;
        public int iBombState;
        public int iBombCounter;
        public int iShroomState;
        public int iShroomCounter;

        public bool bActive;

        public override void OnAdd()
        {
            // The player count is read once when the bagman is added, so the stage divisor in
            // Update stays fixed for the whole fight.
            iPlayers = SoG.CAS.NumberOfPlayers;
        }

        public void SpawnInsect()
        {
            // The rectangle's arguments are x, y, width and height, so insects appear between x
            // 132 and 504 and between y 181 and 298.
            Vector2 v2Pos = SoG.Utility.RandomizePositionInsideRectangle(new Rectangle(132, 181, 372, 117), SoG.CAS.RandomInLogic);
            SpawnInsect(v2Pos);
        }

        public void SpawnInsect(Vector2 v2Pos)
        {
            // Each beetle is linked to the shared crystal, given a very large HP pool and an
            // attack of 10, and recorded in lxSpinsects so that stage 3 can damage it.
            SoG.Enemy enRockInsect = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed, v2Pos, 1, 0f, false, SoG.Enemy.SpawnEffectType.None, new float[0]);
            (enRockInsect.xBehaviour as Behaviours.RedCrystalBeetleAI).xCrystal = xCrystal;
            enRockInsect.xBaseStats.iBaseMaxHP = 1000000;
            enRockInsect.xBaseStats.iHP = 1000000;
            enRockInsect.xRenderComponent.SwitchAnimation(100);
            enRockInsect.xBaseStats.iBaseATK = 10;
            lxSpinsects.Add(enRockInsect);
        }

        public void Activate()
        {
            if (bActive == true)
            {
                return;
            }
            bActive = true;
        }

        public void SpawnObstructiveRock(Vector2 v2Pos)
        {
            SoG.Program.game.xSoundSystem.PlayCue("FallingBlockingBoulder", v2Pos);
            SoG.StaticEnvironment enRock = new SoG.StaticEnvironment();
            enRock.xTransform = new SoG.TransformComponent(v2Pos);
            enRock.xRenderComponent = new SoG.StaticRenderComponent(SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Forest/Treestump"));
            enRock.xRenderComponent.v2Offset = new Vector2(27, 17);
            enRock.xRenderComponent.xTransform = enRock.xTransform;
            SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(enRock.xRenderComponent);
            // The rock blocks movement through a radius-16 static collider offset 4 units upward.
            // It is not stored in any list here, so nothing in this class removes it later.
            enRock.xCollisionComponent.xMovementCollider = new SoG.SphereCollider(16, new Vector2(0, -4), enRock.xTransform, 0, null);
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(enRock.xCollisionComponent.xMovementCollider);
            enRock.xCollisionComponent.ChangeColliderLayer(SoG.Utility.CreateIntMask(1, 31));
        }

        public void SpawnFallingRock()
        {
            Vector2 v2Pos = SoG.Utility.RandomizePositionInsideRectangle(new Rectangle(100, 114, 444, 198), SoG.CAS.RandomInLogic);
            SpawnFallingRock(v2Pos);
        }

        public void SpawnFallingRock(Vector2 v2Pos)
        {
            SoG.FallingRock enRock = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.InvariantHugeRock1, v2Pos) as SoG.FallingRock;
            // Only a server broadcasts the position, so clients place the same rock through
            // instruction 10 instead of rolling their own random point.
            enRock.SetInfo(100, 25, 7);

            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(10, v2Pos.X, v2Pos.Y);
            }
        }

        public override void Update()
        {
            // The divisor uses integer division, so difficulties 0 and 1 add nothing and 2 adds
            // one. For example, with one player on difficulty 0 the divisor is 2, so hits 2, 4 and
            // 6 give stages 1, 2 and 3.
            int iNewState = xCrystal.iTotalHits / (1 + SoG.CAS.DifficultySetting / 2 + iPlayers);

            for (int i = 0; i < lxFallingRocks.Count; i++)
            {
                lxFallingRocks[i].Update();
                if (lxFallingRocks[i].bToBeDestroyed == true)
                {
                    // Decrementing i after RemoveAt makes the next pass look at the element that
                    // shifted into the freed slot, so no rock is skipped.
                    lxFallingRocks.RemoveAt(i--);
                }
            }

            // The stage only ever rises. Resetting iCounter restarts the per-stage timing checked
            // further down.
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client && iNewState > iState)
            {
                iState = iNewState;
                iCounter = 0;

                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                {
                    SendNetworkInstruction(11, iState);
                }
            }

            if (iBombState == 1)
            {
                iBombCounter++;
                // A burst lasts 110 ticks and spawns a rock on ticks 9, 18 and so on up to 108,
                // which is 12 rocks in all.
                if (iBombCounter % 9 == 0)
                {
                    SpawnFallingRock();
                }

                if (iBombCounter >= 110)
                {
                    iBombState = 0;
                }
            }

            if (iShroomState == 1)
            {
                iShroomCounter++;
                if (iShroomCounter % 110 == 0)
                {
                    Vector2 v2Pos = SoG.Utility.RandomizePositionInsideRectangle(new Rectangle(144, 372, 359, 186), SoG.CAS.RandomInLogic);
                    // The mushroom type is picked by adding 0 to 4 to the first mushroom type,
                    // using the visual random source rather than the logic one.
                    SoG.BlindingMushroom enShroom = SoG.Program.game._EntityMaster_AddDynamicEnvironment(
                        SoG.DynamicEnvironmentCodex.ObjectTypes.BlindingMushroom01 + SoG.CAS.RandomInVisual.Next(5), v2Pos, 
                        0f, 1) as SoG.BlindingMushroom;
                    enShroom.iCloudDuration = 90;
                }
            }

            // The counter goes up before the stage checks, so after a stage change it reads 1 on
            // the first check and reaches 10 nine ticks later.
            iCounter++;

            // Clearing the flag makes each crystal hit start one burst. A new hit during a burst
            // restarts the count from 0.
            if (xCrystal.bWasHit == true && iState < 5)
            {
                xCrystal.bWasHit = false;
                iBombState = 1;
                iBombCounter = 0;
            }

            if (iState == 1 && iCounter == 10)
            {
                lxFallingRocks.Add(new FallingHugeRock(new Vector2(270, 194)));
            }
            if (iState == 2 && iCounter == 10)
            {
                lxFallingRocks.Add(new FallingHugeRock(new Vector2(380, 188)));
            }
            // Bursts and mushrooms are stopped before the finale, and every insect takes damage
            // through the arbitrary-damage call.
            if (iState == 3 && iCounter == 5)
            {
                iBombState = 0;
                iShroomState = 0;

                foreach (SoG.Enemy enExplode in lxSpinsects)
                {
                    SoG.Program.game._Enemy_TakeArbitraryDamage(enExplode, 1, 4, new SoG.AttackPhase(this));
                }

                xCrystal.bToBeDestroyed = true;
                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xCrystal.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_HugeBreakingRock));

                // Only the host or single player reports victory, so clients do not call Victory a
                // second time.
                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    ArbitraryTimedRoguelikeChallenge xChallenge = SoG.Program.game._EntityMaster_GetBagmanOfType<ArbitraryTimedRoguelikeChallenge>();
                    if (xChallenge != null)
                    {
                        xChallenge.Victory();
                    }
                }
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Activate();
            }
            if (byInstructionID == 1)
            {
                SpawnInsect(new Vector2(316, 186));
            }
            if (byInstructionID == 2)
            {
                // Instruction 2 pans the camera to (320, 424); instruction 3 then seals the area
                // with three rocks.
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPosition(new Vector2(320, 424), 1), true);
            }
            if (byInstructionID == 3)
            {
                SoG.SortedAnimated enAnim = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(322, 430), SoG.SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingRock_Ground));
                enAnim.xRenderComponent.AsAnimated().SwitchAnimation(1);
                // Each rock gets a 35 by 15 static box on a fixed layer mask and a very large
                // weight, so it blocks movement like the rocks dropped by FallingHugeRock.
                SoG.BoxCollider xBox = new SoG.BoxCollider(35, 15, 0, Vector2.Zero, enAnim.xTransform, 10000f, enAnim);
                xBox.ibitLayers = SoG.Utility.CreateIntMask(1, 31);
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(xBox);

                enAnim = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(217, 465), SoG.SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingRock_Ground));
                enAnim.xRenderComponent.AsAnimated().SwitchAnimation(1);
                xBox = new SoG.BoxCollider(35, 15, 0, Vector2.Zero, enAnim.xTransform, 10000f, enAnim);
                xBox.ibitLayers = SoG.Utility.CreateIntMask(1, 31);
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(xBox);

                enAnim = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(421, 465), SoG.SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingRock_Ground));
                enAnim.xRenderComponent.AsAnimated().SwitchAnimation(1);
                xBox = new SoG.BoxCollider(35, 15, 0, Vector2.Zero, enAnim.xTransform, 10000f, enAnim);
                xBox.ibitLayers = SoG.Utility.CreateIntMask(1, 31);
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(xBox);

                enAnim = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xCrystal.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_HugeBreakingRock));
                // Setting the passed ticks to 10000 starts this breaking-rock effect far into its
                // animation instead of at its first frame.
                enAnim.xRenderComponent.AsAnimated().fPassedTicks = 10000f;
            }
            if (byInstructionID == 10)
            {
                SpawnFallingRock(new Vector2(afParams[0], afParams[1]));
            }
            if (byInstructionID == 11)
            {
                // The client takes the host's stage and then calls Update up to 10 times, but no
                // more than its frame delay, to catch up. For example, a 4-frame delay runs Update
                // 4 times, leaving iCounter at 4.
                iState = (int)afParams[0];
                iCounter = 0;


                int iStep = 10;
                if (SoG.CAS.ClientDelayInFrames <= iStep)
                {
                    iStep = SoG.CAS.ClientDelayInFrames;
                }
                for (int i = 0; i < iStep; i++)
                {
                    Update();
                }
            }
        }

        /// <summary>
        /// A rock that falls from 240 units above its landing point and then turns into a solid
        /// blocking rock. Its owner must call Update every tick and drop it once bToBeDestroyed is
        /// set.
        /// </summary>
        public class FallingHugeRock
        {
            public Vector2 v2FallPosition;

            public SoG.SortedAnimated xFallingEffect;
            public SoG.SortedAnimated xGroundEffect;

            public int iCounter;

            public bool bToBeDestroyed;

            public FallingHugeRock(Vector2 v2FallPosition)
            {
                this.v2FallPosition = v2FallPosition;
                xFallingEffect = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2FallPosition, SoG.SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingRock_Falling));
                // The falling sprite starts 240 units above the ground effect and fully
                // transparent.
                xFallingEffect.xRenderComponent.v2OffsetRenderPos.Y = -240;
                xFallingEffect.xRenderComponent.fAlpha = 0;
                xGroundEffect = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2FallPosition, SoG.SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_BlockingRock_Ground));
                SoG.Program.game.xSoundSystem.PlayCue("FallingBlockingBoulder", v2FallPosition);
            }

            public void Update()
            {
                iCounter++;
                // The alpha reaches full opacity on tick 8 and is clamped there.
                float fAlpha = iCounter / 8f;
                if (fAlpha > 1)
                {
                    fAlpha = 1f;
                }
                xFallingEffect.xRenderComponent.fAlpha = fAlpha;
                // The rock falls 120/17, about 7.06 units, per tick. From -240 the offset is about
                // -7.06 after 33 ticks and about 0 after 34, so the rock lands on tick 34.
                float fAdd = 120 / 17f;

                xFallingEffect.xRenderComponent.v2OffsetRenderPos.Y += fAdd;

                if (iCounter % 3 == 0)
                {
                    SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(xFallingEffect.xTransform.v2Pos, xFallingEffect.xRenderComponent, 0.025f, 0.75f, 0f));
                }

                // The -1 threshold allows for float rounding in the repeated additions, and the
                // offset is then snapped to exactly 0.
                if (xFallingEffect.xRenderComponent.v2OffsetRenderPos.Y >= -1)
                {
                    xFallingEffect.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    xFallingEffect.bToBeDestroyed = true;
                    bToBeDestroyed = true;

                    // On landing the ground effect's animation jumps to tick 36, and a 35 by 15
                    // static box is added, which makes the spot block movement.
                    xGroundEffect.xRenderComponent.AsAnimated().fPassedTicks = 36;

                    SoG.BoxCollider xBox = new SoG.BoxCollider(35, 15, 0, Vector2.Zero, xGroundEffect.xTransform, 10000f, xGroundEffect);
                    xBox.ibitLayers = SoG.Utility.CreateIntMask(1, 31);
                    SoG.Program.game.xCollisionMaster.RegisterStaticCollider(xBox);

                    SoG.Program.game.xCamera.SetShake(40);

                    int iAmount = 36;
                    for (int i = 0; i < iAmount; i++)
                    {
                        SoG.SortedAnimated.SortedAnimatedEffects eEffect = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SpawnParticleA;
                        if (SoG.CAS.RandomInVisual.Next(2) == 0)
                        {
                            eEffect = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SpawnParticleB;
                        }
                        // The 36 particles start on a ring of radius 12 around the ground effect,
                        // 1 unit up. Each moves outward from the center with vertical speed scaled
                        // by 0.7 and a random speed factor between 1 and 4.
                        Vector2 v2Pos = xGroundEffect.xTransform.v2Pos + SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * 12 + new Vector2(0, -1);
                        float fVariant = (float)SoG.CAS.RandomInVisual.NextDouble();
                        SoG.SortedAnimated enParticle = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2Pos, eEffect, 
                            SoG.Utility.Normalize(v2Pos - xGroundEffect.xTransform.v2Pos) * new Vector2(1,0.7f) * (1 + (float)SoG.Program.GetTheGame().randomInVisual.NextDouble() * 3f), 35 + (int)(25f * fVariant), 25,
                            0.9f));
                        // The particles inherit the ground effect's height, and their animation
                        // speed varies between 0.7 and 1.3 from the same random fVariant used for
                        // the other varying argument.
                        enParticle.xRenderComponent.fVirtualHeight += xGroundEffect.xRenderComponent.fVirtualHeight;
                        (enParticle.xRenderComponent as SoG.AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fVariant * 0.6f;
                    }
                }
            }
        }
    }
}
