/*
 * Freezes the player in a hold pose (animation 81 for variant 0, 83 for variant 1), locks them and
 * spawns a notice image for the item type at their height with alpha 0. Update counts frames while
 * that pose plays. At iDuration it unlocks the player and moves to the follow-up pose, 82 or 84.
 * If the pose ends early, the watcher stops and unlocks the player only when no catch phase is
 * active.
 */
using Microsoft.Xna.Framework;
using SoG;


namespace Watchers
{
    //This watcher governs the "special item get" sequence
    public class SpecialItemGetWatcher : Watcher
    {
        public PlayerView xView;
        public int iDuration;
        public int iCounter;
        public byte byVariant;
        ItemCodex.ItemTypes enType;

        public SpecialItemGetWatcher(PlayerView xView, int iDuration, ItemCodex.ItemTypes enType, byte byType)
        {
            this.xView = xView;
            this.iDuration = iDuration;
            this.enType = enType;
            this.byVariant = byType;
            this.enWatcherType = WatcherType.ItemGet;
            this.bCheckConflicts = true;
        }

        

        /// <summary>
        /// A newer ItemGet watcher for the same player replaces this one. The cast relies on
        /// enWatcherType alone, so any ItemGet watcher is taken to be this class.
        /// </summary>
        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if (xWatcherToAdd.enWatcherType == WatcherType.ItemGet)
            {
                if (this.xView == ((xWatcherToAdd as SpecialItemGetWatcher).xView))
                    this.bToBeDestroyed = true;
            }
        }

        public override void OnAdd()
        {
            if (byVariant == 0)
                xView.xEntity.xRenderComponent.SwitchAnimation(81, Animation.CancelOptions.IgnoreIfPlaying);
            else if (byVariant == 1)
                xView.xEntity.xRenderComponent.SwitchAnimation(83, Animation.CancelOptions.IgnoreIfPlaying);

            this.xView.xEntity.EnterLockedState();

            NoticeImage xNI = Program.GetTheGame()._EffectMaster_AddEffect(new NoticeImage(this.xView.xEntity.xRenderComponent, enType, NoticeImage.ItemNoticeType.Immediate));
            xNI.xRenderComponent.fVirtualHeight = this.xView.xEntity.xRenderComponent.fVirtualHeight;
            xNI.xRenderComponent.fAlpha = 0f;
        }

        public override void Update()
        {
            if (bToBeDestroyed)
                return;

            // A variant other than 0 or 1 starts no pose, so unless 81 or 83 was already playing,
            // the watcher ends on its first Update.
            if (xView.xEntity.xRenderComponent.iActiveAnimation != 81 && xView.xEntity.xRenderComponent.iActiveAnimation != 83)
            {
                this.bToBeDestroyed = true;

                if (xView.xEntity.xCatchMode == null || xView.xEntity.xCatchMode.enPhase == CatchMode.Phase.None)
                    xView.xEntity.ExitLockedState();
                return;
            }

            iCounter++;
            // The counter rises before the test, so the end comes on Update number iDuration. A
            // value of zero or less never matches, and only a pose change then ends the watcher.
            if (iCounter == this.iDuration)
            {
                this.bToBeDestroyed = true;

                xView.xEntity.ExitLockedState();

                if (xView.xEntity.xRenderComponent.iActiveAnimation == 81)
                    xView.xEntity.xRenderComponent.SwitchAnimation(82, Animation.CancelOptions.IgnoreIfPlaying);
                else if (xView.xEntity.xRenderComponent.iActiveAnimation == 83)
                    xView.xEntity.xRenderComponent.SwitchAnimation(84, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }
    }
}
