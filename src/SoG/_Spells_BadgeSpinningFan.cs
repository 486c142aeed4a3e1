/*
 * Orbits a fan around its owning player and refreshes its attack phase every 30 frames so it can
 * keep hitting. Update derives the angle from iCounter and places the fan fDistanceFromPlayer away
 * from the player. On the server it also reports iCounter to clients every 10 frames with
 * instruction 0. Clients run the same Update and steer their counter toward that report.
 */
using Microsoft.Xna.Framework;

namespace SoG {
    public class _Spells_BadgeSpinningFan : ISpellInstance {
        public PinCodex.PinType enPinType;

        public Vector2 v2Origin;

        public PlayerView xOwningPlayer;

        public AttackPhase xAttackPhase;

        public int iCounter = 0;
        /// <summary>
        /// Stays negative until the first server report. Only after that report does a client
        /// correct its counter.
        /// </summary>
        public int iLastReportedServerCounter = -1;
        public int iSpinDirection = 1;

        public float fDistanceFromPlayer = 0;

        public int iDesummonIn = -1;

        /// <summary>
        /// Damage taken from the attack phase on the first update after it is set, and restored at
        /// each hit refresh.
        /// </summary>
        public int iInitialDamage = -1;

        public override void Init(InMessage msg, params float[] p_afInitFloats) {
            byte byOwner = (byte)p_afInitFloats[0];
            fDistanceFromPlayer = p_afInitFloats[1];
            iSpinDirection = (int)p_afInitFloats[2];

            // An unknown player number ends the spell, but the scale-in watcher is still added.
            xOwningPlayer = Program.game._Player_GetPlayerViewByNumber(byOwner);

            if (xOwningPlayer == null) {
                bToBeDestroyed = true;
            }

            Game1 game = Program.game;
            float fTargetScale = 0.8f;
            game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(this.xRenderComponent, 12, 0f, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, fTargetScale));
        }

        public override void ClientUpdate() {
            Update();
        }

        public override void Update() {
            if (xOwningPlayer == null) { return; }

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

            if (iInitialDamage < 0) {
                if (xAttackPhase != null) {
                    iInitialDamage = xAttackPhase.xStats.iBaseDamage;
                }
            }

            int iSpinCycleFrame = 30;
            // One orbit takes twice the distance plus 20 frames, so at distance 40 it takes 100
            // frames. The distance also offsets the start angle in radians, and an iSpinDirection
            // of -1 reverses the turn.
            int iCycleLength = (int)(fDistanceFromPlayer * 2f) + 20;

            float fSpinModuloRatio = iCounter % iCycleLength / (float)iCycleLength;
            float fAngleInRadians = (fSpinModuloRatio * MathHelper.Pi * 2f + fDistanceFromPlayer) * iSpinDirection;

            Vector2 v2Direction = Utility.RadiansToVector2(fAngleInRadians);

            iCounter++;

            if (iLastReportedServerCounter >= 0) {
                int iUpdateEvery = 5;
                // A client first jumps forward by whole cycles while it is a full cycle behind,
                // which leaves the angle unchanged. It then nudges one frame toward the report
                // every 5 frames, or every 2 frames when 10 or more apart.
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

            if (xOwningPlayer != CAS.LocalPlayer) {
                xRenderComponent.fAlpha = 0.56f;
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) {
                return;
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) {
                if (iCounter % 10 == 0) {
                    SendClientInstruction(0, iCounter);
                }
            }

            // At counter 29, 59 and so on, the hit list is cleared so the same targets can be
            // struck again. Damage is also reset and the collider takes the owner's current
            // layers. This is skipped while the owner is locked or dead.
            if (iCounter % iSpinCycleFrame == iSpinCycleFrame - 1
                && !xOwningPlayer.xEntity.bInLockedState && !xOwningPlayer.xViewStats.bIsDead) {
                xAttackPhase.lxHitEntities.Clear();
                xAttackPhase.xStats.iBaseDamage = iInitialDamage;

                xAttackPhase.lxCurrentColliders[0].ibitLayers = xOwningPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            }
        }

        public override void UpdatePosition() {
            Game1 game = Program.GetTheGame();
            // Only clients copy the computed position into v2ServerPos, keeping it on the locally
            // derived orbit.
            if (game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) { return; }

            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {
            if (byInstructionID == 0) {
                iLastReportedServerCounter = (int)afParams[0];
                // The report is pushed ahead by 80% of the client delay, so a 10-frame delay adds
                // 8.
                iLastReportedServerCounter += (int)(CAS.ClientDelayInFrames * 0.8f);
            }
            else if (byInstructionID == 2) {
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Sends the same instruction 2 as the desummon countdown, which clients treat as destroy.
        /// </summary>
        public void Kill() {
            SendClientInstruction_ThroughCutscene(2);
            bToBeDestroyed = true;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {
        }

        public override void OnDestroy() {
            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent));

            if (xAttackPhase != null) {
                xAttackPhase.UnregisterCurrent();
            }

            base.OnDestroy();
        }
    }
}
