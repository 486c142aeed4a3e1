/*
 * Stages an NPC sliding down a rope into the room, then serves scripted steps for a fade and a
 * level switch. InitSpawn creates the NPC on its landing spot but drawn 200 pixels higher, with
 * movement collision off, and sets iSpawnState to 1; until then Update only counts frames. Update
 * runs three counter-driven states. The first waits, plays a cue and spawns the rope; the second
 * speeds the NPC's draw offset back to zero; the third raises dust, allows interaction and moves
 * the rope. OnInstruction fades in a black screen (1), fades in a caption image (2) or switches
 * level (3).
 */
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG.Modding;
using Watchers;
using Microsoft.Xna.Framework.Audio;

namespace Bagmen
{
    public class ArchieRoomHelperBagman : Bagman
    {
        public SortedAnimated xRope;
        public NPC xArchie;
        public Vector2 v2LandingPos;
        public int iSpawnState;
        public int iCounter;
        public void InitSpawn(Vector2 v2LandingPos)
        {
            // The NPC is created off to the side and then moved with SetBoth to the landing
            // position. The same instance is stored below as the level's named entity for its
            // type, so lookups by that type reach it.
            xArchie = Program.game._EntityMaster_AddNPC(50001, NPCCodex.NPCTypes.MtBloom_Adventurer, new Vector2(-100, -100));
            this.v2LandingPos = v2LandingPos;
            xArchie.xTransform.SetBoth(v2LandingPos);
            // Only the drawing is lifted, since the transform already sits on the landing spot;
            // state 2 brings this offset from -200 up to 0.
            xArchie.xRenderComponent.v2OffsetRenderPos.Y = -200;
            // Movement colliders stay off during the drop and are turned back on when the fall
            // ends in state 2.
            xArchie.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
            xArchie.bIsInteractable = false;
            xArchie.xRenderComponent.SwitchAnimation((ushort)Animations._Archie_RopeFall);
            Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.MtBloom_Adventurer] = xArchie;

            iSpawnState = 1;
        }
        public override void OnAdd()
        {
        }
        public override void Update()
        {
            // InitSpawn does not reset iCounter, so the frame numbers in state 1 count from the
            // bagman's first Update.
            iCounter++;
            if (iSpawnState == 1)
            {
                int iMadeUp1 = 80;
                int iMadeUp2 = 44;
                // With iMadeUp1 at 80, the cue plays on frame 68, twelve frames before the rope
                // appears; state 2 starts on frame 124.
                if (iCounter == iMadeUp1 - 12)
                    CAS.SoundSystem.PlayInterfaceCue("archie_appears");
                if (iCounter == iMadeUp1)
                {
                    Vector2 v2OffPos = new Vector2(88, 205) + new Vector2(-1, 16);
                    Dictionary<ushort, Animation> dixAnimations = new Dictionary<ushort, Animation>();
                    dixAnimations[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Mt Bloom/Adventurer/RopeSlide/Rope"), v2OffPos, 4, 18, 101, 205, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    xRope = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2LandingPos, 0, dixAnimations));
                    // The rope animation clamps on its last frame, and keeping the effect alive
                    // lets state 3 keep moving it afterwards.
                    xRope.bDestroyAtEnd = false;
                }
                if (iCounter == iMadeUp1 + iMadeUp2)
                {
                    iSpawnState = 2;
                    iCounter = 0;
                }
            }
            else if (iSpawnState == 2)
            {
                // The step grows by 0.1 each frame (1.1, 1.2, 1.3 and so on), so after n frames
                // the offset has risen by n + n(n+1)/20. That passes 200 on frame 54, and the
                // clamp below removes the overshoot.
                xArchie.xRenderComponent.v2OffsetRenderPos.Y += 1 + (iCounter / 10.0f);
                if (xArchie.xRenderComponent.v2OffsetRenderPos.Y >= 0.0f)
                {
                    xArchie.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    xArchie.xRenderComponent.SwitchAnimation((ushort)Animations._Archie_RopeIdle);
                    xArchie.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                    iSpawnState = 3;
                    iCounter = 0;
                }
            }
            else if (iSpawnState == 3)
            {
                // Four frames after landing, ten ground-smoke puffs leave the NPC in random
                // directions at speeds between 0.5 and 1.5.
                if (iCounter == 4)
                    for (int i = 0; i < 10; i++)
                    {
                        _Effect_MovingAnimated part = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xArchie.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (0.5f + (float)CAS.RandomInVisual.NextDouble() * 1.0f), 90, 20, 0.93f));
                        part.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                    }
                if (iCounter == 20)
                    xArchie.bIsInteractable = true;
                // The rope's offset grows by 1 per frame on frames 20 to 39, a 20-pixel dip, then
                // drops by 2 per frame from frame 40 on with no stopping point.
                if (iCounter >= 40)
                    xRope.xRenderComponent.v2OffsetRenderPos.Y += -2;
                else if (iCounter >= 20)
                    xRope.xRenderComponent.v2OffsetRenderPos.Y += 1;
            }
        }
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 1)
            {
                // Instruction 1 registers a full-screen black overlay at alpha 0 and hands it to a
                // FadeInRenderComponent watcher.
                OverlayRenderComponent xOvRC = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                xOvRC.fAlpha = 0;
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xOvRC);
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xOvRC, 60, 1, 0), true);
            }
            else if (byInstructionID == 2)
            {
                StaticRenderComponent xRC = new StaticRenderComponent(RenderMaster.xLocalizedTextures.txArcadeMode_Build_AWhileLater, new TransformComponent(new Vector2(640, 360) / 2));
                // The caption is centred on the 640 by 360 screen and gets its own Camera instance
                // rather than the world camera.
                xRC.xCamera = new Camera();
                xRC.fAlpha = 0.0f;
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xRC);
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xRC, 30, 1f, 0.0f), true);
            }
            else if (byInstructionID == 3 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {

                // The stored ArchieDir value plus one becomes the entry code, so a stored 2 enters
                // with code 3. Network clients skip this branch and leave the switch to the other
                // roles.
                byte byEntryCode = (byte)(Program.game.xGameSessionData.dsfArbitraryPersistentValues["ArchieDir"] + 1);
                Program.GetTheGame()._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_TestMoset), byEntryCode);
            }
        }
    }
}
