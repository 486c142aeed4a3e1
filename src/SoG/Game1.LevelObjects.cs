using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Level objects of Game1 whose per-object data does not ship: outdoor stones, level items,
    /// puzzles and the treasure map spots of the current level, each in its plain working form.
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Places a sorted static sprite standing on v2Pos (its pivot is the bottom centre of the
        /// texture), with an optional round collider at its base on the given layers.
        /// </summary>
        public StaticEnvironment __LoadObject_AddGroundedStatic(string sAsset, Vector2 v2Pos, bool bCreateCollider, int ibitLayers, SpriteEffects enSpriteEffect = SpriteEffects.None)
        {
            StaticEnvironment xEnv = new StaticEnvironment();
            xEnv.xTransform = new TransformComponent(v2Pos);
            xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(sAsset));
            Texture2D tx = xEnv.xRenderComponent.txTexture;
            xEnv.xRenderComponent.v2Offset = new Vector2(tx.Width / 2, tx.Height);
            xEnv.xRenderComponent.enSpriteEffect = enSpriteEffect;
            xEnv.xRenderComponent.xTransform = xEnv.xTransform;
            if (bCreateCollider)
            {
                xEnv.xCollisionComponent.xMovementCollider = new SphereCollider(tx.Width / 4f, Vector2.Zero, xEnv.xTransform, 20f, null);
                xEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
                xEnv.xCollisionComponent.ChangeColliderLayer(ibitLayers);
            }
            xEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            xRenderMaster.RegisterSortedRenderComponent(xEnv.xRenderComponent);
            return xEnv;
        }

        /// <summary>
        /// Asset of a named object: "Area_Name" (leading underscore dropped) is the sprite Name
        /// in Sprites/Environment/Area.
        /// </summary>
        private static string __LoadObject_AssetOf(string sObjectName)
        {
            string sName = sObjectName.TrimStart('_');
            int iSplit = sName.IndexOf('_');
            return "Sprites/Environment/" + sName.Substring(0, iSplit) + "/" + sName.Substring(iSplit + 1);
        }

        /// <summary>
        /// The outdoor stones, bushes and signs (blueprint values 135 to 499).
        /// </summary>
        public void _LoadObject_Outdoors_MiscStonesNStuff(Vector2 v2Pos, bool bCreateCollider, float fHeight, LevelBlueprint.StaticObject enObject)
        {
            __LoadObject_AddGroundedStatic(__LoadObject_AssetOf(enObject.ToString()), v2Pos, bCreateCollider, __iColliderLayerInObjectLoad);
        }

        /// <summary>
        /// Places one level item; iColliderIndex is the collider layer its collider is put on.
        /// </summary>
        public void _LevelLoading_LoadLevelItem(LevelItem.ItemType enType, Vector2 v2Pos, SpriteEffects enSpriteEffect, bool bCreateCollider, int iColliderIndex = 1, float fPrayerChance = 0f, bool bStaticOnly = false)
        {
            __LoadObject_AddGroundedStatic(__LoadObject_AssetOf(enType.ToString()), v2Pos, bCreateCollider, Utility.CreateIntMask(iColliderIndex), enSpriteEffect);
        }

        /// <summary>
        /// Creates the puzzle with its top left corner at v2Offset and registers it with the
        /// entity master, which updates it until the level is cleared.
        /// </summary>
        public IPuzzle _LevelLoading_LoadPuzzle(IPuzzle.PuzzleID enPuzzleID, bool bPuzzleOnly = false, Vector2 v2Offset = default(Vector2))
        {
            BoxPuzzle xPuzzle = new BoxPuzzle();
            xPuzzle.enID = enPuzzleID;
            xPuzzle.v2TopLeftCornerInWorld = v2Offset;
            xEntityMaster.dexPuzzles[enPuzzleID] = xPuzzle;
            return xPuzzle;
        }

        /// <summary>
        /// Rebuilds the local player's list of treasure maps buried in this level and not yet
        /// dug up, each marked at its buried position.
        /// </summary>
        public void _Level_LoadLocalMaps(Level xLevel)
        {
            foreach (RenderComponent xRC in xLevel.dxxTreasureMapRCs.Values)
                xRenderMaster.UnregisterRenderComponenent(xRC);
            xLevel.dxxTreasureMapRCs.Clear();

            Journal xJournal = xLocalPlayer.xJournalInfo;
            xJournal.lxTreasureMapsInZone.Clear();
            foreach (TreasureMapEntry xEntry in xJournal.lxTreasureMaps)
            {
                if (xEntry.enZone != xLevel.enZone || xJournal.lenFoundTreasures.Contains(xEntry.enMapID))
                    continue;

                xJournal.lxTreasureMapsInZone.Add(xEntry);
                StaticRenderComponent xRC = new StaticRenderComponent(HudRenderComponent.txMiniMap_IconTreasure, new TransformComponent(xEntry.v2BuriedPos));
                xRenderMaster.RegisterBelowSorted(xRC);
                xLevel.dxxTreasureMapRCs[xEntry] = xRC;
            }
        }
    }
}
