/*
 * A floor plate for a math puzzle. It shows a symbol (an operator, an equals sign, a number or an
 * enemy picture) as a separate animated effect next to itself, and it reports presses to its
 * NumberPuzzleBagman. One of the two SetInfo overloads must run first: it stores the plate's role
 * and collider and creates xNumberEffect at a fixed offset from the plate's current position. On
 * non-client roles, Update checks each frame whether any player's movement collider overlaps the
 * plate and calls xBag.ButtonPressed; as server it also sends instruction 0, which clients handle
 * in OnNetworkInstruction. Press and Depress keep the plate animation, the symbol animation and
 * bPressed in step.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
namespace SoG
{
    /// <summary>
    /// Inherits its transform and render component from DynamicEnvironment, and overrides Update,
    /// Setup and OnNetworkInstruction. Press and Depress call SwitchAnimation on that render
    /// component, so it must hold animations with ids 1 and 3.
    /// </summary>
    public class MathPressurePlate : DynamicEnvironment
    {
        /// <summary>
        /// Stored as a byte. The SetInfo overload with a number picks a texture by this value:
        /// Finish, Addition, Subtraction, Multiplication and Division each have a fixed texture.
        /// Every other value, including Start and Number, builds the path from byNumber. The enemy
        /// overload always sets Enemy.
        /// </summary>
        public enum MathType : byte { Addition, Subtraction, Multiplication, Division, Enemy, Start, Finish, Number };
        /// <summary>
        /// The puzzle controller that this plate reports to. Update and OnNetworkInstruction
        /// dereference it whenever they decide a press happened, so it must be assigned before a
        /// player can reach the plate or an instruction can arrive.
        /// </summary>
        public Bagmen.NumberPuzzleBagman xBag;

        public Vector2 v2PuzzlePosition;
        /// <summary>
        /// Set by SetInfo. The enemy overload forces it to Enemy whatever was there before.
        /// </summary>
        public MathType enMathType;
        /// <summary>
        /// Only the numeric SetInfo overload sets this, and only its fallback branch reads it, as a
        /// texture name suffix. The enemy overload leaves it at whatever it held, zero by default.
        /// </summary>
        public byte byNumber;
        /// <summary>
        /// Update reads this flag to decide between a first press and a plate that is already down.
        /// Within this class only Press and Depress change it, so Update never sets it directly.
        /// </summary>
        public bool bPressed;

        /// <summary>
        /// Stays Null unless the enemy SetInfo overload runs. That overload also uses it to choose
        /// the sprite texture.
        /// </summary>
        public EnemyCodex.EnemyTypes enEnemyToSpawn = EnemyCodex.EnemyTypes.Null;
        public List<Collider> lcolSpecialList = new List<Collider>();

        /// <summary>
        /// The area tested against each player's movement collider in Update. SetInfo supplies it
        /// and clears its bIsLarge flag. Update dereferences it, so SetInfo must run before the
        /// first Update.
        /// </summary>
        public Collider colCollider;

        /// <summary>
        /// The symbol drawn next to the plate. It is a separate effect, so it has its own
        /// animations, switched in parallel with the plate's. It is null until SetInfo runs, and
        /// Press and Depress dereference it without a check.
        /// </summary>
        public SortedAnimated xNumberEffect;

        /// <summary>
        /// When false, Update returns at once, so players standing on the plate are ignored.
        /// OnNetworkInstruction, Press and Depress still work regardless of this flag.
        /// </summary>
        public bool bAllowSwitch = true;

        /// <summary>
        /// Configures a numeric, operator, equals or start plate. It builds one dictionary of five
        /// symbol animations with ids 0 to 4. The branches differ only in the texture path; their
        /// timings and instructions are identical. Any change to one branch's animation list has to
        /// be repeated in the other five to keep the plates consistent.
        /// </summary>
        public void SetInfo(Collider col, MathType enMathType, byte byNumber)
        {
            // The parameters shadow the fields, so the this. prefix is needed. Without it, the
            // assignments would write the parameters to themselves and leave the fields unset.
            this.enMathType = enMathType;
            this.byNumber = byNumber;

            // The collider is stored, not copied. Changes made to it here or elsewhere affect the
            // plate's press detection.
            this.colCollider = col;
            // Cleared on every plate before its collider is used in Update.
            col.bIsLarge = false;

            // Keys are animation ids. Press asks the effect for id 1 and Depress for id 3, so
            // those keys must exist. Dictionary.Add throws on a duplicate key, so each id may
            // appear only once per plate.
            Dictionary<ushort, Animation> dixAnimation = new Dictionary<ushort, Animation>();
            // Chooses the symbol texture. The later else branch catches every MathType not tested
            // here, so adding a new operator means adding a branch before it, or the plate will
            // look up a texture named after byNumber.
            if (enMathType == MathType.Finish)
            {
                // Id 0 has one animation instruction, a PlayAudio at the start. Id 4 (added last)
                // follows the same pattern with different audio values.
                dixAnimation.Add(0, new Animation(0, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Equalsign"), new Vector2(0, 0), 4, 1, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 }))));


                // Id 1, used by Press. It starts by jumping to frame 2 and attaches PlayAudio
                // events at the start and at frames 3 and 4.
                dixAnimation.Add(1, new Animation(1, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Equalsign"), new Vector2(0, 0), 4, 4, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 3 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 4 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

                // Id 2 starts by jumping to frame 4 with one PlayAudio at the start. Nothing in
                // this class switches to it directly.
                dixAnimation.Add(2, new Animation(2, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Equalsign"), new Vector2(0, 0), 4, 4, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 4 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

                // Id 3, used by Depress. It jumps to frame 5, plays audio at the start and at
                // frames 6 and 7, and issues a PlaySound when the animation ends.
                dixAnimation.Add(3, new Animation(3, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Equalsign"), new Vector2(0, 0), 4, 8, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 5 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 6 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 7 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, new float[] { 0 }))));

                // Id 4 has a single start-time PlayAudio, the same shape as id 0 but with a
                // different second value.
                dixAnimation.Add(4, new Animation(4, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Equalsign"), new Vector2(0, 0), 4, 1, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));
            }
            else if (enMathType == MathType.Addition)
            {
                // Same five-animation layout as the equals plate, with the Addition texture.
                dixAnimation.Add(0, new Animation(0, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Addition"), new Vector2(0, 0), 4, 1, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 }))));


                dixAnimation.Add(1, new Animation(1, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Addition"), new Vector2(0, 0), 4, 4, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 3 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 4 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

                dixAnimation.Add(2, new Animation(2, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Addition"), new Vector2(0, 0), 4, 4, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 4 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

                dixAnimation.Add(3, new Animation(3, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Addition"), new Vector2(0, 0), 4, 8, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 5 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 6 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 7 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, new float[] { 0 }))));

                dixAnimation.Add(4, new Animation(4, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Addition"), new Vector2(0, 0), 4, 1, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));
            }
            else if (enMathType == MathType.Multiplication)
            {
                // Same five-animation layout, with the Multiplication texture.
                dixAnimation.Add(0, new Animation(0, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Multiplication"), new Vector2(0, 0), 4, 1, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 }))));


                dixAnimation.Add(1, new Animation(1, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Multiplication"), new Vector2(0, 0), 4, 4, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 3 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 4 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

                dixAnimation.Add(2, new Animation(2, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Multiplication"), new Vector2(0, 0), 4, 4, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 4 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

                dixAnimation.Add(3, new Animation(3, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Multiplication"), new Vector2(0, 0), 4, 8, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 5 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 6 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 7 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, new float[] { 0 }))));

                dixAnimation.Add(4, new Animation(4, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Multiplication"), new Vector2(0, 0), 4, 1, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));


            }
            else if (enMathType == MathType.Division)
            {
                // Same five-animation layout, with the Division texture.
                dixAnimation.Add(0, new Animation(0, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Division"), new Vector2(0, 0), 4, 1, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 }))));


                dixAnimation.Add(1, new Animation(1, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Division"), new Vector2(0, 0), 4, 4, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 3 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 4 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

                dixAnimation.Add(2, new Animation(2, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Division"), new Vector2(0, 0), 4, 4, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 4 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

                dixAnimation.Add(3, new Animation(3, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Division"), new Vector2(0, 0), 4, 8, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 5 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 6 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 7 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, new float[] { 0 }))));

                dixAnimation.Add(4, new Animation(4, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Division"), new Vector2(0, 0), 4, 1, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));
            }
            else if (enMathType == MathType.Subtraction)
            {
                // Same five-animation layout, with the Subtraction texture.
                dixAnimation.Add(0, new Animation(0, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Subtraction"), new Vector2(0, 0), 4, 1, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 }))));


                dixAnimation.Add(1, new Animation(1, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Subtraction"), new Vector2(0, 0), 4, 4, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 3 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 4 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

                dixAnimation.Add(2, new Animation(2, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Subtraction"), new Vector2(0, 0), 4, 4, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 4 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

                dixAnimation.Add(3, new Animation(3, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Subtraction"), new Vector2(0, 0), 4, 8, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 5 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 6 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 7 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, new float[] { 0 }))));

                dixAnimation.Add(4, new Animation(4, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Subtraction"), new Vector2(0, 0), 4, 1, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));
            }
            else
            {
                // The fallback texture name is the decimal text of byNumber appended to the folder
                // path. For example, byNumber 7 loads ".../MathPuzzle/7". A value with no matching
                // asset makes the content load fail at this point.
                dixAnimation.Add(0, new Animation(0, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/" +byNumber), new Vector2(0, 0), 4, 1, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 }))));


                dixAnimation.Add(1, new Animation(1, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/" +byNumber), new Vector2(0, 0), 4, 4, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 3 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 4 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

                dixAnimation.Add(2, new Animation(2, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/" +byNumber), new Vector2(0, 0), 4, 4, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 4 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

                dixAnimation.Add(3, new Animation(3, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/" +byNumber), new Vector2(0, 0), 4, 8, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 5 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 6 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 7 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, new float[] { 0 }))));

                dixAnimation.Add(4, new Animation(4, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/" +byNumber), new Vector2(0, 0), 4, 1, 11, 15, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));
            }
            // The effect's position is computed once, from the plate's position at the time of
            // this call, plus an offset of 13, 5. The plate must therefore be placed before
            // SetInfo runs, or the symbol will appear at the old spot. The value returned by
            // _EffectMaster_AddEffect is what the plate keeps and switches later.
            xNumberEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xTransform.v2Pos + new Vector2(13f, 5f), 0, dixAnimation));
            // A fixed virtual height applied to every symbol effect, in both overloads.
            xNumberEffect.xRenderComponent.fVirtualHeight = -100f;
            // Keeps the effect alive after an animation finishes, so the symbol stays visible
            // between Press and Depress.
            xNumberEffect.bDestroyAtEnd = false;
        }
        /// <summary>
        /// Configures a plate that shows an enemy picture. It records the enemy type and builds the
        /// same ids 0 to 4 as the numeric overload, plus ids 10 and 11. Its frames use a different
        /// size and origin than the numeric symbols, and it places the effect at the same 13, 5
        /// offset.
        /// </summary>
        public void SetInfo(Collider col, EnemyCodex.EnemyTypes enEnemyType)
        {
            // Overwrites any earlier role, so a plate configured by both overloads ends up as
            // Enemy.
            enMathType =MathType.Enemy;
            enEnemyToSpawn = enEnemyType;

            this.colCollider = col;
            col.bIsLarge = false;


            // The default also serves as the fallback. Any enemy type other than the four tested
            // below, Null included, shows the Cacute picture.
            string strBook = "Cacute";
            // Maps the enemy type to the texture file name. The file names do not always match the
            // enum names, for example Desert_OrangeSlime maps to "Slime" and Desert_Bird maps to
            // "Birdy".
            if (enEnemyType == EnemyCodex.EnemyTypes.Desert_Cacute)
            {
                strBook = "Cacute";
            }
            else if (enEnemyType == EnemyCodex.EnemyTypes.Desert_OrangeSlime)
            {
                strBook = "Slime";
            }
            else if (enEnemyType == EnemyCodex.EnemyTypes.Desert_Solem)
            {
                strBook = "Solem";
            }
            else if (enEnemyType == EnemyCodex.EnemyTypes.Desert_Bird)
            {
                strBook = "Birdy";
            }
            // Same animation ids and frame instructions as the numeric plate, so Press and Depress
            // work identically. Only the texture and frame geometry change.
            Dictionary<ushort, Animation> dixAnimation = new Dictionary<ushort, Animation>();
            // Every enemy animation uses origin 8, 2 and frame size 27 by 19, instead of 0, 0 and
            // 11 by 15.
            dixAnimation.Add(0, new Animation(0, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/"+strBook), new Vector2(8, 2), 4, 1, 27, 19, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 }))));


            // Id 1, triggered by Press: it jumps to frame 2 and plays audio at the start and at
            // frames 3 and 4.
            dixAnimation.Add(1, new Animation(1, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/"+strBook), new Vector2(8, 2), 4, 4, 27, 19, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 2 })),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 3 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 4 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

            dixAnimation.Add(2, new Animation(2, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/"+strBook), new Vector2(8, 2), 4, 4, 27, 19, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 4 })),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

            dixAnimation.Add(3, new Animation(3, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/"+strBook), new Vector2(8, 2), 4, 8, 27, 19, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 5 })),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 2 })),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 6 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, -1 })),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 7 }), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 0 })),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, new float[] { 0 }))));

            dixAnimation.Add(4, new Animation(4, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/"+strBook), new Vector2(8, 2), 4, 1, 27, 19, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));



            // Id 10 exists only on enemy plates. It jumps to frame 5 and plays audio. Its
            // TriggerAtEnd instruction starts id 11, so an effect switched to 10 ends up resting
            // in 11.
            dixAnimation.Add(10, new Animation(10, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/" +strBook), new Vector2(8, 2), 4, 8, 27, 19, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 5 })),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 })),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { 11 }))));



            // Id 11 is the target of id 10's end instruction. It has a single start-time
            // PlayAudio.
            dixAnimation.Add(11, new Animation(11, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/"+strBook), new Vector2(8, 2), 4, 1, 27, 19, 0, 0, 8, Animation.LoopSettings.Continue, Animation.CancelOptions.Cancellable, true, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayAudio, new float[] { 0, 1 }))));

            // Same placement and lifetime settings as the numeric overload. The position is again
            // taken from the plate's transform at call time.
            xNumberEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xTransform.v2Pos + new Vector2(13f, 5f), 0, dixAnimation));
            xNumberEffect.xRenderComponent.fVirtualHeight = -100f;
            xNumberEffect.bDestroyAtEnd = false;
        }

        /// <summary>
        /// Detects players stepping on the plate. It runs only on non-client roles and only while
        /// bAllowSwitch is true. It reports to xBag rather than changing the plate's visuals
        /// itself.
        /// </summary>
        public override void Update()
        {
            // Checked before the role so a disabled plate costs nothing on any role.
            if (!bAllowSwitch)
            {
                return;
            }
            // Clients never detect presses locally. They learn of presses through instruction 0 in
            // OnNetworkInstruction, which keeps the host as the single source of presses.
            if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // True if at least one player overlaps. The loop stops at the first hit, so two
            // players on the plate count as one press, not two.
            bool playerSteppingOn = false;

            // Iterates every player in the game's player dictionary, local and remote alike. Each
            // player's movement collider is tested, not their other colliders.
            foreach (PlayerView player in Program.game.dixPlayers.Values)
            {
                // The first hit ends the loop. Players later in the dictionary are then not tested
                // this frame.
                if (Program.game.xCollisionMaster.TryCollision(player.xEntity.xCollisionComponent.xMovementCollider, colCollider))
                {
                    playerSteppingOn = true;
                    break;
                }
            }

            // When nobody stands on the plate, nothing happens here. Stepping off does not call
            // Depress, so releasing the plate has to come from outside Update.
            if (playerSteppingOn)
            {
                // The first frame of contact on a plate that is not already down.
                if (!bPressed)
                {
                    // Runs before the network message, so the host's own state updates first.
                    xBag.ButtonPressed(this);
                    // Only the server broadcasts instruction 0. A non-networked game reaches
                    // ButtonPressed above but sends nothing.
                    if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        SendNetworkInstruction(0);
                }
                else
                {
                    // A plate that is already pressed is reported again on every frame a player
                    // stays on it, but only while xBag.iCalculusCompleteCooldown is above zero.
                    // Clients have already returned above, so this role test passes on every role
                    // that reaches it.
                    if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        if (xBag.iCalculusCompleteCooldown > 0)
                            xBag.ButtonPressed(this);
                }
            }
        }

        /// <summary>
        /// Applies a press that the server detected. It checks bPressed so a plate already down
        /// locally is not reported to xBag a second time.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Only code 0 is handled, and other codes are ignored. The array must hold at least
            // one value, since element 0 is read without a length check.
            if(p_af[0] == 0)
                if(!bPressed)
                    xBag.ButtonPressed(this);
        }

        /// <summary>
        /// Puts the plate and its symbol into the pressed state. Both switch to animation 1, so the
        /// plate's render component and the symbol effect must each have that id. Calling it while
        /// already pressed switches again rather than returning early.
        /// </summary>
        public void Press()
        {
            // Switches the plate's own render component, registered in Setup.
            xRenderComponent.SwitchAnimation(1);
            // AsAnimated is called on the symbol's render component, which was created by
            // CreateChameleon in SetInfo, so SetInfo must run before the first Press.
            xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
            // Set after both switches, which is the order Update relies on when it checks the flag
            // on the next frame.
            bPressed = true;
        }

        /// <summary>
        /// Returns the plate to its raised state. It acts only when the plate is pressed, so
        /// repeated calls and calls on a raised plate do nothing.
        /// </summary>
        public void Depress()
        {
            // This check keeps the release animation, id 3, with its end-of-animation sound from
            // replaying on a plate that is already raised.
            if (bPressed)
            {
                // Id 3 on both the plate and the symbol. The symbol's id 3 jumps to frame 5 and
                // plays its audio sequence.
                xRenderComponent.SwitchAnimation(3);
                xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(3);
                bPressed = false;
            }
        }

        /// <summary>
        /// Adds the plate's render component to the render master through RegisterBelowSorted.
        /// SetInfo adds the symbol effect separately, through the effect master.
        /// </summary>
        public override void Setup()
        {
            // Registered below sorted sprites, so the plate is drawn beneath them. Its symbol is a
            // separate effect and keeps its own fixed virtual height.
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xRenderComponent);
        }
    }
}
