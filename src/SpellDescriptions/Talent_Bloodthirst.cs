/*
 * Describes a passive talent previewed under the ASPD and BONUS labels. It supplies the talent's
 * menu texts and icon, and a preview string of the bonus before and after the next level. The
 * preview truncates the current value to an integer and prints no percent sign.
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
	public class Talent_Bloodthirst : SpellDescription
	{
		public Talent_Bloodthirst()
		{
			// The handles are assigned first because the name and flavor lookups below read them.
			sNameLibraryHandle = "Talent_BloodThirst_Name";
			sFlavorLibraryHandle = "Talent_BloodThirst_Flavor";
			enSpellType = SpellCodex.SpellTypes._Talent_Melee_BloodThirst;
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_bloodthirst");
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", sNameLibraryHandle);
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", sFlavorLibraryHandle);
			bEquippable = false;
			bImplemented = true;
			abyTierSpans = new byte[]{ 3 };
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_BloodThirst_ASPDIncrease;
			string sStatLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_ASPD");
			string sBonusLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_BONUS");
			// The cast drops any fraction of the product. If the per-level value were 2.5, level 1
			// would give an iChange of 2, and the next value printed would be 2 + 2.5 = 4.5.
			int iChange = (int)(SpellVariable.Get(indexOfMessage)*iLevel);
			if(iLevel== 0)
			{
				s = sStatLabel+" "+sBonusLabel+"\n  "+iChange+" > "+(iChange+SpellVariable.Get(indexOfMessage));
			}
			else if(iLevel<abyTierSpans[0])
			{
				s = sStatLabel+" "+sBonusLabel+"\n  "+iChange+" > " + (iChange+SpellVariable.Get(indexOfMessage));
			}
			else
			{
				s = sStatLabel+" "+sBonusLabel+"\n  "+iChange;
			}
			return s;
		}
	}
}
