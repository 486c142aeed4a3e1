/*
 * Spawns up to eight conduits that circle a player on a flat ellipse, each held apart by a fixed
 * angle taken from its spot index. Once per second, the server or host strikes the closest enemy
 * within 200 units with lightning for damage based on the owner's hybrid attack. Each conduit
 * destroys itself after iTimeToExist frames or on an attack hit. OnDestroy sends instruction 2 so
 * clients remove their copies as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Watchers;

namespace SoG
{
    public class _Spells_BadgeLightningConduit : ISpellInstance
    {
        public PlayerView xOwningPlayer;
        public int iCounter = 0;
        public float fOnPlayerRadianOffset = 0f;
        public byte byPositionSpot = 0;
        public int iTimeToExist;
        /// <summary>
        /// The init floats hold the owner's player number, the spot index and the lifetime. If the
        /// player is not found, the conduit is destroyed and Update does nothing.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            byte byPlayerNumber = (byte)p_afInitFloats[0];
            byPositionSpot = (byte)p_afInitFloats[1];
            iTimeToExist = (int)p_afInitFloats[2];
            xOwningPlayer = Program.game._Player_GetPlayerViewByNumber(byPlayerNumber, true);
            if (xOwningPlayer == null)
                bToBeDestroyed = true;

            SetRadianOffsetBasedOnPositionSpot();
        }

        /// <summary>
        /// Scans every active spell instance, so the cost grows with the total number of spells.
        /// </summary>
        public static List<_Spells_BadgeLightningConduit> GetInstancesOwnedByPlayer(PlayerView xView)
        {
            List<_Spells_BadgeLightningConduit> lxConduits = new List<_Spells_BadgeLightningConduit>();
            foreach (ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                if (xSpell is _Spells_BadgeLightningConduit && (xSpell as _Spells_BadgeLightningConduit).xOwningPlayer == xView)
                    lxConduits.Add(xSpell as _Spells_BadgeLightningConduit);

            return lxConduits;
        }

        public static _Spells_BadgeLightningConduit SpawnArbitrary(PlayerView xView, int iTimeToExist = 60 * 4)
        {
            byte bySpot = 0;
            List<_Spells_BadgeLightningConduit> lxInstances = GetInstancesOwnedByPlayer(xView);
            _Spells_BadgeLightningConduit xNew = null;
            // Returns null when the player already has eight conduits. Otherwise it takes the
            // lowest spot index not yet used.
            if (lxInstances.Count < 8)
            {
                for (int i = 0; i < 8; i++)
                {
                    bool bSpotNotTaken = true;
                    foreach (_Spells_BadgeLightningConduit xConduit in lxInstances)
                        if (xConduit.byPositionSpot == i)
                            bSpotNotTaken = false;

                    if (bSpotNotTaken)
                    {
                        bySpot = (byte)i;
                        break;
                    }
                }
                xNew = (_Spells_BadgeLightningConduit)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.BadgeLightning_Conduit, xView.xEntity, new Vector2(-100f, -100f), true, xView.xEntity.byPlayerNumberOnServer, bySpot, iTimeToExist);
                // Fields are set on the returned instance directly, in addition to the init floats
                // passed to the spawn call.
                xNew.iTimeToExist = iTimeToExist;
                xNew.byPositionSpot = bySpot;
                xNew.xOwningPlayer = xView;
                xNew.SetRadianOffsetBasedOnPositionSpot();
                xNew.xRenderComponent.v2OffsetRenderPos.Y = -7f;
            }
            return xNew;
        }

        public void SetRadianOffsetBasedOnPositionSpot()
        {
            // Spots 0 to 3 sit a quarter turn apart and spots 4 to 7 fill the gaps between them,
            // so the first four conduits are spaced evenly. For example, spot 5 sits at 0.75π.
            if (byPositionSpot == 0)
                fOnPlayerRadianOffset = 0;
            else if (byPositionSpot == 1)
                fOnPlayerRadianOffset = MathHelper.Pi * 0.5f;
            else if (byPositionSpot == 2)
                fOnPlayerRadianOffset = MathHelper.Pi * 1f;
            else if (byPositionSpot == 3)
                fOnPlayerRadianOffset = MathHelper.Pi * 1.5f;
            else if (byPositionSpot == 4)
                fOnPlayerRadianOffset = MathHelper.Pi * 0.25f;
            else if (byPositionSpot == 5)
                fOnPlayerRadianOffset = MathHelper.Pi * 0.75f;
            else if (byPositionSpot == 6)
                fOnPlayerRadianOffset = MathHelper.Pi * 1.25f;
            else if (byPositionSpot == 7)
                fOnPlayerRadianOffset = MathHelper.Pi * 1.75f;
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (xOwningPlayer == null)
                return;

            int iOrbitFrames = 60;
            int iRotationFrames = 90;
            float fVirtualWidth = 30;

            // The phase comes from the global frame counter, so all conduits rotate in step and
            // only their offsets separate them. One full circle takes 90 frames.
            float fProgression = 1f * (Program.game.xStateMaster.iInGameFrameUpdates % iRotationFrames) / iRotationFrames;
            float fCircleRadians = fProgression * MathHelper.TwoPi + fOnPlayerRadianOffset;
            Vector2 v2CircleDir = Utility.RadiansToVector2(fCircleRadians);

            // The orbit is 30 units wide and 16.8 units tall, centred on the owner.
            xTransform.v2Pos = xOwningPlayer.xEntity.xTransform.v2Pos + v2CircleDir * new Vector2(1f, 0.56f) * fVirtualWidth;
            // On the first update, the conduit scales in over 8 frames.
            if (iCounter == 0)
                Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(xRenderComponent, 8, 0f, 0, ScaleInRenderComponent.DimensionToScale.Both), true);


            iCounter++;

            // Clients only move the conduit. Damage and expiry are left to the server.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // A strike happens on counter values 59, 119, 179 and so on, while the owner is
            // neither locked nor dead.
            if (iCounter % iOrbitFrames == iOrbitFrames - 1 && !xOwningPlayer.xEntity.bInLockedState
                && !xOwningPlayer.xViewStats.bIsDead)
            {
                Enemy xClosest = Program.game._Enemies_GetClosestEnemyByDistanceToHitbox(xTransform.v2Pos, 200f, xOwningPlayer.xEntity.xCollisionComponent.xMovementCollider);
                // Chickens are never targeted.
                if (xClosest != null && xClosest.enType != EnemyCodex.EnemyTypes.Chicken)
                {
                    AttackPhase xAttack = new AttackPhase(xOwningPlayer.xEntity) { xStats = { iBreakingPower = -1 } };
                    _Spells_ChainLightningInstance.SimulateEffect(xTransform.v2Pos + new Vector2(0, -7f), xClosest.xTransform.v2Pos + new Vector2(0f, -10f), true, true, 0f, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent);
                    // Starts from half of the owner's iHybridATK50 before defence. For example,
                    // 100 gives 50, which then goes through the defence reduction and the damage
                    // modifier.
                    int iDamage = Program.game._AttackStats_CalculateDefenseReduction((int)(xOwningPlayer.xEntity.xBaseStats.iHybridATK50 * 0.5f), xClosest.xBaseStats, 0.3f, false, false);
                    iDamage = (int)((iDamage) * Program.game._AttackStats_GetDamageModifier(xAttack, xClosest.xBaseStats));
                    // A random factor from 0.9 to 1.1 varies each strike.
                    iDamage = (int)(iDamage * (0.9f + 0.2f * (float)CAS.RandomInLogic.NextDouble()));
                    Program.game._Enemy_TakeArbitraryDamage(xClosest, iDamage, 0, null);
                }
            }

            // The default lifetime of 240 frames allows four strikes.
            if (iCounter >= iTimeToExist)
                bToBeDestroyed = true;
        }

        public override void UpdatePosition()
        {
            // On non-client machines this returns without changing anything. On a client it copies
            // the local position into v2ServerPos.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;
            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                return;
            if (byInstructionID == 1)
                return;
            // Instruction 2 is the one OnDestroy sends, so a client copy is removed when the
            // server's conduit is.
            if (byInstructionID == 2)
                bToBeDestroyed = true;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Any hit destroys the conduit. bDidHitMonster is only set when stats came with the
            // hit.
            if (xBaseStats != null)
                bDidHitMonster = true;

            bToBeDestroyed = true;
        }

        public override void OnDestroy()
        {
            // The impact effect is not spawned while the level is zoning.
            if (!Program.game.xLevelMaster.xZoningHelper.IsZoning)
            {
                Animation xA = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Cacute/Projectile/Impact"), new Vector2(13, 13), 4, 6, 27, 27, 0, 0, 21);
                SortedAnimated xKikirikiEffectToBeUnregisteredRigthBack = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, xA));
                xKikirikiEffectToBeUnregisteredRigthBack.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                xKikirikiEffectToBeUnregisteredRigthBack.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;
            }

            base.OnDestroy();

            SendClientInstruction(2);
        }
    }
}
