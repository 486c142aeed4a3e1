// Stand-in for the missing dialogue file: a dialogue library in which every set and every dialogue name gives one blank line, as a missing texture gives a blank one; start-up reads the file instead when it is there.
using System.Collections.Generic;
using SoG;

namespace Placeholders
{
    public static class BlankDialogues
    {
        /// <summary> A dialogue library that answers any set and any name with the same dialogue of one blank line. </summary>
        public static DialogueGod Create()
        {
            Dialogue xBlank = new Dialogue();
            xBlank.lxDialogueLines.Add(new DialogueLine());
            DialogueCollection xSet = new DialogueCollection();
            xSet.dsxDialogues = new Dictionary<string, Dialogue>(new AnyName()) { { "", xBlank } };
            DialogueGod xGod = new DialogueGod();
            xGod.dsxDialogueCollections = new Dictionary<string, DialogueCollection>(new AnyName()) { { "", xSet } };
            return xGod;
        }

        /// <summary> Takes every name for the same one, so that any name finds the one blank entry. </summary>
        private class AnyName : IEqualityComparer<string>
        {
            public bool Equals(string s1, string s2)
            {
                return true;
            }

            public int GetHashCode(string s)
            {
                return 0;
            }
        }
    }
}
