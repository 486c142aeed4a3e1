/*
 * Unlocks a world flag as a quest reward and draws an NPC-themed reward picture. GrantReward adds
 * the flag to CAS.Flags and to the global henActiveFlags collection, then calls AwardGot() without
 * using its result. Render loads its textures from CAS.RegionContent on every call. It lays an
 * NPC-specific image over a common reward frame at the same anchor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Quests
{
	public class ArcadiaNPCReward : QuestReward
	{
		public ArcadiaNPCReward(NPCCodex.NPCTypes enNPC, FlagCodex.FlagID enFlagToTrigger)
		{
            this.enNPC = enNPC;
            this.enFlagToTrigger = enFlagToTrigger;
		}

        public override void GrantReward(PlayerView xView)
		{
            CAS.Flags.Add(this.enFlagToTrigger);
            Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add(this.enFlagToTrigger);
            AwardGot();
		}

        public override void Render(SpriteBatch spriteBatch, Vector2 p_v2TopLeft, Vector2 p_v2Offset, float fAlpha, float p_fScale, float fUniversalScale, Color cThisCol)
        {
            Texture2D rewardTex = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Quest/Get/reward");
            // Only Halloween_CandyWitch has its own picture; every other NPC falls back to
            // RenderMaster.txNullTex.
            Texture2D ANPTex = RenderMaster.txNullTex;
            if (enNPC.Equals(NPCCodex.NPCTypes.Halloween_CandyWitch))
            {
                ANPTex = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Quest/Get/NPCRewards/Candy");
            }

            spriteBatch.Draw(rewardTex, p_v2TopLeft + new Vector2(78, 22), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(Utility.PointToVector2(rewardTex) + p_v2Offset), p_fScale * fUniversalScale, SpriteEffects.None, 0f);
            // Drawn after the frame with the same position, origin and scale, so it lies on top of
            // it.
            spriteBatch.Draw(ANPTex, p_v2TopLeft + new Vector2(78, 22), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(Utility.PointToVector2(ANPTex) + p_v2Offset), p_fScale * fUniversalScale, SpriteEffects.None, 0f);
        }

        public NPCCodex.NPCTypes enNPC;
        public FlagCodex.FlagID enFlagToTrigger;
	}
}
