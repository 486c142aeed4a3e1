/*
 * Orbits a sun around its owning player that is shown and hits only while the player's shield is
 * up, or for a while after a guard. On the server or in single play, Update calls Appear when the
 * shield rises. It calls Hide once the shield is down and both guard bonuses have run out. Each of
 * these registers or unregisters the attack phase and tells clients. OnNormalGuard and
 * OnPerfectGuard set the bonuses in frames, and the bonuses speed up both the spin and the hit
 * refresh.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG {
    public class _Spells_SunShieldSun : ISpellInstance {
        public PinCodex.PinType enPinType;

        public Vector2 v2Origin;

        public PlayerView xOwningPlayer;

        public AttackPhase xAttackPhase;

        public int iCounter = 0;
        public int iLastReportedServerCounter = -1;
        
        public int iSpinDirection = 1;

        public float fSpinCounter = 0;

        public float fDistanceFromPlayer = 0;

        /// <summary>
        /// Frames left of a post-guard bonus. Both are decremented every update and go negative, so
        /// only their sign is read.
        /// </summary>
        public int iRegularGuardBonus;
        public int iPerfectGuardBonus;

        public int iDesummonIn = -1;

        public float fAlphaForNonOwners = 0.56f;
        public bool bIsVisible = false;


        public override void Init(InMessage msg, params float[] p_afInitFloats) {
            byte byOwner = (byte)p_afInitFloats[0];
            fDistanceFromPlayer = p_afInitFloats[1];
            iSpinDirection = (int)p_afInitFloats[2];

            xOwningPlayer = Program.game._Player_GetPlayerViewByNumber(byOwner);

            if (xOwningPlayer == null) {
                bToBeDestroyed = true;
            }

            Game1 game = Program.game;
            float fTargetScale = 0.8f;
            game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(this.xRenderComponent, 12, 0f, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, fTargetScale));
        }

        /// <summary>
        /// Returns the first sun owned by the given view, in dictionary enumeration order, or null
        /// when there is none.
        /// </summary>
        public static _Spells_SunShieldSun GetActiveInstanceOfPlayer(PlayerView xView) {
            _Spells_SunShieldSun output = null;

            foreach (ISpellInstance item in Program.game.xEntityMaster.dixActiveSpellInstances.Values) {
                if (item is _Spells_SunShieldSun) {
                    if ((item as _Spells_SunShieldSun).xOwningPlayer == xView) {
                        output = (item as _Spells_SunShieldSun);
                        break;
                    }
                }
            }

            return output;
        }

        public void OnPerfectGuard() {
            // Seconds are turned into frames at 60 per second, so a value of 2 gives 120 frames.
            this.iPerfectGuardBonus = (int)(60f * SpellVariable.Get(SpellVariable.Handle.Equipment_ShieldOfDawn_RemainDurationSecondsAfterPerfectGuard));
            SendClientInstruction_ThroughCutscene(4);
        }
        public void OnNormalGuard() {
            this.iRegularGuardBonus = (int)(60f * SpellVariable.Get(SpellVariable.Handle.Equipment_ShieldOfDawn_RemainDurationSecondsAfterRegularGuard));
            SendClientInstruction_ThroughCutscene(3);
        }

        public void Hide() {
            bIsVisible = false;
            // Fades out over 12 frames, from full alpha for the local owner or from
            // fAlphaForNonOwners for others. The attack is unregistered so a hidden sun cannot
            // hit.
            Watchers.FadeOutRenderComponent watcher = new Watchers.FadeOutRenderComponent(xRenderComponent, 12, xOwningPlayer == CAS.LocalPlayer ? 1f : fAlphaForNonOwners, 0f);
            Program.game._EntityMaster_AddWatcher(watcher);

            SendClientInstruction_ThroughCutscene(2);

            xAttackPhase.UnregisterCurrent();
        }

        public void Appear() {
            bIsVisible = true;
            Watchers.FadeInRenderComponent watcher = new Watchers.FadeInRenderComponent(xRenderComponent, 12, xOwningPlayer == CAS.LocalPlayer ? 1f : fAlphaForNonOwners, 0f, 0);
            Program.game._EntityMaster_AddWatcher(watcher);

            SendClientInstruction_ThroughCutscene(1);

            xAttackPhase.RegisterCurrent(); 
        }

        public void Cancel() {
            bToBeDestroyed = true;

            SendClientInstruction_ThroughCutscene(5);
        }

        public override void ClientUpdate() {
            Update();
        }

        public override void Update() {
            if (xOwningPlayer == null || !xOwningPlayer.bInitializedToServer) { return; }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
                // At counter 4 the server creates the sun on clients, passing the player number,
                // distance and direction that Init reads back.
                if (iCounter == 4) {
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) {
                        Program.game._EntityMaster_InstantiateSpellOnClients(this, true, xOwningPlayer.xEntity.byPlayerNumberOnServer, fDistanceFromPlayer, iSpinDirection);
                    }
                }

                //activate shield based on whether their shield is active or not.
                if (!bIsVisible) {
                    if (xOwningPlayer.xEntity.bShieldUp) {
                        Appear();
                    }
                }
                else {
                    // After the shield drops, a visible sun stays up until both bonuses reach zero
                    // or below.
                    if (!xOwningPlayer.xEntity.bShieldUp && iPerfectGuardBonus <= 0 && iRegularGuardBonus <= 0) {
                        Hide();
                    }
                }
            }
            iPerfectGuardBonus--;
            iRegularGuardBonus--;

            if (xOwningPlayer.xViewStats.bIsDead) {
                bToBeDestroyed = true;
            }

            if (iDesummonIn > 0) {
                iDesummonIn--;
                if (iDesummonIn == 0) {
                    bToBeDestroyed = true;

                    SendClientInstruction_ThroughCutscene(2);
                }
            }

            int iSpinCycleFrame = 30;
            int iCycleLength = (int)(fDistanceFromPlayer * 2f) + 20;

            // A guard bonus scales the spin speed and shortens the hit period, and a perfect guard
            // takes precedence. A multiplier of 2 doubles the spin and makes the period 15 frames.
            // Math.Max keeps the period at least 1, so the modulo below never divides by zero.
            float fSpinSpeedMutliplier = 1f;
            if (iPerfectGuardBonus > 0) {
                fSpinSpeedMutliplier *= SpellVariable.Get(SpellVariable.Handle.Equipment_ShieldOfDawn_SpinSpeedMutliplierAfterPerfectGuard);
                iSpinCycleFrame = Math.Max(1, (int)(iSpinCycleFrame / SpellVariable.Get(SpellVariable.Handle.Equipment_ShieldOfDawn_SpinSpeedMutliplierAfterPerfectGuard)));
            }
            else if (iRegularGuardBonus > 0) {
                fSpinSpeedMutliplier *= SpellVariable.Get(SpellVariable.Handle.Equipment_ShieldOfDawn_SpinSpeedMutliplierAfterRegularGuard);
                iSpinCycleFrame = Math.Max(1, (int)(iSpinCycleFrame / SpellVariable.Get(SpellVariable.Handle.Equipment_ShieldOfDawn_SpinSpeedMutliplierAfterRegularGuard)));
            }
            fSpinCounter += fSpinSpeedMutliplier;
            // The angle comes from fSpinCounter, so speed changes act on it. iCounter paces the
            // ghost images, the server reports and the hit refreshes.
            float fSpinModuloRatio = (float)(fSpinCounter % iCycleLength) / iCycleLength;
            float fAngleInRadians = (fSpinModuloRatio * MathHelper.Pi * 2f + fDistanceFromPlayer) * iSpinDirection;

            Vector2 v2Direction = Utility.RadiansToVector2(fAngleInRadians);

            // Every fourth counter value, a faint ghost image trails a visible sun.
            if (iCounter % 4 == 0 && bIsVisible) {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, 0.06f, 0.5f, 0f));
            }

            iCounter++;

            if (iLastReportedServerCounter >= 0) {
                int iUpdateEvery = 5;
                if (MathHelper.Distance(iCounter, iLastReportedServerCounter) >= 10f) {
                    iUpdateEvery = 2;
                }
                while (iCounter <= iLastReportedServerCounter - iCycleLength) {
                    iCounter += iCycleLength;
                }
                if (Program.game.iTrueFrameUpdates % iUpdateEvery == 0) {
                    if (iCounter < iLastReportedServerCounter) {
                        iCounter += 1;
                    }
                    else {
                        iCounter -= 1;
                    }
                }
            }

            xTransform.v2Pos = xOwningPlayer.xEntity.xTransform.v2Pos + (v2Direction *
                new Vector2(1f, 1f) * fDistanceFromPlayer);

            // Caps other players' view at 0.56 without raising it, so fades still run below that
            // value.
            if (xOwningPlayer != CAS.LocalPlayer) {
                if (xRenderComponent.fAlpha > 0.56f) {
                    xRenderComponent.fAlpha = 0.56f;
                }
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) {
                return;
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) {
                if (iCounter % 10 == 0) {
                    SendClientInstruction(0, iCounter);
                }
            }

            if (iCounter % iSpinCycleFrame == iSpinCycleFrame - 1
                && !xOwningPlayer.xEntity.bInLockedState && !xOwningPlayer.xViewStats.bIsDead) {
                xAttackPhase.lxHitEntities.Clear();
                // Each refresh takes damage from the owner's current iHybridATK50, so the hits
                // follow stat changes.
                xAttackPhase.xStats.iBaseDamage = xOwningPlayer.xEntity.xBaseStats.iHybridATK50;

                xAttackPhase.lxCurrentColliders[0].ibitLayers = xOwningPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            }
        }

        public override void UpdatePosition() {
            Game1 game = Program.GetTheGame();
            if (game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) { return; }

            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        /// <summary>
        /// Clients mirror server state. Instruction 0 syncs the counter with 80% of the client
        /// delay added, 1 shows the sun, 2 hides it, 3 and 4 start guard bonuses and 5 destroys it.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {
            if (byInstructionID == 0) {
                iLastReportedServerCounter = (int)afParams[0];
                iLastReportedServerCounter += (int)(CAS.ClientDelayInFrames * 0.8f);
            }
            else if (byInstructionID == 1) {
                Appear();
            }
            else if (byInstructionID == 2) {
                Hide();
            }
            else if (byInstructionID == 3) {
                OnNormalGuard();
            }
            else if (byInstructionID == 4) {
                OnPerfectGuard();
            }
            else if (byInstructionID == 5) {
                bToBeDestroyed = true;
            }
        }

        public void Kill() {
            SendClientInstruction_ThroughCutscene(2);
            bToBeDestroyed = true;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {
        }

        /// <summary>
        /// Leaves a ghost image and unregisters the attack phase, if one is set.
        /// </summary>
        public override void OnDestroy() {
            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent));

            if (xAttackPhase != null) {
                xAttackPhase.UnregisterCurrent();
            }

            base.OnDestroy();
        }
    }
}
