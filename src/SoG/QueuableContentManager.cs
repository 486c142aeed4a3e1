/*
 * Loads textures in the background one at a time. Paths are queued once each, and Update starts a
 * worker thread for the queue head whenever no load is running. The worker stores the texture
 * under a lock and clears bInLoad. GetTextureOrLoad returns null until a texture is stored, so
 * callers poll it each frame.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Threading;

namespace SoG
{
	public class QueuableContentManager
	{
		private Dictionary<string, Texture2D> dstxLoadedContent = new Dictionary<string, Texture2D>();
		private ContentManager cont;
		private List<string> lsQueuedContent = new List<string>();
		/// <summary>
		/// Remembers every path queued since the last Unload, so a path already queued or loaded is
		/// not queued again.
		/// </summary>
		private HashSet<string> hsAdded = new HashSet<string>();

		private string sNextInQueue = "";

		private Thread xWorkThread;
		/// <summary>
		/// Set on the main thread before the worker starts and cleared by the worker, so Update
		/// does not start a second load while one runs.
		/// </summary>
		private volatile bool bInLoad = false;

		public QueuableContentManager(ContentManager Content)
		{
			cont = new Placeholders.BlankContentManager(Content.ServiceProvider, Content.RootDirectory);
		}

		public void QueueTexture(string sString)
		{
			if (hsAdded.Contains(sString))
				return;
			lsQueuedContent.Add(sString);
			hsAdded.Add(sString);
		}

		public void Update()
		{
			if (bInLoad)
				return;
			else if (lsQueuedContent.Count > 0)
				LoadShit();
		}

		public Texture2D GetTextureOrLoad(string sPath)
		{
			lock (dstxLoadedContent)
			{
				if (dstxLoadedContent.ContainsKey(sPath))
					return dstxLoadedContent[sPath];
				else
					QueueTexture(sPath);
			}
			return null;
		}

		public void LoadShit()
		{
			bInLoad = true;
			sNextInQueue = lsQueuedContent[0];
			lsQueuedContent.RemoveAt(0);
			xWorkThread = new Thread(new ThreadStart(_LoadShit));
			xWorkThread.Start();
		}

		public void _LoadShit()
		{
			Texture2D tex = cont.Load<Texture2D>(sNextInQueue);
			lock (dstxLoadedContent)
			{
				dstxLoadedContent.Add(sNextInQueue, tex);
				sNextInQueue = "";
				bInLoad = false;
			}
		}

		public void Unload()
		{
			// A running worker is left to finish: it clears bInLoad itself, and Thread.Abort is not
			// supported on this runtime.
			// The content manager is unloaded only when no worker is still alive.
			if ((xWorkThread == null || !xWorkThread.IsAlive))
			{
				cont.Unload();
			}
			hsAdded.Clear();
			lock (dstxLoadedContent)
				dstxLoadedContent.Clear();
			lsQueuedContent.Clear();
		}

		public void Abort()
		{
			if (xWorkThread != null && xWorkThread.ThreadState == ThreadState.Running)
				xWorkThread.Abort();
		}
	}
}
