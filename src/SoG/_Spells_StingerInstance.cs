/*
 * Drives a dash spell that moves the casting player along v2Dir by their movement speed each
 * update while the player plays one of the dash animations. It ends after iTravelTime updates,
 * when the animation changes, or when there is no player. At power level 4 it also stops on
 * v2Level4TargetPosition, and outside network clients it resizes a thin box collider in front of
 * the player each frame. Hits from that collider spawn a separate delayed multi-hit damage spell.
 * OnDestroy gives back the speed buff, carries momentum into slipping, restores collision, and
 * grants a charge bonus.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;


namespace SoG
{
    public class _Spells_StingerInstance : ISpellInstance
    {
        /// <summary>
        /// Number of Update calls after which the dash ends on its own.
        /// </summary>
        public int iTravelTime = 25;

        public PlayerView xPlayer;
        public Vector2 v2Dir;

        //Level 4 stuff
        public BaseStats.BuffFloat xBuff;
        public AttackPhase xAttackPhaseLevel4;
        /// <summary>
        /// Level-4 dash endpoint; it stays at zero until SetTargetPosition is called.
        /// </summary>
        public Vector2 v2Level4TargetPosition = Vector2.Zero;

        public int iExistTimer = 0;

        /// <summary>
        /// Marks the instance for destruction at once; Update returns immediately from then on.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
           bToBeDestroyed = true;
        }

        /// <summary>
        /// Clients run the same movement and timing logic as the server.
        /// </summary>
        public override void ClientUpdate()
        {
            base.ClientUpdate();

            Update();
        }

        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
            xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(116 + xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            bToBeDestroyed = true;
            // The server tells every other initialized player which animation to play (116 plus
            // the player's direction) over a reliable ordered channel.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                Game1 xGame = Program.GetTheGame();
                foreach (PlayerView xView in xGame.dixPlayers.Values)
                {
                    if (xView != xGame.xLocalPlayer && xView.bInitializedToServer)
                    {
                        OutMessage xOutMsg = xGame._Network_CreateMessage();
                        // Message layout: a 253 byte, the spell animation instruction bit, the
                        // player's connection identifier, then the animation number as a ushort.
                        xOutMsg.Write((byte)253);
                        xOutMsg.Write((byte)SpellCodex.SpellBits.SpellAnimationInstruction);
                        xOutMsg.Write(xPlayer.iConnectionIdentifier); //Unique connection identifier (not connection deprecated)
                        xOutMsg.Write((ushort)(116 + xPlayer.xEntity.byAnimationDirection));
                        xGame._Network_SendMessage(xOutMsg, xView, SequenceChannel.Spells_14, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        /// <summary>
        /// Instruction 0 carries the X and Y that SetTargetPosition sends, in that order.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                SetTargetPosition(new Vector2 (afParams[0], afParams[1]));
            }
        }

        /// <summary>
        /// Has to run before a level-4 Update or OnAttackHit, since both use xAttackPhaseLevel4
        /// without a null check.
        /// </summary>
        public void InitLevel4()
        {
            xAttackPhaseLevel4 = new AttackPhase(this);
            // The collider starts at 1x1 and hangs off the player's transform; Update resizes and
            // offsets it every frame.
            BoxCollider xCol4 = new BoxCollider(1, 1, 0, Vector2.Zero, xPlayer.xEntity.xTransform, 0f, this);
            xCol4.xAttackPhase = xAttackPhaseLevel4;
            xCol4.bIsLarge = false;
            xCol4.ibitLayers = xPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer;

            xAttackPhaseLevel4.xStats.iBaseDamage = xPlayer.xEntity.xBaseStats.iATK;
            xAttackPhaseLevel4.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
            xAttackPhaseLevel4.lxCurrentColliders.Add(xCol4);
            xAttackPhaseLevel4.xStats.bIsProjectile = true;

            xAttackPhaseLevel4.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackPhaseLevel4.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackPhaseLevel4.xStats.iBreakingPower = 5;
            xAttackPhaseLevel4.xStats.fDamageModifier = 2.3f;

            // A cast from a perfect stance raises breaking power from 5 up to the configured
            // minimum, but never lowers it.
            if (bCastFromPerfectStance)
            {
                if (xAttackPhaseLevel4.xStats.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard))
                {
                    xAttackPhaseLevel4.xStats.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
                }
            }
        }

        /// <summary>
        /// Stores the endpoint locally and sends it as instruction 0 with X and Y.
        /// </summary>
        public void SetTargetPosition(Vector2 v2Pos)
        {
            v2Level4TargetPosition = v2Pos;
            SendClientInstruction(0, v2Pos.X, v2Pos.Y);

        }

        /// <summary>
        /// spell logic here
        /// </summary>
        public override void Update()
        {
            if (bToBeDestroyed)
                return;

            iExistTimer++;
            if(xPlayer != null)
            {
                // The dash continues only while the active animation is within 112-115, 566-569 or
                // 156-159; any other animation ends the spell at once.
                if (Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 112, 115) ||
                    Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 566, 569) ||
                    Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 156, 159) ||
                    Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 566, 569))
                {
                    //calc move
                    xPlayer.xEntity.xTransform.SetBoth(xPlayer.xEntity.xTransform.v2Pos + xPlayer.xEntity.xBaseStats.fMovementSpeed * v2Dir);


                    //update bounding box and attack phase
                    if (this.iPowerLevel == 4)
                    {
                        // Any one axis is enough: with v2Dir (1,0), a target X of 200 and the
                        // player moving from 198 by 4 to 202, the player snaps to the target and
                        // the spell ends.
                        if ((v2Dir.X < 0 && xPlayer.xEntity.xTransform.v2Pos.X <= v2Level4TargetPosition.X) || (v2Dir.X > 0 && xPlayer.xEntity.xTransform.v2Pos.X >= v2Level4TargetPosition.X) || 
                            (v2Dir.Y < 0 && xPlayer.xEntity.xTransform.v2Pos.Y <= v2Level4TargetPosition.Y) ||
                            (v2Dir.Y > 0 && xPlayer.xEntity.xTransform.v2Pos.Y >= v2Level4TargetPosition.Y))
                        {
                            xPlayer.xEntity.xTransform.SetBoth(v2Level4TargetPosition);
                            bToBeDestroyed = true;
                            xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(160 + xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                            return;
                        }
                        else
                        {
                            //don't client update this
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                // Registration happens on the first dash frame instead of in
                                // InitLevel4.
                                if (!xAttackPhaseLevel4.bRegistered)
                                {
                                    xAttackPhaseLevel4.RegisterCurrent();
                                }

                                // Directions 0 and 2 get a strip 20 wide and as tall as the
                                // truncated movement speed, shifted up or down by half of it; 1
                                // and 3 get a strip 16 tall and that wide, shifted along X. With
                                // speed 5.7, the height is 5 and the direction-0 offset is -2,
                                // from integer division.
                                int iWidth = 0;
                                int iHeight = 0;
                                Vector2 v2Offset = Vector2.Zero;
                                byte byDir = xPlayer.xEntity.byAnimationDirection;
                                if (byDir == 0)
                                {
                                    iWidth = 20;
                                    iHeight = (int)(xPlayer.xEntity.xBaseStats.fMovementSpeed);
                                    v2Offset = new Vector2(0, -iHeight / 2);
                                }
                                else if (byDir == 2)
                                {
                                    iWidth = 20;
                                    iHeight = (int)(xPlayer.xEntity.xBaseStats.fMovementSpeed);
                                    v2Offset = new Vector2(0, iHeight / 2);
                                }
                                else if (byDir == 1)
                                {
                                    iWidth = (int)(xPlayer.xEntity.xBaseStats.fMovementSpeed);
                                    iHeight = 16;
                                    v2Offset = new Vector2(iWidth / 2, 0);
                                }
                                else if (byDir == 3)
                                {
                                    iWidth = (int)(xPlayer.xEntity.xBaseStats.fMovementSpeed);
                                    iHeight = 16;
                                    v2Offset = new Vector2(-iWidth / 2, 0);
                                }
                                BoxCollider xBoxCol = xAttackPhaseLevel4.lxCurrentColliders[0] as BoxCollider;
                                xBoxCol.iWidth = iWidth;
                                xBoxCol.iHeight = iHeight;
                                xBoxCol.xLocalTransform.SetBoth(v2Offset);
                                xBoxCol.ibitLayers = xPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
                            }
                        }
                    }
                }
                else
                {
                    bToBeDestroyed = true;
                    return;
                }

                // Dashes that ended in the 112-115 range switch to 116 plus direction, and all
                // others switch to 160 plus direction.
                if (iExistTimer >= iTravelTime)
                {
                    if (Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 112, 115))
                    {
                        xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(116 + xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(160 + xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    bToBeDestroyed = true;
                    return;
                }
            }
            else
            {
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
           
        }

        /// <summary>
        /// Only level 4 reacts to hits; other power levels do nothing here.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (this.iPowerLevel == 4)
            {
                int iHits = 5;
                int iDelay = 25;
                // The first float tells the follow-up spell the target type: 0 with an enemy ID,
                // or 1 with a player number, followed by hit count and delay.
                if (xBaseStats.xOwner is Enemy)
                {
                    ushort iID = (xBaseStats.xOwner as Enemy).iID;
                    _Spells_StingerPostDamage xStPost =
                        (_Spells_StingerPostDamage)Program.game._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)(ushort)SpellCodex.SpellTypes._Spells_StingerPostDamage, xSpellOwner, Vector2.Zero, true, new float[4] { 0, iID, iHits, iDelay });
                    xStPost.xDummyPhase.xOwner = xSpellOwner;
                    xStPost.xDummyPhase.xStats.iBreakingPower = xAttackPhaseLevel4.xStats.iBreakingPower;
                    xStPost.xDummyPhase.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
                    xStPost.xTargetActor = xBaseStats.xOwner as WorldActor;
                    // Each of the 5 hits deals iBaseATK * 6 / 5, truncated: an iBaseATK of 10
                    // gives 12 per hit and 60 in total.
                    xStPost.iDamage = (int)(xPlayer.xEntity.xBaseStats.iBaseATK * 6f / iHits);
                    xStPost.SetDelay(iDelay);
                    xStPost.iNumberOfHits = iHits;
                    xStPost.xSpellOwner = xPlayer.xEntity;
                    xStPost.bCastFromPerfectStance = this.bCastFromPerfectStance;
                }
                else if (xBaseStats.xOwner is PlayerEntity)
                {
                    // Targets that are neither Enemy nor PlayerEntity get no follow-up damage.
                    byte byTargetID = (xBaseStats.xOwner as PlayerEntity).byPlayerNumberOnServer;
                    _Spells_StingerPostDamage xStPost =
                       (_Spells_StingerPostDamage)Program.game._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)(ushort)SpellCodex.SpellTypes._Spells_StingerPostDamage,
                       xSpellOwner, Vector2.Zero, true, new float[4] { 1, byTargetID, iHits, iDelay });
                    xStPost.xDummyPhase.xOwner = xSpellOwner;
                    xStPost.xDummyPhase.xStats.iBreakingPower = xAttackPhaseLevel4.xStats.iBreakingPower;
                    xStPost.xDummyPhase.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
                    xStPost.xTargetActor = xBaseStats.xOwner as WorldActor;
                    xStPost.iDamage = (int)(xPlayer.xEntity.xBaseStats.iBaseATK * 6f / iHits);
                    xStPost.SetDelay(iDelay);
                    xStPost.iNumberOfHits = iHits;
                    xStPost.xSpellOwner = xPlayer.xEntity;
                    xStPost.bCastFromPerfectStance = this.bCastFromPerfectStance;
                }
            }
        }

        /// <summary>
        /// Everything that touches the player is skipped when xPlayer is null, but the level-4
        /// attack phase is still unregistered if it exists.
        /// </summary>
        public override void OnDestroy()
        {
            if(xPlayer != null)
            {
                xPlayer.xEntity.xBaseStats.RemoveTrackedMovespeedBuff(xBuff, true);

                // A slipping player keeps sliding with the dash's last per-update step as their
                // slipping velocity.
                if(xPlayer.xEntity.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.Slipping))
                {
                    xPlayer.xEntity.v2Slipping = xPlayer.xEntity.xBaseStats.fMovementSpeed * v2Dir;
                }
                
                // Level 4 sets the movement collider group back to NonGhost, unless the player is
                // dead.
                if (this.iPowerLevel == 4)
                {
                    if( ! xPlayer.xViewStats.bIsDead )
                        xPlayer.xEntity.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
                }

                // The charge bonus lasts the configured number of seconds times 60 frames and is
                // keyed by the spell's power level.
                xPlayer.xEntity.SetChargeBonus(iPowerLevel, (int)(SpellVariable.Get(SpellVariable.Handle.Spells_PiercingDash_PostBonusChargeDurationInSeconds) * 60));
            }

            if(xAttackPhaseLevel4 != null)
            {
                xAttackPhaseLevel4.UnregisterCurrent();
            }

            base.OnDestroy();
        }
    }
}
