/*
 * Builds a new Item for one ItemTypes value, ready to appear in the world as a drop. A long
 * if/else chain sets each type's look, shadow and, in many branches, its display name. A shared
 * tail then reads the type's ItemDescription categories to set server and gravity flags, and
 * attaches a movement collider. Most branches load a static drop sprite and a shadow through the
 * current region's ContentManager. Coin and orb branches instead build animated components from
 * the game's main ContentManager and register them with the game's RenderMaster straight away.
 * Types without a branch of their own fall into the final else, which takes the picture and name
 * from ItemCodex.GetItemDescription.
 */
#region Using Statements

using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace SoG
{
    public partial class ItemCodex
    {
        /// <summary>
        /// Gets its result in three stages. It creates a blank Item, lets the first matching branch
        /// of the chain fill in the appearance, then applies category rules and a collider, which
        /// apply to every type. It dereferences Program.GetTheGame().xLevelMaster before any test,
        /// so the game and its level master must already exist. Each call builds a separate Item,
        /// so repeated calls give independent instances. The coin and orb branches also add
        /// components to the shared RenderMaster, so calling this changes global render state, not
        /// just the returned object.
        /// </summary>
        public static Item GetItemInstance(ItemTypes enType)
        {
            // Branches only overwrite the fields they name. Anything a branch leaves alone, such
            // as sFullName in many branches or the shadow in a few, keeps whatever the Item
            // constructor gave it.
            Item newItem = new Item(  );
            // Static drop sprites and their shadows load through the region content manager.
            // Because of this, those textures belong to whichever region the level master
            // currently has loaded.
            ContentManager content = Program.GetTheGame().xLevelMaster.contRegionContent;
            // Only the coin and orb animation sheets load from the game's main Content manager.
            // Their shadows still come from the region manager above.
            ContentManager generalContent = Program.GetTheGame().Content;

            #region switch details
            // Tests run top to bottom and the first match wins. Most tests are exact equality. The
            // map test further down is a range test (>=), and the final else catches every type
            // not matched earlier, so moving branches around can change which one a type hits.
            if( enType == ItemTypes.Apple )
            {
                // This is the pattern for a plain drop. The asset path is stored in sTextureAsset
                // and then loaded from that same field, so the stored path and the loaded sprite
                // always agree. The shadow is a separate asset, usually the same path with "02"
                // appended.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Apple";
                // ContentManager.Load caches by asset name. Branches that share a path, such as
                // the mucus shadow, get the one cached texture rather than a fresh copy. A missing
                // asset makes Load throw, and then no Item is returned.
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Apple02" );
                newItem.sFullName = "Apple";
            }
            else if( enType == ItemTypes.StickyMucus )
            {
                // StickyMucus02 is reused as the shadow by four branches: this one,
                // _Misc_MickySucus, _Misc_IcyGoo and _Misc_RedGoo. Because of the cache, all four
                // end up with one shared texture.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/StickyMucus";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/StickyMucus02" );
                newItem.sFullName = "Sticky Mucus";
            }
            else if( enType == ItemTypes._Misc_MickySucus )
            {
                // Uses the same sprite and shadow paths as StickyMucus. It differs only in the
                // enType it stores and the name it sets.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/StickyMucus";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/StickyMucus02" );
                newItem.sFullName = "Micky Sucus";
            }
            else if( enType == ItemTypes.Carrot )
            {
                // Carrot follows the plain pattern, with Carrot02 as its shadow.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Carrot";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Carrot02" );
                newItem.sFullName = "Carrot";
            }
            else if( enType == ItemTypes._Misc_Stick )
            {
                newItem.enType = enType;
                // Asset paths are passed to Load exactly as written. The mix of capitalised and
                // lowercase names across branches is kept as is.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/stick";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/stick02" );
                newItem.sFullName = "Small Stick";
            }
            else if( enType == ItemTypes._Misc_Honey )
            {
                // Honey and the branches that follow, up to the pumpkin branches, all repeat the
                // plain drop pattern with their own "02" shadows.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/honey";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/honey02" );
                newItem.sFullName = "Honey";
            }
            else if( enType == ItemTypes._Misc_Fur )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/fur";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/fur02" );
                // The display name set here does not match the enum member's wording. Names come
                // only from these literals, not from the enum.
                newItem.sFullName = "Rabbit Fur";
            }
            else if( enType == ItemTypes._Misc_Stinger )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/stinger";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/stinger02" );
                newItem.sFullName = "Bee Stinger";
            }
            else if( enType == ItemTypes._Misc_Button )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/button";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/button02" );
                newItem.sFullName = "Button";
            }
            else if( enType == ItemTypes._Misc_Ectoplasm )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/ectoplasm";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/ectoplasm02" );
                newItem.sFullName = "Ectoplasm";
            }
            else if( enType == ItemTypes._Misc_Fabric )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/fabric";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/fabric02" );
                newItem.sFullName = "Fabric";
            }
            else if( enType == ItemTypes._Misc_Hay )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/hay";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/hay02" );
                newItem.sFullName = "Hay";
            }
            else if( enType == ItemTypes._Misc_Lantern )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/lantern";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/lantern02" );
                newItem.sFullName = "Lantern";
            }
            else if( enType == ItemTypes._Misc_PetalBlue )
            {
                // Both petal colours share the single petal02 shadow, so only the sprite differs
                // between them.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/petal_blue";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/petal02" );
                newItem.sFullName = "Blue Petal";
            }
            else if( enType == ItemTypes._Misc_PetalPurple )
            {
                // Same shadow as the blue petal above. The only per-colour asset is the sprite
                // path.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/petal_purple";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/petal02" );
                newItem.sFullName = "Purple Petal";
            }
            else if( enType == ItemTypes._Misc_Pollen )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/pollen";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/pollen02" );
                newItem.sFullName = "Pollen";
            }
            else if( enType == ItemTypes._Misc_PumpkinMeat )
            {
                // Pumpkin meat loads its sprite and shadow from the top DropAppearance folder,
                // unlike the seeds branch below, which uses the Halloween subfolder.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/pumpkin_meat";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/pumpkin_meat02" );
                newItem.sFullName = "Pumpkin Meat";
            }
            else if( enType == ItemTypes._Misc_PumpkinSeeds )
            {
                newItem.enType = enType;
                // This is the only branch here that uses the Halloween subfolder. It loads no
                // shadow texture and sets no sFullName.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Halloween/pumpkinstem";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                // Instead of loading a shadow, this branch turns bUseCustomShadow off. The final
                // else does the same for one range of clothing types.
                newItem.xRenderComponent.bUseCustomShadow = false;
            }
            else if( enType == ItemTypes._Misc_Root )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/root";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/root02" );
                newItem.sFullName = "Root";
            }
            else if( enType == ItemTypes._Misc_Tusk )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/tusk";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/tusk02" );
                newItem.sFullName = "Tusk";
            }
            else if( enType == ItemTypes._Misc_ToughSkin )
            {
                // Tough Skin is the last of this run to set sFullName. Most branches from crystal
                // crumbs onward leave the name at its constructor value.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/toughskin";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/toughskin02" );
                newItem.sFullName = "Tough Skin";
            }
            else if( enType == ItemTypes._Misc_CrystalCrumbs )
            {
                // From here the plain branches usually set only enType, the asset path, the sprite
                // and the shadow.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/crystalcrumbs";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/crystalcrumbs02" );
            }
            else if( enType == ItemTypes._Misc_MetalPiece )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/metalpiece";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/metalpiece02" );
            }
            else if( enType == ItemTypes._Misc_Turkey )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/turkey";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/turkey02" );
            }
            else if( enType == ItemTypes._Misc_PeckoDoll )
            {
                // The doll's sprite and shadow both sit under the doll_pecko prefix.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/doll_pecko";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/doll_pecko02" );
            }
            else if( enType == ItemTypes._Misc_PeckoFeather )
            {
                // The sprite path is the generic "feather" asset rather than a pecko-specific one.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/feather";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/feather02" );
            }
            else if( enType == ItemTypes._Misc_BasicJarShard )
            {
                // Each jar shard type has its own sprite and shadow pair. Only the path prefix
                // differs between them.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/shard_basic";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/shard_basic02" );
            }
            else if( enType == ItemTypes._Misc_CyberJarShard )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/shard_flyingtemple";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/shard_flyingtemple02" );
            }
            else if( enType == ItemTypes._Misc_GuardianCrystal )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/crystal";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/crystal02" );
            }
            else if( enType == ItemTypes._Misc_PowerCore )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/powercore";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/powercore02" );
            }
            else if( enType == ItemTypes._Misc_GiftBox_Consumable )
            {
                // The branches from here to the candy cane load from the Winterland subfolder for
                // both sprite and shadow.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Winterland/giftbox";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Winterland/giftbox02" );
            }
            else if( enType == ItemTypes._Misc_Icicle )
            {
                newItem.enType = enType;
                // The file name in the path differs from the enum member's name. The path string
                // alone decides which asset loads.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Winterland/istapp";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Winterland/istapp02" );
            }
            else if( enType == ItemTypes._Misc_Orange )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Winterland/orange";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Winterland/orange02" );
            }
            else if( enType == ItemTypes._Misc_Pinecone )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Winterland/pinecone";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Winterland/pinecone02" );
            }
            else if( enType == ItemTypes._Misc_CandyCane )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Winterland/polkagris";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Winterland/polkagris02" );
            }
            else if( enType == ItemTypes._Misc_IcyGoo )
            {
                newItem.enType = enType;
                // Sprite comes from the Winterland folder, but the shadow is the shared
                // StickyMucus02 from the top folder. The two paths are independent.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Winterland/StickyMucus_blue";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/StickyMucus02" );
            }
            else if( enType == ItemTypes._Misc_RedGoo )
            {
                newItem.enType = enType;
                // Like IcyGoo, it pairs a tinted mucus sprite with the shared mucus shadow. Here
                // the sprite sits in the top folder.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/StickyMucus_red";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/StickyMucus02" );
            }
            else if( enType == ItemTypes._Misc_YetiDoll )
            {
                // The Yeti doll and Yeti fur branches both read sprite and shadow from the
                // Winterland folder.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Winterland/yetidoll";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Winterland/yetidoll02" );
            }
            else if( enType == ItemTypes._Misc_YetiFur )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Winterland/yetifur";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Winterland/yetifur02" );
            }
            else if( enType == ItemTypes._Furniture_LampCrystal_OBSOLETE )
            {
                // The three lamp branches load from Furniture/SmallStuff. Each pairs an asset with
                // its own "02" shadow.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Furniture/SmallStuff/SmallStuff_LampCrystal";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Furniture/SmallStuff/SmallStuff_LampCrystal02" );
            }
            else if( enType == ItemTypes._Furniture_LampGreenSlime_OBSOLETE )
            {
                newItem.enType = enType;
                // The asset path names a lava lamp even though the enum member names a green slime
                // lamp. The path alone decides the texture.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Furniture/SmallStuff/SmallStuff_LampLava";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Furniture/SmallStuff/SmallStuff_LampLava02" );
            }
            else if( enType == ItemTypes._Furniture_LampLantern_OBSOLETE )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Furniture/SmallStuff/SmallStuff_LampLantern";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Furniture/SmallStuff/SmallStuff_LampLantern02" );
            }
            else if( enType == ItemTypes._Misc_EmitterMatrix )
            {
                // Emitter matrix is the last branch before the accessory group and follows the
                // plain pattern.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/emittermatrix";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/emittermatrix02" );
            }
                #region Accessory
            else if( enType == ItemTypes._Accessory_Scarf )
            {
                // Accessory and armour branches use the same plain pattern, with no name set.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/scarf";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/scarf02" );
            }
            else if( enType == ItemTypes._Accessory_MissileControlUnit )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/accessory_controlunit";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/accessory_controlunit02" );
            }
            else if( enType == ItemTypes._Armor_Shawl )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/shawl";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/shawl02" );
            }
            else if( enType == ItemTypes._Armor_BrawlerPlate )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/armor_brawler";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/armor_brawler02" );
            }
            else if( enType == ItemTypes._Armor_GoblinJacket )
            {
                newItem.enType = enType;
                // The goblin jacket reads from the Winterland folder, like the goblin hat further
                // down.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Winterland/goblinjacket";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Winterland/goblinjacket02" );
            }
            else if( enType == ItemTypes._Misc_Sheet )
            {
                // Sheet is one of the few later branches that sets sFullName.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/sheet";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/sheet02" );
                newItem.sFullName = "Sheet";
            }
            else if( enType == ItemTypes.Card )
            {
                newItem.enType = enType;
                // Loads a sprite but assigns no shadow texture and leaves bUseCustomShadow
                // untouched. Its shadow therefore depends on the render component's defaults.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Card";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.sFullName = "Dugtrio Card";
            }
            #endregion
            #region Coin
            else if( enType == ItemTypes._Coin_SmallSilver )
            {
                // Marking the instance as a Coin sets this branch apart from static drops. The
                // animated component built next is what shows the coin.
                newItem.enInstanceType = Item.ItemInstanceType.Coin;
                // The component is given the item as its owner and is stored on the item before
                // being used through the local alias.
                newItem.xAnimatedRenderComponent = new AnimatedRenderComponent( newItem );
                AnimatedRenderComponent newAnimComp = newItem.xAnimatedRenderComponent;
                // Pointing the animation at the item's own transform makes the sprite follow the
                // item's position without copying it.
                newAnimComp.xTransform = newItem.xTransform;

                newItem.enType = enType;
                // The static render component gets RenderMaster.txNullTex instead of a drop
                // sprite, so the visible coin comes only from the animation registered below.
                newItem.xRenderComponent.txTexture = RenderMaster.txNullTex;
                // The dictionary key 0 matches the Animation's first argument, so
                // SwitchAnimation(0) below finds it. Dictionary.Add throws on a duplicate key,
                // which cannot happen on this freshly built component.
                newAnimComp.dixAnimations.Add( 0, new Animation(
                                                   0,
                                                   0,
                                                   generalContent.Load<Texture2D>( "Items/Coins/SmallSilver" ),
                                                   new Vector2( 4, 4 ),
                                                   4, 6, 7, 7, 0, 0,
                                                   10,
                                                   Animation.LoopSettings.Looping,
                                                   Animation.CancelOptions.UseAnimationDefault, true, true ) );
                // Starts the single looping animation right away. RestartIfPlaying makes it begin
                // from its start.
                newAnimComp.SwitchAnimation( 0, Animation.CancelOptions.RestartIfPlaying );
                // The shadow is a separate StaticRenderComponent built from the Apple02 drop
                // shadow. It shares the item's transform, so it moves with the coin.
                newItem.xShadowComponent = new StaticRenderComponent( content.Load<Texture2D>( "Items/DropAppearance/Apple02" ), newItem.xTransform );
                newItem.sFullName = "Small Silver Coin";
                // Alpha 0.7 and scale 0.6 are the small coins' shadow settings. The big coins
                // below use scale 0.9 instead.
                newItem.xShadowComponent.fAlpha = 0.7f;
                newItem.xShadowComponent.fScale = 0.6f;
                // The animation goes into the sorted pass and the shadow into the below-sorted
                // pass. The registrations happen here, so the returned coin is already in the
                // RenderMaster's lists.
                Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent( newAnimComp );
                Program.GetTheGame().xRenderMaster.RegisterBelowSorted( newItem.xShadowComponent );
            }
            else if( enType == ItemTypes._Coin_SmallGold )
            {
                // The small gold coin repeats the small silver setup step for step. Only the
                // sprite sheet path differs.
                newItem.enInstanceType = Item.ItemInstanceType.Coin;
                newItem.xAnimatedRenderComponent = new AnimatedRenderComponent( newItem );
                AnimatedRenderComponent newAnimComp = newItem.xAnimatedRenderComponent;
                newAnimComp.xTransform = newItem.xTransform;


                newItem.enType = enType;
                newItem.xRenderComponent.txTexture = RenderMaster.txNullTex;
                // Same animation arguments as the small silver coin, with the SmallGold sheet
                // swapped in.
                newAnimComp.dixAnimations.Add( 0, new Animation(
                                                   0,
                                                   0,
                                                   generalContent.Load<Texture2D>( "Items/Coins/SmallGold" ),
                                                   new Vector2( 4, 4 ),
                                                   4, 6, 7, 7, 0, 0,
                                                   10,
                                                   Animation.LoopSettings.Looping,
                                                   Animation.CancelOptions.UseAnimationDefault, true, true ) );
                newAnimComp.SwitchAnimation( 0, Animation.CancelOptions.RestartIfPlaying );
                newItem.xShadowComponent = new StaticRenderComponent( content.Load<Texture2D>( "Items/DropAppearance/Apple02" ), newItem.xTransform );
                newItem.sFullName = "Small Silver Coin";
                newItem.xShadowComponent.fAlpha = 0.7f;
                newItem.xShadowComponent.fScale = 0.6f;
                Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent( newAnimComp );
                Program.GetTheGame().xRenderMaster.RegisterBelowSorted( newItem.xShadowComponent );
            }
            else if( enType == ItemTypes._Coin_BigSilver )
            {
                // The big coins differ from the small ones in three places: the Vector2 argument,
                // the pair of sizing arguments and the shadow scale.
                newItem.enInstanceType = Item.ItemInstanceType.Coin;
                newItem.xAnimatedRenderComponent = new AnimatedRenderComponent( newItem );
                AnimatedRenderComponent newAnimComp = newItem.xAnimatedRenderComponent;
                newAnimComp.xTransform = newItem.xTransform;

                newItem.enType = enType;
                newItem.xRenderComponent.txTexture = RenderMaster.txNullTex;
                // Compared with the small coins, this uses (5,5) instead of (4,4) and 10,10
                // instead of 7,7. The other arguments are the same.
                newAnimComp.dixAnimations.Add( 0, new Animation(
                                                   0,
                                                   0,
                                                   generalContent.Load<Texture2D>( "Items/Coins/BigSilver" ),
                                                   new Vector2( 5, 5 ),
                                                   4, 6, 10, 10, 0, 0,
                                                   10,
                                                   Animation.LoopSettings.Looping,
                                                   Animation.CancelOptions.UseAnimationDefault, true, true ) );
                newAnimComp.SwitchAnimation( 0, Animation.CancelOptions.RestartIfPlaying );
                newItem.xShadowComponent = new StaticRenderComponent( content.Load<Texture2D>( "Items/DropAppearance/Apple02" ), newItem.xTransform );
                newItem.sFullName = "Small Silver Coin";
                newItem.xShadowComponent.fAlpha = 0.7f;
                // With scale 0.9 against 0.6, the big coin's shadow draws larger than the small
                // coin's from the same Apple02 texture.
                newItem.xShadowComponent.fScale = 0.9f;
                Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent( newAnimComp );
                Program.GetTheGame().xRenderMaster.RegisterBelowSorted( newItem.xShadowComponent );
            }
            else if( enType == ItemTypes._Coin_BigGold )
            {
                // The big gold coin mirrors the big silver coin except for its sheet path.
                newItem.enInstanceType = Item.ItemInstanceType.Coin;
                newItem.xAnimatedRenderComponent = new AnimatedRenderComponent( newItem );
                AnimatedRenderComponent newAnimComp = newItem.xAnimatedRenderComponent;
                newAnimComp.xTransform = newItem.xTransform;

                newItem.enType = enType;
                newItem.xRenderComponent.txTexture = RenderMaster.txNullTex;
                newAnimComp.dixAnimations.Add( 0, new Animation(
                                                   0,
                                                   0,
                                                   generalContent.Load<Texture2D>( "Items/Coins/BigGold" ),
                                                   new Vector2( 5, 5 ),
                                                   4, 6, 10, 10, 0, 0,
                                                   10,
                                                   Animation.LoopSettings.Looping,
                                                   Animation.CancelOptions.UseAnimationDefault, true, true ) );
                newAnimComp.SwitchAnimation( 0, Animation.CancelOptions.RestartIfPlaying );
                newItem.xShadowComponent = new StaticRenderComponent( content.Load<Texture2D>( "Items/DropAppearance/Apple02" ), newItem.xTransform );
                newItem.sFullName = "Small Silver Coin";
                newItem.xShadowComponent.fAlpha = 0.7f;
                newItem.xShadowComponent.fScale = 0.9f;
                Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent( newAnimComp );
                Program.GetTheGame().xRenderMaster.RegisterBelowSorted( newItem.xShadowComponent );
            }
            #endregion
            #region Orb
            else if( enType == ItemTypes._Orb_Health_Medium )
            {
                // Marks the instance as an Orb and builds an animated component on the item's
                // transform, as the coin branches do.
                newItem.enInstanceType = Item.ItemInstanceType.Orb;
                newItem.xAnimatedRenderComponent = new AnimatedRenderComponent( newItem );
                AnimatedRenderComponent newAnimComp = newItem.xAnimatedRenderComponent;
                newAnimComp.xTransform = newItem.xTransform;

                newItem.enType = enType;
                newItem.xRenderComponent.txTexture = RenderMaster.txNullTex;
                // The Spawn animation uses Clamp, so it does not loop. Its single instruction
                // fires at the end and plays the animation keyed by AnimationType.Idle. The spawn
                // therefore hands over to Idle by itself, and Idle must be in the same dictionary
                // for that to resolve.
                newAnimComp.dixAnimations.Add( (ushort)Animation.AnimationType.Spawn, new Animation(
                                                   (ushort)Animation.AnimationType.Spawn,
                                                   0,
                                                   generalContent.Load<Texture2D>( "Items/Orbs/Health/Spawn" ),
                                                   new Vector2( 7, 19 ),
                                                   4, 3, 14, 20,
                                                   0, 0,
                                                   10,
                                                   Animation.LoopSettings.Clamp,
                                                   Animation.CancelOptions.UseAnimationDefault, true, true,
                                                   new AnimationInstruction[]
                                                        {
                                                            new AnimationInstruction( 
                                                                new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd ),
                                                                new AnimInsEvent( AnimInsEvent.EventType.PlayAnimation, new float[] {(float)Animation.AnimationType.Idle}) )
                                                        } ) );

                // Idle is keyed by the same cast AnimationType value that the Spawn instruction
                // passes as a float, and it loops.
                newAnimComp.dixAnimations.Add( (ushort)Animation.AnimationType.Idle, new Animation(
                                                   (ushort)Animation.AnimationType.Idle,
                                                   0,
                                                   generalContent.Load<Texture2D>( "Items/Orbs/Health/Idle" ),
                                                   new Vector2( 7, 19 ),
                                                   4, 20, 14, 20,
                                                   0, 0,
                                                   20,
                                                   Animation.LoopSettings.Looping,
                                                   Animation.CancelOptions.UseAnimationDefault, true, true ) );
                // The orb starts on Spawn, not Idle, so it shows its spawn sequence once before
                // settling into the Idle loop.
                newAnimComp.SwitchAnimation( (ushort)Animation.AnimationType.Spawn, Animation.CancelOptions.RestartIfPlaying );
                newItem.sFullName = "Small Silver Coin";
                // Only the animated component is registered. Unlike the coins, the orb branch
                // builds no xShadowComponent and registers nothing below the sorted pass.
                Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent( newAnimComp );
            }
            else if( enType == ItemTypes._Consumable_Berries )
            {
                // Berries sit inside the orb group but use the plain static drop pattern.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/berries";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/berries02" );
                newItem.sFullName = "Tasty Berries";
            }
            #endregion
                #region Hats
            else if( enType == ItemTypes._Hat_SlimeHat )
            {
                // Hat branches follow the plain pattern without setting a name.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Slimehat";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Slimehat02" );
            }
            else if( enType == ItemTypes._Hat_AppleHat )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Applehat";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Applehat02" );
            }
            else if( enType == ItemTypes._Hat_PumpkinMask )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Pumpkinhat";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Pumpkinhat02" );
            }
            else if( enType == ItemTypes._Hat_GoblinHat )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Winterland/goblinhat";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Winterland/goblinhat02" );
            }
            else if( enType == ItemTypes._Hat_SlimeHat_Blue )
            {
                newItem.enType = enType;
                // The blue slime hat loads its sprite from Winterland but reuses the plain slime
                // hat's Slimehat02 shadow.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Winterland/Slimehat_blue";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Slimehat02" );
            }
            else if( enType == ItemTypes._Hat_Phaseface )
            {
                newItem.enType = enType;
                // The Phaseface and brawler helmet hats use the hat_ prefix for sprite and shadow.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/hat_phaseface";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/hat_phaseface02" );
            }
            else if( enType == ItemTypes._Hat_BrawlerHelmet )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/hat_brawlerhelmet";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/hat_brawlerhelmet02" );
            }
            #endregion
            #region OneHanded
            else if( enType == ItemTypes._OneHanded_CarrotSword )
            {
                newItem.enType = enType;
                // _Special_CarrotSwordPickup further down loads these same two paths, so both
                // types share one cached sprite and shadow.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/CarrotSword";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/CarrotSword02" );
                newItem.sFullName = "Carrot Sword";
            }
            else if( enType == ItemTypes._OneHanded_IronSword )
            {
                newItem.enType = enType;
                // The sprite path is shortsword, not a name built from the enum member.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/shortsword";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/shortsword02" );
                newItem.sFullName = "Iron Sword";
            }
            else if( enType == ItemTypes._OneHanded_Morningstar )
            {
                newItem.enType = enType;
                // Morning star and claymore follow the plain pattern and set their own names.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/morningstar";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/morningstar02" );
                newItem.sFullName = "Morning Star";
            }
            else if( enType == ItemTypes._TwoHanded_Claymore )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/Claymore";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/Claymore02" );
                newItem.sFullName = "Claymore";
            }
            #endregion
            #region Bow
            else if( enType == ItemTypes._Bow_WoodenBow )
            {
                newItem.enType = enType;
                // The bow group holds only this type.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/WoodenBow";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/WoodenBow02" );
                newItem.sFullName = "Wooden Bow";
            }
            #endregion
            #region Accessory
            else if( enType == ItemTypes._Accessory_RabbitsFoot )
            {
                newItem.enType = enType;
                // hartass02 doubles as a generic shadow. It also serves the sandals, mountain
                // boots, digging token, teleport branches and most of the final else.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/hartass";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/hartass02" );
                newItem.sFullName = "Hartass";
            }
            else if( enType == ItemTypes._Accessory_PlasmaBracelet )
            {
                newItem.enType = enType;
                // The plasma bracelet reads its assets under the accessory_ prefix.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/accessory_plasma";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/accessory_plasma02" );
            }
            else if( enType == ItemTypes._Shoes_Sandals )
            {
                newItem.enType = enType;
                // The sprite is the display image from the item's description, not a
                // DropAppearance asset, and sTextureAsset is left unset. Only the shadow is loaded
                // here.
                newItem.xRenderComponent.txTexture = ItemCodex.GetItemDescription( enType ).txDisplayImage;
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/hartass02" );
            }
            else if( enType == ItemTypes._Shoes_MountainBoots )
            {
                newItem.enType = enType;
                // Same as the sandals branch: the picture comes from the description, with the
                // hartass02 shadow.
                newItem.xRenderComponent.txTexture = ItemCodex.GetItemDescription( enType ).txDisplayImage;
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/hartass02" );
            }
            else if( enType == ItemTypes._Shoes_BirdFeet )
            {
                newItem.enType = enType;
                // Unlike the two shoe branches above, bird feet and phaseman boots have dedicated
                // DropAppearance sprites.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/birdfeet";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/birdfeet02" );
            }
            else if( enType == ItemTypes._Shoes_PhasemanBoots )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/phasemanboots";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/phasemanboots02" );
            }

            #endregion
                #region KeyItem
            #region map
            else if( enType >= ItemTypes.Map_RedCrownsMineSummit )
            {
                // This is a range test, so every type whose enum value is at or above
                // Map_RedCrownsMineSummit lands here with the map sprite and this name. Branches
                // below it are reached only for types whose value is below that threshold.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/map";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/map02" );
                newItem.sFullName = "Red Treasure Orb";
            }
            #endregion
            else if( enType == ItemTypes._SpecialPickup_DiggingToken )
            {
                newItem.enType = enType;
                // The digging token pairs its own sprite with the shared hartass02 shadow.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/token";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/hartass02" );
                newItem.sFullName = "Digging Token";
            }
            else if( enType == ItemTypes._Special_CarrotSwordPickup )
            {
                newItem.enType = enType;
                // Reuses the carrot sword's drop sprite and shadow paths exactly.
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/CarrotSword";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/CarrotSword02" );
                newItem.sFullName = "Digging Token";
            }
            else if( enType == ItemTypes._Special_TeleportDevice )
            {
                // The teleport device and the teleport plate load the same sprite and shadow, so
                // in the world they look alike.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/teleportdevice";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/hartass02" );
                newItem.sFullName = "Digging Token";
            }
            else if( enType == ItemTypes._Special_TeleportPlate )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/teleportdevice";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/hartass02" );
                newItem.sFullName = "Digging Token";
            }
            else if( enType == ItemTypes._Special_SlimeRing )
            {
                // The sprite path has a "v2" suffix, while the shadow path does not.
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/ring_bellav2";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/ring_bella02" );
                // Set directly here, whatever the item's categories say. The category check
                // further down can also set this flag but never clears it.
                newItem.bGiveToServer = true;
                newItem.sFullName = "Bella's Ring";
            }
            else if( enType == ItemTypes._Special_OneArrow )
            {
                newItem.enType = enType;
                newItem.xRenderComponent.sTextureAsset = "Items/DropAppearance/arrow";
                newItem.xRenderComponent.txTexture = content.Load<Texture2D>( newItem.xRenderComponent.sTextureAsset );
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/arrow02" );
                // The value 10 set here can be overwritten with 80 by the ForceGravityToServer
                // check below, if the description carries that category.
                newItem.iDenyGravity = 10;
                newItem.sFullName = "An Arrow";
            }
            else if( enType == ItemTypes._KeyItem_RoguelikeEssence )
            {
                newItem.enType = enType;
                // The sprite and name both come from the description. The shadow borrows the
                // GuardHat02 asset.
                newItem.xRenderComponent.txTexture = ItemCodex.GetItemDescription( enType ).txDisplayImage;
                newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/GuardHat02" );
                newItem.sFullName = ItemCodex.GetItemDescription( enType ).sFullName;
            }
                #endregion
            else
            {
                // This is the fallback for every type no earlier test matched. It relies entirely
                // on GetItemDescription for the picture and name, so that description must exist
                // for the type.
                newItem.enType = enType;
                newItem.xRenderComponent.txTexture = ItemCodex.GetItemDescription( enType ).txDisplayImage;
                // Both ranges depend on enum ordering. Any value declared between each pair of
                // bounds is treated as clothing here, so inserting enum members inside a range
                // changes which types lose their custom shadow.
                if( ( newItem.enType >= ItemTypes.Jacket_PC_Green && newItem.enType <= ItemTypes.Shorts_Camo ) ||
                    ( newItem.enType >= ItemTypes.Shirt_PC_Green && newItem.enType <= ItemTypes.ShortSleeve_White ) )
                {
                    // These clothing types get no custom shadow texture at all. Instead the
                    // bUseCustomShadow flag is turned off, as in the pumpkin seeds branch.
                    newItem.xRenderComponent.bUseCustomShadow = false;
                }
                else if( newItem.enType >= ItemTypes.RetroJacket_Orange && newItem.enType <= ItemTypes.RetroSnapback_Blue )
                {
                    // The retro range keeps custom shadows on but gives them the null texture.
                    // That is a different path from switching the flag off.
                    newItem.xRenderComponent.txShadowTexture = RenderMaster.txNullTex;
                }
                else
                {
                    // Fallback types outside both ranges get the shared hartass02 shadow.
                    newItem.xRenderComponent.txShadowTexture = content.Load<Texture2D>( "Items/DropAppearance/hartass02" );
                }
                newItem.sFullName = ItemCodex.GetItemDescription( enType ).sFullName;
            }

            #endregion

            // The category pass runs for every type, coins and orbs included. It fetches the
            // description again rather than reusing the lookups inside the branches.
            ItemDescription descr = ItemCodex.GetItemDescription( enType );
            // Either category alone is enough to mark the item for the server.
            if( descr.lenCategory.Contains( ItemCategories.GrantToServer ) ||
                descr.lenCategory.Contains( ItemCategories.GiveOneToAllPlayers ) )
            {
                // This only ever sets the flag to true. An item already flagged by its branch,
                // such as the slime ring, stays flagged.
                newItem.bGiveToServer = true;
            }

            // Forced gravity is applied after the chain, so it overrides any branch value. For
            // example, the arrow's iDenyGravity of 10 becomes 80 if its description carries this
            // category.
            if( descr.lenCategory.Contains( ItemCategories.ForceGravityToServer ) )
            {
                newItem.iDenyGravity = 80;
                // The main character is read from the session when the item is created. The item
                // keeps that reference even if the session's main character changes later.
                newItem.xForcedGravityToPlayer = Program.game.xGameSessionData.xMainCharacter;
            }

            // Every item gets the same movement collider: a sphere of radius 10 at zero offset,
            // tied to the item's transform and owned by the item. This replaces whatever collider
            // the constructor set. The next line turns on collision with flat geometry through a
            // cast to SphereCollider.
            newItem.xCollisionComponent.xMovementCollider = new SphereCollider( 10, Vector2.Zero, newItem.xTransform, 1f, newItem );
            ( (SphereCollider)newItem.xCollisionComponent.xMovementCollider ).bCollideWithFlat = true;

            // Coins and orbs are already registered for drawing when they are returned. Static
            // drops carry only their loaded textures, and showing them is left to the caller.
            return newItem;
        }
    }
}
