/*
 * Replays one dodging strike for a remote player from a network message. Init reads the player and
 * the dash values, discards the local player's own entity, starts the directional animation and
 * sets the dash direction. Update, which ClientUpdate also calls, registers xAttackPhaseEnemy on
 * frame 2 and drops it on frame 10 unless bCounterStrike is set. Each frame it moves the player
 * one step until the target distance is used up or the animation changes. OnAttackHit may stun the
 * enemy that was hit, and OnDestroy restores the player's Combat colliders and unregisters the
 * attack.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
// Old dodging strike.
    public class _Spells_ShortswingInstance : ISpellInstance
    {
        public PlayerView xPlayer;
        public Vector2 v2Dir;
        public int iExistTimer;
        public bool bCounterStrike;
        public float fTargetDistance;
        public float fVelocity;
        public WorldActor xCounteredActor;
        public AttackPhase xAttackPhaseEnemy;

        /// <summary>
        /// The message carries the player ID. p_afInitFloats holds the velocity, the remaining
        /// distance and the animation direction, in that order. If the ID is unknown, xPlayer stays
        /// null, which Update treats as finished.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            long iPlayerID = msg.ReadInt64();
            fVelocity = p_afInitFloats[0];
            fTargetDistance = p_afInitFloats[1];
            byte bAnimationEnum = (byte)p_afInitFloats[2];

            if (Program.GetTheGame().dixPlayers.ContainsKey(iPlayerID))
            {
                this.xSpellOwner = Program.GetTheGame().dixPlayers[iPlayerID].xEntity;
                // The instance is flagged and Init returns before the animation is switched.
                if (this.xSpellOwner == CAS.LocalPlayer.xEntity)
                {
                    bToBeDestroyed = true;
                    return;
                }
                this.xPlayer = Program.GetTheGame().dixPlayers[iPlayerID];

                // Animation 152 plus the direction is the strike pose. Update keeps dashing only
                // while the active animation stays within 152 to 155.
                xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(152 + bAnimationEnum), Animation.CancelOptions.RestartIfPlaying, 1f);
            }
            v2Dir = Utility.AnimationDirectionToVector2(bAnimationEnum);

        }

        public override void ClientUpdate()
        {
            Update();
        }

public override void Update()
        {
            if (bToBeDestroyed) return;
            iExistTimer++;
            // The hit window opens on frame 2. A counter strike keeps it open past frame 10 until
            // the dash ends or the instance is destroyed.
            if (iExistTimer == 2)
                xAttackPhaseEnemy.RegisterCurrent();
            if (!bCounterStrike && iExistTimer == 10)
                xAttackPhaseEnemy.UnregisterCurrent();
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Continue updating our collider with the player as they move!
                xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xPlayer.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
            }

            if (xPlayer != null)
            {

                if (Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 152, 155))
                {
                    // Example: with distance 10 and velocity 4, the player moves 4, then 4, then
                    // the remaining 2. The dash covers exactly 10 over three frames, and the hit
                    // is unregistered on the last one.
                    if (fTargetDistance > 0)
                    {
                        // Two smoke puffs per dash frame, each 2 pixels lower than the player's
                        // position with a random 2-pixel jitter.
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xPlayer.xEntity.xTransform.v2Pos + new Vector2(0f, 2f) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xPlayer.xEntity.xTransform.v2Pos + new Vector2(0f, 2f) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        if (fTargetDistance > fVelocity)
                        {
                            xPlayer.xEntity.xTransform.SetBoth(xPlayer.xEntity.xTransform.v2Pos + fVelocity * v2Dir);
                            fTargetDistance -= fVelocity;
                        }
                        else
                        {
                            xPlayer.xEntity.xTransform.SetBoth(xPlayer.xEntity.xTransform.v2Pos + fTargetDistance * v2Dir);
                            fTargetDistance = 0;
                            xAttackPhaseEnemy.UnregisterCurrent();
                        }
                    }
                }
                else
                {
                    // Any animation outside the strike range ends the instance.
                    bToBeDestroyed = true;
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

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Chance is divided by 100 and duration multiplied by 60. For example, a chance of 25
            // becomes 0.25; with Crippling Blast at level 2 and an increase of 10, it becomes 0.25
            // * (1 + 20/100) = 0.3. A duration of 1.5 becomes 90 before the ushort cast.
            if (iPowerLevel >= 3 && bCounterStrike)
            {
                float fStunChance = SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrike_StunChanceDefault);
                float fStunDuration = SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrike_StunDurationDefault);
                // The actor this strike countered gets the Marked chance and duration instead of
                // the Default ones.
                if (xCounteredActor == xBaseStats.xOwner)
                {
                    fStunChance = SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrike_StunChanceMarked);
                    fStunDuration = SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrike_StunDurationMarked);
                }
                fStunChance = fStunChance / 100;
                fStunDuration = fStunDuration * 60;
                if (xPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) > 0)
                {
                    fStunChance *= 1 + (xPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) * SpellVariable.Get(SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease)) / 100;
                }
                // The roll is drawn from the logic random source. Owners that are not an Enemy are
                // never stunned, although the roll still happens.
                if (CAS.RandomInLogic.NextDouble() <= fStunChance && xBaseStats.xOwner is Enemy)
                {
                    Program.game._Enemy_Stun(xBaseStats.xOwner as Enemy, (ushort)fStunDuration, false);
                }
            }
        }

        public override void OnDestroy()
        {
            // Turns the player's Combat colliders back on and closes the hit, even if destruction
            // came before the dash finished.
            if (xPlayer != null)
                xPlayer.xEntity.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
            if (xAttackPhaseEnemy != null)
                xAttackPhaseEnemy.UnregisterCurrent();
            base.OnDestroy();
        }
    }
}
