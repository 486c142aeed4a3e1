/*
 * Runs a roguelike room hazard in which spinning fans sweep horizontally across the room until its
 * gates open. The constructor places a decorative cursed priestess at the room center. Update
 * plays her throw sound on frame 1 and fades her out from frame 40. On every 120th frame outside
 * the client role, Update picks a random row on the entry edge given by the travel direction and
 * calls SpawnFan, which builds the fan's waypoint path through CreateSideFan. On the server,
 * SpawnFan sends instruction 0, and OnInstruction on peers rebuilds the same fan with the same
 * position and spell ID.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using SoG;

namespace Bagmen
{
    public class PriestessFansInRoguelikeBagman : Bagman
    {
        public SoundSystem.CueWrapper cueSilentAmbientFanLoop;

        public bool bActive;
        public OpenGatesAtRoomClear xRoomBag;
        public int iCounter;
        /// <summary>
        /// Only the sign of X is read, in Update and SpawnFan, to choose the edges the fans enter
        /// from and travel to.
        /// </summary>
        public Vector2 v2Dir;
        /// <summary>
        /// Seeded in the constructor; it picks the Y row of each fan that Update spawns.
        /// </summary>
        public System.Random rand;

        public SortedAnimated xCursedPriestess;

        public PriestessFansInRoguelikeBagman(OpenGatesAtRoomClear xRoomBag, Vector2 v2FanTravelDir, int iRandSeed)
            : base()
        {
            this.xRoomBag = xRoomBag;
            this.v2Dir = v2FanTravelDir;
            this.rand = new Random(iRandSeed);
            bActive = true;
            RogueLikeMode.Room room = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

            xCursedPriestess = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(Utility.PointToVector2(room.recBounds.Center), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Arcade_FakeCursedPriestess, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        }

        public void SpawnFan(Vector2 v2Pos, ushort iSpellID)
        {
            // With a positive direction, a fan starting at X -30 stops at X 40, then crosses to X
            // 670. With a negative direction, it goes from 670 to 600 to -30. It stays on its
            // spawn Y the whole way.
            Vector2 v2TravelOtherPart = new Vector2(670, v2Pos.Y);
            Vector2 v2TravelSidePart = new Vector2(40, v2Pos.Y);
            if (v2Dir.X < 0)
            {
                v2TravelOtherPart.X = -30;
                v2TravelSidePart.X = 600;
            }

            // Points and timings pair up by index, so both lists must stay the same length. A
            // repeated point keeps the fan in place for that entry's timing, e.g. 40 frames at the
            // side point before the 300-frame crossing.
            CreateSideFan(iSpellID, v2Pos,
                new List<Vector2>() { v2Pos, v2TravelSidePart, v2TravelSidePart, v2TravelOtherPart, v2TravelOtherPart },
                new List<int>() { 25, 15, 40, 300, 30 });

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Order (X, Y, ID) must match what OnInstruction reads back.
                float[] afParam = new float[] { v2Pos.X, v2Pos.Y, iSpellID };
                SendNetworkInstruction(0, afParam);
            }
        }

        public _EnemySpells_SideFans CreateSideFan(ushort iSpellID, Vector2 v2FirstPos, List<Vector2> lv2Pos, List<int> liTimings)
        {
            _EnemySpells_SideFans xFan = (_EnemySpells_SideFans)Program.GetTheGame()._EntityMaster_AddSpellInstance(
                iSpellID, SpellCodex.SpellTypes._EnemySkill_SidePassingFans, this, v2FirstPos, false);
            xFan.xSpellOwner = this; //do not use OnDeath for us
            xFan.lv2TargetPos = lv2Pos;
            xFan.liTimeInEachTravel = liTimings;
            // This sets the first collider's layer mask to the value 1 alone, and the two lines
            // below add Players and Neutrals to the attack's layers.
            xFan.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xFan.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xFan.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xFan.xAttackPhasePlayer.xStats.fKnockBack = 10;
            // Damage grows with difficulty: setting 2 gives 40 + 15 × 2 = 70.
            xFan.xAttackPhasePlayer.xStats.iBaseDamage = 40 + 15 * CAS.DifficultySetting;
            xFan.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xFan.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xFan.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            xFan.xRenderComponent.fVirtualHeight += 600f;
            xFan.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying); //switch to spinning right away
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // Clients see the spawn late, so the fan is told to cover 85% of the client frame
                // delay, e.g. a 10-frame delay gives 8 after truncation.
                xFan.iDelayToCover = (int)(CAS.ClientDelayInFrames * 0.85f);
            }
            return xFan;
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)//on spawn
            {
                SpawnFan(new Vector2(afParams[0],afParams[1]), (ushort)afParams[2]);
            }
        }

        public override void Update()
        {
            iCounter++;

            // The counter only grows, so this check and the fade at frame 40 fire once each.
            if (iCounter == 1)
            {
                Program.game.xSoundSystem.PlayCue("Priestess_DoubleThrow", xCursedPriestess.xTransform.v2Pos);
            }

            if (iCounter == 40)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xCursedPriestess.xRenderComponent, 30, 1f, 0f), true);
            }

            if (bActive)
            {
                int iRate = 120;
                if (iCounter % iRate == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Row Y lies from 122 to 305, since Next(184) returns 0 to 183. X starts at
                    // the right edge, 670, unless the travel direction is positive.
                    Vector2 v2Pos = new Vector2(670, 122 + rand.Next(184));
                    if (v2Dir.X > 0)
                    {
                        v2Pos.X = -30;
                    }
                    SpawnFan(v2Pos, ISpellInstance.iIDPool++);
                }

                // The ambient loop starts on the first active frame and is not restarted while the
                // cue reference is held.
                if (cueSilentAmbientFanLoop == null)
                {
                    cueSilentAmbientFanLoop = Program.game.xSoundSystem.PlayTrackableInterfaceCue("Priestess_SpinningFanAmbient");
                }

                // Opening the gates stops the loop and further spawning; fans already spawned are
                // not touched here.
                if (xRoomBag.bOpened)
                {
                    if (cueSilentAmbientFanLoop != null)
                    {
                        cueSilentAmbientFanLoop.Stop();
                    }

                    bActive = false;
                }
            }
        }
    }
}
