/*
 * Puzzle orb that, when struck by a basic one- or two-handed attack while the _SummerOrbActivate
 * flag is active, either fires a trigger flag or asks the SeasonChangeBagman to switch the
 * playfield to the season in enChangeTo. A successful hit plays a particle burst and tells clients
 * to play it too. With cycling on, Update then waits 30 frames and recolors the orb to the next
 * season in the Summer, Fall, Winter, Standard loop. ChangeOrbColor swaps animation sets and
 * enType and broadcasts the new color, and OnNetworkInstruction replays both kinds of message on
 * clients. With bGatherFriends set, Update keeps bAllGathered current, and a hit changes the
 * season only while it is true.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Watchers;
using Bagmen;

namespace SoG 
{
public class SeasonChangeOrb : DynamicEnvironment
{
    /// <summary>
    /// Cue played on clients and at the end of every counted hit; an empty string plays nothing.
    /// </summary>
    public string sSoundOnHit = "";
    /// <summary>
    /// Season requested when the orb is hit; it also picks the particle colors in HitEffect. A
    /// Standard orb changes the season only when cycling is on.
    /// </summary>
    public RenderMaster.PlayfieldRenderPass enChangeTo = RenderMaster.PlayfieldRenderPass.Standard;
    public bool bCycleBetweenSeasons = false;
    /// <summary>
    /// Frames until the next automatic recolor. It is set to 30 after a successful change while
    /// cycling, and zero means no recolor is pending.
    /// </summary>
    public int iCycleIn;
    /// <summary>
    /// Offset from the orb's position, used both for the particles and for the point passed to
    /// ChangeSeason.
    /// </summary>
    public Vector2 v2EffectOffset = new Vector2(0, -8);
    public FlagCodex.FlagID enFlagInstead = FlagCodex.FlagID.NotLoaded; //Trigger this flag instead of changing season
    /// <summary>
    /// When set, hits change the season only while every player stands inside colHitbox.
    /// </summary>
    public bool bGatherFriends = false;
    /// <summary>
    /// A 60 by 60 box centered on the orb's position at Setup, on all collider layers, used only
    /// for the gathering test.
    /// </summary>
    public BoxCollider colHitbox;
    public bool bAllGathered = false;
    public override void Setup()
    {
        base.Setup();
        colHitbox = new BoxCollider(new Rectangle((int)xTransform.v2Pos.X - 30, (int)xTransform.v2Pos.Y - 30, 60, 60));
        colHitbox.ibitLayers = int.MaxValue;
    }
    public override void Update()
    {
        // Cycle timer: when it reaches zero, the orb recolors to the season after the one its
        // enType stands for. For example, after a Summer orb changes the world to summer, 30
        // frames later it becomes a Fall orb, so the next hit brings autumn; a Dead orb wraps
        // round to Summer.
        if (iCycleIn > 0)
        {
            --iCycleIn;
            if (iCycleIn == 0)
            {
                if (enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Summer)
                {
                    ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Fall);
                }
                else if (enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Autumn)
                {
                    ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Winter);
                }
                else if (enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Winter)
                {
                    ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Standard);
                }
                else if (enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Dead)
                {
                    ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Summer);
                }
            }
        }
        // The full gathering check runs only while some live, unlocked player touches the box;
        // otherwise bAllGathered is simply cleared.
        if (bGatherFriends)
        {
            Game1 xGame = Program.game;
            bool bCollecting = false;
            foreach (PlayerView xView in xGame.dixPlayers.Values) 
            {
                if (!xView.xViewStats.bIsDead && !xView.xEntity.bInLockedState
                    && Program.GetTheGame().xCollisionMaster.TryCollision(colHitbox, xView.xEntity.xCollisionComponent.xMovementCollider))
                {
                    bCollecting = true;
                }
            }
            if (bCollecting)
            {
                int iTotalCounted = 0;
                bool bSomethingIsntGathered = false;
                // Each player must be alive, initialized to the server and inside the box. A
                // single dead or outside player leaves bAllGathered false, while two players who
                // are both inside make it true.
                foreach (PlayerView xView in xGame.dixPlayers.Values)
                {
                    if ( !xView.xViewStats.bIsDead && xView.bInitializedToServer &&
                        Program.GetTheGame().xCollisionMaster.TryCollision(colHitbox, xView.xEntity.xCollisionComponent.xMovementCollider))
                    {
                        ++iTotalCounted;
                    }
                    else
                    {
                        bSomethingIsntGathered = true;
                    }
                }

                if (!bSomethingIsntGathered)
                {
                    bAllGathered = true;
                }
                else
                {
                    bAllGathered = false;
                }
            }
            else
            {
                bAllGathered = false;
            }
        }
    }
    /// <summary>
    /// Plays the season cue and fires 10 particles (5 small, 3 medium, 2 big) colored for
    /// enChangeTo; any season other than Fall or Winter uses the summer particles.
    /// </summary>
    public void HitEffect()
    {
        Program.game.xSoundSystem.PlayCue("SeasonChange", xTransform.v2Pos);
        Random rand = CAS.RandomInVisual;
        float fSpeedMult = 3;
       
        for (int i = 0; i < 5; ++i)
        {
            SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall;
            if (enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Fall)
            {
                enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall;
            }
            else if (enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Winter)
            {
                enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;
            }
            // Pi * i plus a random angle of up to Pi puts even-indexed particles in one half
            // circle and odd-indexed ones in the other, so every burst spreads to both sides.
            float fRotation = MathHelper.Pi * i + ((float)rand.NextDouble() * MathHelper.Pi);
            Vector2 v2Direction = Utility.RadiansToVector2(fRotation);
            float fExtraTime = (float)rand.NextDouble();
            // Small particles start at a speed of 3 to 3.75 (1 to 1.25 times the multiplier of 3)
            // and live 60 to 64 frames.
            _Effect_MovingAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos + v2EffectOffset, enEffect, v2Direction * (1 + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f) * fSpeedMult,
                60 + (int)(5 * fExtraTime), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered));
            // The particle's height is added to the orb's so it starts at the orb's height, and
            // its animation runs 1.3 times faster.
            xEffect.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
            (xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
        }
        for (int i = 0; i < 3; ++i)
        {
            SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium;
            if (enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Fall)
            {
                enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium;
            }
            else if (enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Winter)
            {
                enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium;
            }
            float fRotation = MathHelper.Pi * i + ((float)rand.NextDouble() * MathHelper.Pi);
            Vector2 v2Direction = Utility.RadiansToVector2(fRotation);
            float fExtraTime = (float)rand.NextDouble();
            // Medium particles start slower, at 2.25 to 3.
            _Effect_MovingAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos + v2EffectOffset, enEffect, v2Direction * (0.75f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f) * fSpeedMult,
                60 + (int)(5 * fExtraTime), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered));
            xEffect.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
            (xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
        }
        for (int i = 0; i < 2; ++i)
        {
            SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleBig;
            if (enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Fall)
            {
                enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig;
            }
            else if (enChangeTo == RenderMaster.PlayfieldRenderPass.Season_Winter)
            {
                enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig;
            }
            float fRotation = MathHelper.Pi * i + ((float)rand.NextDouble() * MathHelper.Pi);
            Vector2 v2Direction = Utility.RadiansToVector2(fRotation);
            float fExtraTime = (float)rand.NextDouble();
            // Big particles are the slowest, at 1.5 to 1.8.
            _Effect_MovingAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos + v2EffectOffset, enEffect, v2Direction * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f) * fSpeedMult,
                60 + (int)(5 * fExtraTime), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered));
            xEffect.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
            (xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
        }
    }
    /// <summary>
    /// Clients only play the hit animation and sound. The season logic below runs everywhere else
    /// and reaches clients through SendNetworkInstruction.
    /// </summary>
    public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
    {
        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
        {
            if (xRenderComponent.iActiveAnimation == 0)
            {
                xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying, 0.75f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.5f);
            }
            if (this.sSoundOnHit != "")
            {
                Program.GetTheGame().xSoundSystem.PlayCue(sSoundOnHit, xTransform.v2Pos);
            }
            return;
        }
        // Only basic one- and two-handed attacks count; any other attack returns before even the
        // hit animation plays.
        if ((xAtPhase.xStats.sAttackHandle != "2HBasic" && xAtPhase.xStats.sAttackHandle != "1HBasic"))
        {
            return;
        }
        // Without the _SummerOrbActivate flag, the orb still plays its hit reaction below but
        // changes nothing.
        if (Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._SummerOrbActivate))
        {
            
            // A flag orb fires its trigger instead of changing the season, and plays the effect
            // and messages clients only if the trigger handler reports success. A Standard orb
            // with cycling off does nothing in this block.
            if (this.enFlagInstead != FlagCodex.FlagID.NotLoaded)
            {
                if (Program.game._Trigger_HandleTriggerEvent(enFlagInstead))
                {
                    HitEffect();
                    float[] afInfo_ = new float[1];
                    // A one-element zero array is message 0, which OnNetworkInstruction maps to
                    // HitEffect.
                    SendNetworkInstruction(afInfo_);
                }
            }
            else if (enChangeTo != RenderMaster.PlayfieldRenderPass.Standard || bCycleBetweenSeasons)
            {
                // A SeasonChangeBagman must exist. Its ChangeSeason reports whether the season
                // actually changed, and only then are the effect, the client message and the cycle
                // timer applied.
                if (Program.game._EntityMaster_GetBagmanOfType<SeasonChangeBagman>() != null)
                {

                    // With bGatherFriends set, every player must be gathered, as Update last
                    // computed.
                    if (!bGatherFriends || (bGatherFriends && bAllGathered))
                    {
                        if (Program.game._EntityMaster_GetBagmanOfType<SeasonChangeBagman>().ChangeSeason(this.enChangeTo, xTransform.v2Pos + v2EffectOffset))
                        {
                            HitEffect();

                            float[] afInfo = new float[1];
                            SendNetworkInstruction(afInfo);
                            if (bCycleBetweenSeasons)
                            {
                                iCycleIn = 30;
                            }
                        }
                    }
                }

            }
        }
        // Animation 0 is idle and 1 is the hit reaction. The reaction plays at 0.75 to 1.25 speed
        // and is announced through _DynamicEnvironment_SendOnHit only when it starts from idle.
        if (xRenderComponent.iActiveAnimation == 0)
        {
            xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying, 0.75f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.5f);
            Program.GetTheGame()._DynamicEnvironment_SendOnHit(iID);
        }
        if (this.sSoundOnHit != "")
        {
            Program.GetTheGame().xSoundSystem.PlayCue(sSoundOnHit, xTransform.v2Pos);
        }
    }
    /// <summary>
    /// Only when enSeason differs from enChangeTo does this play a transition animation, broadcast
    /// message {1, n} (n is 0 summer, 1 fall, 2 winter, 3 standard), point animation slots 0 to 2
    /// at that season's set and set enType, which decides the next cycle step. Each season's
    /// animations share a tens digit, with the base set at x0 to x2 and the transition at x3.
    /// Standard instead picks transition 43, 44 or 45 by the season it leaves.
    /// </summary>
    public void ChangeOrbColor(RenderMaster.PlayfieldRenderPass enSeason)
    {
        bool bChanged = (this.enChangeTo != enSeason);
        RenderMaster.PlayfieldRenderPass enOld = this.enChangeTo;
        this.enChangeTo = enSeason;
        if (bChanged)
        {
            if (enSeason== RenderMaster.PlayfieldRenderPass.Season_Summer)
            {
                xRenderComponent.SwitchAnimation(13);
                float[] afInfo = new float[2];
                afInfo[0] = 1;
                afInfo[1] = 0;
                SendNetworkInstruction(afInfo);
                // Slots 0 and 1 are the idle and hit animations OnHitByAttack plays, so copying
                // this season's set into them changes how every later hit looks.
                xRenderComponent.dixAnimations[0] = xRenderComponent.dixAnimations[10];
                xRenderComponent.dixAnimations[1] = xRenderComponent.dixAnimations[11];
                xRenderComponent.dixAnimations[2] = xRenderComponent.dixAnimations[12];
                enType = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Summer;
            }
            else if (enSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
            {
                xRenderComponent.SwitchAnimation(23);
                float[] afInfo = new float[2];
                afInfo[0] = 1;
                afInfo[1] = 1;
                SendNetworkInstruction(afInfo);
                xRenderComponent.dixAnimations[0] = xRenderComponent.dixAnimations[20];
                xRenderComponent.dixAnimations[1] = xRenderComponent.dixAnimations[21];
                xRenderComponent.dixAnimations[2] = xRenderComponent.dixAnimations[22];
                enType = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Autumn;

            }
            else if (enSeason == RenderMaster.PlayfieldRenderPass.Season_Winter)
            {
                xRenderComponent.SwitchAnimation(33);
                float[] afInfo = new float[2];
                afInfo[0] = 1;
                afInfo[1] = 2;
                SendNetworkInstruction(afInfo);
                xRenderComponent.dixAnimations[0] = xRenderComponent.dixAnimations[30];
                xRenderComponent.dixAnimations[1] = xRenderComponent.dixAnimations[31];
                xRenderComponent.dixAnimations[2] = xRenderComponent.dixAnimations[32];
                enType = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Winter;
            }
            else if (enSeason == RenderMaster.PlayfieldRenderPass.Standard)
            {
                if (enOld == RenderMaster.PlayfieldRenderPass.Season_Summer)
                {
                    xRenderComponent.SwitchAnimation(43);
                }
                else if (enOld == RenderMaster.PlayfieldRenderPass.Season_Fall)
                {
                    xRenderComponent.SwitchAnimation(44);
                }
                else if (enOld == RenderMaster.PlayfieldRenderPass.Season_Winter)
                {
                    xRenderComponent.SwitchAnimation(45);
                }
                float[] afInfo = new float[2];
                afInfo[0] = 1;
                afInfo[1] = 3;
                SendNetworkInstruction(afInfo);
                xRenderComponent.dixAnimations[0] = xRenderComponent.dixAnimations[40];
                xRenderComponent.dixAnimations[1] = xRenderComponent.dixAnimations[41];
                xRenderComponent.dixAnimations[2] = xRenderComponent.dixAnimations[42];
                // Standard is represented by the Dead orb type, which Update cycles on to Summer.
                enType = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_SeasonChangeOrb_Dead;

            }
        }
    }
    /// <summary>
    /// Client replay of the messages sent above: [0] == 0 plays HitEffect and [0] == 1 recolors by
    /// [1]. Any other code is ignored.
    /// </summary>
    public override void OnNetworkInstruction(params float[] p_af)
    {

        if (p_af[0] == 0) //hit effect
        {
            HitEffect();
            return;
        }
        if (p_af[0] == 1) //Change Color
        {
            if (p_af[1] == 0)
            {
                ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Summer);
                return;
            }
            else if (p_af[1] == 1)
            {
                ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Fall);
                return;
            }
            else if (p_af[1] == 2)
            {
                ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Season_Winter);
                return;
            }
            else if (p_af[1] == 3)
            {
                ChangeOrbColor(RenderMaster.PlayfieldRenderPass.Standard);
                return;
            }
        }
    }
}
}
