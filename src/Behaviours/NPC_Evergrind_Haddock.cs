/*
 * Drives a character's chat bubble. It creates the bubble with an opening line and registers it
 * for GUI drawing. Each update, on host and client alike, it checks whether the local player
 * stands inside recShoutRec and shows a dialogue snippet when they do, then waits a cooldown
 * before it can shout again.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
namespace Behaviours
{
	public class NPC_Evergrind_Haddock : EnemyBehaviour
	{
		/// <summary>
		/// Shout cooldown. It starts at 0, so the first shout needs one update. After a shout it is
		/// set to -600, so the next shout comes 601 updates later at the earliest, and only if the
		/// player is still inside the rectangle.
		/// </summary>
		private int iCounter;

		private SoG.ChatbubbleRendercomponent xChatBubble;

		public Rectangle recShoutRec;

		public NPC_Evergrind_Haddock (SoG.Enemy xEnemy, Rectangle recShoutRec)
		{
			this.xOwner = xEnemy;
			this.xChatBubble = new SoG.ChatbubbleRendercomponent (SoG.ChatbubbleRendercomponent.ChatTileSet.Regular, xEnemy.xTransform, "Let's go!");
			// The bubble stays registered until ShutBubble unregisters it.
			SoG.Program.GetTheGame ().xRenderMaster.RegisterGUIRenderComponent (this.xChatBubble, true);
			this.xChatBubble.xBubble.iPopupTimer = 180;
			this.recShoutRec = recShoutRec;
		}

		public override void OnClientUpdate ()
		{
			this.xChatBubble.Update ();
			this.iCounter++;
			// Same check as OnUpdate, so a client shows the shout locally without needing a server
			// instruction.
			if (this.iCounter > 0 && this.recShoutRec.Contains (SoG.Utility.Vector2ToPoint (SoG.Program.GetTheGame ().xLocalPlayer.xEntity.xTransform.v2Pos))) {
				this.SetBubble ("Haddock01");
				this.iCounter = -600;
			}
		}

		public override void OnUpdate ()
		{
			this.xChatBubble.Update ();
			this.iCounter++;
			if (this.iCounter > 0 && this.recShoutRec.Contains (SoG.Utility.Vector2ToPoint (SoG.Program.GetTheGame ().xLocalPlayer.xEntity.xTransform.v2Pos))) {
				this.SetBubble ("Haddock01");
				this.iCounter = -600;
			}
		}

		public override void InstructionsFromServer (byte byInstructionID, params float[] afParams)
		{
			
		}

		/// <summary>
		/// Writes the looked-up snippet text and refreshes the bubble before setting the
		/// translation flag. The flag is fetched separately from the text.
		/// </summary>
		public void SetBubble (string sStringID)
		{
			string libraryText = SoG.CAS.GetLibraryText ("DialogueSnippets", sStringID);
			bool bTranslated = SoG.CAS.TranslationExists ("DialogueSnippets", sStringID);
			this.xChatBubble.xBubble.sMessage = libraryText;
			this.xChatBubble.RefreshBubble ();
			this.xChatBubble.bTranslated = bTranslated;
		}

		public void ShutBubble ()
		{
			SoG.Program.GetTheGame ().xRenderMaster.UnregisterRenderComponenent (this.xChatBubble);
		}
	}
}
