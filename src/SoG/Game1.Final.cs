using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>Sub-type bytes of PlayerInformation messages, read by the client under type 252.</summary>
    public enum PlayerInformationType : byte
    {
        PlayerItemUseAck = 20,
    }

    /// <summary>Sub-type bytes of EntityInformation messages, read by the client as the type after 253.</summary>
    public enum EntityInformationType : byte
    {
        CombatPetEvent = 130,
    }

    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The story is beaten: the ending is marked as seen, the game is saved and the session
        /// ends for the main menu, at once or after a 180 frame fade.
        /// </summary>
        public void _State_GameBeatenEvent(bool bInstant)
        {
            xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.hasEnded_EndingCred);
            _Saving_DoTheAutoSaveBoom();
            _State_QuitSession(bInstant ? 0 : 180);
        }

        /// <summary>
        /// Rebuilds the slime prison animations of a player: 70 being caught, 71 stuck (looping) and
        /// 72 struggling, both ending in 71. sVariant names the slime (" Shadow"; "" is the green one).
        /// </summary>
        public void _Animations_SetSlimePrisonAnimations(PlayerRenderComponent xAnimlol, string sVariant)
        {
            PlayerView xPlayerView = xAnimlol.xOwnerObject.Owner;
            string[] asAnimations = { "Caught", "Stuck", "Struggle" };
            for (int i = 0; i < 3; i++)
            {
                ushort iID = (ushort)(70 + i);
                PlayerAnimationTextureSet xSet = _Animations_GetAnimationSet(xPlayerView, "Slime Prison/" + asAnimations[i] + sVariant, "Down", false, false, false, false);
                bool bLoop = i == 1;
                AnimationInstruction[] axInstructions = bLoop ? new AnimationInstruction[0] : new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 71)),
                };
                xAnimlol.dixAnimations[iID] = new PlayerAnimation(iID, 2, xSet, new Vector2(24f, 40f), 4, 4, 48, 48, 0, 0, 4,
                    bLoop ? Animation.LoopSettings.Looping : Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false, axInstructions);
            }
        }

        /// <summary>
        /// Debug aid: puts iAmount stand-in dads (Father NPCs) in a row above the local player.
        /// </summary>
        public void _SpecialConditions_CreateFakeDads(int iAmount)
        {
            Vector2 v2Start = xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(-15f * (iAmount - 1), -40f);
            for (int i = 0; i < iAmount; i++)
                _EntityMaster_AddNPC(NPCCodex.NPCTypes.Father, v2Start + new Vector2(30f * i, 0f));
        }

        /// <summary>
        /// Ends what a dying player was doing: a spell being charged is aborted, and the shield
        /// and pushing stop.
        /// </summary>
        public void _Player_DoTheChokaChoka(PlayerView xView)
        {
            PlayerEntity xEntity = xView.xEntity;
            if (xEntity.xCurrentSpellCharge != null)
                xEntity.xCurrentSpellCharge.Abort();
            xEntity.xCurrentSpellCharge = null;
            xEntity.bShieldUp = false;
            xEntity.bIsPushing = false;
        }
    }
}
