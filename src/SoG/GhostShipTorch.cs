/*
 * Runs a torch bowl on the ghost ship that masks can light and that goes out when its timer runs
 * down. SetInfo must run first: it creates the torch effect and a shadow, both tied to this
 * entity's transform and hidden until an animation callback with value 0 shows them. It can also
 * start a spawn-circle sequence. Update moves iSpawnState from 1 (waiting to create the circle) to
 * 2 (waiting 60 frames, then animation 101). In every other state except 10 it bobs the torch,
 * counts down the burn and disappear timers, and lights the torch when a mask comes near. State 10
 * stops all updating.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    public class GhostShipTorch : DynamicEnvironment
    {
        /// <summary>
        /// Burn time in frames that LightTorch writes into iLitCounter, taken from SetInfo's
        /// iBurnTime.
        /// </summary>
        public int iSetLitCounterLMAO = 100;
        /// <summary>
        /// Frames left before the torch goes out. It is decremented every idle frame, so it goes
        /// negative while unlit and only passes through 0 after a lighting.
        /// </summary>
        public int iLitCounter;
        /// <summary>
        /// Point relative to the entity used for the mask proximity checks; SetInfo replaces the
        /// default with (0, -5).
        /// </summary>
        public Vector2 v2OffsetToTorch = new Vector2( 0f, -38f );
        public SortedAnimated xTorch;
        public StaticRenderComponent xShadow;

        public SortedAnimated xSpawnCircle;
        public int iCreateSpawnCircleAt = 2;
        public int iSpawnCounter;
        public int iSpawnState;  // 0: idle 1: create spawn circle after X frames 2: spawn circle created, switch animation after 60 frames 10: disappeared
        /// <summary>
        /// Frames until the torch plays animation 200 and enters state 10; 0 or less means no
        /// countdown.
        /// </summary>
        public int iDisappearIn;

        public void SetInfo( int iBurnTime, int iWithSpawnCircle = 0 )
        {
            // A positive iWithSpawnCircle delays circle creation by that many Update frames and
            // plays animation 100 meanwhile. With 0 the torch starts directly in state 0.
            if( iWithSpawnCircle > 0 )
            {
                iCreateSpawnCircleAt = iWithSpawnCircle;
                iSpawnState = 1;
                iSpawnCounter = 0;
                xRenderComponent.SwitchAnimation(100);
            }

            v2OffsetToTorch = new Vector2( 0f, -5f );

            iSetLitCounterLMAO = iBurnTime;

            Dictionary<ushort, Animation> dixTorchAnim = new Dictionary<ushort, Animation>();
            float fMaskYPos = 29f;

            // Animation 0 is the unlit bowl and 1 the lit one; each is given a second texture as
            // its twilight texture.
            dixTorchAnim[0] = new Animation( 0, 2, CAS.RegionContent.Load<Texture2D>( "Sprites/NPC/Ghost Ship/Torch/Bowl/UnlitNoHands" ),
                new Vector2( 11f, fMaskYPos ), 5, 1, 23, 31, 0, 0, 11, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true );
            dixTorchAnim[1] = new Animation( 1, 2, CAS.RegionContent.Load<Texture2D>( "Sprites/NPC/Ghost Ship/Torch/Bowl/LitNoHands" ),
                new Vector2( 11f, fMaskYPos ), 5, 8, 23, 31, 0, 0, 11, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true );

            dixTorchAnim[0].txTwilightTexture = CAS.RegionContent.Load<Texture2D>( "Sprites/NPC/Ghost Ship/Torch/Bowl/UnlitHands" );
            dixTorchAnim[1].txTwilightTexture = CAS.RegionContent.Load<Texture2D>( "Sprites/NPC/Ghost Ship/Torch/Bowl/LitHands" );

            xTorch = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, 0, dixTorchAnim));

            xTorch.xRenderComponent.fVirtualHeight = 3.0f;
            // Sharing xTransform makes the torch follow this entity.
            xTorch.xRenderComponent.xTransform = xTransform;
            xTorch.xRenderComponent.fAlpha = 0f;

            xShadow = new StaticRenderComponent( CAS.RegionContent.Load<Texture2D>( "Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle" ) );
            Program.game.xRenderMaster.RegisterShadowLayer( xShadow, 60 );
            xShadow.xTransform = xTransform;
            xShadow.v2Offset = new Vector2( 8f, 0f );
            xShadow.txTwilightRender = RenderMaster.txNullTex_ForceRender;
            xShadow.fScale = 0.5f;
            xShadow.fAlpha = 0.8f;
            // The shadow ends up hidden, and the value-0 callback restores it to 0.8.
            xShadow.fAlpha = 0f;
        }

        public void CreateSpawnCircle()
        {
            // Builds two animations from one sheet. Animation 0 raises a
            // PlayAnimationAndFireNetworkInstruction event with value 1 at frame 5 and plays
            // animation 1 at its end. Animation 1 jumps to frame 25 at its start and replays
            // itself at its end. bDestroyAtEnd is false, so the circle stays until the value-0
            // callback scales it out.
            Dictionary<ushort, Animation> dixSpawnCircleAnim = new Dictionary<ushort, Animation>();

            dixSpawnCircleAnim[0] = new Animation( 0, 1, CAS.RegionContent.Load<Texture2D>( "Sprites/Monster/Ghost Ship/Skeleton/Spawn/SpawnCircle" ),
                new Vector2( 13f, 6f ), 4, 0, 26, 13, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
                {
                    new AnimationInstruction( new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameX, 5f ), new AnimInsEvent( AnimInsEvent.EventType.PlayAnimationAndFireNetworkInstruction, 1 ) ),
                    new AnimationInstruction( new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd ), new AnimInsEvent( AnimInsEvent.EventType.PlayAnimation, 1 ) ),
                } );
            dixSpawnCircleAnim[1] = new Animation( 1, 1, CAS.RegionContent.Load<Texture2D>( "Sprites/Monster/Ghost Ship/Skeleton/Spawn/SpawnCircle" ),
                new Vector2( 13f, 6f ), 4, 25 + 17, 26, 13, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
                {
                    new AnimationInstruction( new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtStart ), new AnimInsEvent( AnimInsEvent.EventType.GoToFrame, 25f ) ),
                    new AnimationInstruction( new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd ), new AnimInsEvent( AnimInsEvent.EventType.PlayAnimation, 1 ) ),
                } );

            xSpawnCircle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, 2, dixSpawnCircleAnim));
            xSpawnCircle.bDestroyAtEnd = false;
            xSpawnCircle.xRenderComponent.v2OffsetRenderPos.Y = 3f;
            xSpawnCircle.xRenderComponent.fVirtualHeight = -20f;
        }

        public override void OnAnimationCallback( AnimationInstruction xIns )
        {
            if( xIns.xEvent.afAlterableValues[0] == 0f )
            {
                // Value 0 ends the spawn sequence: the torch plays animation 0, the torch and
                // shadow are shown, and the state is reset to 0.
                xRenderComponent.SwitchAnimation( 0 );
                xTorch.xRenderComponent.fAlpha = 1f;
                xShadow.fAlpha = 0.8f;
                iSpawnCounter = 0;
                iSpawnState = 0;

                if( xSpawnCircle != null )
                {
                    Program.game._EntityMaster_AddWatcher( new Watchers.ScaleOutRenderComponent( xSpawnCircle.xRenderComponent, 12, 1f, false, 16, xSpawnCircle ), false );
                    // Cleared so that the circle is handed to the scaling watcher only once.
                    xSpawnCircle = null;
                }
            }
            else if( xIns.xEvent.afAlterableValues[0] == 1f )
            {
                // Value 1 hides the torch and shadow without touching any timer.
                xShadow.fAlpha = 0f;
                xTorch.xRenderComponent.fAlpha = 0f;
            }
        }

        public override void Update()
        {
            if( iSpawnState == 10 )
                return;
            if( iSpawnState == 1 )
            {
                ++iSpawnCounter;
                // The counter rises before the test, so with iCreateSpawnCircleAt 2 the circle
                // appears on the second Update.
                if( iSpawnCounter == iCreateSpawnCircleAt )
                {
                    iSpawnState = 2;
                    iSpawnCounter = 0;

                    CreateSpawnCircle();
                }
            }
            else if( iSpawnState == 2 )
            {
                ++iSpawnCounter;
                // Animation 101 is started once, on the 60th frame after the circle appears; the
                // counter keeps rising but never matches again.
                if( iSpawnCounter == 60 )
                {
                    xRenderComponent.SwitchAnimation( 101 );
                }
            }
            else
            {
                // Every state other than 1, 2 and 10 lands here. Bobbing only applies while
                // animation 0 plays.
                if( xRenderComponent.iActiveAnimation == 0 )
                {
                    int iCurFrame = xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                    List<Vector2> lv2LOL = new List<Vector2>() {
                        new Vector2( 0f, 0f ), new Vector2( 0f, 1f ), new Vector2( 0f, 2f ), new Vector2( 0f, 2f ), new Vector2( 0f, 1f ), new Vector2( 0f, 0f ), new Vector2( 0f, 0f ), new Vector2( 0f, 0f )
                    };
                    // The table covers rendered frames 0 to 7, so the animation must not render a
                    // frame past 7.
                    xTorch.xRenderComponent.v2OffsetRenderPos = lv2LOL[iCurFrame];

                    // Shadow scale follows the bob height: Y values of 0, 1 and 2 give 0.55, 0.60
                    // and 0.65.
                    xShadow.fScale = 0.55f + 0.05f * xTorch.xRenderComponent.v2OffsetRenderPos.Y;
                }

                if( iDisappearIn > 0 )
                {
                    // Pre-decrement means a value of 1 triggers on the next idle frame.
                    if( --iDisappearIn == 0 )
                    {
                        xRenderComponent.SwitchAnimation( 200 );
                        iSpawnState = 10;
                    }
                }

                --iLitCounter;
                // True only on the frame a lit torch runs out; e.g. with a burn time of 100, the
                // torch goes out 100 idle frames after it is lit.
                if( iLitCounter == 0 )
                {
                    xTorch.xRenderComponent.AsAnimated().SwitchAnimation( 0 );
                    CAS.SoundSystem.PlayCue( "CannonFuseGoesOut", xTransform );
                    SortedAnimated xCandle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTorch.xRenderComponent.xTransform.v2Pos, new Animation(0, 0,
                        CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Ghost Ship/Torch/Bowl/GoOut")
                        , new Vector2(6f, 19f), 3, 11, 13, 20, 52, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)));

                    xCandle.xRenderComponent.v2OffsetRenderPos = new Vector2( 0f, -9f );
                    xCandle.xRenderComponent.fVirtualHeight = 11f;
                }
                // A following mask within 16 units of the torch point, or a dashing mask within
                // 14, calls LightTorch; several masks at once just repeat the reset.
                foreach( DynamicEnvironment xDynEnv in Program.game.xEntityMaster.dixDynamicEnvironment.Values )
                {
                    if( xDynEnv is GhostMask_Following )
                    {
                        if( Vector2.Distance( xDynEnv.xTransform.v2Pos, xTransform.v2Pos + v2OffsetToTorch ) < 16f )
                        {
                            LightTorch();
                        }
                    }
                }
                foreach( ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values )
                {
                    if( xSpell is _EnemySpells_DashingTwilightMask )
                    {
                        if( Vector2.Distance( xSpell.xTransform.v2Pos, xTransform.v2Pos + v2OffsetToTorch ) < 14f )
                        {
                            LightTorch();
                        }
                    }
                }
            }
        }

        public void LightTorch()
        {
            if( iLitCounter > iSetLitCounterLMAO )
                return;
            CAS.SoundSystem.PlayCue( "DeathMarkDisAppear", xTransform );
            // Every call resets the timer and plays the sound, so a mask lingering near the torch
            // keeps it burning. The lit animation and flash effect start only when the torch is
            // not already lit.
            iLitCounter = iSetLitCounterLMAO;
            if( xTorch.xRenderComponent.AsAnimated().iActiveAnimation != 1 )
            {
                xTorch.xRenderComponent.AsAnimated().SwitchAnimation( 1 );
                IEffect xEffectLOL = Program.game._EffectMaster_AddEffect( SortedAnimated.CreateChameleon( xTransform.v2Pos + new Vector2( 0f, -10f ), new Animation( 0, 0, CAS.RegionContent.Load<Texture2D>( "Sprites/NPC/Ghost Ship/Torch/Bowl/LitEffect" ),
                    new Vector2( 19f, 19f ), 4, 6, 39, 39, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true ) ) );
                xEffectLOL.xRenderComponent.fVirtualHeight = 11f;
            }
        }

        public override void OnDestroy()
        {
            // Removes the torch effect and shadow created in SetInfo; the null checks cover
            // destruction before SetInfo has run.
            if( xTorch != null )
                xTorch.bToBeDestroyed = true;
            if( xShadow != null )
                xShadow.Unregister();
        }
    }
}
