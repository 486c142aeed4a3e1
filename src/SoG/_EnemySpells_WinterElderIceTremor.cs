/*
 * Moves an unseen emitter along v2Dir that leaves a trail of ice spikes, or telegraph effects
 * only, jittered sideways from its path. Network sync is disabled and ClientUpdate runs the same
 * Update, so each side creates its own spikes. Given the same iRandSeed and settings, both sides
 * draw the same offsets. The tremor ends on touching static collision, on any attack hit, or after
 * 120 ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _EnemySpells_WinterElderIceTremor : ISpellInstance
    {
        public int iCounter;
        public float fSpeed = 3;
        public Vector2 v2Dir;
        public int iSpikeBaseDamage;
        public float fSpawnOffsetMax = 5;
        public float fSpawnOffset;
        public int iRandSeed;
        public ushort iDynamicIDPool;
        public int iSpikesLiveFor = 300;
        public bool bTelegraphOnly;
        public List<Rectangle> lrecCannotSpawnIn = new List<Rectangle>();
        /// <summary>
        /// Created on the first Update rather than here, so iRandSeed can be assigned after
        /// construction.
        /// </summary>
        public Random rand;

        public _EnemySpells_WinterElderIceTremor()
        {
            DisableNetwork();
        }

        #region Overrides
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {

        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            // Seeding from iRandSeed lets every machine with the same seed draw the same sequence
            // of offsets.
            if (rand == null)
            {
                rand = new Random(iRandSeed);
            }
            if (bToBeDestroyed)
            {
                return;
            }
            iCounter++;
            // The spawn interval is 16 divided by the speed, cut to an int. At fSpeed 3 that is 5,
            // so a spike appears every 5 ticks, about every 15 pixels.
            if (iCounter % (int)(16f / fSpeed) == 0)
            {
                Vector2 v2Spawn = xTransform.v2Pos;
                // Random walk: each step adds a value in [-5, 5) to the offset, then clamps it to
                // plus or minus fSpawnOffsetMax.
                fSpawnOffset += (-0.5f + (float)rand.NextDouble()) * 10f;
                if (fSpawnOffset < -fSpawnOffsetMax)
                {
                    fSpawnOffset = -fSpawnOffsetMax;
                }
                else if (fSpawnOffset > fSpawnOffsetMax)
                {
                    fSpawnOffset = fSpawnOffsetMax;
                }
                // Rotating the path direction by a quarter turn gives the sideways axis for the
                // offset.
                Vector2 v2NormalToPath = Utility.RotateDirectionVector(v2Dir, (float)(Math.PI / 2));
                v2Spawn += v2NormalToPath * fSpawnOffset;
                if (!bTelegraphOnly)
                {
                    bool bCheck = false;
                    // A spawn point inside any listed rectangle, rounded to a Point, creates no
                    // spike.
                    for (int i = 0; i < lrecCannotSpawnIn.Count; i++)
                    {
                        if (lrecCannotSpawnIn[i].Contains(Utility.Vector2ToPoint(v2Spawn)))
                        {
                            bCheck = true;
                        }
                    }
                    if (!bCheck)
                    {
                        // Client creation is switched off only around this call and switched back
                        // on. Each spike takes the next ID from iDynamicIDPool and gets the
                        // lifetime and damage set here.
                        DynamicEnvironmentCodex.bClientCreationEnabled = false;
                        DamagingCrateArchetype dca =
                            Program.game._EntityMaster_AddDynamicEnvironment(iDynamicIDPool++, (DynamicEnvironmentCodex.ObjectTypes)48, v2Spawn) as DamagingCrateArchetype;
                        dca.iDestroyAt = iSpikesLiveFor;
                        dca.xAttackPhase.xStats.iBaseDamage = iSpikeBaseDamage;
                        dca.DisableNetwork();
                        dca.bRunRegularUpdateOnClient = true;
                        DynamicEnvironmentCodex.bClientCreationEnabled = true;
                    }
                }
                else
                {
                    Program.game._EffectMaster_AddEffect
                        (new SortedAnimated(v2Spawn, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceTremorTelegraph, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
            }
            xTransform.v2Pos += v2Dir * fSpeed;
            xTransform.v2ServerPos = xTransform.v2Pos;

            // Touching static collision ends the tremor.
            if (Program.game._CollisionMaster_CheckVsStatic(xTransform.v2Pos, 2f, Utility.CreateIntMask(30)))
            {
                bToBeDestroyed = true;
            }

            // Hard cap of 120 ticks, about 360 pixels at fSpeed 3.
            if (iCounter == 120)
            {
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;
            xTransform.DoPush(1.0f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
                bDidHitMonster = true;

            // Any hit ends the tremor. bDidHitMonster is set only when the hit has stats.
            bToBeDestroyed = true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        #endregion
    }
}
