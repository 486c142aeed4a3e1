/*
 * An enemy root that travels in a straight line, plays a dig sound every 20 updates, leaves dig
 * effects and expires after 70 updates. If it hits a player, it stops, spawns a RootedPlayer
 * holding that player and sends instruction 2 to clients. Once that RootedPlayer is destroyed,
 * FreePlayer marks the root for removal and sends instruction 1. Clients move their copy in
 * ClientUpdate and steer it toward the server position in UpdatePosition while iClientPhase is 0.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_SummerElderRoot : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;

        public Vector2 v2Direction = Vector2.Zero;
        /// <summary>
        /// Above this distance from the server position, UpdatePosition moves at 1.25 times the
        /// velocity to catch up.
        /// </summary>
        private float fMaximumAllowedLocalDistance = 5; //before leaping forward

        public float fVelocity = 3f;

        /// <summary>
        /// IncrementForceCancel frees the rooted player as soon as this reaches 1.
        /// </summary>
        public int iForceCancel;

        //Hit
        private int iInRootCounter;
        /// <summary>
        /// Drives the sound every 20 updates and expiry at 70 while the root is still moving.
        /// </summary>
        public int iExistTimer;

        public bool bReleaseOwner;
        private RootedPlayer xRootedPlayer = null;

        /// <summary>
        /// 0 while the root is moving. Instruction 2 sets it to 1, which stops client movement and
        /// correction.
        /// </summary>
        public int iClientPhase = 0;

        /// <summary>
        /// p_afInitFloats holds the velocity, then the X and Y of the direction.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            this.fVelocity = p_afInitFloats[0];
            this.v2Direction = new Vector2(p_afInitFloats[1], p_afInitFloats[2]);
        }

        public override void Update()
        {
            this.xTransform.v2Pos += this.v2Direction * this.fVelocity;
            // The server's own position is always its authoritative position.
            this.xTransform.v2ServerPos = this.xTransform.v2Pos;

            // While not rooting, the root moves and expires. Once rooting, it only waits for the
            // RootedPlayer to be destroyed.
            if (iInRootCounter == 0)
            {
                if (iExistTimer % 20 == 0)
                    Program.GetTheGame().xSoundSystem.PlayCue("Halloweed_SnareDig", xTransform);

                iExistTimer++;
                if (iExistTimer >= 70)
                    bToBeDestroyed = true;

                AddDigEffect(this.xTransform.v2Pos);
            }
            else
            {
                if (xRootedPlayer != null && xRootedPlayer.bToBeDestroyed)
                    FreePlayer();
            }
        }

        public void Free()
        {
            if (xRootedPlayer != null)
                xRootedPlayer.Free();
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client || this.iClientPhase != 0)
                return;

            // Aims at the server position. For example, with velocity 3, a gap of 3.15 or less
            // snaps, a gap up to 5 moves 3 per step, and anything larger moves 3.75.
            if (this.xTransform.v2ServerPos != this.xTransform.v2Pos)
                this.v2Direction = Vector2.Normalize(this.xTransform.v2ServerPos - this.xTransform.v2Pos);

            //follows the server pos
            if (this.xTransform.v2ServerPos != this.xTransform.v2Pos && this.xTransform.v2SmoothPush == Vector2.Zero)
            {
                float fServerDistance = Vector2.Distance(this.xTransform.v2ServerPos, this.xTransform.v2Pos);

                if (fServerDistance <= fVelocity * 1.05f)
                {
                    this.xTransform.v2Pos = this.xTransform.v2ServerPos;
                }
                else if (fServerDistance < fMaximumAllowedLocalDistance)
                {
                    // Keep going in the same direction when we can.
                    this.xTransform.v2Pos += v2Direction * fVelocity;
                }
                else
                {
                    this.xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
                }
            }

            this.xTransform.DoPush(1);
        }

        public override void ClientUpdate()
        {
            if (iClientPhase == 0)
            {
                //Continue Movement
                this.xTransform.v2Pos += v2Direction * fVelocity;

                if (iExistTimer % 20 == 0)
                    Program.GetTheGame().xSoundSystem.PlayCue("Halloweed_SnareDig", xTransform);

                iExistTimer++;

                AddDigEffect(this.xTransform.v2Pos);
            }

            base.ClientUpdate();
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 1 frees the player, and instruction 2 stops client movement. Instruction
            // 0 and unknown ids do nothing.
            if (byInstructionID == 0)
                return;
            else if (byInstructionID == 1)
            {
                FreePlayer();
            }
            else if (byInstructionID == 2)
            {
                this.iClientPhase = 1;
            }
        }

        public void AddDigEffect(Vector2 v2StandOff)
        {
            Random xRand = Program.GetTheGame().randomInVisual;
            // Scatters each dig effect up to 2 units on each axis around the given point.
            Vector2 v2Off = new Vector2(-2 + (float)xRand.NextDouble() * 4, -2 + (float)xRand.NextDouble() * 4);
             
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Off + v2StandOff, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Halloweed_DigRoot));
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (this.bToBeDestroyed)
                return;

            // A hit on anything other than a player destroys the root without rooting.
            if (xBaseStats != null && xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player)
            {
                this.bDidHitMonster = true;
            }
            else
            {
                this.bToBeDestroyed = true;
                return;
            }

            PlayerEntity xEnemy = (PlayerEntity)xBaseStats.xOwner;

            // Unregistering both attack phases stops further hits while the player is held.
            this.xAttackPhasePlayer.UnregisterCurrent();
            this.xAttackPhaseEnvironment.UnregisterCurrent();

            this.fVelocity = 0;
            this.iInRootCounter = 1;

            // The RootedPlayer is spawned at the player's position and holds that player.
            this.xRootedPlayer = (RootedPlayer)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ElderTrapRoot, xEnemy.xTransform.v2Pos);
            this.xRootedPlayer.SetPlayer(xEnemy);

            Program.GetTheGame(); // just to create a game if there is none. Otherwise it fails when we're hosting.

            this.SendClientInstruction(2, new float[] { });
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                this.bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// The threshold is 1, so the first call already frees the rooted player.
        /// </summary>
        public void IncrementForceCancel()
        {
            this.iForceCancel++;
            if (this.iForceCancel >= 1)
            {
                Free();
            }
        }

        /// <summary>
        /// Flags the owner for release, removes the root and tells clients with instruction 1.
        /// </summary>
        private void FreePlayer()
        {
            this.bReleaseOwner = true;
            bToBeDestroyed = true;

            SendClientInstruction(1, new float[] { });
        }

        /// <summary>
        /// Unregisters both attack phases again before the base cleanup, which also covers a root
        /// that expired without hitting.
        /// </summary>
        public override void OnDestroy()
        {
            this.xAttackPhasePlayer.UnregisterCurrent();
            this.xAttackPhaseEnvironment.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}
