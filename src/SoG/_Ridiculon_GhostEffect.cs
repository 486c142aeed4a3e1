/*
 * Puts a desaturated "GhostTrinket" visual link on a player's render component, and also on the
 * in-game menu's player preview when that player is the local one. Init reads the owner's 64-bit
 * ID from the message and looks up the player, and RefreshPersistent re-applies the link. The
 * instance ends when an animation event's first value is 0, when the server sends instruction 0,
 * when Kill is called, or when the owner's connection is no longer in dixPlayers. OnDestroy tells
 * clients and removes the link from both places.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Ridiculon_GhostEffect : IRidiculonInstance
    {
        /// <summary>
        /// The constructor marks the instance as sending its owner ID and as persistent, and turns
        /// off per-frame network updates. Clients therefore only hear of its end through
        /// instruction 0.
        /// </summary>
        public _Ridiculon_GhostEffect()
        {
            this.bSendOwnerID = true;
            this.bSendNetworkUpdates = false;
            this.bPersistent = true;
        }
        /// <summary>
        /// Counts Update calls; it only grows and nothing here reads it.
        /// </summary>
        public int iExistTimer = 0;

        public bool bDying = false;
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // If the ID is not a key of dixPlayers, xPlayer stays null and no link is ever added.
            // RefreshPersistent and OnDestroy check for that null.
            long lOwnerPN = msg.ReadInt64();
            if (Program.GetTheGame().dixPlayers.ContainsKey(lOwnerPN))
            {
                this.xSpellOwner = Program.GetTheGame().dixPlayers[lOwnerPN].xEntity;
                xPlayer = xSpellOwner as PlayerEntity;
                StartupAndRefresh();
            }
        }

        public override void RefreshPersistent()
        {
            if (xPlayer == null) return;
            StartupAndRefresh();
        }

        public PlayerEntity xPlayer;
        public void StartupAndRefresh()
        {
            // The lookup by name means repeated refreshes never stack a second link on the same
            // player. The link uses the "Desaturate" effect at full desaturation and 0.6 alpha.
            if (!xPlayer.xRenderComponent.HasVFXChainLink("GhostTrinket"))
            {
                VFXChainLink_Basic xVFX = new VFXChainLink_Basic("GhostTrinket", Program.game.dsxEffects["Desaturate"], 150, 150);
                xVFX.AddParameter("Desaturation", 1);
                xVFX.fAlpha = 0.6f;
                xPlayer.xRenderComponent.AddVFXChainLink(xVFX);
                // The same link object is shared with the menu preview only for the local player's
                // entity. OnDestroy removes it from both by name.
                if (xPlayer.Owner == CAS.LocalPlayer && (Program.game.xInGameMenu.xPlayerPreview != null))
                {
                    Program.game.xInGameMenu.xPlayerPreview.AddVFXChainLink(xVFX);
                }
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                bToBeDestroyed = true;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                bToBeDestroyed = true;
            }
        }

        public override void ClientUpdate()
        {
            if (this.xSpellOwner != null)
            {
                // The instance's own alpha copies the owner's alpha each client frame, so it fades
                // together with the player.
                xRenderComponent.fAlpha = (xSpellOwner as PlayerEntity).xRenderComponent.fAlpha;
            }
        }

        public void Kill()
        {
            // Also sends instruction 0, and OnDestroy sends instruction 0 again.
            bToBeDestroyed = true;
            SendClientInstruction_ThroughCutscene(0);
        }

        public override void Update()
        {
            iExistTimer++;
            // The owner's connection identifier must still be a key of dixPlayers; once that
            // player leaves, the effect ends.
            if (xSpellOwner != null && !Program.game.dixPlayers.ContainsKey((xSpellOwner as PlayerEntity).Owner.iConnectionIdentifier))
                bToBeDestroyed = true;            
        }

        public override void UpdatePosition()
        {
            this.xTransform.DoPush();
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        public override void OnDestroy()
        {
            // Instruction 0 goes out first so that client copies destroy themselves. Each removal
            // is done only if HasVFXChainLink finds the link.
            SendClientInstruction(0);

            // xPlayer stays null when Init received an unknown owner.
            if(xPlayer != null && xPlayer.xRenderComponent.HasVFXChainLink("GhostTrinket"))
            {
                xPlayer.xRenderComponent.RemoveVFXChainLink("GhostTrinket");
            }
            if (xPlayer != null && xPlayer.Owner == CAS.LocalPlayer && Program.game.xInGameMenu.xPlayerPreview != null && Program.game.xInGameMenu.xPlayerPreview.HasVFXChainLink("GhostTrinket"))
            {
                Program.game.xInGameMenu.xPlayerPreview.RemoveVFXChainLink("GhostTrinket");
            }

            base.OnDestroy();
        }
    }
}
