/*
 * Fires a straight arrow upward whenever the NPC's animation raises a callback, and keeps that
 * arrow updated from the NPC's update loop. On non-client roles the callback creates an arrow 2
 * units right of the NPC with velocity 16 and direction (0,-1), plus a trail. Every role plays the
 * bow sound and a fading-arrow effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    public class NPC_Evergrind_San : EnemyBehaviour
    {
        int iCounter;
        int iNextHardUpdate;
        bool bInited;

        bool bStayStillBitch = false;

        /// <summary>
        /// Holds one arrow; each callback replaces it, and OnUpdate updates whichever arrow is
        /// stored.
        /// </summary>
        SoG._Spells_ArrowInstance xArrowInstance;

        public NPC_Evergrind_San(SoG.Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        public override void OnUpdate()
        {
            if (!bInited)
            {
                bInited = true;
            }

            iCounter++;

            iNextHardUpdate--;

            if(xArrowInstance != null)
            {
                xArrowInstance.Update();
            }
        }

        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            Vector2 v2Loc = xOwner.xTransform.v2Pos + new Vector2(2,0);
            
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                float fVelocity = 16;
                byte byTier = 0;

                xArrowInstance = SoG.Program.game._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._Arrow, xOwner, v2Loc, true, fVelocity, byTier) as SoG._Spells_ArrowInstance;

                xArrowInstance.xTransform.v2Pos = v2Loc;
                xArrowInstance.v2Direction = new Vector2(0,-1);
                xArrowInstance.fVelocity = fVelocity;

                // Both phases take the NPC's movement-collider layers, and the environment phase
                // also hits static and dynamic environment.
                xArrowInstance.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xArrowInstance.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers =
                    xOwner.xCollisionComponent.xMovementCollider.ibitLayers;

                xArrowInstance.xAttackPhaseEnvironment.lenLayers.Add(SoG.Collider.ColliderLayers.StaticEnvironment);
                xArrowInstance.xAttackPhaseEnvironment.lenLayers.Add(SoG.Collider.ColliderLayers.DynamicEnvironment);

                xArrowInstance.xAttackPhaseEnvironment.xStats.sAttackHandle = "Arrow";


                xArrowInstance.xEffect = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.Effect_ArrowTrail(xArrowInstance, 0, 0));
            }

            SoG.Program.game.xSoundSystem.PlayCue("Bow", xOwner.xTransform);


            // Drawn 57 units above the launch point, with 80 added to its virtual height.
            SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2Loc + new Vector2(0, -57),
                SoG.SortedAnimated.SortedAnimatedEffects._SkillEffects_Bow_FadingArrow,
                SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += 80;
        }

    }
}
