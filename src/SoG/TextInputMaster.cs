using System.Windows.Forms;
using System.Collections.Generic;
 
namespace SoG
{
    /// <summary>
    /// Holds the prompts that are open right now; a key with no entry means no prompt is active
    /// under it.
    /// </summary>
    public class TextInputMaster
    {
        public Dictionary<string, TextInput> lxActiveInputs = new Dictionary<string, TextInput>();

        /// <summary>
        /// Grab the text instance that is attached to a key that may or may not now be in our list of active text inputs.
        /// If it doesn't exist, it means there was no active prompt and thus no text to speak of, so just return blank.
        /// </summary>
        public string GetInputIfAny(string sKey)
        {
            // ContainsKey is checked first so a missing key gives the blank fallback instead of
            // the dictionary throwing.
            if (lxActiveInputs.ContainsKey(sKey))
            {
                return lxActiveInputs[sKey].sInput;
            }

            // Callers get an empty string, never null, when no prompt exists.
            return "";
        }

        /// <summary>
        /// Grab an instance of text input by a key, if one exists.
        /// </summary>
        public TextInput GetInputInstance(string sKey)
        {
            if (lxActiveInputs.ContainsKey(sKey))
            {
                return lxActiveInputs[sKey];
            }

            // Unlike GetInputIfAny, a missing key yields null, so callers must check.
            return null;
        }

        public void Update()
        {
        }
    }
}
