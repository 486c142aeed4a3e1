/*
 * Scripts a toy factory entrance scene: it owns a door render component and drives it and several
 * named entities from numbered instructions received in OnInstruction. OnAdd must run before
 * Update or OnInstruction, because both use xDoor, which OnAdd creates. Update advances the door
 * every frame and, while iState is 1, leaves ghost images behind one named entity. Instructions 2
 * and 1 start and end that trail, and instruction 1 also poofs the entity out of view. Other
 * instructions switch door animations, apply fixed damage amounts, or fire a snowball from another
 * entity toward a fixed point.
 */
using System;
using SoG;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public class ToyFactoryEntranceBagman : Bagman
    {
        bool bInTrap = false;
        /// <summary>
        /// Scene phase read by Update: 0 does nothing, 1 draws the ghost trail, and any other value
        /// (2 after the poof) also does nothing.
        /// </summary>
        int iState = 0;
        /// <summary>
        /// Counts Update frames only while iState is 1 and is never reset, so the every-third-frame
        /// rhythm carries over if the trail is restarted.
        /// </summary>
        int iCounter = 0;
        List<Enemy> lxSpawnedEnemies = new List<Enemy>();
        private AnimatedRenderComponent xDoor;
        private AnimatedRenderComponent xButton;
        /// <summary>
        /// Builds the door with animations keyed 0 to 3, all clamped and not restarted if already
        /// playing. Key 0 uses the null texture, so the door shows nothing until another animation
        /// is chosen. The caller positions and registers the result.
        /// </summary>
        private AnimatedRenderComponent LoadDoor()
        {
            // Door textures come from the region content manager, so they load alongside the
            // current region's other content.
            ContentManager contentManagers = CAS.RegionContent;
            AnimatedRenderComponent animatedRenderComponent = new AnimatedRenderComponent(this)
            {
                xTransform = new TransformComponent(Vector2.Zero)
            };
            animatedRenderComponent.dixAnimations.Add(0, new Animation(0, 0, RenderMaster.txNullTex, Vector2.Zero, 4, 6, 21, 29, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));
            animatedRenderComponent.dixAnimations.Add(1, new Animation(1, 0, contentManagers.Load<Texture2D>("Bkg/Zone013_Winterland/Toy Factory/Door/Close"), Vector2.Zero, 4, 6, 51, 50, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));
            // The Open animation fires an ECHO_MESSAGE event with parameter 0 when it reaches its
            // end.
            animatedRenderComponent.dixAnimations.Add(2, new Animation(2, 0, contentManagers.Load<Texture2D>("Bkg/Zone013_Winterland/Toy Factory/Door/Open"), Vector2.Zero, 4, 7, 51, 50, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
            {
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.ECHO_MESSAGE, new float[]
                {
                    0f
                }))
            }));
            // A one-frame animation cut from the Close sheet, used by instruction 7.
            animatedRenderComponent.dixAnimations.Add(3, new Animation(3, 0, contentManagers.Load<Texture2D>("Bkg/Zone013_Winterland/Toy Factory/Door/Close"), Vector2.Zero, 4, 1, 51, 50, 255, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));
            return animatedRenderComponent;
        }
        public override void OnAdd()
        {
            this.xDoor = this.LoadDoor();
            // Fixed world position of the door in this scene.
            this.xDoor.xTransform.v2Pos = new Vector2(294f, 104f);
            // Registration hands drawing to the render master. This class only advances the
            // animation, in Update.
            Program.game.xRenderMaster.RegisterBelowSorted(this.xDoor);
        }
        public ToyFactoryEntranceBagman()
        {

        }
        public override void Update()
        {
            // The door is updated before the state check, so its animations keep running even when
            // iState is 0.
            this.xDoor.Update();
            if (this.iState == 0)
            {
                return;
            }
            if (this.iState == 1)
            {
                this.iCounter++;
                // Fires on counter values 3, 6, 9 and so on, so one ghost image appears every
                // third frame while the trail runs.
                if (this.iCounter % 3 == 0)
                {
                    Enemy enemy = (Enemy)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01];
                    // The ghost copies the entity's current position and render component.
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(enemy.xTransform.v2Pos, enemy.xRenderComponent));
                    return;
                }
                return;
            }
        }
        /// <summary>
        /// Dispatches on the instruction ID, and IDs without a branch are ignored. Only ID 3 reads
        /// afParams.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // ID 0 plays the Close animation.
                this.xDoor.SwitchAnimation(1);
                return;
            }
            if (byInstructionID == 1)
            {
                IEntity entity = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01];
                // A poof effect plays at the entity's spot before the entity is moved away.
                Program.game._EffectMaster_AddEffect(new SortedAnimated(entity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Moves the entity far outside the scene rather than removing it, so it stays in
                // the named-entity table.
                entity.xTransform.SetBoth(new Vector2(10000f, 0f));
                // Leaving state 1 stops Update from adding further ghost images of the now hidden
                // entity.
                this.iState = 2;
                return;
            }
            if (byInstructionID == 2)
            {
                this.iState = 1;
                return;
            }
            if (byInstructionID == 3)
            {
                // afParams[0] selects a fixed damage amount and target. Values 0, 1, 2 and 5 hit
                // GuestOrSign01, 3 hits GuestOrSign02, and 4 hits GuestOrSign03. Any other value
                // does nothing, and at least one parameter must be passed.
                if (afParams[0] == 0.0)
                {
                    Enemy enemy = (Enemy)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01];
                    // The damage comes from a new AttackPhase owned by this bagman, not by a
                    // player.
                    Program.game._Enemy_TakeDamage(enemy, 1766, 0, new AttackPhase(this));
                    return;
                }
                if (afParams[0] == 1.0)
                {
                    Enemy enemy2 = (Enemy)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01];
                    Program.game._Enemy_TakeDamage(enemy2, 2143, 0, new AttackPhase(this));
                    return;
                }
                if (afParams[0] == 2.0)
                {
                    Enemy enemy3 = (Enemy)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01];
                    Program.game._Enemy_TakeDamage(enemy3, 2401, 0, new AttackPhase(this));
                    return;
                }
                if (afParams[0] == 3.0)
                {
                    Enemy enemy4 = (Enemy)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02];
                    Program.game._Enemy_TakeDamage(enemy4, 1244, 0, new AttackPhase(this));
                    return;
                }
                if (afParams[0] == 4.0)
                {
                    Enemy enemy5 = (Enemy)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03];
                    Program.game._Enemy_TakeDamage(enemy5, 1281, 0, new AttackPhase(this));
                    return;
                }
                if (afParams[0] == 5.0)
                {
                    Enemy enemy6 = (Enemy)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01];
                    Program.game._Enemy_TakeDamage(enemy6, 3788, 0, new AttackPhase(this));
                    return;
                }
            }
            else
            {
                if (byInstructionID == 4)
                {
                    // Fixed target point the snowball flies toward.
                    Vector2 v = new Vector2(398f, 171f);
                    Enemy enemy7 = (Enemy)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06];
                    // Speed scales with distance: an entity at (318,171) is 80 units from the
                    // target, giving a speed of 1. The same value is passed as the spell's
                    // parameter and set as fVelocity.
                    float num = Vector2.Distance(v, enemy7.xTransform.v2Pos) / 80f;
                    Vector2 zero = Vector2.Zero;
                    // Spawn offset follows the thrower's facing. The default is 8 up, used for
                    // direction 0 and any unlisted value; direction 1 gives 6 right, 2 gives 4
                    // down, and 3 gives 6 left.
                    Vector2 vector = new Vector2(0f, -8f);
                    if (enemy7.byAnimationDirection == 1)
                    {
                        vector = new Vector2(6f, 0f);
                    }
                    else if (enemy7.byAnimationDirection == 2)
                    {
                        vector = new Vector2(0f, 4f);
                    }
                    else if (enemy7.byAnimationDirection == 3)
                    {
                        vector = new Vector2(-6f, 0f);
                    }
                    _EnemySpells_BigSnowBall _EnemySpells_BigSnowBall = (_EnemySpells_BigSnowBall)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.SPELL_BIG_SNOWBALL, enemy7, enemy7.xTransform.v2Pos + vector + zero, false, new float[]
                    {
                        num
                    });
                    _EnemySpells_BigSnowBall.xSpellOwner = enemy7;
                    _EnemySpells_BigSnowBall.fVelocity = num;
                    // The heading is the unit vector from the thrower's position to the fixed
                    // target.
                    _EnemySpells_BigSnowBall.v2Direction = Vector2.Normalize(v - enemy7.xTransform.v2Pos);
                    ((SphereCollider)_EnemySpells_BigSnowBall.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 4f;
                    // The hit collider takes the thrower's movement-collider layers and is shrunk
                    // to radius 4. It then targets players and neutrals, with damage equal to the
                    // thrower's ATK and knockback along the flight direction.
                    _EnemySpells_BigSnowBall.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = enemy7.xCollisionComponent.xMovementCollider.ibitLayers;
                    _EnemySpells_BigSnowBall.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                    _EnemySpells_BigSnowBall.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    _EnemySpells_BigSnowBall.xAttackPhasePlayer.xStats.fKnockBack = 10f;
                    _EnemySpells_BigSnowBall.xAttackPhasePlayer.xStats.iBaseDamage = enemy7.xBaseStats.iATK;
                    _EnemySpells_BigSnowBall.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = _EnemySpells_BigSnowBall.v2Direction;
                    _EnemySpells_BigSnowBall.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                    _EnemySpells_BigSnowBall.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                    // The environment attack phase checks static environment colliders.
                    _EnemySpells_BigSnowBall.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
                    // Matches the thrower's virtual height so the snowball renders at the same
                    // elevation.
                    _EnemySpells_BigSnowBall.xRenderComponent.fVirtualHeight = enemy7.xRenderComponent.fVirtualHeight;
                    _EnemySpells_BigSnowBall.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                    return;
                }
                if (byInstructionID == 5)
                {
                    // ID 5 starts the Open animation whatever the door is currently showing.
                    this.xDoor.SwitchAnimation(2);
                    return;
                }
                if (byInstructionID == 6)
                {
                    // ID 6 opens the door only while the Close animation is active, and it does
                    // nothing in any other state.
                    if (this.xDoor.iActiveAnimation == 1)
                    {
                        this.xDoor.SwitchAnimation(2);
                        return;
                    }
                }
                else if (byInstructionID == 7)
                {
                    // ID 7 switches to the single-frame Close animation.
                    this.xDoor.SwitchAnimation(3);
                }
            }
        }
    }
}
