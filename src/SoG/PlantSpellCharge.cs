/*
 * Charges the summon-plant earth spell. Update raises the charge level when enough time has passed
 * and the owner has the EP for the next level, and EnterNewLevel adds animations, glows and a
 * pulsing green flash to the caster at each level. Release sends instruction 1 and plays the
 * ending animation. ExecuteSpellCallback then spawns a new plant (a leader with two followers at
 * level 4) or teleports the owner's existing level-4 plant group, removes the EP for the reached
 * level and cleans up. The server or local player drives these steps, and remote clients follow
 * numbered instructions that mirror level changes, release and completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class PlantSpellCharge : SpellCharge
    {
        /// <summary>
        /// Current white-flash strength written to the FlashWhite shader. Update moves it between a
        /// lower and an upper bound while charging at level 3 or more, and fades it to zero once
        /// casting.
        /// </summary>
        public float fFlashGrade;
        /// <summary>
        /// Direction of the flash pulse: 1 while rising, -1 while falling.
        /// </summary>
        public int iFlashDir = 1;

        /// <summary>
        /// Tint applied while flashing. Detach resets the tint only when it still equals this
        /// value, so a color set elsewhere in the meantime is left alone.
        /// </summary>
        public Color cFlashCol = Color.Green;

        /// <summary>
        /// The cost list is indexed by charge level minus one. A cast at level L removes
        /// liSPCosts[L - 1], and Update only steps from level L to L + 1 when EP covers
        /// liSPCosts[L], the cost of the level it steps into. The fifth entry of 0 is the one read
        /// for level 5, and Enter may replace the fourth entry with the recast cost.
        /// </summary>
        public PlantSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier) : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Get costs
            liSPCosts = new List<int>() {
                SpellVariable.GetInt(SpellVariable.Handle.Spells_SummonPlant_EPL1),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_SummonPlant_EPL2),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_SummonPlant_EPL3),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_SummonPlant_EPL4),
                0};

            enBaseSpell = SpellCodex.SpellTypes._Magic_Earth_SummonPlant;
            this.iMaxChargeLevel = iMaxChargeLevel;
            bIsMagicSpell = true;

            // OnConstructed runs last, so the costs, base spell and magic flag are already set
            // when it is called.
            OnConstructed();
        }

        /// <summary>
        /// Applies the visuals of a newly reached level. Level 2 slows the caster's animation to
        /// 0.7 speed, levels 3 to 5 add a lime glow, and level 4 also attaches a red buff effect.
        /// It is called with bSend true from Update on the owning side and with false from
        /// instruction 2 on remote clients, and base.EnterNewLevel runs last with that flag.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            if (iLevel == 2)
            {
                // The 528-based charge animation, offset by facing direction, is only switched
                // when this side owns the charge and the caster's current move may be cancelled.
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                // Update raises this by 0.005 per update until it reaches 1.1, so starting from
                // 0.7 it takes 80 updates.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

                // The power-ball effect keeps its elapsed ticks across the switch, so the new
                // animation continues at the same point instead of restarting.
                float fTimePassed = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTimePassed;

            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                float fTimePassed = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTimePassed;

                // The fourth constructor argument and the SetExtraInfo values change with the
                // level: the fourth argument is 1, 2 and 3 and the last SetExtraInfo value is 130,
                // 105 and 80 for levels 3, 4 and 5.
                GlowParameters xGlowParameters = new GlowParameters(Color.White, new Vector2(0.1f / 15f, 0.1f / 15f), 0f, 1,
                    new float[] { 1f, 0.5f, 0.25f });
                xGlowParameters.SetExtraInfo(1f, 30, 10, 0.1f, 0.5f, 130);
                xGlowPartial = new GlowPartial(5, Color.LimeGreen, xGlowParameters);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                GlowParameters xGlowParameters = new GlowParameters(Color.White, new Vector2(0.1f / 15f, 0.1f / 15f), 0f, 2,
                    new float[] { 1f, 0.5f, 0.25f });
                xGlowParameters.SetExtraInfo(1f, 30, 20, 0.2f, 0.5f, 105);
                xGlowPartial = new GlowPartial(5, Color.LimeGreen, xGlowParameters);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                float fTimePassed = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTimePassed;

                // The red buff effect shares the caster's transform so it follows the caster. It
                // is drawn one height unit above the caster and kept in lxAttachedEffects with the
                // power balls.
                SortedAnimated xSA2 = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Earth, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xSA2.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                xSA2.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
                lxAttachedEffects.Add(xSA2);
            }
            else if (iLevel == 5)
            {
                GlowParameters xGlowParameters = new GlowParameters(Color.White, new Vector2(0.1f / 15f, 0.1f / 15f), 0f, 3,
                    new float[] { 1f, 0.5f, 0.25f });
                xGlowParameters.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
                xGlowPartial = new GlowPartial(5, Color.LimeGreen, xGlowParameters);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }

            base.EnterNewLevel(iLevel, bSend);

        }

        /// <summary>
        /// Once casting, this only fades any remaining flash and returns. Otherwise it advances the
        /// charge and drives the level-dependent visuals on each update.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (bInCast)
            {
                if (fFlashGrade > 0)
                {
                    // The fade takes 0.05 per update, so a flash at 0.4 is gone after 8 updates,
                    // and the effect is then cleared.
                    fFlashGrade -= 0.05f;
                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                    if (fFlashGrade <= 0f)
                    {
                        xOwnerView.xEntity.xRenderComponent.ClearEffect();
                    }
                }

                return;
            }

            // Steps one level when the counter exceeds 30 times the speed modifier and the cap is
            // not reached. That threshold is 30 with a modifier of 1 and 15 with 0.5. Only the
            // owning side steps; remote clients receive levels through instruction 2.
            if (iCounter > 30 * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel)
            {
                // liSPCosts[iChargeLevel] is the cost of casting at the next level, so a level is
                // only reached when EP could pay for a cast at it. Without enough EP the level
                // stays the same and the check repeats on later updates.
                if (bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
                {
                    iChargeLevel++;
                    iCounter = 0;
                    EnterNewLevel(iChargeLevel, true);
                }
            }

            if (iChargeLevel >= 2 && xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
            {
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
            }

            // Pulse bounds and step by level: level 3 runs from 0.05 to 0.2 in steps of 0.01,
            // level 4 up to 0.3 in 0.015 steps, and level 5 up to 0.4 in 0.02 steps. Rising from
            // 0.05 at level 3, about sixteen updates pass 0.2, and the value is clamped there
            // before turning down.
            if (iChargeLevel >= 3)
            {
                float fMaxFlashLevel = 0.2f;
                float fMinFlashLevel = 0.05f;
                float fAddPerUpdate = 0.01f;

                if (iChargeLevel == 4)
                {
                    fMaxFlashLevel = 0.3f;
                    fAddPerUpdate = 0.015f;
                }
                else if (iChargeLevel == 5)
                {
                    fMaxFlashLevel = 0.4f;
                    fAddPerUpdate = 0.02f;
                }

                if (iFlashDir == 1)
                {
                    fFlashGrade += fAddPerUpdate;
                    if (fFlashGrade > fMaxFlashLevel)
                    {
                        iFlashDir = -1;
                        fFlashGrade = fMaxFlashLevel;
                    }
                }
                else
                {
                    fFlashGrade -= fAddPerUpdate;
                    if (fFlashGrade < fMinFlashLevel)
                    {
                        iFlashDir = 1;
                        fFlashGrade = fMinFlashLevel;
                    }
                }
                // Tint, effect and grade are set on every update, so any other change to them
                // during the charge is overwritten on the next update.
                xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            }
        }

        /// <summary>
        /// Instruction IDs: 1 releases the charge (Release where this side owns it, otherwise only
        /// CleanUp), 2 carries a new level in afParams[0] for remote clients, and 3 marks the spell
        /// as cast so a later Release does nothing.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            // Spell release
            if (byInstructionID == 1)
            {
                if (bLocalOrServer)
                {
                    Release();
                }
                else
                {
                    CleanUp();
                }
            }
            else if (byInstructionID == 2)
            {
                if (!bLocalOrServer)
                {
                    EnterNewLevel((int)afParams[0], false);
                }
            }
            else if (byInstructionID == 3)
            {
                bCasted = true;
            }
        }

        public override void Abort()
        {
            base.Abort();
        }

        public override void Detach()
        {
            base.Detach();
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);

            // If the owner already has a power-level-4 plant, a level-4 cast moves that plant
            // group instead of adding one (see ExecuteSpellCallback), so the level-4 cost becomes
            // the recast cost. Only whether such a plant exists matters here.
            _Spells_PlantInstance old = null;
            foreach (ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xSpell.xSpellOwner == xOwnerView.xEntity)
                {
                    if (xSpell.iPowerLevel == 4)
                    {
                        if (xSpell is _Spells_PlantInstance)
                        {
                            old = xSpell as _Spells_PlantInstance;
                        }
                    }
                }
            }
            if (old != null)
            {
                liSPCosts[3] = SpellVariable.GetInt(SpellVariable.Handle.Spells_SummonPlant_EPL4Recast);
            }

            // Initiate 0-cast animation
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1 + (1 - fChargeSpeedModifier));

            // On-screen effect.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Earth, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // The power balls share the caster's transform and are drawn one height unit above it.
            // The opening animation above plays at speed 1 + (1 - fChargeSpeedModifier), for
            // example 1.2 for a modifier of 0.8.
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
            lxAttachedEffects.Add(xefPowerBalls);
        }

        public override void Release()
        {
            // Don't release if we've already cast
            if (bCasted) return;

            base.Release();

            // Instruction 1 tells clients to release or clean up. The 532-based ending animation
            // then plays, scaled by the caster's cast speed factor, and the charge is aborted.
            SendClientInstruction(1);
            // Cast ending animation
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(532 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, xOwnerView.xEntity.xBaseStats.fCastSPDFactor);

            Abort();
        }

        /// <summary>
        /// For charges of level 2 or more, flashes the caster, drops the green tint back to white
        /// and spawns back and front cast effects at the caster's position, each raised by the
        /// caster's virtual height on top of its own. Level-1 charges get none of this.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // If we're strong enough, release a flash.
            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;

                SortedAnimated xSA1 = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Earth_Back, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xSA1.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                SortedAnimated xSA2 = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Earth_Front, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)); 
                xSA2.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        /// <summary>
        /// Reports the cast. On the server or a non-networked game it then places the plant: a
        /// level-4 cast with an existing level-4 plant teleports that group, and any other cast
        /// spawns a new plant. The new plant either joins a nearby level-4 leader or, at level 4,
        /// becomes the leader of nearby plants. EP for the level is then removed, clients are told
        /// through instruction 3, and the charge is cleaned up.
        /// </summary>
        public override void ExecuteSpellCallback()
        {

            Program.game._Player_MagicalSpellCast(xOwnerView, iChargeLevel, enBaseSpell);

            // If we're a client, then we're being released from the server anyway.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole ==
                        NetworkHelperInterface.NetworkRole.Client)
            {
                CleanUp();
                return;
            }

            // Start plants.
            // Pick a starting speed and direction
            float fSpeed = 3f;
            // A random angle in radians (NextDouble times 2π) gives the unit direction fX, fY,
            // which is used below to nudge the spawn point away from existing plants.
            float fDegrees = (float)Program.game.randomInLogic.NextDouble();
            fDegrees *= MathHelper.TwoPi;
            float fX = (float)Math.Cos(fDegrees);
            float fY = (float)Math.Sin(fDegrees);
            Vector2 v2StartAdjust = new Vector2((int)(fX * 4), (int)(fY * 4));
            // The spawn point starts 12 units in front of the caster along the facing direction.
            v2StartAdjust = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection) * 12f;

            // The loop body runs once because of the break. Within it, each summon-plant instance
            // closer than 14 units to the current spawn point pushes the point a further step
            // along the random direction, truncated per axis. An angle of 0 gives a step of (4, 0)
            // and 45° gives (2, 2).
            int i = 10;
            while (i > 0)
            {
                foreach (ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (xSpell.enType == SpellCodex.SpellTypes._Magic_Earth_SummonPlant)
                    {
                        if (Vector2.Distance(xSpell.xTransform.v2Pos,
                            xOwnerView.xEntity.xTransform.v2Pos + v2StartAdjust) < 14f)
                        {
                            v2StartAdjust += new Vector2((int)(fX * 4), (int)(fY * 4));
                        }
                    }
                }
                break;
            }

            // Only 1 of these can be present on the field at a time. Otherwise you could charge up many and
            // never recast because you could cover up the one with 4 seconds left.
            _Spells_PlantInstance old = null;
            if (iChargeLevel == 4)
            {
                foreach (ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (xSpell.xSpellOwner == xOwnerView.xEntity)
                    {
                        if (xSpell.iPowerLevel == 4)
                        {
                            if (xSpell is _Spells_PlantInstance)
                            {
                                old = xSpell as _Spells_PlantInstance;
                            }
                        }
                    }
                }
            }

            // The group keeps its shape. The leader is told to teleport to the new spot, and each
            // follower is shifted by the same offset, so a follower 10 units left of the old
            // leader lands 10 units left of the new spot.
            if (old != null)
            {
                Vector2 v2NewPos = xOwnerView.xEntity.xTransform.v2Pos + v2StartAdjust;

                // Setting the teleport makes this just look like we did.
                old.v2TeleportWhenAble = v2NewPos;

                // arrPoses holds the followers' current positions plus the new leader spot as its
                // last entry. Only the followers are adjusted; the leader spot stays in the list
                // as an obstacle for them.
                List<Vector2> arrPoses = new List<Vector2>();
                for (int zz = 0; zz < old.lxEntourage.Count; zz++)
                {
                    arrPoses.Add(old.lxEntourage[zz].xTransform.v2Pos);
                }
                arrPoses.Add(v2NewPos);

                // Make sure this is not within a wall or another.
                for (int zz = 0; zz < arrPoses.Count - 1; zz++)
                {
                    // Max attempts to reposition.
                    int _max = 0;

                    // Relative to new center.
                    arrPoses[zz] = v2NewPos + (arrPoses[zz] - old.xTransform.v2Pos);
                    // A follower that fails the checks is pushed outward from the new center along
                    // this direction in 4-unit steps.
                    Vector2 random_dir = Utility.Normalize(arrPoses[zz] - v2NewPos);
                    // Allows up to 10 attempts. A position fails if it hits static collision
                    // (radius 2, on the old plant's layer) or, during the first 7 attempts, lies
                    // within 14 units of another entry. Entries after the current one still hold
                    // their pre-teleport positions when compared. On the tenth failure the
                    // follower is placed 5 units from the center in a random direction, and that
                    // spot is used without another check.
                    while (_max < 10)
                    {
                        bool bProblem = false;

                        // Check walls and the others.
                        for (int l = 0; l < arrPoses.Count; l++ )
                        {
                            if (zz != l)
                            {
                                if (Program.game._CollisionMaster_CheckVsStatic(arrPoses[zz], 2f, old.iBitCurrentLayer) ||
                                    (_max < 7 && Vector2.Distance(arrPoses[zz], arrPoses[l]) < 14f))
                                {
                                    bProblem = true;
                                    break;
                                }
                            }
                        }

                        if (bProblem == false) break;

                        // Otherwise, adjust.
                        _max++;

                        // Spread them.
                        arrPoses[zz] += random_dir * 4f;
                        if (_max == 10)
                        {
                            // Gives up trying to avoid others, just re-centers.
                            arrPoses[zz] = v2NewPos +
                                Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 5f;
                        }
                    }

                    // The follower's final spot is stored in v2TeleportWhenAble, the same way as
                    // the leader's.
                    old.lxEntourage[zz].v2TeleportWhenAble = arrPoses[zz];
                }
            }
            else
            {
                // Spawn new seed.
                _Spells_PlantInstance xPlant = (_Spells_PlantInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(
                    SpellCodex.SpellTypes._Magic_Earth_SummonPlant, xOwnerView.xEntity,
                    xOwnerView.xEntity.xTransform.v2Pos + v2StartAdjust, true, 
                    xOwnerView.xEntity.xRenderComponent.fVirtualHeight, iChargeLevel);

                // Copies the caster's MATK and the spell level onto the plant. SetInfo is called
                // only after the charge and power levels are set as well.
                xPlant.iOwnerMATK = xOwnerView.xEntity.xBaseStats.iMATK;
                xPlant.iSpellLvl = iSpellLevel;

                // Correct--this doesn't tell him to get stronger.
                // Power level does.
                xPlant.iChargeLevel = iChargeLevel;
                xPlant.iPowerLevel = iChargeLevel;

                xPlant.SetInfo();

                // Level 2, weaker plants
                // get lowered penetration.
                if (iChargeLevel == 2)
                {
                    // This is written after SetInfo, so it is the last armor penetration value set
                    // for level-2 plants.
                    xPlant.xAttackPhaseEnemy.xStats.fArmorPenetration = SpellVariable.Get(
                        SpellVariable.Handle.Spells_StandardArPen_Level2);
                }
                

                // The plant takes the caster's current collider layer. A later teleport of this
                // plant checks walls on the layer stored here.
                xPlant.iBitCurrentLayer = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;

                // Set Spell Owner
                xPlant.xSpellOwner = xOwnerView.xEntity;

                // Set velocity
                xPlant.fVelocity = fSpeed;

                // Set direction
                xPlant.v2Direction = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);


                // A level-4 plant spawns two followers 5 units from the spawn point in random
                // directions. The followers are level 1, get an iToLive of Int32.MaxValue - 1,
                // keep 20% of their base damage truncated (50 becomes 10), and take level-4 armor
                // penetration.
                if (iChargeLevel == 4)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        _Spells_PlantInstance xEntourage = (_Spells_PlantInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(
                        SpellCodex.SpellTypes._Magic_Earth_SummonPlant, xOwnerView.xEntity,
                            xOwnerView.xEntity.xTransform.v2Pos + v2StartAdjust + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 5,
                            true, xOwnerView.xEntity.xRenderComponent.fVirtualHeight, iChargeLevel);

                        xEntourage.iOwnerMATK = xOwnerView.xEntity.xBaseStats.iMATK;
                        xEntourage.iSpellLvl = iSpellLevel;

                        xEntourage.iChargeLevel = 1;
                        xEntourage.iPowerLevel = 1;
                        xEntourage.SetInfo();

                        xEntourage.iToLive = Int32.MaxValue - 1;
                        xEntourage.xAttackPhaseEnemy.xStats.iBaseDamage = (int)(xEntourage.xAttackPhaseEnemy.xStats.iBaseDamage * 0.2f);
                        xEntourage.xAttackPhaseEnemy.xStats.fArmorPenetration = SpellVariable.Get(
                            SpellVariable.Handle.Spells_StandardArPen_Level4);
                    }

                    // Every other plant instance of this owner within the leader radius of the new
                    // plant is empowered and added to its entourage. This can include plants cast
                    // earlier, and the two followers if the spawn call has already put them into
                    // the active instance list.
                    foreach (ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                    {
                        if (xSpell != xPlant)
                        {
                            if (xSpell.xSpellOwner == xOwnerView.xEntity)
                            {
                                if (xSpell is _Spells_PlantInstance)
                                {
                                    if (Vector2.Distance(xSpell.xTransform.v2Pos, xPlant.xTransform.v2Pos) <
                                        SpellVariable.Get(SpellVariable.Handle.Spells_SummonPlant_LeaderEffectRadius))
                                    {
                                        (xSpell as _Spells_PlantInstance).Empower();

                                        xPlant.lxEntourage.Add(xSpell as _Spells_PlantInstance);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A plant below level 4 looks for the owner's level-4 plant, taking the last
                    // one found if there are several. If the new plant is within that plant's
                    // leader radius, it is empowered and added to that leader's entourage.
                    foreach (ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                    {
                        if (xSpell.xSpellOwner == xOwnerView.xEntity)
                        {
                            if (xSpell.iPowerLevel == 4)
                            {
                                if (xSpell is _Spells_PlantInstance)
                                {
                                    old = xSpell as _Spells_PlantInstance;
                                }
                            }
                        }
                    }
                    if (old != null)
                    {
                        if (Vector2.Distance(old.xTransform.v2Pos, xPlant.xTransform.v2Pos) <
                                SpellVariable.Get(SpellVariable.Handle.Spells_SummonPlant_LeaderEffectRadius))
                        {
                            xPlant.Empower();

                            old.lxEntourage.Add(xPlant);
                        }
                    }
                }


                // Reset Virtual height
                xPlant.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                // We changed VirtualHeight after creation, so we must inform render master.
                xPlant.xRenderComponent.bReSortHeight = true;


                // Release flags
                bCasted = true;
            }

            // Spell costs
            xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);

            // Make show we're good
            SendClientInstruction(3);

            CleanUp();
        }


    }
}
