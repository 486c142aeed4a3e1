/*
 * Adds ReplaceFirst, which swaps only the first match of search for replace and returns the text
 * unchanged when nothing matches.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG.Lobby;

namespace SoG
{
	public static class StringExtension
	{
		public static string ReplaceFirst(this string text, string search, string replace)
		{
			int pos = text.IndexOf(search);
			if (pos < 0)
			{
				return text;
			}
			return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
		}
	}
}
