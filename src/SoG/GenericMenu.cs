/*
 * Base for menus. It keeps the game instance taken at construction and gives empty defaults for
 * EnterMenu, ExitMenu and Interface. OnTrueExit unregisters the render component, clears bInMenu,
 * and clears master.xGenericMenu only if it still points to this menu.
 */
using Microsoft.Xna.Framework;
namespace SoG
{
    public class GenericMenu
    {
        public bool bInMenu;
        public bool bPauseIfPossible;

        public RenderComponent xRenderComponent;

        public Game1 master;

        public GenericMenu()
        {
            master = Program.GetTheGame();
        }

        public virtual void EnterMenu()
        {

        }
        public virtual void ExitMenu()
        {

        }
        public virtual void OnTrueExit()
        {
            master.xRenderMaster.UnregisterRenderComponenent(xRenderComponent);
            bInMenu = false;
            if (master.xGenericMenu == this)
            {
                master.xGenericMenu = null;
            }
        }
        public virtual void Interface(LocalInputHelper xInputMenu)
        {

        }
    }
}
