using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace SoG
{
    public class CollisionComponent
    {
        /// <summary>
        /// Acts as a reference to the collider within this component
        /// that will have movement events in the X axis.
        /// </summary>
        public Collider xMovementCollider
        {
            // The first movement collider stands for X movement; null when the list is empty.
            get
            {
                if (lxMovementColliders.Count > 0)
                    return lxMovementColliders[0];
                return null;
            }
            // Setting replaces the first entry, or adds it when the list is empty, so the list
            // never holds more than needed for this shortcut.
            set
            {
                if (lxMovementColliders.Count > 0)
                    lxMovementColliders[0] = value;
                else
                    lxMovementColliders.Add(value);
            }
        }

        /// <summary>
        /// This list holds all colliders that need to perform movement events
        /// </summary>
        public List<Collider> lxMovementColliders = new List<Collider>();

        /// <summary>
        /// This list holds all of the collision events that are used only for combat
        /// </summary>
        public List<Collider> lxHitboxColliders = new List<Collider>();

        /// <summary>
        /// This list holds all of the colliders used for enemy armor, if necessary
        /// </summary>
        public List<Collider> lxArmorboxColliders = new List<Collider>();

        public int ibitCurrentColliderLayer = 1;

        /// <summary>
        /// Armorboxes keep their own layers; only movement and hitbox colliders change here.
        /// </summary>
        public void ChangeColliderLayer(int ibitNewLayers)
        {
            for (int i = 0; i < lxMovementColliders.Count; ++i)
            {
                lxMovementColliders[i].ibitLayers = ibitNewLayers;
            }
            foreach (Collider c in lxHitboxColliders)
            {
                c.ibitLayers = ibitNewLayers;
            }

            // Stored so the current layer bits can be read back without inspecting a collider.
            ibitCurrentColliderLayer = ibitNewLayers;
        }

        /// <summary>
        /// Used to add colliders to the list that needs movement events
        /// </summary>
        /// <param name="col"></param>
        public void AddMovementCollider(Collider col)
        {
            // Colliders are not added while the level preloader thread is running.
            if (LevelMaster.IsPreLoaderThread) return;

            //Check for existing colliders
            if (!lxMovementColliders.Contains(col))
                lxMovementColliders.Add(col);
        }

        /// <summary>
        /// Convenience method.
        /// Used to add a Collider only for deaing / receiving damage
        /// </summary>
        /// <param name="col"></param>
        public void AddHitboxCollider(Collider col, Collider.ColliderLayers enLayer)
        {
            if (LevelMaster.IsPreLoaderThread) return;

            // No duplicate check: adding the same hitbox twice lists and registers it twice.
            lxHitboxColliders.Add(col);
            Program.GetTheGame().xCollisionMaster.RegisterHitboxCollider(col, enLayer, false);
        }

        /// <summary>
        /// Used to add a collider that is only for 'armor'.
        /// </summary>
        /// <param name="col"></param>
        /// <param name="enLayer"></param>
        public void AddArmorboxCollider(Collider col, Collider.ColliderLayers enLayer)
        {
            if (LevelMaster.IsPreLoaderThread) return;

            // Armorboxes are kept apart from hitboxes so their layer is not touched by
            // ChangeColliderLayer.
            lxArmorboxColliders.Add(col);
            Program.GetTheGame().xCollisionMaster.RegisterArmorboxCollider(col, enLayer);
        }

        #region Group Functions

        public enum ColliderGroup
        {
            All,
            Movement,
            Combat,
        }

        public enum ColliderProperty
        {
            Flying,
            NonFlying,
            Large,
            NonLarge,
            Ghost,
            NonGhost,
            Active,
            Inactive,
        }

        /// <summary>
        /// Lets you know if a group is active. The movement group group is the "lead" group
        /// and thus sufficient for us to only care about combat group
        /// </summary>
        /// <param name="enGroup"></param>
        /// <returns></returns>
        public bool IsGroupActive(ColliderGroup enGroup)
        {
            if (enGroup == ColliderGroup.Combat)
            {
                // Combat counts as active if any single hitbox is active; armorboxes are not
                // checked.
                if (lxHitboxColliders.Count == 0) return false;
                foreach(Collider col in lxHitboxColliders)
                {
                    if (col.bIsActive)
                        return true;
                }
                return false;
            }
            else if(enGroup == ColliderGroup.Movement)
            {
                if(lxMovementColliders.Count == 0) return false;
                // Only the first movement collider is read, so the others are assumed to share its
                // state, as Activate and Deactivate set them all together.
                return lxMovementColliders[0].bIsActive;
            }
            // All has no single answer here and always reports false.
            return false;
        }

        /// <summary>
        /// Deactivates the collision events specified by the ColliderGroup
        /// </summary>
        /// <param name="enGroup"></param>
        public void DeactivateGroup(ColliderGroup enGroup)
        {
            // Deactivation only flips bIsActive; colliders stay registered with the collision
            // master.
            if (enGroup == ColliderGroup.All || enGroup == ColliderGroup.Movement)
            {
                foreach (Collider c in lxMovementColliders)
                    c.bIsActive = false;
            }
            if (enGroup == ColliderGroup.All || enGroup == ColliderGroup.Combat)
            {
                for (int i = 0; i < lxHitboxColliders.Count; ++i)
                    lxHitboxColliders[i].bIsActive = false;

                // Armorboxes belong to the Combat group and switch with the hitboxes.
                for (int i = 0; i < lxArmorboxColliders.Count; ++i)
                    lxArmorboxColliders[i].bIsActive = false;
            }
        }

        /// <summary>
        /// Activates the collision events specified by the ColliderGroup
        /// </summary>
        /// <param name="enGroup"></param>
        public void ActivateGroup(ColliderGroup enGroup)
        {
            if (enGroup == ColliderGroup.All || enGroup == ColliderGroup.Movement)
            {
                foreach (Collider c in lxMovementColliders)
                    c.bIsActive = true;
            }
            if (enGroup == ColliderGroup.All || enGroup == ColliderGroup.Combat)
            {
                for (int i = 0; i < lxHitboxColliders.Count; ++i)
                    lxHitboxColliders[i].bIsActive = true;

                // Armorboxes are switched on together with the hitboxes.
                for (int i = 0; i < lxArmorboxColliders.Count; ++i)
                    lxArmorboxColliders[i].bIsActive = true;
            }
        }

        /// <summary>
        /// Sets properties of a collider within a collider group
        /// </summary>
        /// <param name="enGroup"></param>
        /// <param name="enProperty"></param>
        public void SetPropertyInGroup(ColliderGroup enGroup, ColliderProperty enProperty)
        {
            // All is split into Combat then Movement; Ghost and NonGhost only have effect on the
            // Movement branch, since Combat ignores them.
            if (enGroup == ColliderGroup.All)
            {
                SetPropertyInGroup(ColliderGroup.Combat, enProperty);
                SetPropertyInGroup(ColliderGroup.Movement, enProperty);
                return;
            }

            if (enGroup == ColliderGroup.Movement)
            {
                if (enProperty == ColliderProperty.Flying)
                {
                    foreach (Collider c in lxMovementColliders)
                        c.bIsFlying = true;
                }
                else if (enProperty == ColliderProperty.NonFlying)
                {
                    foreach (Collider c in lxMovementColliders)
                        c.bIsFlying = false;
                }
                else if (enProperty == ColliderProperty.Ghost)
                {
                    foreach (Collider c in lxMovementColliders)
                    {
                        // The collider is unregistered first so that it is never listed as both a
                        // movement and a ghost collider.
                        Program.GetTheGame().xCollisionMaster.UnregisterMovementCollider(c);
                        Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(c);
                    }
                }
                else if (enProperty == ColliderProperty.NonGhost)
                {
                    foreach (Collider c in lxMovementColliders)
                    {
                        // Unregistering before registering again keeps a collider that was already
                        // a plain movement collider from being added twice.
                        Program.GetTheGame().xCollisionMaster.UnregisterMovementCollider(c);
                        Program.GetTheGame().xCollisionMaster.RegisterMovementCollider(c);
                    }
                }
                else if (enProperty == ColliderProperty.Active)
                {
                    ActivateGroup(enGroup);
                    return;
                }
                else if (enProperty == ColliderProperty.Inactive)
                {
                    DeactivateGroup(enGroup);
                    return;
                }
            }
            else if (enGroup == ColliderGroup.Combat)
            {
                // Combat covers both hitboxes and armorboxes, so flying state is kept the same
                // across both lists.
                if (enProperty == ColliderProperty.Flying)
                {
                    for (int i = 0; i < lxHitboxColliders.Count; ++i)
                        lxHitboxColliders[i].bIsFlying = true;

                    for (int i = 0; i < lxArmorboxColliders.Count; ++i)
                        lxArmorboxColliders[i].bIsFlying = true;

                    return;
                }
                else if (enProperty == ColliderProperty.NonFlying)
                {
                    for (int i = 0; i < lxHitboxColliders.Count; ++i)
                        lxHitboxColliders[i].bIsFlying = false;

                    for (int i = 0; i < lxArmorboxColliders.Count; ++i)
                        lxArmorboxColliders[i].bIsFlying = false;
                    return;
                }
                else if (enProperty == ColliderProperty.Active)
                {
                    ActivateGroup(enGroup);
                }
                else if (enProperty == ColliderProperty.Inactive)
                {
                    DeactivateGroup(enGroup);
                }

            }
        }

        #endregion

        /// <summary>
        /// This function figures out which hitbox is closest to 'v2Origin', and returns
        /// that location. We use this for stinger to figure out how to angle his movements.
        /// </summary>
        /// <param name="v2Origin"></param>
        /// <returns></returns>
        public Vector2 GetClosestPositionToHitbox(Vector2 v2Origin)
        {
            // With no hitboxes the result is (1e7, 1e7), far enough away that callers measuring
            // distance treat it as out of reach.
            if (lxHitboxColliders.Count == 0)
                return new Vector2(1e7f, 1e7f);


            // The first hitbox seeds the search; if it is inactive, its point is replaced by
            // (100000, 100000) so any other hitbox wins. Later hitboxes are compared only when
            // active, so an inactive one past index 0 is skipped.
            Vector2 v2Closest = lxHitboxColliders[0].GetClosestPoint(v2Origin);
            if (!lxHitboxColliders[0].bIsActive)
                v2Closest = new Vector2(100000, 100000);

            // The distance to the seed point sets the bar; a later hitbox replaces it only when
            // strictly closer, so on a tie the earlier one is kept.
            float fDist = Vector2.Distance(v2Closest, v2Origin);

            for (int i = 1; i < lxHitboxColliders.Count; ++i)
            {
                if (!lxHitboxColliders[i].bIsActive)
                    continue;
                Vector2 v2New = lxHitboxColliders[i].GetClosestPoint(v2Origin);
                float fNewDist = Vector2.Distance(v2New, v2Origin);

                if (fNewDist < fDist)
                {
                    fDist = fNewDist;
                    v2Closest = v2New;
                }
            }

            return v2Closest;
        }

        /// <summary>
        /// Registers all movement colliders as Dynamic with the CollisionMasster
        /// </summary>
        public void RegisterMovementColliders()
        {
            // Registers every movement collider again without checking whether it already is
            // registered.
            CollisionMaster cm = Program.GetTheGame().xCollisionMaster;
            for (int i = 0; i < lxMovementColliders.Count; ++i)
            {
                cm.RegisterMovementCollider(lxMovementColliders[i]);
            }
        }

        /// <summary>
        /// Registers all movement colliders as Static (debug color) with 
        /// the CollisionMaster
        /// </summary>        
        public void RegisterMovementCollidersAsStatic()
        {
            CollisionMaster cm = Program.GetTheGame().xCollisionMaster;
            for (int i = 0; i < lxMovementColliders.Count; ++i)
            {
                // The same colliders can be registered as static instead of as moving ones.
                cm.RegisterStaticCollider(lxMovementColliders[i]);
            }
        }

        /// <summary>
        /// Unregisters all movement and combat colliders
        /// </summary>
        public void UnregisterAll()
        {
            // Only unregisters; the lists are left as they are, so the colliders can be registered
            // again later.
            CollisionMaster cm = Program.GetTheGame().xCollisionMaster;
            for (int i = 0; i < lxMovementColliders.Count; ++i)
            {
                cm.UnregisterMovementCollider(lxMovementColliders[i]);
            }

            for (int i = 0; i < lxHitboxColliders.Count; ++i)
            {
                // Hitboxes and armorboxes use the general unregister call, while movement
                // colliders use their own.
                cm.UnregisterCollider(lxHitboxColliders[i]);
            }

            for (int i = 0; i < lxArmorboxColliders.Count; ++i)
            {
                cm.UnregisterCollider(lxArmorboxColliders[i]);
            }
        }
    }

}
