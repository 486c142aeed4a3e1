/*
 * Runs one meteor strike from a charged fire spell: a meteor sprite falls diagonally onto the
 * spell's position, then the strike opens brief damage windows and leaves burst, debris and dust
 * effects. Init reads the caster's id and the speed factor, height and charge level. Update
 * (called twice per frame on clients while catching up) advances a frame counter that drives the
 * fall, the impact frame, the unregistering of attack phases and the end. At charge level 4 the
 * impact queues the instance for Recall, which spawns burning ground. OnDestroy unregisters every
 * attack phase and, on clients, can replay the impact visuals if the meteor had not landed yet.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static SoG.NetworkHelperInterface;

namespace SoG
{
    public class _Spells_MeteorInstance : ISpellInstance
    {
        #region Lifecycle Methods
        /// <summary>
        /// Recomputed from the current animation direction on every UpdatePosition call.
        /// </summary>
        public Vector2 v2Direction = Vector2.Zero;

        /// <summary>
        /// Hit phase used only at charge level 3 and above; it is registered on the impact frame
        /// and unregistered one frame later.
        /// </summary>
        public AttackPhase xAttackPhaseEpicenter;
        /// <summary>
        /// Main hit against enemies; it stays registered for five frames after impact, and Recall
        /// copies its collider layers and base damage to the burning ground.
        /// </summary>
        public AttackPhase xAttackPhaseEnemy;
        public AttackPhase xAttackPhaseEnvironment;
        /// <summary>
        /// The falling sprite, drawn at a render offset that shrinks to zero over the fall; it is
        /// null before the first Update and after impact.
        /// </summary>
        public SortedAnimated xMeteor;

        /// <summary>
        /// Counts Update calls from zero; every timed step below is measured against it.
        /// </summary>
        public int iExistTimer;
        private float fMaximumAllowedLocalDistance = 10f;

        public float fEpicenter = 8f;
        public float fCSPDFactor = 1f;
        public int iChargeLevel = 1;
        int iClientDelay;
        int iDirection = 1;

        /// <summary>
        /// The message must start with the caster's 64-bit id, and the float array needs at least
        /// three entries: speed factor, virtual height and charge level.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            Int64 _iCenterGamerID = msg.ReadInt64();

            if(Program.game.dixPlayers.ContainsKey(_iCenterGamerID))
            {
                this.xSpellOwner = Program.game.dixPlayers[_iCenterGamerID].xEntity;
            }
            else
            {
                // An unknown id gets a placeholder at the origin, so the fall direction is judged
                // against (0,0) and no camera shake happens for the local player.
                this.xSpellOwner = new EntityShell(Vector2.Zero);
            }

            this.fCSPDFactor = p_afInitFloats[0];

            xRenderComponent.fVirtualHeight = p_afInitFloats[1];
            // The level is truncated to an int, e.g. 3.9 becomes 3; every later branch compares
            // against 1 to 4.
            iChargeLevel = (int)p_afInitFloats[2];
            // Extra catch-up updates a client runs, capped at 8: a delay of 6 frames gives 4.5,
            // truncated to 4; a delay of 20 gives 15, capped to 8.
            iClientDelay = (int)Math.Min(8, CAS.ClientDelayInFrames * 0.75f);

            if(iChargeLevel == 3)
                xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Reached only when the impact frame adds a level-4 meteor to the recall list. It leaves
        /// burning ground at the strike point.
        /// </summary>
        public override void Recall()
        {
            _Spells_MeteorBurnedGround xBurnedGround = (_Spells_MeteorBurnedGround)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Spells_MeteorBurnedGround, xSpellOwner, xTransform.v2Pos, false);

            // Damage settings are applied only on the host or in offline play; clients spawn the
            // ground and its fire visuals without them.
            if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Copies the collision layers of the meteor's first collider, so the ground covers
                // the same layers as the strike.
                xBurnedGround.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers;

                // The third value uses integer division of the meteor's base damage: 120 gives
                // 120/3 = 40, then 40/20 = 2, and any base damage under 60 gives 0.
                xBurnedGround.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Burn] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Burn, 1f, 300, xAttackPhaseEnemy.xStats.iBaseDamage / 3 / 20);
                // Enemies are always targets; players are added only when the session has PvP on.
                xBurnedGround.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);

                if(Program.GetTheGame().xGameSessionData.bPvPEnabled)
                    xBurnedGround.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);

                // The ground deals no direct damage and, with breaking power -1, applies only the
                // burn effect set above.
                xBurnedGround.xAttackPhaseEnemy.xStats.bNonDamaging = true;
                xBurnedGround.xAttackPhaseEnemy.xStats.iBreakingPower = -1;
                xBurnedGround.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;

                // The molten-ground duration variable is multiplied by 60, e.g. 5 becomes 300.
                xBurnedGround.iDestroyAt = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_Meteor_MoltenGroundDurationL4) * 60f);
            }

            // Fires are spread within a 25-unit radius, which matches the ground's lifetime
            // through the same duration variable.
            CreateBurningGroundEffect(25f);
        }
        /// <summary>
        /// Spawns 30 decorative fires around the instance's position. Each picks one of three
        /// variants with equal chance and fades out through a watcher over the same scaled duration
        /// as the burning ground.
        /// </summary>
        public void CreateBurningGroundEffect(float fRadius)
        {
            // Create a whole bunch of fires randomly spawning around the epicenter until a later point in time
            int ifires = 30;
            for(int i = 0; i < ifires; i++)
            {
                SortedAnimated.SortedAnimatedEffects enFire = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorGroundBurnA;
                // Next(3) gives 0, 1 or 2: 0 keeps variant A, 2 picks B and 1 picks C.
                int iRand = CAS.RandomInVisual.Next(3);
                if(iRand == 2)
                    enFire = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorGroundBurnB;
                else if(iRand == 1)
                    enFire = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorGroundBurnC;

                // A random unit direction times a random fraction of fRadius, so every fire lands
                // within fRadius of the centre.
                Vector2 v2SpawnPos = this.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * fRadius;
                SortedAnimated saMeteorFire = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2SpawnPos, enFire));
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(saMeteorFire.xRenderComponent, 15, (int)(SpellVariable.Get(SpellVariable.Handle.Spells_Meteor_MoltenGroundDurationL4) * 60f), saMeteorFire));

                // Fires match the meteor's virtual height so they sort at the same layer as the
                // impact.
                saMeteorFire.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;

            }
        }
        #endregion
        #region UpdateMethods
        /// <summary>
        /// The extra Update calls let a client that received the spell late catch up to the host's
        /// timeline, one extra step per frame until iClientDelay reaches zero.
        /// </summary>
        public override void ClientUpdate()
        {
            Update();

            if(iClientDelay-- > 0)
            {
                Update();
            }
        }
        /// <summary>
        /// Drives the whole strike from iExistTimer. Frame 0 creates the meteor, each frame before
        /// impact moves it and trails smoke, frame iEndTimer is the impact, and frames iEndTimer+1
        /// and +5 close the hit windows. The instance ends at iEndTimer+10.
        /// </summary>
        public override void Update()
        {
            Vector2 v2MeteorEnd = new Vector2(400, 400);
            // A higher speed factor shortens the fall: a factor of 1 gives 30 frames, 1.5 gives
            // 20, and 1.3 gives 23.07, truncated to 23.
            int iEndTimer = (int)(30f / fCSPDFactor);

            // The per-frame step that moves the meteor the full (400,400) in exactly iEndTimer
            // steps, e.g. about 13.33 per axis when iEndTimer is 30.
            Vector2 v2MoveDifference = (v2MeteorEnd / iEndTimer);

            if(iExistTimer == 0)
            {
                Program.GetTheGame().xSoundSystem.PlayCue("meteor_impact", this);

                // A target left of the caster makes the meteor come from the right instead of the
                // left.
                if(xTransform.v2Pos.X < xSpellOwner.xTransform.v2Pos.X)
                    iDirection = -1;

                // Create the meteor
                if(iChargeLevel <= 2)
                    xMeteor = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorSmall));
                else if(iChargeLevel == 3)
                    xMeteor = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorMedium));
                else
                    xMeteor = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorLarge));

                // The meteor starts invisible and gains 0.1 alpha on each of frames 0 to 9,
                // reaching full opacity by frame 10.
                xMeteor.xRenderComponent.fAlpha = 0f;

                // The start offset is up and to the side, opposite to the travel direction, so
                // adding the step iEndTimer times brings the offset back to zero on impact.
                xMeteor.xRenderComponent.v2OffsetRenderPos = -new Vector2(v2MeteorEnd.X * iDirection, v2MeteorEnd.Y);
                xMeteor.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;

                if(iDirection != 1)
                {
                    // The flipped sprite is nudged 3 units right to line it up with the unflipped
                    // art.
                    xMeteor.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    xMeteor.xRenderComponent.xTransform.v2Pos.X += 3;
                }
            }

            // The null check stops the movement and the trail once the impact frame has cleared
            // xMeteor.
            if(xMeteor != null)
            {
                if(iExistTimer < 10)
                    xMeteor.xRenderComponent.fAlpha += 0.1f;

                // Move the meteor
                xMeteor.xRenderComponent.v2OffsetRenderPos += new Vector2(v2MoveDifference.X * iDirection, v2MoveDifference.Y);

                // Meteor smoke and dust
                for(int i = 0; i < 1; i++)
                {
                    // The first smoke puff sits one step behind the meteor, jittered by up to 6
                    // units and raised by 4, and copies the meteor's current alpha so the trail
                    // fades in with it.
                    _Effect_MovingAnimated xSpell01 = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_SmokeBig01, Vector2.Zero, 35, 35, 0.93f));
                    xSpell01.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight - 10f;
                    xSpell01.fScaleMod = 0.98f;
                    xSpell01.xRenderComponent.cColor = Color.OrangeRed;
                    xSpell01.xRenderComponent.v2OffsetRenderPos = xMeteor.xRenderComponent.v2OffsetRenderPos + Utility.RandomizeVector2Direction(Program.game.randomInVisual) * 6 * (float)Program.game.randomInVisual.NextDouble() - new Vector2(v2MoveDifference.X * iDirection, v2MoveDifference.Y) * 1f;
                    xSpell01.xRenderComponent.v2OffsetRenderPos.Y -= 4;
                    xSpell01.xRenderComponent.fAlpha = xMeteor.xRenderComponent.fAlpha;
                }
                for(int i = 0; i < 1; i++)
                {
                    // The second puff sits one and a half steps back, which spreads the trail
                    // along the path.
                    _Effect_MovingAnimated xSpell01 = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_SmokeBig01, Vector2.Zero, 35, 35, 0.93f));
                    xSpell01.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight - 10f;
                    xSpell01.fScaleMod = 0.98f;
                    xSpell01.xRenderComponent.cColor = Color.OrangeRed;
                    xSpell01.xRenderComponent.v2OffsetRenderPos = xMeteor.xRenderComponent.v2OffsetRenderPos + Utility.RandomizeVector2Direction(Program.game.randomInVisual) * 6 * (float)Program.game.randomInVisual.NextDouble() - new Vector2(v2MoveDifference.X * iDirection, v2MoveDifference.Y) * 1.5f;
                    xSpell01.xRenderComponent.v2OffsetRenderPos.Y -= 4;
                    xSpell01.xRenderComponent.fAlpha = xMeteor.xRenderComponent.fAlpha;
                }
            }
            // The instance never moves, so its server position is kept equal to its local one.
            xTransform.v2ServerPos = xTransform.v2Pos;
            iExistTimer += 1;

            #region Hit the ground
            // Checked after the increment, so this runs on the Update after iEndTimer movement
            // steps, when the meteor's offset is back at zero.
            if(iExistTimer == 0 + iEndTimer)
            {
                xMeteor.bToBeDestroyed = true;
                xMeteor = null;

                // Only the caster's own screen shakes.
                if(xSpellOwner == Program.game.xLocalPlayer.xEntity)
                    Program.game.xCamera.SetShake(20);

                // Only level 4 leaves burning ground, through Recall.
                if(iChargeLevel == 4)
                    Program.game.xEntityMaster.lxToRecall.Add(this);

                // Attack phases are registered only off the client; clients just show the effects
                // below.
                if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xAttackPhaseEnemy.RegisterCurrent();
                    xAttackPhaseEnvironment.RegisterCurrent();
                    if(iChargeLevel >= 3)
                        xAttackPhaseEpicenter.RegisterCurrent();
                }

                // Particle effect spawn
                SortedAnimated xExplosion;
                // Explosion size follows the charge: levels up to 2 small, 3 medium, 4 or more
                // large. The impact sprite only splits between up to 3 and above 3.
                if(iChargeLevel <= 2)
                    xExplosion = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorSmallExplosion));
                else if(iChargeLevel == 3)
                    xExplosion = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorMediumExplosion));
                else
                    xExplosion = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorLargeExplosion));


                SortedAnimated xImpact;
                if(iChargeLevel <= 3)
                    xImpact = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorSmallImpact));
                else
                    xImpact = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorLargeImpact));

                xExplosion.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
                xImpact.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;


                // Earth chunks flying
                Random rand = Program.GetTheGame().randomInVisual;
                for(int i = 0; i < 5; i++)
                {
                    // The direction is drawn from a square in [-1,1] on each axis and replaced
                    // when both parts are exactly zero, so Normalize never gets a zero vector.
                    Vector2 v2Direction = new Vector2(-1 + (float)rand.NextDouble() * 2, -1 + (float)rand.NextDouble() * 2);
                    if(v2Direction == Vector2.Zero)
                        v2Direction = new Vector2(1, 0);
                    v2Direction.Normalize();

                    Vector2 v2OffsetPosition = this.xTransform.v2Pos + v2Direction * 8f;

                    float fTimeWarp = (float)rand.NextDouble();
                    // Each chunk starts 8 units out and moves at 0.5 to 2.5 times its unit
                    // direction. The same random fTimeWarp sets the first count (35 to 60) and an
                    // animation speed of 0.7 to 1.3.
                    SortedAnimated xSpell03 = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2OffsetPosition, SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_EarthParticle01, v2Direction * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * fTimeWarp), 10, 0.92f));
                    xSpell03.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                    (xSpell03.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fTimeWarp * 0.6f;

                }

                // Create a circular dust shockwave radiating from the point of impact
                int iDustBubbles = 16;

                for(int i = 0; i < iDustBubbles; i++)
                {
                    // Sixteen bubbles at even steps of 2π/16, i.e. 22.5 degrees apart.
                    float fNormalizedRadianAngle = MathHelper.TwoPi * (i / (float)iDustBubbles);
                    Vector2 v2SpawnDirection = Utility.RadiansToVector2(fNormalizedRadianAngle);

                    float fTimeWarp = 1;
                    float fFlatness = 0.2f;
                    float fInverseFlatness = 1 - fFlatness;

                    // Squashed North East
                    if(i < iDustBubbles / 4)
                        fTimeWarp = 1 - fFlatness * ((float)i / (iDustBubbles / 4));
                    // Squashed South East
                    else if(i < 2 * (iDustBubbles / 4))
                        fTimeWarp = fInverseFlatness + fFlatness * ((float)(i - iDustBubbles / 4) / (iDustBubbles / 4));
                    // Squashed South West
                    else if(i < 3 * (iDustBubbles / 4))
                        fTimeWarp = 1 - fFlatness * ((float)(i - ((iDustBubbles / 4) * 2)) / (iDustBubbles / 4));
                    // Squashed North West
                    else if(i < 4 * (iDustBubbles / 4))
                        fTimeWarp = fInverseFlatness + fFlatness * ((float)(i - ((iDustBubbles / 4) * 3)) / (iDustBubbles / 4));

                    float fNoise = (float)rand.NextDouble();
                    // Speeds run from 1.6*0.8 = 1.28 to 1.6.
                    _Effect_MovingAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01, v2SpawnDirection * 1.6f * fTimeWarp, 40, 20, 0.93f));
                    xEffect.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                    (xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                    // A random spin modifier in the range -0.25 to 0.25.
                    xEffect.fRotationMod = (float)rand.NextDouble() * 0.5f - 0.25f;
                    xEffect.xRenderComponent.cColor = Color.Brown;
                }
            }
            #endregion
            #region Hit
            // The epicenter hit lasts one frame. Unregistering is called here at every charge
            // level, even below 3 where that phase was never registered.
            if(iExistTimer == 1 + iEndTimer)
            {
                xAttackPhaseEpicenter.UnregisterCurrent();
            }

            // The main and environment hits are unregistered five frames after impact, which gives
            // their colliders a short window to connect.
            if(iExistTimer == 5 + iEndTimer)
            {
                xAttackPhaseEnemy.UnregisterCurrent();
                xAttackPhaseEnvironment.UnregisterCurrent();
            }
            #endregion
            #region End
            // Using >= instead of == still ends the instance if the timer overshoots, for example
            // through the client's double updates.
            if(iExistTimer >= 10 + iEndTimer)
            {
                this.bToBeDestroyed = true;
            }
            #endregion
        }
        /// <summary>
        /// Stores the facing of the current animation as a vector and applies the transform's push
        /// step.
        /// </summary>
        public override void UpdatePosition()
        {
            this.v2Direction = Utility.AnimationDirectionToVector2(xRenderComponent.GetCurrentAnimation().byAnimationDirection);

            this.xTransform.DoPush(1);
        }

        /// <summary>
        /// Charge level 3 does nothing extra on hit. At level 4, enemies whose knockback resistance
        /// does not exceed the main phase's breaking power are knocked up to a height of 3 with a
        /// knockback modifier of 0.15. Levels below 3 also do nothing.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Fully charged meteors knock enemies up
            if(iChargeLevel == 3)
                return;
            else if(iChargeLevel == 4)
            {
                // The null check and the Enemy type test keep players and environment targets out
                // of the knock-up.
                if(xBaseStats != null && xBaseStats.xOwner is Enemy && xAttackPhaseEnemy.xStats.iBreakingPower >= xBaseStats.iKnockbackResistance)
                {
                    float fKnockupHeight = 3;
                    float fKnockbackMod = 0.15f;
                    Program.game._Enemy_KnockUp(xBaseStats.xOwner as Enemy, fKnockupHeight, fKnockbackMod, true);
                }
            }
        }

        /// <summary>
        /// Unregisters all three phases whether or not they were registered, then cleans up the
        /// meteor sprite if it still exists.
        /// </summary>
        public override void OnDestroy()
        {
            xAttackPhaseEnemy.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();
            xAttackPhaseEpicenter.UnregisterCurrent();

            #region Client-side Meteor Fallout
            if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // On a client, a meteor that is still live more than 25 frames in means the
                // instance ended before its own impact frame ran. The impact visuals are replayed
                // here so the client still sees the landing.
                if(xMeteor != null && xMeteor.bToBeDestroyed == false && iExistTimer > 25)
                {
                    if(xSpellOwner == Program.game.xLocalPlayer.xEntity)
                        Program.game.xCamera.SetShake(20);

                    // Particle effect spawn
                    SortedAnimated xExplosion;
                    // These explosion, debris and dust steps repeat the impact visuals in Update
                    // but leave out the attack phases and the recall.
                    if(iChargeLevel <= 2)
                        xExplosion = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorSmallExplosion));
                    else if(iChargeLevel == 3)
                        xExplosion = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorMediumExplosion));
                    else
                        xExplosion = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorLargeExplosion));


                    SortedAnimated xImpact;
                    if(iChargeLevel <= 3)
                        xImpact = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorSmallImpact));
                    else
                        xImpact = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorLargeImpact));

                    xExplosion.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
                    xImpact.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;


                    // Earth chunks flying
                    Random rand = Program.game.randomInVisual;
                    for(int i = 0; i < 5; i++)
                    {
                        Vector2 v2Direction = new Vector2(-1 + (float)rand.NextDouble() * 2, -1 + (float)rand.NextDouble() * 2);
                        if(v2Direction == Vector2.Zero)
                            v2Direction = new Vector2(1, 0);
                        v2Direction.Normalize();

                        Vector2 v2OffsetPosition = this.xTransform.v2Pos + v2Direction * 8f;

                        float fTimeWarp = (float)rand.NextDouble();
                        SortedAnimated xSpell03 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2OffsetPosition, SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_EarthParticle01, v2Direction * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * fTimeWarp), 10, 0.92f));
                        xSpell03.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                        (xSpell03.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fTimeWarp * 0.6f;

                    }

                    // Create a circular dust shockwave radiating from the point of impact
                    int iDustBubbles = 16;

                    // The same 16-bubble flattened ring as the impact in Update, with speeds from
                    // 1.28 to 1.6.
                    for(int i = 0; i < iDustBubbles; i++)
                    {
                        float fNormalizedRadianAngle = MathHelper.TwoPi * (i / (float)iDustBubbles);
                        Vector2 v2SpawnDirection = Utility.RadiansToVector2(fNormalizedRadianAngle);

                        float fTimeWarp = 1;
                        float fFlatness = 0.2f;
                        float fInverseFlatness = 1 - fFlatness;

                        // Squashed North East
                        if(i < iDustBubbles / 4)
                            fTimeWarp = 1 - fFlatness * ((float)i / (iDustBubbles / 4));
                            // Squashed South East
                        else if(i < 2 * (iDustBubbles / 4))
                            fTimeWarp = fInverseFlatness + fFlatness * ((float)(i - iDustBubbles / 4) / (iDustBubbles / 4));
                            // Squashed South West
                        else if(i < 3 * (iDustBubbles / 4))
                            fTimeWarp = 1 - fFlatness * ((float)(i - ((iDustBubbles / 4) * 2)) / (iDustBubbles / 4));
                            // Squashed North West
                        else if(i < 4 * (iDustBubbles / 4))
                            fTimeWarp = fInverseFlatness + fFlatness * ((float)(i - ((iDustBubbles / 4) * 3)) / (iDustBubbles / 4));

                        float fNoise = (float)rand.NextDouble();
                        _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01, v2SpawnDirection * 1.6f * fTimeWarp, 40, 20, 0.93f));
                        xEffect.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                        (xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                        xEffect.fRotationMod = (float)rand.NextDouble() * 0.5f - 0.25f;
                        xEffect.xRenderComponent.cColor = Color.Brown;
                    }
                }
            }
            #endregion

            // Whichever path ran, a meteor sprite still set here is flagged for destruction so it
            // does not outlive the instance.
            if(xMeteor != null)
            {
                xMeteor.bToBeDestroyed = true;
            }

            // The base cleanup runs last, after the meteor sprite has been handled.
            base.OnDestroy();
        }
        #endregion
    }
}
