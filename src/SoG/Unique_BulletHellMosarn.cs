/*
 * Runs a repeating volley pattern for five crystal pillars. On the host, Update counts ticks and
 * lights the pillars that will fire. Twenty ticks later it spawns a straight downward red-square
 * bullet from each lit pillar. In each volley one pillar, iSkip, rests, and on difficulty 0 the
 * pillar after it also rests in two of every three volleys. Clients never run the timer; they
 * mirror glow, sound and disable through OnNetworkInstruction, using the codes the host sends.
 * Setup must run before Disable or any instruction, since both index the five crystals it creates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// The 5 pillars in the Unique_BulletHellMosarn room that fire red square bullets.
    /// </summary>
    public class Unique_BulletHellMosarn : DynamicEnvironment
    {
        /// <summary>
        /// Tick count since the pattern started. Only the host advances it, and its remainders
        /// against 80 and 240 drive every timing decision in Update.
        /// </summary>
        private int iCounter;
        public bool bEnabled = true;
        public List<SortedAnimated> lxFiringCrystal = new List<SortedAnimated>();
        /// <summary>
        /// Index 0..4 of the pillar that sits out the current volley. The glow round and the firing
        /// round that follows it read the same value.
        /// </summary>
        private int iSkip;

        /// <summary>
        /// Runs locally only and does not notify clients; they reach it through instruction code 0.
        /// Clearing bEnabled also stops the host timer in Update.
        /// </summary>
        public void Disable()
        {
            bEnabled = false;

            //turn off glow
            for (int i = 0; i < 5; i++)
                (lxFiringCrystal[i].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(
                    DynEnvUAni._Unique_FlyingTemple_BulletHellFirecrystal.Glow, Animation.CancelOptions.IgnoreIfPlaying
                );
        }

        // sync instrs
        // [0] for disable
        // [1] for shooting sound
        // [2, ...] for which pillars to glow
        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Only the first value selects the action. For code 2 the remaining values are pillar
            // indices cast back from float, so {2, 0, 1, 3, 4} lights every pillar except pillar
            // 2.
            if (p_af[0] == 0)
            {
                // disable
                Disable();
            }
            else if (p_af[0] == 1)
            {
                // play shooting sound
                Program.game.xSoundSystem.PlayCue("Phaseman_FireBigShot", xTransform.v2Pos);
            }
            else if (p_af[0] == 2)
            {
                // glow
                for (int i = 1; i < p_af.Length; i++)
                {
                    (lxFiringCrystal[(int)p_af[i]].xRenderComponent as AnimatedRenderComponent).
                        SwitchAnimation(
                             DynEnvUAni._Unique_FlyingTemple_BulletHellFirecrystal.GlowFire, 
                            Animation.CancelOptions.IgnoreIfPlaying
                        );
                }
            }
        }

        /// <summary>
        /// Initialises the DynamicEnvironment.
        /// </summary>
        public override void Setup()
        {
            // Crystals sit at fixed room coordinates 17 units apart, which matches the 17-unit
            // step of the bullet spawn offsets in Update.
            for (int i = 0; i < 5; i++)
            {
                lxFiringCrystal.Add(Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(
                        new Vector2(290 + (i * 17), 141),
                        SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_BulletHellFirecrystal,
                        RenderMaster.SubRenderLayer.Unregistered)
                    
                    ));
            }

            // The first rested pillar can be any of the five, drawn from the logic random source.
            iSkip = Program.GetTheGame().randomInLogic.Next(5);
        }

        public override void Update()
        {
            // A disabled pattern stops both glowing and firing.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == (NetworkHelperInterface.NetworkRole.Client) || !bEnabled)
                return;

            iCounter++;

            // Glow round at ticks 80, 160, 240 and so on; the matching shots follow 20 ticks
            // later.
            if (iCounter % 80 == 0)
            {
                // check which are active
                List<int> lPillarsFiring = new List<int>();
                for (int i = 0; i < 5; i++)
                {
                    if (i == iSkip)
                        continue;

                    // Here the remainder is 0, 80 or 160, so the second rest applies at 80 and
                    // 160. The firing loop tests > 80 against remainders 20, 100 and 180, which
                    // selects the rounds paired with 80 and 160, so the pillars that glow are
                    // exactly the ones that fire.
                    if (i == iSkip + 1 && GameSessionData.iBaseDifficulty == 0 
                        && iCounter % 240 >= 80)
                        continue;
                    

                    lPillarsFiring.Add(i);
                    (lxFiringCrystal[i].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(
                         DynEnvUAni._Unique_FlyingTemple_BulletHellFirecrystal.GlowFire, 
                        Animation.CancelOptions.IgnoreIfPlaying);
                }

                // Slot 0 holds the instruction code and the rest hold pillar indices, so the
                // length varies: 5 with one resting pillar, 4 with two.
                float[] sync = new float[lPillarsFiring.Count + 1];
                sync [0] = 2; //code for glowing pillars
                for (int i = 1; i < sync.Length; i++)
                {
                    sync[i] = lPillarsFiring[i - 1];
                }
                SendNetworkInstruction(sync);
            }

            // Firing round. The sound plays locally and code 1 asks clients to play it as well.
            if (iCounter % 80 == 20)
            {
                Program.game.xSoundSystem.PlayCue("Phaseman_FireBigShot", xTransform.v2Pos);
                SendNetworkInstruction(new float[] { 1 }); //code for play shooting sound

                for (int i = 0; i < 5; i++)
                {
                    if (i == iSkip)
                    {
                        // skip spell this round
                        continue;
                    }
                    if (i == iSkip +1 && GameSessionData.iBaseDifficulty == 0 && iCounter % 240 > 80)
                    {
                        continue;
                    }

                    Vector2 v2D = new Vector2(0, 1);
                    // Speed grows with difficulty: 1.6 at difficulty 0, 2.1 at difficulty 2. The
                    // value is passed to the spawn call and also set on the bullet afterwards.
                    float fVelocity = 1.6f + (GameSessionData.iBaseDifficulty * 0.25f);
                    _EnemySpells_GenericStraightBullet p;
                    p = (_EnemySpells_GenericStraightBullet)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_RedSquare,
                        this, xTransform.v2Pos + new Vector2(-41 + (i * 17), 4), true,
                        fVelocity,
                        1, 0, 1);
                    p.xSpellOwner = this;

                    p.fVelocity = fVelocity;
                    p.v2Direction = v2D;
                    (p.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 7f;
                    // The bullet collider copies this object's movement collision layers; Players
                    // and Neutrals are then added as the layers the attack targets.
                    p.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xCollisionComponent.xMovementCollider.ibitLayers;

                    p.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                    p.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    p.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = new Vector2(0, 1);
                    p.xAttackPhasePlayer.xStats.fKnockBack = 40;
                    p.xAttackPhasePlayer.xStats.iBaseDamage = 80;
                    p.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;

                    p.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;

                    p.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                    // Lifetime value shrinks with difficulty: 300 at 0, 257 at 1, 214 at 2.
                    p.iDestroyAt = 300 - GameSessionData.iBaseDifficulty * 43;
                    p.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;

                    p.xRenderComponent.SwitchAnimation(
                        (ushort)ObjectEnemyANI._Enemy_SpellPhaseMan_RedSquare.Idle, Animation.CancelOptions.IgnoreIfPlaying);
                }

                // The next skipped pillar is chosen here, after firing, so the next glow round
                // uses it. On difficulty 0 the pick is limited to 0..3 except in the volley at
                // iCounter % 240 == 180. This keeps iSkip + 1 a real pillar in the rounds where a
                // second pillar rests.
                if (GameSessionData.iBaseDifficulty > 0 || iCounter % 240 == 180)
                    iSkip = Program.GetTheGame().randomInLogic.Next(5);
                else iSkip = Program.GetTheGame().randomInLogic.Next(4); 
            }          
        }

        public override void OnDestroy()
        {
            
        }
    }
}
