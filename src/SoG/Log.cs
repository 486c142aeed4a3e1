using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    //this class is used as a stringbuilder used for when there's some weird debugging we would want a log for.
    public class Log
    {
        public static string sLogMessage;
        public static void Append( string s )
        {
            // sLogMessage begins as null; += on a null string treats it as empty.
            sLogMessage += s;
        }

        public static void AddLine( string s )
        {
            sLogMessage += Environment.NewLine + s;
        }

        public static void Output(string sFileName, bool bOpen = false, bool bAppend = false)
        {
            // ".txt" is always appended to the name. When bAppend is false, an existing file is
            // overwritten.
            StreamWriter w = new StreamWriter(sFileName + ".txt", bAppend);
            w.Write(sLogMessage);
            w.Close();
            // The buffer is cleared only after a successful write. If the write throws, the text
            // is kept.
            sLogMessage = "";
            if ( bOpen )
                System.Diagnostics.Process.Start( sFileName + ".txt" );
        }
    }
}
