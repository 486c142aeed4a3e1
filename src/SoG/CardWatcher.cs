/*
 * Animates a card that bursts out from a point, curls away from a player, pauses, then homes in on
 * that player and, on contact, grants the card for the stored enemy type. The constructor picks a
 * random spin rate, spin side and launch speed, builds the two card animations and registers the
 * render component, which OnRemove later unregisters. Update runs once per tick through stages
 * driven by iCounter and bLock: a slowing drift with a rotating heading, a hold, then a straight
 * chase at speed 8. Arrival hands out score, card bonus, GUI, sound, trophy and network notices
 * once, then iDestroyDelay counts out a short fade before destruction.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Lidgren.Network;

namespace SoG
{
    public class CardWatcher : Watchers.Watcher
    {
        /// <summary>
        /// v2Lol is the spawn point; the start heading points from the target toward it, so the
        /// card first flies away from the player.
        /// </summary>
        public CardWatcher(PlayerEntity xTarget, Vector2 v2Lol, EnemyCodex.EnemyTypes enType)
        {
            fRotAdd = 0.02f;
            xTransform = new TransformComponent(v2Lol);
            xTargetEntity = xTarget;
            Vector2 v2Dir = v2Lol-xTargetEntity.xTransform.v2Pos;
            enEnemyType = enType;
            v2Dir.Normalize();
            v2CurDir = v2Dir;
            // Spin per tick is drawn from 0.01 up to but below 0.035, replacing the 0.02 set
            // above; launch speed is drawn from 3 up to but below 4.
            fRotAdd = 0.01f + (float)Program.GetTheGame().randomInLogic.NextDouble() * 0.025f;
            fVelocity = (float)Program.GetTheGame().randomInLogic.NextDouble() * 1f + 3f;
            // Even odds of curling either way; iRotDir only ever holds 1 or -1 and multiplies
            // fRotAdd in Update.
            if (Program.GetTheGame().randomInLogic.Next(2) == 0)
            {
                iRotDir = 1;
            }
            else
            {
                iRotDir = -1;
            }
            ContentManager Content = Program.GetTheGame().Content;
            xRenderComponent = new AnimatedRenderComponent(this);
            // Animation 0 is the appearing sequence: it changes time warp to 0.975 after every 20
            // ticks and hands off to the looping animation 1 after 54 ticks.
            xRenderComponent.dixAnimations[0] = new Animation(0, 0, Content.Load<Texture2D>("Items/Card/Card"), new Vector2(7, 7), 1, 12, 15, 15, 0, 0, 30, 0, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAlwaysAfterXTicks, 20), new AnimInsEvent(AnimInsEvent.EventType.ChangeTimeWarp, 0.975f)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerOnceAfterXTicks, 54), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
            );

            xRenderComponent.dixAnimations[1] = new Animation(1, 0, Content.Load<Texture2D>("Items/Card/Card"), new Vector2(7, 7), 8, 1, 15, 15, 0, 0, 30, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            xRenderComponent.dixAnimations[1].enSpriteEffect = SpriteEffects.FlipHorizontally;

            xRenderComponent.xTransform = xTransform;
            // Copied so the card sorts with the player; Update copies it again every tick so it
            // keeps following the player's value.
            xRenderComponent.fVirtualHeight = xTargetEntity.xRenderComponent.fVirtualHeight;

            xRenderComponent.v2OffsetRenderPos = new Vector2(0, -15);

            // Registered here and unregistered in OnRemove; the two calls must stay paired or the
            // component stays registered with the render master.
            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xRenderComponent);
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Card_Appear, RenderMaster.SubRenderLayer.Unregistered));
        }

        /// <summary>
        /// Turn applied to v2CurDir each tick before the lock; the sign comes from iRotDir.
        /// </summary>
        public float fRotAdd;

        /// <summary>
        /// Zero while the card is live; set to 1 on arrival, after which each Update only counts it
        /// up, so destruction is flagged on the 19th later tick when it reaches 20.
        /// </summary>
        private int iDestroyDelay = 0;

        public int iCounter;
        public AnimatedRenderComponent xRenderComponent;

        public Vector2 v2CurDir;
        public float fVelocity = 0;

        public int iRotDir;

        public PlayerEntity xTargetEntity;
        public EnemyCodex.EnemyTypes enEnemyType;

        /// <summary>
        /// Extra ticks added to the 120-tick hold before homing; at 0 the chase begins on tick 121.
        /// </summary>
        public int iLockDelay = 0;

        /// <summary>
        /// Once true it is never reset: the heading is forced toward the target and speed pinned at
        /// 8 every tick.
        /// </summary>
        public bool bLock = false;

        public override void Update()
        {
            // The early return freezes the card during the fade and also keeps the arrival rewards
            // below from running a second time.
            if (iDestroyDelay > 0)
            {
                iDestroyDelay++;

                if (iDestroyDelay >= 20)
                {
                    bToBeDestroyed = true;
                }

                return;
            }

            iCounter++;

            Game1 Game = Program.GetTheGame();
            // Three glitter kinds fire on offset periods (ticks 35, 85, 135...; 23, 63, 103...;
            // 13, 43, 73...); Next(16) - 8 scatters each one by -8 to 7 units on both axes.
            if (iCounter % 50 == 35)
            {
                Game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(Game.randomInVisual.Next(16) - 8, Game.randomInVisual.Next(16) - 8), SortedAnimated.SortedAnimatedEffects.Card_GlitterA, RenderMaster.SubRenderLayer.Unregistered));
            }

            if (iCounter % 40 == 23)
            {
                Game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(Game.randomInVisual.Next(16) - 8, Game.randomInVisual.Next(16) - 8), SortedAnimated.SortedAnimatedEffects.Card_GlitterB, RenderMaster.SubRenderLayer.Unregistered));
            }

            if (iCounter % 30 == 13)
            {
                Game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(Game.randomInVisual.Next(16) - 8, Game.randomInVisual.Next(16) - 8), SortedAnimated.SortedAnimatedEffects.Card_GlitterC, RenderMaster.SubRenderLayer.Unregistered));
            }

            // Afterimage trail only while fast: from a launch speed of 3 it stops after about 16
            // ticks, and it returns for the whole chase at speed 8.
            if (fVelocity > 2)
            {
                Game._EffectMaster_AddEffect(new _Effect_GenericFadeOut(new SnapshotAnimatedRenderComponent(xTransform.v2Pos, xRenderComponent, xRenderComponent.GetCurrentAnimation().iRenderedFrame), 0, 0.05f, 0.5f));
            }

            // Computed every tick but used only once bLock is set.
            Vector2 v2NewDir = Vector2.Normalize(xTargetEntity.xTransform.v2Pos - xTransform.v2Pos);

            if (!bLock)
            {
                // Ticks 1 to 99 decay speed by 2.5% per tick; even a start just under 4 drops
                // below 0.5 by tick 83 and snaps to 0, so the card always halts before tick 100.
                if (iCounter > 0 && iCounter < 100)
                {
                    fVelocity *= 0.975f;
                    if (fVelocity < 0.5f)
                    {
                        fVelocity = 0;
                    }
                }
                else
                {
                    // Ticks 100 through 120 + iLockDelay are a hold at zero speed; the heading
                    // keeps rotating but nothing moves.
                    if (iCounter > 120 + iLockDelay)
                    {
                        fVelocity = 8;
                        bLock = true;
                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Card_Appear, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fAlpha = 0.5f;
                    }
                }
            }

            float fDeltaAngle = fRotAdd;
            fDeltaAngle *= iRotDir;
            if (!bLock)
            {
                // Rotating the heading while speed decays bends the outward flight into an arc.
                v2CurDir = Utility.RotateVector2AroundPoint(Vector2.Zero, v2CurDir, fDeltaAngle);
            }
            else
            {
                fVelocity = 8;

                v2CurDir = v2NewDir;
            }
            // Movement comes after the lock handling, so the lock tick already moves 8 units
            // toward the target.
            xTransform.v2Pos += v2CurDir * fVelocity;

            xRenderComponent.Update();
            xRenderComponent.fVirtualHeight = xTargetEntity.xRenderComponent.fVirtualHeight;

            // Arrival is tested after the move and only during the chase, within 10 units.
            if (bLock && Vector2.Distance(xTransform.v2Pos, xTargetEntity.xTransform.v2Pos) < 10)
            {
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Card_Appear, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fAlpha = 0.5f;
                iDestroyDelay++;


                // A flat 5000 roguelike score is added and the card bonus goes to the target
                // player's owner.
                Program.game._RogueLike_AddScore(5000, "Card");
                Program.GetTheGame()._Cards_AddCardBonusToPlayer(xTargetEntity.Owner, enEnemyType);
                // Autosave happens only in story mode and only when the local player caught the
                // card.
                if (CAS.GameMode == StateMaster.GameModes.Story && xTargetEntity == CAS.LocalPlayer.xEntity)
                {
                    Program.game._Saving_DoTheAutoSaveBoom();
                }

                Bagmen.OpenGatesAtRoomClear xOpenGate = null;
                // The assignment inside the condition fetches the gate bagman; in roguelike mode
                // with an unopened gate the card is only queued, without duplicates, and the GUI,
                // sound and trophy feedback below is skipped.
                if (CAS.GameMode == StateMaster.GameModes.RogueLike && (xOpenGate = Program.game._EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtRoomClear>()) != null && !xOpenGate.bOpened)
                {
                    if (!xOpenGate.lenCardQueue.Contains(enEnemyType))
                    {
                        xOpenGate.lenCardQueue.Add(enEnemyType);
                    }
                }
                else
                {
                    // Only the local player's GUI shows the got-card notice.
                    if (Program.GetTheGame().xLocalPlayer == xTargetEntity.Owner)
                    {
                        xTargetEntity.Owner.xGUIStuff.SetGotCard(enEnemyType);
                    }

                    if (enEnemyType == EnemyCodex.EnemyTypes.GhostShip_Obsession)
                    {
                        Program.GetTheGame().xSoundSystem.PlayCue("ObessionCard", xTransform.v2Pos);
                        Program.GetTheGame().xSoundSystem.PlayCue("challenge_fail", this.xTransform.v2Pos);
                        // The Obsession card plays two cues and sends instruction 1 to entry 0 of
                        // dbyxBagmen instead of the usual achieved cue.
                        Program.game.xEntityMaster.dbyxBagmen[0].OnInstruction(1);
                    }
                    else
                    {
                        Program.GetTheGame().xSoundSystem.PlayCue("Card_Achieved", xTransform.v2Pos);
                    }

                    Program.GetTheGame()._Trophies_CheckTrophy(Trophies.TrophyTypes.CardNovice);
                }
                // With local loot each side reports the card: a client sends only the enemy type,
                // a server prefixes the owner's connection identifier, both reliable and ordered
                // on the same channel.
                if (EntityMaster.UseLocalLoot)
                {
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        OutMessage xMessage = Program.game._Network_CreateMessage();
                        xMessage.Write(NetworkMessage.MessageTypes.CardMessages);
                        xMessage.Write((int)enEnemyType);
                        Program.game._Network_SendMessage(xMessage, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        OutMessage xMessage = Program.game._Network_CreateMessage();
                        xMessage.Write(NetworkMessage.MessageTypes.CardMessages);
                        xMessage.Write(xTargetEntity.Owner.iConnectionIdentifier);
                        xMessage.Write((int)enEnemyType);
                        Program.game._Network_SendMessage(xMessage, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        public override void OnAdd()
        {
            // Passes the transform rather than a fixed position, unlike the other cues here.
            Program.GetTheGame().xSoundSystem.PlayCue("Card_Effect", xRenderComponent.xTransform);
        }

        public override void OnRemove()
        {
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xRenderComponent);
        }
    }
}
