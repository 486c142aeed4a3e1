/*
 * Menu description for a passive talent whose preview heading joins the MATK and ATK labels,
 * followed by a percentage at the current and next level. The constructor assigns the handles
 * first and derives the name and flavor from them. GetSkillupPreview truncates the current value
 * to an int.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG;

//passive

namespace SpellDescriptions{
	public class Talent_KnowledgeIsPower : SpellDescription
	{
		public Talent_KnowledgeIsPower()
		{
			sNameLibraryHandle = "Talent_KnowledgeIsPower_Name";
			sFlavorLibraryHandle = "Talent_KnowledgeIsPower_Flavor";
			enSpellType = SpellCodex.SpellTypes._Talent_Melee_KnowledgeIsPower;
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_knowledgeispower");
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", sNameLibraryHandle);
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", sFlavorLibraryHandle);
			bEquippable = false;
			bImplemented = true;
			abyTierSpans = new byte[]{ 5 };
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_KnowledgeIsPower_ConvertedMATKInPCT;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_MATK");
			string sBonusLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_BONUS");
			// The heading joins the MATK and ATK labels with an arrow, as "MATK->ATK".
			sStatLabel = sStatLabel+"->"+CAS.GetLibraryText("Menus","InGameMenu_Stats_ATK");
			// Truncation applies only to the current value, because the next value adds the
			// untruncated per-level value. If that value were 1.5, level 3 would show "4 % > 5.5
			// %".
			int iChange = (int)(SpellVariable.Get(indexOfMessage)*iLevel);
			if(iLevel== 0)
			{
				s = sStatLabel+"\n  "+iChange+" % > "+(iChange+SpellVariable.Get(indexOfMessage))+" %";
			}
			else if(iLevel<abyTierSpans[0])
			{
				s = sStatLabel+"\n  "+iChange+" % > " + (iChange+SpellVariable.Get(indexOfMessage))+" %";
			}
			else
			{
				s = sStatLabel+"\n  "+iChange+" %";
			}
			return s;
		}
	}
}
