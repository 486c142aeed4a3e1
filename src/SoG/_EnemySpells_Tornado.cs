/*
 * Drives a wandering tornado spell that either belongs to an enemy or roams freely. Init reads
 * speed and lifetime and shows a fading red target circle. Update moves it after a 60-tick
 * grow-in, eases its heading toward a random turn rate picked every 90 ticks, and ends its player
 * attack phase 60 ticks before removal. Cosmetic, shared with ClientUpdate, scales and fades it by
 * the tick counter and flags it for destruction at iDestroyAt. A free tornado bounces off
 * non-player hits and carries players off through a TornadoedPlayer object; an owned one ages two
 * ticks per update and ignores hits.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Bagmen;

namespace SoG
{
    public class _EnemySpells_Tornado : ISpellInstance
    {
        //Variables
        public AttackPhase xAttackPhasePlayer; //does general damage and pushback
        /// <summary>
        /// Its first collider gains the caught player's collider layer in OnAttackHit and loses it
        /// again when iCooldown reaches zero.
        /// </summary>
        public AttackPhase xAttackPhaseEnvironment;
        public Vector2 v2Direction = Vector2.Zero;
        /// <summary>
        /// In UpdatePosition, a client gap to the server position at or above this distance moves
        /// the client faster, at 1.25 times the velocity.
        /// </summary>
        private float fMaximumAllowedLocalDistance = 5f;
        public WorldActor xTargetActor;

        /// <summary>
        /// Set to 60 when a player is caught. Update decrements it each tick, and the caught
        /// player's layer is released when it hits exactly zero.
        /// </summary>
        private int iCooldown;

        public float fVelocity = 3f;
        public int iDestroyAt = 300;
        /// <summary>
        /// Tick count compared against iDestroyAt. The grow-in, movement start, turn changes and
        /// fade-out are all timed from it.
        /// </summary>
        public int iExistTimer;

        public float fCurDir;
        /// <summary>
        /// Heading angle. fCurrentRotSpeed eases toward fRotSpeedTarget and is added to it each
        /// update.
        /// </summary>
        public float fCurrentRot; //in radians
        public float fCurrentRotSpeed; //in radians
        public float fRotSpeedTarget; //in radians

        /// <summary>
        /// The player whose collider layer was added to the environment attack phase. It is cleared
        /// when the cooldown ends.
        /// </summary>
        private PlayerEntity xCurrentCaught;

        public Enemy xOwnerEnemy;

        #region Overrides

        /// <summary>
        /// Needs at least two floats: [0] is the velocity and [1] the lifetime in ticks, cut to an
        /// int.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats) //fvelo, idestroyat
        {
            fVelocity = p_afInitFloats[0];
            iDestroyAt = (int)p_afInitFloats[1];

            {
                // Registers with the SeasonChangeBagman only if one exists.
                SeasonChangeBagman x = Program.game._EntityMaster_GetBagmanOfType<SeasonChangeBagman>();
                if (x != null)
                {
                    x.AddAffectedEntity(this);
                }
            }

            SortedAnimated RedTargeter = Program.game._EffectMaster_AddEffect
                (new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Targeting_Circle_Red, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // Two watchers scale out and fade out the red circle's render component.
            Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(RedTargeter.xRenderComponent, 12, 1f, false, 50), true);
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(RedTargeter.xRenderComponent, 12, 50, RedTargeter, 1f, 0), true);
        }

        /// <summary>
        /// Moves the timer to 70 ticks before the end but never backwards. With iDestroyAt 300, the
        /// timer becomes 230, the fade starts at 240 and the tornado is removed at 300.
        /// </summary>
        public void PrepareDestroy()
        {
            if (iExistTimer < iDestroyAt - 70)
                iExistTimer = iDestroyAt - 70;
        }

        /// <summary>
        /// An owned tornado gets a second increment here, as it does in Update, so clients age at
        /// the server's rate.
        /// </summary>
        public override void ClientUpdate()
        {
            iExistTimer++;
            if (xOwnerEnemy != null)
            {
                iExistTimer++;
            }
            Cosmetic();
        }

        public void Cosmetic()
        {
            //Separated from Update()
            if (iExistTimer >= iDestroyAt - 60)
            {
                // Fade over the last 60 ticks. With iDestroyAt 300 and the timer at 270, scale and
                // alpha are 1 - 30/60 = 0.5.
                float fScale = 1f - ((iExistTimer - (iDestroyAt - 60)) / 60f);
                xRenderComponent.fAlpha = fScale;
                xRenderComponent.fScale = fScale;
            }

            int iConst = 60;
            if (iExistTimer < iConst)
            {
                // Grows in over the first 60 ticks at half alpha. At tick 30 the scale is 0.5.
                xRenderComponent.fScale = (iExistTimer / (float)iConst);
                xRenderComponent.fAlpha = 0.5f;
            }
            else if (iExistTimer == iConst || (xOwnerEnemy != null && iExistTimer == iConst + 1))
            {
                // Runs when the grow-in ends. The player attack phase becomes active and alpha is
                // raised to 0.7.
                if (xAttackPhasePlayer != null)
                    xAttackPhasePlayer.RegisterCurrent();

                xRenderComponent.fAlpha = 0.7F;
            }

            if (iExistTimer >= iDestroyAt)
                bToBeDestroyed = true;
        }

        public override void Update()
        {
            iCooldown--;

            // Fires once, 60 updates after a catch. The XOR toggles off the layer bit OnAttackHit
            // ORed in.
            if (iCooldown == 0)
            {
                if (xCurrentCaught != null)
                {
                    xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers ^= xCurrentCaught.xCollisionComponent.ibitCurrentColliderLayer;
                    xCurrentCaught = null;
                }
            }

            if (xTargetActor != null)
            {
                // A target with no HP left ends the tornado at once, skipping the rest of the
                // update.
                if (xTargetActor.xBaseStats.iHP <= 0)
                {
                    bToBeDestroyed = true;
                    return;
                }
            }

            if (xOwnerEnemy != null)
            {
                if (xOwnerEnemy.bDefeated)
                {
                    // Defeat only flags destruction. This update still runs to the end.
                    bToBeDestroyed = true;
                }
                // Together with line 448, an owned tornado ages 2 ticks per update. The checks
                // below also accept the following value so a skipped value still triggers them.
                iExistTimer++;
            }

            // Movement starts only after the 60-tick grow-in.
            if (iExistTimer >= 60)
            {
                xTransform.v2Pos += v2Direction * fVelocity;
            }

            // The server position mirrors the local one, so clients have a target to smooth
            // toward.
            xTransform.v2ServerPos = xTransform.v2Pos;

            // Picks a new turn rate, uniform in [-0.06, 0.06) radians per tick. A roll of 0.75
            // gives -0.06 + 0.12 * 0.75 = 0.03.
            if (iExistTimer % 90 == 0 || (xOwnerEnemy != null && iExistTimer % 90 == 1)) //Change directions
            {
                float fMaxRot = 0.06f;
                double dubResult = CAS.RandomInLogic.NextDouble();
                double dubRange = (-fMaxRot) + (fMaxRot * 2) * dubResult;
                float fVal = (float)dubRange;
                fRotSpeedTarget = fVal;
            }

            // Moves 10% of the way toward the target turn rate each tick. The direction is rebuilt
            // from the angle, so a heading change must go through fCurrentRot.
            fCurrentRotSpeed = MathHelper.Lerp(fCurrentRotSpeed, fRotSpeedTarget, 0.1f);
            fCurrentRot += fCurrentRotSpeed;
            v2Direction = Utility.RadiansToVector2(fCurrentRot);

            iExistTimer++;
            int iCurrentDifficulty = GameSessionData.iBaseDifficulty;

            // Ends the player attack phase at the same tick the fade-out begins.
            if (iExistTimer == iDestroyAt - 60 || (xOwnerEnemy != null && iExistTimer == iDestroyAt - 59))
            {
                xAttackPhasePlayer.UnregisterCurrent();
            }
            Cosmetic();
        }

        /// <summary>
        /// Runs only on clients. Within 1.05 times the velocity (3.15 at velocity 3) the tornado
        /// snaps to the server position; within fMaximumAllowedLocalDistance it steps at the normal
        /// velocity; farther away it steps 1.25 times as fast.
        /// </summary>
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            v2Direction = Vector2.Normalize(xTransform.v2ServerPos - xTransform.v2Pos);

            if (this.xTransform.v2ServerPos != this.xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero)
            {
                float fDistA = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);

                if (fDistA <= (fVelocity * 1.05f))
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else if (fDistA < fMaximumAllowedLocalDistance)
                {
                    xTransform.v2Pos += v2Direction * fVelocity;
                }
                else
                {
                    //local 'smoothing', always adjusts a little bit
                    xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
                }
            }
            // Applies any pending push every call, including when no position correction was made.
            xTransform.DoPush(1.0f);
        }

        public void SetOwnerEnemy(Enemy x)
        {
            xOwnerEnemy = x;
            // Instruction 0 carries the enemy ID, so clients link the owner in
            // InstructionsFromServer.
            SendClientInstruction(0, x.iID);

            if (xOwnerEnemy.enType == EnemyCodex.EnemyTypes.SeasonKnight_Autumn)
            {
                (xOwnerEnemy.xBehaviour as Behaviours.AutumnKnightAI).xOccupiedTornado = this;
            }

            // Raises the timer to at least 20, shortening the grow-in of an owned tornado.
            if (iExistTimer < 20)
            {
                iExistTimer = 20;
            }
        }

        /// <summary>
        /// Only instruction 0 is handled. The ID is cast to ushort and ignored if no such enemy is
        /// listed.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                ushort iID = (ushort)afParams[0];
                if (Program.game.dixEnemyList.ContainsKey(iID))
                {
                    xOwnerEnemy = Program.game.dixEnemyList[iID];

                    if (xOwnerEnemy.enType == EnemyCodex.EnemyTypes.SeasonKnight_Autumn)
                    {
                        (xOwnerEnemy.xBehaviour as Behaviours.AutumnKnightAI).xOccupiedTornado = this;
                    }
                }
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // An owned tornado ignores every hit.
            if (xOwnerEnemy != null)
                return;

            if (xBaseStats != null )
                bDidHitMonster = true;

            // Hits on anything but a player reverse the heading. Adding PI to fCurrentRot keeps
            // the reversal after Update rebuilds v2Direction from the angle.
            if (xBaseStats == null || (xBaseStats.xOwner as PlayerEntity) == null)
            {
                //Normal physical hit, normal behavior
                v2Direction *= -1;
                fCurrentRot += (float)Math.PI;

                return;
            }

            // A player can be caught only when no catch is cooling down, and a catch starts a
            // 60-tick cooldown.
            if (iCooldown > 0)
                return;
            else
                iCooldown = (60);

            PlayerEntity Target = (xBaseStats.xOwner as PlayerEntity);

            //Pick the player up!
            TornadoedPlayer FU = (TornadoedPlayer)Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)359, Vector2.Zero);
            FU.SetPlayer(Target, this);

            // Adds the caught player's collider layer to the environment attack phase's first
            // collider. Update removes it when the cooldown ends.
            xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = (xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers |
                Target.xCollisionComponent.ibitCurrentColliderLayer);

            xCurrentCaught = Target;
        }

        public override void OnDestroy()
        {
            // Both attack phases are unregistered before base.OnDestroy, each only if it exists.
            if (xAttackPhasePlayer != null)
                xAttackPhasePlayer.UnregisterCurrent();
            if (xAttackPhaseEnvironment != null)
                xAttackPhaseEnvironment.UnregisterCurrent();
            base.OnDestroy();
        }

        #endregion
    }
}
