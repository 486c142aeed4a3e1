/*
 * A networked hazard that, after a 60-update warmup, bursts when a living player or an extra
 * registered transform comes within range, spawning three gas clouds around itself. The host does
 * the detection in Update: it marks itself destroyed, plays the explosion through CreateEffect,
 * spawns and tunes the clouds, hands them to any season-change bagman and sends a network
 * instruction. Clients skip detection and replay the explosion from OnNetworkInstruction, while
 * Setup ties client copies to the bagman. The static AdditionalTriggers list is shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class BlindingMushroom : DynamicEnvironment
    {
        /// <summary>
        /// Passed to every spawned cloud, both in its spawn parameters and as its iDestroyAt.
        /// </summary>
        public int iCloudDuration = 600;

        /// <summary>
        /// Counts updates since creation; detection waits until it reaches 60.
        /// </summary>
        int iCounter;
        /// <summary>
        /// Copied into each spawned cloud's iEffectStartAt.
        /// </summary>
        public int iBlindEffectDelay;

        /// <summary>
        /// Shared by all mushrooms: these positions trigger like living players but with twice the
        /// radius. Nothing here removes entries, so whoever adds them must also clear them.
        /// </summary>
        public static List<TransformComponent> AdditionalTriggers = new List<TransformComponent>();

        public override void Update()
        {
            Game1 game = Program.GetTheGame();

            if (bToBeDestroyed)
                return;

            iCounter++;

            // The first update makes the counter 1, so checks begin on the 60th update; the
            // counter keeps growing afterwards.
            if (iCounter < 60)
                return;

            // Clients don't detect anything; they learn of the burst through OnNetworkInstruction.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // Dead players are left out, so they cannot set off the mushroom.
            List<Vector2> allyTransforms = new List<Vector2>();
            foreach (PlayerView player in Program.game.dixPlayers.Values)
            {
                if (!player.xViewStats.bIsDead)
                {
                    allyTransforms.Add(player.xEntity.xTransform.v2Pos);
                }
            }

            List<Vector2> additionalAllyTransforms = new List<Vector2>();
            foreach (TransformComponent trans in BlindingMushroom.AdditionalTriggers)
            {
                additionalAllyTransforms.Add(trans.v2Pos);
                allyTransforms.Add(trans.v2Pos);
            }

            // Check which ally is nearby. Detection radius: 7 px, or 14 px for additional triggers.
            foreach (Vector2 allyV2Pos in allyTransforms)
            {
                int iFlexiRadius = 7;
                // Matched by position value, so a player standing exactly on a trigger's position
                // also gets the larger radius.
                if (additionalAllyTransforms.Contains(allyV2Pos))
                {
                    iFlexiRadius = 14;
                }

                if (Vector2.Distance(allyV2Pos, xTransform.v2Pos) < iFlexiRadius)
                {
                    // Found someone nearby. Tell it's done for; spawn the effect and destroy yourself

                    bToBeDestroyed = true;

                    // Find the season change bagman, if any
                    Bagmen.SeasonChangeBagman theBagman = null;
                    // If several season-change bagmen exist, the last one enumerated is used.
                    foreach (Bagmen.Bagman bagman in Program.game.xEntityMaster.dbyxBagmen.Values)
                    {
                        if (bagman is Bagmen.SeasonChangeBagman)
                        {
                            theBagman = (bagman as Bagmen.SeasonChangeBagman);
                        }
                    }

                    CreateEffect();

                    // Next, spawn gas clouds in random directions
                    float fSpellVelocity = 1.00f * 0.3f + 0.70f * 1.00f * (float)CAS.RandomInLogic.NextDouble();
                    float fSpellAcceleration = 0.95f;
                    int iDuration = iCloudDuration;
                    for (int i = 0; i < 3; i++)
                    {
                        Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                        // The same values go into the float array and are then assigned to the
                        // matching fields below.
                        _EnemySpells_GasCloud cloud = (_EnemySpells_GasCloud)(Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.MonsOttogalm_GasCloud, this, xTransform.v2Pos, true,
                            new float[] { fSpellVelocity, fSpellAcceleration, iDuration, v2Dir.X, v2Dir.Y }));
                        cloud.fVelocity = fSpellVelocity;
                        cloud.fVelocityMultiplier = fSpellAcceleration;
                        cloud.iDestroyAt = iDuration;
                        // The second value shrinks with difficulty but never goes below 80:
                        // setting 0 gives 140 - 15 = 125, setting 2 gives 95, and setting 3 or
                        // higher gives 80.
                        cloud.afCloudParameters = new float[] {
                            40f,
                            Math.Max(80, 140 - ((CAS.DifficultySetting + 1) * 15))
                        };
                        cloud.v2Direction = v2Dir;

                        // Clouds collide on the layer the mushroom is currently using.
                        cloud.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xCollisionComponent.ibitCurrentColliderLayer;
                        cloud.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 4f;

                        cloud.iEffectStartAt = iBlindEffectDelay;

                        if (theBagman != null)
                        {
                            theBagman.AddAffectedEntity(cloud);
                        }
                    }

                    // Sent with no values; the receiving OnNetworkInstruction ignores its
                    // arguments.
                    SendNetworkInstruction();

                    // End loop, end environment calcs
                    return;
                }
            }

            // End cycle
        }

        /// <summary>
        /// Plays the explosion animation and sound at the mushroom's position and matches its
        /// virtual height; both the host path and the client path use it.
        /// </summary>
        private void CreateEffect()
        {
            IEffect effect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_AutumnMushroom_Explosion, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.game.xSoundSystem.PlayCue("Hydra_MushroomExplode", xTransform.v2Pos);
            effect.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
        }

        public override void Setup()
        {
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // Add this ghost thing to the autumneffects bagman. This ensures this ghost is destroyed appropriately when the bagman is destroyed.
                Bagmen.SeasonChangeBagman theBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
                if (theBagman != null)
                {
                    theBagman.AddAffectedEntity(this);
                }
            }
        }

        /// <summary>
        /// Required for network resolution of certain instructions.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Shows the burst and marks the mushroom for removal; no clouds are spawned on this
            // path.
            CreateEffect();

            bToBeDestroyed = true;
        }
    }

}
