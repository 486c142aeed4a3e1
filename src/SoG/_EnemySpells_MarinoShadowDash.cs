/*
 * Runs an enemy shadow clone that can fade in after a delay, winds up, shows a dash indicator and
 * then dashes toward a target, dealing damage through its attack phase until it arrives and
 * removes itself. Callers fill the public fields and then call Setup, since Init does nothing and
 * Setup reads the origin, target, delay, damage and velocity. Update drives a counter-based state
 * machine: state 0 times the wind-up from iCounter, and an animation callback switches to state 1,
 * where the clone moves each tick. OnDestroy unregisters the attack registered during the dash.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_MarinoShadowDash : ISpellInstance
    {
        public Vector2 v2Origin;
        public Vector2 v2Target;

        /// <summary>
        /// Ticks since creation; it also advances during the appear delay and is reset to 0 when
        /// the dash state begins.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Values of iCounter at which the spin animation starts and at which the dash-start
        /// animation plays and the attack is registered; the dash indicator appears 30 ticks before
        /// iDashAt.
        /// </summary>
        public int iSpinAt;
        public int iDashAt;

        public int iDamage;

        /// <summary>
        /// Ticks to stay invisible before appearing; 0 means visible from Setup, with the cloud
        /// effect spawned there.
        /// </summary>
        public int iAppearDelay;

        public byte byDir;

        public bool bWiderAttack;
        /// <summary>
        /// 0 while winding up, 1 while dashing; only the animation callback sets it to 1.
        /// </summary>
        public int iState;

        public AttackPhase xAttackPhasePlayer;

        /// <summary>
        /// Distance moved per tick while dashing; it also sizes the collider and sets the arrival
        /// threshold.
        /// </summary>
        public float fDashVelocity = 15;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }
        public void Setup()
        {
            // The direction is snapped to the closest animation direction, so the dash moves along
            // that direction rather than along the exact vector to the target.
            byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(v2Target - v2Origin));

            if (iAppearDelay == 0)
            {
                SortedAnimated xAnimation = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xAnimation.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight-1;
            }
            else
            {
                // Stays hidden until Update's countdown reaches 0, which spawns the cloud and
                // restores alpha.
                xRenderComponent.fAlpha = 0;
            }

            xAttackPhasePlayer.xStats.iBaseDamage = iDamage;

            // Animation ids are offset by the direction: 12+dir here, then 84+dir and 88+dir later
            // in the dash.
            ushort uhAnimToPlay = (ushort)(12 + byDir);

            xRenderComponent.SwitchAnimation(uhAnimToPlay);
            // Expects the attack phase's first collider to be a box. With the default velocity of
            // 15, the stretched side becomes 25.
            BoxCollider coll = (BoxCollider)xAttackPhasePlayer.lxCurrentColliders[0];
            if (byDir == 1 || byDir == 3)
            {
                coll.iWidth = (int)fDashVelocity + 10;
            }
            else
            {
                // For the other directions the box is turned: the old height becomes the width,
                // and the height takes the stretched length.
                coll.iWidth = coll.iHeight;
                coll.iHeight = (int)fDashVelocity + 10;
            }
        }
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // An event value of 5 marks where movement begins; callbacks with other values change
            // nothing.
            if (xIns.xEvent.afAlterableValues[0] == 5)
            {//We're telling app to start dashing
                iState = 1;
                iCounter = 0;
                xAttackPhasePlayer.RegisterCurrent();

                xRenderComponent.SwitchAnimation((ushort)(byDir+88));
                Program.game.xSoundSystem.PlayCue("MarinoCloneDash", xTransform);
            }
        }
        public override void ClientUpdate()
        {
            Update();
        }
        public override void Update()
        {
            if (bToBeDestroyed == true)
                return;
            // While delayed, only the countdown runs and the state machine waits, though iCounter
            // still advances below.
            if (iAppearDelay > 0)
            {
                iAppearDelay--;
                if (iAppearDelay == 0)
                {
                    SortedAnimated xAnimation = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xAnimation.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight-1;

                    xRenderComponent.fAlpha = 1;

                    Program.game.xSoundSystem.PlayCue("MarinoCloneSummon_DashClone", xTransform);
                }
            }
            else
            {
                if (iState == 0)
                {//Start dashing soon
                    // These are exact-equality checks, so each step fires once, and a step does
                    // not fire if iCounter has already passed its value, for example when the
                    // appear delay is longer.
                    if (iCounter == iSpinAt)
                    {
                        xRenderComponent.SwitchAnimation(5007);
                        Program.game.xSoundSystem.PlayCue("MarinoCloneDashStart", xTransform);
                    }
                    if (iCounter == iDashAt - 30)
                    {
                        // Passed to the watcher as 3 * 6 = 18.
                        int iFramesPerDash = 3;
                        Animation dashDir = new Animation(0, 3, RenderMaster.txNoTex, new Vector2(0, 7), 80, 1, 10, 14, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                            new AnimationInstruction[1]{
                                new AnimationInstruction(
                                     new AnimInsCriteria(
                            AnimInsCriteria.Criteria.TriggerAlwaysAfterXTicks,
                            new float[1]{50}
                        ),new AnimInsEvent(AnimInsEvent.EventType.AdjustAlpha,new float[1]{-1/30f})
                               )
                            }
                        );
                        // Adjusts the indicator sprite's offset and cell size per direction;
                        // directions 0 and 2 set the cell to 14 wide and 10 high.
                        if (byDir == 1)
                            dashDir.v2PositionOffset.X += 10;
                        else if (byDir == 2)
                        {
                            dashDir.v2PositionOffset = new Vector2(7, 10);
                            dashDir.iCellWidth = dashDir.iCellRenderWidth = 14;
                            dashDir.iCellHeight = dashDir.iCellRenderHeight = 10;
                        }
                        else if (byDir == 0) {
                            dashDir.v2PositionOffset = new Vector2(7, 0);
                            dashDir.iCellWidth = dashDir.iCellRenderWidth = 14;
                            dashDir.iCellHeight = dashDir.iCellRenderHeight = 10;
                        }
                        Program.game._EntityMaster_AddWatcher(new Watchers.AttackDashIndicatorWatcher(v2Origin, v2Target, iFramesPerDash * 6,10, dashDir, 0), true);
                    }
                    // Plays the dash-start animation, whose callback event then moves the clone to
                    // state 1.
                    if (iCounter == iDashAt)
                    {
                        xRenderComponent.SwitchAnimation((ushort)(byDir + 84));
                        xAttackPhasePlayer.RegisterCurrent();
                    }
                }
                else if (iState == 1)
                {//Go until you're very close to the target
                    // Stops once within one step of the target: at velocity 15, a remaining
                    // distance of 15 or less ends the dash instead of moving another full step.
                    if (Vector2.Distance(xTransform.v2Pos, v2Target) > fDashVelocity)
                    {
                        xTransform.v2Pos += Utility.AnimationDirectionToVector2(byDir) * fDashVelocity;
                    }
                    else
                    {
                        SortedAnimated xAnimation = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv3, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xAnimation.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight-1;
                        // Once flagged, later Update calls return at once, so the arrival cloud is
                        // spawned only once.
                        bToBeDestroyed = true;
                    }
                }
            }
            // Runs on every tick that was not returned early, including delayed and dashing ticks.
            iCounter++;
        }
        public override void UpdatePosition()
        {
            // Only clients push the transform here; other roles return without moving.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            //This monster should move fine, since we're following its logic via the client anyway.
            xTransform.DoPush(1f);
        }
        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            // Only hits that carry stats count as hitting a monster.
            if (xBaseStats != null)
                bDidHitMonster = true;
        }
        public override void OnDestroy()
        {
            // Releases the attack registered at dash start or in the callback before the base
            // cleanup.
            xAttackPhasePlayer.UnregisterCurrent();
            base.OnDestroy();
        }
    }
}
