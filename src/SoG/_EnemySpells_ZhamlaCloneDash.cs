/*
 * Drives one shadow clone of the adult Zhamla: after a frame delay it spawns with a puff and
 * sound, waits a difficulty-scaled warm-up, swings, then slides sideways to an edge of the adult's
 * home rectangle, leaving a ghost and smoke trail, and starts fading out. Init sets the delay and
 * facing, and Update counts frames and calls Spawn once the delay runs out. iState and iCounter
 * pick each step. Clients run extra Updates to catch up on network lag.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG.Localization;



namespace SoG
{
    public class _EnemySpells_ZhamlaCloneDash : ISpellInstance
    {
        /// <summary>
        /// Animation ids of the clone, right and left facings of its dash and ground attack.
        /// </summary>
        private enum ZhamlaSprites : ushort
        {
            DashRight = 1,
            DashLeft = 3,
            AttackGroundRight = 5,
            AttackGroundLeft = 7,
        }

        public AttackPhase xAttackPhasePlayer;
        public Vector2 v2DashDir;
        public int iCounter;
        /// <summary>
        /// 0 while dashing; set to 1 after the attack, after which Update only counts frames.
        /// </summary>
        private int iState;
        /// <summary>
        /// Frames left before Spawn; the iDelay setter keeps it at 1 or more, so Spawn runs no
        /// earlier than the first Update.
        /// </summary>
        private int _iDelay = 1;
        public Vector2 v2Spawn;
        public Vector2 v2JumpTarget;
        /// <summary>
        /// Extra Updates a client still owes to make up its network delay, capped at 10.
        /// </summary>
        private int iClientDelayToCompensate;

        public int iDelay { get { return this._iDelay; } set { this._iDelay = Math.Max(1, value); } }

        /// <summary>
        /// p_afInitFloats[0] is the spawn delay in frames; [1] is a facing byte turned into the
        /// dash vector.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            this.iDelay = (int)p_afInitFloats[0];
            this.v2DashDir = Utility.AnimationDirectionToVector2((byte)p_afInitFloats[1]);

            this.iClientDelayToCompensate = Math.Min(10, CAS.ClientDelayInFrames);
        }

        private void Spawn()
        {
            CAS.SoundSystem.PlayCue("Zhamla_ShadowSpawn", this.xTransform.v2Pos);

            Enemy xZhamlaAdult;
            xZhamlaAdult = (Enemy)CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult);

            SortedAnimated xShadowPuff;
            xShadowPuff = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv4, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xShadowPuff.xRenderComponent.fVirtualHeight = 1f;

            this.xRenderComponent.SwitchAnimation((ushort)ZhamlaSprites.DashRight);
            if (this.v2DashDir.X > 0f)
            {
                this.xRenderComponent.SwitchAnimation((ushort)ZhamlaSprites.DashRight);
            }
            else
            {
                this.xRenderComponent.SwitchAnimation((ushort)ZhamlaSprites.DashLeft);
            }

            this.v2Spawn = this.xTransform.v2Pos;
            // Only X moves, to an edge of the adult's home rectangle, so the dash stays at the
            // spawn height; a dash X of zero or less picks the left edge.
            this.v2JumpTarget = this.v2Spawn;
            if (v2DashDir.X > 0f)
            {
                this.v2JumpTarget.X = xZhamlaAdult.xBehaviour.recHomeRectangle.Right;
            }
            else
            {
                this.v2JumpTarget.X = xZhamlaAdult.xBehaviour.recHomeRectangle.Left;
            }
        }


        public override void ClientUpdate()
        {
            // While frames are owed, two Updates run per frame, so a 10-frame delay is made up
            // over 10 frames.
            if (this.iClientDelayToCompensate > 0) { this.iClientDelayToCompensate--; this.Update(); }
            this.Update();
        }


        public override void Update()
        {
            if (this._iDelay > 0)
            {
                // Spawn runs in the same Update in which the delay reaches zero, so with iDelay 3
                // the third call spawns and counts frame 1.
                if ((--this._iDelay) == 0)
                {
                    this.Spawn();
                }
                else
                {
                    return;
                }
            }
            if (this.bToBeDestroyed) { return; }

            this.iCounter++;

            int iWarmUpTime;
            int iMovementTime;
            Vector2 v2ClientOldPos;
            Vector2 v2ClientIn;

            if (this.iState == 0)//dashing
            {
                // Warm-up shrinks by 3 frames per difficulty step, down to 15; difficulty 2 gives
                // 24, so the swing starts at frame 64, the hit is live from 68 and ends at 75.
                iWarmUpTime = 30 - CAS.DifficultySetting * 3;
                if (iWarmUpTime < 15) { iWarmUpTime = 15; }
                iMovementTime = iWarmUpTime + 40;

                if (this.iCounter == iMovementTime)
                {
                    CAS.SoundSystem.PlayCue("Zhamla_ShadowAttack", this.xTransform);

                    if (this.v2DashDir.X > 0f)
                    {
                        this.xRenderComponent.SwitchAnimation((ushort)ZhamlaSprites.AttackGroundRight);
                    }
                    else
                    {
                        this.xRenderComponent.SwitchAnimation((ushort)ZhamlaSprites.AttackGroundLeft);
                    }
                }

                if (this.iCounter == iMovementTime + 4)
                {
                    this.xAttackPhasePlayer.RegisterCurrent();
                }

                // The counter resets to 0 here, so the movement block below skips this frame.
                if (this.iCounter == iMovementTime + 4 + 7)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                    this.iState = 1;
                    this.iCounter = 0;

                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xRenderComponent, 8, this, this.xRenderComponent.fAlpha, 0f), true);
                }

                if (this.iCounter >= iMovementTime + 4)
                {
                    v2ClientOldPos = this.xTransform.v2Pos;
                    // Runs from iMovementTime+4 to +10, taking the weight from 0 to 1 in sixths;
                    // on +11 the state changes instead.
                    this.xTransform.v2Pos = Vector2.Lerp(this.v2Spawn, this.v2JumpTarget, (this.iCounter - iMovementTime - 4) / 6f);

                    //ghostly trail
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xTransform.v2Pos, this.xRenderComponent, Color.White, 0.03f, 0.4f, 0f));


                    // Ten smoke puffs spread along the step just moved, each jittered up to 6
                    // units in a random direction.
                    for (int k = 0; k < 10; k++)
                    {
                        v2ClientIn = Vector2.Lerp(v2ClientOldPos, this.xTransform.v2Pos, k / 10f);
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(v2ClientIn + new Vector2(0f, 3f) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 6f, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = -20;
                    }

                }



            }
        }

        public override void UpdatePosition()
        {
            // Non-clients return at once; only a client pushes the clone.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) { return; }

            this.xTransform.DoPush(1.0f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Only hits that carry stats set bDidHitMonster.
            if (xBaseStats != null)
            {
                this.bDidHitMonster = true;
            }
        }


        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
