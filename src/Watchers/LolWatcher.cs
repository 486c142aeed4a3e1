/*
 * When the watcher is added, it registers two static box colliders with the game's collision
 * master, both on the mask from Utility.CreateIntMask(1). Update is empty, so OnAdd is all the
 * watcher does.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    public class LolWatcher : Watcher
    {
        public int iCounter;

        public override void OnAdd()
        {
            Game1 game = Program.GetTheGame();
          
            Collider c = new BoxCollider(new Rectangle(1037,283,43,148));
            c.ibitLayers = Utility.CreateIntMask(1);
            game.xCollisionMaster.RegisterStaticCollider(c);

            // The second box has the same y, width and height as the first and is moved to x 1526.
            c = new BoxCollider(new Rectangle(1526, 283, 43, 148));
            c.ibitLayers = Utility.CreateIntMask(1);
            game.xCollisionMaster.RegisterStaticCollider(c);
        }

        public override void Update()
        {
        }
    }
}
