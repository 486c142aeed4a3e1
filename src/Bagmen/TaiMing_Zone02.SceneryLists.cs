/*
 * Holds the lists of scenery, colliders and pushable objects for the TaiMing_Zone02 class, plus
 * two enemy IDs and a loot position. This part only declares and initialises them, and every list
 * starts empty.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;
namespace Bagmen
{
    public partial class TaiMing_Zone02 : Bagman
    {
        public List<RenderComponent> lrcGroundToHide = new List<RenderComponent>();
        public List<SortedAnimated> lxWormBattleSpearFence = new List<SortedAnimated>();
        public List<DynamicEnvironment> lxHQDummies = new List<DynamicEnvironment>();
        /// <summary>
        /// These hold the same values, 10 and 11, as the worm IDs in Arcade_MaskBossBagman.
        /// </summary>
        public ushort iWormAEnemyID = 10;
        public ushort iWormBEnemyID = 11;
        public List<GenericPushableThing> lxFloatingBoxes = new List<GenericPushableThing>();
        public List<GenericPushableThing> lxFutureBoxes = new List<GenericPushableThing>();
        public List<StaticEnvironment> lxStonesAttachedToFutureBoxes = new List<StaticEnvironment>();
        public List<Collider> lcolWormBattleHelpers = new List<Collider>();

        private List<StaticEnvironment> lxWaterParts = new List<StaticEnvironment>();
        private List<StaticEnvironment> lxWallParts = new List<StaticEnvironment>();
        private List<SortedAnimated> lxVattenkanter = new List<SortedAnimated>();
        private List<SortedAnimated> lxWaterfallParts_Past = new List<SortedAnimated>();
        private List<SortedAnimated> lxWaterfallParts_Present = new List<SortedAnimated>();
        /// <summary>
        /// Paired with the next list: this set is hidden when the water is low, and the other is
        /// shown only then.
        /// </summary>
        public List<RenderComponent> lrcHideWhenWaterIsLow = new List<RenderComponent>();
        public List<RenderComponent> lrcShowOnlyWhenWaterIsLow = new List<RenderComponent>();
        private List<Collider> lcolGrannyBridge = new List<Collider>();
        public List<SortedAnimated> lxWaterDetailsNearDam = new List<SortedAnimated>();
        private Vector2 v2LootPosition = Vector2.Zero;
    }
}
