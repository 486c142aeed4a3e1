/*
 * Removes chickens once they walk into a rectangle and fires a flag when every listed chicken is
 * gone. SetInfo and AddChickens configure the coop, and bActivated starts the check. Update then
 * runs on the server or in single player, destroying each chicken inside recCollider, spawning a
 * feather burst and counting a quest objective. On a server it also tells clients the chicken's
 * position, and clients replay the animation, quest count and feathers from that message. Each
 * frame, in every role, the xMossan effect is offset to follow the coop's current animation frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;


using Reflexive.Input;

using Reflexive;
using Reflexive.Shapes;
using Reflexive.Colors;
using Reflexive.Text;
using Reflexive.SpatialManagement;

using Reflexive.Memory;

using Reflexive.Xml;

using FlagID = SoG.FlagCodex.FlagID;

namespace SoG
{
    public class SuperChickenCoop : DynamicEnvironment
    {
        public FlagID enFlagToTriggerOnFinish;
        public Rectangle recCollider;
        public List<Enemy> lxChickensToEnter = new List<Enemy>();

        public byte byQuestObjectiveID = 0;
        public Quests.QuestCodex.QuestID enQuestID = Quests.QuestCodex.QuestID.None;

        public SortedAnimated xMossan;

        public SuperChickenCoop()
        {
            // Per-animation xMossan offsets, indexed by rendered frame: animation 0 holds one
            // offset and animation 1 seven. Update indexes these directly, so each animation the
            // coop plays needs an entry with an offset for every frame it renders.
            div2SpinnerOffsets[0] = new List<Vector2>{
                new Vector2(0,-50)                 
            };

            div2SpinnerOffsets[1] = new List<Vector2>{
                new Vector2(0,-51),
                new Vector2(0,-54),
                new Vector2(0,-52),
                new Vector2(0,-49),
                new Vector2(0,-51),
                new Vector2(0,-49),
                new Vector2(0,-50),                 
            };




        }

        public Dictionary<ushort, List<Vector2>> div2SpinnerOffsets = new Dictionary<ushort, List<Vector2>>();

        public void SetInfo(Rectangle recCollider, FlagID enFlagToTriggerOnFinish)
        {
            this.recCollider = recCollider;
            this.enFlagToTriggerOnFinish = enFlagToTriggerOnFinish;
        }

        public void AddChickens(params Enemy[] axEnemies)
        {
            for (int i = 0; i < axEnemies.Length; i++)
                lxChickensToEnter.Add(axEnemies[i]);
        }

        public bool bActivated = false;

        public override void Update()
        {
            // xMossan must be set before the first Update, since this runs before any role or
            // activation check.
            xMossan.xRenderComponent.v2OffsetRenderPos = div2SpinnerOffsets[xRenderComponent.iActiveAnimation][xRenderComponent.GetCurrentAnimation().iRenderedFrame];

            if(bActivated == false || Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // Stays true for an empty list, so an activated coop with no chickens fires its flag
            // on the first update.
            bool bAllChickensDead = true;

            for (int e = 0; e < lxChickensToEnter.Count; e++)
            {
                // Chickens already flagged for destruction, by the coop or anything else, count as
                // gone.
                if (!lxChickensToEnter[e].bToBeDestroyed)
                {
                    bAllChickensDead = false;

                    if (recCollider.Contains(Utility.Vector2ToPoint(lxChickensToEnter[e].xTransform.v2Pos)))
                    {
                        // IgnoreIfPlaying keeps a burst of entering chickens from restarting the
                        // coop animation.
                        xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                        lxChickensToEnter[e].bToBeDestroyed = true;
                        AddHitEffect(lxChickensToEnter[e].xTransform.v2Pos);
                        Program.game.xEntityMaster.lxNPCTargets.Remove(lxChickensToEnter[e]);
                        Program.game._Enemies_ReportWorldActorRemoval(lxChickensToEnter[e]);

                        if (enQuestID != Quests.QuestCodex.QuestID.None)
                            Program.GetTheGame().xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_GenericCounting(enQuestID, byQuestObjectiveID, 1);

                        if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            OutMessage outmsg = CreateMessage();
                            // Message layout read back in OnAdvancedNetworkMessage: type byte 0,
                            // then X and Y as floats.
                            outmsg.Write((byte)0);
                            outmsg.Write(lxChickensToEnter[e].xTransform.v2Pos.X);
                            outmsg.Write(lxChickensToEnter[e].xTransform.v2Pos.Y);
                            SendMessage(outmsg);
                        }
                    }
                }
            }

            // With FlagID.Null, the coop stays active and keeps removing chickens without firing
            // anything.
            if ((bAllChickensDead) && enFlagToTriggerOnFinish != FlagID.Null)
            {
                bActivated = false;
                Program.game._Trigger_HandleTriggerEvent(enFlagToTriggerOnFinish);
            }
        }


        public void AddHitEffect(Vector2 v2Orig)
        {
            // When effects are enabled, emits 7 feather particles in random directions from
            // v2Orig.
            if (Program.GetTheGame().bEffectsOn)
            {
                Random random = Program.GetTheGame().randomInVisual;

                for (int p = 0; p < 7; p++)
                {
                    Vector2 d2MDir = new Vector2(-1f + (float)random.NextDouble() * 2, -1f + (float)random.NextDouble() * 2);

                    // Normalizing a zero vector yields NaN, so the direction falls back to
                    // pointing right.
                    if (d2MDir == Vector2.Zero)
                        d2MDir = new Vector2(1, 0);

                    d2MDir.Normalize();

                    SortedAnimated.SortedAnimatedEffects enEffectToUse = SortedAnimated.SortedAnimatedEffects._HitEffect_WhiteFeatherParticle;

                    // r sets both the lifetime, 35 to 60, and the animation speed, 0.7 to 1.3
                    // times. The speed along the direction is separately 0.5 to 2.5.
                    float r = (float)random.NextDouble();

                    SortedAnimated slash = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Orig,
                        enEffectToUse,
                        d2MDir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * r), 25, 0.9f));
                    slash.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;

                    (slash.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + r * (0.6f);
                }
            }
        }


        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            if(Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                byte byType = msg.ReadByte();

                if (byType == 0)
                {
                    xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    Program.GetTheGame().xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_GenericCounting(enQuestID, byQuestObjectiveID, 1);

                    // Arguments are evaluated left to right, so X is read before Y, matching the
                    // write order.
                    AddHitEffect(new Vector2(msg.ReadSingle(), msg.ReadSingle()));
                }
            }
        }
    }
}
