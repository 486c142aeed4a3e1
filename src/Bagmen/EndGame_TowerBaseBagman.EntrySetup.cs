/*
 * Builds the encounter's starting state on map entry: preloads textures, registers the elevator's
 * collider and sprite, then spawns and tunes the four season hydra heads and hands them to a new
 * SeasonHydraBagman tied to a shared SeasonChangeBagman. Progress flags then pick at most one
 * further boss group: without TranscendedShadowSlime, the shadow slime, terror weed, phasemen and
 * the head-and-hands boss with its triggers are built and the method returns early; otherwise,
 * without TranscendedPowerFlower, the flower, temple guardian, mimic jumps, ferret trio and
 * Polarn's throw are built. Most spawned foes start inactive, untargetable or non-networked, with
 * references kept in this partial class's fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;


namespace Bagmen
{
    public partial class EndGame_TowerBaseBagman : Bagman
    {

        /// <summary>
        /// Runs once per entry and creates entities, bagmen and triggers unconditionally, so
        /// calling it a second time on the same map would spawn a second set of everything. Several
        /// static ID pools (DynamicEnvironment.iIDPool, ISpellInstance.iIDPool) are overwritten
        /// along the way, so the order of the blocks below matters.
        /// </summary>
        public void SetupEntry()
        {

            //Preload a bunch of stuff
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/FFParts/BrokenBot");
            // The returned textures are not stored anywhere; each call only makes the load happen
            // during setup instead of when the tower pieces are first drawn.
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/FFParts/BrokenBot2");
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/FFParts/BrokenLeft");
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/FFParts/BrokenLeft2");
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/FFParts/BrokenRight");
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/FFParts/BrokenRight2");



            //collision block
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colBlockElevator);

            //Elevator
            Dictionary<ushort, Animation> dixElevatorAnims = new Dictionary<ushort, Animation>();
            // Two animations go into the elevator's table: one keyed by the shared white-pixel ID
            // using the null texture, and animation 10 using the elevator sheet; both clamp
            // instead of looping.
            dixElevatorAnims.Add((ushort)AnimationIDCodex.SharedAnimations.STANDARD_WHITE_PIXEL, new Animation(0, 2, RenderMaster.txNullTex_ForceRender, new Vector2(30,78), 4, 12, 59, 78, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { }));
            dixElevatorAnims.Add(10, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Elevator"), new Vector2(0, 0), 4,1, 191, 122, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { }));
            // The chameleon starts on animation 10, so the elevator sheet is what shows first; it
            // sits at StartRoomOffset + (300, 578), i.e. relative to the start room rather than
            // the battle arena.
            xElevator = SortedAnimated.CreateChameleon(StartRoomOffset + new Vector2(300, 578), 10, dixElevatorAnims);

            // Keeps the effect alive after its clamped animation reaches the end, so the elevator
            // stays on screen.
            xElevator.bDestroyAtEnd = false;
            Program.game._EffectMaster_AddEffect(xElevator);
            // The render component is pulled out of its current registration and re-added to the
            // below-sorted list, so the elevator draws beneath depth-sorted entities; without the
            // Unregister it could be registered twice.
            xElevator.xRenderComponent.Unregister();
            Program.game.xRenderMaster.RegisterBelowSorted(xElevator.xRenderComponent);

            //Set up the Hydra battle
            SeasonChangeBagman xSeasonBag;
            // Reuses an existing SeasonChangeBagman if the entity master already has one,
            // otherwise creates and adds a new one; every hydra head below is registered with this
            // same instance.
            xSeasonBag = Program.game._EntityMaster_GetBagmanOfType<SeasonChangeBagman>();
            if (xSeasonBag == null)
            {
                xSeasonBag = new SeasonChangeBagman();
                Program.game._EntityMaster_AddBagman(xSeasonBag, 2);
            }
            // Both the bagman's current season and the static first playfield pass are reset to
            // Standard, so the arena starts in the plain look whatever state was left from before.
            xSeasonBag.enCurrentSeason = RenderMaster.PlayfieldRenderPass.Standard;
            RenderMaster.enPlayfieldPassOne = RenderMaster.PlayfieldRenderPass.Standard;

            // Horizontal spacing between heads: head k spawns at FirstBattlesOffset.X + 180 +
            // 57·k, giving 237, 294, 351 and 408 for summer, autumn, winter and spring.
            int iOff_H = 57;

            // These two locals are reused for each head in turn; xHead itself stays pointing at
            // the summer head, which later stat code relies on.
            Enemy xHead;
            Behaviours.SeasonHydraAI xBallzAI;

            //Summer Head
            
            xHead = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonHydra_Summer, FirstBattlesOffset + new Vector2(180 + iOff_H * 1, 115)) ;
            // The cast assumes the SeasonHydra enemy types always carry a SeasonHydraAI; if one
            // did not, xBallzAI would be null and the next call would throw.
            xBallzAI = xHead.xBehaviour as Behaviours.SeasonHydraAI;

            // Initialised with the head's spawn position, so this must follow
            // _EntityMaster_AddEnemy and precede any later moves.
            xBallzAI.InitBallzAndStuff(xHead.xTransform.v2Pos);
            xSeasonBag.AddAffectedEntity(xHead);
            // AddAffectedEntity registers the head, then the dictionary entry is overwritten so
            // this head renders in the Underwater pass while the playfield itself stays Standard.
            xSeasonBag.dxenAffectedEntities[xHead] = RenderMaster.PlayfieldRenderPass.Underwater;

            // Each head gets a different value, stepping by 40: 0, 40, 80 and 120 for summer,
            // autumn, winter and spring.
            xBallzAI.Underwater(0);

            ((xHead as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(-225, 0);
            ((xHead as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iBarLength = 115;


            // Holds the measured width of a localized boss name plus 10 pixels; it is recomputed
            // inside each head's block, so the value never carries from one head to the next.
            int iOffDeduce = 0;
            // The shorter-bar layout is only used when the name has a translation in the "Enemies"
            // library and the "SmallTitle" font category is loaded; otherwise the default offset
            // and 115-pixel bar set just above remain.
            if (CAS.TranslationExists("Enemies", xHead.xEnemyDescription.sNameLibraryHandle) && FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
            {
                // Example: a name 60 pixels wide gives iOffDeduce = 70 and a bar of 143 − 70 = 73
                // pixels, so longer names leave less room for the bar beside them.
                iOffDeduce = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7).MeasureString(CAS.GetLibraryText("Enemies", xHead.xEnemyDescription.sNameLibraryHandle)).X + 10;
                ((xHead as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(-216, -39);
                ((xHead as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iBarLength = 143 - iOffDeduce;
            }

            //Terrible hack to make it seem like he's coming out of the water at map start
            xHead.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            // Not instantiated over the network; the same is done for every head, so these heads
            // exist only in the local simulation.
            xHead.bInstantiateInNetwork = false;
            (xHead.xBehaviour as Behaviours.SeasonHydraAI).Mirrorify();

            //Autumn Head
            Enemy xHeadB = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonHydra_Autumn, FirstBattlesOffset + new Vector2(180 + iOff_H * 2, 115));
            // The autumn head follows the same sequence as the summer one: AI init at its spawn
            // point, Underwater pass, combat colliders off, Mirrorify.
            xBallzAI = xHeadB.xBehaviour as Behaviours.SeasonHydraAI;
            xBallzAI.InitBallzAndStuff(xHeadB.xTransform.v2Pos);
            xSeasonBag.AddAffectedEntity(xHeadB);
            xSeasonBag.dxenAffectedEntities[xHeadB] = RenderMaster.PlayfieldRenderPass.Underwater;
            // The next head in the 0/40/80/120 sequence.
            xBallzAI.Underwater(40);
            ((xHeadB as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(-75, 0);
            ((xHeadB as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iBarLength = 115;
            // Same localized-name check as for the summer head; the autumn bar moves to (-160, 0)
            // instead of keeping a vertical lift.
            if (CAS.TranslationExists("Enemies", xHeadB.xEnemyDescription.sNameLibraryHandle) && FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
            {
                 iOffDeduce = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7).MeasureString(CAS.GetLibraryText("Enemies", xHeadB.xEnemyDescription.sNameLibraryHandle)).X + 10;
                ((xHeadB as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(-160, 0);
                ((xHeadB as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iBarLength = 143 - iOffDeduce;
            }
            // With combat colliders off, the head cannot deal or take hits in combat until another
            // part of the game turns this group back on.
            xHeadB.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xHeadB.bInstantiateInNetwork = false;
            (xHeadB.xBehaviour as Behaviours.SeasonHydraAI).Mirrorify();

            //Winter Head
            Enemy xHeadC = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonHydra_Winter, FirstBattlesOffset + new Vector2(180 + iOff_H * 3, 115));
            xBallzAI = xHeadC.xBehaviour as Behaviours.SeasonHydraAI;
            xBallzAI.InitBallzAndStuff(xHeadC.xTransform.v2Pos);
            // Unlike the summer and autumn heads, winter and spring get byDirOnRise = 3 and
            // iDirection = -1, which sets them apart from the first two in direction.
            xBallzAI.byDirOnRise = 3;
            xBallzAI.iDirection = -1;
            xSeasonBag.AddAffectedEntity(xHeadC);
            xSeasonBag.dxenAffectedEntities[xHeadC] = RenderMaster.PlayfieldRenderPass.Underwater;
            // The winter head's value is 80, the third step of 40.
            xBallzAI.Underwater(80);
            ((xHeadC as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(75, 0);
            ((xHeadC as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iBarLength = 115;
            // The winter head's bar with a translated name sits at (205, 0), on the opposite side
            // from the first two heads.
            if (CAS.TranslationExists("Enemies", xHeadC.xEnemyDescription.sNameLibraryHandle) && FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
            {
                iOffDeduce = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7).MeasureString(CAS.GetLibraryText("Enemies", xHeadC.xEnemyDescription.sNameLibraryHandle)).X + 10;
                ((xHeadC as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(205, 0);
                ((xHeadC as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iBarLength = 143 - iOffDeduce;
            }
            // Collider, network and mirror handling match the other heads.
            xHeadC.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xHeadC.bInstantiateInNetwork = false;
            (xHeadC.xBehaviour as Behaviours.SeasonHydraAI).Mirrorify();

            //Spring Head
            Enemy xHeadD = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonHydra_Spring, FirstBattlesOffset + new Vector2(180 + iOff_H * 4, 115));
            xBallzAI = xHeadD.xBehaviour as Behaviours.SeasonHydraAI;
            xBallzAI.InitBallzAndStuff(xHeadD.xTransform.v2Pos);
            // Same direction values as the winter head.
            xBallzAI.byDirOnRise = 3;
            xBallzAI.iDirection = -1;
            xSeasonBag.AddAffectedEntity(xHeadD);
            xSeasonBag.dxenAffectedEntities[xHeadD] = RenderMaster.PlayfieldRenderPass.Underwater;
            // The spring head's value is 120, the last step.
            xBallzAI.Underwater(120);
            ((xHeadD as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(225, 0);
            ((xHeadD as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iBarLength = 115;
            if (CAS.TranslationExists("Enemies", xHeadD.xEnemyDescription.sNameLibraryHandle) && FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
            {
                // The spring head's bar subtracts 4 more: with a 60-pixel name, 143 − 70 − 4 = 69,
                // and it is raised by 39 like the summer head's.
                iOffDeduce = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7).MeasureString(CAS.GetLibraryText("Enemies", xHeadD.xEnemyDescription.sNameLibraryHandle)).X + 10;
                ((xHeadD as Boss).xHPRenderComponent as MiniBossHPRenderComponent).v2OffsetRenderPos = new Vector2(260, -39);
                ((xHeadD as Boss).xHPRenderComponent as MiniBossHPRenderComponent).iBarLength = 143 - iOffDeduce - 4;
            }
            // Last head given the same collider, network and mirror treatment.
            xHeadD.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xHeadD.bInstantiateInNetwork = false;
            (xHeadD.xBehaviour as Behaviours.SeasonHydraAI).Mirrorify();



            // Example: 1 player gives 65000 × (0.4 + 0.6) ≈ 65000; 2 players give 65000 × 1.6 ≈
            // 104000; 4 players give 65000 × 2.8 ≈ 182000, all truncated to int.
            int iBaseHP = 65000;
            //Scale for multiplayer
            iBaseHP = (int)(iBaseHP * (0.4f + (0.6f * CAS.NumberOfPlayers)));

            // The difficulty factor is 1.15 + 0.3·DifficultySetting; with 2 players at difficulty
            // 1 that is about 104000 × 1.45 ≈ 150800. Each head gets the same base HP.
            xHead.xBaseStats.iBaseMaxHP = (int)(iBaseHP * (1.15f + CAS.DifficultySetting * 0.3f));
            // iHP is read from iMaxHP only after iBaseMaxHP is assigned, so the heads start at
            // full health for the new value; swapping the two lines would leave the old value.
            xHead.xBaseStats.iHP = xHead.xBaseStats.iMaxHP;
            xHeadB.xBaseStats.iBaseMaxHP = (int)(iBaseHP * (1.15f + CAS.DifficultySetting * 0.3f));
            xHeadB.xBaseStats.iHP = xHeadB.xBaseStats.iMaxHP;
            xHeadC.xBaseStats.iBaseMaxHP = (int)(iBaseHP * (1.15f + CAS.DifficultySetting * 0.3f));
            xHeadC.xBaseStats.iHP = xHeadC.xBaseStats.iMaxHP;
            xHeadD.xBaseStats.iBaseMaxHP = (int)(iBaseHP * (1.15f + CAS.DifficultySetting * 0.3f));
            xHeadD.xBaseStats.iHP = xHeadD.xBaseStats.iMaxHP;

            // Example: difficulty 0 gives 85, difficulty 2 gives 125; this value does not scale
            // with player count.
            xHead.xBaseStats.iBaseATK = 85 + CAS.DifficultySetting * 20;
            xHeadB.xBaseStats.iBaseATK = 85 + CAS.DifficultySetting * 20;
            xHeadC.xBaseStats.iBaseATK = 85 + CAS.DifficultySetting * 20;
            xHeadD.xBaseStats.iBaseATK = 85 + CAS.DifficultySetting * 20;

            // Autumn is stored as xAutumnHydra even though its bagman field below is named
            // xFallHead; the summer head is the local xHead.
            xAutumnHydra = xHeadB as Boss;
            xSummerHydra = xHead as Boss;
            xWinterHydra = xHeadC as Boss;
            xSpringHydra = xHeadD as Boss;

            //The hydra bagman:
            SeasonHydraBagman xHydraBag = new SeasonHydraBagman(xSeasonBag, xHead.xBehaviour, xHeadB.xBehaviour, xHeadC.xBehaviour);
            // The hydra bagman is built with summer, autumn and winter behaviours and added before
            // the spring head is attached with AddSpringHead.
            Program.game._EntityMaster_AddBagman(xHydraBag, 3);
            xHydraBag.AddSpringHead(xHeadD.xBehaviour);
            // Stored on this instance so later phases can reach the hydra fight.
            this.xHydraBag = xHydraBag;

            //Before populating the winter thingies, setup their region
            xHydraBag.xFallHead.recWaterRec = xHydraBag.xSummerHead.recWaterRec = xHydraBag.xWinterHead.recWaterRec = xHydraBag.xSpringHead.recWaterRec = new Rectangle((int)FirstBattlesOffset.X + 170, (int)FirstBattlesOffset.Y + 83, 305, 64);
            
    
            // Cleared first so only the three paths below exist, whatever the head's AI filled in
            // by default.
            xHydraBag.xWinterHead.llv2WinterHeadPaths.Clear();
            //One side to the other, big pass
            xHydraBag.xWinterHead.llv2WinterHeadPaths.Add(new List<Vector2>()
            {
                new Vector2(566, 116),
                new Vector2(565, 193),
                new Vector2(481, 194),
                new Vector2(449, 154),
                new Vector2(472, 243),
                new Vector2(174, 242),
                new Vector2(148, 201),
                new Vector2(73, 201),
                new Vector2(73, 111),
            });
            //Run in zig zag
            xHydraBag.xWinterHead.llv2WinterHeadPaths.Add(new List<Vector2>()
            {
                new Vector2(491, 121),
                new Vector2(568, 157),
                new Vector2(526, 202),
                new Vector2(474, 158),
                new Vector2(397, 257),
                new Vector2(404, 157),
                new Vector2(239, 158),
                new Vector2(235, 257),
                new Vector2(198, 200),
                new Vector2(116, 171),
                new Vector2(118, 114),
                new Vector2(157, 115),
            });
            //In a circle
            xHydraBag.xWinterHead.llv2WinterHeadPaths.Add(new List<Vector2>()
            {
                new Vector2(536, 122),
                new Vector2(475, 185),
                new Vector2(435, 162),
                new Vector2(383, 226),
                new Vector2(340, 175),
                new Vector2(275, 232),
                new Vector2(232, 180),
                new Vector2(144, 174),
                new Vector2(85, 128),
            });


            // The paths above are written in arena-local coordinates; this loop adds
            // FirstBattlesOffset to every point in place, which is why the raw numbers are small.
            // It must run exactly once, after all paths are added.
            foreach(var lstpath in xHydraBag.xWinterHead.llv2WinterHeadPaths)
            {
                // Vector2 is a struct, so the sum has to be written back through the indexer to
                // change the stored point.
                for (int i = 0; i < lstpath.Count; ++i)
                    lstpath[i] += FirstBattlesOffset;
            }


            //Crucible orbs!
            xHydraBag.xLeftOrb = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SeasonChangeOrb, new Vector2(-100, 218)) as SeasonChangeOrb;
            // Both orbs sit at fixed world positions (-100, 218) and (-120, 218), not offset by
            // FirstBattlesOffset like the rest of the arena.
            xHydraBag.xRightOrb = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SeasonChangeOrb, new Vector2(-120, 218)) as SeasonChangeOrb;
            

            //Fight past these orbs, by the way...


            if (!SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.TranscendedShadowSlime))
            {
                // This whole block runs only while TranscendedShadowSlime is unset, and it ends
                // with a return, so the flower block below is skipped in that case.
                xShadowSlime = (SoG.Boss)SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Boss_ShadowSlime, new Vector2(-500, 0));
                // Home area in arena terms: x 124–520, y 101–306 relative to FirstBattlesOffset;
                // the terror weed uses the same rectangle.
                xShadowSlime.xBehaviour.recHomeRectangle = new Rectangle((int)FirstBattlesOffset.X + 124, (int)FirstBattlesOffset.Y + 101, 396, 205);
                xShadowSlime.bDropsAnyLoot = false;
                xShadowSlime.bInstantiateInNetwork = false;

                //Set the ol' animation (right now clamped but custom music)
                foreach(var view in Program.game.dixPlayers.Values)
                {
                    // Every player's render component gets the slime-prison animation set with the
                    // " Shadow" suffix.
                    Program.game._Animations_SetSlimePrisonAnimations(view.xEntity.xRenderComponent, " Shadow");
                }

                // The terror weed spawns at the same off-arena point as the slime.
                xTerrorWeed = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.TerrorWeed, new Vector2(-500, 0));
                xTerrorWeed.xBehaviour.recHomeRectangle = new Rectangle((int)FirstBattlesOffset.X + 124, (int)FirstBattlesOffset.Y + 101, 396, 205);
                xTerrorWeed.xBehaviour.bActive = false;
                // bDontAutoKillAt0HP keeps the weed from dying on its own at 0 HP.
                xTerrorWeed.bDontAutoKillAt0HP = true;
                xTerrorWeed.bDropsAnyLoot = false;

                (xTerrorWeed.xBehaviour as Behaviours.TerrorweedAI).SkipInit(true);
                (xTerrorWeed.xBehaviour as Behaviours.TerrorweedAI).bMirrorVersion = true;

                //Set custom HP
                xTerrorWeed.xBaseStats.iBaseMaxHP = 100000;
                // HP is set to 100000, then scaled for the current number of players before iHP is
                // filled from iMaxHP, so the weed starts at full scaled health.
                xTerrorWeed.xBehaviour.ScaleForMultiplayer(CAS.NumberOfPlayers);
                xTerrorWeed.xBaseStats.iHP = xTerrorWeed.xBaseStats.iMaxHP;
                // Example: difficulty 2 gives 140 + 50 = 190 attack.
                xTerrorWeed.xBaseStats.iBaseATK = 140 + CAS.DifficultySetting * 25;
                xTerrorWeed.bInstantiateInNetwork = false;

                //The two phasemen
                xPhaseManA = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PhaseMan, new Vector2(-500, 0)) as Boss;
                // The default behaviour from the enemy codex is replaced with the mirror version,
                // constructed around the same entity; later settings go to this new behaviour.
                xPhaseManA.xBehaviour = new Behaviours.PhasemanAI_MirrorVer(xPhaseManA);
                // Phasemen share a taller home area than the slime: y 151–395 and width 400
                // relative to FirstBattlesOffset.
                xPhaseManA.xBehaviour.recHomeRectangle = new Rectangle((int)FirstBattlesOffset.X + 124, (int)FirstBattlesOffset.Y + 151, 400, 244);
                xPhaseManA.bDropsAnyLoot = false;
                xPhaseManA.bExpAwarded = true;
                // With bDamageIneffective set, damage dealt to this phaseman has no effect.
                xPhaseManA.xBaseStats.bDamageIneffective = true;
                xPhaseManA.xBehaviour.bActive = false;
                xPhaseManA.xBaseStats.iBaseATK = 105 + CAS.DifficultySetting * 25;
                xPhaseManA.bInstantiateInNetwork = false;


                xPhaseManB = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PhaseMan, new Vector2(-500, 0)) as Boss;
                // The second phaseman gets the same mirror behaviour and stats, so the pair starts
                // identical apart from the flip below.
                xPhaseManB.xBehaviour = new Behaviours.PhasemanAI_MirrorVer(xPhaseManB);
                xPhaseManB.xBehaviour.recHomeRectangle = new Rectangle((int)FirstBattlesOffset.X + 124, (int)FirstBattlesOffset.Y + 151, 400, 244);
                xPhaseManB.bDropsAnyLoot = false;
                xPhaseManB.bExpAwarded = true;
                xPhaseManB.xBaseStats.bDamageIneffective = true;
                xPhaseManB.xBehaviour.bActive = false;
                // Attack is the same as phaseman A: 105 + 25 per difficulty step.
                xPhaseManB.xBaseStats.iBaseATK = 105 + CAS.DifficultySetting * 25;
                xPhaseManB.bInstantiateInNetwork = false;

                (xPhaseManA.xBehaviour as Behaviours.PhasemanAI_MirrorVer).PairPhasemen(xPhaseManB.xBehaviour as Behaviours.PhasemanAI_MirrorVer, true);


                // Every animation of phaseman B facing left or down is flipped horizontally, so
                // the pair looks mirrored.
                foreach (var anim in xPhaseManB.xRenderComponent.dixAnimations.Values)
                {
                    // The direction is compared as a byte because byAnimationDirection stores the
                    // enum as a byte.
                    if (anim.byAnimationDirection == (byte)AnimationState.AnimationDirections.EnumAnimationDirections_Left || anim.byAnimationDirection == (byte)AnimationState.AnimationDirections.EnumAnimationDirections_Down)
                        anim.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                }

                // Both phasemen start on the big-flag-down animation.
                xPhaseManA.xRenderComponent.SwitchAnimation((ushort)AnimationIDCodex.Boss_Phaseman.BIG_FLAG_DOWN);
                xPhaseManB.xRenderComponent.SwitchAnimation((ushort)AnimationIDCodex.Boss_Phaseman.BIG_FLAG_DOWN);

                //Both heads for Gundam spawn below the level for the nice entrance later.

                //Left hand!
                Enemy goLeftHand = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GundamHand, new Vector2(-500, 336));
                // A negative virtual height draws the hand below ground level; both hands and the
                // trash hands use -100.
                goLeftHand.xRenderComponent.fVirtualHeight = -100;
                //Right hand!
                Enemy goRightHand = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GundamHand, new Vector2(-500, 336));
                goRightHand.xRenderComponent.fVirtualHeight = -100;
                //Head!
                Enemy goHead = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GundamMain, new Vector2(-500, 195));
                // The head is moved to the Offset1 collider layer, the same layer as the floor
                // triggers and its own box collider set up later in this block.
                goHead.xCollisionComponent.ChangeColliderLayer(SoG.Utility.CreateIntMask((int)ColliderLayer.Offset1));

                // Arena-local home area x 140–498, y 150–291.
                goHead.xBehaviour.recHomeRectangle = new Rectangle((int)FirstBattlesOffset.X + 140, (int)FirstBattlesOffset.Y + 150, 358, 141);
                
                // None of the head-and-hands boss parts are network-instantiated.
                goLeftHand.bInstantiateInNetwork = goRightHand.bInstantiateInNetwork = goHead.bInstantiateInNetwork = false;

                xGundam = goHead as Boss;
                xGundamAI = goHead.xBehaviour as Behaviours.GundamHeadAI;
                // The mirror flag is set on the head AI before GiveBackpack, which runs on the
                // already flagged AI.
                xGundamAI.bMirrorVer = true;
                // Missiles target an arena-local rectangle x 157–484, y 155–286.
                xGundamAI.recMissileTargetRec = new Rectangle((int)(FirstBattlesOffset.X + 157), (int)(FirstBattlesOffset.Y + 155), 327, 131);
                xGundamAI.GiveBackpack();



                //Stats and animations:
                goHead.xBaseStats.iBaseMaxHP = 90000;
                // Example: 2 players give a multiplier of 0.3 + 1.4 = 1.7 on the 90000 base.
                goHead.xBaseStats.fMaxHPMultiplier = 0.3f + 0.7f*CAS.NumberOfPlayers;
                // Filled after iBaseMaxHP and fMaxHPMultiplier are both set.
                goHead.xBaseStats.iHP = goHead.xBaseStats.iMaxHP;
                goHead.xBaseStats.iBaseATK = 50 + CAS.DifficultySetting * 10;

                // Both hands lose every collider group, not just combat, and are made untargetable
                // below.
                goLeftHand.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                goRightHand.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

                goLeftHand.xBaseStats.bUntargetable = true;
                goRightHand.xBaseStats.bUntargetable = true;

                // Example: difficulty 1 gives 32000 base HP; with 2 players the multiplier is 0.6
                // + 0.8 = 1.4.
                goRightHand.xBaseStats.iBaseMaxHP = 30000 + CAS.DifficultySetting * 2000;
                goRightHand.xBaseStats.fMaxHPMultiplier = 0.6f + 0.4f * CAS.NumberOfPlayers;
                goRightHand.xBaseStats.iHP = goRightHand.xBaseStats.iMaxHP;

                // Only the right hand's stats are set; the left hand takes them by assignment a
                // few lines down.
                goRightHand.xBaseStats.iBaseATK = 100 + CAS.DifficultySetting * 20;
                

                // Both hands are tinted the same dark grey (55, 55, 55), and bAllowColorChange is
                // enabled on each.
                goLeftHand.xRenderComponent.cColor =  (goRightHand.xRenderComponent.cColor = new Color(55, 55, 55));
                goLeftHand.bAllowColorChange = true;
                goRightHand.bAllowColorChange = true;

                //AI and related graphical stuff:
                xGundamBag.xHead = goHead.xBehaviour as Behaviours.GundamHeadAI;
                // The hand AIs are reached through the boss entities' behaviours and cast; a hand
                // whose behaviour was not a GundamHandAI would leave these null.
                xGundamBag.xLeftHand = goLeftHand.xBehaviour as Behaviours.GundamHandAI;
                xGundamBag.xRightHand = goRightHand.xBehaviour as Behaviours.GundamHandAI;

                // Dynamic-environment IDs 8 and 9 are reserved for the two hands' phase plates.
                xGundamBag.xLeftHand.iPhasePlateReservedDynamicID = 8;
                xGundamBag.xRightHand.iPhasePlateReservedDynamicID = 9;

                // The pool is set to 10, just past the two reserved IDs, so later dynamic
                // environments do not get 8 or 9.
                DynamicEnvironment.iIDPool = 10;

                (goHead.xBehaviour as Behaviours.GundamHeadAI).xLeftHand = goLeftHand.xBehaviour as Behaviours.GundamHandAI;
                (goHead.xBehaviour as Behaviours.GundamHeadAI).xRightHand = goRightHand.xBehaviour as Behaviours.GundamHandAI;

                // Both hands stop at the same height, FirstBattlesOffset.Y + 330.
                xGundamAI.xLeftHand.fStopHandAtY = (xGundamAI.xRightHand.fStopHandAtY = FirstBattlesOffset.Y + 330);


                (goRightHand.xBehaviour as Behaviours.GundamHandAI).xHead = goHead.xBehaviour as Behaviours.GundamHeadAI;
                (goLeftHand.xBehaviour as Behaviours.GundamHandAI).xHead = goHead.xBehaviour as Behaviours.GundamHeadAI;

                (goLeftHand.xBehaviour as Behaviours.GundamHandAI).bIsRightHand = false;
                // The left hand is marked as the left one and put into its move animation before
                // its stats are replaced.
                goLeftHand.xRenderComponent.SwitchAnimation((ushort)AnimationIDCodex.Boss_Gundam_Hand.MOVE, Animation.CancelOptions.IgnoreIfPlaying);
               
                //Shield stats for the left hand are not enough. Set them to the right hand's stats
                goLeftHand.xBaseStats = goRightHand.xBaseStats;


                //And the phase plates
                xGundamAI.xLeftHand.v2PhaseShiftPlatePos = FirstBattlesOffset + new Vector2(252, 164);
                // The plates sit 141 pixels apart at arena-local x 252 and 393, the same x values
                // as the invisible helper plates further down.
                xGundamAI.xRightHand.v2PhaseShiftPlatePos = FirstBattlesOffset + new Vector2(393, 164);

                // Both hands use their mirror-version behaviour.
                xGundamAI.xLeftHand.bIsMirrorVersion = xGundamAI.xRightHand.bIsMirrorVersion = true;


                // Left hand's arena-local home area is x 132–289; the right hand's, next line, is
                // x 358–506; both have height 147 from y 150.
                goLeftHand.xBehaviour.recHomeRectangle = new Rectangle((int)(FirstBattlesOffset.X + 132), (int)(FirstBattlesOffset.Y + 150), 157, 147);
                goRightHand.xBehaviour.recHomeRectangle = new Rectangle((int)(FirstBattlesOffset.X + 358), (int)(FirstBattlesOffset.Y + 150), 148, 147);


                //Now the elmevo hands that come out of the trashcans
                Enemy leftTrashHand = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boss_ElmevoHAND_GundamVer, new Vector2(-500, 336));
                // The trash hands start below ground like the main hands.
                leftTrashHand.xRenderComponent.fVirtualHeight = -100;
                (leftTrashHand.xBehaviour as Behaviours.ElmevoHandAI).bGundamVersion = true;
                leftTrashHand.bInstantiateInNetwork = false;

                Enemy rightTrashHand = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boss_ElmevoHAND_GundamVer, new Vector2(-500, 336));
                // Same setup as the left trash hand.
                rightTrashHand.xRenderComponent.fVirtualHeight = -100;
                (rightTrashHand.xBehaviour as Behaviours.ElmevoHandAI).bGundamVersion = true;
                rightTrashHand.bInstantiateInNetwork = false;


                // Arena-local points passed: (475 + 84, 305 − 82) = (559, 223) and (−1 + 84, 305 −
                // 82) = (83, 223).
                xGundamAI.SetUpElmevoHands(leftTrashHand, rightTrashHand, 
                    FirstBattlesOffset + new Vector2(475, 305) + new Vector2(84, -82), 
                    FirstBattlesOffset + new Vector2(-1, 305) + new Vector2(84, -82));

                // Example: difficulty 1 gives 140 attack for each trash hand.
                rightTrashHand.xBaseStats.iBaseATK = 120 + CAS.DifficultySetting * 20;
                leftTrashHand.xBaseStats.iBaseATK = 120 + CAS.DifficultySetting * 20;

                //Set left damage to hit right hand for lulz
                rightTrashHand.xBaseStats.xDealDamageToThisInstead = (leftTrashHand.xBaseStats.xDealDamageToThisInstead = goRightHand.xBaseStats);

                //Set left hand thing to get hits from right function as well
                rightTrashHand.lxOnHitByAttackDelegates.Add(new DeligateEntity.OnHitByAttackDelegate(goRightHand.xBehaviour.OnHitByAttack)); //lul
                // Both trash hands forward hits to the right hand's OnHitByAttack, so a hit on
                // either one also runs the right hand's hit handling.
                leftTrashHand.lxOnHitByAttackDelegates.Add(new DeligateEntity.OnHitByAttackDelegate(goRightHand.xBehaviour.OnHitByAttack));


                //Lul more pain
                DynamicEnvironment denvHelperLeft = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PhasePlate, Vector2.Zero + FirstBattlesOffset + new Vector2(252, 49));
                // Both helper plates use animation 4 with alpha 0, so they exist in the world
                // without being visible.
                denvHelperLeft.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                denvHelperLeft.xRenderComponent.fAlpha = 0;
                DynamicEnvironment denvHelperRight = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PhasePlate, Vector2.Zero + FirstBattlesOffset + new Vector2(393, 49));
                denvHelperRight.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                denvHelperRight.xRenderComponent.fAlpha = 0;



                // Floor triggers, 91 × 55 each at arena-local y 27, switch matching entities to
                // the Offset1 layer; the right one starts 137 pixels further right, at x 349.
                ColliderLayerSwitchTrigger trigLeftFloor = new ColliderLayerSwitchTrigger(
                    SoG.Utility.CreateIntMask((int)ColliderLayer.Offset1),
                    new BoxCollider(
                        new Rectangle((int)(FirstBattlesOffset.X + 212), (int)(FirstBattlesOffset.Y + 27), 91, 55)) );
                // Kept in lxGundamColSwitchTriggers along with the two below.
                lxGundamColSwitchTriggers.Add(trigLeftFloor);
                // bIgnoreEnemies is set, so enemies do not cause a layer switch.
                trigLeftFloor.bIgnoreEnemies = true;
                ColliderLayerSwitchTrigger trigRightFloor = new ColliderLayerSwitchTrigger(
                    SoG.Utility.CreateIntMask((int)ColliderLayer.Offset1),
                    new BoxCollider(
                        new Rectangle((int)(FirstBattlesOffset.X + 212 + 137), (int)(FirstBattlesOffset.Y + 27), 91, 55)));
                lxGundamColSwitchTriggers.Add(trigRightFloor);
                trigRightFloor.bIgnoreEnemies = true;

                //Entity-only triggerz
                ColliderLayerSwitchTrigger trigEntities = new ColliderLayerSwitchTrigger(
                    SoG.Utility.CreateIntMask((int)ColliderLayer.Offset2),
                    new BoxCollider(
                        new Rectangle((int)(FirstBattlesOffset.X + 136), (int)(FirstBattlesOffset.Y + 150), 401, 143)));
                // This wider trigger, 401 × 143 from arena-local (136, 150), switches to Offset2
                // instead of Offset1.
                lxGundamColSwitchTriggers.Add(trigEntities);
                trigEntities.bIgnoreEnemies = true;


                // The jump-down areas are 29 × 12 at arena-local x 238 and 379 on y 66, both using
                // the Offset2 mask and FirstBattlesOffset.Y + 165.
                JumpDown jdL = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.JumpDown, Vector2.Zero) as JumpDown;
                jdL.SetInfo(new Rectangle((int)(FirstBattlesOffset.X + 238), (int)(FirstBattlesOffset.Y + 66), 29, 12),
                    SoG.Utility.CreateIntMask((int)ColliderLayer.Offset2), 0, (int)FirstBattlesOffset.Y + 165, 2);

                (goHead.xBehaviour as Behaviours.GundamHeadAI).xLeftJumpDown = jdL;
                // Starts inactive and is also linked to the head AI, so the jump-down does nothing
                // until switched on.
                jdL.bActive = false;
                lxGundamJumpDowns.Add(jdL);

                JumpDown jdR = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.JumpDown, Vector2.Zero) as JumpDown;
                jdR.SetInfo(new Rectangle((int)(FirstBattlesOffset.X + 379), (int)(FirstBattlesOffset.Y + 66), 29, 12),
                    SoG.Utility.CreateIntMask((int)ColliderLayer.Offset2), 0, (int)FirstBattlesOffset.Y + 165, 2);

                (goHead.xBehaviour as Behaviours.GundamHeadAI).xRightJumpDown = jdR;
                // The right jump-down mirrors the left one and also starts inactive.
                jdR.bActive = false;
                lxGundamJumpDowns.Add(jdR);


                //Now the head's own collider
                BoxCollider bxCollider = new BoxCollider( new Rectangle((int)(FirstBattlesOffset.X + 284), (int)(FirstBattlesOffset.Y + 21), 77, 83) );
                // The head's own 77 × 83 box sits on the Offset1 layer, and it is stored in
                // colGundamHeadCollider.
                bxCollider.ibitLayers = SoG.Utility.CreateIntMask((int)ColliderLayer.Offset1);
                colGundamHeadCollider = bxCollider;

                // The pool is raised to 100 at the end of this branch.
                DynamicEnvironment.iIDPool = 100;

                // Returning here skips the power-flower block entirely.
                return;
            }
            

            //Flower back thingy
            if(!CAS.Flags.Contains(FlagCodex.FlagID.TranscendedPowerFlower))
            {
                // Reached only when TranscendedShadowSlime is already set; this block further
                // requires TranscendedPowerFlower to be unset.
                xPowerFlower = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge, new Vector2(-500, 207)) as Boss;
                (xPowerFlower.xBehaviour as Behaviours.PoisonFlowerAI).bInstaIntoLaserLmao = true;
                (xPowerFlower.xBehaviour as Behaviours.PoisonFlowerAI).bActive = false;
                (xPowerFlower.xBehaviour as Behaviours.PoisonFlowerAI).fGrowProgress = 0.9f;
                xPowerFlower.bExpAwarded = true;
                xPowerFlower.bDropsAnyLoot = false;
                xPowerFlower.xCollisionComponent.DeactivateGroup((CollisionComponent.ColliderGroup.Combat));
                xPowerFlower.xBaseStats.bUntargetable = true;
                // Example: difficulty 2 gives 170 attack.
                xPowerFlower.xBaseStats.iBaseATK = 120 + CAS.DifficultySetting * 25;
                xPowerFlower.xRenderComponent.SwitchAnimation((ushort)AnimationIDCodex.MtBloom_PoisonFlower.IDLE);

                // The exploding-flower spawner uses one rectangle as both home and spawn area:
                // arena-local x 176–470, y 120–293.
                RogueSpawnExplodingFlowers xSpawnFlowers = new RogueSpawnExplodingFlowers();
                xSpawnFlowers.recHomeRectangle = (xSpawnFlowers.recSpawnRectangle = new Rectangle((int)FirstBattlesOffset.X + 176, (int)FirstBattlesOffset.Y + 120, 294, 173));
                xSpawnFlowers.iDelayBeforeSpawnStart = 100;
                xSpawnFlowers.iSpawnEvery = 75;
                xSpawnFlowers.iATK = 110 + CAS.DifficultySetting * 20;
                // Added inactive, so no flowers spawn until it is switched on.
                xSpawnFlowers.bActive = false;
                Program.game._EntityMaster_AddBagman(xSpawnFlowers, 5);

                // The temple guardian is set up the same way as the flower: inactive, mirror
                // version, combat colliders off, no loot, untargetable.
                xTessen = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss, new Vector2(-500, 100)) as Boss;
                xTessen.xBehaviour.bActive = false;
                xTessen.xBaseStats.iBaseATK = 140 + CAS.DifficultySetting * 20;
                (xTessen.xBehaviour as Behaviours.TempleGuardianAI).bMirrorVersion = true;
                xTessen.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xTessen.bExpAwarded = true;
                xTessen.bDropsAnyLoot = false;
                xTessen.xBaseStats.bUntargetable = true;

                //Mimic Jump when that's done as well

                xMimicFakeBag = new MirrorMimicJumpBagman();
                // The mimic's shockwave uses spell ID 100, and the global spell ID pool then moves
                // to 200, above it.
                xMimicFakeBag.iShockwaveSpellID = 100;
                ISpellInstance.iIDPool = 200;
                // SetBoth places the owner at arena-local (−250, 132).
                xMimicFakeBag.xOwner.xTransform.SetBoth(FirstBattlesOffset + new Vector2(-250, 132));
                xMimicFakeBag.iShockwaveDamage = 115;
                Program.game._EntityMaster_AddBagman(xMimicFakeBag, 6);

                // The four jump targets are the corners of an arena-local rectangle spanning x
                // 199–447 and y 132–281.
                xMimicFakeBag.PrepareUltraJumpFiesta(new List<Vector2>() {
                        FirstBattlesOffset + new Vector2(447, 132),
                        FirstBattlesOffset + new Vector2(446, 281),
                        FirstBattlesOffset + new Vector2(199, 281),
                        FirstBattlesOffset + new Vector2(199, 132),
                });
                // MimicJumpsFinished runs when the jump sequence ends.
                xMimicFakeBag.delRunOnFinish = MimicJumpsFinished;

                //Ppl vs Ferrets

                xFerretBag = new MirrorBattleBlackFerretsBagman();
                Program.game._EntityMaster_AddBagman(xFerretBag, 7);

                // This festival bagman is only created here and is not added to the entity master;
                // it is handed to the Freddy and Teddy AIs below.
                FestivalBlackFerretsBattleBagman xFerretFakeBagman = new FestivalBlackFerretsBattleBagman();

                // Teddy uses local spell IDs from 200, and Freddy's pool is set to 250, 50 higher.
                xFerretFakeBagman.iLocalSpellIDPool = 200;

                //Freddy, Teddy, Vilya
                ISpellInstance.iIDPool = 300;

                // Freddy, Teddy and Vilya spawn at fixed world positions (410, 140), (370, 140)
                // and (390, 160), not offset by FirstBattlesOffset.
                xFreddy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Freddy, new Vector2(410, 140));
                xFreddy.xBehaviour = new Behaviours.TediBrawler_MK2(xFreddy);
                xFreddy.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xFreddy.xBaseStats.bUntargetable = true;
                xFreddy.xBaseStats.bDamageIneffective = true;
                // Assigning through the indexer replaces any existing entry for Fred in
                // denxNamedEntities rather than throwing.
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fred] = xFreddy;
                xFreddy.bInstantiateInNetwork = false;
                xFreddy.xRenderComponent.SwitchAnimation((ushort)AnimationIDCodex.Boss_YT_Fred.IDLE);

                //Stats & AI
                //Not that it'll be important, but, also copy the version changes from the festivalbattle AI
                xFreddy.xBehaviour.bActive = false;
                // A flat 150 attack, not scaled by difficulty unlike most foes here.
                xFreddy.xBaseStats.iBaseATK = 150;
                (xFreddy.xBehaviour as Behaviours.TediBrawler_MK2).xBagman = xFerretFakeBagman;
                (xFreddy.xBehaviour as Behaviours.TediBrawler_MK2).iLocalSpellIDPool = (ushort)(xFerretFakeBagman.iLocalSpellIDPool + 50);

                xTeddy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Teddy, new Vector2(370, 140));
                xTeddy.xBehaviour = new Behaviours.TediBrawler_MK2(xTeddy);
                xTeddy.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xTeddy.xBaseStats.bUntargetable = true;
                xTeddy.xBaseStats.bDamageIneffective = true;
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Teddy] = xTeddy;
                xTeddy.bInstantiateInNetwork = false;
                xTeddy.xRenderComponent.SwitchAnimation((ushort)AnimationIDCodex.Boss_YT_Teddy.IDLE);

                //Stats & AI
                //Not that it'll be important, but, also copy the version changes from the festivalbattle AI
                xTeddy.xBehaviour.bActive = false;
                // Teddy also has a flat 150 attack.
                xTeddy.xBaseStats.iBaseATK = 150;
                (xTeddy.xBehaviour as Behaviours.TediBrawler_MK2).xBagman = xFerretFakeBagman;
                (xTeddy.xBehaviour as Behaviours.TediBrawler_MK2).iLocalSpellIDPool = xFerretFakeBagman.iLocalSpellIDPool;

                xVilya = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Vilya, new Vector2(390, 160));
                // The codex behaviour is replaced with VilyaTheSecond before any other setting.
                xVilya.xBehaviour = new Behaviours.VilyaTheSecond(xVilya);
                //Money thing
                xVilya.iBonusMoney = 100;
                xVilya.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xVilya.xBaseStats.bUntargetable = true;
                xVilya.xBaseStats.bDamageIneffective = true;
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Vilya] = xVilya;
                // Vilya is inactive and cannot be hit, like Freddy and Teddy.
                xVilya.xBehaviour.bActive = false;
                xVilya.bInstantiateInNetwork = false;
                xVilya.xRenderComponent.SwitchAnimation((ushort)AnimationIDCodex.VilyaTheSecond.IDLE);

                //Pass AI pointers to fake bag
                xFerretBag.xFreddyAI = xFreddy.xBehaviour as Behaviours.TediBrawler_MK2;
                // The ferret bagman gets the three replaced behaviours, cast to their concrete
                // types.
                xFerretBag.xTeddyAI = xTeddy.xBehaviour as Behaviours.TediBrawler_MK2;
                xFerretBag.xVilyaAI = xVilya.xBehaviour as Behaviours.VilyaTheSecond;




                //Polarn and the throw
                xDalbedex = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Main_Polarn, new Vector2(-400, 100));
                // The Polarn NPC is registered under Main_Polarn and held in xDalbedex, with every
                // collider group off.
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn] = xDalbedex;
                xDalbedex.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

                // A looping 4 × 3 frame projectile animation from the Teddy throw sheet, with its
                // origin at (23, 18).
                Animation anmThrowInProgress = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Teddy/Throw/Projectile"), new Vector2(23, 18), 4, 3, 47, 36, 0, 0, 28, Animation.LoopSettings.Looping);
                // The looping throw effect is stored in xDalbedexThrow at (−500, 0).
                xDalbedexThrow = Program.game._EffectMaster_AddEffect( SortedAnimated.CreateChameleon(new Vector2(-500, 0), anmThrowInProgress) );
            }
        }
    }
}
