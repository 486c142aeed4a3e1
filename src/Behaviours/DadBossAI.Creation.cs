/*
 * Builds the boss's five floating artifacts (Gauntlet, Amulet, Crown, Bracelet and Brand sword)
 * when the behaviour is created, then their shadows and the watchers that carry them around the
 * boss. Each artifact is an effect made from its own ushort-keyed animation table. In that table,
 * TriggerAtEnd PlayAnimation instructions chain one entry to the next, and an entry that plays
 * itself loops. Order matters: the artifacts come first because the shadows take their transforms,
 * and the shadows come before the watchers that receive them. Artifacts, artifact shadows and
 * watchers are stored in fields of the partial class, so other members reach them there.
 */
using System.Collections.Generic;
using SoG;
using Watchers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    public partial class DadBossAI : EnemyBehaviour
    {

        /// <summary>
        /// Reads xOwner's transform and render component, so the owner has to be attached before
        /// this runs. Every texture is loaded through CAS.RegionContent. Each artifact and watcher
        /// is handed to Program.game's effect and watcher lists as well as kept in a field.
        /// </summary>
        public override void OnCreation()
        {
            #region Levitation + artifacts
            // This first table becomes the Gauntlet's. The same variable is later pointed at a
            // fresh table for each of the other artifacts.
            Dictionary<ushort, Animation> dAnimations = new Dictionary<ushort, Animation>();


            // Each artifact keeps its own animation dictionary, keyed by ushort. The first
            // Animation argument repeats the key. Entries 60 and 61 are the shared Fall pair found
            // on every artifact but the Bracelet.
            dAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/Idle"), new Vector2(7f, 7f), 4, 1, 15, 11, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // The seventh and eighth arguments are animation 0's swapped (11, 15 against 15, 11).
            // This entry also loads the Rotated sheet instead of Idle.
            dAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/Rotated"), new Vector2(7f, 7f), 4, 1, 11, 15, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // The StopLightning chain always falls back to animation 4. Both 2 and 4 play 4 at
            // their end, which makes 4 loop on itself. Animation 6 is the only way out, back to 1,
            // the rotated idle.
            dAnimations[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/StopLightning"), new Vector2(6f, 17f), 4, 8, 17, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4))});
            // Jumps to frame 9 and has no end instruction, so nothing chains out of 3. Code has to
            // switch away from it.
            dAnimations[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/StopLightning"), new Vector2(6f, 17f), 4, 14, 17, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 9))});
            // Starts at frame 6 and ends by playing 4, so this entry leads into the lightning loop
            // instead of stopping on its last frame.
            dAnimations[4] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/StopLightning"), new Vector2(6f, 17f), 4, 7, 17, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 6)),  new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4))});
            // Jumps to frame 8, the same number as its sixth argument. It has no end instruction,
            // so like 3 it is left only by an explicit switch.
            dAnimations[5] = new Animation(5, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/StopLightning"), new Vector2(6f, 17f), 4, 8, 17, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 8))});
            // Starts at frame 15, later than any other StopLightning entry. Switching straight to
            // 1 instead of through 6 skips these frames.
            dAnimations[6] = new Animation(6, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/StopLightning"), new Vector2(6f, 17f), 4, 17, 17, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 15)),  new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))});

            //Snap fingers
            dAnimations[10] = new Animation(10, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/Snap"), new Vector2(11f, 12f), 4, 10, 24, 20, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Both instructions fire at the start, so the finger-snap sound plays at the same
            // moment as the jump to frame 11.
            dAnimations[11] = new Animation(11, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/Snap"), new Vector2(11f, 12f), 4, 15, 24, 20, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 11)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "Dad_FingerSnap"))});
            // Each snap entry's start frame is one past the previous entry's sixth argument (10
            // then 11, 15 then 16). No instruction chains 10 into 11 or 11 into 12, so code picks
            // each step, and only 12 hands back to 1.
            dAnimations[12] = new Animation(12, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/Snap"), new Vector2(11f, 12f), 4, 22, 24, 20, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 16)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))});

            //Fireball waving
            dAnimations[20] = new Animation(20, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/MagicB"), new Vector2(10f, 14f), 4, 10, 19, 23, 0, 0, 17, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);

            // Jumps to frame 11, one past 20's sixth argument of 10. It has no end instruction, so
            // the wave only continues when code switches to 22, which then chains to 23 and back
            // to 1 by itself.
            dAnimations[21] = new Animation(21, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/MagicB"), new Vector2(10f, 14f), 4, 17, 19, 23, 0, 0, 17, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 11))});

            // The 140-tick trigger moves on to 23 whether or not 22 has reached its last frame.
            dAnimations[22] = new Animation(22, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/MagicB"), new Vector2(10f, 14f), 4, 25, 19, 23, 0, 0, 17, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 18)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerOnceAfterXTicks, 140), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 23)) } );
            // Entered from 22 after 140 ticks through TriggerOnceAfterXTicks, not at the end of
            // 22. It then finishes the wave and returns the Gauntlet to animation 1.
            dAnimations[23] = new Animation(23, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/MagicB"), new Vector2(10f, 14f), 4, 34, 19, 23, 0, 0, 17, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] {
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 26)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)) } );

            //Meteor falling
            dAnimations[24] = new Animation(24, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/MagicMeteor"), new Vector2(8f, 17f), 4, 10, 17, 29, 0, 0, 24, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Same layout as 21 on the meteor sheet: it jumps to frame 11, one past 24's sixth
            // argument of 10, and has no end instruction.
            dAnimations[25] = new Animation(25, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/MagicMeteor"), new Vector2(8f, 17f), 4, 19, 17, 29, 0, 0, 24, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 11))});

            // Jumps to frame 20 like 27 but carries 24 as its sixth argument where 27 carries 20.
            // This is the meteor exit that returns the Gauntlet to rest.
            dAnimations[26] = new Animation(26, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/MagicMeteor"), new Vector2(8f, 17f), 4, 24, 17, 29, 0, 0, 24, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 20)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))});
            // Shares its start frame with 26 but ends in 28 instead of 1. Animation 28 restarts at
            // frame 3 and ends without a follow-up, leaving the Gauntlet clamped on its last
            // frame.
            dAnimations[27] = new Animation(27, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/MagicMeteor"), new Vector2(8f, 17f), 4, 20, 17, 29, 0, 0, 24, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 20)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 28))});
            dAnimations[28] = new Animation(28, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/MagicMeteor"), new Vector2(8f, 17f), 4, 10, 17, 29, 0, 0, 24, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 3))});

            //Fireball throwing
            dAnimations[30] = new Animation(30, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/MagicB"), new Vector2(10f, 14f), 4, 17, 19, 23, 0, 0, 17, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] {
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 13)) } );


            //Sword grab
            dAnimations[40] = new Animation(40, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/SwordGrab"), new Vector2(12f, 10f), 4, 5, 48, 21, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Starts at frame 6, one past 40's sixth argument of 5. No end instruction, so code
            // must move it on to 42.
            dAnimations[41] = new Animation(41, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/SwordGrab"), new Vector2(12f, 10f), 4, 11, 48, 21, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 6))});

            // Animation 42 plays itself again at its end, so the sword-grab hold loops until code
            // switches the Gauntlet to something else.
            dAnimations[42] = new Animation(42, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/SwordGrab"), new Vector2(12f, 10f), 4, 13, 48, 21, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 12)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 42))});
            // Starts at frame 14, one past 42's sixth argument of 13. Switching here is what
            // breaks the 42 self-loop, but 43 itself has no end instruction.
            dAnimations[43] = new Animation(43, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/SwordGrab"), new Vector2(12f, 10f), 4, 18, 48, 21, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 14))});

            // Starts at frame 19, one past 43's sixth argument of 18. It is the only sword-grab
            // entry that hands the Gauntlet back to animation 1 on its own.
            dAnimations[44] = new Animation(44, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/SwordGrab"), new Vector2(12f, 10f), 4, 24, 48, 21, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 19)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))} );

            //Fall
            dAnimations[60] = new Animation(60, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/Fall"), new Vector2(9f, 39f), 4, 1, 18, 42, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Starts at frame 2, one past 60's sixth argument of 1. It has no end instruction, so
            // a fall finishes clamped. Every artifact with a Fall pair builds it with these same
            // numbers.
            dAnimations[61] = new Animation(61, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/Fall"), new Vector2(9f, 39f), 4, 15, 18, 42, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1]{ new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2))});

            // Artifacts are first placed at x + 10000, far from the play area; their watchers set
            // the real positions relative to the boss. The added vector is the position inside
            // that offset space.
            xArtifact_Gauntlet = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(10000, 0f) + new Vector2(301, 209), 0, dAnimations));
            // Artifacts must outlive their clamped animations, so end-of-animation destruction is
            // turned off.
            xArtifact_Gauntlet.bDestroyAtEnd = false;
            // The Gauntlet and Amulet both use 20 and the Crown 10. The Bracelet and Sword set no
            // virtual height here and shift their drawing with v2OffsetRenderPos instead.
            xArtifact_Gauntlet.xRenderComponent.fVirtualHeight = 20f;
            // Animation 1 on the Gauntlet is the rotated idle, the resting state every lightning
            // and attack chain returns to.
            xArtifact_Gauntlet.xRenderComponent.AsAnimated().SwitchAnimation(1);

            #region  NECKLACE
            // A new dictionary is assigned rather than clearing the old one, so the instance
            // already passed to CreateChameleon for the Gauntlet is left as it was.
            dAnimations = new Dictionary<ushort, Animation>();
            // No SwitchAnimation call is made for the Amulet in this method, unlike the Gauntlet
            // and Sword.
            dAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Amalet/Idle"), new Vector2(5f, 13f), 4, 1, 12, 18, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // The spin returns to the idle, animation 0, when it ends.
            dAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Amalet/Spin"), new Vector2(9f, 13f), 4, 18, 19, 18, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))});
            // Same frame numbers as the Gauntlet's Fall pair but its own sheet, Vector2 (9, 41)
            // and size 19 by 48.
            dAnimations[60] = new Animation(60, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Amalet/Fall"), new Vector2(9f, 41f), 4, 1, 19, 48, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // As with every Fall pair, 61 jumps to frame 2 and has no end instruction.
            dAnimations[61] = new Animation(61, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Amalet/Fall"), new Vector2(9f, 41f), 4, 15, 19, 48, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1]{ new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2))});

            // In the same offset space as the Gauntlet; (338, 208) lies 37 units right of and 1
            // unit above the Gauntlet's (301, 209).
            xArtifact_Amulet = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(10000, 0f) + new Vector2(338f, 208f), 0, dAnimations));
            xArtifact_Amulet.bDestroyAtEnd = false;
            xArtifact_Amulet.xRenderComponent.fVirtualHeight = 20f;
#endregion

            #region  CROWN
            // Fresh table again, so the Amulet's entries stay with the Amulet effect.
            dAnimations = new Dictionary<ushort, Animation>();
            // Idle entry; the Crown spin 1 ends by returning here, as the Amulet spin returns to
            // its own 0.
            dAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Crown/Idle"), new Vector2(9f, 18f), 4, 1, 18, 22, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Uses a 48 by 55 size and Vector2 (24, 40), far larger than the 18 by 22 idle.
            // Entries 0 and 1 therefore draw around very different points.
            dAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Crown/Spin"), new Vector2(24f, 40f), 4, 18, 48, 55, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))});
            // Crown spin chain: 2 starts at frame 19 and hands over to 3; 3 jumps to frame 4 and
            // plays itself again, so it loops.
            dAnimations[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Crown/Spin"), new Vector2(24f, 40f), 4, 21, 48, 55, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 19)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3))});
            // Its jump to frame 4 comes before 2's start frame of 19, so the loop replays an
            // earlier stretch of the Spin sheet than the one 2 ends on.
            dAnimations[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Crown/Spin"), new Vector2(24f, 40f), 4, 8, 48, 55, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 4)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3))});

            // The flames are the only entry in this method set to Looping instead of Clamp.
            dAnimations[4] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Crown/FlamesYellow"), new Vector2(12f, 29f), 4, 10, 24, 35, 0, 0, 13, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // SpinFinish ends in the looping flames, animation 4, so the Crown keeps burning
            // afterwards.
            dAnimations[5] = new Animation(5, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Crown/SpinFinish"), new Vector2(24f, 40f), 4, 8, 48, 55, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4))});

            // Crown Fall pair, built with the same frame numbers as the other artifacts' pairs.
            dAnimations[60] = new Animation(60, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Crown/Fall"), new Vector2(9f, 45f), 4, 1, 26, 50, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Jumps to frame 2 and has no end instruction, so the Crown's fall ends clamped.
            dAnimations[61] = new Animation(61, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Crown/Fall"), new Vector2(9f, 45f), 4, 15, 26, 50, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1]{ new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2))});

            // Placed in the same x + 10000 space, between the Gauntlet's x of 301 and the Amulet's
            // 338.
            xArtifact_Crown = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(10000, 0f) + new Vector2(320, 205), 0, dAnimations));
            xArtifact_Crown.bDestroyAtEnd = false;
            // Half the Gauntlet's and Amulet's height of 20.
            xArtifact_Crown.xRenderComponent.fVirtualHeight = 10f;
#endregion

            #region BRACELET

            // The Bracelet table holds keys 0 and 1 only.
            dAnimations = new Dictionary<ushort, Animation>();
            // Idle sheet, 8 by 8 with Vector2 (4, 4), the smallest artifact sprite in this method.
            dAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Braazlet/Idle"), new Vector2(4f, 4f), 4, 1, 8, 8, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Animation 1 reuses the Bracelet idle sheet, so switching the Bracelet to 1, as done
            // for the other artifacts, leaves it looking unchanged.
            dAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Braazlet/Idle"), new Vector2(4f, 4f), 4, 1, 8, 8, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);

            // Unlike the other offset-space artifacts, the added vector is (0, -2), so the
            // Bracelet starts at (10000, -2).
            xArtifact_Bracelet = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(10000, 0f) + new Vector2(0f, -2f), 0, dAnimations));
            xArtifact_Bracelet.bDestroyAtEnd = false;
            // The Bracelet uses a render offset instead of fVirtualHeight to draw 30 units above
            // its transform.
            xArtifact_Bracelet.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -30f);
            // The Bracelet is the only artifact whose alpha is set in this method.
            xArtifact_Bracelet.xRenderComponent.fAlpha = 1f;
#endregion
#region BRAND
            // The Brand table is the largest. It becomes the Sword's and later feeds the
            // EndGame_Brand named entity.
            dAnimations = new Dictionary<ushort, Animation>();
            // Plain idle; every Brand chain that ends (1, 3, 7 and the elemental 107 set) returns
            // here.
            dAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Brand/Idle"), new Vector2(7f, 5f), 4, 1, 33, 16, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Brand/SwordTurn"), new Vector2(10f, 7f), 4, 7, 37, 19, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))});
            // No instructions, so Threat stops clamped until code switches to 3 for the rest of
            // the sheet.
            dAnimations[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Brand/Threat"), new Vector2(10f, 12f), 4, 17, 46, 25, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Starts at frame 18, one past 2's sixth argument of 17, and returns to idle 0 at the
            // end.
            dAnimations[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Brand/Threat"), new Vector2(10f, 12f), 4, 25, 46, 25, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 18)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))});

            //Spin
            dAnimations[4] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/Spin"), new Vector2(25f, 26f), 4, 9, 55, 52, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Spin chain: 5 jumps to frame 10, fires CallBackAnimation 1 while between frames 16
            // and 18, and at its end hands over to the looping animation 6.
            dAnimations[5] = new Animation(5, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/Spin"), new Vector2(25f, 26f), 4, 18, 55, 52, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[3] {
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 10)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerBetweenFramesXAndY, 16, 18), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 1)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 6)) } );
            // Animation 6 plays itself again at its end, so the spin loops until code switches the
            // Brand to something else. It is the only Spin entry built with 3 as the fifth
            // argument where the others use 4.
            dAnimations[6] = new Animation(6, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/Spin"), new Vector2(25f, 26f), 3, 22, 55, 52, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] {
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 19)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 6)) } );
            // Starts at frame 23, one past 6's sixth argument of 22. This is how the looping spin
            // is left, since 7 ends in idle 0.
            dAnimations[7] = new Animation(7, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/Spin"), new Vector2(25f, 26f), 4, 29, 55, 52, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] {
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 23)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0)) } );
            // Sixth argument 3, no start jump and no end instruction, so this spin entry stays
            // clamped once played.
            dAnimations[8] = new Animation(8, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/Spin"), new Vector2(25f, 26f), 4, 3, 55, 52, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);

            //Slash, one animation per direction
            for (int i = 0; i < 12; i++)
            {
                // Keys run from 10 for i = 0 to 21 for i = 11, clear of the mirrored 40 to 51.
                // Each slash jumps to frame i + 1, the same value as its sixth argument, e.g. key
                // 15 jumps to frame 6.
                dAnimations[(ushort)(10 + i)] = new Animation((ushort)(10 + i), 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/Slash"), new Vector2(32f, 35f), 4, i + 1, 62, 66, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, i + 1))});
            }
            //Mirrored slash
            for (int i = 0; i < 12; i++)
            {
                // Mirrored slashes read the slash sheet in a rotated order: (18 - i) % 12 gives
                // frame index 6 for i = 0, 5 for i = 1, down to 0 for i = 6, then wraps to 11 for
                // i = 7 and ends at 7 for i = 11. Each mirrored animation is then drawn flipped,
                // so it covers the opposite side of the direction wheel.
                int iFrame = (18 - i) % 12;
                // Keys 40 to 51, one per i, so a mirrored slash sits 30 keys above the plain slash
                // for the same i.
                ushort iAnimID = (ushort)(40 + i);
                // Same sheet and size as the plain slashes, but the Vector2 x is 30 instead of 32.
                dAnimations[iAnimID] = new Animation(iAnimID, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/Slash"), new Vector2(30f, 35f), 4, iFrame + 1, 62, 66, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, iFrame + 1))});
                // The flip is set on the stored entry after insertion, so it applies to that
                // Animation object and not to a copy.
                dAnimations[iAnimID].enSpriteEffect = SpriteEffects.FlipHorizontally;
            }

            //Fall
            dAnimations[60] = new Animation(60, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/Fall"), new Vector2(18f, 36f), 4, 1, 38, 39, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Sword Fall pair; it jumps to frame 2 and has no end instruction like every other.
            dAnimations[61] = new Animation(61, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/Fall"), new Vector2(18f, 36f), 4, 15, 38, 39, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1]{ new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2))});

            //Cutscene
            dAnimations[65] = new Animation(65, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/CutsceneAttack"), new Vector2(18f, 16f), 4, 1, 36, 14, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // SwordShine ends by playing 65, so the shine leads into the first cutscene attack
            // pose.
            dAnimations[66] = new Animation(66, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/SwordShine"), new Vector2(18f, 21f), 4, 11, 40, 19, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1]{ new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 65))});
            // Same sheet, frames and size as 65; only the Vector2 changes, from (18, 16) to (18,
            // 5).
            dAnimations[70] = new Animation(70, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/CutsceneAttack"), new Vector2(18f, 5f), 4, 1, 36, 14, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Its fifth argument is 5. Every other entry here uses 4, except the looping spins,
            // which use 3.
            dAnimations[71] = new Animation(71, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/TurnDown"), new Vector2(18f, 15f), 5, 13, 36, 37, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);

            //Elemental spins
            for (int i = 0; i < 3; i++)
            {
                // i picks the element folder: 0 is Fire, 1 Ice, 2 Lightning. Fire fills keys 104
                // to 108, Ice 114 to 118 and Lightning 124 to 128.
                string sElement = "Fire";
                if (i == 1)
                {
                    sElement = "Ice";
                }
                else if (i == 2)
                {
                    sElement = "Lightning";
                }
                // Only the folder changes per element. Frame numbers, sizes and instructions match
                // the plain Spin entries 4 to 8.
                string sPath = "Sprites/NPC/StartingTon/Papa New/Boss/Sword/ElementalSpins/" + sElement;
                // The first argument stays at 4 to 8 while the dictionary key moves to 104 + i *
                // 10 (104, 114, 124 and so on). Only the key is offset per element; the
                // Animation's own ID matches the plain Spin entries.
                dAnimations[(ushort)(104 + i * 10)] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>(sPath), new Vector2(25f, 26f), 4, 9, 55, 52, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                // The end instruction plays 106 + i * 10, not 6, so an elemental spin keeps
                // looping inside its own element set. The frame 16 to 18 callback matches the
                // plain Spin animation 5.
                dAnimations[(ushort)(105 + i * 10)] = new Animation(5, 0, CAS.RegionContent.Load<Texture2D>(sPath), new Vector2(25f, 26f), 4, 18, 55, 52, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[3] {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 10)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerBetweenFramesXAndY, 16, 18), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 1)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 106 + i * 10)) } );
                // Plays itself again at its end, so this elemental spin loops until code switches
                // it to another animation.
                dAnimations[(ushort)(106 + i * 10)] = new Animation(6, 0, CAS.RegionContent.Load<Texture2D>(sPath), new Vector2(25f, 26f), 3, 22, 55, 52, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 19)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 106 + i * 10)) } );
                // Unlike 105 and 106, this one ends by playing 0, the plain Brand idle, and not an
                // elemental animation.
                dAnimations[(ushort)(107 + i * 10)] = new Animation(7, 0, CAS.RegionContent.Load<Texture2D>(sPath), new Vector2(25f, 26f), 4, 29, 55, 52, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2] {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 23)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0)) } );
                // Like plain 8, it has no instructions, so it stays clamped once played.
                dAnimations[(ushort)(108 + i * 10)] = new Animation(8, 0, CAS.RegionContent.Load<Texture2D>(sPath), new Vector2(25f, 26f), 4, 3, 55, 52, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            }

            // The Sword is the only artifact placed at the boss's own position at creation time.
            xArtifact_Sword = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos + new Vector2(10, 0f), 0, dAnimations));
            xArtifact_Sword.bDestroyAtEnd = false;
            // The Sword is drawn 10 units above its transform, a third of the Bracelet's 30.
            xArtifact_Sword.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
            // Starts the SwordTurn-to-idle chain described at entry 1 of the Brand table.
            xArtifact_Sword.xRenderComponent.AsAnimated().SwitchAnimation(1);


            // The Sword is registered as the EndGame_Brand named entity, so other level code can
            // look it up under that type.
            Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.EndGame_Brand] = xArtifact_Sword;

            #endregion
            // All six shadows in this method load this same texture.
            rcBrandShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"));
            // Sharing the artifact's transform makes the shadow follow it without any per-frame
            // copying.
            rcBrandShadow.xTransform = xArtifact_Sword.xTransform;
            // The Brand and Bracelet shadows both use offset (8, 3) and differ only in scale.
            rcBrandShadow.v2Offset = new Vector2(8f, 3f);
            // Half size; the Bracelet shadow is 0.3 and the Amulet, Gauntlet and Crown shadows are
            // 0.7.
            rcBrandShadow.fScale = 0.5f;

            // Built the same way as the Brand shadow, so its transform is set by assignment
            // afterwards.
            rcBraazletShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"));
            // Has to come after the Bracelet effect exists, since it takes that effect's
            // transform.
            rcBraazletShadow.xTransform = xArtifact_Bracelet.xTransform;
            rcBraazletShadow.v2Offset = new Vector2(8f, 3f);
            // The smallest shadow, matching the smallest artifact sprite.
            rcBraazletShadow.fScale = 0.3f;


            // These shadows get their transform through the constructor instead of a later
            // assignment, and use fVirtualHeight with a small Y render offset instead of v2Offset.
            rcAmaletShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"), xArtifact_Amulet.xTransform);
            // The Amulet, Gauntlet and Crown shadows use identical scale, virtual height and Y
            // offset.
            rcAmaletShadow.fScale = 0.7f;
            // Half the 20 used by the Gauntlet and Amulet sprites themselves.
            rcAmaletShadow.fVirtualHeight = 10f;
            // Writing .Y directly compiles only because v2OffsetRenderPos is a field, so the
            // component's own vector is changed.
            rcAmaletShadow.v2OffsetRenderPos.Y = 2f;

            // Built only after the Gauntlet effect exists, because its transform is passed in
            // here.
            rcGaantletShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"), xArtifact_Gauntlet.xTransform);
            rcGaantletShadow.fScale = 0.7f;
            rcGaantletShadow.fVirtualHeight = 10f;
            rcGaantletShadow.v2OffsetRenderPos.Y = 2f;

            // Same settings as the Amulet and Gauntlet shadows, though the Crown sprite's own
            // virtual height is 10.
            rcCrownShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"), xArtifact_Crown.xTransform);
            rcCrownShadow.fScale = 0.7f;
            rcCrownShadow.fVirtualHeight = 10f;
            rcCrownShadow.v2OffsetRenderPos.Y = 2f;

            //Handle their movement!
            xBrandFlyW = (DadArtifactWatcher)Program.game._EntityMaster_AddWatcher(new DadArtifactWatcher(xOwner, xArtifact_Sword.xRenderComponent.AsAnimated(), 15f, new List<int>() { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 }, rcBrandShadow, 0.5f));
            // Positive x. The Gauntlet and Amulet use negative x, so the five artifacts sit on
            // both sides of the boss.
            xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(20f, 0f);
            // The default offset is copied from the starting offset. Vector2 is a struct, so later
            // changes to the current offset leave the default unchanged.
            xBrandFlyW.v2DefaultOffset = xBrandFlyW.v2CurrentOffsetFromDad;
            // All five watchers use the same 0.5 speed factor.
            xBrandFlyW.fSpeedFactor = 0.5f;
            // Same list, shadow pattern and speed factor as the Brand. Its final argument of 0.3
            // equals its shadow's scale, as the Brand's 0.5 does.
            xBraazletFlyW = (DadArtifactWatcher)Program.game._EntityMaster_AddWatcher(new DadArtifactWatcher(xOwner, xArtifact_Bracelet.xRenderComponent.AsAnimated(), 34f, new List<int>() { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 }, rcBraazletShadow, 0.3f));
            // Closer in than the Brand's 20, on the same side.
            xBraazletFlyW.v2CurrentOffsetFromDad = new Vector2(17f, 0f);
            xBraazletFlyW.v2DefaultOffset = xBraazletFlyW.v2CurrentOffsetFromDad;
            xBraazletFlyW.fSpeedFactor = 0.5f;
            // Its final argument is 0.3 while its shadow's scale is 0.7, so that argument does not
            // follow the shadow scale here.
            xCrownFlyW = (DadArtifactWatcher)Program.game._EntityMaster_AddWatcher(new DadArtifactWatcher(xOwner, xArtifact_Crown.xRenderComponent.AsAnimated(), 46f, new List<int>() { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 }, rcCrownShadow, 0.3f));
            // The only offset that is positive on both axes.
            xCrownFlyW.v2CurrentOffsetFromDad = new Vector2(17f, 10f);
            xCrownFlyW.v2DefaultOffset = xCrownFlyW.v2CurrentOffsetFromDad;
            // A starting counter of 12 puts the Crown partway through the hover cycle, so it does
            // not bob in lockstep with the Brand and Bracelet, which start at 0.
            xCrownFlyW.iCounter = 12;
            xCrownFlyW.fSpeedFactor = 0.5f;
            // Final argument 0.4, unlike any other watcher here.
            xAmaletFlyW = (DadArtifactWatcher)Program.game._EntityMaster_AddWatcher(new DadArtifactWatcher(xOwner, xArtifact_Amulet.xRenderComponent.AsAnimated(), 34f, new List<int>() { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 }, rcAmaletShadow, 0.4f));
            // Left of and above the boss, the mirror in x of the Bracelet's 17.
            xAmaletFlyW.v2CurrentOffsetFromDad = new Vector2(-17f, -7f);
            xAmaletFlyW.v2DefaultOffset = xAmaletFlyW.v2CurrentOffsetFromDad;
            // The counters in use are 12, 20 and 28, each 8 apart, while the Brand and Bracelet
            // leave theirs as constructed.
            xAmaletFlyW.iCounter = 28;
            xAmaletFlyW.fSpeedFactor = 0.5f;
            // Gauntlet watcher; it is added last, after every shadow it could need already exists.
            xGaantletFlyW = (DadArtifactWatcher)Program.game._EntityMaster_AddWatcher(new DadArtifactWatcher(xOwner, xArtifact_Gauntlet.xRenderComponent.AsAnimated(), 17f, new List<int>() { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 }, rcGaantletShadow, 0.5f));
            // The farthest left offset of all five artifacts.
            xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(- 24f, 0f);
            xGaantletFlyW.v2DefaultOffset = xGaantletFlyW.v2CurrentOffsetFromDad;
            // Between the Crown's 12 and the Amulet's 28, spreading the three set counters evenly.
            xGaantletFlyW.iCounter = 20;
            xGaantletFlyW.fSpeedFactor = 0.5f;
            // Repeats the switch made at creation, after the watchers are added, so the Gauntlet
            // starts on the rotated idle with no lightning.
            xArtifact_Gauntlet.xRenderComponent.AsAnimated().SwitchAnimation(1); //No lightning

            #endregion
            #region Combat animations
            //Combat animations
            //Rising + shadow
            StaticRenderComponent rcDadShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"));
            // Shares the boss's transform the same way the artifact shadows share theirs.
            rcDadShadow.xTransform = xOwner.xTransform;
            // Same offset as the Brand and Bracelet shadows. No scale is set, unlike every
            // artifact shadow.
            rcDadShadow.v2Offset = new Vector2(8f, 3f);
            // The boss shadow is registered below sorted renderables so it draws under every
            // sprite.
            Program.game.xRenderMaster.RegisterBelowSorted(rcDadShadow);

            // The boss floats on the same 17-step height list as its artifacts, so the boss and
            // artifacts hover in step.
            xDadFloatW = (RenderComponentAirFloatBasedOnFrame)Program.game._EntityMaster_AddWatcher(new RenderComponentAirFloatBasedOnFrame(xOwner.xRenderComponent, null, new List<int>() { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 }, rcDadShadow));
            #endregion


        }
    }
}
