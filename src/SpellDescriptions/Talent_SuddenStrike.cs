/*
 * Describes a passive talent whose single per-level value is previewed as a bonus to two stats at
 * once, ASPD and ATK. The constructor loads the texts from its handles and loads the icon.
 * GetSkillupPreview formats that value in percent for the current and next level, with a
 * three-level cap.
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
	public class Talent_SuddenStrike : SpellDescription
	{
		public Talent_SuddenStrike()
		{
			sNameLibraryHandle = "Talent_SuddenStrike_Name";
			sFlavorLibraryHandle = "Talent_SuddenStrike_Flavor";
			enSpellType = SpellCodex.SpellTypes._Talent_Melee_SuddenStrike;
			txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_suddenstrike");
			sFullName = Program.game.MiscTextLibrary_GetText("Spells", sNameLibraryHandle);
			sDescription = Program.game.MiscTextLibrary_GetText("Spells", sFlavorLibraryHandle);
			bEquippable = false;
			bImplemented = true;
			abyTierSpans = new byte[]{ 3 };
		}

		public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
		{
			string s;
			SpellVariable.Handle indexOfMessage = SpellVariable.Handle.Talent_SuddenStrike_ASPDAndATKBonus;
			string sStat1Label = CAS.GetLibraryText("Menus","InGameMenu_Stats_ASPD");
			string sBonusLabel = CAS.GetLibraryText("Menus","InGameMenu_Stats_BONUS");
			string sStat2Label = CAS.GetLibraryText("Menus","InGameMenu_Stats_ATK");
			// Both labels share one heading because the same SpellVariable value is shown for
			// them.
			sStat1Label = sStat1Label+" & "+sStat2Label;

			// The (int) cast drops any fraction of the current total; a step of 5 at level 2 gives
			// "10 % > 15 %".
			int iChange = (int)(SpellVariable.Get(indexOfMessage)*iLevel);
			if(iLevel== 0)
			{
				s = sStat1Label+"\n  "+iChange+" % > "+(iChange+SpellVariable.Get(indexOfMessage))+" %";
			}
			else if(iLevel<abyTierSpans[0])
			{
				s = sStat1Label+"\n  "+iChange+" % > " + (iChange+SpellVariable.Get(indexOfMessage))+" %";
			}
			else
			{
				// At level 3 or more the line ends with the total alone.
				s = sStat1Label+"\n  "+iChange+" %";
			}
			return s;
		}
	}
}
