/*
 * Sets up a boss behaviour's visuals and attack scripts when it is created. It registers two
 * shadows whose normal and twilight textures are swapped against each other. It also adds a target
 * indicator effect and a head effect with a large table of animations. In that table each
 * unflipped animation, marked by a second argument of 1, usually has a twin marked 3 that is
 * flipped horizontally. Many head animations chain through start and end instructions, so one
 * switch can pass through several keys before it settles. Last, it appends fixed sequences of
 * queued actions to three pools: first round, second round and melee.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;
using SoG;

namespace Behaviours
{
    public partial class CaptainBonesAI : EnemyBehaviour
    {
        /// <summary>
        /// Gives xShadow, xSwordShadow, xTargetIndicator and xHead their values and fills the
        /// action pools, so it has to run before any of those are read. Everything here adds or
        /// registers and nothing clears first. A second call would register a second set of shadows
        /// and effects and append every action sequence to the pools again.
        /// </summary>
        public override void OnCreation()
        {

            Texture2D txDeathLight = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Death/Light");

            // The shadow image is loaded into the component's normal texture. The next two lines
            // then move it aside.
            xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Idle/ShadowSingle"));
            // Order matters here. txTwilightRender has to copy txTexture before the following line
            // overwrites it with RenderMaster.txNullTex_ForceRender. Otherwise the loaded shadow
            // image would be lost from this component.
            xShadow.txTwilightRender = xShadow.txTexture;
            xShadow.txTexture = RenderMaster.txNullTex_ForceRender;
            // Registered into the below-sorted layer, the same as the sword shadow. Its transform
            // is attached on the next line.
            Program.game.xRenderMaster.RegisterBelowSorted(xShadow);
            // The shadow takes the owner's own TransformComponent object rather than a new one, so
            // it moves with the boss without any per-frame update. It is drawn offset by (12, 6).
            xShadow.xTransform = xOwner.xTransform;
            xShadow.v2Offset = new Vector2(12f, 6f);

            // This is the mirror of xShadow. The loaded image stays as the normal texture, and the
            // twilight slot gets RenderMaster.txNullTex_ForceRender.
            xSwordShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Idle/ShadowSingle"));
            xSwordShadow.txTwilightRender = RenderMaster.txNullTex_ForceRender;
            Program.game.xRenderMaster.RegisterBelowSorted(xSwordShadow);
            // Unlike xShadow, this gets a separate TransformComponent seeded from the owner's
            // position at this moment. Adding the zero vector changes nothing. This shadow stays
            // where it was placed until its own transform is moved, instead of following the boss.
            xSwordShadow.xTransform = new TransformComponent(xOwner.xTransform.v2Pos + new Vector2(0, 0));
            xSwordShadow.v2Offset = new Vector2(12f, 6f);
            // Scale (0.6, 1) narrows the same single-shadow sprite to 60% of its width and leaves
            // its height unchanged.
            xSwordShadow.v2Scale = new Vector2(0.6f, 1f);

            // Animations are stored by ushort key. In every entry of this file the first
            // constructor argument equals the key it is stored under. New entries should keep that
            // match.
            Dictionary<ushort, Animation> dictionary = new Dictionary<ushort, Animation>();


            // The indicator has only one animation, key 0, and it is the only Looping entry apart
            // from 1337. It needs no instructions to keep playing.
            dictionary[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Indicator"), new Vector2(7f, 0f), 4, 1, 14, 26, 0, 0, 11, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
            // The indicator is created at Vector2.Zero. Its alpha is set to 0 and bDestroyAtEnd to
            // false, so it starts invisible and stays alive as a persistent effect.
            xTargetIndicator = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dictionary));
            xTargetIndicator.xRenderComponent.fAlpha = 0f;
            xTargetIndicator.bDestroyAtEnd = false;
            xTargetIndicator.xRenderComponent.fVirtualHeight = 100f;
            // On a client the indicator's render component is unregistered right after creation.
            // The effect object still exists there, but changes to its alpha are not drawn through
            // that registration.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) { xTargetIndicator.xRenderComponent.Unregister(); }


            // A new dictionary is started for the head instead of adding to the one just handed to
            // the indicator. Reusing it would overwrite the indicator's key 0 with the head's key
            // 0.
            dictionary = new Dictionary<ushort, Animation>();
            //HEAD IDLE
            dictionary[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Head/Right"), new Vector2(17f, 26f), 4, 1, 34, 31, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
            dictionary[1] = new Animation(1, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Head/Right"), new Vector2(19f, 26f), 4, 1, 34, 31, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
            // Here and in every later enSpriteEffect line, the flipped entry is the one built with
            // 3 as its second argument.
            dictionary[1].enSpriteEffect = SpriteEffects.FlipHorizontally;
            //HEAD ATTACKING
            dictionary[2] = new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Head"), new Vector2(10, 28), 4, 29, 46, 45, 0, 0, 8,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
// FRAME ONE: Freeze this animation for a moment
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1f), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame,1f) ),
// FRAME NINE: Jump to frame fifteen
new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 9f), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame,15f) ),
new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 0f) )

                       }
                );
            // Key 3 is the flipped twin of key 2, which has the same instructions but ends with a
            // None event. Traced: playback freezes at frame 1, continues to frame 9, jumps to
            // frame 15 so frames 10–14 are skipped, and runs to the end. Key 3 then switches to
            // key 1, while key 2 stops on its end.
            dictionary[3] = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Head"), new Vector2(24, 28), 4, 29, 46, 45, 0, 0, 8,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
// FRAME ONE: Freeze this animation for a moment
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1f), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame,1f) ),
// FRAME NINE: Jump to frame fifteen
new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 9f), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame,15f) ),
// END: Play animation 1
new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1f) ),

                       }
                );
            // Key 3 is the flipped twin of key 2 built just above. From here on every flipped key
            // in this file is odd, and its twin is the even key before it.
            dictionary[3].enSpriteEffect = SpriteEffects.FlipHorizontally;
            //MELEE - ARM STUFF
            dictionary[4] = new Animation(4, 1, RenderMaster.txNullTex, new Vector2(21, 30), 4, 40, 43, 40, 0, 0, 10,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {

               new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 0f) )
                       }
                );
            // Keys 4 and 5 are drawn with RenderMaster.txNullTex instead of a loaded sheet. Key 5
            // ends by playing key 1. Key 4 ends with a None event and so does not hand over by
            // itself.
            dictionary[5] = new Animation(5, 3, RenderMaster.txNullTex, new Vector2(22, 30), 4, 40, 43, 40, 0, 0, 10,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1f) ),
                       }
                );
            dictionary[5].enSpriteEffect = SpriteEffects.FlipHorizontally;

            // Reaching frame 16 sends playback back to frame 12. The animation therefore repeats
            // frames 12 to 16 for as long as it stays active, instead of clamping at its end.
            // There is no end instruction, so some other switch is needed to leave it.
            dictionary[6] = new Animation(6, 1, RenderMaster.txNullTex, new Vector2(21, 30), 4, 16, 43, 40, 0, 0, 10,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 16), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 12) ),
                       }
                );

            // This is the flipped twin of key 6 and has the same 12-to-16 loop. Unlike keys 5 and
            // 9, it never returns to key 1 on its own.
            dictionary[7] = new Animation(7, 3, RenderMaster.txNullTex, new Vector2(22, 30), 4, 16, 43, 40, 0, 0, 10,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 16), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 12) ),
                       }
                );
            dictionary[7].enSpriteEffect = SpriteEffects.FlipHorizontally;
            
            // Keys 8 and 9 share the parameters of keys 4 and 5. Their start instruction jumps
            // straight to frame 20, so only the later part plays.
            dictionary[8] = new Animation(8, 1, RenderMaster.txNullTex, new Vector2(21, 30), 4, 40, 43, 40, 0, 0, 10,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 20) ),
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 0f) )
                       }
                );
            // The flipped twin of key 8. It also starts at frame 20 but ends by switching to key
            // 1.
            dictionary[9] = new Animation(9, 3, RenderMaster.txNullTex, new Vector2(22, 30), 4, 40, 43, 40, 0, 0, 10,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 20) ),
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1f) ),
                       }
                );
            dictionary[9].enSpriteEffect = SpriteEffects.FlipHorizontally;


            // Key 12 freezes at frame 1 and, at its end, plays key 16. Key 13 does the same and
            // plays key 17, so each keeps the same facing.
            dictionary[12] = new Animation(12, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Head"), new Vector2(10, 28), 4, 8, 46, 45, 0, 0, 8,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
// FRAME ONE: Freeze this animation for a moment
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1f), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame,1f) ),
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 16f) ),
                       }
                );
            // The flipped twin of key 12. It freezes at frame 1 like key 12, and at its end it
            // plays key 17 instead of 16.
            dictionary[13] = new Animation(13, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Head"), new Vector2(24, 28), 4, 8, 46, 45, 0, 0, 8,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
// FRAME ONE: Freeze this animation for a moment
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1f), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame,1f) ),
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 17f) ),
                       }
                );
            dictionary[13].enSpriteEffect = SpriteEffects.FlipHorizontally;


            // Key 16 jumps to frame 9 at start and replays itself at its end. Each replay jumps to
            // frame 9 again, so it cycles from frame 9 onward until another animation is switched
            // in. Chained after key 12, the sequence is: freeze at frame 1, finish key 12, then
            // loop key 16.
            dictionary[16] = new Animation(16, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Head"), new Vector2(10, 28), 4, 14, 46, 45, 0, 0, 8,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 9) ),
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 16) )
                       }
                );

            // The flipped twin of key 16, with the same self-replaying loop from frame 9 on key
            // 17.
            dictionary[17] = new Animation(17, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Head"), new Vector2(24, 28), 4, 14, 46, 45, 0, 0, 8,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 9) ),
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 17) )
                       }
                );
            dictionary[17].enSpriteEffect = SpriteEffects.FlipHorizontally;


            // Keys 14 and 15 start at frame 15 of the attack sheet. At their end they hand over to
            // the leap heads, 14 to 18 and 15 to 19, so facing is kept across the change.
            dictionary[14] = new Animation(14, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Head"), new Vector2(10, 28), 4, 17, 46, 45, 0, 0, 8,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 15) ),
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 18) )
                       }
                );

            dictionary[15] = new Animation(15, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Head"), new Vector2(24, 28), 4, 17, 46, 45, 0, 0, 8,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 15) ),
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 19) )
                       }
                );
            dictionary[15].enSpriteEffect = SpriteEffects.FlipHorizontally;


            // Keys 18 and 19 are single-frame entries with no instructions. Once reached through
            // keys 14 or 15, they hold that frame until something else switches the head.
            dictionary[18] = new Animation(18, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Leap/Head"), new Vector2(15f, 23f), 4, 1, 32, 31, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
            dictionary[19] = new Animation(19, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Leap/Head"), new Vector2(30f, 23f), 4, 1, 32, 31, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
            dictionary[19].enSpriteEffect = SpriteEffects.FlipHorizontally;

            // Keys 20 and 21 begin at frame 18 of the attack sheet. Key 20 ends with a None event,
            // and key 21 ends by playing key 1.
            dictionary[20] = new Animation(20, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Head"), new Vector2(10, 28), 4, 29, 46, 45, 0, 0, 8,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 18) ),
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 0f) )

                       }
                );
            // The flipped twin of key 20. It also starts at frame 18, and at its end it switches
            // to key 1.
            dictionary[21] = new Animation(21, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Head"), new Vector2(24, 28), 4, 29, 46, 45, 0, 0, 8,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 18) ),
new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1) )

                       }
                );
            dictionary[21].enSpriteEffect = SpriteEffects.FlipHorizontally;



            // Key 30 has no instructions and, unlike most head keys, no flipped twin in this
            // table.
            dictionary[30] = new Animation(30, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Head"), new Vector2(10, 28), 4, 12, 46, 45, 0, 0, 8,
                       Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                       , true, true, new AnimationInstruction[] {
              
                       }
                );


            //DASH LEFT
            dictionary[100] = new Animation(100, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Turn/Head"), new Vector2(21, 26), 4, 4, 34, 32, 0, 0, 21,
                      Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                      , true, true, new AnimationInstruction[] {
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1) )

                      }
               );
            // Key 100 ends by playing key 1, the flipped idle, so playing it leaves the head
            // facing the flipped way. Key 101 ends with a None event and stays on its last frame.
            dictionary[101] = new Animation(101, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Turn/Head"), new Vector2(19, 26), 4, 4, 34, 32, 0, 0, 21,
                      Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
                      , true, true, new AnimationInstruction[] {
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 0f) )

                      }
               );
            // Key 101 is the flipped twin of key 100 and shares the turn sheet and frame size. It
            // differs in its origin and in what happens at its end.
            dictionary[101].enSpriteEffect = SpriteEffects.FlipHorizontally;

            // Keys 200 and 201 use RenderMaster.txNullTex and have no instructions. They hold once
            // reached.
            dictionary[200] = new Animation(200, 1, RenderMaster.txNullTex, new Vector2(17f, 26f), 4, 4, 34, 32, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
            dictionary[201] = new Animation(201, 3, RenderMaster.txNullTex, new Vector2(17f, 26f), 4, 4, 34, 32, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
            dictionary[201].enSpriteEffect = SpriteEffects.FlipHorizontally;

            // Keys 202 to 209 all use the damage sheet at 36 by 35. They differ in their second
            // size-like argument (14, 4 or 10) and in their start instructions.
            dictionary[202] = new Animation(202, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Damage/Head"), new Vector2(19f, 28f), 4, 14, 36, 35, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1]{
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 0f) )
            });
            // The flipped twin of key 202, with the damage sheet and its own origin of (12, 28).
            dictionary[203] = new Animation(203, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Damage/Head"), new Vector2(12f, 28f), 4, 14, 36, 35, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1]{
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 1f) )
            });
            dictionary[203].enSpriteEffect = SpriteEffects.FlipHorizontally;

            // Keys 204 and 205 end with None events and have no start instruction.
            dictionary[204] = new Animation(204, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Damage/Head"), new Vector2(19f, 28f), 4, 4, 36, 35, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1]{
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 206f) )
            });
            dictionary[205] = new Animation(205, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Damage/Head"), new Vector2(12f, 28f), 4, 4, 36, 35, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1]{
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 207f) )
            });
            dictionary[205].enSpriteEffect = SpriteEffects.FlipHorizontally;

            // Keys 206 and 207 apply a FreezeFrame event with value 5 at their very start, before
            // any frame advances.
            dictionary[206] = new Animation(206, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Damage/Head"), new Vector2(19f, 28f), 4, 10, 36, 35, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2]{
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 5f) ),
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 206f) )
            });
            dictionary[207] = new Animation(207, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Damage/Head"), new Vector2(12f, 28f), 4, 10, 36, 35, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2]{
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 5f) ),
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 207f) )
            });
            dictionary[207].enSpriteEffect = SpriteEffects.FlipHorizontally;

            // Keys 208 and 209 apply a FreezeFrame event with value 11 at start instead of 5.
            dictionary[208] = new Animation(208, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Damage/Head"), new Vector2(19f, 28f), 4, 14, 36, 35, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2]{
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 11f) ),
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 0f) )
            });
            dictionary[209] = new Animation(209, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Damage/Head"), new Vector2(12f, 28f), 4, 14, 36, 35, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[2]{
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 11f) ),
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 1f) )
            });
            dictionary[209].enSpriteEffect = SpriteEffects.FlipHorizontally;


            // There are 14 body keys in total, none of them used by any earlier entry. The loop
            // below therefore adds entries without replacing any head animation.
            List<ushort> BODYBODY = new List<ushort>() { 300, 301, 302, 303, 310, 311, 400, 500, 501, 502, 503, 504, 505, 506 };
            foreach (ushort key in BODYBODY)
            {
                // Every key in the list gets an identical unflipped animation with
                // RenderMaster.txNullTex and no instructions. Only the key and ID differ, since
                // the loop passes key as both.
                dictionary[key] = new Animation(key, 1, RenderMaster.txNullTex, new Vector2(17f, 26f), 4, 4, 34, 32, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
            }

            // Key 507 is larger than the body keys, at 54 by 92 with origin (29, 81). It ends with
            // a None event.
            dictionary[507] = new Animation(507, 1, RenderMaster.txNullTex, new Vector2(29f, 81f), 4, 10, 54, 92, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1]{
               new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.None, 0f) )
            });



            //Neck spinning
            dictionary[1337] = new Animation(1337, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Head/Spin"), new Vector2(3, 28), 4, 12, 32, 36, 0, 0, 21,
                Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying
                , true, true, new AnimationInstruction[] { }
                );
            // Key 1338 is a single frame of the spin sheet. Its ninth argument is 96, which is
            // three times the 32 width given just before it. In most other entries that argument
            // is 0.
            dictionary[1338] = new Animation(1338, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Head/Spin"), new Vector2(20, 29), 4, 1, 32, 36, 96, 0, 21,
             Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
             , true, true, new AnimationInstruction[] { }
             );
            // Key 1339 covers four frames of the spin sheet and is marked bReversePlayback on the
            // following line.
            dictionary[1339] = new Animation(1339, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Head/Spin"), new Vector2(20, 30), 4, 4, 32, 36, 0, 0, 21,
             Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
             , true, true, new AnimationInstruction[] { }
             );
            dictionary[1339].bReversePlayback = true;
            // Key 1340 covers two frames, with no reverse flag and no instructions.
            dictionary[1340] = new Animation(1340, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Head/Spin"), new Vector2(20, 30), 4, 2, 32, 36, 0, 0, 21,
             Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
             , true, true, new AnimationInstruction[] { }
             );
            // Key 1341 starts its ninth argument at 288, which is nine times the 32 width, and is
            // also set to play in reverse.
            dictionary[1341] = new Animation(1341, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Head/Spin"), new Vector2(16, 29), 4, 3, 32, 36, 288, 0, 21,
             Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying
             , true, true, new AnimationInstruction[] { }
             );
            dictionary[1341].bReversePlayback = true;

            // The head effect is created at the owner's current position with the whole head
            // table. Every key switched to later must exist in this dictionary.
            xHead = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 0, dictionary));
            // The head starts on key 1, the flipped idle that many chains above return to.
            xHead.xRenderComponent.AsAnimated().SwitchAnimation(1);
            // As with the indicator, the head is not destroyed when an animation ends. This
            // matters because most head entries clamp.
            xHead.bDestroyAtEnd = false;
            // The head is handed to the twilight control twice: once as an affected thing and once
            // through its render component.
            Program.game.xEntityMaster.xTwilightControl.lxAffectedThings.Add(xHead);
            Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(xHead.xRenderComponent);

            // The weapon handle starts hidden whatever the twilight state.
            xWeaponHandle.fAlpha = 0f;
            // This branch reads the local player's twilight state only once, at creation. If the
            // player is not in twilight mode, the head also starts with alpha 0.
            if (CAS.LocalPlayer.xEntity.bInTwilightMode)
            {
                xWeaponHandle.fAlpha = 0f;
            }
            else
            {
                xHead.xRenderComponent.fAlpha = 0f;
            }

            {
                //mgc wave
                List<Action> actions = new List<Action>();
                // Each inner list is one fixed sequence, appended as a single entry of its pool.
                // The first-round pool gets four sequences here.
                actions.Add(Action.Queue_MagicWaterball);
                actions.Add(Action.Queue_Wait30);
                llenFirstRoundActions.Add( actions);

                //cannonball 2, cannonball 3
                actions = new List<Action>();
                // Two cannonball actions are queued back to back, with a 30-step wait only after
                // both.
                actions.Add(Action.Queue_MagicCannonballOnlyTwo);
                actions.Add(Action.Queue_MagicCannonballThree);
                actions.Add(Action.Queue_Wait30);
                llenFirstRoundActions.Add( actions);

                //ghost skull + sword
                actions = new List<Action>();
                actions.Add(Action.Queue_MagicSkullSummon);
                actions.Add(Action.Queue_Wait30);
                // Wait30 followed by Wait15 gives a longer pause than either entry alone. The file
                // builds longer waits by stacking entries like this throughout.
                actions.Add(Action.Queue_Wait15);
                llenFirstRoundActions.Add( actions);

                //ghost skulls
                actions = new List<Action>();
                actions.Add(Action.Queue_MagicGhostSkulls);
                actions.Add(Action.Queue_Wait30);
                actions.Add(Action.Queue_MagicGhostSkulls);
                // Three waits are stacked after the second ghost-skull cast to close this sequence
                // with a long pause.
                actions.Add(Action.Queue_Wait60);
                actions.Add(Action.Queue_Wait30);
                actions.Add(Action.Queue_Wait15);
                llenFirstRoundActions.Add( actions);


                //wave 3
                actions = new List<Action>();
                // This starts the second-round pool, which gets six sequences in total.
                actions.Add(Action.Queue_MagicWaterballTimesThree);
                actions.Add(Action.Queue_Wait30);
                actions.Add(Action.Queue_MagicGhostSkulls);
                actions.Add(Action.Queue_Wait30);
                actions.Add(Action.Queue_MagicWaterball);
                llenSecondRoundActions.Add( actions);

                //cannonball three, skull + sword, wave 3
                actions = new List<Action>();
                // This sequence queues three attacks with no wait entries between them.
                actions.Add(Action.Queue_MagicCannonballThree);
                actions.Add(Action.Queue_MagicSkullSummon);
                actions.Add(Action.Queue_MagicWaterballTimesThree);
                llenSecondRoundActions.Add( actions);


                //ghost 1, wave 3, ghost 2
                actions = new List<Action>();
                actions.Add(Action.Queue_MagicGhostSkulls);
                actions.Add(Action.Queue_MagicWaterballTimesThree);
                // Wait60 and Wait30 are stacked between the two ghost-skull casts.
                actions.Add(Action.Queue_Wait60);
                actions.Add(Action.Queue_Wait30);
                actions.Add(Action.Queue_MagicGhostSkulls);
                llenSecondRoundActions.Add( actions);

                //ghost+sword, wave 3
                actions = new List<Action>();
                actions.Add(Action.Queue_MagicGhostSkulls);
                actions.Add(Action.Queue_MagicSkullSummon);
                actions.Add(Action.Queue_MagicWaterballTimesThree);
                llenSecondRoundActions.Add( actions);

                // cannon2 ghost sword cannon4
                actions = new List<Action>();
                // This is the only sequence with a Queue_MagicCannonballFour entry.
                actions.Add(Action.Queue_MagicCannonballOnlyTwo);
                actions.Add(Action.Queue_MagicGhostSkulls);
                actions.Add(Action.Queue_MagicSkullSummon);
                actions.Add(Action.Queue_MagicCannonballFour);
                llenSecondRoundActions.Add( actions);

                //ghost, cannonball 2, cannonball 2, pause, ghost, cannon 2, sword
                actions = new List<Action>();
                actions.Add(Action.Queue_MagicGhostSkulls);
                actions.Add(Action.Queue_MagicCannonballOnlyTwo);
                actions.Add(Action.Queue_MagicCannonballOnlyTwo);
                actions.Add(Action.Queue_Wait30);
                actions.Add(Action.Queue_MagicGhostSkulls);
                actions.Add(Action.Queue_MagicCannonballOnlyTwo);
                actions.Add(Action.Queue_MagicSkullSummon);
                // This is the longest second-round sequence, at eight entries. It is the only one
                // that ends on Queue_Wait120.
                actions.Add(Action.Queue_Wait120);
                llenSecondRoundActions.Add( actions);

                //dash normal normal
                actions = new List<Action>();
                // This starts the melee pool, which gets three sequences, each mixing dashes and
                // normal strikes with waits between them.
                actions.Add(Action.Queue_MeleeDash);
                actions.Add(Action.Queue_Wait30);
                actions.Add(Action.Queue_MeleeNormal);
                actions.Add(Action.Queue_Wait30);
                actions.Add(Action.Queue_MeleeNormal);
                llenMeleeActions.Add( actions);

                //dash normal normal normal
                actions = new List<Action>();
                // Normal strikes here are spaced by Wait15 instead of the Wait30 used in the
                // previous sequence.
                actions.Add(Action.Queue_MeleeDash);
                actions.Add(Action.Queue_Wait30);
                actions.Add(Action.Queue_MeleeNormal);
                actions.Add(Action.Queue_Wait15);
                actions.Add(Action.Queue_MeleeNormal);
                actions.Add(Action.Queue_Wait15);
                actions.Add(Action.Queue_MeleeNormal);
                actions.Add(Action.Queue_Wait30);
                llenMeleeActions.Add( actions);


                //normal dash dash normal
                actions = new List<Action>();
                // This sequence opens with a normal strike instead of a dash and ends with Wait60.
                actions.Add(Action.Queue_MeleeNormal);
                actions.Add(Action.Queue_Wait15);
                actions.Add(Action.Queue_MeleeDash);
                actions.Add(Action.Queue_Wait15);
                actions.Add(Action.Queue_MeleeDash);
                actions.Add(Action.Queue_Wait15);
                actions.Add(Action.Queue_MeleeNormal);
                actions.Add(Action.Queue_Wait60);
                llenMeleeActions.Add( actions);
            }
        }
    }
}
