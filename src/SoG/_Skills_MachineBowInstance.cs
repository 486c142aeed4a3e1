/*
 * Fires a volley of arrows from a player as a spell instance. While it is not flagged for
 * destruction, Update replays the player's shooting animation every 15 ticks and queues the
 * instance on the entity master's recall list. Recall then spawns and configures one arrow at the
 * player's facing. The shared arrow counter and the animation check end the volley, as does a
 * missing player.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    public class _Skills_MachineBowInstance : ISpellInstance
    {
        public ItemCodex.ItemTypes enSwitchToWeapon = ItemCodex.ItemTypes.Null;
        public ItemCodex.ItemTypes enTrueWeapon = ItemCodex.ItemTypes.Null;
        /// <summary>
        /// Not read by any code here; arrow speed is set from a local value in Recall.
        /// </summary>
        public int iTravelTime = 25;
        public PlayerView xPlayer;
        public Vector2 v2Dir;
        public int iExistTimer;
        /// <summary>
        /// Counts down once per shot; reaching zero ends the volley.
        /// </summary>
        private int iNumerOfArrows = 7;
        #region Initialization
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            this.bToBeDestroyed = true;
            return;
        }
        #endregion

        #region Update
        public override void ClientUpdate()
        {
            return;
        }
        public override void Update()
        {
            // Once flagged, no further shots are queued, even if recall entries are still pending.
            if (this.bToBeDestroyed)
                return;

            if (xPlayer != null)
            {
                // iExistTimer starts at 0, so the first shot fires on the first update. With 7
                // arrows, shots fall on ticks 0, 15, 30 and so on up to 90, and the seventh sets
                // the destroy flag.
                if (iExistTimer % 15 == 0)
                {
                    // Picks animation 312 plus the facing byte, for example 313 for facing 1,
                    // which stays inside the 308 to 315 range checked below.
                    this.xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(308 + 4 + this.xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                    Program.GetTheGame().xEntityMaster.lxToRecall.Add(this);

                    this.iNumerOfArrows--;

                    if (this.iNumerOfArrows <= 0)
                    {
                        this.bToBeDestroyed = true;
                    }
                }
                // Leaving that animation range, for example when another action changes the
                // animation, cancels the rest of the volley.
                if (!Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 308, 315))
                {
                    this.bToBeDestroyed = true;
                }
            }
            else
            {
                bToBeDestroyed = true;
            }
            this.iExistTimer++;
        }
        public override void UpdatePosition()
        {
            return;
        }
        #endregion

        #region Events
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            return;
        }
        public override void Recall()
        {
            PlayerView xPlayer = this.xPlayer;
            
            // When set, the alternate weapon is equipped only while the arrow is built, so the
            // spawn and damage reads below see it. The matching restore at the end checks the same
            // field.
            if (enSwitchToWeapon != ItemCodex.ItemTypes.Null)
            {
                Program.GetTheGame()._Item_Equipped(enSwitchToWeapon, xPlayer, false);
            }
            
            float fArrowVelocity = 5.0f;
            Vector2 v2PositionOffset = new Vector2(0, -8);
            // Facings 1, 2 and 3 get their own offsets; facing 0 and any other value keep (0, -8).
            if (xPlayer.xEntity.byAnimationDirection == 1)
                v2PositionOffset = new Vector2(6, 0);
            else if (xPlayer.xEntity.byAnimationDirection == 2)
                v2PositionOffset = new Vector2(0, 4);
            else if (xPlayer.xEntity.byAnimationDirection == 3)
                v2PositionOffset = new Vector2(-6, 0);

            _Spells_ArrowInstance xArrowInstance = (_Spells_ArrowInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.MachineBow, xPlayer.xEntity, xPlayer.xEntity.xTransform.v2Pos + v2PositionOffset, true, fArrowVelocity);

            xArrowInstance.xSpellOwner = xPlayer.xEntity;
            xArrowInstance.fVelocity = fArrowVelocity;
            xArrowInstance.v2Direction = Utility.AnimationDirectionToVector2(xPlayer.xEntity.byAnimationDirection);
            ((SphereCollider)(xArrowInstance.xAttackPhaseEnemy.lxCurrentColliders[0])).fRadius = 7;
            // The enemy and environment colliders both take the player's movement collider layers
            // in one chained assignment.
            xArrowInstance.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xArrowInstance.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xPlayer.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
            xArrowInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
            // Players become valid targets only when the session has PvP enabled.
            if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                xArrowInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
            xArrowInstance.xAttackPhaseEnemy.xStats.fKnockBack = 10;
            // Scales the player's attack by the weapon multiplier as a percentage; ATK 40 with
            // multiplier 150 gives 40 × 1.5 = 60.
            xArrowInstance.xAttackPhaseEnemy.xStats.iBaseDamage = (int)(xPlayer.xEntity.xBaseStats.iATK * (xPlayer.xEquipment.xWeapon.iDamageMultiplier / 100.0f));
            xArrowInstance.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = xArrowInstance.v2Direction;
            xArrowInstance.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Neutral;
            xArrowInstance.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Physical;
            xArrowInstance.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            xArrowInstance.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xArrowInstance.xRenderComponent.fVirtualHeight = xPlayer.xEntity.xRenderComponent.fVirtualHeight;
            xArrowInstance.xRenderComponent.SwitchAnimation(xPlayer.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
            if (enSwitchToWeapon != ItemCodex.ItemTypes.Null)
            {
                // Re-equips enTrueWeapon, so that field needs a value whenever enSwitchToWeapon is
                // set.
                Program.GetTheGame()._Item_Equipped(enTrueWeapon, xPlayer, false);
            }
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
        }
        #endregion
    }
}
