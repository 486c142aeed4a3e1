/*
 * Describes one saved character in summary form: name, level, item count, play time counted in
 * frames, body type, sex, clothing set, hat, hair, facegear and an incompatible-save flag. The
 * constructor sets only the first three; the rest keep their field defaults until set from
 * outside. Init fills the static starting lists.
 */
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace SoG
{
	public class SaveFileCharacterInfo
	{
		public static List<ItemCodex.ItemTypes> lxStartingHairs = new List<ItemCodex.ItemTypes>();

		public static List<char> lchStartingBodyTypes = new List<char>();

		public string sCharacterName;

		public int iLevel;

		public int iNumberOfItems;

		public uint iTimePlayedInFrames;

		public char chBodyType = 'B';

		public bool bIsMale = true;

		public PlayerPalette.ClothingSet xClothingSet = PlayerPalette.GetSet(PlayerPalette.ClothingSet.SetNames.TypeA);

		public ItemCodex.ItemTypes enHat = ItemCodex.ItemTypes.Null;

		public ItemCodex.ItemTypes enHair = ItemCodex.ItemTypes._Hairdo_Gay;

		public ItemCodex.ItemTypes enFacegear = ItemCodex.ItemTypes.Null;

		public bool bIncompatibleSave;

		/// <summary>
		/// Appends to the static lists without clearing them, so each call adds the five hairs and
		/// the one body type again.
		/// </summary>
		public static void Init()
		{
			SaveFileCharacterInfo.lxStartingHairs.Add(ItemCodex.ItemTypes._Hairdo_Baldie);
			SaveFileCharacterInfo.lxStartingHairs.Add(ItemCodex.ItemTypes._Hairdo_Gay);
			SaveFileCharacterInfo.lxStartingHairs.Add(ItemCodex.ItemTypes._Hairdo_Ron);
			SaveFileCharacterInfo.lxStartingHairs.Add(ItemCodex.ItemTypes._Hairdo_Sephina);
			SaveFileCharacterInfo.lxStartingHairs.Add(ItemCodex.ItemTypes._Hairdo_Ponytail);
			SaveFileCharacterInfo.lchStartingBodyTypes.Add('B');
		}

		public SaveFileCharacterInfo(string p_sCharacterName, int p_iLevel, int p_iNumberOfItems)
		{
			this.sCharacterName = p_sCharacterName;
			this.iLevel = p_iLevel;
			this.iNumberOfItems = p_iNumberOfItems;
		}
	}
}
