/*
 * Charges and casts a haste spell. ComparePrerequisites builds a throwaway HasteSpellCharge to
 * work out the EP cost for the given player and stores it in iSPCost. SuccessfulActivation
 * installs a real HasteSpellCharge on the owner, with a duration tier set by skill level.
 * AnimationActivationCallback runs on every role except client: it plays a sound, attaches pillar
 * effects, heals the owner and nearby players, and as server sends the list of healed connections
 * to each remote player.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using System.IO;
using Lidgren.Network;

namespace SoG
{
    public class _Spells_HasteActivation : ISpellActivation
    {
        public _Spells_HasteActivation()
            : base()
        {
        }

        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // The zero-valued charge is only used to read its cost table after AdjustBaseCosts has
            // tuned it to this player.
            SpellCharge dummyCharge = new HasteSpellCharge(0, 0, 0.0f);
            dummyCharge.AdjustBaseCosts(xView);
            // Cost is the first liSPCosts entry times the player's cost modifier, truncated to
            // int, so 20 * 0.85 gives 17.
            this.iSPCost = (int)(dummyCharge.liSPCosts[0] * dummyCharge.GetCostMod(xView));

            // The test is strict, so EP exactly equal to the cost is still eligible.
            if (xView.xEntity.xBaseStats.iEP < this.iSPCost)
                return ISpellActivation.PrereqConditionsMet.NotEnoughMana;

            return ISpellActivation.PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            byte byForce = 1;
            int iSkillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Haste);
            // Duration tiers by skill level: 0–4 gives 2, 5–9 gives 3, 10–14 gives 4, and 15 or
            // more gives 5, so level 12 yields 4.
            byte byDuration = 2;
            if (iSkillLevel >= 15)
            {
                byDuration = 5;
            }
            else if (iSkillLevel >= 10)
            {
                byDuration = 4;
            }
            else if(iSkillLevel >= 5)
            {
                byDuration = 3;
            }
            float fSpeedFactor = 1f;
            Game1 game = Program.GetTheGame();
            // Replaces whatever charge the entity held, and Enter must follow so the new charge
            // starts against the owner.
            xOwnerView.xEntity.xCurrentSpellCharge = new HasteSpellCharge(byForce, byDuration, fSpeedFactor);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        // Callback from sprite animation upon spell activation.
        public override void AnimationActivationCallback(string leString)
        {
            // Clients stop here; heals and effects run on the server or in local play, and remote
            // players learn the result from the message sent below.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            float iRange = 50f;
            ushort byRestoreAmount = 12;
            Game1 game = Program.GetTheGame();
            game.xSoundSystem.PlayCue("Spells_Heal", xOwnerView.xEntity.xTransform);
            // Front and back pillar effects share the owner's transform and parent render
            // component, so they follow the owner as it moves.
            SortedAnimated seEffect = game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarFront, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            seEffect.xParentRC = xOwnerView.xEntity.xRenderComponent;
            seEffect.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            seEffect = game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarBack, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            seEffect.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            seEffect.xParentRC = xOwnerView.xEntity.xRenderComponent;
            List<PlayerView> lxNearbyPlayers = new List<PlayerView>();
            foreach (PlayerView xPlayerIterator in game.dixPlayers.Values)
            {
                // The owner is always included and healed, whatever the distance.
                if (xPlayerIterator == xOwnerView)
                {
                    lxNearbyPlayers.Add(xPlayerIterator);
                    game._Player_Heal(xPlayerIterator, byRestoreAmount);
                }
                else
                {
                    // Range is inclusive: a player exactly 50 units away is healed and gets its
                    // own pair of pillars.
                    if (Vector2.Distance(xPlayerIterator.xEntity.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos) <= iRange)
                    {
                        lxNearbyPlayers.Add(xPlayerIterator);
                        game._Player_Heal(xPlayerIterator, byRestoreAmount);

                        // Spawn the cool effect!
                        seEffect = game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarFront, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        seEffect.xParentRC = xPlayerIterator.xEntity.xRenderComponent;
                        seEffect.xRenderComponent.xTransform = xPlayerIterator.xEntity.xTransform;
                        seEffect = game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarBack, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        seEffect.xRenderComponent.xTransform = xPlayerIterator.xEntity.xTransform;
                        seEffect.xParentRC = xPlayerIterator.xEntity.xRenderComponent;
                    }
                }
            }
            if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xPlayerIterator in game.dixPlayers.Values)
                {
                    // The server's own local player is skipped because it already ran this code.
                    if (xPlayerIterator != game.xLocalPlayer)
                    {
                        OutMessage xMessage = Program.game._Network_CreateMessage();
                        // Layout: two header bytes 255 and 0, a count byte, then one connection
                        // identifier per healed player; the count is cast to byte, so more than
                        // 255 targets would wrap.
                        xMessage.Write((byte)255);
                        xMessage.Write((byte)0);
                        xMessage.Write((byte)lxNearbyPlayers.Count);
                        foreach (PlayerView xTargetInRange in lxNearbyPlayers)
                        {
                            xMessage.Write(xTargetInRange.iConnectionIdentifier);
                        }
                        // Sent per player on channel 18 as ReliableOrdered, so the message is not
                        // dropped and arrives in order on that channel.
                        Program.game._Network_SendMessage(xMessage, xPlayerIterator, 18, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }

        }
    }
}
