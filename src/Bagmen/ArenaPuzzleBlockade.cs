using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#if WINDOWS || XBOX
namespace Bagmen
{
    public class ArenaPuzzleBlockade : Bagman
    {
        public override void OnAdd()
        {
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(347, 431), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(364, 428), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(381, 433), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(398, 427), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(415, 430), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(432, 438), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(437, 454), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(434, 468), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(442, 479), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(434, 491), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(439, 503), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(434, 514), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(437, 529), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(436, 541), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(439, 553), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(429, 568), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(412, 565), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(396, 569), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(379, 565), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(362, 569), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(345, 564), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(334, 556), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(337, 542), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(334, 529), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(338, 516), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(331, 504), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(336, 492), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(334, 480), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(336, 468), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(333, 456), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
            lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(337, 443), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);

            for (int i = 0; i < lxBlocksLeft.Count; i++)
            {
                (lxBlocksLeft[i].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            }

            Collider temp = new BoxCollider(new Rectangle(319, 415, 134, 156));
            temp.ibitLayers = Utility.CreateIntMask((int)SoG.Enums.CollisionLayers.Ground);
            Program.game.xCollisionMaster.RegisterStaticCollider(temp);
            left = temp;
        }

        public List<SortedAnimated> lxBlocksLeft = new List<SortedAnimated>();
        public List<SortedAnimated> lxBlocksRight = new List<SortedAnimated>();

        public int iCounter;
        public int iPhase;

        Collider left;
        Collider right;

        public override void Update()
        {
            if (iPhase == 1)
            {
                iCounter++;
                int interval = 6;
                int shake = 12;
                if (iCounter == interval)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1065, 319), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1535, 413), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                }

                if (iCounter == interval * 2)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1058, 331), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1537, 403), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                }

                if (iCounter == interval * 3)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1067, 343), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1544, 391), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                }

                if (iCounter == interval * 4)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1060, 355), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1539, 379), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                }

                if (iCounter == interval * 5)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1068, 367), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1543, 367), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                }

                if (iCounter == interval * 6)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1063, 379), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1540, 355), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                }

                if (iCounter == interval * 7)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1061, 391), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1537, 343), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                }

                if (iCounter == interval * 8)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1068, 403), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1542, 331), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                }

                if (iCounter == interval * 9)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1065, 413), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1535, 319), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) as SortedAnimated);
                    iPhase = 2;
                }
            }

            else if (iPhase == 3)
            {
                iCounter++;
                int interval = 6;
                int shake = 8;
                if (iCounter == interval)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    (lxBlocksLeft[lxBlocksLeft.Count - lxBlocksRight.Count + 0].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[0].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                if (iCounter == interval * 2)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    (lxBlocksLeft[lxBlocksLeft.Count - lxBlocksRight.Count + 1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                if (iCounter == interval * 3)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    (lxBlocksLeft[lxBlocksLeft.Count - lxBlocksRight.Count + 2].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[2].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                if (iCounter == interval * 4)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    (lxBlocksLeft[lxBlocksLeft.Count - lxBlocksRight.Count + 3].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[3].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                if (iCounter == interval * 5)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    (lxBlocksLeft[lxBlocksLeft.Count - lxBlocksRight.Count + 4].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[4].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                if (iCounter == interval * 6)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    (lxBlocksLeft[lxBlocksLeft.Count - lxBlocksRight.Count + 5].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[5].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                if (iCounter == interval * 7)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    (lxBlocksLeft[lxBlocksLeft.Count - lxBlocksRight.Count + 6].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[6].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                if (iCounter == interval * 8)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    (lxBlocksLeft[lxBlocksLeft.Count - lxBlocksRight.Count + 7].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[7].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }

                if (iCounter == interval * 9)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(shake);
                    (lxBlocksLeft[lxBlocksLeft.Count - lxBlocksRight.Count + 8].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[8].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    iPhase = 4;
                }
            }

            else if (iPhase == 5)
            {
                iCounter++;
                if (iCounter == 5) Program.game.xCamera.SetShake(8);
                if (iCounter == 70)
                {
                    Program.game.xCamera.SetShake(12);
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    (lxBlocksRight[1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[2].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                    iPhase = 2;
                }
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                if (iPhase != 0) return;

                Collider temp = new BoxCollider(new Rectangle(1043, 283, 43, 148));
                temp.ibitLayers = Utility.CreateIntMask((int)SoG.Enums.CollisionLayers.Ground);
                Program.game.xCollisionMaster.RegisterStaticCollider(temp);
                left = temp;

                temp = new BoxCollider(new Rectangle(1520, 283, 43, 148));
                temp.ibitLayers = Utility.CreateIntMask((int)SoG.Enums.CollisionLayers.Ground);
                Program.game.xCollisionMaster.RegisterStaticCollider(temp);
                right = temp;

                iPhase = 1;
                iCounter = 0;
            }

            if (byInstructionID == 1) // Instruction to lift blockade
            {
                if (iPhase > 2) return;

                Program.game.xCollisionMaster.UnregisterCollider(left);
                Program.game.xCollisionMaster.UnregisterCollider(right);

                iPhase = 3;
                iCounter = 0;
            }

            if (byInstructionID == 2)
            {
                Program.game.xCamera.SetShake(8);
                Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                (lxBlocksRight[1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (lxBlocksRight[2].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                iPhase = 5;
                iCounter = 0;
            }
            if (byInstructionID == 3)
            {
                if (iPhase != 5) return;
                (lxBlocksRight[1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (lxBlocksRight[2].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                iPhase = 2;
            }
        }
    }
}
#endif
