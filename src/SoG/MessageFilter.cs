/*
 * Decides for each message ID whether a message passes, working either as a whitelist or as a
 * blacklist of IDs. Each setter replaces the list and picks the mode, and Clear goes back to
 * letting everything through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoG
{
    public partial class NetworkHelperInterface
    {
        public class MessageFilter
        {
            public void SetAllowedMessages(params byte[] byLol)
            {
                lbyDeviantIDs.Clear();

                for (int i = 0; i < byLol.Length;i++ )
                    lbyDeviantIDs.Add(byLol[i]);

                bStandardAllow = false;
            }
            public void SetForbiddenMessages(params byte[] byLol)
            {
                lbyDeviantIDs.Clear();

                for (int i = 0; i < byLol.Length; i++)
                    lbyDeviantIDs.Add(byLol[i]);

                bStandardAllow = true;
            }
            public void Clear()
            {
                bStandardAllow = true;
                lbyDeviantIDs.Clear();
            }

            /// <summary>
            /// Example: after SetAllowedMessages(4, 26), ID 4 passes and 5 doesn't; a whitelist
            /// with no IDs blocks every message.
            /// </summary>
            public bool IsMessageAllowed(byte byMsg)
            {
                // Standard whitelist behaviour
                if (!bStandardAllow)
                    return lbyDeviantIDs.Contains(byMsg);
                // Standard blacklist behaviour
                else
                    return !lbyDeviantIDs.Contains(byMsg);
            }


            /// <summary>
            /// True means blacklist mode, false means whitelist mode.
            /// </summary>
            public bool bStandardAllow = true;
            public List<byte> lbyDeviantIDs = new List<byte>();
        }
    }
}
