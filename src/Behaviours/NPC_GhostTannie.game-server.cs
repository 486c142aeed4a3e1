/*
 * Drives a floating companion NPC that drifts toward a fly-to target, turns to face the local
 * player and shows localized chat-bubble remarks. The constructor creates one chat bubble and
 * registers it with the GUI render master and the twilight control. Each Say_ method returns early
 * unless the local player is in twilight mode, then passes a string ID to SetBubble, which swaps
 * the bubble text. UnregisterBubbles releases the bubble on level unload. OnUpdate, also run from
 * OnClientUpdate, ticks the remark cooldowns and the bubble, and outside cutscenes moves the owner
 * toward xOverrideFlyTo, adding random drift while bOnCourse is set.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
	public class NPC_GhostTannie : EnemyBehaviour
	{
		#region Speedrun

		/// <summary>
		/// iExistTimer sets the 120-tick period of the drift re-roll in OnUpdate; both counters
		/// advance once per non-cutscene update.
		/// </summary>
		public int iExistTimer;
		public int iCounter;

		public IEntity xOverrideTarget;
		public bool bDying;

		#endregion

		public ushort iAnimPlus;

		public IEntity xOverrideFlyTo;
		public TransformComponent xOverrideLookat;

		/// <summary>
		/// Rejects a candidate within 300 units of the level's right bound, to the right of the
		/// owner, or more than 140 units away. Example: owner at X=500, bound 1000: X=480 at
		/// distance 100 passes, X=520 fails.
		/// </summary>
		public bool AcceptedOverridePosition(Vector2 v2Pos)
		{
			int iXBound = Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Right;

			if (v2Pos.X > (iXBound - 300))
				return false;

			if (v2Pos.X > xOwner.xTransform.v2Pos.X)
				return false;

			if (Vector2.Distance(xOwner.xTransform.v2Pos, v2Pos) > 140)
				return false;

			return true;
		}

		public NPC_GhostTannie (Enemy xEnemy) : base()
		{
			xOwner = xEnemy;

			// With network sync and instantiation off, the owner's position and animation come
			// only from this behaviour's local update.
			xOwner.bSyncAnimationWithServer = false;
			xOwner.bSyncNetworkPosition = false;

			xOwner.bInstantiateInNetwork = false;

			this.xChatBubble = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, xOwner.xTransform, "Let's go!");

			Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(this.xChatBubble, true);
			xChatBubble.xBubble.iPopupTimer = 120;
			xChatBubble.xBubble.iDisplayTimer = 0;

			xChatBubble.v2OffsetRenderPos.Y -= 14;

			Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(this.xChatBubble);
		}

		public bool bClientConnect;

		private int iCrashCommentCooldown;
		private int iShortcutCommentCooldown;
		private int iStartCommentCooldown;

		private ChatbubbleRendercomponent xChatBubble;

		public void OnLevelUnload()
		{
			this.UnregisterBubbles();
		}

		public void UnregisterBubbles()
		{
			this.xChatBubble.Unregister();
		}

		public override void OnClientUpdate ()
		{
			this.OnUpdate();
		}
		
		public void Say_FirstCheckpoint()
		{
			if (CAS.LocalPlayer.xEntity.bInTwilightMode == false)
				return;
			if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_FlyingFortress_BeatTanniesCourseOnce))
				return;
			// HashSet.Add returns false when the flag is already present, so each checkpoint
			// remark plays at most once per session data. It never plays once the course has been
			// beaten.
			if (!Program.game.xGameSessionData.hsActiveStringFlags.Add("tfc1"))
				return;

			this.SetBubble("TannieBubbleFirstCheckpoint01");
		}

		public void Say_SecondCheckpoint()
		{
			if (CAS.LocalPlayer.xEntity.bInTwilightMode == false)
				return;
			if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_FlyingFortress_BeatTanniesCourseOnce))
				return;
			if (!Program.game.xGameSessionData.hsActiveStringFlags.Add("tfc2"))
				return;

			this.SetBubble("TannieBubbleSecondCheckpoint01");
		}

		public void Say_CrashComment()
		{
			if (CAS.LocalPlayer.xEntity.bInTwilightMode == false)
				return;
			if (this.iCrashCommentCooldown > 0)
				return;

			// Next(5)+1 yields 1 to 5, so a roll of 3 gives "TannieBubbleCrash03". The cooldown
			// then blocks further crash remarks for 600 updates.
			int iNum = CAS.RandomInVisual.Next(5) + 1;
			iCrashCommentCooldown = 600;
			
			this.SetBubble("TannieBubbleCrash0" + iNum);
		}

		public void Say_ShortcutComment()
		{
			if (CAS.LocalPlayer.xEntity.bInTwilightMode == false)
				return;
			if (this.iShortcutCommentCooldown > 0)
				return;

			this.iShortcutCommentCooldown = 300;
			int iNum = CAS.RandomInVisual.Next(5) + 1;

			this.SetBubble("TannieBubbleImpressed0" + iNum);
		}

		public void Say_BlastOffComment()
		{
			if (CAS.LocalPlayer.xEntity.bInTwilightMode == false)
				return;
			if (this.iStartCommentCooldown > 0)
				return;

			this.iStartCommentCooldown = 600;
			// Next(3)+1 yields 1 to 3, so there are three start lines.
			int iNum = CAS.RandomInVisual.Next(3) + 1;

			this.SetBubble("TannieBubbleStart0" + iNum);
		}

		public void Say_FinishedComment()
		{
			if (CAS.LocalPlayer.xEntity.bInTwilightMode == false)
				return;

			this.SetBubble("TannieBubbleFinished01");
		}

		public void Say_BeatHighscoreComment()
		{
			if (CAS.LocalPlayer.xEntity.bInTwilightMode == false)
				return;

			this.SetBubble("TannieBubbleBeatHighscore01");
		}

		public void SetBubble(string sStringID)
		{
			// The text comes from the DialogueSnippets library. The translation flag is stored
			// after RefreshBubble.
			string sBubbleText = CAS.GetLibraryText("DialogueSnippets", sStringID);
			bool bTranslated = CAS.TranslationExists("DialogueSnippets", sStringID);

			this.xChatBubble.xBubble.sMessage = sBubbleText;
			xChatBubble.RefreshBubble();

			xChatBubble.bTranslated = bTranslated;
		}

		public override void OnUpdate()
		{
			if (bClientConnect)
			{
				bClientConnect = false;
			}

			// Cooldowns drop by one per update down to zero, and they tick during cutscenes
			// because they run before the cutscene return.
			if (this.iCrashCommentCooldown > 0)
				this.iCrashCommentCooldown--;

			if (this.iShortcutCommentCooldown > 0)
				this.iShortcutCommentCooldown--;

			if (this.iStartCommentCooldown > 0)
				this.iStartCommentCooldown--;

			this.xChatBubble.Update();
			
			if (Program.game.xCutsceneMaster.bInCutscene == true)
				return;
			
			// A shell at the current position is created lazily, so the ghost holds still until
			// another target is assigned. After this line the target is non-null, so the speed
			// doubling below applies on every move.
			if (this.xOverrideFlyTo == null)
				this.xOverrideFlyTo = new EntityShell(xOwner.xTransform.v2Pos);

			IEntity xTargetEntity = this.xOverrideFlyTo;

			iCounter += 1;
			iExistTimer += 1;

			float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xTargetEntity.xTransform.v2Pos);

			// Facing the player..
			Vector2 v2FaceNormalised = Vector2.Normalize(SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos - xOwner.xTransform.v2Pos);

			// Playback progress is saved so that swapping between 200 (player to the right) and
			// 201 (player to the left) keeps the animation's place.
			float fPassedTicksToKeep = xOwner.xRenderComponent.fPassedTicks;

			if (v2FaceNormalised.X > 0 && xOwner.xRenderComponent.iActiveAnimation == 201)
			{
				xOwner.xRenderComponent.SwitchAnimation(200);

				xOwner.xRenderComponent.fPassedTicks = fPassedTicksToKeep;
				xOwner.xRenderComponent.Update();
			}
			else if (v2FaceNormalised.X < 0 && xOwner.xRenderComponent.iActiveAnimation == 200)
			{
				xOwner.xRenderComponent.SwitchAnimation(201);

				xOwner.xRenderComponent.fPassedTicks = fPassedTicksToKeep;
				xOwner.xRenderComponent.Update();
			}

			this.v2Direction = Utility.Normalize(xTargetEntity.xTransform.v2Pos - xOwner.xTransform.v2Pos);

			if (bOnCourse)
			{
				// Fires on ticks 1, 121, 241 and so on. It picks a random vector in [-1,1] per
				// axis, biased by a quarter of the target direction and normalized. The travel
				// direction eases toward it by 3% per tick and moves the owner 0.2 of it per tick.
				if (iExistTimer % 120 == 1)
				{
					Random r = Program.GetTheGame().randomInVisual;
					v2AmbientWantDirection = new Vector2((((float)r.NextDouble() * 2) - 1), ((float)r.NextDouble() * 2) - 1) + (v2Direction / 4);
					v2AmbientWantDirection.Normalize();
				}

				xOwner.xTransform.v2Pos += (v2AmbientTravelDirection) * 0.2f;

				if (v2AmbientTravelDirection == Vector2.Zero)
					v2AmbientTravelDirection = v2AmbientWantDirection / 2;

				v2AmbientTravelDirection = Vector2.Lerp(v2AmbientTravelDirection, v2AmbientWantDirection, 0.03f);
			}

			this.fDistanceAtMove = 20;

			if (!bOnCourse)
				this.fDistanceAtMove = 4;
			
			if (fDistance > this.fDistanceAtMove)
			{
				// Example on course, threshold 20, max distance 120: distance 70 gives (50/100)*2
				// = 1.0, doubled to 2.0. Distance 120 gives 4.0, which is capped to 2.5. Off
				// course the threshold is 4.
				float fVelocity = ((fDistance - this.fDistanceAtMove) / (fMaxVelocityAtDistance - this.fDistanceAtMove) * 2f);

				if (xOverrideFlyTo != null)
				{
					fVelocity *= 2;
				}

				if (fVelocity > 2.5f)
					fVelocity = 2.5f;

				xOwner.xTransform.v2Pos = xOwner.xTransform.v2Pos + (this.v2Direction * fVelocity);
			}

			// Position sync is off, so the locally computed position is copied into the server
			// position.
			xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
		}

		public override void InstructionsFromServer (byte byInstructionID, params float[] afParams)
		{
			// Instruction 0 sets the movement box collider's width to 40, the same as
			// OnGenericOutsideInstruction with ID 0.
			if (byInstructionID == 0)
			{
				BoxCollider xBound = xOwner.xCollisionComponent.xMovementCollider as BoxCollider;
				xBound.iWidth = 40;
			}
		}

		public override void OnGenericOutsideInstruction(int iID)
		{
			if (iID == 0)
			{
				BoxCollider xBound = xOwner.xCollisionComponent.xMovementCollider as BoxCollider;
				xBound.iWidth = 40;
			}
		}

		// Ambient traveling
		public Vector2 v2AmbientWantDirection = Vector2.Zero;
		public Vector2 v2AmbientTravelDirection = Vector2.Zero;

		public Vector2 v2Direction = Vector2.Zero;
		private float fMaximumAllowedLocalDistance = 10f;

		public float fVelocity = 3f;

		public float fMaxVelocityAtDistance = 120f;
		public float fDistanceAtMove = 15;

		public bool bOnCourse;
	}
}
