/*
 * Reacts to animation events raised by the boss's own animations: the first alterable value of
 * each instruction's event picks a branch, and the active sub-action string picks which spell a
 * "from prepare" or "from cast" event fires. Branches change enCurrentAction and reset iCounter to
 * hand off to the per-frame action logic, spawn spells, effects and watchers, or store values in
 * dsoVariables for later events to read. Random outcomes that affect gameplay are drawn from
 * RandomInLogic or a seeded Random on the non-client side, and the results go to clients through
 * SendClientInstruction or a message. Clients skip those rolls, while purely visual effects run on
 * every role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Behaviours
{
    public partial class ZhamlaFinalAI : EnemyBehaviour
    {
        /// <summary>
        /// Called whenever an animation instruction triggers.
        /// </summary>
        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            // While preparing to steal a health potion, every animation event is ignored, so none
            // of the branches below can change the action mid-steal.
            if (enCurrentAction == Action.StealHealthPot_Prepare)
                return;

            // Jump to sword
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // Event 0 starts the jump toward the sword; the per-frame logic then takes over
                // from PrepareForSwordStrike_Jump with a fresh counter.
                enCurrentAction = Action.PrepareForSwordStrike_Jump;
                iCounter = 0;

                // Turning off the movement colliders lets the jump pass over whatever would
                // normally block the boss.
                xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);

                // The start point is stored so the jump can be traced from here to
                // v2FinalJumpTarget.
                v2JumpStartLocation = xOwner.xTransform.v2Pos;

                // The target is computed on the server or locally, and on a client only until
                // bGottenTrueFinalJumpTargetAsClient is set, so a target already received is not
                // overwritten.
                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client || !bGottenTrueFinalJumpTargetAsClient)
                {
                    // Direction 1 lands on the home rectangle's left edge and any other value on
                    // its right edge, in both cases at the current y of xTargetForJump.
                    if (byDirectionTowardsJumpTarget == 1) // Towards left
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.X, xTargetForJump.xTransform.v2Pos.Y);
                    else
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.Right, xTargetForJump.xTransform.v2Pos.Y);

                    // Both target coordinates are sent so clients can land on the same point.
                    SendClientInstruction((byte)WatcherDefinitions.JumpToSwordStart, v2FinalJumpTarget.X, v2FinalJumpTarget.Y);
                }
            }

            // From Prepare
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Event 1 fires the prepared spell named by sSubAction; branches with no role
                // check also run on clients.
                if (sSubAction == "meteor") // Meteor rain
                {
                    // Only the non-client side creates the meteor rain.
                    if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                        CreateMeteorRain();
                }
                else if (sSubAction == "fireWind") // Fire wind
                {
                    if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Fire wind moves to its prepare action and chooses one of the three
                        // direction codes 0, 1 or 3.
                        enCurrentAction = Action.FireWind_Prepare;
                        iCounter = 0;

                        // The candidate list is rebuilt on each call, so removals never carry over
                        // between casts.
                        List<int> liPoss = new List<int> { 0, 1, 3 } ;
                        // With a giga earth spike present, its x position removes code 1 when
                        // below 209 or code 3 when above 438; between those values all three codes
                        // stay.
                        if (xLatestGigaEarthSpike != null)
                        {
                            if (xLatestGigaEarthSpike.xTransform.v2Pos.X < 209)
                                liPoss.Remove(1);
                            else if (xLatestGigaEarthSpike.xTransform.v2Pos.X > 438)
                                liPoss.Remove(3);
                        }
                        // Next(Count) gives an index from 0 to Count - 1, so the pick always comes
                        // from the remaining codes.
                        iFireWindDirection = liPoss[SoG.CAS.RandomInLogic.Next(liPoss.Count)];

                        // The chosen code is sent so clients use the same direction.
                        SendClientInstruction((byte)WatcherDefinitions.FireWindDirection, iFireWindDirection);
                    }
                }
                else if (sSubAction == "thorns") // Thorns
                {
                    if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Both lists are cleared together because index i of the delays matches
                        // index i of the positions.
                        liThornSpawnDelays.Clear();
                        lv2ThornsGonnaSpawn.Clear();

                        // Example: difficulty 1 with 2 players gives 20 + 3 + 8 = 23, plus 4 from
                        // the next check, so 27 thorns; the cap below limits large values to 50.
                        int iAmt = 20 + SoG.CAS.DifficultySetting * 3 + SoG.CAS.NumberOfPlayers * 4;
                        if (SoG.CAS.DifficultySetting > 0)
                            iAmt += SoG.CAS.NumberOfPlayers * 2;
                        if (iAmt > 50)
                            iAmt = 50;

                        // A block of iAmt ids is reserved from the environment id pool starting at
                        // iThornSpawnStartID, and it stays reserved in full even if placement
                        // below stops early.
                        iThornSpawnStartID = SoG.DynamicEnvironment.iIDPool;
                        SoG.DynamicEnvironment.iIDPool += (ushort)iAmt;

                        iThornsGonnaSpawnCounter = 1;

                        // Each thorn gets a random spot in the home rectangle that is at least 30
                        // units from already chosen thorns and clear of static collision at radius
                        // 20.
                        for (int i = 0; i < iAmt; i++)
                        {
                            Vector2 v2Pos = SoG.Utility.RandomizePositionInsideRectangle(recHomeRectangle, SoG.CAS.RandomInLogic);
                            int iTries = 0;
                            // A rejected spot is re-rolled.
                            while (SoG.Utility.CheckCollisionOfListOfPositionsAgainstAPosition(v2Pos, lv2ThornsGonnaSpawn, 30) || SoG.Program.game._CollisionMaster_CheckVsStatic(v2Pos, 20, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                            {
                                v2Pos = SoG.Utility.RandomizePositionInsideRectangle(recHomeRectangle, SoG.CAS.RandomInLogic);
                                iTries++;

                                // After 30 failed re-rolls the search gives up.
                                if (iTries >= 30)
                                    break;
                            }

                            // A thorn that found no spot ends the whole loop, so fewer than iAmt
                            // thorns can be placed.
                            if (iTries >= 30)
                                break;

                            // Base delay is 80 minus 15 per difficulty step, floored at 30, plus 0
                            // to 29: difficulty 2 gives 50 to 79, and difficulty 4 or more gives
                            // 30 to 59.
                            int iDelay = Math.Max(80 - (SoG.CAS.DifficultySetting * 15), 30) + SoG.CAS.RandomInLogic.Next(30);
                            liThornSpawnDelays.Add(iDelay);
                            lv2ThornsGonnaSpawn.Add(v2Pos);

                            // The build-up effect lasts 3 frames longer than the thorn's delay and
                            // sits one unit lower than the thorn position.
                            SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2Pos + new Vector2(0, 1), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_EarthSpikeBuildup, Vector2.Zero, iDelay + 3));
                        }

                        // Layout sent to clients: slot 0 holds the start id, then each thorn adds
                        // delay, x and y at slots 1 + 3i, 2 + 3i and 3 + 3i.
                        float[] arr = new float[lv2ThornsGonnaSpawn.Count * 3 + 2];
                        arr[0] = iThornSpawnStartID;

                        for (int i = 0; i < lv2ThornsGonnaSpawn.Count; i++)
                        {
                            arr[1 + i * 3] = liThornSpawnDelays[i];
                            arr[2 + i * 3] = lv2ThornsGonnaSpawn[i].X;
                            arr[3 + i * 3] = lv2ThornsGonnaSpawn[i].Y;
                        }

                        SoG.Program.game.xSoundSystem.PlayInterfaceCue("ZhamlaBattle_EarthSpikesPrepare");
                        // Clearing this flag lets the later spawn logic play the earth spike sound
                        // again for this wave.
                        bThornSpawnMadeEarthSpikeSound = false;
                        SendClientInstruction((byte)WatcherDefinitions.ThornSpawnData, arr);
                    }
                }
                else if (sSubAction == "gigaThorn") // Giga thorn
                {
                    // Giga thorn runs on every role and only moves the boss into its recover
                    // action.
                    enCurrentAction = Action.GigaEarthSpike_Recover;
                    iCounter = 0;
                }
                else if (sSubAction == "summonPlant") // Summon plant
                {
                    // Summoning is queued on the entity master's recall list, which carries out
                    // the summon.
                    if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Summon plant: Handled in EntityMaster.
                        SoG.Program.game.xEntityMaster.lxToRecall.Add(xOwner);
                    }
                }
                else if (sSubAction == "lightning") // Lightning: Handled elsewhere
                {

                }
                else if (sSubAction == "lightningStorm") // Lightning storm
                {
                    if (sSubAction == "lightningStorm")
                        SoG.CAS.SoundSystem.PlayInterfaceCue("Zhamla_RainSummon");
                    // The storm itself is switched on only by the non-client side, through the
                    // battle bagman; if none is found, nothing is activated.
                    if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        Bagmen.EndGame_ZhamlaBattle xZhambag = SoG.Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
                        if (xZhambag != null)
                            xZhambag.OnInstruction((byte)WatcherDefinitions.Zhambag_ActivateStorm);
                    }

                    // Every role, clients included, moves into the cast action.
                    enCurrentAction = Action.Magic_Cast;
                    iCounter = 0;
                }
                else if (sSubAction == "helixLightning") // Helix lightning
                {
                    if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Two strikes are added to any helix lightnings already pending in
                        // iExtraHelixLightnings, and the full count is spawned now.
                        int iStrikes = 2;
                        iExtraHelixLightnings += iStrikes;

                        // Starting far outside the field means the first height never fails the
                        // spacing check.
                        float fOldHeight = -10000;

                        int iDelay = 90;
                        byte byIndicatorDuration = 5;

                        // Message layout: instruction, strike count, indicator duration and delay
                        // as bytes, then one ushort height per strike.
                        SoG.OutMessage xMessage = CreateMessage();
                        xMessage.Write((byte)PacketInstructions.ZhamlaFinal_SendHelixLightning);
                        xMessage.Write((byte)iExtraHelixLightnings);
                        xMessage.Write(byIndicatorDuration);
                        xMessage.Write((byte)iDelay);

                        for (int i = 0; i < iExtraHelixLightnings; i++)
                        {
                            // Heights are kept 45 units inside the top and bottom edges of the
                            // home rectangle.
                            int iBorder = 45; // The border within which helix lightning will always be spawned, no matter what, relative center of field
                            float fHeight;
                            while (true)
                            {
                                // Next(Height - 90) gives an offset from 0 to Height - 91 above
                                // the 45-unit inset.
                                fHeight = recHomeRectangle.Y + iBorder + SoG.CAS.RandomInLogic.Next(recHomeRectangle.Height - iBorder * 2);

                                bool bContinue = false;
                                // A height within 50 units of the previous strike is rolled again;
                                // only the previous strike is compared, not all earlier ones.
                                if (MathHelper.Distance(fHeight, fOldHeight) < 50)
                                    bContinue = true; // too close to another helix lightning

                                if (bContinue)
                                    continue;
                                else
                                    break;
                            }

                            // Truncating to ushort here makes the local lightning use exactly the
                            // value written to the message for clients.
                            fHeight = (ushort)(fHeight);
                            fOldHeight = fHeight;

                            // Strikes start 90 frames apart, so two strikes become active at
                            // frames 0 and 90.
                            int iActiveAt = i * iDelay;
                            // Each lightning spans the full width of the home rectangle at its
                            // chosen height.
                            HelixLightning xHelix = new HelixLightning(new Vector2(recHomeRectangle.X, fHeight), new Vector2(recHomeRectangle.Right, fHeight), byIndicatorDuration, iActiveAt);
                            lxHelixLightnings.Add(xHelix);

                            xMessage.Write((ushort)fHeight);
                        }

                        // The message is sent only when acting as server, so without networking
                        // the lightnings are built locally and nothing goes out.
                        if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                            SendMessage(xMessage);

                        // The message is disposed in both cases, sent or not.
                        xMessage.Dispose();

                        // The pending count is used up by this cast.
                        iExtraHelixLightnings = 0;

                        enCurrentAction = Action.Magic_Cast;
                        iCounter = 0;
                    }
                }
                else if (sSubAction == "ice") // Ice magic
                {
                    // Ice sets the counter to 40 without changing the action.
                    iCounter = 40;
                    // Frost and the ice field last 400 frames, or 550 when difficulty is above 0.
                    int iDuration = 400 + (SoG.CAS.DifficultySetting > 0 ? 150 : 0);

                    // Set up the ice patches
                    Vector2 v2Pos = xOwner.xTransform.v2Pos;

                    int iWidth = 146; int iHeight = 144;
                    // A 146 by 144 area is centered on the home rectangle and cut into 10-unit
                    // cells: 146 / 10 and 144 / 10 both give 14.
                    Rectangle recAffectedArea = new Rectangle(recHomeRectangle.Center.X - iWidth / 2, recHomeRectangle.Center.Y - iHeight / 2, iWidth, iHeight);
                    int iXSlots = recAffectedArea.Width / 10;
                    int iYSlots = recAffectedArea.Height / 10;
                    for (int x = 0; x < iXSlots; x++)
                    {
                        for (int y = 0; y < iYSlots; y++)
                        {
                            // Determine existance                            
                            int iCornerTimes = ((x > 1) ? 0 : 1) + ((y > 1) ? 0 : 1);
                            // Each term counts whether the cell lies in the two outer rows or
                            // columns; a total of 2 only happens when a cell is in the outer two
                            // on both axes.
                            int iOtherCornerTimes = ((x < (iXSlots - 2)) ? 0 : 1) + ((y < (iYSlots - 2)) ? 0 : 1);

                            int iChances = iCornerTimes + iOtherCornerTimes;
                            // With 14 by 14 cells, the 2 by 2 block at each of the four corners is
                            // skipped, so 196 - 16 = 180 cells get frost.
                            if (iChances < 2)
                            {
                                // Check for existence
                                Vector2 v2SoftshatterPos = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * 5 * (float)SoG.CAS.RandomInVisual.NextDouble() + new Vector2(recAffectedArea.X + x * 10, recAffectedArea.Y + y * 10);
                                // Above and below frost layers are added at the same point, each
                                // driven by a periodic animation switch watcher for iDuration.
                                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2SoftshatterPos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iDuration), true);
                                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2SoftshatterPos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iDuration), true);
                            }
                        }
                    }


                    // Top and bottom nova halves share one position 2 units above the boss.
                    SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -2), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_IceNovaTop, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -2), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_IceNovaBot, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

                    SoG.Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", xOwner.xTransform.v2Pos);

                    // Add Ice field environment
                    ushort idIceField = (ushort)dsoVariables["IceDynID"];
                    // The ice field uses an id stored earlier under "IceDynID"; the stored value
                    // must unbox as a ushort. It is placed at the boss position captured above.
                    SoG.SlipperySurface xIceField = (SoG.SlipperySurface)SoG.Program.game._EntityMaster_AddDynamicEnvironment(idIceField, (SoG.DynamicEnvironmentCodex.ObjectTypes)(ushort)396, v2Pos, 0);
                    // The slow collider has radius 75 at the boss, the same radius as the push
                    // below, uses the boss's collider layer and lists the boss as owner.
                    xIceField.colDebuffCollider = new SoG.SphereCollider(75, xOwner.xTransform.v2Pos, 0, xIceField);
                    xIceField.colDebuffCollider.xOwnerObject = xOwner;
                    xIceField.colDebuffCollider.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    xIceField.iDeath = iDuration;

                    // Add fire explosion (pushes up)
                    if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Only the non-client side spawns the damaging push.
                        SoG._EnemySpells_ArbitraryCircularExplosion xPush = (SoG._EnemySpells_ArbitraryCircularExplosion)SoG.Program.game._EntityMaster_AddSpellInstance((SoG.SpellCodex.SpellTypes)(ushort)40014, xOwner, xOwner.xTransform.v2Pos);
                        // The owner's layer is assigned first and then LargeLevelUnpassables is
                        // added to that value, so these two lines must stay in this order.
                        xPush.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                        xPush.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = SoG.Utility.AddIntFlag(xPush.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, (int)SoG.Collider.ColliderLayers.LargeLevelUnpassables);
                        // Stats: breaking power 100, hits dynamic objects without damaging them,
                        // crushes every guard except a perfect one, uses the boss's attack,
                        // knockback 45 without pushing the boss.
                        xPush.xAttackPhasePlayer.xStats.iBreakingPower = 100;
                        xPush.xAttackPhasePlayer.xStats.bCanHitDynamicButDealsNoDamage = true;
                        xPush.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
                        xPush.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                        xPush.xAttackPhasePlayer.xStats.fArmorPenetration = ArmorPenetration;
                        xPush.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                        xPush.xAttackPhasePlayer.xStats.fKnockBack = 45;
                        (xPush.xAttackPhasePlayer.lxCurrentColliders[0] as SoG.SphereCollider).fRadius = 75;
                        // The push waits 8 frames after spawning.
                        xPush.iDelay = 8;
                    }

                    // Do spawn spikes fakes
                    List<Vector2> liDirs = (List<Vector2>)dsoVariables["SpikeDirs"];
                    // Each spike travels at 6 units per frame along its direction, starting 8
                    // units above the boss.
                    float fBonus = 6f;
                    Vector2 v2SpikeStart = xOwner.xTransform.v2Pos - new Vector2(0, 8);

                    // Stored for the per-frame logic to read.
                    dsoVariables["RegisterMoveColliderIn"] = 80;

                    for (int i = 0; i < liDirs.Count; i++)
                    {
                        Vector2 v2Normal = liDirs[i];
                        // For each stored direction, a visible fake spike moves at direction times
                        // 6 for 60 frames.
                        Watchers.FakeIceSpikesWatcher xWatcher = (Watchers.FakeIceSpikesWatcher)SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FakeIceSpikesWatcher(v2SpikeStart, v2Normal * fBonus, 60), true);
                        SoG.SphereCollider colBlocker = new SoG.SphereCollider(8, Vector2.Zero, 0, null);
                        // The fake spike carries a radius-8 blocker on the fake objects layer
                        // only.
                        colBlocker.ibitLayers = SoG.Utility.CreateIntMask((int)SoG.Collider.ColliderLayers.FakeObjects);
                        xWatcher.SetCollider(colBlocker);

                        // A second watcher moves the blocker's mount transform from the spike
                        // start.
                        SoG.Program.game._EntityMaster_AddWatcher(new Watchers.DadIceSpikeColliderHandlerWatcher(v2SpikeStart, colBlocker.xMountTransform, 1, 72), true);

                        // Still add damaging collider though invisible
                        SoG._EnemySpells_GenericStraightBullet xSpike = (SoG._EnemySpells_GenericStraightBullet)SoG.Program.game._EntityMaster_AddNonReferentialSpellInstance(SoG.SpellCodex.SpellTypes._EnemySkill_PhasemanRedBullet, xOwner, v2SpikeStart);
                        // Perfect guard cannot reflect it, and alpha 0 hides it.
                        xSpike.bReflectableOnPerfectGuard = false;
                        xSpike.xRenderComponent.fAlpha = 0;
                        (xSpike.xAttackPhasePlayer.lxCurrentColliders[0] as SoG.SphereCollider).fRadius = 14;
                        (xSpike.xAttackPhasePlayer.lxCurrentColliders[0] as SoG.SphereCollider).ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                        // Players, neutrals and dynamic environment are added to the layers it can
                        // hit.
                        xSpike.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
                        xSpike.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
                        xSpike.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.DynamicEnvironment);
                        xSpike.xAttackPhasePlayer.xStats.bCanHitDynamicButDealsNoDamage = true;
                        xSpike.v2Direction = v2Normal;
                        xSpike.fVelocity = fBonus;
                        // The bullet is destroyed at frame 90 and checks static collision from
                        // frame 10.
                        xSpike.iDestroyAt = 90;
                        xSpike.iRegisterAgainstStaticAt = 10;
                        xSpike.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                        xSpike.xAttackPhasePlayer.xStats.fArmorPenetration = ArmorPenetration;
                        // Shield crush here includes perfect guard, unlike the push above.
                        xSpike.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                        // Knockback follows the spike direction at 20, with half the direction as
                        // side knockback and 15 on a perfect guard.
                        xSpike.xAttackPhasePlayer.xStats.v2SideKnockbackOverride = v2Normal * 0.5f;
                        xSpike.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2Normal;
                        xSpike.xAttackPhasePlayer.xStats.fKnockBack = 20;
                        xSpike.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 15;
                        xSpike.xAttackPhasePlayer.xStats.bKnockbackShieldRedistribution = false;
                    }
                }
            }

            // From Recover
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Event 2 heals the boss on the non-client side with an amount large enough to
                // refill most health pools.
                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    SoG.Program.game._Enemy_Heal(xOwner, 99999);
                }

                // The heal effect counter is started on every role, so clients show the effect
                // too.
                iHealEffectCounter = 1;
            }

            // Throws sword
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // The sword spawns 10 units from the boss, toward v2SwordThrowPos.
                Vector2 v2ASD = SoG.Utility.Normalize(v2SwordThrowPos - xOwner.xTransform.v2Pos) * 10;
                // The sword is spawned with the stored iSwordThrowSpellID and kept in xThrownSword
                // so other code can reach it.
                xThrownSword = (SoG._EnemySpells_ZhamlaSwordThrow)SoG.Program.game._EntityMaster_AddSpellInstance(iSwordThrowSpellID, SoG.SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_SwordThrow, xOwner, xOwner.xTransform.v2Pos + v2ASD);
                xThrownSword.v2TargetLocation = v2SwordThrowPos;
                xThrownSword.fVelocity = 12;
                xThrownSword.xAttackPhasePlayer.xStats.bCanHitDynamicButDealsNoDamage = true;
                // Damage is 30 plus 25 per difficulty modifier step, so a modifier of 2 gives 80.
                xThrownSword.xAttackPhasePlayer.xStats.iBaseDamage = 30 + SoG.CAS.DifficultyModifier * 25;
                xThrownSword.xAttackPhasePlayer.xStats.fArmorPenetration = ArmorPenetration;
                xThrownSword.xAttackPhasePlayer.xStats.iBreakingPower = 5;
                xThrownSword.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
            }

            // From Cast
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                // Event 4 leaves the prepare phase; most sub-actions enter the cast action and
                // switch to their cast animation.
                if (sSubAction == "meteor") // Meteor rain
                {
                    enCurrentAction = Action.Magic_Cast;
                    iCounter = 0;

                    xOwner.xRenderComponent.SwitchAnimation(30);
                }
                else if (sSubAction == "thorns") // Thorns
                {
                    enCurrentAction = Action.Magic_Cast;
                    iCounter = 0;

                    xOwner.xRenderComponent.SwitchAnimation(40);
                }
                else if (sSubAction == "summonPlant") // Summons plant
                {
                    enCurrentAction = Action.Magic_Cast;
                    iCounter = 0;

                    xOwner.xRenderComponent.SwitchAnimation(40);
                }
                else if (sSubAction == "lightning" || sSubAction == "helixLightning" || sSubAction == "lightningStorm") // Lightning, lightning storm, helix lightning
                {
                    enCurrentAction = Action.Magic_Cast;
                    iCounter = 0;

                    xOwner.xRenderComponent.SwitchAnimation(35);
                }
                else if (sSubAction == "ice") // Ice magic
                {
                    // Ice and fire wind only switch animation and keep their current action.
                    xOwner.xRenderComponent.SwitchAnimation(25);
                }
                else if (sSubAction == "fireWind")
                {
                    xOwner.xRenderComponent.SwitchAnimation(25);
                }
            }

            // From Slam
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {

            }

            // Sword throw - anim stops
            else if (xIns.xEvent.afAlterableValues[0] == 6)
            {
                // Event 6 ends any sword attack phase still registered.
                if (xSwordAttackPhase != null)
                    xSwordAttackPhase.UnregisterCurrent();
            }

            // End of fight flying up
            else if (xIns.xEvent.afAlterableValues[0] == 7)
            {
                xOwner.xRenderComponent.SwitchAnimation(2005); // Stunned for boss
                // Any existing shadow is unregistered before a new one is made, so only one is
                // drawn.
                if (rcShadow != null) rcShadow.Unregister();
                // The new shadow follows the boss transform on shadow layer 60 at 70% opacity and
                // 30% scale.
                rcShadow = new SoG.StaticRenderComponent(SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Papa Slime/Jump/Shadow"), xOwner.xTransform);
                SoG.Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);
                rcShadow.fAlpha = 0.7f;
                rcShadow.fScale = 0.3f;

                // The per-frame logic takes over the flight up from here.
                enCurrentAction = Action.Dying_FlyingUp;
                iCounter = 0;
            }

            // In braazlet mode
            else if (xIns.xEvent.afAlterableValues[0] == 8)
            {
                // Event 8 switches the boss into its braazlet mode.
                GoIntoBraazletMode();
            }

            // Starting moves as braazlet
            else if (xIns.xEvent.afAlterableValues[0] == 9)
            {
                // Event 9 restarts the braazlet owner on animation 0.
                xBraazletAI.xOwner.xRenderComponent.SwitchAnimation(0);
            }

            // Heal at amulet
            else if (xIns.xEvent.afAlterableValues[0] == 10)
            {
                // Event 10 heals, shakes the camera for 40 and bursts two sizes of particles 14
                // units above the boss.
                Heal();

                SoG.CAS.Camera.SetShake(40);
                SoG.Program.game._EffectMaster_CreateParticleExplosion(xOwner.xTransform.v2Pos + new Vector2(0, -14), new List<SoG.SortedAnimated.SortedAnimatedEffects> { SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall }, 30, 0, 0, 2, 7, 0.95f, 45, 8, SoG.RenderMaster.SubRenderLayer.AboveSorted);
                SoG.Program.game._EffectMaster_CreateParticleExplosion(xOwner.xTransform.v2Pos + new Vector2(0, -14), new List<SoG.SortedAnimated.SortedAnimatedEffects> { SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium }, 15, 0, 0, 1, 4, 0.95f, 45, 8, SoG.RenderMaster.SubRenderLayer.AboveSorted);
            }

            // Flash green from healing
            else if (xIns.xEvent.afAlterableValues[0] == 11)
            {
                // Event 11 adds a light green flash over the whole screen.
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.ScreenWideFlashOverlay(Color.LightGreen, 2, 2, 4, 0.7f), true);
            }
            
            // Side air dash
            else if (xIns.xEvent.afAlterableValues[0] == 12) // Hide in air
            {
                // Event 12 begins the side air dash.
                this.enCurrentAction = Action.SideAirDash_Go;
                iCounter = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 13) // Unhide in air
            {
                // Event 13 starts the climb phase of the dash and plays the jump cue.
                this.enCurrentAction = Action.SideAirDash_GoingUp;
                iCounter = 0;

                SoG.CAS.SoundSystem.PlayCue("Zhamla_IceJump_Jump", xOwner.xTransform.v2Pos);

                // The shadow, if any, drops to 10% opacity.
                if (this.rcShadow != null)
                    this.rcShadow.fAlpha = 0.1f;
            }

            // Fireorb bloom
            else if (xIns.xEvent.afAlterableValues[0] == 14) // Actually spawn fireorbs
            {
                // Event 14 expects "FireBloomDir" and "FireBloomRand" to be stored already; event
                // 15 stores them only when not a client.
                Vector2 v2Base = (Vector2)dsoVariables["FireBloomDir"];

                int iAmt = 30;
                // The spread is 0.18 of a full turn, about 1.131 radians, so each bloom turns by
                // about -0.565 to 0.565 radians from the base direction.
                float iAngleVariance = MathHelper.TwoPi * 0.18f;
                // The seeded generator must be drawn from in the same order on every role: per
                // bloom, one NextDouble for angle, one Next for blow time, one NextDouble for
                // speed.
                Random randFire = (Random)dsoVariables["FireBloomRand"];

                SoG._EnemySpells_ZhamlaFireBloom xLowestBlowAt = null;

                for (int i = 0; i < iAmt; i++)
                {
                    SoG._EnemySpells_ZhamlaFireBloom xBloom = (SoG._EnemySpells_ZhamlaFireBloom)SoG.Program.game._EntityMaster_AddNonReferentialSpellInstance(SoG.SpellCodex.SpellTypes._EnemySkill_Zhamla_FireBloom, xOwner, xOwner.xTransform.v2Pos);
                    float fVariance = -iAngleVariance / 2f + (float)randFire.NextDouble() * (iAngleVariance);

                    // The first 15 of the 30 blooms use half the spread, about -0.283 to 0.283
                    // radians, which packs them closer to the line.
                    if (i < iAmt / 2)
                    {
                        fVariance *= 0.5f;
                    }

                    xBloom.v2Dir = SoG.Utility.RotateDirectionVector(v2Base, fVariance);
                    xBloom.fAcceleration = 0.975f;
                    // Blow time is 100 to 119 frames plus the worst network delay.
                    xBloom.iBlowAt = 100 + randFire.Next(20) + iWorstNetworkDelay;

                    // The earliest bloom is tracked so that only it plays the sound; ties keep the
                    // earlier bloom.
                    if (xLowestBlowAt == null || xBloom.iBlowAt < xLowestBlowAt.iBlowAt)
                        xLowestBlowAt = xBloom;

                    xBloom.iDamage = xOwner.xBaseStats.iATK;
                    // Speed is between 1 and 4.5.
                    xBloom.fSpeed = 1 + (float)randFire.NextDouble() * (3.5f);
                    // Counters are advanced by the client delay.
                    xBloom.iCounter += SoG.CAS.ClientDelayInFrames;
                }

                xLowestBlowAt.bPlaySound = true;

                enCurrentAction = Action.ThrowFireBloom_Recover;
                iCounter = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 15) // Determine direction for the line
            {
                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    // Event 15 locks onto a player first, because the direction below reads
                    // xPlayerLockedOnto.
                    ForceLockon();

                    Vector2 v2ToPlayer = SoG.Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    dsoVariables["FireBloomDir"] = v2ToPlayer;

                    // A seed from 0 to 9999 drives a new Random, so any role given the same seed
                    // repeats the same bloom rolls.
                    int iSeed = SoG.CAS.RandomInLogic.Next(10000);
                    Random randFire = new Random(iSeed);
                    dsoVariables["FireBloomRand"] = randFire;

                    // Direction and seed are sent so clients can rebuild the same values.
                    SendClientInstruction((byte)WatcherDefinitions.FireBloomDirSeed, v2ToPlayer.X, v2ToPlayer.Y, iSeed);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 16) // Slam for animating direction
            {
                // Event 16 picks the slam animation from the stored direction; with no direction
                // stored it does nothing.
                if (dsoVariables.ContainsKey("FireBloomDir"))
                {
                    Vector2 v2Dir = (Vector2)dsoVariables["FireBloomDir"];
                    // A positive x uses 223, and zero or negative x uses 233.
                    if (v2Dir.X > 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(223);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(233);
                    }
                }
            }

            // Screenwide fireorb bloom
            else if (xIns.xEvent.afAlterableValues[0] == 17) // downAir
            {
                // Event 17 makes the boss untargetable and removes all collider groups.
                xOwner.xRenderComponent.SwitchAnimation(711);
                xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);

                xOwner.xBaseStats.bUntargetable = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 18) // Spawn pillars
            {
                // Event 18 enters recovery, then covers the home rectangle with a grid of 60 by 40
                // pillar cells.
                enCurrentAction = Action.ScreenWideFireBloom_Recover;
                iCounter = 0;

                float fPillarBottomSize = 1;
                int iPillarBottomWidth = (int)(60 * fPillarBottomSize);
                int iPillarBottomHeight = (int)(40 * fPillarBottomSize);
                // Example: a 400 by 300 rectangle gives 6 columns and 7 rows; the last column
                // absorbs the 40-unit remainder as width 100, and the last row the 20-unit
                // remainder as height 60.
                int iPillarBottomAmtWidth = recHomeRectangle.Width / iPillarBottomWidth;
                int iPillarBottomAmtHeight = recHomeRectangle.Height / iPillarBottomHeight;

                List<Rectangle> liPillars = new List<Rectangle>();
                for (int i = 0; i < iPillarBottomAmtWidth; i++)
                {
                    // The width resets for each column, so only the last column is widened.
                    int w = iPillarBottomWidth;
                    for (int j = 0; j < iPillarBottomAmtHeight; j++)
                    {
                        if (i == iPillarBottomAmtWidth - 1)
                        {
                            w = iPillarBottomWidth + (recHomeRectangle.Width % iPillarBottomWidth);
                        }

                        if (j < iPillarBottomAmtHeight - 1)
                        {
                            liPillars.Add(new Rectangle(recHomeRectangle.X + i * iPillarBottomWidth, recHomeRectangle.Y + j * iPillarBottomHeight, w, iPillarBottomHeight));
                        }
                        else
                        {
                            liPillars.Add(new Rectangle(recHomeRectangle.X + i * iPillarBottomWidth, recHomeRectangle.Y + j * iPillarBottomHeight, w, iPillarBottomHeight + (recHomeRectangle.Height % iPillarBottomHeight)));
                        }
                    }
                }

                // Each cell gets two random targets, then a third of the cell count adds extra
                // targets in random cells; 42 cells give 84 + 14 = 98 blooms.
                List<Vector2> liTargets = new List<Vector2>();
                for (int i = 0; i < liPillars.Count; i++)
                {
                    liTargets.Add(SoG.Utility.RandomizePositionInsideRectangle(liPillars[i], randScreenWideFireBloom));
                    liTargets.Add(SoG.Utility.RandomizePositionInsideRectangle(liPillars[i], randScreenWideFireBloom));
                }

                int iAmt = liPillars.Count / 3;
                for (int i = 0; i < iAmt; i++)
                {
                    // All positions and blow times draw from randScreenWideFireBloom in a fixed
                    // order.
                    liTargets.Add(SoG.Utility.RandomizePositionInsideRectangle(liPillars[randScreenWideFireBloom.Next(liPillars.Count)], randScreenWideFireBloom));
                }


                for (int i = 0; i < liTargets.Count; i++)
                {
                    SoG._EnemySpells_ZhamlaFireBloom xBloom = (SoG._EnemySpells_ZhamlaFireBloom)SoG.Program.game._EntityMaster_AddNonReferentialSpellInstance(SoG.SpellCodex.SpellTypes._EnemySkill_Zhamla_FireBloom, xOwner, xOwner.xTransform.v2Pos);

                    // Blow time is 100 to 119 frames plus the worst network delay; each bloom
                    // flies from the boss position to its target.
                    xBloom.iBlowAt = 100 + randScreenWideFireBloom.Next(20) + iWorstNetworkDelay;
                    xBloom.iDamage = xOwner.xBaseStats.iATK;
                    xBloom.v2Origin = xBloom.xTransform.v2Pos;
                    xBloom.v2Target = liTargets[i];
                    // Here the counter is set to the client delay rather than added to it.
                    xBloom.iCounter = SoG.CAS.ClientDelayInFrames;

                    // Only the first bloom plays a sound, as an interface sound.
                    if (i == 0)
                    {
                        xBloom.bPlaySound = true;
                        xBloom.bSoundIsInterface = true;
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 19) // Set randomized fireorb animation
            {
                // Event 19 chooses the fireorb animation.
                SelectScreenwideFireorbAnimation();
            }

            // Random sprite stuff
            else if (xIns.xEvent.afAlterableValues[0] == 20) // Bubble effect
            {
                // Aura effect
                Dictionary<ushort, SoG.Animation> dicBackAura = new Dictionary<ushort, SoG.Animation>
                {
                    { 0, new SoG.Animation(0, 2, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Zhamla/Spin/SpinEffect5"), new Vector2(72, 59), 4, 3, 164, 91, 0, 0, 9, SoG.Animation.LoopSettings.Loop, SoG.Animation.CancelOptions.CancelIfAlreadyPlayingThis, true, true,
                        new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.SwitchAnimation, 1)))},

                    { 1, new SoG.Animation(1, 2, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Zhamla/Spin/SpinEffect5"), new Vector2(72, 59), 4, 5, 164, 91, 0, 0, 9, SoG.Animation.LoopSettings.Loop, SoG.Animation.CancelOptions.CancelIfAlreadyPlayingThis, true, true,
                        new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.FlashRemoteOnce, 4)),
                        new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.SwitchAnimation, 1))
                    )},

                    { 2, new SoG.Animation(2, 2, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Zhamla/Spin/SpinEffect5"), new Vector2(72, 59), 4, 8, 164, 91, 0, 0, 9, SoG.Animation.LoopSettings.Loop, SoG.Animation.CancelOptions.CancelIfAlreadyPlayingThis, true, true,
                        new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.FlashRemoteOnce, 6))
                    )},                
                };

                Vector2 v2Pos = xOwner.xTransform.v2Pos;
                // Event 20 builds a three-animation aura: 0 plays once into 1, 1 loops into
                // itself, 2 is the fade that event 23 switches to.
                xSpinEffect = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(v2Pos, 0, dicBackAura));
                xSpinEffect.xRenderComponent.fVirtualHeight = 60;
                // Sharing the boss transform makes the aura follow the boss.
                xSpinEffect.xRenderComponent.xTransform = xOwner.xTransform;
                xSpinEffect.xRenderComponent.fScale = 1;
                xSpinEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(-10, -9);

                // Damage effect
                SoG._EnemySpells_ArbitraryCircularExplosion xPush = (SoG._EnemySpells_ArbitraryCircularExplosion)SoG.Program.game._EntityMaster_AddSpellInstance((SoG.SpellCodex.SpellTypes)(ushort)40014, xOwner, xOwner.xTransform.v2Pos);
                (xPush.xAttackPhasePlayer.lxCurrentColliders[0] as SoG.SphereCollider).fRadius = 76;
                (xPush.xAttackPhasePlayer.lxCurrentColliders[0] as SoG.SphereCollider).SetWarp(new Vector2(1, 0.56f));
                // The explosion waits 4 frames, lasts 30, and has breaking power 6.
                xPush.iExistFor = 30;
                xPush.iDelay = 4;
                xPush.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                xPush.xAttackPhasePlayer.xStats.fArmorPenetration = ArmorPenetration;
                xPush.xAttackPhasePlayer.xStats.iBreakingPower = 6;
                // Mounting the collider on the boss with a local offset of 20 units up makes the
                // hit area move with the boss.
                xPush.xAttackPhasePlayer.lxCurrentColliders[0].xMountTransform = xOwner.xTransform;
                xPush.xAttackPhasePlayer.lxCurrentColliders[0].xLocalTransform = new SoG.TransformComponent(new Vector2(0, -20));
                xPush.xAttackPhasePlayer.xStats.fKnockBack = 46;
                xPush.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 14;
                // Knockback is 46, or 14 on a perfect guard, and is never redistributed onto
                // shields.
                xPush.xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = SoG.AttackStats.KnockbackShieldRedistribution.NeverRedistribute;

                // During the spin move, knockback direction points from the boss toward
                // "SpinTarget", which must already be stored.
                if (enCurrentAction == Action.SpinMoveTo_Prepare || enCurrentAction == Action.SpinMoveTo_Go)
                {
                    Vector2 v2Target = (Vector2)dsoVariables["SpinTarget"];
                    Vector2 v2Dir = SoG.Utility.Normalize(v2Target - xOwner.xTransform.v2Pos);
                    xPush.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Dir;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 21) // Bubble effect fade
            {

            }
            else if (xIns.xEvent.afAlterableValues[0] == 22) // Spin speedup
            {
                // Event 22 switches to animation 85 and plays it 1.3 times as fast.
                xOwner.xRenderComponent.SwitchAnimation(85);
                xOwner.xRenderComponent.fAnimationTimeWarp = 1.3f;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 23) // Fade aura on pattern end
            {
                // Event 23 fades the aura only if one was created.
                if (xSpinEffect != null)
                {
                    xSpinEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
            }

            // Break potion
            else if (xIns.xEvent.afAlterableValues[0] == 24) // Make explosion effect
            {
                // Event 24 plays a 13-frame break effect that clamps on its last frame, at virtual
                // height 2.
                SoG.Animation xAnim = new SoG.Animation(0, 0, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Zhamla/PotionBreak/Effect"), new Vector2(46, 25), 4, 13, 89, 58, 0, 0, 13, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true);
                SoG.SortedAnimated xAnimated = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnim));
                xAnimated.xRenderComponent.fVirtualHeight = 2;
            }

            // Amulet
            else if (xIns.xEvent.afAlterableValues[0] == 25) // Start music
            {
                // Event 25 starts the amulet sound.
                StartAmaletSound();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 26) // Stop music
            {
                // Event 26 stops the amulet sound.
                StopAmaletSound();
            }
        }
    }
}
