/*
 * Parks everything outside recActiveZone. OnAdd unregisters the static colliders and fully
 * disables the enemies whose positions fall outside it, keeping both in lists. Update does
 * nothing, so the freeze lasts until Restore re-registers and re-enables exactly those objects and
 * ends the watcher. Enemies or colliders added later are not touched.
 */
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;


namespace Watchers
{
    //This watcher will freeze operations on colliders and enemies outside a certain zone
    public class FreezeOperationsOnThingsOutsideZone : Watcher
    {
        public Rectangle recActiveZone;
        public List<Collider> lcolDisabledColliders = new List<Collider>();
        public List<Enemy> lxDisabledEnemies = new List<Enemy>();

        public FreezeOperationsOnThingsOutsideZone(Rectangle recActiveZone)
        {
            this.recActiveZone = recActiveZone;
        }

        public override void OnAdd()
        {
            foreach (Collider colDigit in Program.game.xCollisionMaster.lxStaticColliders)
            {
                // Positions are turned into points before the test. XNA Rectangle.Contains counts
                // the left and top edges as inside and the right and bottom edges as outside.
                if (!recActiveZone.Contains(Utility.Vector2ToPoint(colDigit.WorldPosition)))
                    lcolDisabledColliders.Add(colDigit);
            }

            foreach (Enemy xEnemyDigit in Program.game.dixEnemyList.Values)
            {
                if (!recActiveZone.Contains(Utility.Vector2ToPoint(xEnemyDigit.xTransform.v2Pos)))
                    lxDisabledEnemies.Add(xEnemyDigit);
            }

            // Unregistering runs in a separate pass after the scan finishes, so the static
            // collider collection is not changed while it is being enumerated.
            foreach (Collider colDigit in lcolDisabledColliders)
            {
                Program.game.xCollisionMaster.UnregisterStaticCollider(colDigit);
            }

            foreach (Enemy xEnemyDigit in lxDisabledEnemies)
            {
                xEnemyDigit.bCompleteDisable = true;
            }
        }

        public override void Update()
        {
            
        }

        public void Restore()
        {
            foreach (Collider colDigit in lcolDisabledColliders)
                Program.game.xCollisionMaster.RegisterStaticCollider(colDigit);

            foreach (Enemy xEnemyDigit in lxDisabledEnemies)
                xEnemyDigit.bCompleteDisable = false;

            bToBeDestroyed = true;
        }
    }
}
