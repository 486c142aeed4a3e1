/*
 * Spreads a ground crack from an origin in roughly one direction, two segments per tick, drawing a
 * crack sprite for each segment and remembering a spot just ahead of it. Spreading stops when a
 * probe hits static geometry or the spot list grows past iMaxLength. When iCounter reaches
 * iExplodeAt, the instance queues itself for recall. Recall then plays a shockwave at every stored
 * spot, spawns a small circular explosion at each spot on non-clients, and unregisters the crack
 * sprites. Clients run the same Update, and the directions come from CAS.RandomInLogic.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace SoG
{
    public class _EnemySpells_CrackAndExplode : ISpellInstance
    {
        /// <summary>
        /// Spreading stops once more than 30 spots exist; at two per tick that is 31 spots, reached
        /// on tick 16.
        /// </summary>
        public int iMaxLength = 30;
        List<Vector2> lv2ShockWaveSpots = new List<Vector2>();
        public bool bSpreading = true;
        public Vector2 v2OriginPos;
        public Vector2 v2ApproximateDirection;
        public int iExplodeAt = 120;
        public int iDamage = 10;
        public int ibitColliderLayer = 1;
        public Vector2 v2PreviousCrackDirection;
        public Vector2 v2CurrentCrackPosition;
        public Random ran;
        public List<StaticRenderComponent> lrcCracks = new List<StaticRenderComponent>();
        public int iCounter = 0;
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // all clients do the cracking simultaneously. What authorative pushes is whether or not it actually explodes.
        }

        public override void Recall()
        {
            for (int i = 0; i < lv2ShockWaveSpots.Count; i++)
            {
                Vector2 v2 = lv2ShockWaveSpots[i];
                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2, SortedAnimated.SortedAnimatedEffects._EnemyEffects_LivingPuzzleBlock_ShockwaveBlast)).xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Only non-client roles create the damaging explosions, while every role gets
                    // the blast visual above.
                    _EnemySpells_ArbitraryCircularExplosion xE = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularExplosion, this, v2);
                    (xE.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 5f;
                    xE.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = ibitColliderLayer;
                    xE.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                    xE.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                    xE.xAttackPhasePlayer.xStats.iBaseDamage= iDamage;
                    xE.xAttackPhasePlayer.xStats.fKnockBack =30;
                }
            }
            for (int i = 0; i < lrcCracks.Count; i++)
            {
                lrcCracks[i].Unregister();
            }
        }

        public override void ClientUpdate()
        {
            Update();

        }
        public override void Update()
        {
            if (bToBeDestroyed)
                return;

            iCounter++;
            if (iCounter >= iExplodeAt ) 
            {
                // Recall runs from the entity master's recall list, and bToBeDestroyed makes every
                // later Update return at once.
                Program.game.xEntityMaster.lxToRecall.Add(this);
                bToBeDestroyed = true;
            }

            
            for (int i = 0, imax = 2; i < imax; i++)
            {
                if (bSpreading)
                {
                    // Vector2.Zero marks both crack fields as not yet set, so the first segment
                    // starts at v2OriginPos and follows v2ApproximateDirection exactly.
                    if (v2CurrentCrackPosition == Vector2.Zero)
                        v2CurrentCrackPosition = v2OriginPos;
                    
                    Vector2 v2NewDir;
                    if (v2PreviousCrackDirection == Vector2.Zero)
                    {
                        v2PreviousCrackDirection = v2ApproximateDirection;
                        v2NewDir = v2PreviousCrackDirection;
                    }
                    else
                    {
                        // Later segments turn the previous direction by a random angle in [−0.2,
                        // 0.2) radians. If the result lies more than 0.7 away from
                        // v2ApproximateDirection, the turn is re-rolled from
                        // v2ApproximateDirection instead, which keeps the crack on course.
                        v2NewDir = Utility.RotateDirectionVector(v2PreviousCrackDirection, -0.2f + 0.4f*(float)CAS.RandomInLogic.NextDouble());
                        if (Vector2.Distance(v2NewDir, v2ApproximateDirection) > 0.7f)
                            v2NewDir = Utility.RotateDirectionVector(v2ApproximateDirection, -0.2f + 0.4f * (float)CAS.RandomInLogic.NextDouble());
                    }
                    // The shockwave spot sits 4 units along the new direction, while the next
                    // segment starts 7 units along it.
                    lv2ShockWaveSpots.Add(v2CurrentCrackPosition + v2NewDir * 4f);
                    StaticRenderComponent src = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/groundcrack"), new TransformComponent(v2CurrentCrackPosition));
                    src.v2Offset = new Vector2(1f,7f);
                    // The sprite's rotation is the segment direction plus a quarter turn.
                    src.fRotation = Utility.Vector2ToRadiansReverse(v2NewDir)+(float)Math.PI/2f;
                    src.cColor = Color.Black;
                    src.fAlpha = 0.7f;
                    Program.game.xRenderMaster.RegisterBelowSorted(src);
                    lrcCracks.Add(src);
                    
                    v2CurrentCrackPosition += v2NewDir * 7f;
                    v2PreviousCrackDirection = v2NewDir;
                    // A 3-unit probe at the new crack tip checks static outline colliders, and a
                    // hit ends spreading after this segment.
                    SphereCollider xC = new SphereCollider(3f, v2CurrentCrackPosition,0,this);
                    xC.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                    xC.bReceiveSpecialOnly = true;
                    xC.ibitLayers = ibitColliderLayer;
                    bool collide = Program.game._CollisionMaster_CheckVsStatic(xC);
                    if (collide)
                    {
                        bSpreading = false;
                    }
                    if (lv2ShockWaveSpots.Count>iMaxLength)
                    {
                        bSpreading = false;
                    }
                }
            }
        }
        /// <summary>
        /// Only clients act here, calling DoPush on the transform.
        /// </summary>
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;
            xTransform.DoPush(1f);
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
        }

    }
}
