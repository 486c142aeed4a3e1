/*
 * A pressure-plate guard challenge: while a player stands on the plate, the server fires a series
 * of non-damaging projectiles, and each one the player guards lights one of six screen effects.
 * Update does most of the work. The server checks player positions against recCheckForPlayers,
 * reports plate changes through StepOnPlate and StepOffPlate (network instructions 6 and 7), and
 * times the shots. Clients only mirror enable and disable from the decaying iButtonPress counter.
 * Animation callbacks spawn projectiles or start the finishing effect. Setup must run before
 * Update, because Update uses the button, ground and screen effects that Setup creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class Unique_PerfectGuardRoguelikeChallenge : DynamicEnvironment
    {
        /// <summary>
        /// When false, the server's Update returns before any shot logic; Enable sets it, while
        /// Disable and Finish clear it.
        /// </summary>
        public bool bEnabled;
        /// <summary>
        /// A 25x24 area placed 128 left of and 14 above the entity position; any player whose
        /// position point is inside counts as pressing.
        /// </summary>
        public Rectangle recCheckForPlayers;

        public SortedAnimated xButtonEffect;
        public SortedAnimated xGroundEffect;

        /// <summary>
        /// While true, Update does nothing but send a one-byte message each frame, and
        /// OnAdvancedNetworkMessage clears it once the client has read the instance info.
        /// </summary>
        public bool bDoClientSynch;
        /// <summary>
        /// Set to 40 by every StepOnPlate and counted down otherwise, so the challenge only
        /// disables after the plate has been released for a while.
        /// </summary>
        int iButtonPress = 0;

        /// <summary>
        /// Finish sets 1, StartEffect sets 2 and OpenDoor sets 3; only 3 is read, and it stops
        /// Update right after iCounter is incremented.
        /// </summary>
        int iPhase = 0;

        int iCounter = 0;

        /// <summary>
        /// The six screen effects from Setup, indexed in order by both the startup animation and
        /// iShotsGuarded.
        /// </summary>
        public List<SortedAnimated> lxScreens = new List<SortedAnimated>();

        public int iShotsGuarded = 0;
        public int iShotsFired = 0;
        /// <summary>
        /// There are ten shots but only six screens, so guarded shots seven to ten light nothing.
        /// </summary>
        public int iNumberOfShots = 10;
        public int iNextShot = 60;
        /// <summary>
        /// Zero means idle; StepOnPlate sets it to 1, and the server then increments it every
        /// frame.
        /// </summary>
        public int iStartupCounter = 0;
        public bool bFailed = false;

        public Unique_PerfectGuardRoguelikeChallenge() { }

        public bool CheckCompletion ()
        {
            return false;
        }


        /// <summary>
        /// Runs only on the server or offline; the first alterable value of the animation event
        /// picks the action.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;


            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                Vector2 v2Move = new Vector2(-1, 0);
                Vector2 v2Offset = new Vector2(-14, -10.0f);
                float fVelocity = 2.4f;
               
                // The projectile spawns 14 units left of and 10 units above the entity and travels
                // left at 2.4.
                _EnemySpells_PGTestGuardableProjectileRoguelike xProjectile = (_EnemySpells_PGTestGuardableProjectileRoguelike)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.PGTestGuardableProjectileRoguelike, this, xTransform.v2Pos + v2Offset, true, fVelocity);
                xProjectile.xChallengePG = this;
                xProjectile.xSpellOwner = this;
                xProjectile.fVelocity = fVelocity;
                xProjectile.v2Direction = v2Move;
                // The first attack collider gets the same layers as this entity's movement
                // collider, and players and neutrals are added as targets.
                xProjectile.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xCollisionComponent.xMovementCollider.ibitLayers;
                xProjectile.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xProjectile.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xProjectile.xAttackPhasePlayer.xStats.fKnockBack = 10;
                // The hit deals no damage and only knocks back by 10.
                xProjectile.xAttackPhasePlayer.xStats.iBaseDamage = 0;
                xProjectile.xAttackPhasePlayer.xStats.bNonDamaging = true;
                xProjectile.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                xProjectile.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                xProjectile.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;

                xProjectile.iDestroyAt = 200;

                // the +=(plus equals) is only here to scand Z offset
                xProjectile.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                xProjectile.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // The finishing effect starts locally, and instruction 1 makes each client call
                // StartEffect too.
                StartEffect();
                SendNetworkInstruction(new float[] { 1 });
            }
        }

        public override void Setup()
        {
            // Preloads the floor light-trail texture that InstaComplete loads again later.
            Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Puzzles/Misc/PerfectGuardCrystal/lighttrail_floor");

            xGroundEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(103, 2), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_PowerLine));
            
            xButtonEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(115, 3), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_Button));

            // Example: an entity at (400,200) gives a rectangle covering x 272 to 296 and y 186 to
            // 209, because Contains excludes the right and bottom edges.
            recCheckForPlayers = new Rectangle((int)xTransform.v2Pos.X - 128, (int)xTransform.v2Pos.Y - 14, 25, 24);

            Program.game.xRenderMaster.RegisterSortedRenderComponent(this.xRenderComponent);

            // The screens use fixed world coordinates rather than the entity position: y 118 and x
            // from 266 to 366 in steps of 20.
            lxScreens.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(266,118), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_ClearScreen)));
            lxScreens.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(286,118), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_ClearScreen)));
            lxScreens.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(306,118), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_ClearScreen)));
            lxScreens.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(326,118), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_ClearScreen)));
            lxScreens.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(346,118), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_ClearScreen)));
            lxScreens.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(366,118), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_PerfectGuardChallenge_ClearScreen)));
            
        }

        /// <summary>
        /// Skips the challenge and shows its completed state: it adds glow-trail effects at fixed
        /// positions, switches both animations to their completed frames and clears bDoClientSynch
        /// so normal Update logic can run.
        /// </summary>
        public void InstaComplete()
        {

            Program.game._EffectMaster_AddEffect(new _Effect_GlowTrail
            (
                Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_rightperfectgiard"),
                new Vector2(5114, 75),
                new Color(191, 255, 241),
                0.09f,
                3,
                450
            ));
            Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow
            (
                Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Puzzles/Misc/PerfectGuardCrystal/lighttrail_floor"),
                new Vector2(5219, 138),
                new Color(58, 251, 103),
                0.16f,
                1,
                5,
                0.8f,
                0.15f
            ));

            xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
            (xGroundEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
            bDoClientSynch = false;
        }

        public void Enable()
        {
            bEnabled = true;
            // Shots only fire once the active animation is 2, as the server's Update checks.
            xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            (xGroundEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
        }

        public void Disable()
        {
            bEnabled = false;
            xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
            (xGroundEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Switches to animation 5 and clears bEnabled, so the server's Update stops at its
        /// not-enabled branch and no more shots fire.
        /// </summary>
        public void Finish()
        {
            xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
            bEnabled = false;
            iPhase = 1;
        }
        public void StartEffect()
        {
            iPhase = 2;
            iCounter = 0;
        }

        public void OpenDoor()
        {
            // Phase 3 freezes Update after its counter step, and the camera shakes with a value of
            // 30.
            iPhase = 3;

            Program.GetTheGame().xCamera.SetShake(30);
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Only attacks with the handle "PGTest" are considered, and only while enabled.
            if (xAtPhase != null && xAtPhase.xStats.sAttackHandle == "PGTest")
            {
                if (bEnabled)
                {
                    
                }
            }
            
        }

        /// <summary>
        /// Codes: 0 is Finish, 1 is StartEffect, 6 is StepOnPlate and 7 is StepOffPlate. A client
        /// receiving 6 resets its iButtonPress to 40, which keeps its countdown in step with the
        /// server.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
                Finish();
            if(p_af[0] == 1)
                StartEffect();

            if (p_af[0] == 5)
            { }

            if (p_af[0] == 6)
                StepOnPlate();
            if (p_af[0] == 7)
                StepOffPlate();
            
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // The server answers any advanced message with its instance info; the client's
            // per-frame request in Update is what triggers this.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage om = CreateMessage();
                WriteNetworkInstanceInfo(om);
                SendMessage(om);
                return;
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
               // A reply only applies while a sync is pending, so repeated server replies after
               // the first are ignored.
               if (!bDoClientSynch)
                    return;

               ReadNetworkInstanceInfo(msg);
               bDoClientSynch = false;
            }
        }


        public void ShotGuarded()
        {
            // The screen index is the count before incrementing: the third guarded shot lights
            // lxScreens[2].
            if (lxScreens.Count > iShotsGuarded)
            {
                lxScreens[iShotsGuarded].xRenderComponent.AsAnimated().SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
            }
            iShotsGuarded++;
            // Equality means Finish runs once, at exactly ten; later calls only keep counting.
            if (iShotsGuarded == iNumberOfShots)
            {
                Finish();
            }
        }

        public void Fail()
        {
            // Once set, Update fires no further shots until something clears it.
            bFailed = true;
            xRenderComponent.SwitchAnimation(7); //all the deactivation, but do not reset the shots or play the reset shots.
        }

        public override void Update()
        {

            if (bDoClientSynch)
            {
                OutMessage om = CreateMessage();
                om.Write((byte)0);
                SendMessage(om);
                return;
            }

            // Counts every frame, even in phase 3.
            iCounter++;

            if(iPhase == 3)
            {
                return;
            }

            //Activation done from client
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if(!bEnabled)
                {
                    // A client enables only from the idle animation 0, and only while a recent
                    // plate signal has left iButtonPress above zero.
                    if(xRenderComponent.iActiveAnimation == 0 && iButtonPress > 0)
                    {
                        Enable();
                    }
                    return;
                }
                //Deactivate when no longer pressed
                else
                {
                    // The client counter only falls while the button effect plays animation 0, and
                    // Disable runs when it reaches zero.
                    if (xButtonEffect.xRenderComponent.AsAnimated().iActiveAnimation == 0 && iButtonPress > 0)
                    {
                        iButtonPress -= 1;

                        if (iButtonPress <= 0)
                        {
                            Disable();
                        }
                    }
                }
                return;
            }

            //from here is server code

            bool bPlayerPressing = false;
            // A single player inside the rectangle is enough.
            foreach (var pair in Program.game.dixPlayers)
            {
                if (recCheckForPlayers.Contains(Utility.Vector2ToPoint(pair.Value.xEntity.xTransform.v2Pos)))
                {
                    bPlayerPressing = true;
                    break;
                }
            }

            //startup counter is the counter for opening up the clip
            #region startup counter and signals
            if (iStartupCounter > 0)
            {
                // Every third frame opens the next screen: counter 3 opens index 0, 6 opens 1, and
                // 18 opens index 5. Later values are out of range, so nothing more happens.
                iStartupCounter += 1;
                int iMax = 3;
                if(iStartupCounter % iMax == 0)
                {
                    int iToUpdate = (iStartupCounter / iMax) - 1;
                    if (iToUpdate >= 0 && iToUpdate < lxScreens.Count)
                    {
                        lxScreens[iToUpdate].xRenderComponent.AsAnimated().SwitchAnimation(1);
                    }
                }
            }

            // One of the two runs every frame; each sends its network instruction only when the
            // button animation actually changes.
            if (bPlayerPressing)
            {
                StepOnPlate(); //signal everyone
            }
            else
            {
                StepOffPlate();
            }
            #endregion
            //Just in case it starts on, when its on animation dont repeat
            if (!bEnabled)
            {
                if (xRenderComponent.iActiveAnimation == 0)
                {
                    // The loop body ignores the pair, so it enables on the first pass when
                    // pressing, and never when dixPlayers is empty.
                    foreach (var pair in Program.game.dixPlayers)
                    {
                        if (bPlayerPressing)
                        {
                            Enable();
                            break;
                        }

                    }
                }
                return;
            }

            // Counts down every enabled frame, including frames outside animation 2.
            iNextShot -= 1;
            if(xRenderComponent.iActiveAnimation == 2) //active and on
            {
                // Reached after about 40 server frames with nobody on the plate, since
                // StepOffPlate removes one press per frame.
                if(iButtonPress <= 0)
                {
                    Disable();
                    return;
                }
                if (!bFailed && iNextShot <= 0 && iShotsFired < iNumberOfShots)
                {
                    iShotsFired += 1;
                    // Starts the shot animation; the projectile itself is created in
                    // OnAnimationCallback.
                    xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);

                    // Next(3) yields 0, 1 or 2, giving a delay of 30, 45 or 60 before the next
                    // shot.
                    int iRand = CAS.RandomInLogic.Next(3); //3 it is the number of cases

                    if (iRand == 0)
                    {
                        iNextShot = 30;
                        return;
                    }
                    if (iRand == 1)
                    {
                        iNextShot = 45;
                        return;
                    }
                    if (iRand == 2)
                    {
                        iNextShot = 60;
                        return;
                    }
                }
            }
            

        }

        public void StepOnPlate()
        {
            // The plate signal and the screen startup restart only on the change into button
            // animation 1, not every frame the player stands there.
            if ((xButtonEffect.xRenderComponent as AnimatedRenderComponent).iActiveAnimation != 1)
            {
                (xButtonEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                SendNetworkInstruction(new float[] { 6 });
                iStartupCounter = 1;
            }
            //Setting how often both the client and server frame checks
            iButtonPress = 40;
        }

        public void StepOffPlate()
        {
            // Button animation 2 and instruction 7 happen once, on release from animation 1.
            if ((xButtonEffect.xRenderComponent as AnimatedRenderComponent).iActiveAnimation == 1)
            {
                (xButtonEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                SendNetworkInstruction(new float[] { 7 } );
            }

            if (iButtonPress > 0)
                iButtonPress -= 1;
        }
        public override void OnDestroy()
        {
        }

    }
}
