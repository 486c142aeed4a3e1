/*
 * Holds game text entries grouped into named collections and saves or loads them in a versioned
 * binary format. Writing nests from the top: MiscTextGod writes a header and each collection, and
 * each collection writes its MiscText entries. Reading runs the same path, but the header's
 * iteration goes into the static iLoadedIteration. Every MiscText.Read consults that value, so a
 * header must be read before its entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SoG
{
	public class MiscTextGod
	{
		public Dictionary<string, MiscTextCollection> dsxTextCollections = new Dictionary<string, MiscTextCollection>();
		public string sLanguage = "english";
		public string sVersion = CurrentVersion;
		/// <summary>
		/// Read sets this from the file header, and it stays -1 until then. Entry readers branch on
		/// it to skip fields that older iterations lack.
		/// </summary>
		public static int iLoadedIteration = -1;


		public int iTotalEntries;

		public const string CurrentVersion = "0.571a";

		/// <summary>
		/// Write always stamps this iteration and emits only the newest layout; older iterations
		/// are read but never written.
		/// </summary>
		public const int iCurrentIteration = 8;
		public void Write( BinaryWriter bw )
		{
			bw.Write( iCurrentIteration );
			bw.Write( MiscTextGod.CurrentVersion );
			bw.Write( sLanguage );
			// This local shadows the field and sums entries across all collections; for example,
			// collections of 3 and 5 entries store 8.
			int iTotalEntries = 0;
			
			foreach ( MiscTextCollection xCollection in dsxTextCollections.Values )
			{
				iTotalEntries += xCollection.dsxTexts.Count;
			}

			bw.Write( iTotalEntries );
			bw.Write( dsxTextCollections.Count );
			foreach ( KeyValuePair<string, MiscTextCollection> xCollection in dsxTextCollections )
			{
				bw.Write( xCollection.Key );
				xCollection.Value.Write( bw );
			}
		}

		/// <summary>
		/// ReadFile expects an Int32 ahead of the block that Write produces and reads past it;
		/// Write does not emit that Int32. Any exception, such as a missing file or truncated data,
		/// returns an empty MiscTextGod instead of null.
		/// </summary>
		public static MiscTextGod ReadFile( string sPath )
		{
			MiscTextGod xReturn = null;

			try
			{
				using ( FileStream fs = new FileStream( sPath, FileMode.Open, FileAccess.Read ) )
				{
					using ( BinaryReader br = new BinaryReader( fs ) )
					{
                        int iDataSize = br.ReadInt32();
						xReturn = MiscTextGod.Read( br );
						br.Close();
					}
				}
			}

			catch
			{
				xReturn = new MiscTextGod();

			}

			return xReturn;
		}

		public static MiscTextGod Read( BinaryReader br )
		{
			iLoadedIteration = br.ReadInt32();

			MiscTextGod xReturn = new MiscTextGod();



			// Before iteration 2 there is no version string, so sVersion keeps its CurrentVersion
			// default.
			if ( iLoadedIteration >= 2 )
				xReturn.sVersion = br.ReadString();

			xReturn.sLanguage = br.ReadString();
			if ( iLoadedIteration >= 6 )
			{
				xReturn.iTotalEntries = br.ReadInt32();
			}


			int iCount = br.ReadInt32();
			for ( int i = 0; i < iCount; i++ )
			{
				string sKey = br.ReadString();
				// Indexer assignment means a repeated key keeps the last collection read.
				xReturn.dsxTextCollections[ sKey ] = MiscTextCollection.Read( br );
			}


			return xReturn;
		}

	}

	public class MiscTextCollection
	{
		/// <summary>
		/// The dictionary is sorted, so Write emits entries in key order whatever order they were
		/// added.
		/// </summary>
		public SortedDictionary<string, MiscText> dsxTexts = new SortedDictionary<string, MiscText>();

		public void Write( BinaryWriter bw )
		{
			bw.Write( dsxTexts.Count );
			foreach ( KeyValuePair<string, MiscText> xMiscText in dsxTexts )
			{
				bw.Write( xMiscText.Key );
				xMiscText.Value.Write( bw );
			}
		}

		public static MiscTextCollection Read( BinaryReader br )
		{

			MiscTextCollection xReturn = new MiscTextCollection();
			int iCount = br.ReadInt32(  );
			for ( int i = 0; i < iCount; i++ )
			{
				string sKey = br.ReadString();
				xReturn.dsxTexts[ sKey ] = MiscText.Read( br );
			}




			return xReturn;

		}
	}

	public class MiscText
	{

		public bool bColorAvailable = false;
		public FontManager.FontType enFontType;
		public List<ConditionalPart> lxConditionals;
		public int iMaxWidth = 10, iMaxHeight = 10;
		public string sNotes = "";
		public string sLatestEditIteration = MiscTextGod.CurrentVersion;
		public string sOverrideFontCategory = "";
		public string sUnparsedFullLine = "";
		public string sUnparsedBaseLine = "";

		public string GetConditionalKey( ConditionalPart xPart )
		{
			return xPart.sKey;
		}

		public void Write( BinaryWriter bw )
		{
			// A null list and an empty list both write a count of 0, and Read turns 0 back into
			// null.
			if ( lxConditionals == null )
			{
				bw.Write( (byte)0 );
			}
			else
			{
				// The count is stored as one byte, so it reads back in the range 0 to 255.
				bw.Write( (byte)lxConditionals.Count );
				for ( int i = 0; i < lxConditionals.Count; i++ )
				{
					lxConditionals[i].Write( bw );
				}
			}
			bw.Write(sUnparsedBaseLine);
			bw.Write( sLatestEditIteration );

			bw.Write( sUnparsedFullLine );
			bw.Write( iMaxWidth );
			bw.Write( iMaxHeight );
			bw.Write( bColorAvailable );
			bw.Write( (int)enFontType );
			bw.Write( sNotes );
			bw.Write( sOverrideFontCategory );
		}

		public static MiscText Read( BinaryReader br )
		{
			MiscText xReturn = new MiscText();
			// Iteration 8 added the conditionals and the base line at the front of each entry.
			if ( MiscTextGod.iLoadedIteration >= 8 )
			{
				byte iCount = br.ReadByte();
				if ( iCount > 0 )
				{
					xReturn.lxConditionals = new List<ConditionalPart>();
					for ( int  i=0; i < iCount; i++ )
					{
						xReturn.lxConditionals.Add( ConditionalPart.Read( br ) );
						
					}
				}
				xReturn.sUnparsedBaseLine = br.ReadString();
			}

		
			// Iterations 3 and 4 stored an Int32 here, which is read and dropped only to keep the
			// stream aligned.
			if (  MiscTextGod.iLoadedIteration >= 3  && MiscTextGod.iLoadedIteration < 5 )
			{
				int iMaxWidth = br.ReadInt32();
			}
			else if ( MiscTextGod.iLoadedIteration >= 5 )
			{
				xReturn.sLatestEditIteration = br.ReadString();
			}

			xReturn.sUnparsedFullLine = br.ReadString();
			xReturn.iMaxWidth = br.ReadInt32();
			xReturn.iMaxHeight = br.ReadInt32();
			xReturn.bColorAvailable = br.ReadBoolean();
			xReturn.enFontType = (FontManager.FontType)br.ReadInt32();
			xReturn.sNotes = br.ReadString();

			if ( MiscTextGod.iLoadedIteration >= 7 )
			{
				xReturn.sOverrideFontCategory = br.ReadString();
			}
			// Files older than iteration 8 have no base line, so it falls back to the full line.
			if ( MiscTextGod.iLoadedIteration < 8 )
			{
				xReturn.sUnparsedBaseLine = xReturn.sUnparsedFullLine;
			}

			return xReturn;
		}

		/// <summary>
		/// The conditional list is deep-copied through each part's Copy, so changes to the copy's
		/// list leave this one intact. Strings are shared because they are immutable, and a null
		/// list stays null.
		/// </summary>
		public MiscText Copy()
		{
			MiscText xReturn = new MiscText();
			if ( lxConditionals != null )
			{
				xReturn.lxConditionals = new List<ConditionalPart>();
				for ( int i = 0; i < lxConditionals.Count; i++ )
				{
					xReturn.lxConditionals.Add( lxConditionals[i].Copy() );
				}
			}
			xReturn.sUnparsedBaseLine = this.sUnparsedBaseLine;
			xReturn.sLatestEditIteration = this.sLatestEditIteration;

			xReturn.sUnparsedFullLine = this.sUnparsedFullLine;
			xReturn.iMaxWidth = this.iMaxWidth;
			xReturn.iMaxHeight = this.iMaxHeight;
			xReturn.bColorAvailable = this.bColorAvailable;
			xReturn.enFontType = this.enFontType;
			xReturn.sNotes = this.sNotes;
			xReturn.sOverrideFontCategory = this.sOverrideFontCategory;




			return xReturn;
		}
	}
}
