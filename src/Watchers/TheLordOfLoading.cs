/*
 * Preloads every .xnb asset under the content folder as a texture, through its own content
 * manager, in batches of up to 20 per Update. Each batch is drawn once by Render, which is
 * registered above everything else. Update waits for that draw before loading more, and every 20th
 * cycle the manager unloads what it holds. Progress goes to chat, and the manager is unloaded and
 * disposed in OnRemove.
 */
using System;
using System.Collections.Generic;

using Watchers;

using SoG;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace Watchers
{
	public class TheLordOfLoading : Watcher
	{
		private List<Texture2D> lxToRender = new List<Texture2D>();
		
		private int iCounter;
		
		private int iCycles;
		
		private string[] asToLoad;
		
		private DelegateRenderComponent xRC;

		public bool bHasJustRendered = true;
		
		private ContentManager cont;

		public void Render(SpriteBatch spriteBatch)
		{
			for (int i = 0; i < this.lxToRender.Count; i++) 
			{
				Texture2D curr = this.lxToRender[i];
				// Each texture is drawn 15 pixels further down and right than the one before.
				spriteBatch.Draw(curr, new Vector2(i * 15, i * 15), null, Color.White);
			}
			
			this.lxToRender.Clear();
			
			this.bHasJustRendered = true;
		}
		
		public override void OnAdd()
		{
			this.cont = new Placeholders.BlankContentManager(Program.game.Content.ServiceProvider,Program.game.Content.RootDirectory);
			this.xRC = new DelegateRenderComponent(Render);
			Program.game.xRenderMaster.RegisterAboveAllRenderComponent(this.xRC);
			// Paths are made relative to the content folder and stripped of .xnb so they match the
			// content manager's asset names.
			string curDir = Directory.GetCurrentDirectory() + "\\";
			string contentDir = curDir + Program.game.Content.RootDirectory;
			this.asToLoad = Directory.GetFiles(contentDir, "*.xnb", SearchOption.AllDirectories);
			string remove = curDir + "Content\\";
			
			for (int i = 0; i < this.asToLoad.Length; i++) 
			{
				this.asToLoad[i] = this.asToLoad[i].Replace(remove, "");
				this.asToLoad[i] = this.asToLoad[i].Replace(".xnb", "");
			}
		}
		
		public override void Update()
		{
			if (bToBeDestroyed)
			{
				return;
			}
			
			int iCap = 20;
			
			
			// Nothing loads on slow frames or until the last batch has been drawn.
			if (Program.game.time.IsRunningSlowly || !this.bHasJustRendered) 
			{
				return;
			}

			if (this.bHasJustRendered) 
			{
				this.iCycles++;
				// Cycles count only the loads that follow a draw, so the unload happens on cycles
				// 20, 40 and so on.
				if (this.iCycles % 20 == 0) 
				{
					this.cont.Unload();
				}
			}

			for (int i = 0; i < iCap; i++) 
			{
				if (this.iCounter >= this.asToLoad.Length) 
				{
					break;
				}
				try 
				{
					// Files that fail to load as textures are skipped but still count toward
					// progress.
					Texture2D tex = this.cont.Load<Texture2D>(this.asToLoad[this.iCounter]);
					this.lxToRender.Add(tex);
				}
				catch (Exception)
				{
					
				}
				
				this.iCounter++;
			}
			
			this.bHasJustRendered = false;
			
			if (this.iCounter < this.asToLoad.Length) 
			{
				CAS.AddChatMessage("Preload progress: "+this.iCounter+" / "+this.asToLoad.Length);
				return;
			}
			
			
			// The last batch is drawn before the content manager is released.
			if (this.lxToRender.Count > 0) 
			{
				return;
			}
			
			CAS.AddChatMessage("Preloading completed!");
			
			bToBeDestroyed = true;
		}
		
		public override void OnRemove()
		{
			// Released here, so it is freed whether loading finished or the watcher was removed early.
			this.lxToRender.Clear();
			this.cont.Unload();
			this.cont.Dispose();
		}
	}
}
