/*
 * Drives a two-handed overhead charge skill, from the moment the player starts holding it until
 * the swing lands. Enter checks the weapon, starts the charge pose and attaches a power-ball
 * effect. Update then raises the charge level on a timer while enough EP remains, and
 * EnterNewLevel adds animations, glows and effects for each level reached. Release, called locally
 * or by a server instruction, runs ExecuteSpellCallback. That plays the swing and, except on
 * clients, builds the attack stats, spends EP and, at levels 3 and 4, spawns an overhead spell
 * instance. fFlashGrade is shared by the charging pulse in Update and the fade after the cast.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class OverheadSpellCharge : SpellCharge
    {
        /// <summary>
        /// White-flash intensity written to the "WhiteGrade" shader parameter. While charging at
        /// level 3 or higher it pulses between a minimum and a level-dependent maximum; once
        /// casting, it drops by 0.05 each tick until it reaches zero.
        /// </summary>
        public float fFlashGrade;

        /// <summary>
        /// Pulse direction for fFlashGrade: 1 while rising, -1 while falling, flipped whenever the
        /// grade passes a bound.
        /// </summary>
        public int iFlashDir = 1;

        /// <summary>
        /// Tint applied to the owner during the pulse. Detach compares the owner's colour against
        /// it to decide whether the charge tint is still in place and must be reset.
        /// </summary>
        public Color cFlashCol = Color.LightGray;

        public ItemCodex.ItemTypes enSwitchToWeapon = ItemCodex.ItemTypes.Null;

        protected ItemCodex.ItemTypes enTrueWeapon = ItemCodex.ItemTypes.Null;

        public OverheadSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier, ItemCodex.ItemTypes enSwitchToWeapon, ItemCodex.ItemTypes enTrueWeapon) : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // One EP cost per level: index L-1 is both the EP needed to climb to level L in Update
            // and the amount spent when casting at level L. For example, at level 2 Update checks
            // entry 2 to reach level 3, and a cast at level 3 removes that same entry. The
            // trailing 0 makes level 5 free to reach and to cast.
            this.liSPCosts = new List<int>
            {
                SpellVariable.GetInt(SpellVariable.Handle.Spells_HeroicSlam_EPL1),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_HeroicSlam_EPL2),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_HeroicSlam_EPL3),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_HeroicSlam_EPL4),
                0
            };
            this.enBaseSpell = SpellCodex.SpellTypes._Skill_TwoHanded_Overhead;
            this.iMaxChargeLevel = iMaxChargeLevel;
            this.enSwitchToWeapon = enSwitchToWeapon;
            this.enTrueWeapon = enTrueWeapon;
            OnConstructed();
        }

        /// <summary>
        /// Applies the visuals for the newly reached iLevel, then hands over to the base; bSend is
        /// only passed through.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            this.iChargeLevel = iLevel;
            if (iLevel == 2)
            {
                // Levels 2 to 5 each reapply the charge loop animation at 658 plus facing
                // direction, but only on the local or server side and only while the owner's
                // bMoveCancelable is set.
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                // Slows the owner's animation to 70%. Update then raises it by 0.005 per tick up
                // to 1.1, which takes about 80 ticks.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;
                // Needs the power-ball effect created in Enter. Its elapsed ticks are saved and
                // restored around the switch, so the next ball animation continues from the same
                // point instead of starting over.
                float fPassedTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fPassedTicks;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                float fPassedTicks2 = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fPassedTicks2;
                // Level 3 glow. Levels 4 and 5 build the same parameters with the fourth argument
                // raised to 2 and 3 and different SetExtraInfo values. Each new glow replaces the
                // one held in xGlowPartial.
                GlowParameters xParameters = new GlowParameters(Color.White, new Vector2(1f / 150f, 1f / 150f), 0f, 1, new float[]
                {
                    1f,
                    0.5f,
                    0.25f
                });
                xParameters.SetExtraInfo(1f, 30, 10, 0.1f, 0.5f, 130);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xParameters);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                GlowParameters xParameters2 = new GlowParameters(Color.White, new Vector2(1f / 150f, 1f / 150f), 0f, 2, new float[]
                {
                    1f,
                    0.5f,
                    0.25f
                });
                xParameters2.SetExtraInfo(1f, 30, 20, 0.2f, 0.5f, 105);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xParameters2);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
                float fPassedTicks3 = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fPassedTicks3;
                // The red buff effect follows the owner's transform and is drawn one unit above
                // the owner's virtual height. It is kept in lxAttachedEffects alongside the power
                // balls.
                IEffect iEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                iEffect.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                iEffect.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                lxAttachedEffects.Add(iEffect);
            }
            else if (iLevel == 5)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                // Level 5 only adds a stronger glow; the ball animation stays at index 3.
                GlowParameters xParameters3 = new GlowParameters(Color.White, new Vector2(1f / 150f, 1f / 150f), 0f, 3, new float[]
                {
                    1f,
                    0.5f,
                    0.25f
                });
                xParameters3.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xParameters3);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            base.EnterNewLevel(iLevel, bSend);
        }

        public override void Update()
        {
            base.Update();
            // Once detached, nothing beyond the base update runs. During the cast only the flash
            // fades; while charging, this handles level-ups and the pulse.
            if (!bDetached)
            {
                if (bInCast)
                {
                    // From the level 5 peak of 0.4 the fade takes 8 ticks, and the shader effect
                    // is cleared as soon as the grade reaches zero or below.
                    if (fFlashGrade > 0f)
                    {
                        fFlashGrade -= 0.05f;
                        xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                        xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                        if (fFlashGrade <= 0f)
                        {
                            xOwnerView.xEntity.xRenderComponent.ClearEffect();
                        }
                    }
                }
                else
                {
                    // A level-up needs all four conditions: the counter past 15 times the speed
                    // modifier (a modifier of 0.8 means more than 12 ticks), a level below the
                    // maximum, authority on this side, and EP of at least liSPCosts[iChargeLevel].
                    // Clients receive their levels through instruction 2 instead.
                    if (iCounter > 15f * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
                    {
                        iChargeLevel++;
                        // Resetting the counter makes every level wait a full interval. The level
                        // is then announced with bSend true.
                        iCounter = 0;
                        EnterNewLevel(iChargeLevel, true);
                    }
                    // Gradually undoes the level 2 slowdown.
                    if (iChargeLevel >= 2 && xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                    {
                        xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
                    }
                    if (iChargeLevel >= 3)
                    {
                        // Pulse bounds by level: level 3 swings between 0.05 and 0.2 in steps of
                        // 0.01, level 4 goes up to 0.3 in steps of 0.015, and level 5 up to 0.4 in
                        // steps of 0.02. At level 3, rising from 0.05 to 0.2 takes about 15 ticks.
                        float fMaxFlash = 0.2f;
                        float fMinFlash = 0.05f;
                        float fFlashStep = 0.01f;
                        if (iChargeLevel == 4)
                        {
                            fMaxFlash = 0.3f;
                            fFlashStep = 0.015f;
                        }
                        else if (iChargeLevel == 5)
                        {
                            fMaxFlash = 0.4f;
                            fFlashStep = 0.02f;
                        }
                        // Overshooting either bound clamps the grade to that bound and reverses
                        // the direction.
                        if (iFlashDir == 1)
                        {
                            fFlashGrade += fFlashStep;
                            if (fFlashGrade > fMaxFlash)
                            {
                                iFlashDir = -1;
                                fFlashGrade = fMaxFlash;
                            }
                        }
                        else
                        {
                            fFlashGrade -= fFlashStep;
                            if (fFlashGrade < fMinFlash)
                            {
                                iFlashDir = 1;
                                fFlashGrade = fMinFlash;
                            }
                        }
                        // Setting cColor to cFlashCol is what Detach later recognises as the
                        // charge tint.
                        xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                        xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                        xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                    }
                }
            }
        }

        /// <summary>
        /// Instruction 1 releases the charge, and Release is also what sends it. Instruction 2
        /// carries the new level in afParams[0]. It is applied only on sides that do not level up
        /// on their own, with bSend false.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            if (byInstructionID == 1)
            {
                Release();
            }
            else if (byInstructionID == 2 && !bLocalOrServer)
            {
                EnterNewLevel((int)afParams[0], false);
            }
        }

        public override void Abort()
        {
            base.Abort();
        }

        public override void Detach()
        {
            base.Detach();
            // Resets the colour only if it still equals cFlashCol, as set by Update's pulse; the
            // flash shader is cleared along with it.
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Microsoft.Xna.Framework.Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            // The charge needs a two-handed weapon in xBufferWeapon. Without one it aborts before
            // base.Enter runs and before any effect is created.
            if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded)
            {
                Abort();
                return;
            }
            // Updates the rendered weapon and makes the buffered weapon the active one before the
            // base starts the charge.
            Program.GetTheGame().xWeaponAssetLibrary.SetPRCWeapon(xOwnerView.xEntity.xRenderComponent, xOwnerView.xEquipment.DisplayWeapon.enItemType);
            xOwnerView.xEquipment.xWeapon = xOwnerView.xEquipment.xBufferWeapon;
            base.Enter(xOwnerView);
            // The start pose is 650 plus facing direction, played at speed 1 + (1 -
            // fChargeSpeedModifier). A modifier of 0.8 plays it at 1.2; a modifier of 1 plays it
            // at normal speed.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(650 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier));
            // EnterNewLevel switches these power balls between animations 1 to 3. They follow the
            // owner's transform and live in lxAttachedEffects.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
            lxAttachedEffects.Add(xefPowerBalls);
        }

        public override void Release()
        {
            // Stops a second cast once bCasted is set, which ExecuteSpellCallback does on the
            // local or server side. Otherwise Release tells clients with instruction 1, runs the
            // cast, then aborts the charge.
            if (bCasted)
            {
                return;
            }
            base.Release();
            SendClientInstruction(1, new float[0]);
            ExecuteSpellCallback();
            Abort();
        }

        /// <summary>
        /// Client-side swing that only plays the animation. Speed is 0.95, or 1.1 at levels 2 and
        /// 3, multiplied by the attack speed factor, so level 2 with a factor of 1.2 gives 1.32.
        /// Levels below 3 use 204, level 3 uses 216 and level 4 uses 232, each plus facing
        /// direction; other levels play nothing.
        /// </summary>
        public void ClientStab()
        {
            float fSwingSpeed = 0.95f;
            if (iChargeLevel == 2)
            {
                fSwingSpeed = 1.1f;
            }
            else if (iChargeLevel == 3)
            {
                fSwingSpeed = 1.1f;
            }
            fSwingSpeed *= xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;
            if (iChargeLevel < 3)
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(204 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fSwingSpeed);
            }
            else if (iChargeLevel == 3)
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(216 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fSwingSpeed);
            }
            else if (iChargeLevel == 4)
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(232 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fSwingSpeed);
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
        }

        public void TrollEffect()
        {
            // From level 2 upward, flashes the owner, resets its colour to white and spawns a cast
            // effect at the owner's position, raised by the owner's virtual height.
            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Microsoft.Xna.Framework.Color.White;
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Weapons, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        public override void ExecuteSpellCallback()
        {
            TrollEffect();
            Program.game._Player_PhysicalSpellCast(xOwnerView, iChargeLevel, enBaseSpell);
            // Clients stop after ClientStab, so damage setup, EP spending and bCasted are handled
            // only on the local or server side.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                ClientStab();
                return;
            }
            // Unlike ClientStab, the speed here stays at 0.95 times the attack speed factor at
            // every level.
            float fSwingSpeed = 0.95f;
            fSwingSpeed *= xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;
            AttackStats attackStats = null;
            _Spells_OverheadInstance _Spells_OverheadInstance = null;
            if (this.iChargeLevel < 3)
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(204 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fSwingSpeed);
                xOwnerView.xEntity.xAttackPhase.LoadAttackPhase("TwoHanded", (ushort)(204 + xOwnerView.xEntity.byAnimationDirection));
                attackStats = xOwnerView.xEntity.xAttackPhase.xStats;
            }
            else if (this.iChargeLevel == 3)
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(216 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fSwingSpeed);
                xOwnerView.xEntity.xAttackPhase.LoadAttackPhase("TwoHanded", (ushort)(216 + xOwnerView.xEntity.byAnimationDirection));
                // Level 3 adds an overhead instance at Vector2.Zero, on top of the regular
                // two-handed attack phase loaded just above.
                _Spells_OverheadInstance = (Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Spells_Overhead, xOwnerView.xEntity, Vector2.Zero, false, new float[0]) as _Spells_OverheadInstance);
                _Spells_OverheadInstance.xPlayer = xOwnerView;
                _Spells_OverheadInstance.xSpellOwner = xOwnerView.xEntity;
                _Spells_OverheadInstance.iChargeLevel = iChargeLevel;
                _Spells_OverheadInstance.fASPDFactor = xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;
                _Spells_OverheadInstance.bCastFromPerfectStance = bCastFromPerfectStance;
            }
            else if (this.iChargeLevel == 4)
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(232 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fSwingSpeed);
                // Level 4 loads no regular attack phase. The instance is placed at the owner's
                // position and gets its own AttackPhase with a sphere collider, and the owner's
                // AttackHit event is routed to the instance.
                _Spells_OverheadInstance = (Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Spells_Overhead, xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos, false, new float[0]) as _Spells_OverheadInstance);
                _Spells_OverheadInstance.xPlayer = xOwnerView;
                _Spells_OverheadInstance.xSpellOwner = xOwnerView.xEntity;
                _Spells_OverheadInstance.iChargeLevel = iChargeLevel;
                _Spells_OverheadInstance.iPowerLevel = iChargeLevel;
                _Spells_OverheadInstance.fASPDFactor = xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;
                xOwnerView.xEntity.AttackHit += _Spells_OverheadInstance.OnOwnerAttackHit;
                _Spells_OverheadInstance.xAtPhase = new AttackPhase(xOwnerView.xEntity);
                // Collider offset by facing: direction 1 gives (18, -5), 2 gives (0, 14), 3 gives
                // (-18, -5), and any other value keeps (0, -18). The radius is 16.
                Vector2 zero = new Vector2(0f, -18f);
                if (xOwnerView.xEntity.byAnimationDirection == 1)
                {
                    zero = new Vector2(18f, -5f);
                }
                else if (xOwnerView.xEntity.byAnimationDirection == 2)
                {
                    zero = new Vector2(0f, 14f);
                }
                else if (xOwnerView.xEntity.byAnimationDirection == 3)
                {
                    zero = new Vector2(-18f, -5f);
                }
                SphereCollider sphereCollider = new SphereCollider(16f, zero, xOwnerView.xEntity.xTransform, 0f, _Spells_OverheadInstance);
                sphereCollider.xAttackPhase = _Spells_OverheadInstance.xAtPhase;
                sphereCollider.bIsLarge = false;
                _Spells_OverheadInstance.bCastFromPerfectStance = bCastFromPerfectStance;
                _Spells_OverheadInstance.xAtPhase.xStats.bNonFatal = true;
                _Spells_OverheadInstance.xAtPhase.xStats.bDoesNotBreakIce = true;
                _Spells_OverheadInstance.xAtPhase.lxCurrentColliders.Add(sphereCollider);
                // The collider copies the owner's movement collider layer bits. It targets enemies
                // and the dynamic environment, and players too when PvP is enabled.
                _Spells_OverheadInstance.xAtPhase.lxCurrentColliders[0].ibitLayers = xOwnerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
                _Spells_OverheadInstance.xAtPhase.lenLayers.Add(Collider.ColliderLayers.Enemies);
                _Spells_OverheadInstance.xAtPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                {
                    _Spells_OverheadInstance.xAtPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                }
                _Spells_OverheadInstance.xAtPhase.xStats.fKnockBack = 7f;
                _Spells_OverheadInstance.xAtPhase.xStats.fSelfKnockback = 10f;
                // The instance's own hit deals 75% of ATK, truncated, so ATK 41 gives 30. It
                // cannot kill and does not break ice.
                _Spells_OverheadInstance.xAtPhase.xStats.iBaseDamage = (int)(xOwnerView.xEntity.xBaseStats.iATK * 0.75f);
                _Spells_OverheadInstance.xAtPhase.RegisterCurrent();
                xOwnerView.xEntity.xAttackPhase.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedLeft;
                if (xOwnerView.xEntity.byAnimationDirection == 3)
                {
                    xOwnerView.xEntity.xAttackPhase.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
                }
            }
            // From here on the stats of the owner's own attack phase are edited, whatever it
            // currently holds. Level 5 matches no branch above and uses the phase as it stands,
            // and the value assigned in the level below 3 branch is replaced here.
            attackStats = xOwnerView.xEntity.xAttackPhase.xStats;
            // Base damage starts at ATK, with a floor of 1.
            attackStats.iBaseDamage = xOwnerView.xEntity.xBaseStats.iATK;
            if (attackStats.iBaseDamage < 1)
            {
                attackStats.iBaseDamage = 1;
            }
            // The weapon multiplier is a percentage: 120 gives 1.2. With 100, the modifier ends at
            // 2.1 for level 1, 2.94 for level 2 (2.1 × 1.4), 1.85 for level 3, and 2.1275 for
            // levels 4 and 5 (1.85 × 1.15), before spell-level scaling.
            attackStats.fDamageModifier = xOwnerView.xEntity.Owner.xEquipment.xWeapon.iDamageMultiplier / 100f;
            if (iChargeLevel < 3)
            {
                attackStats.fDamageModifier *= 2.1f;
            }
            else
            {
                attackStats.fDamageModifier *= 1.85f;
                if (iChargeLevel == 3)
                {
                    attackStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
                }
                else
                {
                    attackStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
                    attackStats.fDamageModifier *= 1.15f;
                }
            }
            // Level 2 comes after the branch above, so it gets its own armour penetration and an
            // extra 1.4 on top of the level below 3 multiplier.
            if (iChargeLevel == 2)
            {
                attackStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
                attackStats.fDamageModifier *= 1.4f;
            }
            attackStats.iBonusCritFlat = 0;
            // The combo starter crit bonus is the talent variable times the talent's skill level,
            // truncated. Without it the bonus stays at the 0 set just above.
            if (xOwnerView.xEntity.iComboStarterActive > 0)
            {
                int iBonusCrit = (int)(SpellVariable.Get(SpellVariable.Handle.Talent_ComboStarter_ExtraCritChance) * xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Melee_ComboStarter));
                attackStats.iBonusCritFlat = iBonusCrit;
            }
            // Raises breaking power to the perfect-guard minimum; higher values are kept.
            if (bCastFromPerfectStance && attackStats.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard))
            {
                attackStats.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
            }
            // Spell-level scaling: level 5 multiplies the modifier by 1.08 and adds 15 base
            // damage, while level 1 adds 3 and leaves the modifier unchanged. For example, ATK 40
            // at spell level 2 gives a base damage of 46.
            attackStats.fDamageModifier *= 1f + 0.02f * (this.iSpellLevel - 1);
            attackStats.iBaseDamage += this.iSpellLevel * 3;
            attackStats.enAttackCategory = AttackStats.Category.Skill;
            // The game's adjustment runs last, after all the modifiers above.
            Program.game._Player_AdjustAttackStatsOfSpellOrSkill(xOwnerView, this.iChargeLevel, attackStats, this.enBaseSpell);
            // Spends the cost of the reached level, the same entry Update checked before granting
            // it.
            this.xOwnerView.xEntity.xBaseStats.RemoveEP(this.liSPCosts[this.iChargeLevel - 1]);
            this.bCasted = true;
            // Level 3 and 4 instances record the final base damage of the owner's attack. At level
            // 4 this differs from the 75% of ATK used by the instance's own collider.
            if (_Spells_OverheadInstance != null)
            {
                _Spells_OverheadInstance.iInitialDamage = attackStats.iBaseDamage;
            }
        }
    }
}
