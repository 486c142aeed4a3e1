/*
 * A basic one-hand wand projectile that flies straight along its caster's facing direction, leaves
 * a trail of particles tinted with the caster's clothing colors, and is destroyed when its
 * animation ends or when it hits something. Init either merges a server-created copy into a
 * temporary projectile this client already spawned, with the local one taking over the server ID,
 * or sets speed, direction and palette from the owner's view. The owning client moves the
 * projectile and checks collisions, while other clients only extrapolate it with a late slowdown.
 * OnAttackHit applies badge and talent effects on enemy hits and sends instruction 0. OnDestroy
 * sends instruction 1, and InstructionsFromServer turns those IDs back into destruction.
 */
using System;

using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _Spells_Wand_OneHandBasicInstance : ISpellInstance
    {
        /// <summary>
        /// Movement direction taken from the owner's animation direction in Init; it stays zero if
        /// the owner cannot be found.
        /// </summary>
        public Vector2 v2Direction = Vector2.Zero;
        float fMaximumAllowedLocalDistance = 10.0f;

        /// <summary>
        /// Distance moved per tick; Init overwrites it with the third init float.
        /// </summary>
        public float fVelocity = 3.0f;

        /// <summary>
        /// Collider phases for enemies and for the environment; Update tests the first current
        /// collider of each and unregisters both from rendered frame 4 onward.
        /// </summary>
        public AttackPhase xAttackPhaseEnemy;
        public AttackPhase xAttackPhaseEnvironment;

        /// <summary>
        /// Tick counter that sets the particle rhythm and, on non-owning clients, starts the
        /// slowdown at 40.
        /// </summary>
        public int iExistTimer = 0;

        private bool bServerReportHit = false;

        /// <summary>
        /// When true, a hit in OnAttackHit marks the projectile for destruction and spawns the
        /// impact effect.
        /// </summary>
        public bool bDestroyOnHit = true;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Init floats: index 0 is the temporary local ID, index 1 is the owner's player number
            // on the server, and index 2 is the velocity.
            byte iTrueID = (byte)p_afInitFloats[0];
            byte iiOwnerNr = (byte)p_afInitFloats[1];
            ISpellInstance xExisting = null;
            // For the local player's own projectile, with any true ID other than 220, the server
            // copy must match a temporary instance this client spawned. If none exists, the copy
            // is hidden and tagged "IK", so OnDestroy skips its effects, its instruction and the
            // base cleanup.
            if (iiOwnerNr == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer && iTrueID != 220)
            {
                xExisting = Program.game._EntityMaster_GetTemporarySpellInstanceOfTypeAndOwner(
                    SpellCodex.SpellTypes._Magic_OneHandProjectile_Basic, CAS.LocalPlayer.xEntity, iTrueID);
                if (xExisting == null)
                {
                    xRenderComponent.Unregister();
                    bToBeDestroyed = true;
                    sTag = "IK"; //Invisible Kill
                    return;
                }
            }
            if (xExisting != null)
            {
                _Spells_Wand_OneHandBasicInstance xAssimilate = (_Spells_Wand_OneHandBasicInstance)xExisting;
                // If the local twin is already marked for destruction, this copy dies with it
                // instead of being merged.
                if (xAssimilate.bToBeDestroyed)
                {
                    bToBeDestroyed = true;
                    if (CAS.DebugAssert(true))
                    {
                        CAS.AddChatMessage("Wand projectile murdered!");
                    }
                    return;
                }
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Wand projectile assimilated!");
                }

                // The incoming server copy is discarded. The existing local instance takes over
                // its ID and its slot in the active dictionary and leaves the temporary list, so
                // there is one projectile on screen.
                xRenderComponent.Unregister();
                OnDestroy();
                
                xAssimilate.iID = iID;
                Program.game.xEntityMaster.dixActiveSpellInstances[iID] = xAssimilate;
                Program.game._EntityMaster_RemoveTemporarySpellInstance(xExisting);
                xAssimilate.iLatestUpdate = int.MaxValue;
            }
            else
            {
                // This branch covers a fresh projectile with no local twin: speed comes from the
                // server, and direction, animation and palette come from the owner's current
                // facing.
                fVelocity = p_afInitFloats[2];

                PlayerView xView = Program.game._Player_GetPlayerViewByNumber(iiOwnerNr, true);
                if (xView != null)
                {
                    byte iDir = xView.xEntity.byAnimationDirection;
                    v2Direction = Utility.AnimationDirectionToVector2(iDir);
                    xRenderComponent.SwitchAnimation(iDir);
                    Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(xView, xRenderComponent);
                    xSpellOwner = xView.xEntity;
                }
                else
                {
                    // Without an owner view there is no direction or palette to use, so the
                    // projectile is dropped.
                    bToBeDestroyed = true;
                }
            }
        }
        public override void Update()
        {
            // The server position is kept equal to the local one, because this path is the
            // authoritative simulation.
            xTransform.v2Pos += v2Direction * fVelocity;
            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;
            // From frame 4 the hitboxes are removed, so the fading tail of the animation can no
            // longer hurt anything.
            if (xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 4)
            {
                xAttackPhaseEnemy.UnregisterCurrent();
                xAttackPhaseEnvironment.UnregisterCurrent();
            }
            // A particle spawns every second tick while the frame is below 3, 5 units behind the
            // projectile with up to 4 units of random scatter. It is raised 4 units unless Y is 1,
            // plus 2 more when Y is 0. Moving right lifts it 6 units, moving with Y of 1 lifts it
            // 0, and moving with Y of -1 lifts it 4.
            if (iExistTimer % 2 == 0 && iExistTimer > 0 && xRenderComponent.GetCurrentAnimation().iRenderedFrame < 3)
            {
                Vector2 v2EffectPos = xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f - v2Direction * 5;
                if (v2Direction.Y != 1)
                {
                    v2EffectPos.Y -= 4;
                }
                if (v2Direction.Y == 0)
                {
                    v2EffectPos.Y -= 2;
                }
                _Effect_MovingAnimated xParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2EffectPos, SortedAnimated.SortedAnimatedEffects.Particle_Wand_OneHandedBasic, -v2Direction, 100, 0, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                // The caster's clothing colors are copied into a new array, so the particle holds
                // its own tint values; the cast assumes the owner is a PlayerEntity.
                Vector4[] av4ColorReplace = ((PlayerEntity)xSpellOwner).xRenderComponent.av4ClothingColors;
                xParticle.xRenderComponent.AsAnimated().av4ColorReplace = new Vector4[av4ColorReplace.Length];
                for (int i = 0; i < av4ColorReplace.Length; i++)
                {
                    xParticle.xRenderComponent.AsAnimated().av4ColorReplace[i] = av4ColorReplace[i];
                }
            }

            if (xRenderComponent.GetCurrentAnimation().bAtEnd)
            {
                bToBeDestroyed = true;
            }            

            // Only the owning client detects hits, and only before frame 4. The environment
            // collider is tested only when the enemy collider reports nothing.
            if (bClientIsOwner)
            {
                bool bHit = xRenderComponent.GetCurrentAnimation().iRenderedFrame < 4 &&
                    (Program.game._CollisionMaster_CheckForAttackCollision_SingleCollider(xAttackPhaseEnemy.lxCurrentColliders[0]) ||
                    Program.game._CollisionMaster_CheckForAttackCollision_SingleCollider(xAttackPhaseEnvironment.lxCurrentColliders[0]));

                if (bHit)
                {
                    // bDidHitMonster makes OnDestroy spawn the impact effect.
                    bDidHitMonster = true;
                    bToBeDestroyed = true;
                }
            }
        }
        public override void ClientUpdate()
        {
            // The owner runs the full simulation, including collision.
            if (bClientIsOwner)
            {
                Update();
            }
            else
            {
                // Non-owners extrapolate both positions with no collision; the projectile ends
                // through InstructionsFromServer or its animation.
                Vector2 v2Dir = v2Direction;
                xTransform.v2Pos += v2Dir * fVelocity;
                xTransform.v2ServerPos += v2Dir * fVelocity;
                iExistTimer++;
                // From tick 40 the speed decays by 2% per tick (3.0, 2.94, about 2.88). The
                // owner's Update has no such decay.
                if (iExistTimer >= 40)
                {
                    fVelocity *= 0.98f;
                }
                if (iExistTimer % 2 == 0 && iExistTimer > 0 && xRenderComponent.GetCurrentAnimation().iRenderedFrame < 3)
                {
                    Vector2 v2EffectPos = xTransform.v2Pos +  Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f - v2Direction * 5;
                    if (v2Direction.Y != 1)
                    {
                        v2EffectPos.Y -= 4;
                    }
                    if (v2Direction.Y == 0)
                    {
                        v2EffectPos.Y -= 2;
                    }
                    _Effect_MovingAnimated xParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2EffectPos, SortedAnimated.SortedAnimatedEffects.Particle_Wand_OneHandedBasic,
                        -v2Direction, 100, 0, 0.9f, RenderMaster.SubRenderLayer.Unregistered));

                    Vector4[] av4ColorReplace = ((PlayerEntity)xSpellOwner).xRenderComponent.av4ClothingColors;
                    xParticle.xRenderComponent.AsAnimated().av4ColorReplace = new Vector4[av4ColorReplace.Length];
                    for (int i = 0; i < av4ColorReplace.Length; i++)
                    {
                        xParticle.xRenderComponent.AsAnimated().av4ColorReplace[i] = av4ColorReplace[i];
                    }
                }
            }
        }
        /// <summary>
        /// Position is advanced in Update and ClientUpdate instead.
        /// </summary>
        public override void UpdatePosition()
        {
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Power level 5 returns before any effect, destruction or client instruction.
            if (iPowerLevel == 5)
            {
                return;
            }
            if (xBaseStats != null)
            {
                if (xBaseStats.xOwner.enEntityType == IEntity.EntityType.Enemy)
                {
                    PlayerEntity xTrueOwner = GetTrueOwner() as PlayerEntity;
                    // The spell-charge badge counts only when this is the first entity in the hit
                    // list. It adds 1 to the owner's "SpellCharges" value, which starts at 0 if
                    // absent.
                    if (xTrueOwner != null && xAttackPhaseEnemy.lxHitEntities.Count == 1 && xTrueOwner.Owner.xEquipment.HasBadge(PinCodex.PinType.BasicAttacksAndWandProjectilesAddSpellCharges))
                    {
                        float fSpellCharges;
                        if (!xTrueOwner.dsfArbitraryTemporaryValues.TryGetValue("SpellCharges", out fSpellCharges))
                        {
                            fSpellCharges = 0;
                        }
                        fSpellCharges += 1f;
                        xTrueOwner.dsfArbitraryTemporaryValues["SpellCharges"] = fSpellCharges;
                    }

                    if (xTrueOwner != null && xTrueOwner.Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.RandomRingTriggerOnWand))
                    {
                        Program.game._Player_RollForMysteryCube(xTrueOwner.Owner, xBaseStats.xOwner as Enemy);
                    }
                    if (xTrueOwner != null && xTrueOwner.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_SoulEater) > 0)
                    {
                        // EP gained is the per-hit talent value times the talent level, truncated:
                        // 2.5 × 3 = 7.5 gives 7 EP.
                        float iEPGained = SpellVariable.Get(SpellVariable.Handle.Talent_SoulEater_EPPerHitEnemy) *
                            xTrueOwner.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_SoulEater);
                        xTrueOwner.xBaseStats.AddEP((int)iEPGained);
                    }
                    // Hits are counted per enemy under "WandReaperBladeStack". With a threshold of
                    // 5, hits one to four store 1 to 4. The fifth, if the enemy still has HP,
                    // clears the count and creates a death mark on it.
                    if (xTrueOwner.Owner.xEquipment.HasBadge(PinCodex.PinType.ManyWandProjectilesInRowCauseDeathMark))
                    {
                        Enemy xEnemy = xBaseStats.xOwner as Enemy;
                        float fStack;
                        if (!xEnemy.dsfArbitraryValues.TryGetValue("WandReaperBladeStack", out fStack))
                        {
                            fStack = 0;
                        }
                        fStack++;
                        if (fStack >= SpellVariable.GetInt(SpellVariable.Handle.Pin_WandProjectilesInRowCastsReapersBlade_NumberOfHits) && xEnemy.xBaseStats.iHP > 0)
                        {
                            xEnemy.dsfArbitraryValues.Remove("WandReaperBladeStack");
                            _Spells_DeathMarkInstance.CreateArbitrary(xEnemy, xTrueOwner.Owner);
                        }
                        else
                        {
                            xEnemy.dsfArbitraryValues["WandReaperBladeStack"] = fStack;
                        }
                    }
                    if (xTrueOwner.Owner.xEquipment.HasBadge(PinCodex.PinType.WandProjectilesCountAsMeleeAttacks))
                    {
                        // This badge runs the owner's melee hit handling for this hit as well.
                        xTrueOwner.OnAttackHit(xAtColData, xBaseStats);
                    }
                }
            }
            // The impact effect sits 10 units higher and 1.5 × velocity ahead of the projectile,
            // tinted with the caster's clothing colors.
            if (bDestroyOnHit)
            {
                bToBeDestroyed = true;
                SortedAnimated.SortedAnimatedEffects ePearl = SortedAnimated.SortedAnimatedEffects.ExplosionWandImpact_OneHandBasic;
                SortedAnimated xPearl = new SortedAnimated(xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos,
                    ePearl, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
                xPearl.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 10;
                xPearl.xRenderComponent.xTransform.v2Pos += v2Direction * fVelocity * 1.5f;
                Vector4[] av4ColorReplace = ((PlayerEntity)xSpellOwner).xRenderComponent.av4ClothingColors;
                xPearl.xRenderComponent.AsAnimated().av4ColorReplace = new Vector4[av4ColorReplace.Length];
                for (int i = 0; i < av4ColorReplace.Length; i++)
                {
                    xPearl.xRenderComponent.AsAnimated().av4ColorReplace[i] = av4ColorReplace[i];
                }
                Program.GetTheGame()._EffectMaster_AddEffect(xPearl);
            }
            // Instruction 0 is sent whether or not the target was an enemy and whether or not
            // bDestroyOnHit is set.
            SendClientInstruction(0, new float[0]);
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // ID 0 marks a hit, so OnDestroy on the client shows the impact; ID 1 only destroys.
            if (byInstructionID == 0)
            {
                bDidHitMonster = true;
                bToBeDestroyed = true;
            }
            if (byInstructionID == 1)
            {
                bToBeDestroyed = true;
            }
        }
        public override void OnDestroy()
        {
            // With no owner nothing runs here, base.OnDestroy included.
            if (xSpellOwner == null)
            {

            }
            else
            {
                xAttackPhaseEnemy.UnregisterCurrent();
                xAttackPhaseEnvironment.UnregisterCurrent();
                // "IK" copies from Init leave before the effect, the instruction and the base
                // cleanup.
                if (sTag == "IK")
                {
                    return;
                }
                else
                {
                    if (bDidHitMonster)
                    {
                        // Unlike OnAttackHit, the impact sits 1 × velocity ahead, and the effect
                        // is registered before its colors are filled in.
                        SortedAnimated.SortedAnimatedEffects ePearl = SortedAnimated.SortedAnimatedEffects.ExplosionWandImpact_OneHandBasic;
                        SortedAnimated xPearl = new SortedAnimated(xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos,
                            ePearl, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
                        xPearl.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 10;
                        xPearl.xRenderComponent.xTransform.v2Pos += v2Direction * fVelocity;
                        Program.GetTheGame()._EffectMaster_AddEffect(xPearl);
                        Vector4[] av4ColorReplace = ((PlayerEntity)xSpellOwner).xRenderComponent.av4ClothingColors;
                        xPearl.xRenderComponent.AsAnimated().av4ColorReplace = new Vector4[av4ColorReplace.Length];
                        for (int i = 0; i < av4ColorReplace.Length; i++)
                        {
                            xPearl.xRenderComponent.AsAnimated().av4ColorReplace[i] = av4ColorReplace[i];
                        }
                    }
                    // Instruction 1 tells clients to destroy their copy.
                    SendClientInstruction(1, new float[0]);
                }
                base.OnDestroy();
            }
        }
    }
}
