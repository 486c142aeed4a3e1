/*
 * Runs the end-game statue sequence and a wind ambience around it. CreateStatue builds the statue
 * effect and keeps it in xStatue, which Update later switches between animations, so it must run
 * before Update reaches state 2. Update starts or stops the wind loop by the local player's
 * height. It then steps a state field: 2 waits for any player to enter a zone, 1 counts frames
 * through shakes, particles and sound, and 0 does nothing. At frame 80 it disables the blocking
 * collider, adds an invisible teleport field and sets a flag.
 */
using System;
using SoG;
using Microsoft.Xna.Framework;
using System.Collections.Generic;



namespace Bagmen
{
    #region Class EndGame_ElmevoStatueBagman
    public class EndGame_ElmevoStatueBagman : Bagman
    {

        #region Fields
        public int iCounter;
        public int iStatueState;
        public SortedAnimated xStatue;
        public SoundSystem.CueWrapper cueWind;
        /// <summary>
        /// Replaced in OnAdd; RegisterCollider registers whichever box this field holds when it is
        /// called.
        /// </summary>
        public Collider colStatueBlockCollider = new BoxCollider(2288, 147, 67, 21);
        #endregion Fields


        #region Methods

        public override void OnAdd() {
            this.colStatueBlockCollider = new BoxCollider(288, 1947, 67, 21);
        }


        /// <summary>
        /// Animation 1 triggers animation 2 at its end, so the start sequence hands over to the
        /// looping idle by itself.
        /// </summary>
        public SortedAnimated CreateStatue(Vector2 v2Pos, ushort iAnim = 0)
        {
            var dixAnimations = new Dictionary<ushort, Animation>();


            dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Bkg/PathDown/Top/BonusPillar/ElmevoStatue/Start"),
                new Vector2(35, 108), 4, 1, 73, 129, 0, 0, 11, Animation.LoopSettings.Clamp,
                Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dixAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Bkg/PathDown/Top/BonusPillar/ElmevoStatue/Start"),
                new Vector2(35, 108), 4, 21, 73, 129, 0, 0, 11, Animation.LoopSettings.Clamp,
                Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2)));
            dixAnimations[2] = new Animation(2, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Bkg/PathDown/Top/BonusPillar/ElmevoStatue/Idle"),
                new Vector2(35, 108), 4, 16, 73, 129, 0, 0, 8, Animation.LoopSettings.Looping,
                Animation.CancelOptions.IgnoreIfPlaying, true, true);

            this.xStatue = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, iAnim, dixAnimations));
            // Keeps the statue in the world after a clamped animation finishes, so later
            // SwitchAnimation calls still have a target.
            this.xStatue.bDestroyAtEnd = false;

            return this.xStatue;
        }

        public override void Update()
        {
            // Fortress wind ambience
            if(!CAS.Flags.Contains(FlagCodex.FlagID._EndGame_FlyingFortress_TookLift)) {
                if(this.cueWind == null) {
                    // The wind only changes state across the Y = 1800 line; at exactly 1800 a
                    // playing cue keeps playing and a missing one is not started.
                    if(CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y > 1800.0f) {
                        this.cueWind = CAS.SoundSystem.PlayTrackableInterfaceCue("FlyingFortress_WindAmbience");
                    }
                }
                else {
                    if(CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y < 1800.0f) {
                        this.cueWind.Stop();
                        this.cueWind = null;
                    }
                }
            }

            if (this.iStatueState == 2)
            {
                //Trigger when entering zone
                Rectangle r1 = new Rectangle(245, 2005, 146, 50);
                // Checks every player, not just the local one, and stops at the first one found
                // inside x 245–390, y 2005–2054.
                foreach (var px in Program.game.dixPlayers.Values)
                {
                    if (r1.Contains(Utility.Vector2ToPoint(px.xEntity.xTransform.v2Pos)))
                    {
                        CAS.SoundSystem.PlayInterfaceCue("BishopPortalOpens");
                        this.iStatueState = 1;
                        this.iCounter = 0;
                        this.xStatue.xRenderComponent.AsAnimated().SwitchAnimation(1);
                        break;
                    }
                }
            }
            else if (this.iStatueState == 1)
            {
                // Frames 41 to 59 get a light shake, frame 68 gets the heavy shake and particles,
                // and frame 80 finishes the sequence.
                this.iCounter++;
                if (this.iCounter > 40 && this.iCounter < 60)
                {
                    CAS.Camera.SetShake(15);
                }
                else if (this.iCounter == 68)
                {
                    CAS.Camera.SetShake(54);

                    Vector2 v2Flt = new Vector2(0, 1800) + new Vector2(324, 101);
                    Vector2 v2Fbr = new Vector2(0, 1800) + new Vector2(324, 158);

                    CAS.SoundSystem.PlayCue("BishopPortalAmbience", new Vector2(0, 1800) + new Vector2(324, 158));
                    Int32 iCount = 40;
                    List<SortedAnimated.SortedAnimatedEffects> li = new List<SortedAnimated.SortedAnimatedEffects>
                {
                    SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall,
                    SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium,
                    SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig
                };
                    for (Int32 i = 0; i < iCount; i++)
                    {
                        // t runs from 0 to 39/40, so particles climb from (324,1958) toward
                        // (324,1901) without reaching it; i = 20 gives t = 0.5 and (324,1929.5).
                        Vector2 v2Cur = Vector2.Lerp(v2Fbr, v2Flt, i / (Single)(iCount));
                        Vector2 v2Dir = new Vector2(1.0f, 0);
                        // Even particles head left and odd ones head right, each tilted by a
                        // random angle in [-0.1, 0.1).
                        if (i % 2 == 0) v2Dir = new Vector2(-1.0f, 0);
                        v2Dir = Utility.RotateDirectionVector(v2Dir, -0.1f + 0.2f * (Single)(CAS.RandomInVisual.NextDouble()));

                        // Each particle starts 4 pixels behind its heading, picks one of the three
                        // orb sizes at random and moves at a speed between 1 and 3.
                        var dl = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                            v2Cur - v2Dir * 4.0f, li[CAS.RandomInVisual.Next(li.Count)],
                            v2Dir * (1.0f + 2.0f * (Single)(CAS.RandomInVisual.NextDouble())),
                            120, 10, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
                        // Randomizes the playback rate between 0.3 and 0.5 so the particles do not
                        // animate in step.
                        dl.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.3f + 0.2f * (Single)CAS.RandomInVisual.NextDouble();
                    }
                }
                //At a specific time in that effect unblock the statue, add the actual teleportfield without its visuals and set state to none.
                else if (this.iCounter == 80)
                {
                    this.colStatueBlockCollider.bIsActive = false;
                    var telefield = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.TeleportField, new Vector2(0, 1800) + new Vector2(323, 159)) as TeleportField;
                    telefield.SetInfo(Level.ZoneEnum.Endgame_BishopBattleArena, 0, new PlayerView());
                    telefield.xDistortedRC.fVirtualHeight = 0;
                    // Both render components are unregistered, so the field works but draws
                    // nothing; the statue's own animation is what the player sees.
                    telefield.xDistortedRC.Unregister();
                    telefield.xRenderComponent.Unregister();
                    // A thin 28 by 3 interact box at (310,1954) sets where a player must stand to
                    // be teleported.
                    telefield.colInteractCollider = new BoxCollider(310, 1954, 28, 3);

                    // State 0 ends the sequence; the flag records that the statue has been
                    // activated.
                    this.iStatueState = 0;
                    CAS.Flags.Add(FlagCodex.FlagID._Endgame_Statue_ElmevoStatue);
                }
            }
        }

        public void RegisterCollider()
        {
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colStatueBlockCollider);
        }

        #endregion Methods
    }
    #endregion
}
