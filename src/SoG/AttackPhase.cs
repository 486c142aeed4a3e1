/*
 * Holds one attack's hitbox colliders together with the stats a hit delivers. Each collider in
 * lxCurrentColliders points back to its phase, and the colliders are registered with or
 * unregistered from the game's collision master as a group; bRegistered stops the same set from
 * being registered twice. The animated subclass loads a template by category and animation id and
 * builds one reusable collider per slot. On each Update it follows the render component's current
 * frame, copying that frame's template shapes onto the slots and switching each slot on or off.
 * Cancelling unregisters the colliders and drops the lists, so a phase must be loaded again before
 * it can hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class AttackPhase
    {
        public AttackStats xStats = new AttackStats();
        /// <summary>
        /// Set by RegisterCurrent and cleared by UnregisterCurrent and CancelPhase.
        /// </summary>
        public bool bRegistered; //We cannot trust Collider.bRegistered. What if an attack is drawn while the collider is already in the middle of being updated? That means the attack hitbox will not be registered
        public bool bInAttackPhase;
        /// <summary>
        /// Cleared when LoadAttackPhase starts a new phase; the base class never clears it.
        /// </summary>
        public List<IEntity> lxHitEntities = new List<IEntity>();
        public IEntity xOwner;
        public TransformComponent xTransformOverride;
        public bool bSelfKnockbackOccured;
        public List<Collider.ColliderLayers> lenLayers = new List<Collider.ColliderLayers>();
        public HitEffectMap.HitEffectEvent enEffectEvent;
        public HitEffectMap.Modifier enEffectModifier;
        public List<Collider> lxCurrentColliders = new List<Collider>();
        public List<SortedAnimated.SortedAnimatedEffects> lenEffectPool = new List<SortedAnimated.SortedAnimatedEffects>();

        public AttackPhase(IEntity p_xOwner)
        {
            xOwner = p_xOwner;
        }

        /// <summary>
        /// The collider gets a back-link to this phase; CloneCurrent sets the same link on each
        /// copied collider.
        /// </summary>
        public void AddCollider(Collider col)
        {
            this.lxCurrentColliders.Add(col);
            col.xAttackPhase = this;
        }

        public void UnregisterCurrent()
        {
            // The list is null after CancelPhase, so this guard lets unregistering after a cancel
            // return quietly.
            if (this.lxCurrentColliders == null) return;
            bRegistered = false;
            var cm = Program.GetTheGame().xCollisionMaster;
            for (int i = 0; i < lxCurrentColliders.Count; i++)
            {
                cm.UnregisterCollider(lxCurrentColliders[i]);
            }
        }

        public void RegisterCurrent()
        {
            // Returns while already registered, so repeated calls never register a collider twice.
            if (this.lxCurrentColliders == null || bRegistered) return;
            bRegistered = true;
            var cm = Program.GetTheGame().xCollisionMaster;
            for (int i = 0; i < lxCurrentColliders.Count; i++)
            {
                cm.RegisterAttackboxCollider(lxCurrentColliders[i]);
            }
        }

        /// <summary>
        /// Creates an instance of AttackPhase from current data (cloning it)
        /// </summary>
        /// <returns></returns>
        public AttackPhase CloneCurrent()
        {
            // The copy shares the owner and transform override but gets its own stats, its own
            // collider clones on the same mount transforms, and its own layer list. Hit entities,
            // the effect pool and the self-knockback flag are not copied. bRegistered starts
            // false, so the copy must be registered separately. CopyStats leaves
            // denxSpecialEffects alone, so the copy starts with no special effects.
            var ret = new AttackPhase(xOwner);
            ret.xTransformOverride = xTransformOverride;
            ret.xStats = new AttackStats();
            ret.xStats.CopyStats(xStats);
            ret.lxCurrentColliders = new List<Collider>();
            if (lxCurrentColliders != null)
            {
                for (int i = 0; i < lxCurrentColliders.Count; i++)
                {
                    ret.lxCurrentColliders.Add(lxCurrentColliders[i].Clone(lxCurrentColliders[i].xMountTransform));
                    // Index i matches the clone just added, because each pass adds exactly one.
                    ret.lxCurrentColliders[i].xAttackPhase = ret;
                }
            }
            ret.lenLayers = new List<Collider.ColliderLayers>();
            for (int i = 0; i < lenLayers.Count; i++)
            {
                ret.lenLayers.Add(lenLayers[i]);
            }
            ret.enEffectEvent = enEffectEvent;
            ret.enEffectModifier = enEffectModifier;
            ret.bInAttackPhase = bInAttackPhase;
            return ret;
        }

        public virtual void CancelPhase()
        {
            // Does nothing outside an active phase, so a second cancel leaves state unchanged.
            if (!bInAttackPhase) return;
            this.UnregisterCurrent();
            bInAttackPhase = false;
            bRegistered = false;
            // With the list gone, RegisterCurrent and UnregisterCurrent return early until a new
            // list is set.
            lxCurrentColliders = null;
        }
    }

    public class AnimatedAttackPhase : AttackPhase
    {
        public RenderComponent xRC;
        public int iCurrentFrame;
        public ushort iAnimation;
        /// <summary>
        /// Outer index is the animation frame, inner index the collider slot. The list is taken by
        /// reference from the template.
        /// </summary>
        public List<List<Collider>> llxAllColliders = new List<List<Collider>>();
        public AnimatedAttackPhase(RenderComponent p_xRC, IEntity p_xOwner)
            : base(p_xOwner)
        {
            xRC = p_xRC;
        }

        public void LoadAttackPhase(string sCategory, ushort p_iAnimation)
        {
            // If the category lacks this animation, the method returns and any running phase keeps
            // going.
            if (!Program.game.xAttackPhaseCollection.xMasterList[sCategory].ContainsKey(p_iAnimation)) return;
            // Cancels first so the old colliders are unregistered before the lists are replaced.
            CancelPhase();
            var lotr = Program.GetTheGame().xAttackPhaseCollection.xMasterList[sCategory][p_iAnimation];
            // These lists are assigned by reference, not copied, so changing them here also
            // changes the template.
            llxAllColliders = lotr.llxAllColliders;
            lenLayers = lotr.lenLayers;
            lxCurrentColliders = new List<Collider>();
            // Cleared because CopyStats does not touch special effects; the loaded phase starts
            // with none.
            xStats.denxSpecialEffects.Clear();
            xStats.CopyStats(lotr.xAttackStats);
            lenEffectPool = lotr.lenEffectPool;
            enEffectEvent = lotr.enEffectEvent;
            for (int i = 0; i < lotr.iNumberOfColliders; i++)
            {
                //We have to figure out what the maximum number of colliders need to be. Lucky for us, we can just count how many colliders each attack phase (one phase = one frame of animation) have of each type
                Collider.ColliderType enType = Collider.ColliderType.Sphere;
                // Slot i takes its shape from the first frame with a non-null collider there, and
                // stays Sphere if there is none. For frames [null, [null, box], [sphere, box]],
                // slot 0 is Sphere (from frame 2) and slot 1 is Box (from frame 1). Every non-null
                // frame list must have at least iNumberOfColliders entries.
                for (int j = 0; j < lotr.llxAllColliders.Count; j++)
                {
                    if (lotr.llxAllColliders[j] != null && lotr.llxAllColliders[j][i] != null)
                    {
                        enType = lotr.llxAllColliders[j][i].enColliderType;
                        break;
                    }
                }
                if (xRC.enType == RenderComponent.ComponentType.PlayerRenderComponent)
                {
                    PlayerRenderComponent prc = (PlayerRenderComponent)xRC;
                    Collider xNewCollider;
                    if (enType == Collider.ColliderType.Sphere)
                        xNewCollider = new SphereCollider(0, Vector2.Zero, prc.xOwnerObject.xTransform, 0f, prc.xOwnerObject);
                    else
                        xNewCollider = new BoxCollider(0, 0, 0, Vector2.Zero, prc.xOwnerObject.xTransform, 0f, prc.xOwnerObject);
                    // The new collider has zero size on the owner's transform and uses the layers
                    // of the owner's movement collider; FillCurrent supplies the real shape. This
                    // cast needs xOwner to be a PlayerEntity.
                    xNewCollider.ibitLayers = ((PlayerEntity)xOwner).xCollisionComponent.xMovementCollider.ibitLayers;
                    lxCurrentColliders.Add(xNewCollider);
                }
                else if (xRC.enType == RenderComponent.ComponentType.AnimatedRenderComponent)
                {
                    AnimatedRenderComponent arc = (AnimatedRenderComponent)xRC;
                    Collider xNewCollider;
                    if (enType == Collider.ColliderType.Sphere)
                        xNewCollider = new SphereCollider(0, Vector2.Zero, arc.xOwnerObject.xTransform, 0f, arc.xOwnerObject);
                    else
                        xNewCollider = new BoxCollider(0, 0, 0, Vector2.Zero, arc.xOwnerObject.xTransform, 0f, arc.xOwnerObject);
                    xNewCollider.ibitLayers = ((Enemy)xOwner).xCollisionComponent.xMovementCollider.ibitLayers;
                    lxCurrentColliders.Add(xNewCollider);
                }
                // New slots start switched off until a frame fills them.
                lxCurrentColliders[i].bIsActive = false;
            }
            // Registration happens once per load; later frames only copy shapes and toggle
            // bIsActive.
            RegisterCurrent();
            iCurrentFrame = 0;
            iAnimation = p_iAnimation;
            // Frame 0 is filled right away, so its hitboxes are live before the first Update.
            if (llxAllColliders[iCurrentFrame] != null)
                FillCurrent(llxAllColliders[iCurrentFrame]);
            bInAttackPhase = true;
            lxHitEntities.Clear();
            bSelfKnockbackOccured = false;
        }

        public void Update()
        {
            // Returns at once after a cancel; the phase ends as soon as the render component plays
            // a different animation.
            if (!bInAttackPhase) return;
            ushort iActiveAnimation;
            int iRenderedFrame;
            if (xRC.enType == RenderComponent.ComponentType.PlayerRenderComponent)
            {
                iActiveAnimation = ((PlayerRenderComponent)xRC).iActiveAnimation;
                iRenderedFrame = ((PlayerRenderComponent)xRC).GetCurrentAnimation().iRenderedFrame;
            }
            else
            {
                iActiveAnimation = ((AnimatedRenderComponent)xRC).iActiveAnimation;
                iRenderedFrame = ((AnimatedRenderComponent)xRC).GetCurrentAnimation().iRenderedFrame;
            }
            if (iActiveAnimation != iAnimation)
            {
                CancelPhase();
                return;
            }
            // Acts only when the rendered frame changes. A null frame entry leaves the slots as
            // the previous frame set them.
            if (iRenderedFrame != iCurrentFrame)
            {
                iCurrentFrame = iRenderedFrame;
                // With 6 frame entries, reaching rendered frame 6 ends the phase.
                if (iCurrentFrame >= llxAllColliders.Count)
                {
                    //Hitting this is not 100% legal. Each attack phase should specify one, or none, at all frames
                    CancelPhase();
                    return;
                }
                //Register new ones
                if (llxAllColliders[iCurrentFrame] != null)
                    FillCurrent(llxAllColliders[iCurrentFrame]);
            }
        }

        /// <summary>
        /// For slot i, CopyTransform is called on the template collider with the slot as its
        /// argument, so the template is the source. Null entries switch the slot off, and slots
        /// past lx.Count are left unchanged.
        /// </summary>
        private void FillCurrent(List<Collider> lx)
        {
            for (int i = 0; i < lx.Count; i++)
            {
                if (lx[i] != null)
                {
                    lx[i].CopyTransform(lxCurrentColliders[i]);
                    lxCurrentColliders[i].bIsActive = true;
                }
                else
                    lxCurrentColliders[i].bIsActive = false;
            }
        }

        public override void CancelPhase()
        {
            if (!bInAttackPhase) return;
            var cm = Program.GetTheGame().xCollisionMaster;
            // Unregisters before the lists are nulled; otherwise UnregisterCurrent would see null
            // and leave the colliders registered.
            this.UnregisterCurrent();
            bInAttackPhase = false;
            iCurrentFrame = 0;
            llxAllColliders = null;
            lxCurrentColliders = null;
        }
    }
}
