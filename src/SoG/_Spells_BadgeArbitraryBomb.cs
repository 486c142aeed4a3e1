/*
 * Runs a timed bomb: it fades and scales in, switches to a warning animation 30 updates before the
 * blast, registers its attack phase for a single update on the blast frame, and then destroys
 * itself. Kill and server instruction 2 end it early, and OnDestroy unregisters the attack phase
 * on any path.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_BadgeArbitraryBomb : ISpellInstance
    {
        public PlayerView xOwningPlayer;
        public int iDamage;
        public int iBlowAt = 60;
        public AttackPhase xAttackPhase;

        public int iCounter;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // The first init float sets the blast time in updates and replaces the default of 60.
            iBlowAt = (int)p_afInitFloats[0];

            Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xRenderComponent, 8), true);
            Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xRenderComponent, 8, 0f, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1f), true);
        }

        public override void ClientUpdate()
        {
            Update();
        }
        public override void Update()
        {
            iCounter++;
            // The warning animation starts 30 updates before the blast, but only if animation 2 is
            // still playing; with iBlowAt = 60, it switches at update 30.
            if (iCounter >= iBlowAt - 30 && xRenderComponent.iActiveAnimation == 2)
            {
                xRenderComponent.SwitchAnimation(4);
            }
            if (iCounter == iBlowAt)
            {
                // Only the server or a single-player game registers the damaging attack; clients
                // just show the explosion.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xAttackPhase.RegisterCurrent();
                }

                //Play the explosion animation.
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                xRenderComponent.Unregister();
            }
            // The attack phase is unregistered one update after the blast, so it is active for
            // exactly one update; with iBlowAt = 60, the bomb is destroyed at update 61.
            if (iCounter == iBlowAt + 1)
            {
                if (xAttackPhase != null)
                {
                    xAttackPhase.UnregisterCurrent();
                }
                bToBeDestroyed = true;
            }
        }
        public override void UpdatePosition()
        {
            // On a client the server position is overwritten with the local one, so the bomb stays
            // where it is rather than being corrected toward a server position.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                xTransform.v2ServerPos = xTransform.v2Pos;
            }

        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
            }
            else
                if (byInstructionID == 1)
            {
            }
            else
                    if (byInstructionID == 2)//kill
            {
                bToBeDestroyed = true;
            }
        }
        /// <summary>
        /// Tells clients to kill their copy through instruction 2, then destroys this one.
        /// </summary>
        public void Kill()
        {
            SendClientInstruction_ThroughCutscene(2, new float[0]);
            bToBeDestroyed = true;
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }
        /// <summary>
        /// Also covers a bomb destroyed before its unregister update, so the attack phase never
        /// stays registered.
        /// </summary>
        public override void OnDestroy()
        {
            if (xAttackPhase != null)
            {
                xAttackPhase.UnregisterCurrent();
            }
            base.OnDestroy();
        }
    }
}
