/*
 * Sets up the ending scene when the bagman is added. OnAdd always loads the far cloud textures and
 * registers the background render delegate. It stops there when the ending-credits flag is set,
 * unless the zone is the boss-refight base level. Otherwise it builds candles, a black screen
 * rectangle and the catalyst visuals, which depend on three catalyst flags. It then allocates
 * good-ending resources only when all three flags are set outside the refight zone: render
 * targets, preloaded textures, animated effects and off-screen NPCs. Some NPCs are registered in
 * the level's named-entity table so other scene code can reach them.
 */
using System.Collections.Generic;

namespace Bagmen{
	public partial class EndGame_ZhamlaTombBagman : Bagman
	{
        #region Good Ending Variables

        partial class CatalystVisuals{
            /// <summary>
            /// Animation this catalyst drives; it is passed to the constructor together with the
            /// catalyst's 0–2 index and the ending flag.
            /// </summary>
            public SoG.SortedAnimated xAnim;
            public int iIndex;
            /// <summary>
            /// Starts false for every new instance.
            /// </summary>
            public bool bDestroyed = false;
        }

        #endregion

		/// <summary>
		/// Runs in a fixed order: steps above the early return happen on every add, and steps below
		/// it only for a scene that has not yet ended or that runs in the refight zone. The
		/// good-ending block at the end relies on bGoodEnding, which is computed partway through.
		/// Fields assigned after the early return are not assigned here when it is taken.
		/// </summary>
		public override void OnAdd()
		{
			// The white screen gets its own Camera instance rather than sharing one with another
			// component.
			rcWhiteScreen.xCamera = new SoG.Camera();

            // Three far cloud sheets, A, B and E, are added in that order, so list index 0 is
            // TypeA, 1 is TypeB and 2 is TypeE.
            lxCloudTexturesFar.Add(SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Effects/Ambient/Clouds/Far/TypeA"));
            lxCloudTexturesFar.Add(SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Effects/Ambient/Clouds/Far/TypeB"));
            lxCloudTexturesFar.Add(SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Effects/Ambient/Clouds/Far/TypeE"));

            // The red list is filled from the same three paths in the same order, so index i in
            // both lists refers to the same asset path.
            lxCloudTexturesFar_Red.Add(SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Effects/Ambient/Clouds/Far/TypeA"));
            lxCloudTexturesFar_Red.Add(SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Effects/Ambient/Clouds/Far/TypeB"));
            lxCloudTexturesFar_Red.Add(SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Effects/Ambient/Clouds/Far/TypeE"));

            // Registered before the early return, so this background is drawn even when the ending
            // has already been seen.
            rcDadBkgDelegate = new SoG.DelegateRenderComponent(RenderDadBkg);
            SoG.Program.game.xRenderMaster.RegisterBelowSorted(rcDadBkgDelegate, 0);

            // Both conditions must hold to return. A save that has already finished the ending
            // skips the rest of setup, but the refight base level always continues, whatever the
            // flag says.
            if(SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.hasEnded_EndingCred) && SoG.CAS.CurrentZone != SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel)
                return;

            // These delegates are only created here, not registered. RenderDistortion is paired
            // with PrerenderDistortion as its second callback.
            delRCHQWindow = new SoG.DelegateRenderComponent(Render);

            delRCElmevoDistort = new SoG.DelegateRenderComponent(RenderDistortion, PrerenderDistortion);

            //First set
            CreateCandle(new Microsoft.Xna.Framework.Vector2(115, 273), 0, 0);
            // Every candle in the first set passes 0 and 0 as the last two arguments.
            CreateCandle(new Microsoft.Xna.Framework.Vector2(220, 273), 0, 0);
            CreateCandle(new Microsoft.Xna.Framework.Vector2(241, 278), 0, 0);
            CreateCandle(new Microsoft.Xna.Framework.Vector2(400, 273), 0, 0);
            CreateCandle(new Microsoft.Xna.Framework.Vector2(415, 271), 0, 0);

            //Second set
            CreateCandle(new Microsoft.Xna.Framework.Vector2(160, 275), 1, 0);
            // The second set differs from the first only in passing 1 as the middle argument.
            CreateCandle(new Microsoft.Xna.Framework.Vector2(520, 275), 1, 0);

            // A solid black rectangle covering 640 by 360 from the origin, with its own camera
            // like the white screen.
            rcRec = new SoG.RectangleRenderComponent(new Microsoft.Xna.Framework.Rectangle(0,0, 640, 360), Microsoft.Xna.Framework.Color.Black);
            rcRec.xCamera = new SoG.Camera();

            // bHasAnyCatalyst is an OR of the three catalyst flags and bGoodEnding is an AND of
            // them. For example, with flags A and C set but not B, bHasAnyCatalyst is true and
            // bGoodEnding is false, so catalyst visuals are built but the good-ending block is
            // skipped.
            bHasAnyCatalyst = SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.ballA_zhamlaFight) || SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.ballB_zhamlaFight) || SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.ballC_zhamlaFight);
            bGoodEnding = SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.ballA_zhamlaFight) && SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.ballB_zhamlaFight) && SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.ballC_zhamlaFight);

            //Always default to Evil Ending if this bagman is a decoy level
            if(SoG.CAS.CurrentZone == SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel){
                // Overriding both values here means the refight zone never builds catalyst visuals
                // or good-ending resources, whichever flags the save holds.
                bHasAnyCatalyst = false;
                bGoodEnding = false;
            }

            #region CATALYSTS
            // Each of the indices 0, 1 and 2 goes into exactly one of the obtained and unobtained
            // lists, in ascending order, so together the two lists always hold all three. With
            // only B set, obtained is [1] and unobtained is [0, 2].
            if(bHasAnyCatalyst)
            {
                //Catalysts

                if(SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.ballA_zhamlaFight))
                {
                    liObtainedCatalystsPerIndex.Add(0);
                    // The returned blast and shine textures are not stored. These calls only load
                    // the assets for an obtained catalyst before the scene uses them.
                    SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Blast/Red");
                    SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Catalyst/RedShine");
                }
                else
                {
                    liUnobtainedCatalystsPerIndex.Add(0);
                }

                if(SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.ballB_zhamlaFight))
                {
                    liObtainedCatalystsPerIndex.Add(1);
                    SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Blast/Blue");
                    SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Catalyst/BlueShine");
                }
                else
                {
                    liUnobtainedCatalystsPerIndex.Add(1);
                }

                if(SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.ballC_zhamlaFight))
                {
                    liObtainedCatalystsPerIndex.Add(2);
                    SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Blast/Green");
                    SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Catalyst/GreenShine");
                }
                else
                {
                    liUnobtainedCatalystsPerIndex.Add(2);
                }

                // Visuals are built for all three catalysts, whether obtained or not. Index 0 is
                // Red at (322, 292), 1 is Blue at (370, 373) and 2 is Green at (273, 373); the
                // colour string picks the texture paths below.
                for(int i = 0; i < 3; i++)
                {
                    string sUsedPath = "";
                    Microsoft.Xna.Framework.Vector2 v2Pos = Microsoft.Xna.Framework.Vector2.Zero;
                    if(i == 0)
                    {
                        sUsedPath = "Red";
                        v2Pos = new Microsoft.Xna.Framework.Vector2(322, 292);
                    }
                    else if(i == 1)
                    {
                        sUsedPath = "Blue";
                        v2Pos = new Microsoft.Xna.Framework.Vector2(370, 373);
                    }
                    else
                    {
                        sUsedPath = "Green";
                        v2Pos = new Microsoft.Xna.Framework.Vector2(273, 373);
                    }

                    // Key 0 uses the null texture. Key 10 loads the colour's Appear sheet, and key
                    // 11 loads the colour's Placed sheet from the roguelike catalyst folder. For i
                    // = 1, those paths end in "Catalyst/BlueAppear" and "Catalysts/Blue/Placed".
                    Dictionary<ushort, SoG.Animation> dxAnims = new Dictionary<ushort, SoG.Animation>();
                    //Default
                    dxAnims.Add(0, new SoG.Animation(0, 2, SoG.RenderMaster.txNullTex,     new Microsoft.Xna.Framework.Vector2(11, 14),    4,13, 23, 28, 0, 0, 18));
                    dxAnims.Add(10, new SoG.Animation(10, 2, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Catalyst/" + sUsedPath + "Appear"), new Microsoft.Xna.Framework.Vector2(11, 14),    4,13, 23, 28, 0, 0, 18));
                    dxAnims.Add(11, new SoG.Animation(11, 2, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/" + sUsedPath + "/Placed"), new Microsoft.Xna.Framework.Vector2(10, 10),    4,12, 21, 25, 0, 0, 18));
                    // The second argument, 0, matches the key of the null-texture entry above.
                    SoG.SortedAnimated xNewAnim = SoG.SortedAnimated.CreateChameleon(v2Pos, 0, dxAnims);
                    // Set to false so the effect is not flagged for destruction when its animation
                    // ends, because lxCatalysts keeps referring to it.
                    xNewAnim.bDestroyAtEnd = false;
                    SoG.Program.game._EffectMaster_AddEffect(xNewAnim);
                    // The render component is taken out of its default registration and registered
                    // as an absolute GUI component instead. The catalysts therefore draw in the
                    // GUI pass rather than the sorted world pass.
                    xNewAnim.xRenderComponent.Unregister();
                    SoG.Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xNewAnim.xRenderComponent, false);
                    
                    // The list gets one entry per index in 0, 1, 2 order, so lxCatalysts[i]
                    // matches the colour chosen above.
                    lxCatalysts.Add(new CatalystVisuals(xNewAnim, i, bGoodEnding));
                }

            }


            #endregion

            // Built for every scene that passes the early return, unlike the two sky backgrounds
            // below, which are good-ending only. Its offset is zeroed so it is drawn from its
            // transform position (89, 97).
            rcBkgSpace = new SoG.StaticRenderComponent(SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Space02"), new SoG.TransformComponent(new Microsoft.Xna.Framework.Vector2(89,97)));
            rcBkgSpace.v2Offset = Microsoft.Xna.Framework.Vector2.Zero;

            if(bGoodEnding) //RenderTargets only happen if it's the good ending, otherwise we will use that memory elsewhere
            {
                // Both targets are sized to the camera, not the back buffer, and carry a stencil
                // buffer. They hold two composite passes: P1 holds Elmevo and the background, and
                // P2 also holds the characters.
                rt2dElmevoCompositeP1 = new Microsoft.Xna.Framework.Graphics.RenderTarget2D(SoG.Program.game.GraphicsDevice, SoG.RenderMaster.CameraWidth, SoG.RenderMaster.CameraHeight, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color, Microsoft.Xna.Framework.Graphics.DepthFormat.Depth24Stencil8); //Elmevo & Bg
                // Both targets are allocated here and nowhere else, so code that draws into them
                // can do so only when bGoodEnding is true.
                rt2dElmevoCompositeP2 = new Microsoft.Xna.Framework.Graphics.RenderTarget2D(SoG.Program.game.GraphicsDevice, SoG.RenderMaster.CameraWidth, SoG.RenderMaster.CameraHeight, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color, Microsoft.Xna.Framework.Graphics.DepthFormat.Depth24Stencil8); //Elmevo, Bg & Characters

                // Both alternative skies use the same (89, 97) position and zero offset as
                // rcBkgSpace, so they line up when swapped or layered.
                rcBkgZhamlaSpace = new SoG.StaticRenderComponent(SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/SkyB"), new SoG.TransformComponent(new Microsoft.Xna.Framework.Vector2(89,97)));
                rcBkgZhamlaSpace.v2Offset = Microsoft.Xna.Framework.Vector2.Zero;

                rcBkgFrostySpace = new SoG.StaticRenderComponent(SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/SkyFrosty"), new SoG.TransformComponent(new Microsoft.Xna.Framework.Vector2(89,97)));
                rcBkgFrostySpace.v2Offset = Microsoft.Xna.Framework.Vector2.Zero;

                // The results of these loads and of the back-wall part loads are discarded. They
                // only load the assets ahead of the destruction sequence.
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/A");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/B");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/C");

                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/BackWallParts/a");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/BackWallParts/b");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/BackWallParts/c");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/BackWallParts/d");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/BackWallParts/e");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/BackWallParts/f");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/BackWallParts/slash");

                // The slash texture has already been loaded just above. This component places it
                // at (-10, 219) with offset (437, 22) and stretches it five times horizontally
                // while keeping its height.
                rcZhamlaDestructionSlash = new SoG.StaticRenderComponent(SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/BackWallParts/slash"), new SoG.TransformComponent(new Microsoft.Xna.Framework.Vector2(-10,219)));
                rcZhamlaDestructionSlash.v2Offset = new Microsoft.Xna.Framework.Vector2(437, 22);
                rcZhamlaDestructionSlash.v2Scale = new Microsoft.Xna.Framework.Vector2(5, 1);

                Dictionary<ushort, SoG.Animation> dxAnims;
                dxAnims = new Dictionary<ushort, SoG.Animation>();
                // The only entry is key 10, and CreateChameleon is passed 10 to match.
                dxAnims.Add(10, new SoG.Animation(10, 2, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/BraazletFly"), new Microsoft.Xna.Framework.Vector2(4, 5), 4, 1, 9, 9, 0, 0, 18));
                // Spawned at (-100, 0), left of the 640-wide screen area.
                SoG.SortedAnimated xNewAnim = SoG.SortedAnimated.CreateChameleon(new Microsoft.Xna.Framework.Vector2(-100, 0), 10, dxAnims);
                xNewAnim.bDestroyAtEnd = false;
                SoG.Program.game._EffectMaster_AddEffect(xNewAnim);
                // This effect keeps its default render registration, unlike the catalysts and
                // windows, which are re-registered.
                xMarinoBraazlet = xNewAnim;

                dxAnims = new Dictionary<ushort, SoG.Animation>();
                // Key 0 is the null-texture placeholder again, and CreateChameleon is passed 0
                // below. Key 10 is the looping Fly sheet.
                dxAnims.Add(0, new SoG.Animation(0, 2, SoG.RenderMaster.txNullTex, new Microsoft.Xna.Framework.Vector2(11, 14), 4, 13, 23, 28, 0, 0, 18));
                dxAnims.Add(10, new SoG.Animation(10, 2, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Zhamla/FinalBattleStart/Fly"), new Microsoft.Xna.Framework.Vector2(14, 70), 4, 2, 28, 70, 0, 0, 18, SoG.Animation.LoopSettings.Looping));
                dxAnims.Add(20, new SoG.Animation(20, 2, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Zhamla/FinalBattleStart/Landing"), new Microsoft.Xna.Framework.Vector2(45, 59), 4, 15, 90, 88, 0, 0, 6));
                // Keys 20 and 21 share the Landing sheet. Key 21 has a start-triggered GoToFrame
                // 16 instruction, so it begins partway into the sheet, and it uses Clamp looping
                // settings.
                dxAnims.Add(21, new SoG.Animation(21, 2, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Zhamla/FinalBattleStart/Landing"), new Microsoft.Xna.Framework.Vector2(45, 59), 4, 24, 90, 88, 0, 0, 6, SoG.Animation.LoopSettings.Clamp, new SoG.AnimationInstruction[]{new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.GoToFrame, 16))}));
                xNewAnim = SoG.SortedAnimated.CreateChameleon(Microsoft.Xna.Framework.Vector2.Zero, 0, dxAnims);
                xNewAnim.bDestroyAtEnd = false;
                SoG.Program.game._EffectMaster_AddEffect(xNewAnim);
                xFakeZhamla = xNewAnim;

                // Four windows share y = 150 at x 113, 225, 398 and 510, and are stored in
                // lxSmallWindows in that order. Key 0 is a looping window animation. Key 1 uses
                // Clamp settings and jumps to frame 2 when it starts.
                for(int i = 0; i < 4; i++){
                    dxAnims = new Dictionary<ushort, SoG.Animation>();
                    dxAnims.Add(0, new SoG.Animation(0, 2, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/WindowBreak/Window"), new Microsoft.Xna.Framework.Vector2(0, 0), 2, 1, 18, 84, 0, 0, 18, SoG.Animation.LoopSettings.Looping));
                    dxAnims.Add(1, new SoG.Animation(1, 2, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/WindowBreak/Window"), new Microsoft.Xna.Framework.Vector2(0, 0), 2, 6, 18, 84, 0, 0, 6, SoG.Animation.LoopSettings.Clamp, new SoG.AnimationInstruction[]{new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.GoToFrame, 2))}));
                    Microsoft.Xna.Framework.Vector2 v2Pos;
                    if(i == 0)
                        v2Pos = new Microsoft.Xna.Framework.Vector2(113, 150);
                    else if(i == 1)
                        v2Pos = new Microsoft.Xna.Framework.Vector2(225, 150);
                    else if(i == 2)
                        v2Pos = new Microsoft.Xna.Framework.Vector2(398, 150);
                    else
                        v2Pos = new Microsoft.Xna.Framework.Vector2(510, 150);
                    SoG.SortedAnimated xNewAnim2 = SoG.SortedAnimated.CreateChameleon(v2Pos, 0, dxAnims);
                    xNewAnim2.bDestroyAtEnd = false;
                    SoG.Program.game._EffectMaster_AddEffect(xNewAnim2);
                    // Moved from its default registration to below-sorted. Unlike
                    // rcDadBkgDelegate, no layer argument is passed.
                    xNewAnim2.xRenderComponent.Unregister();
                    SoG.Program.game.xRenderMaster.RegisterBelowSorted(xNewAnim2.xRenderComponent);
                    lxSmallWindows.Add(xNewAnim2);
                }


                // Elmevo is spawned far off screen at x = -1000. It is stored under its own type
                // so that other scene code can look it up by name.
                xElmevo = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.EndGame_Elmevo, new Microsoft.Xna.Framework.Vector2(-1000, 0));
                SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.EndGame_Elmevo] = xElmevo;

                // All five bishops start off screen to the left. Note that D and E share (-103,
                // 3).
                xBishopA = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Halloween_Bishop, new Microsoft.Xna.Framework.Vector2(-100, 0));
                xBishopB = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Halloween_Bishop, new Microsoft.Xna.Framework.Vector2(-101, 1));
                xBishopC = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Halloween_Bishop, new Microsoft.Xna.Framework.Vector2(-102, 2));
                xBishopD = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Halloween_Bishop, new Microsoft.Xna.Framework.Vector2(-103, 3));
                xBishopE = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Halloween_Bishop, new Microsoft.Xna.Framework.Vector2(-103, 3));

                // Collision is removed from Elmevo and all five bishops so they take no part in
                // collisions.
                xElmevo.xCollisionComponent.UnregisterAll();
                xBishopA.xCollisionComponent.UnregisterAll();
                xBishopB.xCollisionComponent.UnregisterAll();
                xBishopC.xCollisionComponent.UnregisterAll();
                xBishopD.xCollisionComponent.UnregisterAll();
                xBishopE.xCollisionComponent.UnregisterAll();

                // The bishops are stored under guard keys 01 to 05, A to E in order. Code that
                // looks up those guard keys in denxNamedEntities gets the bishops.
                SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Evergrind_Guard01] = xBishopA;
                SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Evergrind_Guard02] = xBishopB;
                SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Evergrind_Guard03] = xBishopC;
                SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Evergrind_Guard04] = xBishopD;
                SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Evergrind_Guard05] = xBishopE;


                // These three textures are kept in fields, unlike the preloads around them. The HQ
                // window drawing code reads them from there.
                txHQFrame = SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/HQSubSpace_Frame");
                txHQBkg = SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/HQSubSpace_Bkg");
                txHQStencil = SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/HQSubSpace_Stencil");

                // The returned textures from this loads block through the flame sheets are not
                // kept. They load the effect, crack, portal and beam sheets for later steps.
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/SarkofagEffect");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/SarkofagEffectB");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/SarkofagEffectC");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/SarkofagEffectX2B");

                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Cracks");

                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/RealitySplit/PortalOpen");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/RealitySplit/PrePortal");

                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/Green");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/Red");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/Blue");

                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/BlueFlames");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/GreenFlames");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/RedFlames");

                // The ElmevoBlue folder repeats the same six colour and flame names as the block
                // above, as separate assets.
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/ElmevoBlue/Green");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/ElmevoBlue/Red");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/ElmevoBlue/Blue");

                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/ElmevoBlue/BlueFlames");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/ElmevoBlue/GreenFlames");
                SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/ElmevoBlue/RedFlames");

                // Each helper NPC spawns at (-100, 20), and its render component is unregistered
                // so it is not drawn until scene code registers it again. Its animation is set and
                // its collision removed. Chica and the three chicks are not put in
                // denxNamedEntities, so they are reachable only through these fields.
                xChica = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Fields_FarmerGirl, new Microsoft.Xna.Framework.Vector2(-100, 20));
                xChica.xRenderComponent.Unregister();
                xChica.xRenderComponent.SwitchAnimation(0);
                xChica.xCollisionComponent.UnregisterAll();

                xChildGirl = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Evergrind_SchoolGirl_Pernilla, new Microsoft.Xna.Framework.Vector2(-100, 20));
                xChildGirl.xRenderComponent.Unregister();
                xChildGirl.xRenderComponent.SwitchAnimation(0);
                xChildGirl.xCollisionComponent.UnregisterAll();
                // Registered by its own NPC type so other scene code can look it up.
                SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Evergrind_SchoolGirl_Pernilla] = xChildGirl;

                xChildBoy = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Evergrind_SchoolBoy_Nicodemus, new Microsoft.Xna.Framework.Vector2(-100, 20));
                xChildBoy.xRenderComponent.Unregister();
                // The boy starts on animation 3, while every other helper NPC here starts on
                // animation 0.
                xChildBoy.xRenderComponent.SwitchAnimation(3);
                xChildBoy.xCollisionComponent.UnregisterAll();
                // Stored under its own type, like the girl, so other scene code can look it up.
                SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Evergrind_SchoolBoy_Nicodemus] = xChildBoy;

                xChickA = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Fields_MiniChicken, new Microsoft.Xna.Framework.Vector2(-100, 20));
                xChickA.xRenderComponent.Unregister();
                xChickA.xRenderComponent.SwitchAnimation(0);
                xChickA.xCollisionComponent.UnregisterAll();

                // Each chick is a separate instance of the same NPC type, set up the same way as
                // xChickA.
                xChickB = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Fields_MiniChicken, new Microsoft.Xna.Framework.Vector2(-100, 20));
                xChickB.xRenderComponent.Unregister();
                xChickB.xRenderComponent.SwitchAnimation(0);
                xChickB.xCollisionComponent.UnregisterAll();

                xChickC = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Fields_MiniChicken, new Microsoft.Xna.Framework.Vector2(-100, 20));
                xChickC.xRenderComponent.Unregister();
                xChickC.xRenderComponent.SwitchAnimation(0);
                xChickC.xCollisionComponent.UnregisterAll();

            } //End of good ending
		}

        
    }
}
