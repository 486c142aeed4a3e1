/*
 * Turns one blueprint static-object id into level content at a given position. Depending on the
 * id, that content is sprites registered with the render master, a collider registered with the
 * collision master, or animated effects added through the effect master. The id's numeric value
 * picks the route: a chain of ascending upper-bound checks hands most ranges to category helpers
 * in this partial class, and specific ids from 20000 upward are built inline in a final switch.
 * Inline sprites follow one sequence: new StaticEnvironment, TransformComponent,
 * StaticRenderComponent with a texture from the level master's region content manager, shared
 * transform, height adjustment, then one registration call. Some ranges throw for unknown ids,
 * while others add nothing and return.
 */
using System;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG.Lighting;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// fills the level with objects based on a blueprint-object
        /// </summary>
        public void _LevelLoading_LoadObject(LevelBlueprint.StaticObject enObject, Vector2 v2Position, bool bCreateCollider, float fHeight)
        {
            #region General Decorations
            // The ranges are tested from low to high, and each test checks only an upper bound, so
            // every branch relies on the earlier ones having already returned. For example, an id
            // of 120 fails the test below 100 and is then caught by the test below 135. Inserting
            // a new range out of order, or removing one of the returns, would send ids to the
            // wrong loader.
            if ((int)enObject < 100)
            {
                // Ids below 100 form the basic forest set, handled inline. Each case forwards the
                // position and the collider flag to a _TestLevel_ helper, and the string argument
                // selects the sprite variant. fHeight is not passed to any of these helpers.
                switch (enObject)
                {
                    // The five numbered tree ids share one helper and differ only in the texture
                    // name. Adding another tree variant needs a new enum value below 100 plus one
                    // more case with its name string here, or the default case below will throw
                    // for it.
                    case LevelBlueprint.StaticObject._Forest_Tree01:
                        _TestLevel_AddTree(v2Position, "Tree01", bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_Tree02:
                        _TestLevel_AddTree(v2Position, "Tree02", bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_Tree03:
                        _TestLevel_AddTree(v2Position, "Tree03", bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_Tree04:
                        _TestLevel_AddTree(v2Position, "Tree04", bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_Tree05:
                        _TestLevel_AddTree(v2Position, "Tree05", bCreateCollider);
                        break;

                    // Birch trees use a separate helper from the plain trees, and the four cases
                    // differ only in the variant name passed as the string.
                    case LevelBlueprint.StaticObject._Forest_TreeBirch01:
                        _TestLevel_AddTreeBirch(v2Position, "Tree_birch_green", bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_TreeBirch02:
                        _TestLevel_AddTreeBirch(v2Position, "Tree_birch_bluegreen", bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_TreeBirch03:
                        _TestLevel_AddTreeBirch(v2Position, "Tree_birch_yellowgreen", bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_TreeBirch04:
                        _TestLevel_AddTreeBirch(v2Position, "Tree_birch_red", bCreateCollider);
                        break;

                    // Stones follow the same pattern as the trees: one helper, with the rock
                    // texture name as the only difference between the cases.
                    case LevelBlueprint.StaticObject._Forest_Stone01:
                        _TestLevel_AddRock(v2Position, "Rock01", bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_Stone02:
                        _TestLevel_AddRock(v2Position, "Rock02", bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_Stone03:
                        _TestLevel_AddRock(v2Position, "Rock03", bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_Stone04:
                        _TestLevel_AddRock(v2Position, "Rock04", bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_Stone05:
                        _TestLevel_AddRock(v2Position, "Rock05", bCreateCollider);
                        break;

                    // The sign and stump helpers take no variant string, since each maps to a
                    // single look, but they still receive the collider flag.
                    case LevelBlueprint.StaticObject._Forest_Sign:
                        _TestLevel_AddSign(v2Position, bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_TreeStump01:
                        _TestLevel_AddStump(v2Position, bCreateCollider);
                        break;
                    case LevelBlueprint.StaticObject._Forest_TreeStumpBirch01:
                        _TestLevel_AddStumpBirch(v2Position, bCreateCollider);
                        break;
                    // The two whacked bush helpers take only the position, so bCreateCollider has
                    // no effect for these ids.
                    case LevelBlueprint.StaticObject._Forest_BushWhacked:
                        _TestLevel_AddWhackedBush(v2Position);
                        break;
                    case LevelBlueprint.StaticObject._Forest_BushWhackedOrange:
                        _TestLevel_AddWhackedBushOrange(v2Position);
                        break;

                    // Any id below 100 without a case above throws here, which stops level loading
                    // instead of skipping the object. The message includes the value through
                    // ToString, which gives the member name for a defined value and the number
                    // otherwise.
                    default:
                        throw new Exception("LOL TRIED TO CREATE SHIT STUFF IN LEVEL?! Here is Fred: " + enObject.ToString());
                }
                // Without this return the method would continue into the range checks below. Every
                // id below 100 also passes the test below 135, so the same object would then be
                // handed to the Halloween loader as well.
                return;
            }
            #endregion
            #region Halloween Decorations
            // Ids 100 through 134 go to the Halloween prop loader. Unlike the forest helpers, this
            // loader receives fHeight, unchanged, along with the collider flag and the id itself.
            if ((int)enObject < 135)
            {
                // The category loaders from here on share one argument order: position, collider
                // flag, height, id. Each decides on its own which ids inside its band it accepts.
                _LoadObject_HalloweenProps(v2Position, bCreateCollider, fHeight, enObject);
                return;
            }
            #endregion
            #region Indoors And Extra Decorations
            // Ids 135 through 499 are passed on to _LoadObject_Outdoors_MiscStonesNStuff. Go by
            // these numeric bounds, not the region label, when deciding where a new id belongs.
            if ((int)enObject < 500)
            {
                _LoadObject_Outdoors_MiscStonesNStuff(v2Position, bCreateCollider, fHeight, enObject);
                return;
            }
            #endregion
            #region Village Stuff
            // Ids 500 through 699 go to the village obstacle loader.
            if ((int)enObject < 700)
            {
                _LoadObject_Village_MiscObstacles(v2Position, bCreateCollider, fHeight, enObject);
                return;
            }
            #endregion
            #region City Stuff
            // Ids 700 through 999 go to _LoadObject_EvergrindIndoorsStuff.
            if ((int)enObject < 1000)
            {
                _LoadObject_EvergrindIndoorsStuff(v2Position, bCreateCollider, fHeight, enObject);
                return;
            }
            #endregion
            // The whole band from 1000 through 1999 has no loader, so any id in it throws
            // immediately. For example, an id of 1500 never reaches the pillar-room branch below.
            if ((int)enObject < 2000)
            {
                throw new Exception("LOL TRIED TO CREATE SHIT STUFF IN LEVEL?! Here is Fred: " + enObject.ToString());
            }
            #region Pillar Room
            // Ids 2000 through 3999 use a helper with a different signature. The position comes
            // first, and the height passed is fHeight plus the __iHeightModInObjectLoad field, so
            // fHeight 10 with a field value of 5 hands the helper 15. The collider flag is not
            // forwarded.
            if ((int)enObject < 4000)
            {
                _obsolete_levelbuild_function(v2Position, enObject, fHeight + __iHeightModInObjectLoad);
                return;
            }
            #endregion
            #region Fences amd stuff
            // Ids 4000 through 16999 are valid only for the two wooden fence pieces below. Every
            // other id in this wide band throws from the default case.
            if ((int)enObject < 17000)
            {
                // Both fence helpers receive fHeight, unlike the basic forest helpers above.
                switch (enObject)
                {
                    case LevelBlueprint.StaticObject._Walls_WoodFenceHorizontalMid:
                        _TestLevel_AddFenceMidpart(v2Position, bCreateCollider, fHeight);
                        break;
                    case LevelBlueprint.StaticObject._Walls_WoodFenceHorizontalLEnd:
                        _TestLevel_AddFenceHLeftEnd(v2Position, bCreateCollider, fHeight);
                        break;
                    default:
                        throw new Exception("LOL TRIED TO CREATE SHIT STUFF IN LEVEL?! Here is Fred: " + enObject.ToString());
                }
                // As in the forest set, this return matters. A fence id is also below 17100, so
                // without it the id would fall into the village test and be passed to
                // _TestLevel_AddVillageBuilding.
                return;
            }
            #endregion
            #region Villages
            // Ids 17000 through 17999 form the village band, but only 17000 through 17099 build
            // anything.
            if ((int)enObject < 18000)
            {
                if ((int)enObject < 17100)
                {
                    // Each village building id is forwarded with the position and the collider
                    // flag but no height, so the helper has to choose the building from the id
                    // alone.
                    _TestLevel_AddVillageBuilding(v2Position, bCreateCollider, enObject);
                }
                // Ids 17100 through 17999 reach this return without the inner call. They add
                // nothing and raise no error, unlike the throwing bands above.
                return;
            }
            #endregion
            #region Indoors Stuff
            // Ids 18000 through 18999 are split into sub-bands of 200, again tested in ascending
            // order: beds, desks or drawers, seating, table decorations, and then everything from
            // 18800 up, which goes to the misc loader. For example, 18250 fails the test below
            // 18200 and goes to _LoadObject_Indoors_DeskOrDrawer.
            if ((int)enObject < 19000)
            {
                if ((int)enObject < 18200)
                {
                    // The bed loader receives 0 as its height argument, not fHeight, so the
                    // blueprint height of a bed id does not reach it.
                    _LoadObject_Indoors_AddBed(v2Position, bCreateCollider, 0, enObject);
                    return;
                }
                if ((int)enObject < 18400)
                {
                    _LoadObject_Indoors_DeskOrDrawer(v2Position, bCreateCollider, fHeight, enObject);
                    return;
                }
                // 18400 through 18599 go to the seating loader, and 18600 through 18799 go to
                // _LoadObject_Indoors_Bordsdeko in the next test.
                if ((int)enObject < 18600)
                {
                    _LoadObject_Indoors_AddSitStuff(v2Position, bCreateCollider, fHeight, enObject);
                    return;
                }
                if ((int)enObject < 18800)
                {
                    _LoadObject_Indoors_Bordsdeko(v2Position, bCreateCollider, fHeight, enObject);
                    return;
                }
                // The last sub-band, 18800 through 18999, needs no test of its own because the
                // enclosing check already caps it below 19000.
                _LoadObject_Indoors_MiscObstacles(v2Position, bCreateCollider, fHeight, enObject);
                return;
            }
            #endregion
            #region Effects
            // Ids 19000 through 19999 are created by _LoadObject_Effect, using the same argument
            // list as the other category loaders.
            if ((int)enObject < 20000)
            {
                _LoadObject_Effect(v2Position, bCreateCollider, fHeight, enObject);
                return;
            }
            #endregion
            // Ids of one million and above are accepted and ignored, returning before the unique
            // switch.
            if ((int)enObject >= 1000000)
            {
                return;
            }

            // What remains are ids 20000 through 999999, matched one by one below. The switch has
            // no default case, so an id in that band without a case ends the method having done
            // nothing. This differs from the exceptions thrown for unknown ids in the lower bands.
            switch (enObject)
            {
                #region Unique Shit Zone002
                // The Zone002 pieces are single large images placed at the blueprint position with
                // scale 1. This wall is registered through RegisterAboveSorted, whereas the left
                // wall below uses the ordinary sorted list.
                case LevelBlueprint.StaticObject._UniqueShit_Zone002_BottomRockWall:
                    {
                        // Each case declares xStatic inside its own braces because all case
                        // sections share one switch scope. Without the braces, repeating the
                        // declaration in every case would not compile.
                        StaticEnvironment xStatic;
                        xStatic = new StaticEnvironment();
                        // The transform is created first because the render component is later
                        // pointed at this same TransformComponent instance, so the sprite's
                        // placement comes from the entity's transform.
                        xStatic.xTransform = new TransformComponent(v2Position);
                        // ContentManager.Load returns the cached asset when the same manager has
                        // already loaded that name. Several placements of one id therefore share
                        // one texture owned by the region content manager.
                        xStatic.xRenderComponent = new StaticRenderComponent(this.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone002/cavebg01walls"));
                        xStatic.xRenderComponent.fScale = 1.0f;
                        // The offset (0, 105) is stored on the render component and is not added
                        // to the transform, so the transform still holds the blueprint position
                        // unchanged.
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 105);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        // Registration comes after every property is set, so the render master
                        // receives an already configured component.
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);
                        break;
                    }
                // Built the same way as the bottom wall, with its own offset of (0, 187), and
                // registered in the ordinary sorted list.
                case LevelBlueprint.StaticObject._UniqueShit_Zone002_LeftRockWall:
                    {
                        StaticEnvironment xStatic;
                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(this.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone002/cavebg01leftwall"));
                        xStatic.xRenderComponent.fScale = 1.0f;
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 187);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);
                        break;
                    }
                // The puzzle underlay is registered with RegisterBackground; no other case in this
                // method uses that call.
                case LevelBlueprint.StaticObject._UniqueShit_Zone002_PuzzleUnderlay:
                    {
                        StaticEnvironment xStatic;
                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(this.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone002/Pussel"));
                        xStatic.xRenderComponent.fScale = 1.0f;
                        xStatic.xRenderComponent.v2Offset = new Vector2(8, 8);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterBackground(xStatic.xRenderComponent);
                        break;
                    }
                #endregion

                #region GeometryTest
                // The geometry test sprite sets fVirtualHeight to a fixed 150 instead of using
                // fHeight or the height field.
                case LevelBlueprint.StaticObject._UniqueShit_GeometryTestZone_Kukbro:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/GeometryTest/hurr"));
                        xStatic.xRenderComponent.fScale = 1;
                        xStatic.xRenderComponent.v2Offset = new Vector2(92, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight = 150;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);
                        break;
                    }
                #endregion

                #region Village 1 HousesExtra
                // The first village interior pieces all set fVirtualHeight explicitly to 0 and
                // register in the sorted list. They differ only in texture path and offset, for
                // example (12, 40) here against (0, 31) for the second house.
                case LevelBlueprint.StaticObject._UniqueShit_FirstVillage_House01_Innerwall01:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/StartVillage/Hus01/innerwall01"));
                        xStatic.xRenderComponent.fScale = 1;
                        xStatic.xRenderComponent.v2Offset = new Vector2(12, 40);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight = 0;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);
                        break;
                    }
                // Same setup as the first house wall, with offset (0, 31).
                case LevelBlueprint.StaticObject._UniqueShit_FirstVillage_House02_Innerwall01:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/StartVillage/Hus02/innerwall01"));
                        xStatic.xRenderComponent.fScale = 1;
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 31);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight = 0;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);
                        break;
                    }
                // The House03 piece uses offset (0, 21) and the same zero height.
                case LevelBlueprint.StaticObject._UniqueShit_FirstVillage_House03_Skituppe:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/StartVillage/Hus03/skituppe"));
                        xStatic.xRenderComponent.fScale = 1;
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 21);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight = 0;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);
                        break;
                    }
                // The storage cave bottom walls use a vertical offset of 174 with zero height.
                case LevelBlueprint.StaticObject._UniqueShit_FirstVillage_Storage_Skitnere:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/StartVillage/Storagecave/bottom_walls"));
                        xStatic.xRenderComponent.fScale = 1;
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 174);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight = 0;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);
                        break;
                    }
                #endregion

                #region Pillar Mountain Everything

                // The waterfall rocks use a zero offset and zero height, and go into the sorted
                // list at the blueprint position.
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_WaterfallRocks:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Top/Waterfall Rocks"));
                        xStatic.xRenderComponent.fScale = 1;
                        xStatic.xRenderComponent.v2Offset = Vector2.Zero;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight = 0;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);
                        break;
                    }

                // This case ignores v2Position. It builds four sprites at fixed world coordinates:
                // one trunk sheet below the sorted objects and three crown sheets above them.
                // xStatic is reassigned for each piece only after the previous component has been
                // handed to the render master.
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_Trees01:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        // The trunk sheet sits at (254, 0), and the crowns at (0, 0), (0, 265) and
                        // (1745, 183). Changing the blueprint position therefore moves none of
                        // them.
                        xStatic.xTransform = new TransformComponent(new Vector2(254 , 0));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Bottom/Tri/bas1"));
                        // None of the four pieces sets fScale or fVirtualHeight, so those keep the
                        // values the StaticRenderComponent already has.
                        xStatic.xRenderComponent.v2Offset = Vector2.Zero;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        // The trunks go to RegisterBelowSorted and the crowns to
                        // RegisterAboveSorted, so one blueprint entry feeds two different render
                        // groups.
                        xRenderMaster.RegisterBelowSorted(xStatic.xRenderComponent);


                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(new Vector2(0,0));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Bottom/Tri/krona2"));
                        xStatic.xRenderComponent.v2Offset = Vector2.Zero;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(new Vector2(0, 265));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Bottom/Tri/krona3"));
                        xStatic.xRenderComponent.v2Offset = Vector2.Zero;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(new Vector2(1745,183));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Bottom/Tri/krona4"));
                        xStatic.xRenderComponent.v2Offset = Vector2.Zero;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        break;
                    }
                // A single tree sheet at the blueprint position, registered below the sorted
                // objects but given an fVirtualHeight of 180.
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_Trees01b:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Bottom/trees1b"));
                        xStatic.xRenderComponent.v2Offset = Vector2.Zero;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight = 180;
                        xRenderMaster.RegisterBelowSorted(xStatic.xRenderComponent);

                        break;
                    }
                // Trees02 and Trees03 are each one sheet at the blueprint position with zero
                // height, registered above the sorted objects.
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_Trees02:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Bottom/trees2"));
                        xStatic.xRenderComponent.v2Offset = Vector2.Zero;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight = 0;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        break;
                    }
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_Trees03:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Bottom/trees3"));
                        xStatic.xRenderComponent.v2Offset = Vector2.Zero;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight = 0;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        break;
                    }


                // The three mid-level cave walls share one pattern: the blueprint position, a
                // per-texture vertical offset (120, 91 and 113), and sorted registration, with no
                // explicit height or scale.
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_CaveBotWall:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Mid/Cave/koala"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 120);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_CaveRightWall:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Mid/Cave/kokos1"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 91);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_CaveLeftWall:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Mid/Cave/kokos2"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 113);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }

                // The pond edge sprites use a zero offset and go into the sorted list. The left
                // edge comes in two textures and the right edge in one.
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_LeftPondEdge01:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Mid/Water/edge_left01"));
                        xStatic.xRenderComponent.v2Offset = Vector2.Zero;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_LeftPondEdge02:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Mid/Water/edge_left02"));
                        xStatic.xRenderComponent.v2Offset = Vector2.Zero;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_RightPondEdge:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Mid/Water/edge_right"));
                        xStatic.xRenderComponent.v2Offset = Vector2.Zero;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }

                // The bottom water edge is one sprite at the blueprint position with no offset.
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_WaterEdge01:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Bottom/Water/zon03kant"));
                        xStatic.xRenderComponent.v2Offset = Vector2.Zero;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }

                // The bridge rope is split into two sprites. The right half is placed relative to
                // the blueprint position, with 236 added to x and 35 subtracted from y: at (100,
                // 200) it lands at (336, 165). Each half has its own vertical offset, 50 and 16.
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_TopMid_BridgeRope:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Top/bridgerope_left"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0,50);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position + new Vector2(236, -35));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/PathDown/Top/bridgerope_right"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 16);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }

                // Water areas are animated effects rather than static sprites. The SortedAnimated
                // object is handed to _EffectMaster_AddEffect, and then the render component of
                // the returned IEffect has fHeight added to its virtual height.
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_WaterLeft:
                    {

                        // The height is raised by fHeight, not replaced, so any value already on
                        // the component is kept. If it holds 0 and fHeight is 12, the result is
                        // 12; if it already held 4, the result is 16.
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainTop_WaterLeft));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }
                // Same pattern as the left water, with the right-hand water effect value.
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_WaterRight:
                    {

                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainTop_WaterRight));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }

                // The cave water uses the same effect pattern with its own SortedAnimatedEffects
                // value.
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_CaveWater:
                    {

                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainTop_WaterCave));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }

                // The mid and bottom ponds, the bridge water and the water under the bridge repeat
                // the effect pattern with their own SortedAnimatedEffects values. None of these
                // cases reads bCreateCollider.
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_LeftPond:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainMid_WaterLeft));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_RightPond:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainMid_WaterRight));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }

                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_WaterLeft:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainBot_WaterLeft));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_WaterRight:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainBot_WaterRight));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_WaterBridge:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainBot_WaterBridge));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }
                case LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_WaterBridgeUnder:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._Unique_PillarMountainBot_WaterBridgeUnder));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }

                // The Evergrind trees are placed at fixed coordinates, (16, 351) and (1228, 0),
                // independent of v2Position. The first is registered sorted and the second above
                // the sorted objects.
                case LevelBlueprint.StaticObject._UniqueShit_Evergrind_Trees:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(new Vector2(16, 351));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone007_EasternFields/BotLol"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xStatic.xRenderComponent.fVirtualHeight = fHeight;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(new Vector2(1228, 0));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone007_EasternFields/TreesTopRight"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        // For the top-right trees, only the height field is added to the
                        // component's virtual height; fHeight is not applied to this piece.
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        break;
                    }

                // The wall top and bottom share the same offset, (66, 88), and both add the height
                // field rather than fHeight. They differ only in texture.
                case LevelBlueprint.StaticObject._UniqueShit_EverelmeVost_MurTop:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone007_EasternFields/MurTop"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(66, 88);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                case LevelBlueprint.StaticObject._UniqueShit_EverelmeVost_MurBot:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone007_EasternFields/MurBot"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(66, 88);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }

                #endregion

                #region Halloween Above Sorted

                // Both Halloween map 01 tree overlays ignore v2Position, sitting at (0, 0) and
                // (1000, 0), and are registered above the sorted objects with the height field
                // added.
                case LevelBlueprint.StaticObject._Unique_Halloween_Map01Tree:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(new Vector2(0, 0));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone008_HalloForest/Map01_west_tree"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(new Vector2(1000, 0));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone008_HalloForest/Map01_east_tree"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        break;
                    }

                // The map 02 overlay sits at x = -1, one unit left of the origin, and is also
                // drawn above the sorted objects.
                case LevelBlueprint.StaticObject._Unique_Halloween_Map02Tree:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(new Vector2(-1, 0));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone008_HalloForest/Map02_tree"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        break;
                    }

                #endregion

                #region Halloween Random

                // The giant log uses offset (13, 117) with the height field added, and goes into
                // the sorted list at the blueprint position.
                case LevelBlueprint.StaticObject._Unique_Halloween_GiantLog:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/giantlog"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(13, 117);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }

                #endregion
                #region Halloween - Witch and shrine stuff
                // The witch fence and shrine fence bottoms follow the same sorted-sprite pattern,
                // with offsets (7, 19) and (146, 26) respectively.
                case LevelBlueprint.StaticObject._Unique_Halloween_WitchFenceBot:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone008_HalloForest/Stufz/staketnere"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(7, 19);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                case LevelBlueprint.StaticObject._Unique_Halloween_ShrineFenceBot:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone008_HalloForest/Stufz/shrinestakonere"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(146, 26);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }

                // Both shrine grave sprites use the same offset, (118, 30), so top and bottom line
                // up when given the same blueprint position.
                case LevelBlueprint.StaticObject._Unique_Halloween_ShrineGravesTop:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone008_HalloForest/Stufz/topgraves"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(118, 30);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                case LevelBlueprint.StaticObject._Unique_Halloween_ShrineGravesBot:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone008_HalloForest/Stufz/botgraves"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(118, 30);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }

                // The two cave bottom sprites leave v2Offset unset and are registered above the
                // sorted objects.
                case LevelBlueprint.StaticObject._Unique_Halloween_FirstCaveBot:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone008_HalloForest/Grottoz/Boto"));
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        break;
                    }
                case LevelBlueprint.StaticObject._Unique_Halloween_SecondCaveBot:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone008_HalloForest/Grottoz/Boto2"));
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        break;
                    }

                // The Halloween cave and pond water use the animated effect pattern, with fHeight
                // added to the effect's virtual height.
                case LevelBlueprint.StaticObject._Unique_Halloween_CaveWater:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._Unique_HalloweenForest_WaterCave));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }
                case LevelBlueprint.StaticObject._Unique_Halloween_PondWater:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._Unique_HalloweenForest_WaterPond));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }

                // The six sparkle cases map three generic ids and three Halloween ids onto
                // SortedAnimatedEffects values. They take position and height from the blueprint,
                // like the other water effects.
                case LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group01));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }
                case LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group02));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }
                case LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Group03));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }
                case LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles_Halloween01:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Halloween_E));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }
                case LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles_Halloween02:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Halloween_F));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }
                case LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles_Halloween03:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects.Water_Sparkles_Halloween_G));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }

                #endregion

                #region Evergrind City

                // The arena bottom wall adds 200 on top of the height field, so with a field value
                // of 0 its virtual height rises by 200. It uses offset (328, 304).
                case LevelBlueprint.StaticObject._Unique_EvergrindCityArena_BottomWall:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone006_Arena/arena_wall"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(328, 304);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad + 200;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }


                // The city fountain is an animated effect and follows the water effect pattern.
                case LevelBlueprint.StaticObject._UniqueShit_Evergrind_Fountain:
                    {
                        IEffect LL = _EffectMaster_AddEffect(new SortedAnimated(v2Position, SortedAnimated.SortedAnimatedEffects._Unique_EvergrindCity_Fountain));
                        LL.xRenderComponent.fVirtualHeight += fHeight;
                        break;
                    }

                // The dojo fence is built from three sprites: the top at the blueprint position,
                // the middle at +(0, 4) and the bottom at +(2, 99). With the position at (50, 50),
                // the pieces land at (50, 50), (50, 54) and (52, 149). The inner braces only add a
                // nested scope; the break inside them still leaves the switch.
                case LevelBlueprint.StaticObject._UniqueShit_Evergrind_Dojofence:
                    {
                        {
                            StaticEnvironment xStatic;

                            xStatic = new StaticEnvironment();
                            xStatic.xTransform = new TransformComponent(v2Position);
                            xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/dojofencetop"));
                            xStatic.xRenderComponent.v2Offset = new Vector2(3, 14);
                            xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                            xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                            xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                            xStatic = new StaticEnvironment();
                            xStatic.xTransform = new TransformComponent(v2Position + new Vector2(0, 4));
                            xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/dojofencemid"));
                            xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                            xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                            xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                            xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                            xStatic = new StaticEnvironment();
                            xStatic.xTransform = new TransformComponent(v2Position + new Vector2(2, 99));
                            xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/dojofencebot"));
                            xStatic.xRenderComponent.v2Offset = new Vector2(5, 15);
                            xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                            xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                            xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                            break;
                        }
                    }

                // The park fence uses five sprites around one anchor: top at the position, left at
                // +(-10, 5), bottom at +(-8, 419), bottom-right at +(309, 237) and top-right at
                // +(309, 5). All go into the sorted list with the height field added.
                case LevelBlueprint.StaticObject._UniqueShit_Evergrind_Parkfence:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/parkfencetop"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(10, 23);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position + new Vector2(-10, 5));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/parkfenceleft"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position + new Vector2(-8, 419));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/parkfencebot"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(2, 23);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position + new Vector2(309, 237));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/parkfencebotright"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 20);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position + new Vector2(309, 5));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/parkfencetopright"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                // The top of the alchemy garden fence is sorted, while its bottom, shifted by (-3,
                // -2), is registered below the sorted objects.
                case LevelBlueprint.StaticObject._UniqueShit_Evergrind_Alchemygarden:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/alchemyfencetop"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(3, 17);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position + new Vector2(-3, -2));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/alchemyfencebot"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterBelowSorted(xStatic.xRenderComponent);

                        break;
                    }
                // The park flower patches are single sprites, except the top-left one, which adds
                // a second patch at +(49, 159) with its own offset (71, 21).
                case LevelBlueprint.StaticObject._UniqueShit_Evergrind_ParkFlowers_TopRight:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/blommor1"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(7, 14);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                case LevelBlueprint.StaticObject._UniqueShit_Evergrind_ParkFlowers_TopLeft:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/blommor2"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(26, 12);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position + new Vector2(49, 159));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/blommor4"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(71, 21);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                case LevelBlueprint.StaticObject._UniqueShit_Evergrind_ParkFlowers_Bottom:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/blommor3"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(12, 6);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }

                // MurbitA is sorted with offset (0, 47). MurbitB, the horizontal piece, goes above
                // the sorted objects with no offset.
                case LevelBlueprint.StaticObject._Unique_EvergrindCity_MurbitA:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/supermur"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 47);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                case LevelBlueprint.StaticObject._Unique_EvergrindCity_MurbitB:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/supermur_horisontell"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        break;
                    }

                // The small fence outside HQ is a plain sorted sprite with offset (9, 13).
                case LevelBlueprint.StaticObject._Unique_EvergrindCity_OutsideHQStaketbit:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/outsidehq_lillestaket"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(9, 13);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                // The HQ pillar is the only inline case in this switch that creates a collider,
                // and it does so only when bCreateCollider is true.
                case LevelBlueprint.StaticObject._Unique_EvergrindCity_OutsideHQPillar:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/outsidehq_pillar"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(10, 71);

                        if (bCreateCollider)
                        {
                            // The collider argument is computed relative to the render offset:
                            // (10, 72) minus (10, 71) gives (0, 1). If the render offset is
                            // edited, this argument changes with it unless the (10, 72) constant
                            // is changed too. xCollisionComponent is not assigned in this case, so
                            // the StaticEnvironment has to provide it already.
                            xStatic.xCollisionComponent.xMovementCollider = new BoxCollider(23, 10, 0, new Vector2(10, 72) - xStatic.xRenderComponent.v2Offset, xStatic.xTransform, 20);
                            // The collider is registered as static with the collision master
                            // before its layer is changed.
                            xCollisionMaster.RegisterStaticCollider(xStatic.xCollisionComponent.xMovementCollider);
                            // The layer is derived from the __iColliderLayerInObjectLoad field
                            // through Utility.AddIntFlag, with 31 as the second argument.
                            xStatic.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                        }

                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterSortedRenderComponent(xStatic.xRenderComponent);

                        break;
                    }
                // The HQ wall bit is the one static sprite whose height starts from fHeight. The
                // virtual height is set to fHeight and then the height field is added, so fHeight
                // 8 with a field value of 2 gives 10.
                case LevelBlueprint.StaticObject._Unique_EvergrindCity_OutsideHQMurbit:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(v2Position);
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone005_City/Stuff/outsidehq_murbit"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.fVirtualHeight = fHeight;
                        xStatic.xRenderComponent.fScale = 1;
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        break;
                    }


                #endregion

                #region Flying Temple

                // The flying temple tree overlays use the fixed positions (0, 61), (387, 65) and
                // (0, 990) regardless of v2Position. All three are registered above the sorted
                // objects.
                case LevelBlueprint.StaticObject._Unique_Halloween_FlyingTempleOutside_Trees:
                    {
                        StaticEnvironment xStatic;

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(new Vector2(0, 61));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/trees_left"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(new Vector2(387, 65));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/trees_right"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

                        xStatic = new StaticEnvironment();
                        xStatic.xTransform = new TransformComponent(new Vector2(0, 990));
                        xStatic.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/trees_bot"));
                        xStatic.xRenderComponent.v2Offset = new Vector2(0, 0);
                        xStatic.xRenderComponent.xTransform = xStatic.xTransform;
                        xStatic.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
                        xRenderMaster.RegisterAboveSorted(xStatic.xRenderComponent);

               
                        break;
                    }

                #endregion
            }

        }
    }
}
