/*
 * Runs the desert scene in which a group of giant cacti gets frozen. Unless the frozen flag is
 * already set, OnAdd clears this zone's season entry, registers a blocking collider and spawns
 * eight freezable cacti. Instruction 0 turns off the cacti's combat colliders and scatters
 * fourteen particles from this object. Update then works through two states. In state 1 it pulls
 * the particles into one point, bursts them and asks the bagman in slot 0 to switch to winter. In
 * state 2 it makes the cacti breakable, switches their animations one by one and finally
 * deactivates the blocking collider.
 */
using System;using System.Collections.Generic;using System.Linq;using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Microsoft.Xna.Framework.Input;

namespace Bagmen
{
    public class DesertRightBagman : Bagman
    {
        /// <summary>
        /// Registered only when OnAdd gets past the flag check, and deactivated 72 frames into
        /// state 2.
        /// </summary>
        public Collider colBridgeAntiCollider = new BoxCollider(421 + 1, 483, 71, 82);

        /// <summary>
        /// 0 waits for instruction 0, 1 runs the particle flight, 2 changes the cacti; iCounter
        /// counts frames within the current state and restarts at 0 on entering state 2.
        /// </summary>
        int iState = 0;

        int iCounter = 0;

        float fEffectRotationOffset = 0;

        /// <summary>
        /// Must be assigned before CreateEffect runs, because its position becomes the particles'
        /// starting center and UpdateEffect measures progress from it.
        /// </summary>
        public DynamicEnvironment xSeasonChangeOrb;

        /// <summary>
        /// Index order follows the AddCactus calls, and that order sets the stagger of the state 2
        /// animation switches.
        /// </summary>
        public List<GiantCactus> lxCactus = new List<GiantCactus>();

        public override void OnAdd()
        {
            // With the flag set nothing is registered or spawned, so lxCactus stays empty and the
            // state 2 loops do nothing.
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_Desert_CactusFrozen))
            {
                return;
            }

            colBridgeAntiCollider.ibitLayers = 2;

			Program.game.xGameSessionData.dSeasons.Remove(Level.ZoneEnum.Desert_Right);

			RenderMaster.enPlayfieldPassOne = RenderMaster.PlayfieldRenderPass.Standard;

            Program.game.xCollisionMaster.RegisterStaticCollider(colBridgeAntiCollider);

            AddCactus(new Vector2(474, 541), DynamicEnvironmentCodex.ObjectTypes.GiantCactus_BigArmsRed);
            AddCactus(new Vector2(491, 529), DynamicEnvironmentCodex.ObjectTypes.GiantCactus_SmallOrange);
            AddCactus(new Vector2(440, 541), DynamicEnvironmentCodex.ObjectTypes.GiantCactus_BigOrange);
            AddCactus(new Vector2(483, 506), DynamicEnvironmentCodex.ObjectTypes.GiantCactus_BigYellow);
            AddCactus(new Vector2(450, 527), DynamicEnvironmentCodex.ObjectTypes.GiantCactus_SmallYellow);
            AddCactus(new Vector2(459, 506), DynamicEnvironmentCodex.ObjectTypes.GiantCactus_SmallRed);
            AddCactus(new Vector2(429, 530), DynamicEnvironmentCodex.ObjectTypes.GiantCactus_BigRed);
            AddCactus(new Vector2(434, 509), DynamicEnvironmentCodex.ObjectTypes.GiantCactus_BigArmsOrange);
        }

        void AddCactus(Vector2 v2Pos, DynamicEnvironmentCodex.ObjectTypes enType)
        {
            // The cast requires every type passed here to produce a GiantCactus; any other entity
            // would throw InvalidCastException.
            GiantCactus cactus = (GiantCactus)Program.game._EntityMaster_AddDynamicEnvironment(enType, v2Pos, 45, 2);
            cactus.MakeFreezable();
            lxCactus.Add(cactus);
        }

        public override void Update()
        {
            if (iState == 1)
            {
                iCounter++;

                // The counter is incremented before this test, so the check runs on the first
                // frame of state 1 only.
                if (iCounter == 1)
                {
                    Rectangle rtGlobalPlayerCheck = new Rectangle(351, 94, 512, 417);

                    if (rtGlobalPlayerCheck.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                    {

                    }
                }

                int iEffectDuration1 = 60;
                int iDuration2 = 10;

                // Same point as v2DestCenter in UpdateEffect, so both paths converge the particles
                // on one spot.
                Vector2 v2Goal = new Vector2(459 + 0, 519 + 2);

                if (iCounter == iEffectDuration1)
                {
                    for (int i = 0; i < lxEffectsLol.Count; i++)
                    {
                        lxEffectsLol[i].SetNewSpeedMod(new Vector2(1, 1));

                        // The remaining gap is divided by 10, so ten steps at this velocity cover
                        // it and the particles meet at v2Goal around frame 70, when the next
                        // branch removes them.
                        Vector2 v2Dir = (v2Goal - lxEffectsLol[i].xTransform.v2Pos) / iDuration2;

                        lxEffectsLol[i].SetNewDirSpeed(v2Dir);
                    }
                }
                else if (iCounter == iEffectDuration1 + iDuration2)
                {
                    // Frame 60 + 10 = 70: particles are flagged for removal, the burst effect
                    // plays at the goal, and the season change starts there.
                    for (int i = 0; i < lxEffectsLol.Count; i++)
                    {
                        lxEffectsLol[i].bToBeDestroyed = true;
                    }

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Goal, SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_EntranceIceBridge_Explode, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    ((SeasonChangeBagman)(Program.game.xEntityMaster.dbyxBagmen[0])).ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Winter, v2Goal);
                    iState = 2;
                    iCounter = 0;
                }
            }
            else if (iState == 2)
            {
                iCounter++;
                int iDuration = 12;
                if (iCounter == iDuration)
                {
                    // At frame 12 of state 2 every cactus gets its combat colliders back and
                    // becomes breakable after 5 hits.
                    for (int i = 0; i < lxCactus.Count; i++)
                    {
						lxCactus[i].xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Combat, CollisionComponent.ColliderProperty.Active);
                        lxCactus[i].bShakeOnHit = true;
                        lxCactus[i].iTimesToHitBeforeDestroy = 5;
                        lxCactus[i].sOnHitSound = "HitGlass";
                    }
                }

                for (int i = 0; i < lxCactus.Count; i++)
                {
                    // Cactus i switches at frame 12 + 6i: the first at 12, the eighth at 54.
                    if (iCounter == iDuration + i * 6)
                    {
                        lxCactus[i].xRenderComponent.SwitchAnimation(2);
                    }
                }

                // At frame 72, after the last animation switch, the blocking collider stops
                // blocking.
                if (iCounter == iDuration + 60)
                {
                    colBridgeAntiCollider.bIsActive = false;
                }
            }
        }

        /// <summary>
        /// Particles made by CreateEffect; moved by UpdateEffect and Update, then flagged for
        /// destruction once they reach the goal.
        /// </summary>
        List<_Effect_MovingAnimated> lxEffectsLol = new List<_Effect_MovingAnimated>();
        Vector2 v2EffectCenter = Vector2.Zero;
        float fEffectRadius = 10;

        /// <summary>
        /// Moves the swirl center 0.7 units toward the goal per call and places the particles on a
        /// ring around it. On arrival it removes them, starts winter and enters state 2.
        /// </summary>
        private void UpdateEffect()
        {
            Vector2 v2DestCenter = new Vector2(459 + 0, 519 + 2);

            int iCount = lxEffectsLol.Count;
            float fMaxSpeed = 0.7f;

            if (Vector2.Distance(v2DestCenter, v2EffectCenter) > fMaxSpeed)
            {
                v2EffectCenter += Utility.Normalize(v2DestCenter - v2EffectCenter) * fMaxSpeed;
            }
            else
            {
                for (int i = 0; i < iCount; i++)
                {
                    lxEffectsLol[i].bToBeDestroyed = true;
                }

                ((SeasonChangeBagman)(Program.game.xEntityMaster.dbyxBagmen[0])).ChangeSeason(
                    RenderMaster.PlayfieldRenderPass.Season_Winter, v2DestCenter);
                iState = 2;
                iCounter = 0;
                return;
            }

            // Fraction of the orb-to-goal path already covered: 0 at the orb, 1 at the goal, then
            // reshaped by Utility.Percent_RealAndragrad.
            float fFakeZ = (Vector2.Distance(xSeasonChangeOrb.xTransform.v2Pos, v2EffectCenter) / Vector2.Distance(v2DestCenter, xSeasonChangeOrb.xTransform.v2Pos));
            fFakeZ = Utility.Percent_RealAndragrad(fFakeZ);

            // Spin slows as the center nears the goal: 0.15 per call at fFakeZ 0, 0.075 at fFakeZ
            // 1.
            fEffectRotationOffset += 0.15f * (0.5f + 0.5f * ((1 - fFakeZ)));
            fEffectRadius = fFakeZ * 50;

            for (int i = 0; i < iCount; i++)
            {
                // Even spacing: with 14 particles each sits 2π/14 apart, all rotated by the shared
                // offset.
                float fRot = fEffectRotationOffset + i * MathHelper.TwoPi / iCount;
                lxEffectsLol[i].xTransform.v2Pos = v2EffectCenter + Utility.RadiansToVector2(fRot) * fEffectRadius;

                // Ghost trails are only emitted until the swirl is 95% of the way there.
                if (fFakeZ < 0.95f)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(lxEffectsLol[i].xTransform.v2Pos,
                        lxEffectsLol[i].xRenderComponent, 0.085f, 0.7f, 0));
                }
            }
        }

        public void CreateEffect()
        {
            Program.game.xSoundSystem.PlayInterfaceCue("BigCactusFrozen");

            v2EffectCenter = xSeasonChangeOrb.xTransform.v2Pos;

            Random rnd = Program.GetTheGame().randomInVisual;

            // Each particle's angle is jittered within its own 1/14 slice. For i = 3, fRot falls
            // between 3/14 and 4/14 of a full turn, so the spray covers the circle without gaps.
            int iCount = 14;
            float fAngle = MathHelper.TwoPi / iCount;

            for (int i = 0; i < iCount; i++)
            {
                float fRot = fAngle * i + (float)rnd.NextDouble() * fAngle;

                Vector2 v2Speed = Utility.RadiansToVector2(fRot);

                float fRand = (float)rnd.NextDouble();

                // Starts 4 units above this object at speed 3 to 3.5; the 500 + (int)(5 * fRand)
                // argument ranges from 500 to 504.
                _Effect_MovingAnimated effect = Program.GetTheGame()._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(xTransform.v2Pos + new Vector2(0, -4),
                    SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_EntranceIceBridge_Particle,
                    v2Speed * (3 + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.5f),


                    500 + (int)(5 * fRand), 15, 0.93f, RenderMaster.SubRenderLayer.Unregistered));

                effect.xRenderComponent.fVirtualHeight = 500;

                lxEffectsLol.Add(effect);
            }

            // Called once here so the particles are placed on the ring around the orb before the
            // first frame.
            UpdateEffect();
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Only instruction 0 is handled; combat colliders are turned off here so the cacti
            // can't be hit while frozen, and state 2 turns them back on.
            if (byInstructionID == 0)
            {
                for (int i = 0; i < lxCactus.Count; i++)
                {
                    lxCactus[i].xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Combat,
						CollisionComponent.ColliderProperty.Inactive);
                }

                iState = 1;
                CreateEffect();
            }
        }
    }
}
