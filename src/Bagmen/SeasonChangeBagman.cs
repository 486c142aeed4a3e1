/*
 * Runs a level's season changes as a wave that spreads outward from a source point. ChangeSeason
 * checks the cooldown and network readiness, sets up the transition and cooldown, and calls
 * DoImmediateChanges for water surfaces, gates and flowers. Update then grows a radius from the
 * source each tick while the cooldown runs, and brings every registered entity inside it up to the
 * new season. dxenAffectedEntities is the shared state: for each entity it holds the season it
 * last reacted to. Update also animates the shallow-water distortion every tick. On a server,
 * ChangeSeason sends instruction 0, which clients replay through OnInstruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Behaviours;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public class SeasonChangeBagman : Bagman
    {
        /// <summary>
        /// The season this controller applies. Entities registered through AddAffectedEntity are
        /// stamped with it, and Update compares each entity's stamp against it.
        /// </summary>
        public RenderMaster.PlayfieldRenderPass enCurrentSeason = RenderMaster.PlayfieldRenderPass.Season_Fall;
        /// <summary>
        /// When set, ChangeSeason works out the affected house from the source's Y coordinate and
        /// limits the wave bounds to that house instead of the whole level.
        /// </summary>
        public bool bInHousing = false;

        /// <summary>
        /// Water render components created by AddShallowWater; Update rewrites their distortion
        /// values and updates them every tick.
        /// </summary>
        public List<ShallowWaterRC> lxShallowWaters = new List<ShallowWaterRC>();
        /// <summary>
        /// Triggers whose surface type DoImmediateChanges switches between Water and Normal.
        /// </summary>
        public List<EnvironmentSurfaceTrigger> lxWaterSurfaceTriggers = new List<EnvironmentSurfaceTrigger>();
        /// <summary>
        /// Animated objects that DoImmediateChanges moves to animation 2 on entering spring.
        /// Nothing else in this class touches them.
        /// </summary>
        public List<SortedAnimated> lxFlowers = new List<SortedAnimated>();

        /// <summary>
        /// Gates to close when the keyed season begins. A gate can sit under several seasons.
        /// </summary>
        public Dictionary<RenderMaster.PlayfieldRenderPass, List<Gate>> denxCloseGatesDuring = new Dictionary<RenderMaster.PlayfieldRenderPass, List<Gate>>();
        /// <summary>
        /// Gates to open when the keyed season begins, filled by RegisterOpeningGate.
        /// </summary>
        public Dictionary<RenderMaster.PlayfieldRenderPass, List<Gate>> denxOpenGatesDuring = new Dictionary<RenderMaster.PlayfieldRenderPass, List<Gate>>();

        /// <summary>
        /// Each tracked entity mapped to the season it last reacted to. Update acts only on entries
        /// whose value differs from enCurrentSeason. Afterwards it either restamps the entry or
        /// removes it.
        /// </summary>
        public Dictionary<IEntity, RenderMaster.PlayfieldRenderPass> dxenAffectedEntities = new Dictionary<IEntity, RenderMaster.PlayfieldRenderPass>();

        /// <summary>
        /// Ticks left in the current wave. ChangeSeason sets it to the farthest bounds distance
        /// divided by 5 and refuses new changes while it is above zero. Update counts it down.
        /// </summary>
        private int iCoolDown = 0;
        /// <summary>
        /// Centre of the current wave, saved by ChangeSeason and measured against in Update.
        /// </summary>
        Vector2 v2Source = Vector2.Zero;
        /// <summary>
        /// Ticks since the last season change. ChangeSeason resets it to 0, and it sets the wave
        /// radius. The water mirroring test in Update also reads it.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Increments every tick and is never reset here, so the water offset rotation keeps
        /// cycling across season changes.
        /// </summary>
        private int iWaterCounter = 0;

        /// <summary>
        /// Scales the varying part of the water distortion grade computed in Update.
        /// </summary>
        public float fWaterDistortionMultiplier = 1f;
        /// <summary>
        /// Flat amount added to every shallow-water distortion grade.
        /// </summary>
        public float fWaterDistortionAdd = 0;

        /// <summary>
        /// Builds a shallow-water render component with a stencil texture and registers it with the
        /// render master's below-sorted layer. Adding it to lxShallowWaters is what makes Update
        /// drive its distortion.
        /// </summary>
        public void AddShallowWater(Texture2D txSurfaceTexture, Texture2D txStencilTexture, Vector2 v2Pos)
        {
            ShallowWaterRC xSurfaceRC = new ShallowWaterRC(txSurfaceTexture, v2Pos);
            xSurfaceRC.v2Offset = Vector2.Zero;
            xSurfaceRC.txStencil = txStencilTexture;
            Program.game.xRenderMaster.RegisterBelowSorted(xSurfaceRC);

            lxShallowWaters.Add(xSurfaceRC);
        }
        /// <summary>
        /// Records a gate under every listed season. The list for a season is created on first use.
        /// Registering the same gate twice for one season puts it in the list twice, so it is
        /// closed twice.
        /// </summary>
        public void RegisterClosingGate(Gate xGate, params RenderMaster.PlayfieldRenderPass[] passes)
        {
            for (int i = 0; i < passes.Length; i++)
            {
                if (!denxCloseGatesDuring.ContainsKey(passes[i]))
                    denxCloseGatesDuring[passes[i]] = new List<Gate>();

                denxCloseGatesDuring[passes[i]].Add(xGate);
            }
        }
        /// <summary>
        /// Works the same way as RegisterClosingGate, but for gates that DoImmediateChanges opens
        /// when one of the listed seasons starts.
        /// </summary>
        public void RegisterOpeningGate(Gate xGate, params RenderMaster.PlayfieldRenderPass[] passes)
        {
            for (int i = 0; i < passes.Length; i++)
            {
                if (!denxOpenGatesDuring.ContainsKey(passes[i]))
                    denxOpenGatesDuring[passes[i]] = new List<Gate>();

                denxOpenGatesDuring[passes[i]].Add(xGate);
            }
        }

        /// <summary>
        /// Adds the trigger both to this controller, so its surface type can be switched, and to
        /// the level's scene triggers. It returns the same trigger so the caller can keep working
        /// with it.
        /// </summary>
        public EnvironmentSurfaceTrigger AddWaterSurfaceTrigger(EnvironmentSurfaceTrigger x)
        {
            lxWaterSurfaceTriggers.Add(x);
            Program.game.xLevelMaster.lxSceneTriggers.Add(x);
            return x;
        }

        /// <summary>
        /// Sets every tracked water trigger to a Normal surface. DoImmediateChanges calls this on
        /// entering winter.
        /// </summary>
        public void DisableWaterSurfaces()
        {
            for (int i = 0; i < lxWaterSurfaceTriggers.Count; i++)
                lxWaterSurfaceTriggers[i].enSurfaceType = PlayerEntity.EnvironmentSurface.Normal;
        }
        /// <summary>
        /// Gives every tracked water trigger back its Water surface type. It runs for every season
        /// other than winter.
        /// </summary>
        public void EnableWaterSurfaces()
        {
            for (int i = 0; i < lxWaterSurfaceTriggers.Count; i++)
                lxWaterSurfaceTriggers[i].enSurfaceType = PlayerEntity.EnvironmentSurface.Water;
        }

        /// <summary>
        /// Stamps the entity with the current season, so it only reacts to later changes.
        /// Registering it again overwrites the stamp instead of adding a duplicate.
        /// </summary>
        public void AddAffectedEntity(IEntity xEntity)
        {
            dxenAffectedEntities[xEntity] = enCurrentSeason;
        }

        /// <summary>
        /// Runs every tick. It first animates all shallow water, then pushes the season wave
        /// outward while iCoolDown is above zero.
        /// </summary>
        public override void Update()
        {
            // Water phase counter. It advances even when there is no water to animate.
            iWaterCounter++;
            {
                float fTime;
                foreach (ShallowWaterRC xWaterRC in lxShallowWaters)
                {
                    // This value and its mirror below are overwritten by the 300-tick cycle that
                    // follows, so that cycle alone decides the grade.
                    fTime = (iWaterCounter % 60) / 60f;
                    if ((iCounter % 120) >= 60)
                        fTime = 1f - ((iWaterCounter % 60) / 60f);

                    // Phase over a 300-tick cycle. While iCounter modulo 600 is 300 or more it
                    // runs backwards, giving a rise-and-fall shape.
                    fTime = (iWaterCounter % 300) / 300f;
                    if ((iCounter % 600) >= 300)
                        fTime = 1f - ((iWaterCounter % 300) / 300f);

                    // Clamping to 0.4..0.6 keeps the grade within a narrow band. Example:
                    // iWaterCounter 150 gives 0.5, and with a multiplier of 1 and add of 0 the
                    // grade is 0.5*0.04+0.02 = 0.04. The full range is 0.036 to 0.044.
                    if (fTime < 0.4f)
                        fTime = 0.4f;
                    else if (fTime > 0.6f)
                        fTime = 0.6f;

                    xWaterRC.fDistortGrade = fTime * 0.04f * fWaterDistortionMultiplier + fWaterDistortionAdd + 0.02f;

                    // A fresh, unmirrored phase for the offset. The unit vector (0,-1) turns once
                    // every 300 ticks and is scaled to length 0.2.
                    fTime = (iWaterCounter % 300) / 300f;
                    Vector2 v2Unit = new Vector2(0, -1);
                    xWaterRC.v2DistortOffset = Utility.RotateDirectionVector(v2Unit, fTime * MathHelper.TwoPi) * 0.2f;

                    xWaterRC.Update();
                }
            }

            // iCounter is incremented before the radius is computed, so the first tick after a
            // change already has a radius of 6.25.
            iCounter++;
            if (iCoolDown > 0)
            {
                iCoolDown--;
                // The radius grows by 750/120 = 6.25 units per tick. Example: farthest edge 1000
                // away gives a cooldown of 200 ticks, so the last tick reaches 200*6.25 = 1250. In
                // general the final radius is 1.25 times the axis distance measured in
                // ChangeSeason.
                float fTime = iCounter / 120f;
                float fDist = fTime * 75f * 10f;

                // Changes are collected in these lists and applied after the loop, because
                // changing a Dictionary while enumerating it with foreach throws. Entities that
                // match no branch, or dead enemies, stay stale and are checked again on later
                // ticks.
                List<IEntity> lenAffected = new List<IEntity>();
                List<IEntity> lenKilled = new List<IEntity>();

                foreach (KeyValuePair<IEntity, RenderMaster.PlayfieldRenderPass> enPair in dxenAffectedEntities)
                {
                    // An entity reacts only once per change: when the radius reaches it and its
                    // stamp still differs from the current season. The type checks below run in
                    // order, and most matches end with continue.
                    if (enPair.Value != enCurrentSeason)
                        if (Vector2.Distance(enPair.Key.xTransform.v2Pos, v2Source) < fDist)
                        {
                            if (enPair.Key is DynamicEnvironment)
                            {
                                // The mushroom is flagged for destruction unless the new season is
                                // fall. It is dropped from tracking either way, so it never reacts
                                // again.
                                if (enPair.Key is BlindingMushroom)
                                {
                                    if (enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Fall)
                                        enPair.Key.bToBeDestroyed = true;

                                    lenKilled.Add(enPair.Key);
                                    continue;
                                }
                                else if (enPair.Key is PhaseShiftPlate)
                                {
                                    // The plate is enabled in fall and disabled in every other
                                    // season.
                                    if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                        (enPair.Key as PhaseShiftPlate).bEnabled = true;
                                    else
                                        (enPair.Key as PhaseShiftPlate).bEnabled = false;

                                    lenAffected.Add(enPair.Key);
                                    continue;
                                }
                                else if (enPair.Key is ClimbUp)
                                {
                                    // Entering summer switches to animation 1 and activates the
                                    // climb. Any other season only deactivates it, and the
                                    // animation is left as it was.
                                    if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                    {
                                        (enPair.Key as DynamicEnvironment).xRenderComponent.SwitchAnimation(1);
                                        (enPair.Key as ClimbUp).bActive = true;
                                    }
                                    else
                                        (enPair.Key as ClimbUp).bActive = false;

                                    lenAffected.Add(enPair.Key);
                                    continue;
                                }
                                else if (enPair.Key is SlipperySurface)
                                {
                                    // Slippery only in winter. The entity is still restamped for
                                    // other seasons, so it reacts again on the next change.
                                    lenAffected.Add(enPair.Key);

                                    if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                        (enPair.Key as SlipperySurface).bActivated = true;
                                    else
                                        (enPair.Key as SlipperySurface).bActivated = false;

                                    continue;
                                }
                                else if (enPair.Key is DamagingCrateArchetype)
                                {
                                    // The entity stays tracked even after Destroy. In summer only
                                    // the IceMice thorn type is destroyed. In any other season it
                                    // is destroyed if it is not already flagged.
                                    lenAffected.Add(enPair.Key);

                                    if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                    {
                                        if ((enPair.Key as DamagingCrateArchetype).enType == DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_IceMice)
                                            (enPair.Key as DamagingCrateArchetype).Destroy();
                                    }
                                    else if (!enPair.Key.bToBeDestroyed)
                                        (enPair.Key as DamagingCrateArchetype).Destroy();

                                    continue;
                                }
                                else if (enPair.Key is SeasonChangeWaterPuzzleBlock)
                                {
                                    // Summer sets animation 1 and winter sets animation 3. Spring,
                                    // fall and mixed leave the animation alone but still restamp
                                    // the block.
                                    lenAffected.Add(enPair.Key);

                                    if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                        (enPair.Key as DynamicEnvironment).xRenderComponent.SwitchAnimation(1);
                                    else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                        (enPair.Key as DynamicEnvironment).xRenderComponent.SwitchAnimation(3);

                                    continue;
                                }
                                else if (enPair.Key is SeasonChangeUniqueFloatingPuzzleBlock)
                                {
                                    // Only acts while the block is in water. Leaving winter moves
                                    // animation 0 to 1 and 3 to 2, while entering winter forces 3.
                                    // A block out of water is restamped with no change.
                                    lenAffected.Add(enPair.Key);

                                    if ((enPair.Key as SeasonChangeUniqueFloatingPuzzleBlock).bInWater)
                                    {
                                        DynamicEnvironment xEnvironment = (enPair.Key as DynamicEnvironment);

                                        if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                        {
                                            if (xEnvironment.xRenderComponent.iActiveAnimation == 0)
                                                xEnvironment.xRenderComponent.SwitchAnimation(1);
                                            else if (xEnvironment.xRenderComponent.iActiveAnimation == 3)
                                                xEnvironment.xRenderComponent.SwitchAnimation(2);
                                        }
                                        else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                        {
                                            (enPair.Key as DynamicEnvironment).xRenderComponent.SwitchAnimation(3);
                                        }
                                    }

                                    continue;
                                }
                                else if (enPair.Key is TempleOfSeasonsFurniture.SeasonChangeHousingItem)
                                {
                                    (enPair.Key as TempleOfSeasonsFurniture.SeasonChangeHousingItem).OnSeasonChanged(enCurrentSeason);
                                    // The housing item decides its own reaction through
                                    // OnSeasonChanged. The controller only restamps it.
                                    lenAffected.Add(enPair.Key);
                                    continue;
                                }
                            }

                            // DynamicEnvironment subtypes not matched above fall through to these
                            // later checks. Listed spell types are destroyed on any season change
                            // that reaches them and are dropped from tracking. Other spells fall
                            // through to the checks below.
                            if (enPair.Key is ISpellInstance)
                            {
                                _EnemySpells_GasCloud xGas;
                                _EnemySpells_AutumnHydraHomingShot xHydraSpell;
                                if ((xGas = enPair.Key as _EnemySpells_GasCloud) != null)
                                {
                                    xGas.bToBeDestroyed = true;
                                    lenKilled.Add(enPair.Key);
                                    continue;
                                }
                                else if ((xHydraSpell = enPair.Key as _EnemySpells_AutumnHydraHomingShot) != null)
                                {
                                    xHydraSpell.bToBeDestroyed = true;
                                    lenKilled.Add(enPair.Key);
                                    continue;
                                }
                                else if (enPair.Key is _EnemySpells_Tornado)
                                {
                                    enPair.Key.bToBeDestroyed = true;
                                    lenKilled.Add(enPair.Key);
                                    continue;
                                }
                                else if (enPair.Key is _EnemySpells_SpinningShieldThings)
                                {
                                    enPair.Key.bToBeDestroyed = true;
                                    lenKilled.Add(enPair.Key);
                                    continue;
                                }
                            }

                            if (enPair.Key is Watchers.PeriodicalAnimationSwitch)
                            {
                                // Already-destroyed switches are dropped. Live ones get their
                                // counter set one short of their interval and are restamped.
                                if (enPair.Key.bToBeDestroyed)
                                {
                                    lenKilled.Add(enPair.Key);
                                    continue;
                                }
                                else
                                {
                                    lenAffected.Add(enPair.Key);
                                    Watchers.PeriodicalAnimationSwitch xSwitch = (enPair.Key as Watchers.PeriodicalAnimationSwitch);
                                    xSwitch.iCounter = xSwitch.iInterval - 1;
                                    continue;
                                }
                            }

                            if (enPair.Key is SortedAnimated)
                            {
                                SortedAnimated xAnimated = (enPair.Key as SortedAnimated);
                                // Effect types whose integer value lies in 3201..3213 are
                                // restamped on every change. Only entering spring switches their
                                // animation, to 2.
                                if ((int)xAnimated.enEffectType >= 3201 && (int)xAnimated.enEffectType <= 3213)
                                {
                                    lenAffected.Add(enPair.Key);
                                    if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                    {
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(2);
                                    }
                                }
                                else if (xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_BlockingBushes)
                                {
                                    lenAffected.Add(enPair.Key);

                                    // Leaving winter: fall gives 0, and summer or spring gives 2.
                                    // Entering winter: from fall gives 1, and from summer or
                                    // spring gives 3. Other transitions, such as summer to fall,
                                    // restamp without a switch.
                                    if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                    {
                                        if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(0);
                                        else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer || enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(2);
                                    }
                                    else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                    {
                                        if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(1);
                                        else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Summer || enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(3);
                                    }
                                }
                                else if (xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_HoleWithVineBridge)
                                {
                                    lenAffected.Add(enPair.Key);

                                    // This depends only on the new season: summer or spring gives
                                    // 0, and everything else (fall, winter, mixed) gives 1.
                                    if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer || enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(0);
                                    else
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(1);
                                }
                                else if (xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_LilyPadMan)
                                {
                                    lenAffected.Add(enPair.Key);

                                    // Leaving winter only switches from a matching animation: 1
                                    // becomes 2 for fall, and 3 becomes 0 for summer or spring.
                                    // Between non-winter seasons, leaving fall gives 0 and summer
                                    // or spring into fall gives 2. Entering winter from anywhere
                                    // switches nothing.
                                    if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                    {
                                        if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                        {
                                            if (xAnimated.xRenderComponent.AsAnimated().iActiveAnimation == 1)
                                                xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(2);
                                        }
                                        else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer || enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                        {
                                            if (xAnimated.xRenderComponent.AsAnimated().iActiveAnimation == 3)
                                                xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(0);
                                        }
                                    }
                                    else if (enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter)
                                    {
                                        if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(0);
                                        else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Summer || enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                        {
                                            if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                                xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(2);
                                        }
                                    }
                                }
                                else if (xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_SpringBlockade)
                                {
                                    lenAffected.Add(enPair.Key);

                                    // The animation index is the old season as the tens digit and
                                    // the new season as the units digit: winter 0, spring 1,
                                    // summer 2, fall 3. Example: summer to winter gives 20 and
                                    // winter to fall gives 3. Height is reset to 0, except winter
                                    // to spring, which sets -50.
                                    if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                    {
                                        xAnimated.xRenderComponent.fVirtualHeight = 0;
                                        if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(3);
                                        else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(2);
                                        else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                        {
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(1);
                                            xAnimated.xRenderComponent.fVirtualHeight = -50;
                                        }
                                    }
                                    else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                    {
                                        xAnimated.xRenderComponent.fVirtualHeight = 0;
                                        if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(13);
                                        else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(12);
                                        else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(10);
                                    }
                                    else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                    {
                                        xAnimated.xRenderComponent.fVirtualHeight = 0;
                                        if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(23);
                                        else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(21);
                                        else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(20);
                                    }
                                    else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                    {
                                        xAnimated.xRenderComponent.fVirtualHeight = 0;
                                        if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(32);
                                        else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(31);
                                        else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(30);
                                    }
                                }
                                else if (xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_GiantRoot)
                                {
                                    lenAffected.Add(enPair.Key);

                                    // Into winter: from summer or spring gives 4, and otherwise 5.
                                    // Into summer or spring: from winter gives 0 and from fall
                                    // gives 2. Into fall: from winter gives 1, and from summer or
                                    // spring gives 3.
                                    if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                    {
                                        if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Summer || enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(4);
                                        else
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(5);
                                    }
                                    else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer || enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                    {
                                        if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(0);
                                        else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(2);
                                    }
                                    else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                    {
                                        if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(1);
                                        else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Summer || enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Spring)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(3);
                                    }
                                }
                                else if (xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_SnowPile_MeltOnly)
                                {
                                    // Restamped only, with no animation change in any season.
                                    lenAffected.Add(enPair.Key);
                                }
                                else if (xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_SnowAndLeafPile)
                                {
                                    lenAffected.Add(enPair.Key);

                                    // Into winter: from summer gives 0, and otherwise 7. Into
                                    // fall: from summer gives 4, and otherwise 3. Out of fall into
                                    // anything else gives 6. All remaining cases give 2.
                                    if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                    {
                                        if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(0);
                                        else
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(7);
                                    }
                                    else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                    {
                                        if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(4);
                                        else
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(3);
                                    }
                                    else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                    {
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(6);
                                    }
                                    else
                                    {
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(2);
                                    }
                                }
                                else if (xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_WaterFallWithFlowers)
                                {
                                    lenAffected.Add(enPair.Key);

                                    // Into winter: from summer gives 0, and otherwise 5. Into
                                    // fall: from summer gives 1, and otherwise it depends on the
                                    // current animation, with 0 going to 1 and 5 going to 2. Every
                                    // other case gives 3.
                                    if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                    {
                                        if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(0);
                                        else
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(5);
                                    }
                                    else if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                    {
                                        if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(1);
                                        else if (xAnimated.xRenderComponent.AsAnimated().iActiveAnimation == 0)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(1);
                                        else if (xAnimated.xRenderComponent.AsAnimated().iActiveAnimation == 5)
                                            xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(2);
                                    }
                                    else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                    {
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(3);
                                    }
                                    else
                                    {
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(3);
                                    }
                                }
                                else if (xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_RootBridge)
                                {
                                    lenAffected.Add(enPair.Key);

                                    // This depends only on the previous season: leaving winter
                                    // gives 0, and any other change gives 2.
                                    if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                    {
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(0);
                                    }
                                    else
                                    {
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(2);
                                    }
                                }
                                else if (xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_ChestInIce)
                                {
                                    lenAffected.Add(enPair.Key);

                                    // Winter gives 4, and every other season gives 2, whatever the
                                    // previous season was.
                                    if (enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter)
                                    {
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(2);
                                    }
                                    else
                                    {
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(4);
                                    }
                                }
                                else if (xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects.WaterRock01_Sorted || xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects.WaterRock02_Sorted || xAnimated.enEffectType == SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_SmallStonesBridge)
                                {
                                    lenAffected.Add(enPair.Key);

                                    // Water rocks and the small-stone bridge use animation 1 in
                                    // winter and 0 otherwise.
                                    if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                    {
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(1);
                                    }
                                    else
                                    {
                                        xAnimated.xRenderComponent.AsAnimated().SwitchAnimation(0);
                                    }
                                }
                            }

                            if (enPair.Key is Enemy)
                            {
                                Enemy xEnemy = (enPair.Key as Enemy);

                                // Dead enemies are skipped before being restamped, so they are
                                // checked again each tick for the rest of the wave.
                                if (xEnemy.xBaseStats.iHP <= 0)
                                    continue;

                                // Each knight or mage becomes elite on entering its own season and
                                // loses elite status on leaving it. Changes between two other
                                // seasons do nothing.
                                if (xEnemy.enType == EnemyCodex.EnemyTypes.SeasonKnight_Summer || xEnemy.enType == EnemyCodex.EnemyTypes.SeasonMage_Summer)
                                {
                                    if (enPair.Value != RenderMaster.PlayfieldRenderPass.Season_Summer && enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                        Program.game._Enemy_MakeElite(xEnemy, true);
                                    else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Summer && enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Summer)
                                        Program.game._Enemy_UnDoElite(xEnemy);
                                }
                                else if (xEnemy.enType == EnemyCodex.EnemyTypes.SeasonKnight_Autumn || xEnemy.enType == EnemyCodex.EnemyTypes.SeasonMage_Autumn)
                                {
                                    if (enPair.Value != RenderMaster.PlayfieldRenderPass.Season_Fall && enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                        Program.game._Enemy_MakeElite(xEnemy, true);
                                    else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Fall && enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Fall)
                                        Program.game._Enemy_UnDoElite(xEnemy);
                                }
                                else if (xEnemy.enType == EnemyCodex.EnemyTypes.SeasonKnight_Winter || xEnemy.enType == EnemyCodex.EnemyTypes.SeasonMage_Winter)
                                {
                                    if (enPair.Value != RenderMaster.PlayfieldRenderPass.Season_Winter && enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                        Program.game._Enemy_MakeElite(xEnemy, true);
                                    else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Winter && enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter)
                                        Program.game._Enemy_UnDoElite(xEnemy);
                                }
                                else if (xEnemy.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn)
                                {
                                    // Hydras set their evolve counter to 1 both when their season
                                    // starts and when it ends.
                                    if (enPair.Value != RenderMaster.PlayfieldRenderPass.Season_Fall && enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                        (xEnemy.xBehaviour as SeasonHydraAI).iEvolveCounter = 1;
                                    else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Fall && enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Fall)
                                        (xEnemy.xBehaviour as SeasonHydraAI).iEvolveCounter = 1;
                                }
                                else if (xEnemy.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer)
                                {
                                    if (enPair.Value != RenderMaster.PlayfieldRenderPass.Season_Summer && enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                        (xEnemy.xBehaviour as SeasonHydraAI).iEvolveCounter = 1;
                                    else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Summer && enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Summer)
                                        (xEnemy.xBehaviour as SeasonHydraAI).iEvolveCounter = 1;
                                }
                                else if (xEnemy.enType == EnemyCodex.EnemyTypes.SeasonHydra_Winter)
                                {
                                    if (enPair.Value != RenderMaster.PlayfieldRenderPass.Season_Winter && enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                        (xEnemy.xBehaviour as SeasonHydraAI).iEvolveCounter = 1;
                                    else if (enPair.Value == RenderMaster.PlayfieldRenderPass.Season_Winter && enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Winter)
                                        (xEnemy.xBehaviour as SeasonHydraAI).iEvolveCounter = 1;
                                }

                                // Every live enemy is restamped, including types with no seasonal
                                // reaction.
                                lenAffected.Add(enPair.Key);
                            }

                            if (enPair.Key is Cue_PauseDuringSeason)
                            {
                                Cue_PauseDuringSeason xCue = (enPair.Key as Cue_PauseDuringSeason);

                                // The cue plays only while the current season is in its play list,
                                // and stops otherwise.
                                if (xCue.lenPlayDuring.Contains(enCurrentSeason))
                                    xCue.Play();
                                else
                                    xCue.Stop();

                                lenAffected.Add(enPair.Key);
                            }
                        }
                }

                // Restamping last means an entity reacts at most once per change. Removed entities
                // are never considered again.
                for (int i = 0; i < lenAffected.Count; i++)
                    dxenAffectedEntities[lenAffected[i]] = enCurrentSeason;
                for (int i = 0; i < lenKilled.Count; i++)
                    dxenAffectedEntities.Remove(lenKilled[i]);
            }
        }

        /// <summary>
        /// Starts a season change from v2Source. It returns false when a wave is still running,
        /// when a server has any player not yet initialized, or when the season would not change.
        /// Otherwise it returns true.
        /// </summary>
        public bool ChangeSeason(RenderMaster.PlayfieldRenderPass enChangeTo, Vector2 v2Source, bool bSendToClients = true)
        {
            bool bReady = true;
            // On a server, every player view must be initialized, so the change is only sent once
            // all clients can receive it.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    if (!xView.bInitializedToServer)
                        bReady = false;
                }
            }

            if (iCoolDown > 0 || !bReady)
                return false;

            {
                RenderMaster.PlayfieldRenderPass enChangeFrom = enCurrentSeason;
                bool bPlayerOutsideHouse = false;
                if (bInHousing)
                {
                    // Houses are stacked in 5000-unit bands of Y starting at 10000. Example: Y =
                    // 17500 gives (7500/5000) = 1.5, which truncates to 1, giving bagman ID 101.
                    byte byHouseIndex = (byte)((v2Source.Y - 10000) / 5000);
                    HousingBagman xHouseBagman = Program.game._EntityMaster_GetBagmanOfIDAndType<HousingBagman>((byte)(byHouseIndex + 100));
                    if (xHouseBagman != null)
                    {
                        enChangeFrom = xHouseBagman.enCurrentSeason;
                        // The house's season is updated here, before the equality check, and even
                        // when the local player is outside the house.
                        xHouseBagman.enCurrentSeason = enChangeTo;
                        // When the local player is outside this house, the visual transition and
                        // the controller's own season update are skipped further down.
                        if (!xHouseBagman.recFullBounds.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                            bPlayerOutsideHouse = true;
                    }
                }

                // Compared against the house's previous season when in housing, and otherwise
                // against the controller's own.
                if (enChangeFrom == enChangeTo)
                    return false;

                this.v2Source = v2Source;

                // Name passed to the particle effect. Summer and any season not listed keep the
                // default.
                string sSeason = "summer";
                if (enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Fall)
                    sSeason = "fall";
                else if (enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Winter)
                    sSeason = "winter";
                else if (enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Spring)
                    sSeason = "spring";
                else if (enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Mixed)
                    sSeason = "mixed";

                Rectangle recBounds = Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds;

                if (bInHousing)
                {
                    HousingBagman xHousingBagman = null;

                    // Picks the house by the same 5000-unit Y bands as above: below 15000 gives
                    // 100, then 101, 102, and 103 for 25000 and above.
                    if (v2Source.Y < 15000)
                    {
                        xHousingBagman = Program.game._EntityMaster_GetBagmanOfIDAndType<HousingBagman>(100);
                    }
                    else if (v2Source.Y < 20000)
                    {
                        xHousingBagman = Program.game._EntityMaster_GetBagmanOfIDAndType<HousingBagman>(101);
                    }
                    else if (v2Source.Y < 25000)
                    {
                        xHousingBagman = Program.game._EntityMaster_GetBagmanOfIDAndType<HousingBagman>(102);
                    }
                    else
                    {
                        xHousingBagman = Program.game._EntityMaster_GetBagmanOfIDAndType<HousingBagman>(103);
                    }

                    {
                        // Grows a box from the source point to cover every sub-house grid, then
                        // pads it by 30 units on each side. Example: grids spanning x 100..500
                        // around a source at x 300 give Left 70 and Width 460.
                        int x = (int)v2Source.X;
                        int y = (int)v2Source.Y;
                        int ex = x;
                        int ey = y;

                        foreach (House xSubHouse in xHousingBagman.xParentHouse.lxSubHouses)
                        {
                            x = (int)MathHelper.Min(x, xSubHouse.v2HousingGridOffset.X);
                            ex = (int)MathHelper.Max(ex, xSubHouse.v2HousingGridOffset.X + xSubHouse.v2CellSize.X * xSubHouse.byHouseWidth);
                            y = (int)MathHelper.Min(y, xSubHouse.v2HousingGridOffset.Y);
                            ey = (int)MathHelper.Max(ey, xSubHouse.v2HousingGridOffset.Y + xSubHouse.v2CellSize.Y * xSubHouse.byHouseHeight);
                        }

                        recBounds = new Rectangle(x - 30, y - 30, ex - x + 60, ey - y + 60);
                    }
                }

                {
                    // Takes the largest per-axis distance from the source to any bounds edge.
                    // Example: a source at (200, 300) in bounds 0..1000 by 0..600 gives 800, so
                    // the cooldown is 160 ticks.
                    float fDist = MathHelper.Distance(v2Source.X, recBounds.Left);
                    fDist = Math.Max(fDist, MathHelper.Distance(v2Source.X, recBounds.Right));
                    fDist = Math.Max(fDist, MathHelper.Distance(v2Source.Y, recBounds.Top));
                    fDist = Math.Max(fDist, MathHelper.Distance(v2Source.Y, recBounds.Bottom));
                    iCoolDown = (int)(fDist) / 5;
                    iCounter = 0;
                }

                {
                    if (!bPlayerOutsideHouse)
                    {
                        // The season temple and housing use the particle circle with a
                        // full-distance transition. Other regions get a burst of snowflakes and a
                        // short-distance transition.
                        if (Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.SeasonTemple || bInHousing)
                        {
                            Program.game._EffectMaster_AddEffect(new Effect_SeasonChangeParticleCircle(sSeason, v2Source));
                            Program.game.xRenderMaster.xPlayfieldPassTransition = new RenderMaster.SourceCircleTransition(v2Source);
                        }
                        else
                        {
                            int iNumberOfSnowFlakes = 80;
                            // 80 flakes, each at a random angle inside its own 1/80 slice of the
                            // circle, so they spread evenly with jitter. Speeds run from 5.5 to
                            // 7.5.
                            float fSegment = MathHelper.TwoPi / iNumberOfSnowFlakes;

                            Random xRand = CAS.RandomInVisual;

                            for (int i = 0; i < iNumberOfSnowFlakes; i++)
                            {
                                float fAngle = fSegment * i + (float)xRand.NextDouble() * fSegment;
                                Vector2 v2To = Utility.RadiansToVector2(fAngle);
                                float fRand = (float)xRand.NextDouble();

                                Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Source,
                                                                                                         SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_SnowFlake,
                                                                                                         v2To * (5.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2),
                                                                                                         80 + (int)(fRand * 5),
                                                                                                         30,
                                                                                                         0.97f));
                            }
                            Program.game.xRenderMaster.xPlayfieldPassTransition = new RenderMaster.SourceCircleTransition_ShortDistance(v2Source);
                        }

                        // The transition object above blends between these two passes, with the
                        // old season in pass two and the new one in pass one.
                        RenderMaster.enPlayfieldPassTwo = enChangeFrom;
                        RenderMaster.enPlayfieldPassOne = enChangeTo;

                        enCurrentSeason = enChangeTo;
                        // Outside housing, the new season is saved per zone in the session data.
                        // Housing changes are kept only in the house bagman.
                        if (!bInHousing)
                            Program.game.xGameSessionData.dSeasons[Program.game.xLevelMaster.xCurrentLevel.enZone] = enChangeTo;

                        // Water, gates and flowers switch at once. Entity reactions wait for the
                        // wave in Update.
                        DoImmediateChanges();
                    }
                }

                // The trigger event and the rogue-like room season are updated even when the local
                // player was outside the house. In that case the room is stored with the
                // controller's unchanged season.
                Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.Trigger_SeasonChange);

                if (CAS.GameMode == StateMaster.GameModes.RogueLike && Program.game.xLevelMaster.xCurrentLevel.enZone != Level.ZoneEnum.RogueLike_NewArcadia)
                {
                    Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enSeason = enCurrentSeason;
                }

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && bSendToClients)
                {
                    // Packs the season as a byte and the source as X and Y, in the order
                    // OnInstruction reads them back.
                    SendNetworkInstruction(0, (byte)enChangeTo, v2Source.X, v2Source.Y);
                }

                return true;
            }
        }

        /// <summary>
        /// Applies the parts of a season change that do not wait for the wave. It reads
        /// enCurrentSeason, so ChangeSeason sets that field first. Only gates registered for the
        /// new season are touched, so gates for other seasons stay as they are.
        /// </summary>
        public void DoImmediateChanges()
        {
            if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
                DisableWaterSurfaces();
            else
                EnableWaterSurfaces();

            if (denxCloseGatesDuring.ContainsKey(enCurrentSeason))
            {
                foreach (Gate xGate in denxCloseGatesDuring[enCurrentSeason])
                    xGate.Close();
            }
            if (denxOpenGatesDuring.ContainsKey(enCurrentSeason))
            {
                foreach (Gate xGate in denxOpenGatesDuring[enCurrentSeason])
                    xGate.Open();
            }

            if (enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Spring)
            {
                for (int i = 0; i < lxFlowers.Count; i++)
                    lxFlowers[i].xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

        }

        /// <summary>
        /// Instruction 0 is a server-sent season change and is handled only on clients.
        /// Instructions 1 and 2 run for any network role. Both look up the named Fae_Naniva NPC in
        /// the level.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (byInstructionID == 0)
                {
                    RenderMaster.PlayfieldRenderPass enChangeTo = (RenderMaster.PlayfieldRenderPass)((byte)afParams[0]);
                    // On a client, ChangeSeason's send step is skipped because it only runs on a
                    // server. The client still applies its own cooldown and same-season checks.
                    ChangeSeason(enChangeTo, new Vector2(afParams[1], afParams[2]));
                }
            }
            if (byInstructionID == 1)
            {
                // Lets the NPC's current follow behaviour run its unload step before the behaviour
                // is replaced with a static one.
                NPC xNPC = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva] as NPC);
                if (xNPC.xBehaviour is Behaviours.NPC_Naniva)
                {
                    (xNPC.xBehaviour as Behaviours.NPC_Naniva).OnLevelUnload();
                }
                xNPC.xBehaviour = new StaticBehaviour();
            }
            if (byInstructionID == 2)
            {
                // Gives the NPC a new follow behaviour that tracks the local player.
                NPC xNPC = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva] as NPC);
                xNPC.xBehaviour = new Behaviours.NPC_Naniva(xNPC);
                (xNPC.xBehaviour as Behaviours.NPC_Naniva).xFollowView = CAS.LocalPlayer;
            }
        }
    }
}
