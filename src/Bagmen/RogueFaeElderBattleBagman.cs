/*
 * Runs a boss fight against two faes as a per-frame state machine plus numbered instructions that
 * the server also sends to clients. Update handles a thorn ring spawned one per frame while iState
 * is -1, the autumn fae's wind gust with its leaves and player push, and, on the server only,
 * detection of the fight's end. OnInstruction holds the steps run on every side: walling in the
 * arena, changing seasons, starting wind, ending the fight and an orb effect. The constructor
 * links each fae AI to its partner, and the season steps read bagman 0 as a SeasonChangeBagman.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

#region RogueFaeElderBattleBagman
namespace Bagmen
{
    public class RogueFaeElderBattleBagman : Bagman
    {       
        /// <summary>
        /// Attempt at fixing the variables to be in the bagman
        /// </summary>
        public Behaviours.AutumnFaeAI xAutumnFae;
        public Behaviours.SummerFaeAI xSummerFae;

        private bool bShownSeasonSkillInfo = false;

        /// <summary>
        /// 0 means no gust; a nonzero value is the wind direction taken from the autumn fae or from
        /// instruction 6, and it also picks the edge that leaves enter from.
        /// </summary>
        private int iWindState = 0;
        /// <summary>
        /// Frames elapsed in the current gust; it cycles the leaf colors and ends the gust at 300.
        /// </summary>
        private int iWindCounter = 0;

        /// <summary>
        /// Arena colliders added by instruction 1, kept so instruction 4 can unregister them.
        /// </summary>
        List<SoG.Collider> lxSurroundingColliders = new List<SoG.Collider>();

        /// <summary>
        /// Index of the last thorn placed by the frame-by-frame ring, so instruction 1 adds only
        /// the thorns still missing.
        /// </summary>
        private int iThornsSpawned = 0;

        /// <summary>
        /// The casts throw InvalidCastException if either behaviour is not the matching fae AI;
        /// after them each AI gets a reference to the other.
        /// </summary>
        public RogueFaeElderBattleBagman(Behaviours.EnemyBehaviour xAutumnFae, Behaviours.EnemyBehaviour xSummerFae)
        {
            this.xAutumnFae = (Behaviours.AutumnFaeAI)xAutumnFae;
            this.xSummerFae = (Behaviours.SummerFaeAI)xSummerFae;

            this.xAutumnFae.xSummer = this.xSummerFae;
            this.xSummerFae.xAutumn = this.xAutumnFae;
        }

        public override void OnAdd()
        {
        }

        /// <summary>
        /// -1 while the thorn ring is spawning, 0 during the fight, 1 after EndFight; the end check
        /// only acts in state 0, so it fires once.
        /// </summary>
        private int iState = 0;
        private int iCounter = 0;

        public override void Update()
        {
            this.iCounter++;

            // Instruction 5 resets iCounter to 0, so the increment above makes successive frames
            // spawn thorns 1 through 64; returning early skips the wind and end checks during
            // those frames.
            if (this.iState == -1)
            {
                //Spawn thorns
                int spawn = iCounter;
                this.iThornsSpawned = spawn;

                // Thorn i sits at angle 2π·i/64 − π/2, giving 64 evenly spaced spots on an ellipse
                // around (320, 360) with radius 140 across and 98 (140 × 0.7) down; thorn 16 lands
                // at angle 0.
                float fAngle = (float)Math.PI * 2.0f * (spawn / 64.0f) - (float)Math.PI / 2.0f;
                Vector2 v2Spawn = SoG.Utility.RadiansToVector2(fAngle);
                Vector2 v2Center = new Vector2(320, 360);

                // The flag is cleared only around this one spawn and set back right after it.
                SoG.DynamicEnvironmentCodex.bClientCreationEnabled = false;
                SoG.DamagingCrateArchetype thorn = (SoG.DamagingCrateArchetype)SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.ThornPlant, v2Center + v2Spawn * 140 * new Vector2(1f, 0.7f));
                thorn.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                thorn.xCollisionComponent.ChangeColliderLayer(SoG.Utility.CreateIntMask(new int[] { 1, 30 }));
                SoG.DynamicEnvironmentCodex.bClientCreationEnabled = true;
                thorn.xAttackPhase.xStats.iBaseDamage = 40;

                // In the refight zone thorn damage is 40 plus the summer fae's attack stat;
                // everywhere else it stays 40.
                if (SoG.CAS.CurrentZone == SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel)
                    thorn.xAttackPhase.xStats.iBaseDamage += this.xSummerFae.xOwner.xBaseStats.iATK;

                //So the thorn is removed correctly when the season changes back
                (SoG.Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman).AddAffectedEntity(thorn);

                // The 64th thorn completes the ring, and the fight state resumes on the next
                // frame.
                if (spawn == 64)
                    this.iState = 0;

                return;
            }

            // The gust starts when the autumn fae enters its blowing sub-action; requiring
            // iWindState to be 0 stops it from restarting on every frame of that sub-action, and
            // the server sends the direction to clients through instruction 6.
            if (xAutumnFae.sSubAction == "blowing" && this.iWindState == 0)
            {
                this.iWindState = this.xAutumnFae.iWindDirection;
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                    this.SendNetworkInstruction(6, this.iWindState);
            }

            if(this.iWindState != 0)
            {
                this.iWindCounter++;

                // Leaves and the push happen only while the autumn fae plays one of the four
                // swirling animations (AbilitySwirling to +3); the gust timer runs either way.
                if (SoG.Utility.IsWithinRange(this.xAutumnFae.xOwner.xRenderComponent.iActiveAnimation, 
                    SoG.SortedAnimated.SortedAnimatedEntity.AbilitySwirling, 
                    SoG.SortedAnimated.SortedAnimatedEntity.AbilitySwirling + 3))
                {
                    Vector2 v2LeafSpawn;
                    // Leaves enter at a random point just left of x 0 for direction 1, just above
                    // the camera top for 2, and just right of x 640 for any other value.
                    if (this.iWindState == 1)
                        v2LeafSpawn = new Vector2(-20, SoG.CAS.RandomInVisual.Next(360) + SoG.Program.game.xCamera.v2TopLeft.Y);
                    else if(this.iWindState == 2)
                        v2LeafSpawn = new Vector2(SoG.Program.game.xCamera.v2TopLeft.X + SoG.CAS.RandomInVisual.Next(640), SoG.Program.game.xCamera.v2TopLeft.Y - 20);
                    else 
                        v2LeafSpawn = new Vector2(640 + 20, SoG.CAS.RandomInVisual.Next(360) + SoG.Program.game.xCamera.v2TopLeft.Y);

                    // iWindCounter % 3 rotates yellow, red and orange leaves frame by frame, each
                    // given ten times the wind direction vector as its motion.
                    if(iWindCounter % 3 == 0)
                        SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2LeafSpawn, SoG.SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafYellow, SoG.Utility.AnimationDirectionToVector2(this.iWindState) * 10, 300));
                    if (iWindCounter % 3 == 1)
                        SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2LeafSpawn, SoG.SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafRed, SoG.Utility.AnimationDirectionToVector2(this.iWindState) * 10, 300));
                    if (iWindCounter % 3 == 2)
                        SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2LeafSpawn, SoG.SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafOrange, SoG.Utility.AnimationDirectionToVector2(this.iWindState) * 10, 300));

                    //Move the players
                    float fWindLinAcceleration = 1.5f;
                    Vector2 v2WindLinDirection = SoG.Utility.AnimationDirectionToVector2(this.iWindState);
                    foreach (SoG.PlayerView xPlayer in SoG.Program.game.dixPlayers.Values)
                    {
                        // Players in the rolling animations (AbilityRolling to +18) are not
                        // pushed.
                        if (SoG.Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, SoG.SortedAnimated.SortedAnimatedEntity.AbilityRolling, SoG.SortedAnimated.SortedAnimatedEntity.AbilityRolling + 18))
                            continue;

                        // Every other player is shifted 1.5 units along the wind on each swirling
                        // frame by changing the position directly.
                        xPlayer.xEntity.xTransform.v2Pos += v2WindLinDirection * fWindLinAcceleration;
                    }
                }

                // After 300 frames the gust state is reset and the autumn fae AI is told to leave
                // its blow.
                if (this.iWindCounter >= 300)
                {
                    this.iWindCounter = 0;
                    this.iWindState = 0;
                    xAutumnFae.ExitBlow();
                }
            }

            //Client should only do stuff from the above part (the graphical effects)
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;

            // Ends the fight when the summer fae's HP is at or below 0, or when both faes are
            // flagged defeated.
            if (this.xSummerFae.xOwner.xBaseStats.iHP <= 0 || (this.xSummerFae.xOwner.bDefeated && this.xAutumnFae.xOwner.bDefeated))
            {
                if (this.iState == 0)
                {
                    // EndFight sets iState to 1 so this runs once, and instruction 2 makes clients
                    // run EndFight too.
                    this.EndFight();
                    this.SendNetworkInstruction(2);
                }
            }
        }

        /// <summary>
        /// Resets the gust and counters, enters state 1, destroys every damaging crate, then runs
        /// instruction 4 locally to remove the arena colliders and revert the season before loading
        /// the return-camera cutscene.
        /// </summary>
        public void EndFight()
        {
            this.iWindCounter = 0;
            this.iWindState = 0;
            this.iState = 1;
            this.iCounter = 0;

            foreach (SoG.DynamicEnvironment env in SoG.Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                // The range test on the ushort values treats every enum type from DamagingCrateA
                // to DamagingCrateH as a damaging crate.
                if ((ushort)env.enType >= (ushort)SoG.DynamicEnvironmentCodex.ObjectTypes.DamagingCrateA && 
                    (ushort)env.enType <= (ushort)SoG.DynamicEnvironmentCodex.ObjectTypes.DamagingCrateH)
                    ((SoG.DamagingCrateArchetype)env).Destroy();
            }

            this.OnInstruction(4);

            SoG.Program.game.xCutsceneMaster.LoadCutscene(SoG.CutsceneLibrary.GetCutscene(SoG.CutsceneLibrary.CutsceneID._RogueLike_ReturnCamera));
        }

        /// <summary>
        /// Keeps the collider in the list as well as registering it, so instruction 4 can
        /// unregister it later.
        /// </summary>
        private void AddCollider(SoG.Collider col)
        {
            this.lxSurroundingColliders.Add(col);
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(col);
        }

        /// <summary>
        /// This method takes an instruction from the server.
        /// </summary>
        /// <param name="byInstructionID">Number prefix of the method to execute (instruction number)</param>
        /// <param name="afParams">Parameter array consisting of floats ordered from 0</param>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            #region texinf
            if (byInstructionID == 0)
            {
                this.bShownSeasonSkillInfo = true;
            }
            #endregion
            #region lockBattle
            else if (byInstructionID == 1)
            {
                SoG.DynamicEnvironmentCodex.bClientCreationEnabled = false;
                // Starts after the last thorn Update placed: if the ring stopped at thorn 20, this
                // adds 21 to 64, and if Update already reached 64 the loop adds nothing.
                for (int i = this.iThornsSpawned + 1; i <= 64; i++)
                {
                    //Spawn thorns
                    float fAngle = (float)Math.PI * 2.0f * (i / 64.0f) - (float)Math.PI / 2.0f;
                    Vector2 v2Spawn = SoG.Utility.RadiansToVector2(fAngle);
                    Vector2 v2Center = new Vector2(320, 360);

                    SoG.DamagingCrateArchetype thorn = (SoG.DamagingCrateArchetype)SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.ThornPlant, v2Center + v2Spawn * 140 * new Vector2(1f, 0.7f));
                    thorn.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                    thorn.xCollisionComponent.ChangeColliderLayer(SoG.Utility.CreateIntMask(new int[] { 1, 30 }));

                    (SoG.Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman).AddAffectedEntity(thorn);
                    thorn.xAttackPhase.xStats.iBaseDamage = 40;

                    if (SoG.CAS.CurrentZone == SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel)
                        thorn.xAttackPhase.xStats.iBaseDamage += this.xSummerFae.xOwner.xBaseStats.iATK;
                }
                SoG.DynamicEnvironmentCodex.bClientCreationEnabled = true;

                //Surrounding colliders
                //Stairs up
                SoG.Collider colBarrier = new SoG.BoxCollider(new Rectangle(66, 232, 232, 84), MathHelper.ToRadians(-40));
                // Each box is a rectangle plus a rotation converted from degrees to radians; these
                // static colliders fence the fight area until instruction 4 unregisters them.
                this.AddCollider(colBarrier);
                //Stairs down
                this.AddCollider(new SoG.BoxCollider(new Rectangle(199, 199, 255, 68), MathHelper.ToRadians(0)));
                //Top left house
                this.AddCollider(new SoG.BoxCollider(new Rectangle(193, 220, 111, 56), MathHelper.ToRadians(-18)));
                //Stone wall building
                this.AddCollider(new SoG.BoxCollider(new Rectangle(334, 240, 246, 76), MathHelper.ToRadians(45)));
                this.AddCollider(new SoG.BoxCollider(new Rectangle(328, 219, 143, 60), MathHelper.ToRadians(23)));

                //Side openings on the roundabout
                //Top right
                this.AddCollider(new SoG.BoxCollider(new Rectangle(455, 291, 68, 142), MathHelper.ToRadians(0)));
                //Top left
                this.AddCollider(new SoG.BoxCollider(new Rectangle(116, 291, 68, 142), MathHelper.ToRadians(0)));
                //Bottom left
                this.AddCollider(new SoG.BoxCollider(new Rectangle(100, 420, 204, 80), MathHelper.ToRadians(41)));
                //Bottom middle
                this.AddCollider(new SoG.BoxCollider(new Rectangle(213, 453, 222, 92), MathHelper.ToRadians(0)));
                //Bottom right
                this.AddCollider(new SoG.BoxCollider(new Rectangle(362, 416, 170, 93), MathHelper.ToRadians(-37)));

                //Extra
                this.AddCollider(new SoG.BoxCollider(new Rectangle(199, 441, 94, 54), MathHelper.ToRadians(19)));

                //Both faes share the summer fae's stats
                this.xAutumnFae.xOwner.xBaseStats = this.xSummerFae.xOwner.xBaseStats;

                //Give the autumn fae a shared HP bar before entering battle
                (xAutumnFae.xOwner as SoG.Boss).xHPRenderComponent = new SoG.MiniBossHPRenderComponent(xAutumnFae.xOwner, SoG.CAS.RegionContent, 211);
                ((xAutumnFae.xOwner as SoG.Boss).xHPRenderComponent as SoG.MiniBossHPRenderComponent).sNameOverride = SoG.CAS.GetLibraryText("Enemies", "ElderFaes_Name");
                ((xAutumnFae.xOwner as SoG.Boss).xHPRenderComponent as SoG.MiniBossHPRenderComponent).bNameOverrideTranslated = SoG.CAS.TranslationExists("Enemies", "ElderFaes_Name");
                (xAutumnFae.xOwner as SoG.Boss).EnterBattle();

                // Both AIs are switched on and the bagman returns to fight state with a fresh
                // counter.
                this.xAutumnFae.bActive = true;
                this.xSummerFae.bActive = true;
                this.iCounter = 0;
                this.iState = 0;
                return;
            }
            #endregion
            #region CleanupBattle
            else if (byInstructionID == 2)
            {
                this.EndFight();
            }
            #endregion
            #region fall
            else if (byInstructionID == 3)
            {
                SeasonChangeBagman bag = SoG.Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman;
                // Turns the season to fall, with (303, 320) passed as the change's position.
                bag.ChangeSeason(SoG.RenderMaster.PlayfieldRenderPass.Season_Fall, new Vector2(303, 320));
            }
            #endregion
            #region summer
            else if (byInstructionID == 4)
            {
                SoG.Game1 game = SoG.Program.game;

                // Removes the arena colliders from collision before the season is checked.
                foreach (SoG.Collider col in lxSurroundingColliders)
                    game.xCollisionMaster.UnregisterCollider(col);

                // Changes the season back only if it is currently fall.
                if(SoG.RenderMaster.enPlayfieldPassOne == SoG.RenderMaster.PlayfieldRenderPass.Season_Fall)
                {
                    SeasonChangeBagman bag = SoG.Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman;
                    bag.ChangeSeason(SoG.RenderMaster.PlayfieldRenderPass.Season_Summer, xSummerFae.xOwner.xTransform.v2Pos);
                }
            }
            #endregion

            #region spawnThorns
            else if (byInstructionID == 5)
            {
                // Starts the thorn ring in Update; the counter reset makes the first thorn index
                // 1.
                this.iState = -1;
                this.iCounter = 0;
            }
            #endregion

            #region startWind
            else if (byInstructionID == 6)
            {
                this.iWindCounter = 0;
                // The direction arrives as a float in afParams[0], sent by the server when the
                // gust starts.
                this.iWindState = (int)afParams[0];
            }
            #endregion
            else if (byInstructionID == 8)
            {
                //VFX
                float fDistance = 120f;
                float fSpeedMultiplier = 3f;
                // Eight orbs start 120 units away from a point 22 above the local player, in the
                // four axis and four diagonal directions, and each moves back toward that point at
                // 3 units a frame; 120 / 3 = 40 is passed as the fourth argument, the frames an
                // orb needs to cover the 120 units.
                float fSpeed = fDistance / fSpeedMultiplier;

                Vector2 v2EffectSpawn = SoG.Program.game.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -22f);

                SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2EffectSpawn - new Vector2(0, 1) * fDistance, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, new Vector2(0, 1) * fSpeedMultiplier, (int)fSpeed, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2EffectSpawn - new Vector2(0, -1) * fDistance, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, new Vector2(0, -1) * fSpeedMultiplier, (int)fSpeed, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2EffectSpawn - new Vector2(1, 0) * fDistance, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, new Vector2(1, 0) * fSpeedMultiplier, (int)fSpeed, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2EffectSpawn - new Vector2(-1, 0) * fDistance, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, new Vector2(-1, 0) * fSpeedMultiplier, (int)fSpeed, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2EffectSpawn - Vector2.Normalize(new Vector2(-0.5f, -0.5f)) * fDistance, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, Vector2.Normalize(new Vector2(-0.5f, -0.5f)) * fSpeedMultiplier, (int)fSpeed, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2EffectSpawn - Vector2.Normalize(new Vector2(0.5f, -0.5f)) * fDistance, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, Vector2.Normalize(new Vector2(0.5f, -0.5f)) * fSpeedMultiplier, (int)fSpeed, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2EffectSpawn - Vector2.Normalize(new Vector2(-0.5f, 0.5f)) * fDistance, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, Vector2.Normalize(new Vector2(-0.5f, 0.5f)) * fSpeedMultiplier, (int)fSpeed, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2EffectSpawn - Vector2.Normalize(new Vector2(0.5f, 0.5f)) * fDistance, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, Vector2.Normalize(new Vector2(0.5f, 0.5f)) * fSpeedMultiplier, (int)fSpeed, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
            }
        }
    }
}
#endregion
