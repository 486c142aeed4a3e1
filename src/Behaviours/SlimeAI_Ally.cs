/*
 * Drives an allied slime combat pet that hops after and attacks enemies near its player owner.
 * Each OnUpdate first continues any queued hop in v2RandMoveDir through Move. Off-client, it then
 * despawns the pet through OnDeathOverride when the pet is too far from its owner, has gone too
 * long without a target, a cutscene is running or the owner has been idle. When the
 * iNextHardUpdate countdown runs out and the animation can be cancelled, it follows path points,
 * picks the closest enemy near the owner, and chooses to chase, sidestep, line up or attack. The
 * server passes hit effects and death to clients as instructions 0 and 1, and it sends the owner
 * as a player number in the network instance info.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Behaviours
{
    public class SlimeAI_Ally : EnemyBehaviour
    {
        private int iCounter = 0;

        /// <summary>
        /// Frames left before the next decision. While it is above zero and v2RandMoveDir is
        /// nonzero, OnUpdate keeps hopping in that direction instead of deciding again. It drops by
        /// one on every OnUpdate.
        /// </summary>
        private int iNextHardUpdate = 0;
        /// <summary>
        /// Queued hop direction, normally unit length or zero. The lining-up branch can shorten it
        /// below one, so Move covers less ground per frame.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        Item xItemLockedOnto;
        /// <summary>
        /// Despawn radius in world units, measured from the owner. It is static, so every pet
        /// shares it.
        /// </summary>
        public static int AutoKillDistance = 280;
        public PlayerView xPlayerOwner;

        private bool bInited = false;
        /// <summary>
        /// Leash distance: a locked target farther than this from the pet is dropped. It starts at
        /// 130, or 600 in RogueLike. Being hit raises it to at least 500, and MakeAgressive sets it
        /// to 1000.
        /// </summary>
        public float fFurthestAllowedDistance = 130;
        /// <summary>
        /// Base spacing for the attack logic. With 30, the pet charges beyond 66 (2.2x), sidesteps
        /// between 37.5 (1.25x) and 66, lines up below 37.5, and may attack at 39 (1.3x) or less.
        /// </summary>
        private float fAttackDistance = 30;
        /// <summary>
        /// True once the pet commits to its target; only then does OnUpdate run the chase and
        /// attack branch. It is cleared when an attack animation starts.
        /// </summary>
        private bool bTotallyMad = false;

        private int iTimeWithoutTarget = 0;

        /// <summary>
        /// Binds the behaviour to the enemy it steers. xPlayerOwner is not set here and must be
        /// assigned, or read from the network, before OnUpdate runs, because OnUpdate dereferences
        /// it every frame.
        /// </summary>
        public SlimeAI_Ally(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fFurthestAllowedDistance = 600;
        }

        /// <summary>
        /// Only widens the leash; the target and mood stay as they are.
        /// </summary>
        public override void MakeAgressive()
        {
            this.fFurthestAllowedDistance = 1000;
        }

        /// <summary>
        /// Movement is applied only during animation 1 (the hop) on rendered frames 2 to 6, so the
        /// slime travels mid-jump and stays put otherwise. A direction longer than one is normalised
        /// first, so the distance per frame never exceeds the movement speed.
        /// </summary>
        public void Move(Vector2 v2MoveDir)
        {
            if (this.xOwner.xRenderComponent.GetCurrentAnimation().iID != 1)
                return;

            int iCurFrame = this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            
            if (Utility.IsWithinRange(iCurFrame, 2, 6))
            {
                if (v2MoveDir.Length() > 1f)
                    v2MoveDir = Utility.Normalize(v2MoveDir);
                this.xOwner.xTransform.v2Pos += v2MoveDir * this.xOwner.xBaseStats.fMovementSpeed;
            }
        }
        /// <summary>
        /// Queues a hop instead of moving now. The direction is stored with a 56-frame countdown,
        /// and OnUpdate feeds it to Move each frame until the countdown reaches zero or a new
        /// decision replaces it.
        /// </summary>
        public void TryMove(Vector2 v2MoveDir)
        {
            iNextHardUpdate = 56;
            v2RandMoveDir = v2MoveDir;
        }

        /// <summary>
        /// Spawns an exclamation emote that shares the pet's transform, so it follows the pet,
        /// drawn 20 pixels above it.
        /// </summary>
        public override void ToBeCaught()
        {
            IEffect xArc = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            xArc.xRenderComponent.xTransform = this.xOwner.xTransform;
            xArc.xRenderComponent.v2OffsetRenderPos.Y = -20;
        }
        public override void EndCatch()
        {
        }


        /// <summary>
        /// Removes the NPC only if it was already marked for destruction, which OnDeathOverride and
        /// instruction 1 both do.
        /// </summary>
        public override void Recall()
        {
            if (xOwner.bToBeDestroyed)
            {
                Program.game._EntityMaster_DestroyNPC(xOwner.iID, false, false);
            }
        }
        /// <summary>
        /// On an unshielded hit, with effects enabled, places an impact flash at the point of
        /// impact. The flash is lifted by the pet's virtual height, tied to the transform of
        /// xBaseStats.xOwner and offset 10 pixels up.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xAtColData.bShielded == false)
                if (Program.GetTheGame().bEffectsOn)
                {
                    IEffect xArcIn = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xArcIn.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                    xArcIn.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xArcIn.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
        }
        /// <summary>
        /// Sprays six slime particles from 3 pixels above the pet. It draws from randomInVisual,
        /// while the decision code in OnUpdate draws from randomInLogic.
        /// </summary>
        public void AddHitEffect()
        {
            if (Program.GetTheGame().bEffectsOn == false)
                return;

            System.Random random = Program.GetTheGame().randomInVisual;


            Vector2 v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, -3);
            for (int i = 0; i < 6; i++)
            {
                // Each component is uniform in [-1, 1). The zero check keeps a zero vector from
                // reaching the normalisation.
                Vector2 v2Dir = new Vector2(-1 + ((float)random.NextDouble()) * 2, -1 + ((float)random.NextDouble()) * 2);
                if (v2Dir == Vector2.Zero)
                    v2Dir = new Vector2(1, 0);
                v2Dir = v2Dir.SafeNormalized();

                // Red slimes get red particles; every other enemy type gets the green default.
                SortedAnimated.SortedAnimatedEffects e = SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle;
                if (xOwner.enType == EnemyCodex.EnemyTypes.RedSlime)
                    e = SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle;

                // f drives both the integer argument, 35 to 59, and the animation time warp, 0.7
                // to 1.3. For example, f = 0.5 gives 47 and 1.0. The speed multiplier, 0.5 to 2.5,
                // comes from a separate draw.
                float f = (float)random.NextDouble();

                SortedAnimated x = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos,
                    e,
                    v2Dir * (0.5f + ((float)Program.GetTheGame().randomInVisual.NextDouble()) * 2),35+ (int)(25 *f),25,0.9f, RenderMaster.SubRenderLayer.Unregistered));
                x.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                (x.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + f * 0.6f;
            }
        }
        /// <summary>
        /// Sends the owner's server player number. ReadNetworkInstanceInfo reads back exactly this
        /// one byte.
        /// </summary>
        public override void WriteNetworkInstanceInfo(OutMessage om)
        {
            om.Write(this.xPlayerOwner.xEntity.byPlayerNumberOnServer);
        }
        public override void ReadNetworkInstanceInfo(InMessage msg)
        {
            byte byPlayerIndex = msg.ReadByte();
            
            PlayerView xPlayerView = Program.game._Player_GetPlayerViewByNumber(byPlayerIndex, true);

            // If the number matches no player view, the local player becomes the owner, so
            // OnUpdate always has an owner to measure against.
            if (xPlayerView == null)
            {
                xPlayerView = CAS.LocalPlayer;
            }
            xPlayerOwner = xPlayerView;
        }

        /// <summary>
        /// Instructions from server
        /// 0: Impact effect
        /// 1: Explode, die
        /// 
        /// </summary>
        /// <param name="byInstructionID"></param>
        /// <param name="afParams"></param>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                AddHitEffect();
            else if (byInstructionID == 1)
            {
                xOwner.bToBeDestroyed = true;
                Program.game.xEntityMaster.lxToRecall.Add(xOwner);

                SpawnDeathEffect();
            }

        }

        /// <summary>
        /// Being hit raises the leash to at least 500 so the pet keeps after its target. On the
        /// server, the particle spray is repeated on clients through instruction 0.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            fFurthestAllowedDistance = Math.Max(fFurthestAllowedDistance, 500);

            AddHitEffect();
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                base.SendClientInstruction(0);
            }

        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            AnimInsEvent ev = xIns.xEvent;

            {
                string s = ev.afAlterableValues[0].ToString();
            }
        }


        /// <summary>
        /// Runs only on a server or in single player; clients wait for instruction 1. Instruction 1
        /// is sent first, then the pet is marked for destruction, the death effect is spawned and
        /// any running attack phase is unregistered.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            
            SendClientInstruction(1);

            xOwner.bToBeDestroyed = true;


            SpawnDeathEffect();

            if (xOwner.xAttackPhase != null)
            {
                xOwner.xAttackPhase.UnregisterCurrent();
            }


            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                Program.game.xEntityMaster.lxToRecall.Add(xOwner);
        }

        /// <summary>
        /// Picks the green or red death animation by NPC type, desaturates it by half and plays the
        /// slime sound at the pet's position. Clients reach this through instruction 1.
        /// </summary>
        public void SpawnDeathEffect()
        {
            SortedAnimated x1 = null;
            if ((xOwner as NPC).enType == NPCCodex.NPCTypes.CombatPet_SlimeStaff_Green)
            {
                x1 = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.SlimeDeath, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
            else if ((xOwner as NPC).enType == NPCCodex.NPCTypes.CombatPet_SlimeStaff_Red)
            {
                x1 = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.SlimeDeathRed, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
            x1.xRenderComponent.SetEffect(Program.game.dsxEffects["Desaturate"]);
            x1.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.5f;
            CAS.SoundSystem.PlayCue("Slime_DamageSolo", this.xOwner.xTransform.v2Pos);
        }
        

        public override void OnUpdate()
        {
            if (!bInited)
            {
                bInited = true;
            }



            // Keeps a queued hop going every frame while its countdown lasts. Move itself only
            // moves the pet on hop frames 2 to 6.
            if (v2RandMoveDir != Vector2.Zero && iNextHardUpdate > 0)
            {
                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                    Move(v2RandMoveDir);
            }



            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Despawn checks run only off-client; a client removes its copy when the server's
                // instruction 1 arrives. iTimeWithoutTarget rises at most once per decision with
                // no target and is reset when a target is found, so ten targetless decisions in a
                // row end the pet. 30 * 60 is the owner's input-free frame count, 1800 frames.
                if (Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerOwner.xEntity.xTransform.v2Pos) > AutoKillDistance
                    || iTimeWithoutTarget >= 10 || Program.game.xCutsceneMaster.bInCutscene == true
                    || xPlayerOwner.xEntity.iFramesWithoutInput > 30 * 60)
                {
                    OnDeathOverride(null);
                    return;
                }
            }
            // Mirrors the owner's twilight mode into bit 11 of the pet's collider layer on every
            // frame.
            if (xPlayerOwner.xEntity.bInTwilightMode)
            {
                xOwner.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(xOwner.xCollisionComponent.ibitCurrentColliderLayer, 11));
            }
            else
            {
                xOwner.xCollisionComponent.ChangeColliderLayer(Utility.RemoveIntFlag(xOwner.xCollisionComponent.ibitCurrentColliderLayer, 11));
            }




            iCounter++;
            iNextHardUpdate--;

            // Releases a target whose HP has dropped to zero or below.
            if (xPlayerLockedOnto != null)
                if (xPlayerLockedOnto.xBaseStats.iHP <= 0)
                    xPlayerLockedOnto = null;



            // Together with the check below, a decision runs only on a cancellable animation, and
            // then only when no hop is queued or its countdown has expired.
            if (v2RandMoveDir == Vector2.Zero || iNextHardUpdate <= 0 || !xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                {
                    if (xPlayerLockedOnto != null && bTotallyMad)
                    {
                        // Every distance and direction here uses the target's
                        // GetBelievedPosition(0.4f), not its transform.
                        float fDist = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);
                        Vector2 v2MoveDir = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
                        v2MoveDir = v2MoveDir.SafeNormalized();
                        

                        xOwner.xRenderComponent.SwitchAnimation(1);
                        // Example with fAttackDistance 30: at distance 80, which is more than 66,
                        // the pet hops straight at the target.
                        if (fDist > fAttackDistance * 2.2f)
                        {
                            TryMove(v2MoveDir);
                            xOwner.xRenderComponent.SwitchAnimation(1);
                        }
                                
                        else if (fDist > fAttackDistance * 1.25f)
                        {
                            // Between 37.5 and 66, the unit direction from FindClosestStraightLine
                            // is added to the approach vector and the sum is renormalised, so the
                            // hop bends sideways toward an aligned spot.
                            Vector2 v2Perpendicular = Utility.FindClosestStraightLine(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));
                            if (v2Perpendicular != Vector2.Zero)
                            {
                                v2Perpendicular = Utility.Normalize(v2Perpendicular);
                            }
                            v2MoveDir += v2Perpendicular;
                            v2MoveDir = v2MoveDir.SafeNormalized();
                            TryMove(v2MoveDir);
                            xOwner.xRenderComponent.SwitchAnimation(1);
                        }

                        else
                        {

                            // Inside 37.5, the pet moves only along the line direction.
                            v2MoveDir = Utility.FindClosestStraightLine(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));
                            v2MoveDir = v2MoveDir.SafeNormalized();

                            if (v2MoveDir != Vector2.Zero)
                            {
                                // A nonzero X means the X gap is measured, otherwise the Y gap. If
                                // that gap is smaller than fMovementSpeed * 24, the hop is scaled
                                // down. For example, with speed 1 and a gap of 12, the direction
                                // is halved.
                                if (v2MoveDir.X != 0)
                                {
                                    float fDistTilX = MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.GetBelievedPosition(0.4f).X);
                                    float fSpeed = xOwner.xBaseStats.fMovementSpeed * 6 * 4;
                                    if (fDistTilX < fSpeed)
                                    {
                                        v2MoveDir *= fDistTilX / fSpeed;
                                    }
                                }
                                else
                                {
                                    float fdistTilY = MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(0.4f).Y);
                                    float fSpeed = xOwner.xBaseStats.fMovementSpeed * 6 * 4;
                                    if (fdistTilY < fSpeed)
                                    {
                                        v2MoveDir *= fdistTilY / fSpeed;
                                    }
                                }
                            }

                            TryMove(v2MoveDir);
                        }

                        // An attack starts only within 39 units and within 8 units on one axis.
                        // Vertical alignment picks animation 6 when the pet's Y is smaller,
                        // otherwise 4. Horizontal alignment picks 5 when the pet's X is smaller,
                        // otherwise 7. Each case clears the mood and the hop and sets the
                        // countdown to 1, so the next frame decides again.
                        if (fDist <= fAttackDistance * 1.3f)
                        {
                            if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.GetBelievedPosition(0.4f).X) < 8)
                            {
                                if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.GetBelievedPosition(0.4f).Y)
                                {
                                    Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 6);
                                    bTotallyMad = false;
                                    v2RandMoveDir = Vector2.Zero;
                                    iNextHardUpdate = 1;
                                }
                                else
                                {
                                    Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 4);
                                    bTotallyMad = false;
                                    v2RandMoveDir = Vector2.Zero;
                                    iNextHardUpdate = 1;
                                }
                            }
                            else if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(0.4f).Y) < 8)
                            {
                                if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
                                {
                                    Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 5);
                                    bTotallyMad = false;
                                    v2RandMoveDir = Vector2.Zero;
                                    iNextHardUpdate = 1;
                                }
                                else
                                {
                                    Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 7);
                                    bTotallyMad = false;
                                    v2RandMoveDir = Vector2.Zero;
                                    iNextHardUpdate = 1;
                                }

                            }


                            // Points the new attack phase at enemies, and away from players and
                            // neutrals, so the pet only damages the player's foes.
                            if (xOwner.xAttackPhase != null)
                            {
                                xOwner.xAttackPhase.lenLayers.Remove(Collider.ColliderLayers.Players);
                                xOwner.xAttackPhase.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                                xOwner.xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Enemies);
                            }
                        }
                        {
                            // The leash check runs on every mad decision, including one that just
                            // started an attack.
                            if (fDist > fFurthestAllowedDistance)
                            {
                                xPlayerLockedOnto = null;
                            }
                        }

                    }
                    else
                    {
                        // Without a committed target, the pet falls back to animation 0.
                        xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.UseAnimationDefault);
                    }

                    if (iNextHardUpdate <= 0)
                    {
                        // Path points within 15 units are discarded. The first point farther away
                        // sets a 40-frame hop toward it and ends the update here, which also skips
                        // the v2ServerPos copy at the end.
                        while (lv2PathFindingPositions.Count > 0)
                        {
                            if (Vector2.Distance(lv2PathFindingPositions[0], xOwner.xTransform.v2Pos) < 15)
                            {
                                lv2PathFindingPositions.RemoveAt(0);
                            }
                            else
                            {
                                iNextHardUpdate = 40;

                                v2RandMoveDir = lv2PathFindingPositions[0] - xOwner.xTransform.v2Pos;
                                v2RandMoveDir = v2RandMoveDir.SafeNormalized();

                                xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                                return;
                            }
                        }

                        // Default pause of 10 frames before the next decision; the branches below
                        // may override it.
                        iNextHardUpdate = 10;


                        Game1 game = Program.GetTheGame();


                        WorldActor t = null;


                        Item xItem = null;

                        // Takes the closest enemy within 200 of the pet, measured to its hitbox.
                        // It is discarded if it is more than 300 from the owner or is a Chicken,
                        // which keeps the pet near its owner.
                        WorldActor xEnemy = game._Enemies_GetClosestEnemyByDistanceToHitbox(xOwner.xTransform.v2Pos, 200, xOwner.xCollisionComponent.xMovementCollider);

                        float fEnemyDist = 99999999;
                        
                        if (xEnemy != null)
                        {
                            fEnemyDist = Vector2.Distance(xEnemy.xTransform.v2Pos, xPlayerOwner.xEntity.xTransform.v2Pos);
                            if (fEnemyDist > 300 || (xEnemy as Enemy).enType == EnemyCodex.EnemyTypes.Chicken)
                            {
                                xEnemy = null;
                            }
                        }
                        t = xEnemy;

                        Random random = Program.GetTheGame().randomInLogic;

                        // A fresh target, with nothing locked before, makes the pet mad at once.
                        // With a target already locked, each decision has a 1 in 4 chance.
                        if (xPlayerLockedOnto == null && t != null)
                        {
                            bTotallyMad = true;
                        }
                        else if (t != null && random.Next(4) == 0)
                        {
                            bTotallyMad = true;
                        }

                        if (t != null)
                        {
                            iTimeWithoutTarget = 0;

                            xPlayerLockedOnto = t;
                            xItemLockedOnto = null;
                            // For a calm pet: within 30 units it becomes mad. Otherwise, 1 in 3
                            // decisions starts a 56-frame approach hop and the rest idle in place.
                            float fDistance = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);

                            if (!bTotallyMad)
                            {

                                if (fDistance <= 30)
                                    bTotallyMad = true;
                                else
                                    if (random.Next(3) == 0)
                                    {
                                        iNextHardUpdate = 56;
                                        Vector2 v2MoveDir = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
                                        v2MoveDir = v2MoveDir.SafeNormalized();

                                        // Each axis of the approach is scaled by a random factor
                                        // from 0.5 to 1 and then renormalised, jittering the
                                        // heading. For example, (0.6, 0.8) scaled by (0.9, 0.5)
                                        // gives (0.54, 0.40), which becomes (0.80, 0.60).
                                        v2RandMoveDir = new Vector2((float)((random.NextDouble() / 2f) + 0.5f) * v2MoveDir.X, (float)((random.NextDouble() / 2f) + 0.5f) * v2MoveDir.Y);
                                        v2RandMoveDir = v2RandMoveDir.SafeNormalized();

                                        xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                                    }
                                    else
                                    {
                                        xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                                        v2RandMoveDir = Vector2.Zero;
                                    }
                            }
                        }
                        else if (xItem != null)
                        {
                            xItemLockedOnto = xItem;
                            xPlayerLockedOnto = null;
                        }
                        else
                        {
                             
                            // Counts toward the ten-decision despawn limit in the check above.
                            iTimeWithoutTarget++;

                            Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;


                            // Outside the level bounds, the pet heads for the bounds' centre for
                            // 70 to 109 frames.
                            if (!recBounds.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y))
                            {
                                iNextHardUpdate = 70 + random.Next(40);
                                v2RandMoveDir = new Vector2(recBounds.Center.X, recBounds.Center.Y) - xOwner.xTransform.v2Pos;
                                v2RandMoveDir = v2RandMoveDir.SafeNormalized();
                            }

                            else if (random.Next(20) == 1)
                            {
                                // With a 1 in 20 chance, the pet wanders in a random direction for
                                // 120 frames; otherwise it stands still for 10 frames.
                                iNextHardUpdate = 120;

                                if (t != null)
                                    iNextHardUpdate = 40;

                                v2RandMoveDir = new Vector2(-1 + (float)random.NextDouble() * 2, -1 + (float)random.NextDouble() * 2);
                                v2RandMoveDir = v2RandMoveDir.SafeNormalized();
                            }
                            else
                            {
                                iNextHardUpdate = 10;

                                v2RandMoveDir = Vector2.Zero;
                            }

                        }
                    }



                }
            }

            // Copies the position into v2ServerPos on every update that gets this far.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}
