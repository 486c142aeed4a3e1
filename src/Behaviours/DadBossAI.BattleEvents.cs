/*
 * Handles the Dad boss's death sequence, its drift target, part of its network sync and its
 * mid-battle chat bubbles. On a non-client, OnDeathOverride stores a knockback direction and calls
 * CancelAllQuickly. That tears down the boss's running attacks and effects, then calls Kill, which
 * puts the boss in main state 1000 with its counter reset. The server sends state to clients as
 * messages that open with an instruction byte, through SendAction and OpeningHook, or as numbered
 * client instructions. OnAdvancedNetworkMessage reads instructions 0 to 3 back in the same field
 * order they are written. State such as iCounter, sSubAction and the string-keyed dsoVariables
 * table is shared with the other methods of the class.
 */
using System;
using Microsoft.Xna.Framework.Input;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Behaviour that controls the Dad boss.
    /// </summary>
    public partial class DadBossAI : EnemyBehaviour
    {
        #region Boss Death

        /// <summary>
        /// Overwrites the aggro distance with 1000 whatever it was before, unlike OnHitByAttack,
        /// which only ever raises it.
        /// </summary>
        public override void MakeAgressive()
        {
            this.fAggroDistance = 1000;
        }

        /// <summary>
        /// Spawns a basic moss inside the home rectangle.
        /// </summary>
        public override void Recall()
        {
            // The spawn point is drawn from the logic random source, CAS.RandomInLogic, while the
            // grunt and dialogue choices below use CAS.RandomInVisual.
            Enemy xMoss = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, SoG.Utility.RandomizePositionInsideRectangle(this.recHomeRectangle, CAS.RandomInLogic), 1, 0f, false, Enemy.SpawnEffectType.None, new float[]{});
            xMoss.xBehaviour.recHomeRectangle = this.recHomeRectangle;
            // Max HP grows with difficulty: at DifficultySetting 2 it is 7000 + 2 * 1900 = 10800.
            // iHP is then copied from iMaxHP, not from iBaseMaxHP.
            xMoss.xBaseStats.iBaseMaxHP = 7000 + CAS.DifficultySetting * 1900;
            xMoss.xBaseStats.iHP = xMoss.xBaseStats.iMaxHP;
            xMoss.bDropsAnyLoot = false;
            xMoss.bExpAwarded = true;
            // The moss starts from the boss's own base attack, and then the multiplier of 0.8 is
            // applied.
            xMoss.xBaseStats.iBaseATK = this.xOwner.xBaseStats.iBaseATK;
            xMoss.xBaseStats.SetATKMultiplierByFloat(0.8f);
        }

        /// <summary>
        /// Informs server about a client's network delay. The boss' movement will be compensated
        /// for as a result
        /// </summary>
        /// <param name="iDelay">The delay threshold reached.</param>
        public void SetWorstClientDelay(int iDelay)
        {
            // With no clients there is nothing to compensate, so the delay is neither stored nor
            // sent.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly)
            {
                return;
            }
            // Only the top is capped: a delay of 25 becomes 10, while smaller values pass
            // unchanged. The value is stored and then sent as client instruction 5.
            if (iDelay > 10)
            {
                iDelay = 10;
            }
            this.iWorstNetworkDelay = iDelay;
            this.SendClientInstruction(5, new float[]{iDelay});
            // The chat readout appears only when CAS.DebugAssert(true) returns true.
            if (CAS.DebugAssert(true))
            {
                CAS.AddChatMessage("Delay Compensation: " + iDelay);
            }
        }

        /// <summary>
        /// Puts the boss into its death state: combat collision is disabled, movement collision
        /// becomes ghostly and network syncing of position and animation stops.
        /// </summary>
        public void Kill()
        {
            // Makes repeat calls do nothing. This matters because CancelAllQuickly sets state 1000
            // itself and then calls Kill, so a second call would otherwise reset the counter
            // again.
            if (bGonnaDie)
            {
                return;
            }
            this.bGonnaDie = true;
            this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            this.xOwner.xAttackPhase.CancelPhase();
            // Position and animation stop following the server, so each side plays the death on
            // its own from this point.
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;
            // The death sequence is main state 1000, started with the counter at 0.
            this.iMainState = 1000;
            this.iCounter = 0;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Clients skip this; they get the exit direction from client instruction 18.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The exit direction points from the killer toward the boss and is scaled by the
                // damage modifier, capped at 1.5. For example, a unit vector (1,0) with a modifier
                // of 2.0 becomes (1.5,0), and a modifier of 0.5 halves it.
                Microsoft.Xna.Framework.Vector2 v2NormalExit = SoG.Utility.Normalize(this.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fDamageModifier = xKillingAP.xStats.fDamageModifier;
                if (fDamageModifier > 1.5f)
                {
                    fDamageModifier = 1.5f;
                }
                v2NormalExit *= fDamageModifier;
                this.v2RandMoveDir = v2NormalExit;
                // Only the first lethal hit cancels everything and notifies clients. After that
                // bKillWhenIdle is set, and Kill sets bGonnaDie.
                if ((!this.bGonnaDie) && (!this.bKillWhenIdle))
                {
                    this.bKillWhenIdle = true;
                    this.CancelAllQuickly();
                    this.SendClientInstruction(18, new float[]{this.v2RandMoveDir.X, this.v2RandMoveDir.Y});
                }
            }
        }

        #endregion

        #region Movement

        /// <summary>
        /// Sets the position that the boss is drawn towards, clamped to the home rectangle.
        /// </summary>
        /// <param name="v2Target">The new target position.</param>
        /// <param name="bSendToClients">Should the position be sent to the clients?</param>
        /// <param name="bAndForceDelayCompensation">Should the clients be told to force delay compensation?</param>
        public void SetPassiveTargetPos(Microsoft.Xna.Framework.Vector2 v2Target, bool bSendToClients = false, bool bAndForceDelayCompensation = false)
        {
            // While the client block counter is positive, a client drops the new target completely
            // rather than clamping or storing it.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && this.iBlockChangeInPassiveTargetForClient > 0)
            {
                return;
            }
            // Each axis is clamped to the home rectangle. With X = 100 and width 200, Right is
            // 300, so a target X of 350 becomes 300.
            v2Target.X = Microsoft.Xna.Framework.MathHelper.Clamp(v2Target.X, this.recHomeRectangle.X, this.recHomeRectangle.Right);
            v2Target.Y = Microsoft.Xna.Framework.MathHelper.Clamp(v2Target.Y, this.recHomeRectangle.Y, this.recHomeRectangle.Bottom);
            this.v2PassiveTargetPos = v2Target;
            // Client instruction 2 carries two floats, or three when the trailing 1 is added to
            // ask for forced delay compensation.
            if (bSendToClients)
            {
                if (!bAndForceDelayCompensation)
                {
                    this.SendClientInstruction(2, new float[]{v2Target.X, v2Target.Y});
                    return;
                }
                this.SendClientInstruction(2, new float[]{v2Target.X, v2Target.Y, 1f});
            }
        }

        /// <summary>
        /// Makes the boss change state
        /// </summary>
        /// <param name="enChangeTo"></param>
        private void ChangeAction(Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            // Clears the sub-action so the one from the previous action does not carry over. Code
            // that needs a sub-action must set it after this call.
            this.sSubAction = "";
        }

        /// <summary>
        /// Makes the boss send its current action to all the clients voer the network.
        /// </summary>
        /// <param name="bResetCounter">Should the counter be reset for the client to ensure accurate animation?</param>
        private void SendAction(bool bResetCounter)
        {
            // Only the server broadcasts. The message is byte 1, then the action as an int, the
            // sub-action string and the reset flag, and branch 1 of OnAdvancedNetworkMessage reads
            // them in exactly this order.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage om = this.CreateMessage(false);
                om.Write((byte)1);
                om.Write((int)this.enCurrentAction);
                om.Write(this.sSubAction);
                om.Write(bResetCounter);
                this.SendMessage(om);
            }
        }
        #endregion

        #region Combat

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {            
            // The impact effect is made only for unshielded hits while effects are enabled.
            if ((!xAtColData.bShielded) && Program.game.bEffectsOn)
            {
                IEffect effAttackImpactEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, 
                    SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // The effect is lifted by the boss's virtual height, drawn 10 units higher, and
                // tied to the transform of the entity that was hit.
                effAttackImpactEffect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                effAttackImpactEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                effAttackImpactEffect.xRenderComponent.v2OffsetRenderPos = new Microsoft.Xna.Framework.Vector2(0f, -10f);
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Being hit raises the aggro distance to at least 500 and never lowers it.
            this.fAggroDistance = Math.Max(this.fAggroDistance, 500f);
            if (this.enCurrentAction == Action.Chillin)
            {
                // While the boss is Chillin, a hit counts toward iHitsDuringIntro only while the
                // intro cooldown is at or below zero. Each counted hit sets the cooldown to 20.
                if (this.iIntroHitCooldown <= 0)
                {
                    this.iHitsDuringIntro++;
                    this.iIntroHitCooldown = 20;
                }
            }
            if (this.iGetHitGruntCooldown <= 0)
            {
                CAS.SoundSystem.PlayCue("Dad_Damaged", xOwner.xTransform);
                // The gap before the next grunt is 45 + Next(60), which is 45 to 104.
                this.iGetHitGruntCooldown = 45 + CAS.RandomInVisual.Next(60);
            }
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // The first byte picks the instruction, and each branch reads the rest of the fields
            // in the order the sender wrote them.
            byte byInstruction = msg.ReadByte();
            if (byInstruction == 0)
            {
                this.xPlayerLockedOnto = (Program.game._EntityMaster_ReadActor(msg));
                // A null lock-on target sends the boss back to Chillin with its counter at 0.
                if (this.xPlayerLockedOnto == null)
                {
                    this.ChangeAction(Action.Chillin);
                    this.iCounter = 0;
                }
            }
            else if (byInstruction == 1)
            {
                Action action = (Action)msg.ReadInt32();
                // ChangeAction clears sSubAction, so the sub-action string has to be read and
                // assigned after it.
                this.ChangeAction(action);
                this.sSubAction = msg.ReadString();
                bool bResetCounter = msg.ReadBoolean();
                if (bResetCounter)
                {
                    this.iCounter = 0;
                }
            }
            else if (byInstruction == 2)
            {
                // Field order is player number (byte), bullet index (ushort), target, shoot-from
                // position, speed, then steering.
                byte byPlayerNumber = msg.ReadByte();
                ushort ushBulletIndex = msg.ReadUInt16();
                Microsoft.Xna.Framework.Vector2 v2Target = msg.ReadVector2();
                Microsoft.Xna.Framework.Vector2 v2ShootFrom = msg.ReadVector2();
                float fMovementSpeed = msg.ReadSingle();
                float fSteering = msg.ReadSingle();

                PlayerView pv = Program.game._Player_GetPlayerViewByNumber(byPlayerNumber, true);
                // If no player view has that number, the bullet is aimed at the local main
                // character.
                if (pv == null)
                {
                    pv = Program.game.xGameSessionData.xMainCharacter;
                }

                this.FireDelayedHomingBullet(pv, v2Target, v2ShootFrom, fMovementSpeed, fSteering, ushBulletIndex);
            }
            else if (byInstruction == 3)
            {
                string key = msg.ReadString();
                // The sender removes this prefix before sending, and it is put back here to
                // rebuild the full dialogue key.
                key = ("FinalTower_DadFight_DuringBattle" + key);
                this.CreateChatBubbleV2(key, false, 40);
            }
        }

        /// <summary>
        /// Cancels all running abilities and effects of the boss and kills it.
        /// </summary>
        public void CancelAllQuickly()
        {
            // The sword arc is reset to animation 0 unless the sword spin state is 21.
            if (this.iSwordSpinState != 21)
            {
                this.xBrandFlyW.xArc.SwitchAnimation(0);
            }
            
            // The sword attack phase is kept in dsoVariables under "SwordAP" and is unregistered
            // only when that key is present.
            if (this.dsoVariables.ContainsKey("SwordAP"))
            {
                AttackPhase apSwordAp = (AttackPhase)this.dsoVariables["SwordAP"];
                apSwordAp.UnregisterCurrent();
            }
            if (this.cueNormalBladeLoop != null)
            {
                this.cueNormalBladeLoop.Stop();
            }
            if (this.cueElectricBladeLoop != null)
            {
                this.cueElectricBladeLoop.Stop();
            }

            switch (this.iSwordSpinState)
            {
                // Spin states 1, 2 and 3 go back to 0.
                case 1:
                    this.iSwordSpinState = 0;
                    break;
                case 3:
                    this.iSwordSpinState = 0;
                    break;
                case 2:
                    this.iSwordSpinState = 0;
                    break;
            }
            bool bKill = true;
            if (bKill)
            {
                // Sets the death state directly and then calls Kill. If Kill already ran, its
                // guard returns, so this line alone resets the counter.
                this.iMainState = 1000;
                this.iCounter = 0;
                this.Kill();
                // Along with the camera shake, a 640x360 white rectangle at alpha 0.7 is drawn
                // above everything on the static camera, so it stays fixed on screen, and a
                // watcher fades it to 0.
                CAS.Camera.SetShake(45);
                RectangleRenderComponent xWhiteRect = new RectangleRenderComponent(new Microsoft.Xna.Framework.Rectangle(0, 0, 640, 360), Microsoft.Xna.Framework.Color.White);
                xWhiteRect.fAlpha = 0.7f;
                xWhiteRect.xCamera = CAS.StaticCamera;
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xWhiteRect);
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xWhiteRect, 4, xWhiteRect.fAlpha, 0f), true);
                this.v2PassiveTargetPos = Microsoft.Xna.Framework.Vector2.Zero;
                this.iSwordSpinState = 0;
                this.iAmuletBulletState = 0;
                this.iGauntletState = 0;
                this.xArtifact_Sword.xRenderComponent.fAlpha = 1f;
                // When the gauntlet is playing an animation from 40 to 44, both the gauntlet and
                // the sword are reset to animation 0.
                if (SoG.Utility.IsWithinRange(this.xArtifact_Gauntlet.xRenderComponent.AsAnimated().iActiveAnimation, 40, 44))
                {
                    this.xArtifact_Gauntlet.xRenderComponent.AsAnimated().SwitchAnimation(0);
                    this.xArtifact_Sword.xRenderComponent.AsAnimated().SwitchAnimation(0);
                }
                this.bSwordThrown = false;
                // These are dsoVariables keys of effects that fade out over 30 through a watcher
                // instead of being removed at once.
                System.Collections.Generic.List<string> liSwords = new System.Collections.Generic.List<string>{
                    "GroundSeal", "AmaletChargeEffect"
                };
                foreach (string sSword in liSwords)
                {
                    if (this.dsoVariables.ContainsKey(sSword))
                    {
                        SortedAnimated xSword = this.dsoVariables[sSword] as SortedAnimated;
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xSword.xRenderComponent, 30, xSword, xSword.xRenderComponent.fAlpha, 0f), true);
                    }
                }
                if (this.dsoVariables.ContainsKey("CrownDarkness"))
                {
                    // The crown darkness overlay is unregistered at once, with no fade.
                    RectangleRenderComponent xDark = this.dsoVariables["CrownDarkness"] as RectangleRenderComponent;
                    xDark.Unregister();
                }
                if (this.dsoVariables.ContainsKey("SwordBounceEntity"))
                {
                    // The sword bounce entity loses all its colliders and movement collision
                    // callbacks, so it stops interacting with the world.
                    DelegateEntity d = (DelegateEntity)this.dsoVariables["SwordBounceEntity"];
                    d.xCollisionComponent.UnregisterAll();
                    d.lxOnMovementCollisionDelegates.Clear();
                }
                // Every player becomes immune to death and has combat collision turned off, so
                // nothing can hurt them during the boss's death.
                foreach (PlayerView pv in Program.game.dixPlayers.Values)
                {
                    pv.xEntity.xBaseStats.bDeathImmune = true;
                    pv.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                }
            }
        }

        #endregion

        #region Timeline stuff

        public void OpeningHook()
        {
            // Only the server or a local game picks lines. Clients show them through instruction
            // 3.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            // Counted on every call, even when no bubble is shown.
            this.iNumberOfOpeningsHad++;
            // A bubble is possible only after 600 or more since the last one. This method does not
            // reset that timer.
            if (this.iTimeSinceLastBubble >= 600)
            {
                bool bRandom = false;
                System.Collections.Generic.List<string> liInfos = null;
                // The line set follows the count of lines already said: 0 picks one of the two A
                // lines, 1 the B line, 2 one of the three C lines, 3 to 11 an unused D line, and
                // 12 or more says nothing.
                if (this.iThingsSaid == 0)
                {
                    liInfos = new System.Collections.Generic.List<string>{
                        "FinalTower_DadFight_DuringBattleA01",
                        "FinalTower_DadFight_DuringBattleA02"
                    };
                }
                else if (this.iThingsSaid == 1)
                {
                    liInfos = new System.Collections.Generic.List<string>{
                        "FinalTower_DadFight_DuringBattleB01"
                    };
                }
                else if (this.iThingsSaid == 2)
                {
                    liInfos = new System.Collections.Generic.List<string>{
                        "FinalTower_DadFight_DuringBattleC01",
                        "FinalTower_DadFight_DuringBattleC02",
                        "FinalTower_DadFight_DuringBattleC03"
                    };
                }
                else
                {
                    if (this.iThingsSaid < 12)
                    {
                        bRandom = true;
                        liInfos = new System.Collections.Generic.List<string>
                        {
                            "FinalTower_DadFight_DuringBattleD01",
                            "FinalTower_DadFight_DuringBattleD02",
                            "FinalTower_DadFight_DuringBattleD03",
                            "FinalTower_DadFight_DuringBattleD04",
                            "FinalTower_DadFight_DuringBattleD05",
                            "FinalTower_DadFight_DuringBattleD06",
                            "FinalTower_DadFight_DuringBattleD07",
                            "FinalTower_DadFight_DuringBattleD08",
                            "FinalTower_DadFight_DuringBattleD09",
                            "FinalTower_DadFight_DuringBattleD10",
                            "FinalTower_DadFight_DuringBattleD11",
                            "FinalTower_DadFight_DuringBattleD12",
                            "FinalTower_DadFight_DuringBattleD13",
                            "FinalTower_DadFight_DuringBattleD14",
                            "FinalTower_DadFight_DuringBattleD15",
                            "FinalTower_DadFight_DuringBattleD16"
                        };
                    }
                }
                if (liInfos != null)
                {
                    string hm = "";
                    if (!bRandom)
                    {
                        // A, B and C lines are picked at random and can repeat.
                        hm = liInfos[CAS.RandomInVisual.Next(liInfos.Count)];
                    }
                    else
                    {
                        // D lines are picked from the indices not yet in liSaidOfLastBubbles.
                        System.Collections.Generic.List<int> liAvailable = new System.Collections.Generic.List<int>();
                        for (int i = 0; i < liInfos.Count; i++)
                        {
                            liAvailable.Add(i);
                        }
                        for (int i = 0; i < this.liSaidOfLastBubbles.Count; i++)
                        {
                            liAvailable.Remove(this.liSaidOfLastBubbles[i]);
                        }
                        // If every D index has been used, the method returns before iThingsSaid is
                        // incremented, so nothing changes.
                        if (liAvailable.Count <= 0)
                        {
                            return;
                        }
                        int iChosen = liAvailable[CAS.RandomInVisual.Next(liAvailable.Count)];
                        hm = liInfos[iChosen];
                        // The chosen index is recorded so the same D line is not picked again.
                        this.liSaidOfLastBubbles.Add(iChosen);
                    }
                    this.iThingsSaid++;
                    this.CreateChatBubbleV2(hm, false, 40);
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        OutMessage om = this.CreateMessage(false);
                        om.Write((byte)3);
                        // Only the suffix is sent. For example,
                        // "FinalTower_DadFight_DuringBattleD05" goes out as "D05", and the
                        // receiver adds the prefix back.
                        hm = hm.Replace("FinalTower_DadFight_DuringBattle", "");
                        om.Write(hm);
                        this.SendMessage(om);
                    }
                }
            }
        }
        #endregion
    }
}
