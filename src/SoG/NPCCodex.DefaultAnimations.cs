/*
 * Builds the default animation set for an NPC type and returns a render component that is already
 * playing it. One method creates an AnimatedRenderComponent around a fresh EntityShell at the
 * origin. A switch on the NPC type then either builds one Animation into a local, or adds several
 * animations straight into the component's dixAnimations dictionary under integer keys. After the
 * switch, key 0 is filled from the local if no case added it, and the component is switched to key
 * 0. Animations that chain into each other do so through PlayAnimation events whose numbers are
 * keys of that same dictionary.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class NPCCodex
    {
        
        /// <summary>
        /// Builds a new component on every call. Every texture comes from the given ContentManager,
        /// which caches loaded assets by name, so repeated calls for the same type reuse the
        /// textures already loaded instead of reading them again. A missing asset path makes Load
        /// throw, and the exception leaves this method with no component returned. Types without a
        /// case fall through to the default branch, so the result is never left without an
        /// animation at key 0.
        /// </summary>
        public static AnimatedRenderComponent GetNPCDefaultAnimation(NPCTypes enType, Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            // The shell is placed at Vector2.Zero. Callers that need the NPC somewhere else have
            // to position it after this returns.
            AnimatedRenderComponent component = new AnimatedRenderComponent(new EntityShell(Vector2.Zero));
            // Prefix for most NPC sprite paths. Cases that borrow monster art pass a full
            // "Sprites/Monster/..." path instead and skip this prefix, so adding a case means
            // choosing the right form of path.
            string str4 = "Sprites/NPC/";
            // Points the component's xTransform at xOwnerObject's xTransform before any animation
            // is added or switched to.
            component.xTransform = component.xOwnerObject.xTransform;
            // Stays null for every case that fills dixAnimations itself. Each of those cases adds
            // a key 0, so the null is never written into the dictionary after the switch.
            Animation newAnimation = null;

            // Each case does exactly one of two things. It sets newAnimation, which is later
            // stored under key 0, or it calls dixAnimations.Add with its own keys, one of which is
            // 0. A new case must follow one of these patterns, or key 0 ends up null.
            switch (enType)
            {
                case NPCTypes.Father:
                    // Built with the same arguments as the default branch at the end of the
                    // switch, so an unlisted NPC type looks identical to this one.
                    newAnimation = new Animation(8, 2, Content.Load<Texture2D>(str4 + @"StartingTon/Papa/Laugh/Down"), new Vector2(9, 32), 8, 17, 18, 34, 0, 0, 100, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.MrBag:
                    // The first constructor argument differs between cases (6 here, 2 or 8
                    // elsewhere). The dictionary key is still 0 for every single-animation case,
                    // because the assignment after the switch uses key 0 and not this argument.
                    newAnimation = new Animation(6, 2, Content.Load<Texture2D>(str4 + @"Bag/Walk/Down"), new Vector2(10, 17), 4, 9, 18, 21, 0, 0, 14, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
				case NPCTypes.Slimy:
                    // Uses an absolute monster path, so the NPC prefix is not added here.
                    newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Pillar Mountains/Slime/Run/Up"), new Vector2(14, 20), 5, 14, 25, 23, 0, 0, 14, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.StarterTownOldMan01:
                    // A plain looping animation with no instructions; it repeats on its own under
                    // LoopSettings.Looping.
                    newAnimation = new Animation(2, 2, Content.Load<Texture2D>(str4 + @"StartingTon/Oldman1/Walk/Down"), new Vector2(15, 33), 4, 10, 30, 38, 0, 0, 14, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.Evergrind_Photographer:
					// One of the Clamp cases. Unlike the Looping cases, it has no PlayAnimation
					// instruction to start it again.
					newAnimation = new Animation(10, 0, Content.Load<Texture2D>(str4 + @"Evergrind/Photographer/Standing/Down"), new Vector2(12, 32), 4, 1, 24, 36, 0, 0, 29, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.Evergrind_StoneCutter:
					// The end instruction plays key 0. This animation is itself stored under key 0
					// after the switch, even though its first argument is 1, so the instruction
					// restarts this same animation.
					newAnimation = new Animation(1, 2, Content.Load<Texture2D>(str4 + @"Evergrind/Stonecutter/IdleDone"), new Vector2(19, 37), 5, 12, 36, 42, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 240)),	//play slower for the first frame.
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 6)),//play the Light Up part in slow motion after it lights up
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))	//and start over at the end
						);

                    // Ends the case with newAnimation set, which the key-0 check after the switch
                    // stores into the dictionary.
                    break;

                case NPCTypes.Chicken:
					// Loads from the monster chicken folder rather than an NPC folder. Pet_Chicken
					// below uses the Idle/Right texture from the same folder.
					newAnimation = new Animation(2, 1, Content.Load<Texture2D>(@"Sprites/Monster/Chicken/Walk/Right"), new Vector2(14, 23), 4, 8, 29, 31, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.Evergrind_Gardener:
					// Same constructor shape as the other single-animation cases; only the path
					// and the numbers differ.
					newAnimation = new Animation(2, 1, Content.Load<Texture2D>(str4 + @"Evergrind/Garden/Idle"), new Vector2(15, 33), 4, 32, 27, 38, 0, 0, 100, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.Fae_Autumn_FrozenGuy_Vavani:
					// The Santa Fae cases below differ only in texture path and a few numeric
					// arguments.
					newAnimation = new Animation(2, 1, Content.Load<Texture2D>(str4 + @"Santa Fae/FrozenFae/Idle/Down"), new Vector2(8, 25), 4, 8, 16, 28, 0, 0, 22, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.Fae_Autumn_Spectator:
                    // Same constructor as its Santa Fae neighbours.
                    newAnimation = new Animation(2, 2, Content.Load<Texture2D>(str4 + @"Santa Fae/Horns/Down"), new Vector2(9, 25), 4, 8, 18, 28, 0, 0, 22, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.Fae_Biline:
                    // Same constructor as its Santa Fae neighbours.
                    newAnimation = new Animation(2, 1, Content.Load<Texture2D>(str4 + @"Santa Fae/Blind/Idle/Down"), new Vector2(9, 23), 4, 8, 18, 26, 0, 0, 22, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.Fae_Winato:
                    // Same constructor as its Santa Fae neighbours.
                    newAnimation = new Animation(2, 2, Content.Load<Texture2D>(str4 + @"Santa Fae/Winato/Idle/Down"), new Vector2(9, 24), 4, 8, 18, 27, 0, 0, 22, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.Fae_Mesido:
                    // Same constructor as its Santa Fae neighbours.
                    newAnimation = new Animation(2, 2, Content.Load<Texture2D>(str4 + @"Santa Fae/Mesido/Idle/Down"), new Vector2(9, 26), 4, 8, 18, 29, 0, 0, 22, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

				case NPCTypes.TaiMing_PapaGuard:
                    // Two of the numeric arguments that are 0 in most cases are 9 and 8 here.
                    newAnimation = new Animation(2, 1, Content.Load<Texture2D>(str4 + @"Tai Ming/Zone 2/Papa Scientist/Idle"), new Vector2(12, 32), 4, 1, 25, 35, 9, 8, 24, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
					// Mirrors the sprite horizontally when drawn, through XNA's SpriteEffects. No
					// other case sets enSpriteEffect, so every other animation here keeps whatever
					// that field holds after construction.
					newAnimation.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    break;

                case NPCTypes.Evergrind_PotionBoy_Pott:
					// Differs from its neighbours in one numeric argument that most cases leave at
					// 0 (24 here).
					newAnimation = new Animation(2, 1, Content.Load<Texture2D>(str4 + @"Evergrind/PotionBoy/Flavor/Left"), new Vector2(18, 33), 4, 1, 32, 38, 0, 24, 28, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.TaiMing_Caveling_Blueprint:
					// Thirteen instructions are attached here. Twelve are FreezeFrame triggers at
					// frames 1, 5, 9, 14, 18, 22, 26, 31, 35, 40, 44 and 49, listed in rising
					// frame order, and the last instruction fires at the end. Its first argument
					// is 100, but it is stored under key 0, so the closing PlayAnimation 0
					// restarts this same animation. Moving a frame number means checking that the
					// frame still exists in the texture's frame count.
					newAnimation = new Animation(100, 2, Content.Load<Texture2D>(str4 + "Tai Ming/Zone 2/CavelingBlueprint/Blueprint/Down"), new Vector2(13, 27), 4, 52, 27, 32, 0, 0, 13, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 24)),	//For the short part. Wait brief moment before mixing
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 36)),	//For the short part. Mix a bit.
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 9), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 18)),	//For the mid part. Mix
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 14), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 36)),	//For the mid part. Wait a bit than Mix
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 18), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 30)),	//For the long part. Mix a lot
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 22), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 36)),	//For the long part. Wait a while before mixing
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 26), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 54)),	//Stop (part 1).  No mixing
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 31), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 24)),	//Start up again for the final part.
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 35), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 42)),	//Final part. Wail a little before mixing
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 40), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 30)),	//Final part. Mix a little
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 44), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 48)),	//Final part. Wait a while before mixing
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 49), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 30)),	//Final part. Wail and mix.
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))	//start over at end
					);
                    // Falls through to the key-0 assignment after the switch, like every other
                    // case that sets newAnimation.
                    break;

                case NPCTypes.TaiMing_Caveling_Plank:
					// Same pattern as the Blueprint case: first argument 100, stored at key 0,
					// with FreezeFrame triggers at frames 1, 5 and 10 and a restart at the end
					// that targets this same animation.
					newAnimation = new Animation(100, 2, Content.Load<Texture2D>(str4 + "Tai Ming/Zone 2/CavelingPlank/Looking/Down"), new Vector2(19, 27), 4, 12, 39, 33, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 50)),	//For the short part. Wait brief moment before "looking out the window"
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 30)),	//for the short part. Wait a bit before "actually looking out the window"
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 10), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 30)),	//Stop "actually looking out the window", because we're going to speed this up... 
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))	//and start over at end
					);
                    // Ends the case with newAnimation set.
                    break;

				case NPCTypes.TaiMing_Caveling_StartRoom:
                    // Loads from the Mt Bloom folder although the NPC type belongs to Tai Ming;
                    // only the path decides which sprite is used.
                    newAnimation = new Animation(2, 2, Content.Load<Texture2D>(str4 + @"Mt Bloom/Caveling Coin/IdleTaiMing/Down"), new Vector2(11, 26), 4, 1, 25, 31, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.Winterland_Muffin:
					// A plain looping idle with no instructions.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(str4 + @"Winterland/Cupcake Boy/Idle/Down"), new Vector2(9, 28), 4, 10, 18, 34, 0, 0, 23, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
                case NPCTypes.Halloween_CandyWitch:
					// Another plain looping animation with no instructions.
					newAnimation = new Animation(0, 2, Content.Load<Texture2D>(str4 + @"Halloween/Witch/Festival/Down"), new Vector2(14, 34), 7, 10, 27, 50, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
                case NPCTypes.Evergrind_OldLady:
                    // Key 0 is a Clamp animation with no instructions, so nothing shown here moves
                    // this component off key 0.
                    component.dixAnimations.Add(0, new Animation(0, 0, Content.Load<Texture2D>(str4 + @"Evergrind/Granny/Idle"), new Vector2(9, 32), 4, 1, 20, 37, 0, 0, 100, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    // Key 1 returns to key 0 when it ends. No instruction in this case targets key
                    // 1.
                    component.dixAnimations.Add(1, new Animation(1, 0, Content.Load<Texture2D>(str4 + @"Evergrind/Granny/Seeds"), new Vector2(9, 32), 4, 15, 20, 53, 0, 0, 100, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))));
                    
                    // newAnimation stays null here, and the key-0 check after the switch keeps the
                    // Clamp idle added above.
                    break;
                case NPCTypes.Evergrind_Haddock:
                    // Key 0 loops and, through TriggerAlwaysAfterXTicks with 180, requests key
                    // 111. Both keys load the same texture and differ in one numeric argument (1
                    // here, 9 in key 111).
                    component.dixAnimations.Add(0, new Animation(0, 2, Content.Load<Texture2D>(str4 + @"Evergrind/Fisherman/Standing/Left"), new Vector2(14, 35), 4, 1, 29, 38, 0, 0, 100, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAlwaysAfterXTicks, 180), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 111))));
                    // Key 111 is reached from key 0's timed instruction and goes back to key 0
                    // when it ends, so the two alternate. Changing either key number means
                    // changing the matching PlayAnimation value too.
                    component.dixAnimations.Add(111, new Animation(111, 2, Content.Load<Texture2D>(str4 + @"Evergrind/Fisherman/Standing/Left"), new Vector2(14, 35), 4, 9, 29, 38, 0, 0, 100, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))));
                    // Both Haddock keys were added directly, so the assignment after the switch
                    // leaves them untouched.
                    break;
                case NPCTypes.Winterland_FisherGirl:
                    // Only one animation, but it still goes straight into the dictionary at key 0
                    // instead of through newAnimation. The result is the same once the key-0 check
                    // runs.
                    component.dixAnimations.Add(0, new Animation(0, 0, Content.Load<Texture2D>(str4 + @"Winterland/Fisher/Standing/Down"), new Vector2(19, 41), 5, 1, 38, 45, 0, 0, 23, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    break;
				case NPCTypes.Evergrind_Bartender:
					// The numeric argument just before LoopSettings is 1 here, far below the 12 to
					// 100 used by most other cases.
					newAnimation = new Animation(2, 2, Content.Load<Texture2D>(str4 + @"Evergrind/PapaGrinden/Idle/Down"), new Vector2(12, 38), 4, 1, 24, 38, 0, 0, 1, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
					break;
                case NPCTypes.Evergrind_Alchemist:
					// First argument 40 while the stored key is still 0; only the dictionary key
					// decides which entry SwitchAnimation picks.
					newAnimation = new Animation(40, 2, Content.Load<Texture2D>(str4 + @"Evergrind/Remedi/IdleOld/Down"), new Vector2(11, 21), 4, 1, 22, 27, 0, 0, 1, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
                case NPCTypes.TaiMing_ProfessorPine:
					// A plain looping idle with no instructions.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(str4 + @"Tai Ming/Zone 3/Pine/Idle/Down"), new Vector2(11, 30), 4, 1, 22, 36, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
				case NPCTypes.TaiMing_Tannie:
					// A Clamp animation with no end instruction, so nothing shown here replays it.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(str4 + @"Tai Ming/Zone 2/PhaseWoman/Showcase/Down"), new Vector2(16, 31), 4, 15, 32, 36, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
					break;

				case NPCTypes.Fields_RobinHood:
					// A Clamp idle with no instructions.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(str4 + @"Evergrind Fields/Robin Hood/Idle/Down"), new Vector2(11, 41), 4, 1, 20, 44, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
					break;

                case NPCTypes.Evergrind_ReadingGirl:
					// FreezeFrame triggers fire at frames 1, 4, 5 and 12. This is stored at key 0,
					// so the closing PlayAnimation 0 restarts it.
					newAnimation = new Animation(0, 2, Content.Load<Texture2D>(str4 + "HQ/Reading/Idle"), new Vector2(11, 24), 4, 20, 22, 33, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 45)),	//Frozen frame (look up at something during a reading. Uh Oh!)
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 4), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 30)),	//move quickly past this frame
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 45)),   //Frozen frame (look up at something during a reading. Uh Oh!)
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 12), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 37)),   //move quickly past this frame (end)
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))				//start over at end
					);
                    // Ends the case with newAnimation set.
                    break;

				// Keys 0 to 5 form a chain: each key's end instruction plays the next key, and key
				// 5 returns to key 0. All six load the same texture and differ mainly in one
				// numeric argument (0, 53, 212, 424, 477, 636). Keys 1, 2, 4 and 5 also fire a
				// ChangeDialougeOptions event when they start.
				case NPCTypes.Pet_Arcadia_FluffyFeathers:
                    component.dixAnimations.Add(0, new Animation(0, 2, Content.Load<Texture2D>(str4 + @"Mt Bloom/Caveling Petmaster/Birdy/Idle"), new Vector2(31, 52), 4, 1, 53, 64, 0, 0, 23, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 45)),	//Big long freeze
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))		//then go on to the blink
					));
                    // Key 1 starts with a ChangeDialougeOptions event naming "GiantBird_Blink" and
                    // hands over to key 2 at its end.
                    component.dixAnimations.Add(1, new Animation(1, 2, Content.Load<Texture2D>(str4 + @"Mt Bloom/Caveling Petmaster/Birdy/Idle"), new Vector2(31, 52), 4, 3, 53, 64, 53, 0, 23, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.ChangeDialougeOptions, "GiantBird_Blink", 0)), //Sometimes this bird blinks when you look at it.
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2))		//cut the blink short, go back to normal look
					));
					// Key 2 starts with a "GiantBird_Headturn" dialogue change and hands over to
					// key 3 at its end.
					component.dixAnimations.Add(2, new Animation(2, 2, Content.Load<Texture2D>(str4 + @"Mt Bloom/Caveling Petmaster/Birdy/Idle"), new Vector2(31, 52), 4, 4, 53, 64, 212, 0, 23, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.ChangeDialougeOptions, "GiantBird_Headturn", 0)), //Sometimes this bird turns its head when it spots you.
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3))		//cut the blink short, go back to normal look
					));
					// Key 3 has a FreezeFrame at frame 1 and no dialogue event, then moves to key
					// 4.
					component.dixAnimations.Add(3, new Animation(3, 2, Content.Load<Texture2D>(str4 + @"Mt Bloom/Caveling Petmaster/Birdy/Idle"), new Vector2(31, 52), 4, 1, 53, 64, 424, 0, 23, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 45)),	//Big long freeze
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4))		//go back to normal look
					));
					// Key 4 repeats key 1's "GiantBird_Blink" event with a different value in the
					// same argument position (477 instead of 53), then moves to key 5.
					component.dixAnimations.Add(4, new Animation(4, 2, Content.Load<Texture2D>(str4 + @"Mt Bloom/Caveling Petmaster/Birdy/Idle"), new Vector2(31, 52), 4, 3, 53, 64, 477, 0, 23, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.ChangeDialougeOptions, "GiantBird_Blink", 0)), //Sometimes this bird blinks when you look at it.
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 5))		//cut the blink short, go back to normal look
					));
					// Key 5 repeats key 2's "GiantBird_Headturn" event and closes the cycle by
					// playing key 0. Removing any key in this chain leaves the key before it
					// pointing at a missing entry.
					component.dixAnimations.Add(5, new Animation(5, 2, Content.Load<Texture2D>(str4 + @"Mt Bloom/Caveling Petmaster/Birdy/Idle"), new Vector2(31, 52), 4, 4, 53, 64, 636, 0, 23, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.ChangeDialougeOptions, "GiantBird_Headturn", 0)), //Sometimes this bird turns its head when it spots you.
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))		//cut the blink short, go back to normal look
					));
					// All six keys were added directly, so newAnimation stays null and is not
					// used.
					break;

				case NPCTypes.Pet_Arcadia_GoldenLood:
                    // The five Arcadia Lood cases share every argument except the texture path
                    // under "Sprites/Monster/Special/Loods/".
                    newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Special/Loods/Golden/Idle/Right"), new Vector2(19,37), 4, 12, 38, 42, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
				case NPCTypes.Pet_Arcadia_HealthLood:
					// Same arguments as the Golden Lood, with the Health texture.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Special/Loods/Health/Idle/Right"), new Vector2(19,37), 4, 12, 38, 42, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
				case NPCTypes.Pet_Arcadia_TreasureLood:
					// Same arguments as the Golden Lood, with the Item texture.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Special/Loods/Item/Idle/Right"), new Vector2(19,37), 4, 12, 38, 42, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
				case NPCTypes.Pet_Arcadia_TalentLood:
					// Same arguments as the Golden Lood, with the Talent texture.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Special/Loods/Talent/Idle/Right"), new Vector2(19,37), 4, 12, 38, 42, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
				case NPCTypes.Pet_Arcadia_PinLood:
					// Same arguments as the Golden Lood, with the Pin texture.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Special/Loods/Pin/Idle/Right"), new Vector2(19,37), 4, 12, 38, 42, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
				case NPCTypes.Pet_Rabby:
                    // Pet cases reuse monster textures by full path. This one shares its numeric
                    // arguments with Pet_Arcadia_WhiteRabby below.
                    newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Pillar Mountains/Rabbi/Idle/Right"), new Vector2(14, 18), 4, 12, 29, 22, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
					break;
                case NPCTypes.Pet_Bee:
                    // Loads the bee's Idle/Down texture from the monster folders.
                    newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Pillar Mountains/Bee/Idle/Down"), new Vector2(13, 45), 4, 8, 27, 49, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
                case NPCTypes.Pet_Chicken:
					// Takes the Idle/Right texture from the chicken folder used by the NPC Chicken
					// case above.
					newAnimation = new Animation(0, 1, Content.Load<Texture2D>(@"Sprites/Monster/Chicken/Idle/Right"), new Vector2(14, 23), 8, 8, 29, 31, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
                case NPCTypes.Pet_Gift:
					// A plain looping idle with no instructions.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Winterland/Present Melee/Idle/Down"), new Vector2(16, 23), 4, 18, 32, 30, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
                case NPCTypes.Pet_Jumpkin:
					// Loads the Move/Down texture instead of an idle one.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Halloween Forest/Pumpkin/Move/Down"), new Vector2(13, 28), 4, 8, 27, 32, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
                case NPCTypes.Pet_Slime:
					// Shares its numeric arguments with Pet_Arcadia_RedSlime below; only the
					// texture differs.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Pillar Mountains/Slime/Idle/Up"), new Vector2(14, 14), 4, 8, 25, 18, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
                case NPCTypes.Pet_Wisp:
					// Loads a texture named Right2 from the Temple Sphere folder.
					newAnimation = new Animation(0, 1, Content.Load<Texture2D>(@"Sprites/Monster/Temple/Sphere/Idle/Right2"), new Vector2(11, 17), 4, 14, 21, 20, 0, 0, 14, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
				case NPCTypes.Pet_Arcadia_MiniChicken:
					// Uses the NPC prefix, unlike the other pet cases around it.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(str4 + @"Mini Chicken/Idle/Right"), new Vector2(7, 14), 8, 8, 14, 17, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
                case NPCTypes.Pet_Arcadia_RedSlime:
					// Same numbers as Pet_Slime, with the Red Slime texture.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Special/Red Slime/Idle/Up"), new Vector2(14, 14), 4, 8, 25, 18, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
				case NPCTypes.Pet_Arcadia_WhiteRabby:
					// Same numbers as Pet_Rabby, with the WhiteRabbi texture.
					newAnimation = new Animation(0, 0, Content.Load<Texture2D>(@"Sprites/Monster/Special/WhiteRabbi/Idle/Right"), new Vector2(14, 18), 4, 12, 29, 22, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.Fields_FarmerGuy:
					// A plain looping idle with no instructions.
					newAnimation = new Animation(0, 2, Content.Load<Texture2D>(str4 + @"Evergrind Fields/Farm/Cowboy/Idle/Left"), new Vector2(33, 47), 4, 16, 58, 55, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

				case NPCTypes.Fields_FarmerOak:
					// A Clamp idle with no instructions.
					newAnimation = new Animation(0, 2, Content.Load<Texture2D>(str4 + @"Evergrind Fields/Farmer Oak/Idle/Down"), new Vector2(11, 35), 4, 1, 22, 38, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

				case NPCTypes.Fields_FarmerGirl:
					// A Clamp idle with no instructions.
					newAnimation = new Animation(0, 2, Content.Load<Texture2D>(str4 + @"Evergrind Fields/Farm/Brud/Idle/Down"), new Vector2(12, 32), 4, 1, 24, 35, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

                case NPCTypes.Evergrind_Commentator:
					// A Clamp animation loaded from a "Flavor/Welcome" texture.
					newAnimation = new Animation(0, 2, Content.Load<Texture2D>(str4 + @"Evergrind/Commentator/Flavor/Welcome"), new Vector2(15, 35), 5, 19, 33, 38, 0, 0, 100, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;

				case NPCTypes.Fields_PetManager:
                    // Key 0 freezes at frame 1 and then plays key 1. Key 1 plays key 0 at its end,
                    // so the two alternate for as long as the component runs.
                    component.dixAnimations.Add(0, new Animation(0, 2, Content.Load<Texture2D>(str4 + @"Evergrind Fields/Farm/Pet Manager/Wave/Down"), new Vector2(25, 35), 4, 1, 38, 39, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 80)),	//Frozen frame
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))		//then wave
					));
                    // Key 1 uses the same texture as key 0 with more frames requested (20 against
                    // 1) and a different numeric argument before LoopSettings (20 against 16).
                    component.dixAnimations.Add(1, new Animation(1, 2, Content.Load<Texture2D>(str4 + @"Evergrind Fields/Farm/Pet Manager/Wave/Down"), new Vector2(25, 35), 4, 20, 38, 39, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))		//back to the frozen frame at end
					));
					// Both keys were added directly, so the assignment after the switch does
					// nothing for this type.
					break;

                case NPCTypes.RogueLike_PinMaster:
                    // Key 1 is added before key 0. Dictionary order does not matter because
                    // lookups are by key. Its FreezeFrameRandom event takes two numbers (40, 100)
                    // where FreezeFrame takes one, and at its end it plays key 0.
                    component.dixAnimations.Add(1, new Animation(1, 1, Content.Load<Texture2D>(str4 + @"Roguelike/Pinmaster/Idle/Right"), new Vector2(25, 44), 4, 1, 43, 48, 0, 0, 9, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandom, 40, 100)),	//Frozen frame
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))		                        //back to the idle loop at end
					));
                    // Key 0 freezes at frame 1 and plays key 1 at its end, so keys 0 and 1
                    // alternate. Since key 0 exists, the key-0 check after the switch leaves it
                    // alone.
                    component.dixAnimations.Add(0, new Animation(0, 1, Content.Load<Texture2D>(str4 + @"Roguelike/Pinmaster/Idle/Right"), new Vector2(25, 44), 4, 9, 43, 48, 0, 0, 9, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true,
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 20)),	//Frozen frame
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))		//then the still pose at end
					));
					// newAnimation stays null for this type.
					break;

                default:
                    // Reached by any NPCTypes value without its own case. It uses the same
                    // arguments as the Father case, so those types show the Father texture.
                    newAnimation = new Animation(8, 2, Content.Load<Texture2D>(str4 + @"StartingTon/Papa/Laugh/Down"), new Vector2(9, 32), 8, 17, 18, 34, 0, 0, 100, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    break;
            }
            
            // Keeps any key 0 that a case added directly. For single-animation cases this stores
            // the local there, so its first constructor argument (8, 100 and so on) never serves
            // as the key. The indexer assignment inserts the key or replaces an existing value,
            // where Add would throw on a duplicate.
            if (!component.dixAnimations.ContainsKey(0))
                component.dixAnimations[0] = newAnimation;

            // Starts key 0 with RestartIfPlaying, not the IgnoreIfPlaying each animation was built
            // with, so the returned component always starts from key 0's beginning. Key 0 is
            // always present here, because every case either added it or set newAnimation.
            component.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            // The caller receives the component already on key 0.
            return component;
        }
    }
}
