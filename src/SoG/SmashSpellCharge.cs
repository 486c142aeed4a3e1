/*
 * Runs the charge-up of the two-handed Smash skill and turns its release into the attack. Update
 * raises the charge level on a timer while the owner has enough EP, and each new level goes
 * through EnterNewLevel, which swaps animations, adds glows and effects, and from level 2 may
 * place a SmashBall ahead of the owner. Release sends instruction 1 to remote copies, runs
 * ExecuteSpellCallback and then Abort. ExecuteSpellCallback builds a _Spells_SmashInstance with
 * damage, breaking power and layers taken from the charge, except on clients, which only play the
 * stab animation. The owner's render component is shared state: the pulsing white flash is set
 * each update and cleared again in Detach.
 */
namespace SoG
{
    public class SmashSpellCharge : SpellCharge
    {
        /// <summary>
        /// White-flash strength written into the FlashWhite shader's WhiteGrade parameter; it
        /// pulses while charging at level 3 or higher and fades by 0.05 per update once the cast
        /// has started.
        /// </summary>
        public float fFlashGrade;

        public DelegateRenderComponent rcDelegate;
        /// <summary>
        /// Direction of the flash pulse: 1 while fFlashGrade rises toward the cap, -1 while it
        /// falls toward the floor.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Set by CheckForBallSpawn when it runs off-client, even if no ball is placed, so
        /// EnterNewLevel tries the ball placement only once per charge.
        /// </summary>
        public bool bBallSpawned;
        /// <summary>
        /// Colour the owner is tinted with during the pulse; Detach resets the owner to white and
        /// clears the shader only while this colour is still applied.
        /// </summary>
        public Microsoft.Xna.Framework.Color cFlashCol = Microsoft.Xna.Framework.Color.LightGray;
        public ItemCodex.ItemTypes enSwitchToWeapon = ItemCodex.ItemTypes.Null;
        protected ItemCodex.ItemTypes enTrueWeapon = ItemCodex.ItemTypes.Null;

        public SmashSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier, ItemCodex.ItemTypes enSwitchToWeapon, ItemCodex.ItemTypes enTrueWeapon)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // EP costs indexed by charge level minus one: Update needs liSPCosts[current level]
            // before moving up a level, and the cast removes liSPCosts[level - 1]. For example,
            // going from level 2 to 3 needs EP of at least EPL3, and a cast at level 3 removes
            // EPL3. The fifth entry is 0.
            this.liSPCosts = new System.Collections.Generic.List<int>() { 
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Smash_EPL1),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Smash_EPL2),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Smash_EPL3),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Smash_EPL4),
                0 };
            this.enBaseSpell = SpellCodex.SpellTypes._Skill_TwoHanded_Smash;
            this.iMaxChargeLevel = iMaxChargeLevel;
            this.enSwitchToWeapon = enSwitchToWeapon;
            this.enTrueWeapon = enTrueWeapon;
            // Called last, so every field above is already set when it runs.
            this.OnConstructed();
        }
        /// <summary>
        /// Places or moves one of the owner's SmashBalls ahead of them on the server or in single
        /// player; clients do nothing here and keep bBallSpawned false.
        /// </summary>
        public void CheckForBallSpawn()
        {
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                this.bBallSpawned = true;
                // Integer division gives one allowed ball per five spell levels: level 4 gives 1,
                // level 5 gives 2, level 10 gives 3.
                int spawnBalls = 1;
                spawnBalls = (this.iSpellLevel / 5) + 1;
                bool skip = false;
                //------------------------------------------------------------------------------------------------------
                System.Collections.Generic.List<SmashBall> lxTheBalls = new System.Collections.Generic.List<SmashBall>();
                // Gathers every player's balls, not only the owner's, so a ball from anyone near
                // the facing direction blocks placement.
                foreach (PlayerView playP in Program.game.dixPlayers.Values)
                {
                    foreach (SmashBall ball in playP.xEntity.lxSpawnedSmashBalls)
                    {
                        lxTheBalls.Add(ball);
                    }
                }
                foreach (SmashBall existingBall in lxTheBalls)
                {
                    // The facing vector and the normalized offset to the ball are compared by
                    // Euclidean distance against ToRadians(108), about 1.885. For unit vectors
                    // this passes when they are less than roughly 141 degrees apart, so almost any
                    // ball within 42 units that is not directly behind blocks placement.
                    if (Microsoft.Xna.Framework.Vector2.Distance(existingBall.xTransform.v2Pos, this.xOwnerView.xEntity.xTransform.v2Pos) <= 42f)
                    {
                        Microsoft.Xna.Framework.Vector2 ballPos = existingBall.xTransform.v2Pos;
                        Microsoft.Xna.Framework.Vector2 fromPlayerToBallV2 = Utility.Normalize(ballPos - this.xOwnerView.xEntity.xTransform.v2Pos);
                        if (Microsoft.Xna.Framework.Vector2.Distance(Utility.AnimationDirectionToVector2(this.xOwnerView.xEntity.byAnimationDirection), fromPlayerToBallV2) < Microsoft.Xna.Framework.MathHelper.ToRadians(108.0f))
                        {
                            skip = true;
                        }       
                    }
                }
                //------------------------------------------------------------------------------------------------------
                float destDist = 30f;
                {
                    {
                        // A small probe sphere walks forward from the owner in steps of 4 to find
                        // how far the ball can go before static geometry blocks it.
                        Microsoft.Xna.Framework.Vector2 v2CheckPos = this.xOwnerView.xEntity.xTransform.v2Pos;
                        SphereCollider scCheckerOuter = new SphereCollider(2f, v2CheckPos, 2f, null);
                        // The probe starts on the owner's collider layer and is registered as a
                        // hitbox on the height-intercept layer, so height and layer-switch
                        // triggers can act on it while it moves.
                        scCheckerOuter.ibitLayers = this.xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
                        Program.GetTheGame().xCollisionMaster.RegisterHitboxCollider(scCheckerOuter, Collider.ColliderLayers.HeighDifferenceIntercept, false);
                        {
                            float moveStep = 4f;
                            Microsoft.Xna.Framework.Vector2 v2Dires = Utility.AnimationDirectionToVector2(this.xOwnerView.xEntity.byAnimationDirection);
                            {
                                float destCount = 0;
                                {
                                    // With destDist 30 and moveStep 4 the loop runs for i = 0 to
                                    // 7, eight steps, and reaches destCount 32 when nothing is
                                    // hit.
                                    for (int i = 0; i < destDist / moveStep; i++)
                                    {
                                        // The check comes before the move, so a hit at step k
                                        // leaves destCount at 4k - 4. A hit at step 5 gives 16,
                                        // and a hit at step 0, inside the owner's own position,
                                        // gives -4.
                                        if (Program.game._CollisionMaster_CheckVsStatic(scCheckerOuter))
                                        {
                                            scCheckerOuter.xLocalTransform.v2Pos -= v2Dires * moveStep;
                                            destCount -= moveStep;
                                            break;
                                        }

                                        // i % 1 is always 0, so the triggers run on every step and
                                        // can change the probe's layer before the next static
                                        // check.
                                        if (i % 1 == 0)
                                        {
                                            foreach (ITrigger triggerScene in Program.game.xLevelMaster.lxSceneTriggers)
                                            {
                                                if (triggerScene is HeightModifyTrigger)
                                                {
                                                    triggerScene.Update();
                                                }
                                                else if (triggerScene is ColliderLayerSwitchTrigger)
                                                {
                                                    (triggerScene as ColliderLayerSwitchTrigger).TrySingle(scCheckerOuter);
                                                }
                                            }
                                        }
                                        scCheckerOuter.xLocalTransform.v2Pos += v2Dires * moveStep;

                                        destCount += moveStep;

                                    }
                                    // Needs a clear path of more than half of 30: a hit at step 4
                                    // gives 12 and cancels placement, and a hit at step 5 gives 16
                                    // and places the ball 16 units out. When nothing is hit the
                                    // ball goes at 32, one step past destDist.
                                    if (destCount < destDist / 2f) skip = true;
                                    else destDist = destCount;
                                    {
                                        //--------------------------------------------------
                                        {
                                            {
                                                {
                                                    {
                                                        //ball activation
                                                        //--------------------------------------------------
                                                        if (!skip)
                                                        {
                                                            // Counts only the owner's own balls. While that
                                                            // count is below the allowance a new ball is
                                                            // spawned; otherwise an existing one is moved.
                                                            if (this.xOwnerView.xEntity.lxSpawnedSmashBalls.Count < spawnBalls)
                                                            {
                                                                Microsoft.Xna.Framework.Vector2 v2Des = this.xOwnerView.xEntity.xTransform.v2Pos + v2Dires * destDist;
                                                                // Post-increment: the ball takes the pool's current
                                                                // ID and the pool moves on to the next one.
                                                                ushort spawnID = DynamicEnvironment.iIDPool++;

                                                                SmashBall xNewBall = SmashBall.SpawnBall(spawnID, v2Des, 1, 0, this.xOwnerView.xEntity.byPlayerNumberOnServer);
                                                                // If spawning fails, nothing more is done, but
                                                                // bBallSpawned stays true.
                                                                if (xNewBall == null) return;
                                                                // The new ball copies the owner's collider layer and
                                                                // virtual height, so it sits on the same floor as
                                                                // the owner.
                                                                xNewBall.xCollisionComponent.ChangeColliderLayer(this.xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer);
                                                                xNewBall.xRenderComponent.fVirtualHeight = this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                                                            }
                                                            else
                                                            {
                                                                for (int i = 0; i < this.xOwnerView.xEntity.lxSpawnedSmashBalls.Count; i++)
                                                                {
                                                                    SmashBall xRepos = this.xOwnerView.xEntity.lxSpawnedSmashBalls[i];
                                                                    // Distance is measured with y divided by 0.7, which
                                                                    // stretches vertical gaps. Only a ball at least 160
                                                                    // scaled units away is moved; an offset of (0, 112)
                                                                    // scales to (0, 160) and qualifies. The first such
                                                                    // ball is moved, and if every ball is nearer, none
                                                                    // moves.
                                                                    if (!(Microsoft.Xna.Framework.Vector2.Distance(xRepos.xTransform.v2Pos / new Microsoft.Xna.Framework.Vector2(1f, 0.7f), this.xOwnerView.xEntity.xTransform.v2Pos / new Microsoft.Xna.Framework.Vector2(1f, 0.7f)) < 20 * 8))
                                                                    {
                                                                        Microsoft.Xna.Framework.Vector2 v2Des = this.xOwnerView.xEntity.xTransform.v2Pos + v2Dires * destDist;
                                                                        xRepos.Relocate(v2Des, this.xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer, this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight);
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        //--------------------------------------------------
                    }
                }
            }
        }

        /// <summary>
        /// Applies the visuals of a newly reached charge level, then hands the level to the base
        /// class with bSend. Remote copies reach this through instruction 2 with bSend false.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            // Off-client, the first level of 2 or more tries a ball placement. On clients
            // bBallSpawned never becomes true, so the call repeats on each later level and does
            // nothing.
            if (iLevel >= 2 && !this.bBallSpawned)
            {
                this.CheckForBallSpawn();
            }

            if (iLevel == 2)
            {
                //-----------------------------------------
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                {
                    // The charge-hold pose is only forced where the owner is local or
                    // server-controlled and their move can be cancelled. IgnoreIfPlaying keeps a
                    // pose that is already running from restarting.
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                // Slows the owner's animation to 0.7; Update then raises it by 0.005 per update up
                // to 1.1, which takes about 80 updates.
                this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;
                // fPassedTicks is saved and written back around SwitchAnimation so the power-ball
                // effect continues at the same point in time instead of starting over.
                float passedTicks = (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = passedTicks;
            }
            else if (iLevel == 3)
            {
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                {
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                float passedTicks = (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2);
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = passedTicks;

                // Level 3 adds a glow; levels 4 and 5 build the same glow with a larger count and
                // stronger extra values, and each one replaces xGlowPartial before it is added.
                GlowParameters xParams = new GlowParameters(Microsoft.Xna.Framework.Color.White, new Microsoft.Xna.Framework.Vector2(0.006666667f, 0.006666667f), 0f, 1, new float[] { 1f, 0.5f, 0.25f });
                xParams.SetExtraInfo(1f, 30, 10, 0.1f, 0.5f, 130);
                this.xGlowPartial = new GlowPartial(
                    5,
                    Microsoft.Xna.Framework.Color.LightGray,
                    xParams
                );
                this.xOwnerView.xEntity.AddSmallGlow(this.xGlowPartial);
            }
            else if (iLevel == 4)
            {
                //-----------------------------------------
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                {
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                GlowParameters xParams = new GlowParameters(Microsoft.Xna.Framework.Color.White, new Microsoft.Xna.Framework.Vector2(0.006666667f, 0.006666667f), 0f, 2, new float[] { 1f, 0.5f, 0.25f });
                xParams.SetExtraInfo(1f, 30, 20, 0.2f, 0.5f, 105);
                this.xGlowPartial = new GlowPartial(
                    5,
                    Microsoft.Xna.Framework.Color.LightGray,
                    xParams
                );
                this.xOwnerView.xEntity.AddSmallGlow(this.xGlowPartial);
                float passedTicks = (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3);
                (this.xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = passedTicks;

                // A red buff effect that follows the owner's transform and draws one unit above
                // them. Adding it to lxAttachedEffects ties it to this charge.
                SortedAnimated c = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Microsoft.Xna.Framework.Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                c.xRenderComponent.xTransform = this.xOwnerView.xEntity.xTransform;
                c.xRenderComponent.fVirtualHeight = this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;

                this.lxAttachedEffects.Add(c);
            }
            else if (iLevel == 5)
            {
                if (this.bLocalOrServer && this.xOwnerView.xEntity.bMoveCancelable)
                {
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                GlowParameters xParams = new GlowParameters(Microsoft.Xna.Framework.Color.White, new Microsoft.Xna.Framework.Vector2(0.006666667f, 0.006666667f), 0f, 3, new float[] { 1f, 0.5f, 0.25f });
                xParams.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
                this.xGlowPartial = new GlowPartial(
                    5,
                    Microsoft.Xna.Framework.Color.LightGray,
                    xParams
                );
                this.xOwnerView.xEntity.AddSmallGlow(this.xGlowPartial);
            }

            // Runs after the level-specific work, so the base class handles the level once the
            // visuals are already in place.
            base.EnterNewLevel(iLevel, bSend);
        }
        /// <summary>
        /// Runs once per update: the base update first, then the fade after a cast, or else
        /// level-ups, the animation speed-up and the flash pulse.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (this.bDetached) return;
            // Once the cast has started, only the flash fade runs; charging stops. From the
            // level-5 cap of 0.4 the fade takes about eight updates, and the shader is cleared
            // once the grade reaches zero.
            if (this.bInCast)
            {
                if (this.fFlashGrade > 0)
                {
                    this.fFlashGrade -= 0.05f;
                    this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;
                    if (this.fFlashGrade <= 0f)
                    {
                        this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
                    }
                }
                return;
            }
            // A level-up needs iCounter above 22 times the speed modifier (17.6 at 0.8), room
            // below the maximum level, local or server control, and enough EP for the next level's
            // cost. Clients never level up here and follow instruction 2 instead.
            if (this.iCounter > 22f * this.fChargeSpeedModifier && this.iChargeLevel < this.iMaxChargeLevel && this.bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[this.iChargeLevel])
            {
                this.iChargeLevel++;
                // Resetting the counter means each level needs the full delay again.
                this.iCounter = 0;
                this.EnterNewLevel(this.iChargeLevel, true);
            }

            if (this.iChargeLevel >= 2 && this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
            {
                this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
            }

            // Triangle-wave pulse between a floor of 0.05 and a cap that rises with level: 0.2 at
            // 0.01 per update at level 3 (15 updates from floor to cap), 0.3 at 0.015 at level 4,
            // and 0.4 at 0.02 at level 5. Any other level of 3 or more uses the level-3 values.
            if (this.iChargeLevel >= 3)
            {
                float cap = 0.2f;
                float floor = 0.05f;
                float sp = 1f / 100f;
                if (this.iChargeLevel == 4)
                {
                    cap = 0.3f;
                    sp = 1.5f / 100f;
                }
                else if (this.iChargeLevel == 5)
                {
                    cap = 0.4f;
                    sp = 2f / 100f;
                }

                if (this.iFlashDir == 1)
                {
                    this.fFlashGrade += sp;
                    if (this.fFlashGrade > cap)
                    {
                        this.iFlashDir = -1;
                        this.fFlashGrade = cap;
                    }
                }
                else
                {
                    this.fFlashGrade -= sp;
                    if (this.fFlashGrade < floor)
                    {
                        this.iFlashDir = 1;
                        this.fFlashGrade = floor;
                    }
                }

                // Tint, effect and grade are set again every update; the tint is what Detach
                // checks before resetting the owner.
                this.xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;
            }
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // Instruction 1 means release. Instruction 2 carries the new charge level in
            // afParams[0]. Only remote copies apply either.
            if (byInstructionID == 1)
            {
                if (!this.bLocalOrServer)
                {
                    this.Release();
                }
            }
            else if (byInstructionID == 2)
            {
                if (!this.bLocalOrServer)
                {
                    this.EnterNewLevel((int)afParams[0], false);
                }
            }
        }
        /// <summary>
        /// Unregisters the indicator renderer that Enter creates for the local player, then lets
        /// the base class tear down the rest.
        /// </summary>
        public override void Abort()
        {
            if (this.rcDelegate != null)
            {
                this.rcDelegate.Unregister();
            }
            base.Abort();
        }
        /// <summary>
        /// The base detach runs first. The owner is reset only while the flash tint is still on, so
        /// a colour set by something else is left alone.
        /// </summary>
        public override void Detach()
        {
            base.Detach();
            if (this.xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                this.xOwnerView.xEntity.xRenderComponent.cColor = Microsoft.Xna.Framework.Color.White;
                this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }
        public override void Enter(PlayerView xOwnerView)
        {
            if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded)
            {
                ItemCodex.ItemTypes _enLastTwoHand = xOwnerView.xEquipment.enLastTwoHand;
            }
            // Only a two-handed buffer weapon can start the charge; otherwise the charge aborts
            // before the base Enter runs.
            if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded)
            {
                this.Abort();
                return;
            }

            {
                // Points the owner's weapon sprite at the displayed weapon's item type.
                Program.GetTheGame().xWeaponAssetLibrary.SetPRCWeapon(xOwnerView.xEntity.xRenderComponent, xOwnerView.xEquipment.DisplayWeapon.enItemType);
            }
            // Copies the buffer weapon into the equipped weapon before the base Enter runs.
            xOwnerView.xEquipment.xWeapon = xOwnerView.xEquipment.xBufferWeapon; // re sync
            base.Enter(xOwnerView);
            // Starts the charge animation faster when the speed modifier is lower: 0.8 gives speed
            // 1.2, matching the shorter level-up delay in Update.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(650 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier));

            // The power-ball effect is given the owner's transform and drawn one unit above them;
            // EnterNewLevel later switches its animation to 1, 2 and 3 as levels rise.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Microsoft.Xna.Framework.Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;

            this.lxAttachedEffects.Add(xefPowerBalls);
            // Only the local player gets the on-screen indicator, registered on shadow layer 60
            // and removed again in Abort.
            if (xOwnerView == CAS.LocalPlayer)
            {
                this.rcDelegate = new DelegateRenderComponent(RenderInterface);
                Program.game.xRenderMaster.RegisterShadowLayer(this.rcDelegate, 60);
            }
            // Covers a charge that starts at level 2 or higher, since Update calls EnterNewLevel
            // only when a level is gained.
            if (this.iChargeLevel >= 2)
            {
                this.CheckForBallSpawn();
            }
        }
        public override void Release()
        {
            // Guards against releasing twice (bCasted is set only where the real cast is built).
            if (this.bCasted)
            {
                return;
            }
            base.Release();

            // Instruction 1 makes remote copies release too; Abort then runs after the attack has
            // been built.
            this.SendClientInstruction(1);
            this.ExecuteSpellCallback();
            this.Abort();
        }
        /// <summary>
        /// On clients this plays the stab animation at the owner's attack speed in place of
        /// building the attack.
        /// </summary>
        public void ClientStab()
        {
            this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(260 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, this.xOwnerView.xEntity.xBaseStats.fAttackSPDFactor);
        }
        /// <summary>
        /// Left empty, so this charge reacts to no animation instructions.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
        }
        /// <summary>
        /// Draws the local player's indicator each frame: one arrow for each ball within 35 units,
        /// pointing from the owner toward the ball.
        /// </summary>
        public void RenderInterface(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // Loaded on every call through the global content manager.
            Microsoft.Xna.Framework.Graphics.Texture2D txBad = CAS.GlobalContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Heroes/TwoHanded/Smash/Indicator");

            System.Collections.Generic.List<SmashBall> lxTheBalls = new System.Collections.Generic.List<SmashBall>();
            foreach (PlayerView playP in Program.game.dixPlayers.Values)
            {
                foreach (SmashBall ball in playP.xEntity.lxSpawnedSmashBalls)
                {
                    lxTheBalls.Add(ball);
                }
            }
            foreach (SmashBall existingBall in lxTheBalls)
            {
                if (Microsoft.Xna.Framework.Vector2.Distance(existingBall.xTransform.v2Pos, this.xOwnerView.xEntity.xTransform.v2Pos) <= 35f)
                {
                    Microsoft.Xna.Framework.Vector2 ballPos = existingBall.xTransform.v2Pos;
                    Microsoft.Xna.Framework.Vector2 fromPlayerToBallV2 = Utility.Normalize(ballPos - this.xOwnerView.xEntity.xTransform.v2Pos);
                    float depth = 1f;
                    // The arrow is dimmed to a quarter opacity when the facing and the ball
                    // direction differ by more than ToRadians(90), about 1.571 as a vector
                    // distance, or roughly 103 degrees apart for unit vectors.
                    if (Microsoft.Xna.Framework.Vector2.Distance(Utility.AnimationDirectionToVector2(this.xOwnerView.xEntity.byAnimationDirection), fromPlayerToBallV2) > Microsoft.Xna.Framework.MathHelper.ToRadians(90f))
                    {
                        depth = 0.25f;
                    }
                    // The arrow sits 8 units past the ball along the owner-to-ball direction and 2
                    // units higher, is rounded to whole pixels in screen space, and rotates about
                    // origin (1, 5).
                    spriteBatch.Draw(txBad, Utility.Vector2_ToInts(ballPos + (fromPlayerToBallV2 * 8f) + new Microsoft.Xna.Framework.Vector2(0, -2) - CAS.Camera.v2TopLeft), null, Microsoft.Xna.Framework.Color.White * depth, Utility.Vector2ToRadiansReverse(fromPlayerToBallV2), new Microsoft.Xna.Framework.Vector2(1f, 5f), 1f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                }
            }
        }
        /// <summary>
        /// Plays the release visuals. From level 2 up the owner flashes and a cast effect is added
        /// at their position; levels 3 and 4 also get a hit effect near the weapon.
        /// </summary>
        public void TrollEffect()
        {
            if (this.iChargeLevel >= 2)
            {
                this.xOwnerView.xEntity.SetWhateverFlash(10, 5);
                this.xOwnerView.xEntity.xRenderComponent.cColor = Microsoft.Xna.Framework.Color.White;
                IEffect sa = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Weapons, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Adds the owner's height to the effect's own virtual height, so it draws at the
                // owner's elevation.
                sa.xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }

            // The hit effect's position is offset for facing directions 0 to 3, for example (-24,
            // -1) for 0 and (27, -13) for 3. Any other direction uses the owner's own position.
            Microsoft.Xna.Framework.Vector2 v2FlyoffPos = this.xOwnerView.xEntity.xTransform.v2Pos;
            if (this.xOwnerView.xEntity.byAnimationDirection == 0)
            {
                v2FlyoffPos += new Microsoft.Xna.Framework.Vector2(-(16 + 8), -1);
            }
            else if (this.xOwnerView.xEntity.byAnimationDirection == 1)
            {
                v2FlyoffPos += new Microsoft.Xna.Framework.Vector2(-(16 + 11), -(5 + 8));
            }
            else if (this.xOwnerView.xEntity.byAnimationDirection == 2)
            {
                v2FlyoffPos += new Microsoft.Xna.Framework.Vector2(17, -(16 + 7));
            }
            else if (this.xOwnerView.xEntity.byAnimationDirection == 3)
            {
                v2FlyoffPos += new Microsoft.Xna.Framework.Vector2((16 + 11), -(5 + 8));
            }
            if (this.iChargeLevel == 3)
            {
                SortedAnimated sa2 = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2FlyoffPos, SortedAnimated.SortedAnimatedEffects._HitEffect_SmashChargeL3, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Copies the player's palette colours into the hit effect so it matches that
                // player's look.
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(this.xOwnerView, sa2.xRenderComponent.AsAnimated());
            }
            else if (this.iChargeLevel == 4)
            {
                SortedAnimated sa2 = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2FlyoffPos, SortedAnimated.SortedAnimatedEffects._HitEffect_SmashChargeL4, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(this.xOwnerView, sa2.xRenderComponent.AsAnimated());
            }
        }
        /// <summary>
        /// Runs on every role for the visuals and the physical-cast notice; only the server or
        /// single player goes on to build the damage instance, charge EP and set bCasted.
        /// </summary>
        public override void ExecuteSpellCallback()
        {
            this.TrollEffect();
            Program.game._Player_PhysicalSpellCast(this.xOwnerView, this.iChargeLevel, this.enBaseSpell);

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                this.ClientStab();
                return;
            }
            float cdFac = 0.95f;
            // Damage modifier is 1.1, or 1.15 at charge level 2.
            float dmgMod = 1.1f;

            if (this.iChargeLevel == 2)
            {
                cdFac = 1.1f;
                dmgMod = 1.15f;
            }
            else if (this.iChargeLevel == 3)
            {
                cdFac = 1.1f;
            }

            cdFac += 0.01f * this.iSpellLevel;

            cdFac *= this.xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;

            // Plays the stab animation at the owner's attack speed, the same one clients get from
            // ClientStab.
            this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(260 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, this.xOwnerView.xEntity.xBaseStats.fAttackSPDFactor);

            _Spells_SmashInstance xInstance = (Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Spells_SmashInstance, this.xOwnerView.xEntity, Microsoft.Xna.Framework.Vector2.Zero, false, new float[] { }) as _Spells_SmashInstance);

            //--------
            xInstance.xPlayer = this.xOwnerView;
            xInstance.xSpellOwner = this.xOwnerView.xEntity;
            // Charge level is used for both the instance's charge and power level, and again as
            // breaking power below.
            xInstance.iChargeLevel = xInstance.iPowerLevel = this.iChargeLevel;
            xInstance.xTransform.SetBoth(this.xOwnerView.xEntity.xTransform.v2Pos);
            xInstance.xAttackPhaseEnemy.xStats.bNonFatal = true;
            xInstance.xAttackPhaseEnemy.xStats.iBreakingPower = this.iChargeLevel;
            // Base damage is the owner's ATK plus two per spell level: ATK 30 at spell level 5
            // gives 40.
            xInstance.xAttackPhaseEnemy.xStats.iBaseDamage = this.xOwnerView.xEntity.xBaseStats.iATK + this.iSpellLevel * 2;

            xInstance.xAttackPhaseEnemy.xStats.fDamageModifier = dmgMod;
            xInstance.xAttackPhaseEnemy.xOwner = this.xOwnerView.xEntity;

            {
                // Both attack phases are put on the owner's current collider layer, so the smash
                // only hits on the floor the owner stands on.
                foreach (Collider cExIn in xInstance.xAttackPhaseEnemy.lxCurrentColliders)
                {
                    cExIn.ibitLayers = this.xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
                }
                foreach (Collider cExIn in xInstance.xAttackPhaseEnvironment.lxCurrentColliders)
                {
                    cExIn.ibitLayers = this.xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
                }
            }
            xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xInstance.xAttackPhaseEnemy.xStats.sAttackHandle = "smash";
            xInstance.xAttackPhaseEnemy.xStats.iBonusCritFlat = 0;
            // With Combo Starter active, bonus crit is the talent value times the talent's skill
            // level, cut to an int: 2.5 times 3 gives 7.
            if (this.xOwnerView.xEntity.iComboStarterActive > 0)
            {
                int iFlat = (int)(SpellVariable.Get(SpellVariable.Handle.Talent_ComboStarter_ExtraCritChance) * this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Melee_ComboStarter));
                xInstance.xAttackPhaseEnemy.xStats.iBonusCritFlat = iFlat;
            }

            // A cast from a perfect stance raises breaking power to at least the configured
            // minimum; it is never lowered.
            if (this.bCastFromPerfectStance && xInstance.xAttackPhaseEnemy.xStats.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard))
            {
                xInstance.xAttackPhaseEnemy.xStats.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
            }

            //--------
            HitEffectMap.HitEffectEvent enEffectEvent = HitEffectMap.HitEffectEvent.Smash;

            // Charge levels 3 and 4 get their own hit events; every other level uses the plain
            // Smash event.
            if (this.iChargeLevel == 3)
                enEffectEvent = HitEffectMap.HitEffectEvent.SmashLv3;
            else if (this.iChargeLevel == 4)
                enEffectEvent = HitEffectMap.HitEffectEvent.SmashLv4;

            xInstance.xAttackPhaseEnemy.enEffectEvent = enEffectEvent;
            xInstance.xAttackPhaseEnemy.xStats.enAttackCategory = AttackStats.Category.Skill;
            // Called after all stats are set, so the adjustment sees the final charge-based
            // values.
            Program.game._Player_AdjustAttackStatsOfSpellOrSkill(this.xOwnerView, this.iChargeLevel, xInstance.xAttackPhaseEnemy.xStats, this.enBaseSpell);
            //--------
            this.xOwnerView.xEntity.AttackHit += xInstance.OnOwnerAttackHit;
            dmgMod = 1.2f;

            //--------
            this.xOwnerView.xEntity.xBaseStats.RemoveEP(this.liSPCosts[this.iChargeLevel - 1]);
            // Set last, after EP is removed; Release checks it to return early. It requires a
            // charge level of at least 1, since the EP cost is read at index iChargeLevel - 1.
            this.bCasted = true;
        }
    }
}
