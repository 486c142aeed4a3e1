/*
 * Flies a projectile from a fixed origin to a targeted enemy over a set number of frames, leaving
 * ghost images along the way. Init sets nothing, so the caller has to fill in the origin, owner,
 * target, type and damage before the first update. On arrival a Damage projectile bursts into
 * three particles and, outside a client, deals its damage; the other types have no arrival effect
 * in this code. CreateInNetwork announces the projectile to clients from the server, and OnDestroy
 * spawns an impact animation unless the level is zoning.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public class _Spells_BonesSummonProjectile : ISpellInstance
    {
        public enum SpellType : byte
        {
            Damage,
            Freeze,
            Burn,
            Heal,
            DeathMark
        }
        public int iDamageToDeal;
        public Vector2 v2Origin;
        public PlayerView xOwningPlayer;
        public Enemy xTargetedEnemy;
        public SpellType enSpellType;
        /// <summary>
        /// Flight length in frames; with 20, the projectile reaches the target on frame 20.
        /// </summary>
        public int iTimeToFly = 20;
        public int iCounter;
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }
        void CreateSmallEffect()
        {
        }
        void CreateBigEffect()
        {
        }
        public void CreateInNetwork()
        {
            // Only the server sends this message. The field order (two header bytes, owner number,
            // enemy ID, own ID, spell type) has to match what the receiving side reads.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msgBomb = Program.game._Network_CreateMessage();
                msgBomb.Write((byte)255);
                msgBomb.Write((byte)48);
                msgBomb.Write(xOwningPlayer.xEntity.byPlayerNumberOnServer);
                msgBomb.Write(xTargetedEnemy.iID);
                msgBomb.Write(iID);
                msgBomb.Write((byte)enSpellType);

                Program.game._Network_SendMessage(
                    msgBomb,
                    SequenceChannel.Spells_14,
                    Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }

        public override void ClientUpdate()
        {
            Update();
        }
        public override void Update()
        {
            iCounter++;
            // fPercentDone runs from 1/iTimeToFly up to 1. The target centre is read again each
            // frame, so the path follows a moving enemy.
            float fPercentDone = (float)iCounter / iTimeToFly;
            Vector2 v2TargetCenter = Utility.PointToVector2(xTargetedEnemy.Bounds.Center);
            xTransform.v2Pos = Vector2.Lerp(v2Origin, v2TargetCenter, fPercentDone);
            // A ghost image appears every iTimeToFly / 4 frames; with 20, that is frames 5, 10, 15
            // and 20. Flights shorter than 4 frames skip this step, because the divisor would be
            // zero.
            if (iTimeToFly >= 4 && iCounter % (iTimeToFly / 4) == 0)
            {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent));
            }
            if (iCounter >= iTimeToFly)
            {
                bToBeDestroyed = true;
                // The direction is taken from the origin rather than the current position, so the
                // particles spread around the overall line of flight.
                Vector2 v2Direction = Utility.Normalize( v2TargetCenter - v2Origin);

                if (enSpellType == SpellType.Damage)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // Each particle's direction is rotated by a random amount between -1 and
                        // 1, drawn from the visual random source.
                        _Effect_MovingAnimated xeff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos,
                           SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall,
                           Utility.RotateDirectionVector(v2Direction,
                                  -1 + (float)(CAS.RandomInVisual.NextDouble() * 2)), 20, 4, 0.97f));
                        xeff.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 10;
                    }
                    // Only the server or a solo game applies the damage; clients show just the
                    // particles.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Program.game._Enemy_TakeArbitraryDamage(xTargetedEnemy, iDamageToDeal,
                            (byte)BaseStats.DamageType.Normal, new AttackPhase(xOwningPlayer.xEntity), xTransform.v2Pos);
                    }
                }
            }
        }
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                xTransform.v2ServerPos = xTransform.v2Pos;
            }
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
             
            }
            else if (byInstructionID == 1)
            {
               
            }
            else if (byInstructionID == 2)
            {
                bToBeDestroyed = true;
            }
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
            bToBeDestroyed = true;
        }

        public override void OnDestroy()
        {
            // No impact effect is spawned while the level is zoning; otherwise the effect copies
            // the projectile's height and render offset.
            if (!Program.game.xLevelMaster.xZoningHelper.IsZoning)
            {
                Animation xBase = new Animation(0,
                                               1,
                                               CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Cacute/Projectile/Impact"),
                                               new Vector2(13, 13),
                                               4, 6, 27, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true);
                SortedAnimated xeffImpact =
                    Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, xBase));
                xeffImpact.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                xeffImpact.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;

            }
            base.OnDestroy();
        }
        
    }
}
