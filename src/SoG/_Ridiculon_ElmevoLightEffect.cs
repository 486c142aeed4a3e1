/*
 * Attaches a persistent, networked light effect to one player and keeps it alive only while that
 * player is still connected. Init reads the owner's 64-bit player ID from the message and creates
 * the first light through StartupAndRefresh, which RefreshPersistent also calls. Teardown can
 * start in four places: server instruction 0, an animation callback whose first value is 0, the
 * owner leaving the player table, or Kill. OnDestroy tells clients to drop their copy and fades
 * the light out rather than removing it at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SoG
{
    public class _Ridiculon_ElmevoLightEffect : IRidiculonInstance
    {
        public int iExistTimer;
        public bool bDying;
        public PlayerEntity xPlayer;
        public _Effect_ElmevoLights xEffect;

        public _Ridiculon_ElmevoLightEffect()
        {
            // The owner's ID is sent so that Init on the receiving side can read it back as its
            // first Int64. Clients then run their own ClientUpdate and are not sent per-frame
            // updates.
            bSendOwnerID = true;
            bSendNetworkUpdates = false;
            bPersistent = true;
        }
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            long iPlrID = msg.ReadInt64();

            // An unknown ID leaves xSpellOwner and xPlayer unset, and no light is created.
            if (Program.GetTheGame().dixPlayers.ContainsKey(iPlrID))
            {
                xSpellOwner = Program.GetTheGame().dixPlayers[iPlrID].xEntity;
                xPlayer = xSpellOwner as PlayerEntity;
                StartupAndRefresh();
            }
        }
        public override void RefreshPersistent()
        {
            StartupAndRefresh();
        }

        public void StartupAndRefresh()
        {
            // A refresh does not cut the old light off. It hands that light to a watcher that
            // fades its alpha from its current value to 0 over 120, then replaces xEffect with a
            // new light.
            if (xEffect != null)
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xEffect.xRenderComponent, 120, xEffect, xEffect.xRenderComponent.fAlpha, 0));
            xEffect = new _Effect_ElmevoLights(xPlayer.Owner);
            Program.game._EffectMaster_AddEffect(xEffect);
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
            // Copies the owner's alpha each frame so the light fades or hides along with the
            // player sprite.
            if (xSpellOwner != null)
                xRenderComponent.fAlpha = (xSpellOwner as PlayerEntity).xRenderComponent.fAlpha;
        }
        public void Kill()
        {
            bToBeDestroyed = true;
            // Instruction 0 is the same ID that InstructionsFromServer treats as destroy.
            SendClientInstruction_ThroughCutscene(0);
        }

        public override void Update()
        {
            iExistTimer++;

            // The owner's connection identifier is looked up in the same player table that Init
            // used, so a player who drops out ends the effect on the next update.
            if (xSpellOwner != null && !Program.game.dixPlayers.ContainsKey((xSpellOwner as PlayerEntity).Owner.iConnectionIdentifier)) 
            {
                bToBeDestroyed = true;
            }
        }
        public override void UpdatePosition()
        {
            xTransform.DoPush();
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        public override void OnDestroy()
        {
            SendClientInstruction(0);

            if (xEffect != null)
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xEffect.xRenderComponent, 120, xEffect, xEffect.xRenderComponent.fAlpha, 0));

            base.OnDestroy();
        }
    }
}
