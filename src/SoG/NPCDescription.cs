/*
 * Holds a codex record for one NPC type. Type and full name come from the constructor, while age,
 * occupation, favourite food and starsign start empty, and flavour and detailed text stay null
 * until assigned.
 */
namespace SoG
{
    public class NPCDescription
    {
        public NPCCodex.NPCTypes enType;
        public string sFullName;
        public string sFlavourText;
        public string sDetailedDescription;
        public string sAge = "";
        public string sOccupation = "";
        public string sFavoriteFood = "";
        public string sStarsign = "";

        public NPCDescription(NPCCodex.NPCTypes p_enType, string p_sFullName)
        {
            this.enType = p_enType;
            this.sFullName = p_sFullName;
        }

    }
}
