/*
 * Holds a world save's name, the save point it was made at and its cleared percentage, all set by
 * the constructor.
 */
namespace SoG
{
	public class SaveFileWorldInfo
	{
		public string sWorldName;

		public SavePoint.SavePointID enSavePointID;

		public int iPercentageCleared;

		public SaveFileWorldInfo(string p_sWorldName, SavePoint.SavePointID p_enSavePointID, int p_iPercentageCleared)
		{
			this.sWorldName = p_sWorldName;
			this.enSavePointID = p_enSavePointID;
			this.iPercentageCleared = p_iPercentageCleared;
		}
	}
}
