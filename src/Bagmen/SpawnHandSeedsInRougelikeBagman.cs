/*
 * Drops ice-spike spells, here called hand seeds, at a fixed frame interval during a room
 * challenge, aimed at a target player or at a random point in a rectangle. Update runs only on
 * non-clients and outside cutscenes. It stops once the target has finished a no-damage challenge
 * MK2, or, for other room bags, once the room is opened, failed or awarded. Each spawn reserves an
 * ID from the shared spell ID pool and calls SpawnHandSeed. SpawnHandSeed builds and configures
 * the spell, then sends instruction 0. OnInstruction replays that instruction only on the machine
 * whose local player is the target.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using CAS = SoG.CAS;

namespace Bagmen
{
    public class SpawnHandSeedsInRougelikeBagman : Bagman
    {
        public PlayerView xTarget;
        public int iCounter = 0;
        public int iSpawnEvery;
        
        public OpenGatesAtRoomClear xRoomBag;
        RogueLikeNoDamageChallengeMK2 xBagAsDMK2;

        /// <summary>
        /// Bit mask of collider layers, written to the spell and its first collider.
        /// </summary>
        public int ibitColliderLayer; //MUST BE bit representation

        public Vector2 v2HandSeedSpawnPos;

        public Rectangle recSpawnWithin;

        public Random rand;
        /// <summary>
        /// A negative iRandSeed draws a seed below 100000 from CAS.RandomInLogic; a seed of zero or
        /// more is used as given.
        /// </summary>
        public SpawnHandSeedsInRougelikeBagman(OpenGatesAtRoomClear xRoomBag, Rectangle recSpawnWithin, int iRandSeed = -1, int iSpawnEvery = 120, int ibitColliderLayer=1)
        {
            this.ibitColliderLayer = ibitColliderLayer;
            this.xRoomBag = xRoomBag;
            this.recSpawnWithin = recSpawnWithin;
            this.iSpawnEvery = iSpawnEvery;

            // Null unless the room bag is the MK2 challenge, which selects the per-player stop
            // check in Update.
            xBagAsDMK2 = xRoomBag as RogueLikeNoDamageChallengeMK2;

            if (iRandSeed < 0)
            {
                rand = new Random(CAS.RandomInLogic.Next(100000));
            }
            else
            {
                rand = new Random(iRandSeed);
            }
        }
        public override void OnAdd()
        {
        }
        public override void Update()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                return;
            }

            if (xBagAsDMK2 != null)
            {
                if (xBagAsDMK2.lxPlayersDone.Contains(xTarget))
                {
                    return;
                }
            }
            else
            {
                if (xRoomBag.bOpened || xRoomBag.bFailed || xRoomBag.bThingsAwarded)
                {
                    return;
                }
            }

            iCounter++;

            if (iCounter % iSpawnEvery == 0)
            {
                if (xTarget == null)
                {
                    // The ID is read before the pool is incremented, so this spell keeps its own
                    // ID and the same value is sent to the other machines.
                    ushort iCurrentID = ISpellInstance.iIDPool;
                    ISpellInstance.iIDPool++;
                    SpawnHandSeed(iCurrentID, 60, v2HandSeedSpawnPos, Utility.RandomizePositionInsideRectangle(recSpawnWithin, rand));
                }
                else
                {

                    ushort iCurrentID = ISpellInstance.iIDPool;
                    ISpellInstance.iIDPool++;
                    SpawnHandSeed(iCurrentID, 60, v2HandSeedSpawnPos, xTarget.xEntity.xTransform.v2Pos);
                }
            }
        }
        public void SpawnHandSeed(ushort iID, int iTimeInAir, Vector2 v2SpawnPos, Vector2 v2TargetPos)
        {
            // The spell instance is placed at the target position; the spawn position is passed as
            // its extra coordinates and as its Setup point.
            Vector2 spawnPos = (v2TargetPos);
            Vector2 actualDmgPos = v2SpawnPos;
            float rot = 0;
            int iDelay = 0;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // A client receives the instruction late, so its spell's delay is shortened by
                // that many frames.
                iDelay = CAS.ClientDelayInFrames;
            }

            _EnemySpells_WinterElderIceSpike xNC = (_EnemySpells_WinterElderIceSpike)Program.game._EntityMaster_AddSpellInstance(iID, SpellCodex.SpellTypes._AE_Winter_ElderIceBlast, this, spawnPos, false, iTimeInAir, actualDmgPos.X, actualDmgPos.Y, rot);
            xNC.iDelay = iTimeInAir - iDelay;

            // Damage rises by 20 per difficulty step: difficulty 2 gives 60 + 40 = 100.
            xNC.xAttackPhasePlayer.xStats.iBaseDamage = 60 + CAS.DifficultySetting * 20;
            xNC.xAttackPhasePlayer.xStats.fKnockBack = 30;

            // Only the targeted local player sees the spell; on every other machine it is
            // invisible.
            if (xTarget != CAS.LocalPlayer)
            {
                xNC.bInvisible = true;
            }

            xNC.Setup(actualDmgPos, 0);

            xNC.ibitColliderLayer = ibitColliderLayer;
            // The spell's first collider must exist, and it takes the same layer mask as the
            // spell.
            xNC.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = ibitColliderLayer;
            xNC.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xNC.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);

            // The parameters arrive in OnInstruction as afParams[0] for the ID, [1] and [2] for
            // the target position, and [3] for the time in air.
            SendNetworkInstruction(0, iID, v2TargetPos.X, v2TargetPos.Y, iTimeInAir);
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // A machine whose local player is not the target ignores the instruction, so its spell
            // is never rebuilt there.
            if (xTarget != CAS.LocalPlayer)
            {
                return;
            }

            if (byInstructionID == 0)
            {
                SpawnHandSeed((ushort)afParams[0], (int)afParams[3], v2HandSeedSpawnPos, new Vector2(afParams[1], afParams[2]));
            }

        }
    }
}
