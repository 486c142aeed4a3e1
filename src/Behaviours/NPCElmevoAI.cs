/*
 * Runs a flying enemy's behaviour from a per-frame counter and a current Action, and keeps the
 * host and clients in step through network messages. The host notifies clients of a death with
 * instruction 0, which makes them call Kill; SendAction writes action changes that
 * OnAdvancedNetworkMessage reads back. Animation callbacks keyed by their first alterable value
 * spawn feather particles, build a wing overlay effect kept in xVariables["WingEffect"], and then
 * reposition, switch, hide or tint it. Callback 16 must run before callbacks 17–20 or the
 * SpecialAttack update, since those read the stored wing effect. EnterFlight starts the flight,
 * and OnUpdate moves the owner to a fixed point and then switches to SpecialAttack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    public class NPCElmevoAI : EnemyBehaviour
    {
        /// <summary>
        /// Counts update frames since the last reset; reset to 0 on action changes. When sSubAction
        /// is "Wait", OnUpdate does nothing while this is negative.
        /// </summary>
        public int iCounter = 0; //State Counter
        /// <summary>
        /// Set once by Kill; after that OnUpdate only advances iCounter, and further Kill calls
        /// return early.
        /// </summary>
        private bool bGonnaDie = false; //If Hes gonna die

        /// <summary>
        /// Extra drift velocity added to the owner during FlyTestB_Start, on top of the homing
        /// move; each component decays by 0.94 per frame when not being driven.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero; //Movements section

        private int iCurrentSpeed; //Speed of the AI

        /// <summary>
        /// Current action of the AI
        /// </summary>
        public Action enCurrentAction;

        /// <summary>
        /// Sub action of the AI.
        /// </summary>
        public string sSubAction = "";

        #region AIVariables
        /// <summary>
        /// Shared store for callback and update state: "WingEffect" (the overlay built by callback
        /// 16), "WingFlapCounter" and "InstaFlyDir" (set by EnterFlight, read in OnUpdate).
        /// </summary>
        public Utility.VariableHolder xVariables = new Utility.VariableHolder();

        /// <summary>
        /// Values are sent over the network as ints by SendAction and cast back on receipt, so
        /// reordering or inserting members changes what clients decode.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack,
            FlyTestB_Start
        }
        #endregion
        /// <summary>
        /// In RogueLike mode the enemy starts with a 1000 aggro distance instead of the base
        /// default.
        /// </summary>
        public NPCElmevoAI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000;
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        /// <summary>
        /// Runs the death only off clients; clients receive instruction 0 and reach Kill through
        /// InstructionsFromServer.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Dir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

                float fI = xKillingAP.xStats.fDamageModifier;
                if (fI > 1.5f)
                    fI = 1.5f;

                v2Dir *= fI;

                Kill();

                SendClientInstruction(0);
            }
        }

        /// <summary>
        /// Idempotent through bGonnaDie. It turns off combat colliders, makes movement colliders
        /// ghosts so nothing blocks on the corpse, cancels any running attack, and stops server
        /// sync of animation and position so the death plays out locally.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie)
                return;

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement,
                                                          CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();

            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition     = false;
            bGonnaDie = true;
        }

        /// <summary>
        /// Changes the current action and resets the sub action
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Sends current action info to the client
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server)
                return;

            OutMessage msg = CreateMessage(false);
            msg.Write((byte)1);
            msg.Write((int)enCurrentAction);
            msg.Write(sSubAction);
            msg.Write(bResetCounter);
            SendMessage(msg);
        }

        /// <summary>
        /// Shows a hit spark only for unshielded hits with effects enabled. The spark is bound to
        /// the transform of xBaseStats' owner, so it follows that entity, drawn 10 pixels up with
        /// this owner's virtual height added.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xPang = Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                    xPang.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xPang.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xPang.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Raises aggro to at least 500 but never lowers a larger value such as the 1000 from
            // MakeAgressive.
            fAggroDistance = Math.Max(fAggroDistance, 500);
        }

        #region NetworkZone
        /// <summary>
        /// Instruction 0 carries an actor; a null actor drops the lock and returns the AI to
        /// Chillin with a fresh counter. Instruction 1 mirrors SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byInsID = msg.ReadByte();

            if (byInsID == 0)//Lockon
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byInsID == 1)//Action
            {
                Action enAction = (Action)msg.ReadInt32();
                // ChangeAction clears sSubAction, so the received sub action is assigned
                // afterwards to overwrite that.
                ChangeAction(enAction);

                sSubAction      = msg.ReadString();
                if (msg.ReadBoolean())
                    iCounter = 0;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
        }


        #endregion
        #region OnAnimationCallbacking
        //FlyTestB_Start
        // 0: INSTA MOVE
        // 16: START SPRITE
        // 17: BigSprite X OffsetRenderPos : !+Y

        // 18: Switch To Flap (+ !+Flag Status) if Flag:1 -> go to the secondary flag
        // 19: Disable (alpha = 0)
        // 20: Switch To Frame

        // 26: WhiteShade Effect ON/Off for Party



        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Callback 0: emits feathers; the count is the second alterable value when one exists,
            // otherwise 12.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                //DO ATTACK
                Rectangle r = new Rectangle(-7, -34, 14, 34);
                for (int i = 0; i < (xIns.xEvent.afAlterableValues.Length > 1 ? xIns.xEvent.afAlterableValues[1] : 12); i++)
                {
                    // Each particle starts at a random point in the 14 by 34 box above the owner's
                    // feet and flies outward along its own normalized offset at speed 3.
                    Vector2 v2Rand = Utility.RandomizePositionInsideRectangle(r, CAS.RandomInVisual);
                    Vector2 v2Dir = Utility.Normalize(v2Rand);
                    var xEffect = Program.game._EffectMaster_AddEffect(
                         new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2Rand,
                                                    SortedAnimated.SortedAnimatedEffects._HitEffect_ElmevoFeatherParticle,
                                                    v2Dir * 3, 60, 8, 0.97f, RenderMaster.SubRenderLayer.AboveSorted)
                    );

                    // The default render component is unregistered and replaced with a
                    // palette-aware one, so only the replacement is registered and it can take the
                    // owner's palette.
                    xEffect.xRenderComponent.Unregister();
                    xEffect.xRenderComponent = new GoddessRenderComponent(xEffect.xRenderComponent.AsAnimated());
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(xEffect.xRenderComponent);
                    (xEffect.xRenderComponent as GoddessRenderComponent).SetCurrentPalette((xOwner.xRenderComponent as GoddessRenderComponent).lcolCurrentPalette);
                }
            }

            else if (xIns.xEvent.afAlterableValues[0] == 16)
            {
                // Keys 0–4 and 10–14 form two sets of the same wing sheets; the 10s use other
                // offsets and horizontal flipping, and callback 18 picks between the sets by
                // adding or dropping 10.
                var dicAnims = new Dictionary<ushort, Animation>();

                dicAnims[0] = new Animation(0
                    , 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Fly/Wings")
                    , new Vector2(86, 63) + new Vector2(4, 65), 4, 3, 157, 124, 0, 0, 7, Animation.LoopSettings.Clamp
                    , Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)));

                dicAnims[1] = new Animation(1
                    , 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Fly/Wings")
                    , new Vector2(86, 63) + new Vector2(4, 65), 4, 11, 157, 124, 0, 0, 7, Animation.LoopSettings.Clamp
                    , Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 4)));

                dicAnims[2] = new Animation(2
                    , 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Fly/Wings")
                    , new Vector2(86, 63) + new Vector2(4, 65), 4, 13, 157, 124, 0, 0, 7, Animation.LoopSettings.Clamp
                    , Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)),
                                                                      new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 12)));

                dicAnims[3] = new Animation(3
                    , 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Wings")
                    , new Vector2(87, 63) + new Vector2(4, 65), 4, 1, 150, 89, 0, 0, 6, Animation.LoopSettings.Clamp
                    , Animation.CancelOptions.IgnoreIfPlaying, true, true);

                dicAnims[4] = new Animation(4
                    , 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Wings")
                    , new Vector2(87, 63) + new Vector2(4, 65), 4, 12, 150, 89, 0, 0, 6, Animation.LoopSettings.Clamp
                    , Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 3), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 8)));

                dicAnims[10] = new Animation(10
                    , 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Fly/Wings")
                    , new Vector2(71, 63) + new Vector2(-4, 65), 4, 3, 157, 124, 0, 0, 7, Animation.LoopSettings.Clamp
                    , Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 11)));
                dicAnims[10].enSpriteEffect = SpriteEffects.FlipHorizontally;

                dicAnims[11] = new Animation(11
                    , 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Fly/Wings")
                    , new Vector2(71, 63) + new Vector2(-4, 65), 4, 11, 157, 124, 0, 0, 7, Animation.LoopSettings.Clamp
                    , Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 4)));
                dicAnims[11].enSpriteEffect = SpriteEffects.FlipHorizontally;

                dicAnims[12] = new Animation(12
                    , 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Fly/Wings")
                    , new Vector2(71, 63) + new Vector2(-4, 65), 4, 13, 157, 124, 0, 0, 7, Animation.LoopSettings.Clamp
                    , Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 11)),
                                                                       new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 12)));
                dicAnims[12].enSpriteEffect = SpriteEffects.FlipHorizontally;

                dicAnims[13] = new Animation(13
                    , 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Wings")
                    , new Vector2(63, 63) + new Vector2(-4, 65), 4, 1, 150, 89, 0, 0, 7, Animation.LoopSettings.Clamp
                    , Animation.CancelOptions.IgnoreIfPlaying, true, true);
                dicAnims[13].enSpriteEffect = SpriteEffects.FlipHorizontally;

                dicAnims[14] = new Animation(14
                    , 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Wings")
                    , new Vector2(63, 63) + new Vector2(-4, 65), 4, 12, 150, 89, 0, 0, 6, Animation.LoopSettings.Clamp
                    , Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 3), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 8)));
                dicAnims[14].enSpriteEffect = SpriteEffects.FlipHorizontally;

                var xAnchor = xOwner.xTransform.v2Pos;

                // The overlay is registered as a GUI component relative to the owner's renderer,
                // not as a sorted one, and takes the owner's palette.
                var xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xAnchor, 0, dicAnims));
                xEffect.xRenderComponent.Unregister();
                xEffect.xRenderComponent = new GoddessRenderComponent(xEffect.xRenderComponent.AsAnimated());
                Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xEffect.xRenderComponent, xOwner.xRenderComponent, 0);
                (xEffect.xRenderComponent as GoddessRenderComponent).SetCurrentPalette((xOwner.xRenderComponent as GoddessRenderComponent).lcolCurrentPalette);


                // Kept alive after its animation ends and tied to the owner's transform, so later
                // callbacks can keep switching it.
                xEffect.bDestroyAtEnd = false;
                xEffect.xRenderComponent.fVirtualHeight = -1;
                xEffect.xRenderComponent.xTransform = xOwner.xTransform;
                xEffect.xRenderComponent.fScale = 1f;

                xVariables["WingEffect"] = xEffect;
                xVariables["WingFlapCounter"] = 0;
            }

            //BigSprite X OffsetRenderPos : !+Y
            else if (xIns.xEvent.afAlterableValues[0] == 17)
            {
                // Callback 17: the second and third alterable values become the wing overlay's
                // render offset.
                var v2Offset = new Vector2(xIns.xEvent.afAlterableValues[1], xIns.xEvent.afAlterableValues[2]);

                var xEff = (SortedAnimated)xVariables["WingEffect"];
                xEff.xRenderComponent.v2OffsetRenderPos = v2Offset;
            }
            // 18: Switch To Flap (+ !+Flag Status) if Flag:1 -> go to the secondary flag
            else if (xIns.xEvent.afAlterableValues[0] == 18)
            {
                // Callback 18 makes the overlay visible again after callback 19 and keeps the same
                // base animation in the chosen set: with active animation 12, flag 0 gives 2 and
                // flag 1 gives 12; with active 3, flag 1 gives 13.
                var xEff = (SortedAnimated)xVariables["WingEffect"];
                xEff.xRenderComponent.fAlpha = 1;
                if (xIns.xEvent.afAlterableValues[1] == 0)
                {
                    xEff.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(xEff.xRenderComponent.AsAnimated().iActiveAnimation % 10));
                }
                else
                {
                    xEff.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(xEff.xRenderComponent.AsAnimated().iActiveAnimation % 10 + 10));
                }
            }
            //19: Disable (alpha = 0)
            else if (xIns.xEvent.afAlterableValues[0] == 19)
            {
                var xEff = (SortedAnimated)xVariables["WingEffect"];
                xEff.xRenderComponent.fAlpha = 0;
            }
            // 20: Switch To Frame
            else if (xIns.xEvent.afAlterableValues[0] == 20)
            {
                var xEff = (SortedAnimated)xVariables["WingEffect"];
                // Callback 20: jumps to the animation id given as the second value, then lowers
                // fPassedTicks by one from what SwitchAnimation leaves.
                xEff.xRenderComponent.AsAnimated().SwitchAnimation((ushort)xIns.xEvent.afAlterableValues[1]);
                xEff.xRenderComponent.AsAnimated().fPassedTicks--;
            }
            // 26: WhiteShade Effect ON/Off for Party
            else if (xIns.xEvent.afAlterableValues[0] == 26)
            {
                // Callback 26: a second value of 0 clears the owner's shader effect; any other
                // value turns on the white flash and uses that value as its "WhiteGrade" strength.
                if (xIns.xEvent.afAlterableValues[1] == 0)
                {
                    xOwner.xRenderComponent.ClearEffect();
                }
                else
                {
                    xOwner.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 10);
                    xOwner.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = xIns.xEvent.afAlterableValues[1];
                }
            }
        }
        #endregion

        #region FlyTestB
        /// <summary>
        /// Sets the action directly rather than through ChangeAction, so sSubAction is left as it
        /// was. It stores a direction of 1 for OnUpdate and bursts 12 feathers the same way
        /// callback 0 does.
        /// </summary>
        public void EnterFlight()
        {
            CAS.SoundSystem.PlayInterfaceCue("Elmevo_TakeFlight");

            enCurrentAction = Action.FlyTestB_Start;
            iCounter = 0;

            int iDir = 1;
            xVariables["InstaFlyDir"] = iDir;

            //DO ATTACK
            Rectangle r = new Rectangle(-7, -34, 14, 34);
            for (int i = 0;i < 12;i++)
            {
                Vector2 v2Rand = Utility.RandomizePositionInsideRectangle(r, CAS.RandomInVisual);
                Vector2 v2Dir = Utility.Normalize(v2Rand);
                var xEffect = Program.game._EffectMaster_AddEffect(
                     new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2Rand,
                                                SortedAnimated.SortedAnimatedEffects._HitEffect_ElmevoFeatherParticle,
                                                v2Dir * 3, 60, 8, 0.97f, RenderMaster.SubRenderLayer.AboveSorted)
                );

                xEffect.xRenderComponent.Unregister();
                xEffect.xRenderComponent = new GoddessRenderComponent(xEffect.xRenderComponent.AsAnimated());
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xEffect.xRenderComponent);
                (xEffect.xRenderComponent as GoddessRenderComponent).SetCurrentPalette((xOwner.xRenderComponent as GoddessRenderComponent).lcolCurrentPalette);
            }

        }
        #endregion
        #region OnUpdate
        /// <summary>
        /// Runs the normal update, then at most one extra catch-up update per frame while
        /// iClientDelayToCover is positive. bInCatchUpUpdate stops the catch-up path from starting
        /// again inside itself.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();

            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                // Advancing the renderer first keeps the animation in step with the extra logic
                // tick.
                this.xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }

        /// <summary>
        /// The counter advances before the death check, so iCounter keeps counting on a dying
        /// enemy.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bActive)
                return;

            iCounter++;

            if (bGonnaDie)
                return;

            // A negative counter with "Wait" pauses all action logic; once the counter reaches 0
            // the wait ends and this frame runs normally.
            if (sSubAction == "Wait")
            {
                if (iCounter < 0)
                    return;
                else
                    sSubAction = "";
            }

            if (enCurrentAction == Action.FlyTestB_Start)
            {
                // Fixed flight target (255, 211).
                Vector2 v2Dest = new Vector2(280, 175) + new Vector2(-25, 36);
                float fDst = Vector2.Distance(xOwner.xTransform.v2Pos, v2Dest);
                // Homing speed is 1.5% of the remaining distance with a 0.25 floor: 100 units away
                // moves 1.5 per frame, 10 units away moves 0.25 instead of 0.15.
                float fSpd = fDst * 0.015f;

                fSpd = MathHelper.Max(fSpd, 0.25f);

                xOwner.xTransform.v2Pos += (Utility.Normalize(v2Dest - xOwner.xTransform.v2Pos) * fSpd);

                int iDir = (int)xVariables["InstaFlyDir"];

                int iEndDir = (iDir == 1 ? 270 : 270);

                // With direction 1 the owner is pushed right at 4 per frame until X reaches 270,
                // after which the push decays.
                if (iDir == 1 && xOwner.xTransform.v2Pos.X < iEndDir)
                {
                    v2RandMoveDir.X = 4;
                }
                else if (iDir == -1 && xOwner.xTransform.v2Pos.X > iEndDir)
                {
                    v2RandMoveDir.X = -7;
                }
                else
                {
                    v2RandMoveDir.X *= 0.94f;
                }

                // Below Y 150 the owner is lifted at 2 per frame; above that the lift decays and
                // is zeroed once Y is under 90.
                if (xOwner.xTransform.v2Pos.Y > 150)
                {
                    v2RandMoveDir.Y = -2;
                }
                else
                {
                    v2RandMoveDir.Y *= 0.94f;
                    if (xOwner.xTransform.v2Pos.Y < 90)
                    {
                        v2RandMoveDir.Y = 0;
                    }
                }

                // Drift only applies during the first 42 frames of the flight; after that only
                // homing moves the owner.
                if (iCounter < 42)
                    xOwner.xTransform.v2Pos += v2RandMoveDir;

                //Crappy intermediate
                if (fDst < 1)
                {
                    // fDst was measured before this frame's move, so the snap to the exact target
                    // happens on the frame after it gets within 1 unit.
                    xOwner.xTransform.v2Pos = v2Dest;
                    enCurrentAction = Action.SpecialAttack;
                    iCounter = 0;
                }
            }
            // FlyTest
            else if (enCurrentAction == Action.SpecialAttack)
            {
                // Fires on counter values 1, 181, 361 and so on, replaying wing animation 2 every
                // 180 frames; it relies on callback 16 having stored the wing effect.
                if (iCounter % 180 == 1)
                {
                    //Swap
                    var xEffect = (SortedAnimated)xVariables["WingEffect"];
                    xEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
            }
        }
        #endregion
    }
}
