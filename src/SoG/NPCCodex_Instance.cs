using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class NPCCodex
    {
        public static Dictionary<NPCTypes, NPCDescription> denxDescriptionDict = new Dictionary<NPCTypes, NPCDescription>();

        /// <summary>Animation keys shared by NPC render components.</summary>
        public enum AnimationType : ushort
        {
            Talk_Left,
            Sit_Up,
        }

        /// <summary>Frame marks inside First Village NPC animations.</summary>
        public enum FirstVillage_NPCAnimFrames
        {
            NananaSitUp_MusicSpit_Start,
            NananaSitUp_MusicSpit_End,
        }

        /// <summary>Frame marks inside Evergrind NPC animations.</summary>
        public enum Evergrind_NPCAnimFrames
        {
            LeftTalk_ToLoad_Start,
            LeftTalk_ToLoad_End,
        }

        /// <summary>
        /// Builds an NPC of the given type with its default animation set (loaded through the
        /// region content), a movement collider, the area a player talks to it from (a box for the
        /// guests and signs, whose width the level code sets, a sphere for the others, whose radius
        /// it sets; none for pets) and its behaviour (a standing one for types with none of their
        /// own).
        /// </summary>
        public static NPC GetNPCInstance(NPCTypes enType, Level.WorldRegion enRegion)
        {
            NPC xNPC = new NPC();
            xNPC.enType = enType;
            AnimatedRenderComponent xDefault = GetNPCDefaultAnimation(enType, CAS.RegionContent);
            foreach (KeyValuePair<ushort, Animation> kvp in xDefault.dixAnimations)
                xNPC.xRenderComponent.dixAnimations[kvp.Key] = kvp.Value;
            if (xNPC.xRenderComponent.dixAnimations.ContainsKey(0))
                xNPC.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            xNPC.xCollisionComponent.xMovementCollider = new SphereCollider(8f, Vector2.Zero, xNPC.xTransform, 10f, xNPC);
            // No file pins the default sizes: the box is the one the port town gives its milk and
            // dairy NPCs, the sphere reaches a player who stands against the movement collider.
            // Pets and summons, which keep to their owner, are not talked to.
            if (enType >= NPCTypes.GuestOrSign01)
                xNPC.colInteractCollider = new BoxCollider(30, 25, 0f, Vector2.Zero, xNPC.xTransform, 0f, xNPC);
            else if (enType < NPCTypes.Pet_Arcadia_FluffyFeathers || enType > NPCTypes.CombatPet_SlimeStaff_Red)
                xNPC.colInteractCollider = new SphereCollider(20f, Vector2.Zero, xNPC.xTransform, 0f, xNPC);
            xNPC.bIsInteractable = true;
            xNPC.bLookAtPlayerAtInteraction = true;
            xNPC.xBehaviour = GetPetBehaviour(xNPC) ?? GetSummonBehaviour(xNPC) ?? GetNPCBehaviour(xNPC);
            if (xNPC.xBehaviour == null)
                xNPC.xBehaviour = new Behaviours.StaticBehaviour();
            xNPC.xBehaviour.xOwner = xNPC;
            return xNPC;
        }

        /// <summary>
        /// The behaviour written for the NPC type, or null for types with none. Behaviours that
        /// need more than their owner (a follow target, a route, a crate) are given by the level
        /// or bagman that places the NPC.
        /// </summary>
        private static Behaviours.EnemyBehaviour GetNPCBehaviour(NPC xNPC)
        {
            switch (xNPC.enType)
            {
                case NPCTypes.Slimy: return new Behaviours.NPC_Slimy(xNPC);
                case NPCTypes.StarterTownOldMan01: return new Behaviours.NPC_Startington_Gramps(xNPC);
                case NPCTypes.Evergrind_Ichi: return new Behaviours.NPC_Evergrind_Ichi(xNPC);
                case NPCTypes.Evergrind_San: return new Behaviours.NPC_Evergrind_San(xNPC);
                case NPCTypes.RogueLike_FriendlyBloomo: return new Behaviours.NPC_ArcadeMode_Bloomie(xNPC);
            }
            return null;
        }

        /// <summary>The pet behaviour of a pet type, or null for other NPCs.</summary>
        private static Behaviours.EnemyBehaviour GetPetBehaviour(NPC xNPC)
        {
            switch (xNPC.enType)
            {
                case NPCTypes.Pet_Rabby: case NPCTypes.Pet_Arcadia_WhiteRabby:
                    // Besides its codex idle (0) the bunny faces the other ways idle (1 to 3), runs
                    // (4 to 7 by facing, moving on frames 4 to 8) and flies off left or right (10002,
                    // 10003). The idles' 12 frames are the codex idle's; the others' counts are picked.
                    new EnemyAnimationSet(xNPC, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/" + xNPC.enType), 32)
                        .Loop(1, new byte[] { AnimationDirection.Right, AnimationDirection.Down, AnimationDirection.Left }, 12)
                        .Loop(4, EnemyAnimationSet.Four, 10)
                        .Once(10002, EnemyAnimationSet.Left, 8).Once(10003, EnemyAnimationSet.Right, 8);
                    return new Behaviours.PetBunnyAI(xNPC);
                case NPCTypes.Pet_Slime: case NPCTypes.Pet_Arcadia_RedSlime:
                    // Besides its codex idle (0) the slime hops (1, moving on frames 2 to 6), a
                    // loop that a move may cut; its 8 frames are picked as the idle's.
                    new EnemyAnimationSet(xNPC, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/" + xNPC.enType), 32)
                        .Loop(1, EnemyAnimationSet.One, 8);
                    return new Behaviours.PetSlimeAI(xNPC);
                case NPCTypes.Pet_Jumpkin: case NPCTypes.Pet_Gift: return new Behaviours.PetJumpkinAI(xNPC);
                case NPCTypes.Pet_Bee: return new Behaviours.PetBeeAI(xNPC);
                case NPCTypes.Pet_Chicken: case NPCTypes.Pet_Arcadia_MiniChicken:
                    // Besides its codex idle facing right (0) the chicken idles facing left (1),
                    // walks right and left (2, 3), pecks right and left (4, 5) and flies off left or
                    // right (10002, 10003); all but the fly-offs are loops a move may cut, of the
                    // codex idle's 8 frames (picked).
                    new EnemyAnimationSet(xNPC, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/" + xNPC.enType), 32)
                        .Loop(1, EnemyAnimationSet.Left, 8).Loop(2, EnemyAnimationSet.RightLeft, 8).Loop(4, EnemyAnimationSet.RightLeft, 8)
                        .Once(10002, EnemyAnimationSet.Left, 8).Once(10003, EnemyAnimationSet.Right, 8);
                    return new Behaviours.PetChickenAI(xNPC);
                case NPCTypes.Pet_Wisp: return new Behaviours.PetWispAI(xNPC);
                case NPCTypes.Pet_Vegetable: return new Behaviours.PetVegetableAI(xNPC);
                case NPCTypes.Pet_Arcadia_FluffyFeathers: return new Behaviours.PetFluffyFeathersAI(xNPC);
                case NPCTypes.Pet_Arcadia_GoldenLood: case NPCTypes.Pet_Arcadia_HealthLood: case NPCTypes.Pet_Arcadia_TreasureLood:
                case NPCTypes.Pet_Arcadia_TalentLood: case NPCTypes.Pet_Arcadia_PinLood: return new Behaviours.PetLoodAI(xNPC);
            }
            return null;
        }

        /// <summary>
        /// The ally behaviour that a summon's spell code casts it to (Frosty Friend's golems, the
        /// slime staff's slimes), or null for other NPCs. A summon also gets the hitbox that the
        /// golems' spell code registers, on the Neutrals layer that enemy attacks reach (a sphere
        /// of radius 10: no file pins its size), and a golem the animations its behaviour plays.
        /// </summary>
        private static Behaviours.EnemyBehaviour GetSummonBehaviour(NPC xNPC)
        {
            Behaviours.EnemyBehaviour xAlly = null;
            switch (xNPC.enType)
            {
                case NPCTypes.CombatPet_IceGolemLv1: xAlly = new Behaviours.FrostyFriendLevelOneAI(xNPC); break;
                case NPCTypes.CombatPet_IceGolemLv2: xAlly = new Behaviours.FrostyFriendLevelTwoAI(xNPC); break;
                case NPCTypes.CombatPet_IceGolemLv3: xAlly = new Behaviours.FrostyFriendLevelThreeAI(xNPC); break;
                case NPCTypes.CombatPet_SlimeStaff_Green: case NPCTypes.CombatPet_SlimeStaff_Red: xAlly = new Behaviours.SlimeAI_Ally(xNPC); break;
                case NPCTypes.CombatPet_SlimeStaff_Blue: xAlly = new Behaviours.BlueSlimeAI_Ally(xNPC); break;
                case NPCTypes.CombatPet_SlimeStaff_Orange: xAlly = new Behaviours.OrangeSlimeAI_Ally(xNPC); break;
            }
            if (xAlly != null)
                xNPC.xCollisionComponent.AddHitboxCollider(new SphereCollider(10f, Vector2.Zero, xNPC.xTransform, 0f, xNPC), Collider.ColliderLayers.Neutrals);
            if (xAlly is Behaviours.FrostyFriendBaseAI)
            {
                // The golems stand (0 to 3), walk (4 to 7) and swing (8 to 15, the hitboxes of
                // their "IceGolemLv..." phases on frames 6 and 7 of 9), and rise when summoned
                // (100: callback 0 at the end turns on the colliders the spell turned off), and go
                // when dismissed (20 to 23: callback 1 at the end removes the golem); they start at the walking speed of their first drive (ChangeSpeed(0), which they start
                // in and so never set). Frame counts besides the swings' and the cell size are
                // plain picks.
                new EnemyAnimationSet(xNPC, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/" + xNPC.enType), 32)
                    .Loop(0, EnemyAnimationSet.Four, 4).Loop(4, EnemyAnimationSet.Four, 6)
                    .Once(8, EnemyAnimationSet.Four, 9, EnemyAnimationSet.ThenFacing(0)).Once(12, EnemyAnimationSet.Four, 9, EnemyAnimationSet.ThenFacing(0))
                    .Once(100, EnemyAnimationSet.One, 8, EnemyAnimationSet.Callback(EnemyAnimationSet.AtEnd, 0), EnemyAnimationSet.ThenFacing(0))
                    .Once(20, EnemyAnimationSet.Four, 8, EnemyAnimationSet.Callback(EnemyAnimationSet.AtEnd, 1))
                    .Attacks(xNPC.enType.ToString().Replace("CombatPet_", "")).Speed(2f);
            }
            return xAlly;
        }
    }
}
