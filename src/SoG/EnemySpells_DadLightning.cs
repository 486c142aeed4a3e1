/*
 * Runs a timed lightning cage. Conduit orbs glide from the spell's position to their targets. At
 * frame 12 the polygon they form becomes walls with damaging edges. At iZapAt every pair of
 * conduits is joined by a damaging strike, and everything is torn down eight frames later. Update
 * drives all phases from iCounter, while each Conduit keeps its own travel counter. At frame 12
 * each player gets collider layer flag 8 if inside the polygon or 9 if outside, and each edge gets
 * walls and damage strips masked to those flags. DadlightningRC reads the conduit list and the
 * spell's counter to draw the interior diagonals as a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_DadLightning : ISpellInstance
    {
        /// <summary>
        /// Frame of the blast. It must be above 12, because the blast unregisters xAP_Boundaries,
        /// which is only created at frame 12. Teardown follows at iZapAt + 8.
        /// </summary>
        public int iZapAt = 70;
        /// <summary>
        /// Damage of the edge strips only; the blast between conduits uses its own fixed 150.
        /// </summary>
        public int iDamage = 150;
        /// <summary>
        /// Must be assigned before iZapAt + 8, when teardown unregisters it.
        /// </summary>
        public DadlightningRC xSpecialRC;

        public int iCounter;
        public AttackPhase xAP;
        public AttackPhase xAP_Boundaries;

        /// <summary>
        /// Order matters: consecutive entries, with the last wrapping to the first, form the cage
        /// polygon and its edges.
        /// </summary>
        public List<Conduit> lxConduits = new List<Conduit>();
        /// <summary>
        /// Static wall colliders registered at frame 12, kept so SetNewPosition can shift them and
        /// teardown can unregister them.
        /// </summary>
        private List<Collider> lcol = new List<Collider>();
        /// <summary>
        /// Edge warning effects from frame 12; they fade out at the blast.
        /// </summary>
        public List<SortedAnimated> lxBoundaryEffects = new List<SortedAnimated>();

        /// <summary>
        /// Each conduit starts at the spell's current position with the default 12-frame travel.
        /// Add every conduit before the first Update so its travel has ended by frame 12, when the
        /// edges are built from the orbs' current positions.
        /// </summary>
        public void AddConduit(Vector2 v2Target)
        {
            Conduit xConduit = new Conduit(xTransform.v2Pos, v2Target);

            SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FlashbackOrb_Sphere,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xConduit.xEffect = xEffect;

            // The blast's scale-out starts from this half scale.
            xEffect.xRenderComponent.fScale = 0.5f;
            xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, 9);

            lxConduits.Add(xConduit);
        }

        /// <summary>
        /// Update moves its orb each frame on a straight lerp from v2SpawnPos to v2TargetPos over
        /// iTravelTime frames.
        /// </summary>
        public class Conduit
        {
            public SortedAnimated xEffect;
            public Vector2 v2TargetPos, v2SpawnPos;
            public int iCounter;
            public int iTravelTime;

            public Conduit(Vector2 v2SpawnPos, Vector2 v2TargetPos, int iTravelTime = 12)
            {
                this.v2SpawnPos = v2SpawnPos;
                this.v2TargetPos = v2TargetPos;
                this.iTravelTime = iTravelTime;
            }
        }


        /// <summary>
        /// Moves the whole cage by the same offset so conduits, boundary effects, wall colliders
        /// and damage strips stay aligned; spawn and target positions are shifted too, so conduits
        /// keep following their moved lerp path.
        /// </summary>
        public void SetNewPosition(Vector2 v2NewPos)
        {
            Vector2 v2Diff = v2NewPos - xTransform.v2Pos;

            xTransform.v2Pos += v2Diff;

            foreach (Conduit xCon in lxConduits)
            {
                xCon.xEffect.xTransform.v2Pos += v2Diff;
                xCon.v2SpawnPos += v2Diff;
                xCon.v2TargetPos += v2Diff;
            }

            foreach (SortedAnimated xBound in lxBoundaryEffects)
            {
                xBound.xTransform.v2Pos += v2Diff;
            }

            foreach (Collider xCol in lcol)
            {
                xCol.xLocalTransform.v2Pos += v2Diff;
            }

            // xAP_Boundaries is null before frame 12, hence the check.
            if (xAP_Boundaries != null)
            {
                foreach (Collider xCol in xAP_Boundaries.lxCurrentColliders)
                {
                    xCol.xLocalTransform.v2Pos += v2Diff;
                }
            }
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            // Teardown sets this at iZapAt + 8, after which calls do nothing.
            if (bToBeDestroyed)
                return;

            iCounter++;

            for (int i = 0; i < lxConduits.Count; i++)
            {
                lxConduits[i].iCounter++;

                // The lerp weight is capped at 1, so an orb rests on its target once its counter
                // reaches iTravelTime; with the default 12, counter 6 puts it halfway.
                lxConduits[i].xEffect.xTransform.v2Pos = Vector2.Lerp(lxConduits[i].v2SpawnPos, lxConduits[i].v2TargetPos, Math.Min(1, lxConduits[i].iCounter / (float)lxConduits[i].iTravelTime));
            }

            // Frame 12: cage walls and edge damage strips appear.
            if (iCounter == 12)
            {
                xAP_Boundaries = new AttackPhase(this);

                //make boundary boxes
                Vector2[] av2Points = new Vector2[lxConduits.Count];
                
                // The inside test uses target positions, while the edges below use the orbs'
                // current positions.
                for (int i = 0; i < lxConduits.Count; i++)
                    av2Points[i] = lxConduits[i].v2TargetPos;

                // Flag 8 marks players inside the cage and flag 9 those outside, and the colliders
                // below are masked to these same flags. Flags are added on top of the current
                // layer and removed again at teardown.
                foreach (PlayerView xPv in Program.game.dixPlayers.Values)
                {
                    if (Utility.IsPointInPolygon(xPv.xEntity.xTransform.v2Pos, av2Points))
                    {
                        xPv.xEntity.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(
                            xPv.xEntity.xCollisionComponent.ibitCurrentColliderLayer, 8));
                    }
                    else
                    {
                        xPv.xEntity.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(
                            xPv.xEntity.xCollisionComponent.ibitCurrentColliderLayer, 9));
                    }
                }

                for (int i = 0; i < lxConduits.Count; i++)
                {
                    // Wraps the last conduit back to the first, closing the polygon; with one
                    // conduit both indices are 0.
                    int iNext = i == lxConduits.Count - 1 ? 0 : i + 1;

                    Conduit xC = lxConduits[i];
                    Conduit xNextC = lxConduits[iNext];

                    // Example: orbs 100 apart give walls 112 long and strips 104 long, all 10 high
                    // and rotated along the edge.
                    float fDist = Vector2.Distance(xC.xEffect.xTransform.v2Pos, xNextC.xEffect.xTransform.v2Pos);
                    Vector2 v2Pos = (xNextC.xEffect.xTransform.v2Pos + xC.xEffect.xTransform.v2Pos) / 2;
                    float fRot = Utility.Vector2ToRadiansReverse(Utility.Normalize(xNextC.xEffect.xTransform.v2Pos - xC.xEffect.xTransform.v2Pos));

                    float fH = 10;

                    // The flag 8 wall sits 10 units along the edge direction rotated by minus 90
                    // degrees, and the flag 9 wall sits 5 units the other way. Each strip sits 2
                    // units further out than the wall on its side, at 12 and 7.
                    BoxCollider xC_b = new BoxCollider((int)fDist + 12, (int)fH, fRot, Vector2.Zero,
                        new TransformComponent(v2Pos + Utility.RotateDirectionVector(Utility.Normalize(
                        xNextC.xEffect.xTransform.v2Pos - xC.xEffect.xTransform.v2Pos), -MathHelper.PiOver2) 
                        * (fH / 1f)), 1000, null);

                    xC_b.ibitLayers = Utility.CreateIntMask(8);
                    // Registered as a static outline and kept in lcol for moving and teardown.
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(xC_b);
                    lcol.Add(xC_b);

                    xC_b = new BoxCollider((int)fDist + 12, (int)fH, fRot, Vector2.Zero,
                        new TransformComponent(v2Pos - Utility.RotateDirectionVector(Utility.Normalize(
                        xNextC.xEffect.xTransform.v2Pos - xC.xEffect.xTransform.v2Pos), -MathHelper.PiOver2) 
                        * (fH / 2f)), 1000, null);

                    xC_b.ibitLayers = Utility.CreateIntMask(9);
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(xC_b);
                    lcol.Add(xC_b);

                    xC_b = new BoxCollider((int)fDist + 4, (int)(fH + 0), fRot, Vector2.Zero,
                        new TransformComponent(v2Pos + Utility.RotateDirectionVector(Utility.Normalize(
                        xNextC.xEffect.xTransform.v2Pos - xC.xEffect.xTransform.v2Pos), -MathHelper.PiOver2) 
                        * (fH / 1f + 2)), 1000, null);

                    xC_b.ibitLayers = Utility.CreateIntMask(8);
                    // Strips are collected in xAP_Boundaries, which is registered once after the
                    // loop.
                    xAP_Boundaries.lxCurrentColliders.Add(xC_b);
                    xC_b.xAttackPhase = xAP_Boundaries;

                    xC_b = new BoxCollider((int)fDist + 4, (int)(fH + 0), fRot, Vector2.Zero,
                        new TransformComponent(v2Pos - Utility.RotateDirectionVector(Utility.Normalize(
                        xNextC.xEffect.xTransform.v2Pos - xC.xEffect.xTransform.v2Pos), -MathHelper.PiOver2) 
                        * (fH / 2f + 2)), 1000, null);

                    xC_b.ibitLayers = Utility.CreateIntMask(9);
                    xAP_Boundaries.lxCurrentColliders.Add(xC_b);
                    xC_b.xAttackPhase = xAP_Boundaries;

                    // warnings
                    SortedAnimated.SortedAnimatedEffects en = SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent_Fat_NoAutoFade;

                    // The third argument is true only for a cage of one conduit, where i and iNext
                    // are both 0.
                    List<SortedAnimated> lxEffs =
                        _Spells_ChainLightningInstance.SimulateEffect(xC.xEffect.xTransform.v2Pos, xNextC.xEffect.xTransform.v2Pos,
                        i == 0 && iNext == 0, false, 0, en);

                    lxBoundaryEffects.AddRange(lxEffs);
                }

                // Edge strips target only the Players layer, deal iDamage and ignore shields.
                xAP_Boundaries.lenLayers.Add(Collider.ColliderLayers.Players);
                xAP_Boundaries.xStats.iBaseDamage = iDamage;
                xAP_Boundaries.xStats.bIgnoreShield = true;

                xAP_Boundaries.RegisterCurrent();
            }

            // The blast: orbs scale out over 8 frames, each gets a strike effect, and every pair
            // of conduits, not just neighbours, is joined by a damaging line.
            if (iCounter == iZapAt)
            {
                CAS.Camera.SetShake(35);
                CAS.SoundSystem.PlayInterfaceCue("Dad_LightningPrisonBlast_Stereo");

                foreach (Conduit xC in lxConduits)
                {
                    Watchers.ScaleOutRenderComponent xSO =
                        new Watchers.ScaleOutRenderComponent(xC.xEffect.xRenderComponent, 8, xC.xEffect.xRenderComponent.fScale, false, 0, xC.xEffect);
                    Program.game._EntityMaster_AddWatcher(xSO);

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        xC.xEffect.xTransform.v2Pos,
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_LightningStrike,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }

                xAP = new AttackPhase(this);

                //comparisons
                for (int i = 0; i < lxConduits.Count - 1; i++)
                {
                    // Covers all pairs with i < p, so n conduits give n(n-1)/2 lines; for example,
                    // 4 conduits give 6.
                    for (int p = i + 1; p < lxConduits.Count; p++)
                    {
                        Conduit xC = lxConduits[i];
                        Conduit xNextC = lxConduits[p];

                        SortedAnimated.SortedAnimatedEffects en = SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent;

                        _Spells_ChainLightningInstance.SimulateEffect(xC.xEffect.xTransform.v2Pos, xNextC.xEffect.xTransform.v2Pos,
                            i == 0 && p == 0, false, 0, en);

                        float fDist = Vector2.Distance(xC.xEffect.xTransform.v2Pos, xNextC.xEffect.xTransform.v2Pos);
                        Vector2 v2Pos = (xNextC.xEffect.xTransform.v2Pos + xC.xEffect.xTransform.v2Pos) / 2;
                        float fRot = Utility.Vector2ToRadiansReverse(Utility.Normalize(xNextC.xEffect.xTransform.v2Pos - xC.xEffect.xTransform.v2Pos));

                        // One unit thick, centred between the two orbs and as long as the gap
                        // between them.
                        BoxCollider xC_b = new BoxCollider((int)fDist, 1, fRot, Vector2.Zero,
                            new TransformComponent(v2Pos), 0, this);
                        xC_b.xAttackPhase = xAP;
                        xAP.AddCollider(xC_b);
                    }

                }

                xAP.lenLayers.Add(Collider.ColliderLayers.Players);
                xAP.xStats.iBaseDamage = 150;
                xAP.xStats.fKnockBack = 40;
                xAP.xStats.bIgnoreShield = true;

                xAP.RegisterCurrent();

                // Edge strips stop once the blast is registered, and their effects fade over 8
                // frames, matching the teardown delay.
                xAP_Boundaries.UnregisterCurrent();

                foreach (SortedAnimated xSo in lxBoundaryEffects)
                {
                    Watchers.FadeOutRenderComponent xFade = new Watchers.FadeOutRenderComponent(xSo.xRenderComponent, 8, 1, 0);
                    Program.game._EntityMaster_AddWatcher(xFade);
                }
            }

            // Teardown after the 8-frame fade stops rendering and blast damage, removes the walls
            // and clears flags 8 and 9 from every player.
            if (iCounter == iZapAt + 8)
            {
                bToBeDestroyed = true;
                xSpecialRC.Unregister();
                xAP.UnregisterCurrent();

                foreach (Collider xCol in lcol)
                {
                    Program.game.xCollisionMaster.UnregisterStaticCollider(xCol);
                }

                foreach (PlayerView xPv in Program.game.dixPlayers.Values)
                {
                    xPv.xEntity.xCollisionComponent.ChangeColliderLayer(Utility.RemoveIntFlag(Utility.RemoveIntFlag(
                        xPv.xEntity.xCollisionComponent.ibitCurrentColliderLayer, 8), 9));
                }
            }
        }

        public override void UpdatePosition()
        {
            // Only clients apply the transform push; other roles return here.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            xTransform.DoPush(1.0f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Any hit that comes with stats sets bDidHitMonster.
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

    /// <summary>
    /// Draws the interior diagonals between non-neighbouring conduits, which the edge effects do
    /// not cover.
    /// </summary>
    public class DadlightningRC : RenderComponent
    {
        public _EnemySpells_DadLightning xParentSpell;

        public int iCounter;

        public DadlightningRC(_EnemySpells_DadLightning xParentSpell)
        {
            this.xParentSpell = xParentSpell;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < xParentSpell.lxConduits.Count - 1; i++)
            {
                for (int p = i + 1; p < xParentSpell.lxConduits.Count; p++)
                {
                    // Skips neighbours and the wrap pair of first and last, which are cage edges;
                    // with 4 conduits only (0,2) and (1,3) are drawn.
                    if (p == i + 1)
                        continue;

                    if (i == 0 && p == xParentSpell.lxConduits.Count - 1)
                        continue;

                    _EnemySpells_DadLightning.Conduit xC = xParentSpell.lxConduits[i];
                    _EnemySpells_DadLightning.Conduit xNextC = xParentSpell.lxConduits[p];

                    // Shortened by 10 so the line stops short of the orbs; it is drawn with a
                    // scale of fDist by 2.
                    float fDist = Vector2.Distance(xC.xEffect.xTransform.v2Pos, xNextC.xEffect.xTransform.v2Pos) - 10;
                    Vector2 v2Pos = (xNextC.xEffect.xTransform.v2Pos + xC.xEffect.xTransform.v2Pos) / 2;
                    float fRot = Utility.Vector2ToRadiansReverse(Utility.Normalize(xNextC.xEffect.xTransform.v2Pos - xC.xEffect.xTransform.v2Pos));

                    int iCycle = 8;

                    float fP = xParentSpell.iCounter / (float)xParentSpell.iZapAt;

                    // A ramp that reaches 0.7 at iZapAt plus a pulse term that repeats every 8
                    // frames; for example, at counter 35 of 70 the ramp part is 0.35.
                    float fScale = 0.7f * fP + 0.4f * Utility.Percent_RealAndragrad((xParentSpell.iCounter / (float)iCycle) % 1f);

                    Color x = Color.LightYellow;

                    if (xParentSpell.iCounter >= xParentSpell.iZapAt)
                    {
                        x = Color.White;

                        // After the blast the line turns white and fades linearly; 4 frames past
                        // it gives 1 - 4/12, about 0.67.
                        fScale = 1f - ((xParentSpell.iCounter - xParentSpell.iZapAt) / 12f);
                    }

                    // Multiplying the colour by fScale scales every channel, alpha included.
                    spriteBatch.Draw(RenderMaster.txNoTex, Utility.Vector2_ToInts(v2Pos - xCamera.v2TopLeft), null, color: x * fScale, rotation: fRot, origin: new Vector2(0.5f, 0.5f),
                        scale: new Vector2(fDist, 2), effects: SpriteEffects.None, layerDepth: 0);
                }
            }
        }
    }

}
