/*
 * Drives the charge-up and release of the two-handed whirlslash. Enter checks for a two-handed
 * weapon and attaches a power-ball effect. Update raises the charge level over time while the
 * owner has enough EP, and EnterNewLevel layers animation, glow and effect changes for each level.
 * Release sends the final level to peers and calls ExecuteSpellCallback, which picks the spin
 * animation, builds the attack stats and, from level 3 up, spawns a spin spell instance. The
 * server reserves an instance ID in AfterServerCreationMessageSent and sends it as instruction 5,
 * so remote copies replaying the cast through ClientStab create their instance under the same ID.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// A spell charge for the whirlslash (Spin) spell.
    /// </summary>
    public class SpinSpellCharge : SpellCharge
    {
        /// <summary>
        /// Strength passed to the FlashWhite shader as WhiteGrade. It pulses while charging at
        /// level 3 or higher and fades by 0.05 per update once casting.
        /// </summary>
        public float fFlashGrade = 0f;
        /// <summary>
        /// Direction of the pulse: 1 while fFlashGrade climbs, -1 while it falls.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint applied to the owner while pulsing. Detach compares against it to tell whether this
        /// charge still sets the owner's color.
        /// </summary>
        public Microsoft.Xna.Framework.Color cFlashCol = Microsoft.Xna.Framework.Color.LightGray;

        /// <summary>
        /// The item we will switch to if this spell is supposed to redirect the DislayWeapon
        /// </summary>
        public ItemCodex.ItemTypes enSwitchToWeapon = ItemCodex.ItemTypes.Null;
        /// <summary>
        /// The weapon we will switch to if spell costs are not payed fully
        /// </summary>
        protected ItemCodex.ItemTypes enTrueWeapon = ItemCodex.ItemTypes.Null;

        /// <summary>
        /// Creates a new spell charge for the whirlslash (Spin) spell.
        /// </summary>
        /// <param name="iStartLevel">The starting charge strength.</param>
        /// <param name="iMaxChargeLevel">The maximum charge strength possible with available mana.</param>
        /// <param name="fChargeSpeedModifier">The speed at which the charge is performed. (1.0f = 100% speed).</param>
        public SpinSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier, ItemCodex.ItemTypes enSwitchToWeapon, ItemCodex.ItemTypes enTrueWeapon)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            #region Ok

            // Indexed by charge level. Update checks entry [iChargeLevel] before moving up a
            // level, and the cast removes entry [iChargeLevel - 1], so both refer to the cost of
            // the level being entered or held. The trailing 0 means the step from level 4 to 5
            // needs no EP, leaving only iMaxChargeLevel to limit it.
            this.liSPCosts = new System.Collections.Generic.List<int>()
            {
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Whirlslash_EPL1),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Whirlslash_EPL2),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Whirlslash_EPL3),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Whirlslash_EPL4),
                0
            };

            // Passed to the physical-cast and stat-adjust calls in ExecuteSpellCallback.
            this.enBaseSpell = SpellCodex.SpellTypes._Skill_TwoHanded_Spin;

            this.iMaxChargeLevel = iMaxChargeLevel;

            this.enSwitchToWeapon = enSwitchToWeapon;
            this.enTrueWeapon = enTrueWeapon;

            // Called last, after the costs, base spell and weapon fields are set.
            this.OnConstructed();

            #endregion
        }

        /// <summary>
        /// Functionality invoked when entering a new charge level is called.
        /// </summary>
        /// <param name="iLevel">The charge level we are entering.</param>
        /// <param name="bSend">Whether or not to notify the networking system about this transition. (Set to false if receiving from the client).</param>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            #region Effects

            // 1 is just normal.
            if (iLevel == 2)
            {
                // Only the local or server copy restarts the owner's charge animation, and only
                // while the current move is cancelable. The facing direction byte is added to the
                // animation ID.
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                // Slows the owner's animation to 70%. Update then raises it by 0.005 per frame
                // until it passes 1.1, about 80 updates later.
                this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.70f;

                // The passed ticks are saved and restored around the switch, so the power balls
                // move to the next-level animation without restarting their timing.
                var OldTicks = ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).fPassedTicks;
                ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).fPassedTicks = OldTicks; 
            }
            else if (iLevel == 3)
            {
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                var OldTicks = ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).fPassedTicks;
                ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).fPassedTicks = OldTicks; 

                // Level 3 adds the first owner glow. Levels 4 and 5 build the same kind of glow
                // with a larger fourth argument and different extra-info values.
                GlowParameters glowcolor = new GlowParameters(Microsoft.Xna.Framework.Color.White, new Vector2(0.0066666666f), 0f, 1, new float[] { 1f, 0.5f, 0.25f });
                glowcolor.SetExtraInfo(1, 30, 10, 0.1f, 0.5f, 130);
                // xGlowPartial is reassigned at each of levels 3, 4 and 5, so it refers only to
                // the most recent glow.
                this.xGlowPartial = new GlowPartial(5, Microsoft.Xna.Framework.Color.LightGray, glowcolor);
                this.xOwnerView.xEntity.AddSmallGlow(this.xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                GlowParameters glowcolor = new GlowParameters(Microsoft.Xna.Framework.Color.White, new Vector2(0.0066666666f), 0f, 2, new float[] { 1f, 0.5f, 0.25f });
                glowcolor.SetExtraInfo(1, 30, 20, 0.2f, 0.5f, 105);
                this.xGlowPartial = new GlowPartial(5, Microsoft.Xna.Framework.Color.LightGray, glowcolor);
                this.xOwnerView.xEntity.AddSmallGlow(this.xGlowPartial);

                var OldTicks = ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).fPassedTicks;
                ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).fPassedTicks = OldTicks; 
                // Only level 4 adds this red buff effect, which sits on top of the power balls.
                SortedAnimated aRedChargedBuff = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                aRedChargedBuff.xRenderComponent.xTransform = this.xOwnerView.xEntity.xTransform;
                aRedChargedBuff.xRenderComponent.fVirtualHeight = this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                // Registered with the other attached effects, as the power balls are in Enter.
                this.lxAttachedEffects.Add(aRedChargedBuff);
            }
            else if (iLevel == 5){
                // Level 5 does not switch the power-ball animation again. It only restarts the
                // owner animation and adds the strongest glow.
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                GlowParameters glowcolor = new GlowParameters(Microsoft.Xna.Framework.Color.White, new Vector2(0.0066666666f), 0f, 3, new float[] { 1f, 0.5f, 0.25f });
                glowcolor.SetExtraInfo(1, 30, 30, 0.3f, 0.6f, 80);
                this.xGlowPartial = new GlowPartial(5, Microsoft.Xna.Framework.Color.LightGray, glowcolor);
                this.xOwnerView.xEntity.AddSmallGlow(this.xGlowPartial);
            }


            #endregion
            // Runs after this level's visual changes, with bSend passed on so the base decides
            // whether to notify peers.
            base.EnterNewLevel(iLevel, bSend);
        }

        /// <summary>
        /// Performs per-frame updates.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // The detached check follows base.Update, so nothing below touches the owner once the
            // charge is detached.
            if (this.bDetached) return;

            // Once casting has started, charging stops and the only work left is fading the flash.
            if (this.bInCast)
            {
                if (this.fFlashGrade > 0f)
                {
                    // From the level-5 peak of 0.4, this reaches zero in eight updates, after
                    // which the effect is cleared.
                    this.fFlashGrade -= 0.05f;

                    this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;
                    if (this.fFlashGrade <= 0f)
                        this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
                }

                return;
            }

            // Moving up needs four things at once: a counter above 15 × fChargeSpeedModifier, a
            // level below the maximum, the local or server copy, and owner EP of at least
            // liSPCosts[iChargeLevel]. With a modifier of 0.8 the counter must exceed 12. EP is
            // only checked here, not spent.
            if (iCounter > 15f * this.fChargeSpeedModifier && this.iChargeLevel < this.iMaxChargeLevel && this.bLocalOrServer && this.xOwnerView.xEntity.xBaseStats.iEP >= this.liSPCosts[this.iChargeLevel])
            {
                this.iChargeLevel++;
                // Resetting the counter makes each level wait the full interval again.
                this.iCounter = 0;
                // Passing true lets the base notify peers. Remote copies replay level changes
                // through instruction 2 in InstructionsFromServer.
                this.EnterNewLevel(this.iChargeLevel, true);
            }
            
            if (this.iChargeLevel >= 2)
            {
                if (this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                    this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
            }

            if (this.iChargeLevel >= 3)
            {
                // Pulse bounds per level: level 3 swings between 0.05 and 0.2 in steps of 0.01,
                // level 4 rises to 0.3 in steps of 0.015, and level 5 rises to 0.4 in steps of
                // 0.02.
                float fHighThreshold = 0.2f, fLowThreshold = 0.05f, fChange = 0.01f;
                if (this.iChargeLevel == 4)
                {
                    fHighThreshold = 0.3f;
                    fChange = 0.015f;
                }
                else if (this.iChargeLevel == 5)
                {
                    fHighThreshold = 0.4f;
                    fChange = 0.02f;
                }

                // At level 3, climbing from 0.05 takes about 16 updates to pass 0.2. There the
                // grade is clamped to the bound and the direction flips, and falling back works
                // the same way at the low bound.
                if (this.iFlashDir == 1)
                {
                    this.fFlashGrade += fChange;
                    if (this.fFlashGrade > fHighThreshold)
                    {
                        this.iFlashDir = -1;
                        this.fFlashGrade = fHighThreshold;
                    }
                }
                else
                {
                    this.fFlashGrade -= fChange;
                    if (this.fFlashGrade < fLowThreshold)
                    {
                        this.iFlashDir = 1;
                        this.fFlashGrade = fLowThreshold;
                    }
                }
                // The tint, effect and grade are reapplied on every update while charged at level
                // 3 or higher.
                this.xOwnerView.xEntity.xRenderComponent.cColor = this.cFlashCol;
                this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;
            }
        }

        /// <summary>
        /// Gives the charge class the ability to give commands to the client.
        /// </summary>
        /// <param name="byInstructionID">An identifier for the instruction.</param>
        /// <param name="afParams">Parameters for the instruction.</param>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            // Release and level instructions are acted on only by copies that are neither local
            // nor server, since those copies already ran these steps themselves.
            if (byInstructionID == 1 && !this.bLocalOrServer)//OnRelease
            {
                // The server's final level is taken before Release, so the replayed cast uses the
                // same strength.
                this.iChargeLevel = (int)afParams[0];
                this.Release();
            }
            else if (byInstructionID == 2 && !this.bLocalOrServer)//OnEnterNewLevel
            {
                this.EnterNewLevel((int)afParams[0], false);
            }
            else if (byInstructionID == 5)//We received the reserved ID
            {
                this.bReceivedReservedID = true;
                // The parameter order matches AfterServerCreationMessageSent: the reserved ID
                // first, then the owner's attack speed factor.
                this.fClientReceivedASPDFactor = afParams[1];
                this.iReservedID = (ushort)afParams[0];
            }
        }
        /// <summary>
        /// Set by instruction 5. Release refuses to cast on a remote copy until it is true, and
        /// ExecuteSpellCallback builds a fallback ID when it is false.
        /// </summary>
        public bool bReceivedReservedID = false;
        public ushort iReservedID = 0;
        /// <summary>
        /// Attack speed factor sent by the server alongside the reserved ID.
        /// </summary>
        float fClientReceivedASPDFactor = 1f;

        public override void Abort()
        {
            base.Abort(); 
        }

        public override void Detach()
        {
            base.Detach();

            // Return colors to normal in case the time to flash this spells charges was shorter than the charge time of the strongest charge.
            if (this.xOwnerView.xEntity.xRenderComponent.cColor == this.cFlashCol)
            {
                this.xOwnerView.xEntity.xRenderComponent.cColor = Microsoft.Xna.Framework.Color.White;
                this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        /// <summary>
        /// Defines what happens when we start charging this spell.
        /// </summary>
        /// <param name="xOwnerView"></param>
        public override void Enter(PlayerView xOwnerView)
        {
            // Only the buffered weapon counts, and only if it is two-handed. Anything else aborts
            // before any state or effect is set up.
            WeaponInfo xPlayerTwoHanded = xOwnerView.xEquipment.xBufferWeapon != null && xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.TwoHanded ? xOwnerView.xEquipment.xBufferWeapon : null;
            if (xPlayerTwoHanded == null)
            {
                Abort();
                return;
            }

            // The render component's weapon graphics follow the displayed weapon's item type.
            Program.GetTheGame().xWeaponAssetLibrary.SetPRCWeapon(xOwnerView.xEntity.xRenderComponent, xOwnerView.xEquipment.DisplayWeapon.enItemType);

            // The buffered two-handed weapon becomes the equipped xWeapon before base.Enter runs.
            // The charge animation then plays at 1 + (1 - fChargeSpeedModifier), which is 1.2 for
            // a modifier of 0.8.
            xOwnerView.xEquipment.xWeapon = xOwnerView.xEquipment.xBufferWeapon;

            //Stuff from the base class
            base.Enter(xOwnerView);

            // Steer animations.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(650 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - this.fChargeSpeedModifier));

            //PARTICLE EFFECT
            this.xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // The power balls share the owner's transform and sit one unit of virtual height above
            // the owner. EnterNewLevel later switches their animation per level.
            this.xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            this.xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
            // Kept in lxAttachedEffects together with the level-4 red buff effect.
            this.lxAttachedEffects.Add(this.xefPowerBalls);
        }

        public override void AfterServerCreationMessageSent()
        {
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Only non-client roles take an ID from the shared pool. The post-increment hands
                // out the current value and advances the pool.
                this.iReservedID = ISpellInstance.iIDPool++;
                this.SendClientInstruction(5, this.iReservedID, xOwnerView.xEntity.xBaseStats.fAttackSPDFactor);
            }
        }

        public override void Release()
        {
            // Prevents a second release once the cast has begun or finished.
            if (this.bCasted || this.bInCast) return;

            // A remote copy that never got its reserved ID fades its effects and stops rather than
            // casting.
            if (!this.bLocalOrServer && !this.bReceivedReservedID)
            {
                if (CAS.DebugAssert(true))
                    CAS.AddChatMessage("Intercept!");
                this.FadeOutBaseEffects();
                return;
            }
            //Stuff (Sending to the server)

            base.Release();
            // Instruction 1 carries the charge level so remote copies can replay the release.
            this.SendClientInstruction(1, iChargeLevel);

            // Release the charged cast.
            this.ExecuteSpellCallback();
            // Abort runs only after ExecuteSpellCallback has loaded the attack and created any
            // spell instance.
            this.Abort();
        }

        public void ClientStab()
        {
            // ClientStab is the remote-copy path. It plays the same spin animation scaled by
            // attack speed, but builds no attack stats and spends no EP.
            float p = this.xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;
            // Levels below 3 only play the animation and return, so no spell instance is created
            // for them.
            if (this.iChargeLevel < 3)//0,1 spin
            {
                this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(208 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, p);
                return;
            }
            else if (this.iChargeLevel == 3)//2 spin
            {
                this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(280 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, p);
            }
            else //3 spin
            {
                this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(284 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, p);
            }

            // Created under iReservedID so it matches the instance the server made for the same
            // cast.
            _Spells_SpinInstance xSpellInstance = (_Spells_SpinInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(this.iReservedID, SpellCodex.SpellTypes._Skill_TwoHanded_Spin, this.xOwnerView.xEntity, Vector2.Zero, false);

            xSpellInstance.xPlayer = xOwnerView;
            xSpellInstance.xSpellOwner = xOwnerView.xEntity;
            xSpellInstance.iChargeLevel = xSpellInstance.iPowerLevel = this.iChargeLevel;
            xSpellInstance.iBonusSpins = SpellVariable.GetInt(SpellVariable.Handle.Spells_Whirlslash_ExtraSpinsAtGoldCharge);
            xSpellInstance.fASPDFactor = xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;

            // At level 4 the running spin animation becomes move-cancelable.
            if (this.iChargeLevel == 4)
            {
                this.xOwnerView.xEntity.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable = true;
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
        }

        public void TrollEffect()
        {
            // Level 1 and below release without the flash and the cast effect.
            if (this.iChargeLevel >= 2)
            {
                this.xOwnerView.xEntity.SetWhateverFlash(10, 5);
                this.xOwnerView.xEntity.xRenderComponent.cColor = Microsoft.Xna.Framework.Color.White;

                // The cast effect starts at the owner's position, and its own virtual height is
                // raised by the owner's.
                SortedAnimated xAnim = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Weapons, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xAnim.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        public override void ExecuteSpellCallback()
        {
            this.TrollEffect();
            Program.game._Player_PhysicalSpellCast(this.xOwnerView, this.iChargeLevel, this.enBaseSpell);
            // Remote copies stop after the visual part. They settle an ID, play the spin through
            // ClientStab and skip damage, EP and attack-stat setup.
            if (!this.bLocalOrServer)
            {
                if (!this.bReceivedReservedID)
                {
                    // The fallback ID is 35000 plus the next pool value, and taking it also
                    // advances the pool.
                    this.iReservedID = (ushort)(35000 + ISpellInstance.iIDPool++);//This can happen when we first cast it, on the client, but we have comm errors.
                    if (CAS.DebugAssert(true))
                        CAS.AddChatMessage("WHAT HAD TO GUESS THE ID MATE: " + this.iReservedID);
                }

                this.ClientStab();
                return;
            }

            float fAnimaAtkSpdFactorForThereWasSomethingWrong = xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;
            // Damage multiplier by level: 1.35 for level 1 and below, 2.0925 for level 2, 1.2 for
            // level 3, and 0.65 for level 4 and up.
            float fDMGMul = 1.35f;

            if (this.iChargeLevel == 2)
            {
                fDMGMul = 2.0925f;
            }

            bool bNonFatal = false;
            _Spells_SpinInstance xSpellInstance = null;
            // Each branch plays an animation and loads the attack phase with the same ID, so the
            // stats read below come from that phase.
            if (iChargeLevel < 3)//0,1 spin
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(208 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fAnimaAtkSpdFactorForThereWasSomethingWrong);
                this.xOwnerView.xEntity.xAttackPhase.LoadAttackPhase("TwoHanded", (ushort)(208 + this.xOwnerView.xEntity.byAnimationDirection));
            }
            else //2,3 spin
            {
              
                if (this.iChargeLevel == 3)//2 spin
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(280 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fAnimaAtkSpdFactorForThereWasSomethingWrong);
                    this.xOwnerView.xEntity.xAttackPhase.LoadAttackPhase("TwoHanded", (ushort)(280 + this.xOwnerView.xEntity.byAnimationDirection));
                    fDMGMul = 1.2f;
                }
                else //3 spin
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(284 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fAnimaAtkSpdFactorForThereWasSomethingWrong);
                    this.xOwnerView.xEntity.xAttackPhase.LoadAttackPhase("TwoHanded", (ushort)(284 + this.xOwnerView.xEntity.byAnimationDirection));
                    fDMGMul = 0.65f;
                }
                // A server or host registers the instance under the reserved ID. A client-role
                // caster gets a temporary instance marked as client-owned.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    xSpellInstance = (_Spells_SpinInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(this.iReservedID, SpellCodex.SpellTypes._Skill_TwoHanded_Spin, this.xOwnerView.xEntity, Vector2.Zero, false);
                else
                {
                    xSpellInstance = (_Spells_SpinInstance)Program.GetTheGame()._EntityMaster_AddTemporarySpellInstance(SpellCodex.SpellTypes._Skill_TwoHanded_Spin, xOwnerView.xEntity, Vector2.Zero);
                    xSpellInstance.bClientIsOwner = true;
                }

                xSpellInstance.byTemporaryClientID = this.byClientIDForTemporarySpell;
                xSpellInstance.bCastFromPerfectStance = this.bCastFromPerfectStance;
                xSpellInstance.xPlayer = this.xOwnerView;
                xSpellInstance.xSpellOwner = this.xOwnerView.xEntity;
                xSpellInstance.iChargeLevel = xSpellInstance.iPowerLevel = this.iChargeLevel;
                xSpellInstance.iBonusSpins = SpellVariable.GetInt(SpellVariable.Handle.Spells_Whirlslash_ExtraSpinsAtGoldCharge);
                xSpellInstance.fASPDFactor = this.xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;
            

                // Level 4 hooks the owner's hits to the instance and adds a move speed buff built
                // from 100 and the attack speed factor, which the instance keeps in xSpeedBuff.
                if (this.iChargeLevel == 4)
                {
                    this.xOwnerView.xEntity.AttackHit += xSpellInstance.OnOwnerAttackHit;
                    BaseStats.BuffFloat xBuff = new BaseStats.BuffFloat(100, this.xOwnerView.xEntity.xBaseStats.fAttackSPDFactor);
                    this.xOwnerView.xEntity.xBaseStats.AddPercentageMoveSpeedBuff(xBuff, true);
                    xSpellInstance.xSpeedBuff = xBuff;
                }
                // Only the multi-spin branch sets this, so the single-spin attack keeps bNonFatal
                // false.
                bNonFatal = true;//Non-fatal initial
            }

            
            
            // Read from the attack phase loaded in the branch above, so LoadAttackPhase must run
            // before this line.
            AttackStats xAttack = this.xOwnerView.xEntity.xAttackPhase.xStats;
            xAttack.iBaseDamage = this.xOwnerView.xEntity.xBaseStats.iATK;
            // Base damage is at least 1, even with zero or negative ATK.
            if (xAttack.iBaseDamage < 1) xAttack.iBaseDamage = 1;
            xAttack.fDamageModifier = this.xOwnerView.xEntity.Owner.xEquipment.xWeapon.iDamageMultiplier / 100.0f;   //A staff can, in theory, have 0 damage multiplier.
            xAttack.fDamageModifier *= fDMGMul;
            xAttack.bNonFatal = bNonFatal;

            // Reset on each cast and set again only while a combo starter is active.
            xAttack.iBonusCritFlat = 0;
            if (this.xOwnerView.xEntity.iComboStarterActive > 0)
            {
                // The bonus is the talent variable times the skill level, truncated to an int.
                int iExtra = (int)(SpellVariable.Get(SpellVariable.Handle.Talent_ComboStarter_ExtraCritChance) * this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Melee_ComboStarter));
                xAttack.iBonusCritFlat = iExtra;
            }

            if (this.iChargeLevel == 2)
            {
                // Armor penetration is set only for levels 2 to 4. Other levels leave the field
                // untouched here.
                xAttack.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
            }
            else if (this.iChargeLevel == 3)
            {
                xAttack.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
            }
            else if (this.iChargeLevel == 4)
            {
                xAttack.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
            }

            // Worked example: ATK 50, a weapon multiplier of 120, charge level 2 and spell level 3
            // give a modifier of 1.2 × 2.0925 × 1.04 ≈ 2.61 and base damage 50 + 6 = 56, before
            // the adjust call. Spell level 1 adds no modifier bonus but still adds 2 damage.
            xAttack.fDamageModifier *= 1f + 0.02f * (iSpellLevel - 1f);
            xAttack.iBaseDamage += this.iSpellLevel * 2;

            // A cast from perfect stance raises breaking power to at least the configured minimum
            // and never lowers it.
            if (this.bCastFromPerfectStance == true && xAttack.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard))
            {
                xAttack.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
            }

            xAttack.enAttackCategory = AttackStats.Category.Skill;

            // Runs after every change to the stats made in this method.
            Program.game._Player_AdjustAttackStatsOfSpellOrSkill(this.xOwnerView, this.iChargeLevel, xAttack, this.enBaseSpell);

            // Only non-client roles spend EP, using the cost of the level held,
            // liSPCosts[iChargeLevel - 1].
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                this.xOwnerView.xEntity.xBaseStats.RemoveEP(this.liSPCosts[this.iChargeLevel - 1]);

            this.bCasted = true;

            // The instance exists only for level 3 and up. It records the base damage as it stands
            // after the adjust call.
            if (xSpellInstance != null)
            {
                xSpellInstance.iInitialDamage = xAttack.iBaseDamage;
            }
        }
    }
}
