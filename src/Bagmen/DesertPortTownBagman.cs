/*
 * Runs the scripted events of the port town level: a ten-plate ice cream flavor picker with its
 * purchase and outcome flags, a teleport unlock, a mushroom crew and boat cutscene, an answer
 * exchange with an author NPC, and distance-based music and harbor ambience volume. OnAdd builds
 * the plates and a full-screen black overlay. Update runs per-frame timers and small state
 * machines. OnInstruction is the numbered entry point that changes their state, called from
 * Update, PickIceCream and outside callers. Fields such as iSteveCutsceneState, iPennChoice and
 * iServerIceCreamReply carry state between these calls, and on a server several branches forward
 * the same instruction through SendNetworkInstruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG;
using Quests;

namespace Bagmen
{
	/// <summary>
	/// Level script whose OnAdd, Update and OnInstruction overrides are the hooks for everything
	/// below.
	/// </summary>
	public class DesertPortTownBagman : Bagman
	{
		/// <summary>
		/// Once set, Update waits for the first frame with no dialogue open, clears the flag and
		/// runs instruction 6, which starts the teleport sequence.
		/// </summary>
		public bool bWaitForTeleportActivation;
		/// <summary>
		/// Teleport frame counter: 0 is idle. Instruction 6 sets it to 1 and Update advances it to
		/// 61, switching the plate at 40 and handing the merchant back at the end.
		/// </summary>
		public int iTeleportActivateSequence = 0;
		/// <summary>
		/// True between instruction 0 and instruction 1, while flavor selection is open.
		/// </summary>
		public bool bInMalletIceCreamSelect;
		/// <summary>
		/// Counts every Update call. It paces the smoke in state 10 and the one-time money request
		/// at 60.
		/// </summary>
		public int iCounter;
		/// <summary>
		/// Frames left before the flavor plates' colliders are switched to layer 1; 0 means nothing
		/// is pending.
		/// </summary>
		public int iActivateIceCreamStuffIn;
		/// <summary>
		/// Purchase answer read while the finished-selection cutscene is paused: 0 none, 1 buy
		/// (instruction 3), 2 decline (instruction 4). Update resets it to 0 after acting.
		/// </summary>
		public int iServerIceCreamReply;
		/// <summary>
		/// Frames since instruction 7 began the harbor fade; 0 means no override. Each frame caps
		/// the fade at 1 - value/90, so the cue reaches silence after 90 frames.
		/// </summary>
		public int iHarborAmbientFadeoutOverride;
		public SoG.SoundSystem.CueWrapper cueHarborAtmos;
		/// <summary>
		/// Chosen flavor names in pick order. Order matters for the generic-ice-cream outcome check
		/// in Update.
		/// </summary>
		public List<string> lsSelectedIceCreams = new List<string>();
		public List<FlagInteractionTrigger> lxFlagInteractionTriggers = new List<FlagInteractionTrigger>();
		/// <summary>
		/// Arrow markers over picked plates, keyed by flavor index 0-9, so a repeat pick can find
		/// and remove its arrow.
		/// </summary>
		public Dictionary<int, SortedAnimated> dixArrows = new Dictionary<int, SortedAnimated>();
		/// <summary>
		/// Filled by instruction 11. State 20 moves these transforms left together, and instruction
		/// 10 parks them at (-2000, 0).
		/// </summary>
		public List<TransformComponent> lxTransformsAttachedToShroomBoat = new List<TransformComponent>();
		/// <summary>
		/// -1 means no answer yet, -2 means the answer display is due, and 0-2 is the chosen answer
		/// (0 duty, 1 love, other values power in instructions 16, 18 and 20).
		/// </summary>
		public int iPennChoice = -1;
		public SoG.SoundSystem.CueWrapper cueMushroomMenMarching = null;
		/// <summary>
		/// Crew sprites spawned in state 1. Update moves each one down one unit a frame and drops
		/// it once past Y 1085.
		/// </summary>
		public List<SortedAnimated> lxShroomSailorCargoMen = new List<SortedAnimated>();
		public SortedAnimated xMainCharDots;
		/// <summary>
		/// 0 is idle. After instruction 17 sets it to 1, Update counts up and replays the stored
		/// answer on the frame it reaches 10.
		/// </summary>
		public int iCheckChoice;
		/// <summary>
		/// Frames before the chat bubble at rectWhine may appear again; set to 420 after each
		/// bubble.
		/// </summary>
		public int iCammyWhineCooldown;
		/// <summary>
		/// Cutscene state: 0 idle, 1 spawning crew, 2 spawning done, 10 moving two NPCs, 20 sailing
		/// the boat group left.
		/// </summary>
		public int iSteveCutsceneState;
		public int iSteveCutscenCounter;
		public int iPennFadeInAndOutCounter;
		/// <summary>
		/// Full-screen black overlay. OnAdd registers it above everything with alpha 0, and
		/// instructions 7 and 19 fade it.
		/// </summary>
		public RectangleRenderComponent rcBlackness = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
		/// <summary>
		/// True while the remedy quest instance exists, the ice cream has been bought, and none of
		/// the alternative flags 02, 03 or 04 is set. Flag 01 does not affect it.
		/// </summary>
		public static bool OnFarmaIceCreamStep
		{
			get
			{
				Quest xQuest = SoG.CAS.GetQuestInstanceIfAny(QuestCodex.QuestID._SideQuest_TheRemedy);
				bool bTrue = (xQuest != null && SoG.CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_BoughtIceCream) &&
							  !SoG.CAS.Flags.Contains(FlagCodex.FlagID._0120_HarborMilkmanAlternative04) && !SoG.CAS.Flags.Contains(FlagCodex.FlagID._0118_HarborMilkmanAlternative02) && !SoG.CAS.Flags.Contains(FlagCodex.FlagID._0119_HarborMilkmanAlternative03));
				return (bTrue);
			}
		}
		/// <summary>
		/// Looks up the localized name of the flavor in pick slot iSlot from the RandomWords
		/// library. A slot outside 0-4 or not yet filled gives an empty string; for example, with
		/// two picks, slot 2 returns empty.
		/// </summary>
		public string GetNameOfIceCream(int iSlot)
		{
			string sName = "";
			if (iSlot == 0 && this.lsSelectedIceCreams.Count > 0)
			{
				sName = SoG.CAS.GetLibraryText("RandomWords", this.lsSelectedIceCreams[iSlot]);
			}
			else if (iSlot == 1 && this.lsSelectedIceCreams.Count > 1)
			{
				sName = SoG.CAS.GetLibraryText("RandomWords", this.lsSelectedIceCreams[iSlot]);
			}
			else if (iSlot == 2 && this.lsSelectedIceCreams.Count > 2)
			{
				sName = SoG.CAS.GetLibraryText("RandomWords", this.lsSelectedIceCreams[iSlot]);
			}
			else if (iSlot == 3 && this.lsSelectedIceCreams.Count > 3)
			{
				sName = SoG.CAS.GetLibraryText("RandomWords", this.lsSelectedIceCreams[iSlot]);
			}
			else if (iSlot == 4 && this.lsSelectedIceCreams.Count > 4)
			{
				sName = SoG.CAS.GetLibraryText("RandomWords", this.lsSelectedIceCreams[iSlot]);
			}
			return (sName);
		}
		/// <summary>
		/// Sums money over every player, so the group can afford the price together even when no
		/// single player can.
		/// </summary>
		public bool CanAffordIceCream()
		{
			int iWealth=0;
			foreach(SoG.PlayerView xPlayer in SoG.Program.game.dixPlayers.Values)
			{
				iWealth += xPlayer.xInventory.GetMoney();
			}
			
			return (iWealth >= SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Misc_IceCreamPrice));
		}
		/// <summary>
		/// Maps a plate index 0-9 to the flavor key used in lsSelectedIceCreams and text lookups;
		/// any other value gives an empty string.
		/// </summary>
		public static string FlavorNumberToString(int iFlavor)
		{
			string sName = "";
			if (iFlavor == 0) { sName = "Apple"; }
			else if (iFlavor == 1) { sName = "Carrot"; }
			else if (iFlavor == 2) { sName = "Fish"; }
			else if (iFlavor == 3) { sName = "Egg"; }
			else if (iFlavor == 4) { sName = "Mushroom"; }
			else if (iFlavor == 5) { sName = "Banana"; }
			else if (iFlavor == 6) { sName = "Crab"; }
			else if (iFlavor == 7) { sName = "Gingerbread"; }
			else if (iFlavor == 8) { sName = "Pumpkin"; }
			else if (iFlavor == 9) { sName = "CandyCane"; }
			return (sName);
		}
		/// <summary>
		/// Splits the price evenly and the int cast drops any fraction, so a price of 100 over 3
		/// players charges 33 each. A non-server instance deducts only the local player's share,
		/// while the server deducts a share from every player in dixPlayers.
		/// </summary>
		public void PayForIceCream()
		{
			int iCostPerPlayer = (int)(SpellVariable.Get(SpellVariable.Handle.Misc_IceCreamPrice) / CAS.NumberOfPlayers);
			if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server)
			{
				CAS.LocalPlayer.xInventory.SubtractMoney(iCostPerPlayer);
			}
			else
			{
				foreach(SoG.PlayerView xPlayer in SoG.Program.game.dixPlayers.Values)
				{
					xPlayer.xInventory.SubtractMoney(iCostPerPlayer);
				}
			}
		}
		/// <summary>
		/// Toggles a flavor. A new flavor is appended and gets an arrow; a repeated flavor is
		/// removed along with its arrow. The fifth selection ends the picker.
		/// </summary>
		public void PickIceCream(int iFlavor)
		{
			string sName = FlavorNumberToString(iFlavor);
			bool bDelete = false;
			if (lsSelectedIceCreams.Contains(sName) == false)
			{
				lsSelectedIceCreams.Add(sName);
			}
			else
			{
				bDelete = true;
			}
			// Forwarded for both additions and removals, because instruction 2 on the receiving
			// side calls this same toggle.
			if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				SendNetworkInstruction(2, new float[] { iFlavor });
			}
			if (bDelete == false)
			{
				Vector2 v2Pos = Vector2.Zero;
				// Flavors 0-4 and 5-9 form two rows of plates 19 units apart. For example, flavor
				// 6 gives X 346 + 19 = 365, then 7365 after the 7000 offset, which is the centre
				// of its plate rectangle starting at 7359 in OnAdd.
				if (iFlavor < 5)
				{
					v2Pos = new Vector2(218 + 19 * iFlavor, 136) + new Vector2(7000, 7000);
				}
				else
				{
					v2Pos = new Vector2(346 + 19 * (iFlavor - 5), 136) + new Vector2(7000, 7000);
				}
				SoG.Program.game.xSoundSystem.PlayCue("Itemdrop", v2Pos);
				Animation xAnim = new Animation(0, 1, SoG.CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Arrow"), new Vector2(7, 18), 4, 8, 15, 19, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[0]);
				SortedAnimated xArrow = SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, xAnim));
				xArrow.xRenderComponent.fVirtualHeight = 200;
				dixArrows[iFlavor] = xArrow;
				SoG.Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xArrow.xRenderComponent, 8), true);
			}
			else
			{
				// Guarded because a flavor can still be listed without an arrow after instruction
				// 1 has cleared dixArrows.
				if (dixArrows.ContainsKey(iFlavor))
				{
					// The arrow bursts into pixels, is marked for destruction and is dropped from
					// the dictionary, so a later re-pick creates a fresh one.
					SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(dixArrows[iFlavor].xRenderComponent, 0, 2.0f, 0.95f, 5, 15, false), true);
					dixArrows[iFlavor].bToBeDestroyed = true;
					dixArrows.Remove(iFlavor);
				}
				lsSelectedIceCreams.Remove(sName);
			}
			// Exactly five picks close selection. Instruction 1 disables the plates and fades the
			// arrows, and the finished-selection cutscene loads unless a cutscene is already
			// running.
			if (lsSelectedIceCreams.Count == 5)
			{
				OnInstruction(1);
				if (SoG.Program.game.xCutsceneMaster.bInCutscene == false)
				{
					SoG.Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._SideQuest_Desert_BridgeRepair_StartIceCreamBuy_Finished);
				}
			}
		}
		/// <summary>
		/// Registers the overlay, starts the harbor ambience cue and preloads the arrow texture
		/// that PickIceCream uses. It then adds ten plates, each bound to the select-flavor flag
		/// with its index 0-9. Every plate starts with collider layer 0, so none reacts until
		/// instruction 0 counts down iActivateIceCreamStuffIn.
		/// </summary>
		public override void OnAdd()
		{
			rcBlackness.xCamera = new Camera();
			rcBlackness.fAlpha = 0f;
			SoG.Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcBlackness);
			cueHarborAtmos = SoG.Program.game.xSoundSystem.PlayTrackableInterfaceCue("HarborAtmos");
			SoG.CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Arrow");
			FlagInteractionTrigger xPlate;
			// Plates 40200-40204 form the first row, with colliders 19 units apart starting at X
			// 7212.
			xPlate = (FlagInteractionTrigger)SoG.Program.game._EntityMaster_AddDynamicEnvironment(40200, DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, new Vector2(757f, 648f), 0, 1);
			xPlate.SetInfo(new BoxCollider(new Rectangle(7212, 7161, 12, 38)), 0, FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_SelectFlavor, 0);
			xPlate.bIsPlate = true;
			xPlate.bEnforceDirection = true;
			xPlate.bClientForwardOnly = true;
			xPlate.colInteractCollider.ibitLayers = 0;
			this.lxFlagInteractionTriggers.Add(xPlate);
			xPlate = (FlagInteractionTrigger)SoG.Program.game._EntityMaster_AddDynamicEnvironment(40201, DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, new Vector2(757f, 648f), 0, 1);
			xPlate.SetInfo(new BoxCollider(new Rectangle(7231, 7161, 12, 38)), 0, FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_SelectFlavor, 1);
			xPlate.bIsPlate = true;
			xPlate.bEnforceDirection = true;
			xPlate.bClientForwardOnly = true;
			xPlate.colInteractCollider.ibitLayers = 0;
			this.lxFlagInteractionTriggers.Add(xPlate);
			xPlate = (FlagInteractionTrigger)SoG.Program.game._EntityMaster_AddDynamicEnvironment(40202, DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, new Vector2(757f, 648f), 0, 1);
			xPlate.SetInfo(new BoxCollider(new Rectangle(7250, 7161, 12, 38)), 0, FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_SelectFlavor, 2);
			xPlate.bIsPlate = true;
			xPlate.bEnforceDirection = true;
			xPlate.bClientForwardOnly = true;
			xPlate.colInteractCollider.ibitLayers = 0;
			this.lxFlagInteractionTriggers.Add(xPlate);
			xPlate = (FlagInteractionTrigger)SoG.Program.game._EntityMaster_AddDynamicEnvironment(40203, DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, new Vector2(757f, 648f), 0, 1);
			xPlate.SetInfo(new BoxCollider(new Rectangle(7269, 7161, 12, 38)), 0, FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_SelectFlavor, 3);
			xPlate.bIsPlate = true;
			xPlate.bEnforceDirection = true;
			xPlate.bClientForwardOnly = true;
			xPlate.colInteractCollider.ibitLayers = 0;
			this.lxFlagInteractionTriggers.Add(xPlate);
			xPlate = (FlagInteractionTrigger)SoG.Program.game._EntityMaster_AddDynamicEnvironment(40204, DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, new Vector2(757f, 648f), 0, 1);
			xPlate.SetInfo(new BoxCollider(new Rectangle(7288, 7161, 12, 38)), 0, FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_SelectFlavor, 4);
			xPlate.bIsPlate = true;
			xPlate.bEnforceDirection = true;
			xPlate.bClientForwardOnly = true;
			xPlate.colInteractCollider.ibitLayers = 0;
			this.lxFlagInteractionTriggers.Add(xPlate);

			// Plates 40205-40209 form the second row, starting at X 7341.
			xPlate = (FlagInteractionTrigger)SoG.Program.game._EntityMaster_AddDynamicEnvironment(40205, DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, new Vector2(757f, 648f), 0, 1);
			xPlate.SetInfo(new BoxCollider(new Rectangle(7341, 7161, 12, 38)), 0, FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_SelectFlavor, 5);
			xPlate.bIsPlate = true;
			xPlate.bEnforceDirection = true;
			xPlate.bClientForwardOnly = true;
			xPlate.colInteractCollider.ibitLayers = 0;
			this.lxFlagInteractionTriggers.Add(xPlate);
			xPlate = (FlagInteractionTrigger)SoG.Program.game._EntityMaster_AddDynamicEnvironment(40206, DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, new Vector2(757f, 648f), 0, 1);
			xPlate.SetInfo(new BoxCollider(new Rectangle(7359, 7161, 12, 38)), 0, FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_SelectFlavor, 6);
			xPlate.bIsPlate = true;
			xPlate.bEnforceDirection = true;
			xPlate.bClientForwardOnly = true;
			xPlate.colInteractCollider.ibitLayers = 0;
			this.lxFlagInteractionTriggers.Add(xPlate);
			xPlate = (FlagInteractionTrigger)SoG.Program.game._EntityMaster_AddDynamicEnvironment(40207, DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, new Vector2(757f, 648f), 0, 1);
			xPlate.SetInfo(new BoxCollider(new Rectangle(7378, 7161, 12, 38)), 0, FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_SelectFlavor, 7);
			xPlate.bIsPlate = true;
			xPlate.bEnforceDirection = true;
			xPlate.bClientForwardOnly = true;
			xPlate.colInteractCollider.ibitLayers = 0;
			this.lxFlagInteractionTriggers.Add(xPlate);
			xPlate = (FlagInteractionTrigger)SoG.Program.game._EntityMaster_AddDynamicEnvironment(40208, DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, new Vector2(757f, 648f), 0, 1);
			xPlate.SetInfo(new BoxCollider(new Rectangle(7397, 7161, 12, 38)), 0, FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_SelectFlavor, 8);
			xPlate.bIsPlate = true;
			xPlate.bEnforceDirection = true;
			xPlate.bClientForwardOnly = true;
			xPlate.colInteractCollider.ibitLayers = 0;
			this.lxFlagInteractionTriggers.Add(xPlate);
			xPlate = (FlagInteractionTrigger)SoG.Program.game._EntityMaster_AddDynamicEnvironment(40209, DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, new Vector2(757f, 648f), 0, 1);
			xPlate.SetInfo(new BoxCollider(new Rectangle(7416, 7161, 12, 38)), 0, FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_SelectFlavor, 9);
			xPlate.bIsPlate = true;
			xPlate.bEnforceDirection = true;
			xPlate.bClientForwardOnly = true;
			xPlate.colInteractCollider.ibitLayers = 0;
			this.lxFlagInteractionTriggers.Add(xPlate);
		}
		/// <summary>
		/// Per-frame driver for every timer and state set by OnInstruction. Nothing here starts a
		/// sequence on its own except the dialogue-gated teleport, the chat bubble and the server
		/// money request.
		/// </summary>
		public override void Update()
		{
			if (bWaitForTeleportActivation == true && SoG.Program.game.xDialogueSystem.bInDialogue == false)
			{
				this.bWaitForTeleportActivation = false;
				OnInstruction(6);
			}
			// Started by instruction 17 when an answer was already stored. On the tenth count,
			// iPennChoice is set to -2 and the stored answer goes back through instruction 16,
			// whose -2 branch displays it. The counter keeps rising afterwards, so this fires
			// once.
			if (iCheckChoice > 0)
			{
				if (++iCheckChoice == 10)
				{
					float fChoice = iPennChoice;
					iPennChoice = -2;
					OnInstruction(16, fChoice);
				}
			}

			// State 1 spawns a crew sprite every 40 frames, cycling through Box, MushroomA and
			// MushroomB. The spawn at counter 0 computes 1/40 = 0 (Box), the one at 40 gets 41/40
			// = 1, and the one at 80 gets 2. At 300 it moves to state 2 after eight spawns (0
			// through 280).
			if (iSteveCutsceneState == 1)
			{
				int iBoatMen = 40;
				if ((iSteveCutscenCounter++) % iBoatMen == 0)
				{
					int iMode = (iSteveCutscenCounter / iBoatMen) % 3;
					string sRace = "Box";
					if (iMode == 1) { sRace = "MushroomA"; }
					else if (iMode == 2) { sRace = "MushroomB"; }

					Animation xAnim = new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Port Town/ShroomSailor/"+sRace+"/Down"), new Vector2(13, 37), 4, 8, 26, 42, 0, 0, 14, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);
					SortedAnimated xMan = SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(1148, 672), xAnim));
					lxShroomSailorCargoMen.Add(xMan);
				}
				if (iSteveCutscenCounter == 300)
				{
					iSteveCutsceneState = 2;
				}
			}
			else if (iSteveCutsceneState == 10)
			{
				// State 10 moves the captain and the mushroom NPC 0.68 units down the Y axis each
				// frame, with smoke under the mushroom NPC on every sixth iCounter value.
				float fShift = 0.68f;
				iSteveCutscenCounter++;
				NPC xCaptain = (NPC)SoG.CAS.GetNamedEntity(NPCCodex.NPCTypes.PortTown_ShroomCaptain);
				NPC xShroom = (NPC)SoG.CAS.GetNamedEntity(NPCCodex.NPCTypes.MtBloom_Miner_Mushroom);
				xCaptain.xTransform.v2Pos.Y += fShift;
				xShroom.xTransform.v2Pos.Y += fShift;

				if ((this.iCounter % 6) == 0)
				{
					_Effect_MovingAnimated xSmoke = SoG.Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xShroom.xTransform.v2Pos + new Vector2(-8 + SoG.CAS.RandomInVisual.Next(16), 4), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, new Vector2(0, 2), 100, 0, 0.995f, RenderMaster.SubRenderLayer.Unregistered));
					xSmoke.xRenderComponent.fVirtualHeight = 0;
					xSmoke.xRenderComponent.fAlpha = 0.6f;
				}
			}
			else if (iSteveCutsceneState == 20)
			{
				float fSail = 0.5f;
				iSteveCutscenCounter++;

				// Moves on counter values that are 0, 2 or 3 mod 4, so three frames in four, for
				// an average of 0.75 units left per frame.
				if ((iSteveCutscenCounter % 2) == 0 || (iSteveCutscenCounter % 4) == 3)
				{
					foreach (TransformComponent xTrans in lxTransformsAttachedToShroomBoat)
					{
						xTrans.v2Pos.X -= 1;
					}
				}
				// Water rings appear when the counter mod 60 is 0, 22 or 44, placed 200 units
				// right of the boat at a random Y offset and drifting right at 0.5 per frame.
				if ((iSteveCutscenCounter % 60) == 0 || (iSteveCutscenCounter % 60) == 44)
				{
					Animation xAnim = new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/Intro/WaterRingA"), new Vector2(20, 15), 6, 11, 39, 30, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
					_Effect_MovingAnimated xRing = SoG.Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(SoG.Program.game.xLevelMaster.dsxNamedEntities["shroomboat"].xTransform.v2Pos + new Vector2(200, -15 + SoG.CAS.RandomInVisual.Next(30)), xAnim, new Vector2(fSail, 0), 200, 0, new Vector2(1, 1), RenderMaster.SubRenderLayer.Sorted));
					xRing.xRenderComponent.fVirtualHeight = -100;
					xRing.xRenderComponent.fAlpha = 0.75f;
				}
				if ((iSteveCutscenCounter % 60) == 22)
				{
					Animation xAnim = new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/Intro/WaterRingB"), new Vector2(20, 15), 6, 13, 49, 36, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
					_Effect_MovingAnimated xRing = SoG.Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(SoG.Program.game.xLevelMaster.dsxNamedEntities["shroomboat"].xTransform.v2Pos + new Vector2(200, -15 + SoG.CAS.RandomInVisual.Next(30)), xAnim, new Vector2(fSail, 0), 200, 0, new Vector2(1, 1), RenderMaster.SubRenderLayer.Sorted));
					xRing.xRenderComponent.fVirtualHeight = -100;
					xRing.xRenderComponent.fAlpha = 0.75f;
				}
			}

			// RemoveAt(i--) keeps the index on the next sprite after a removal. A sprite spawned
			// at Y 672 lasts about 414 frames.
			for (int i = 0; i < this.lxShroomSailorCargoMen.Count; i++)
			{
				lxShroomSailorCargoMen[i].xTransform.v2Pos.Y += 1;
				if (lxShroomSailorCargoMen[i].xTransform.v2Pos.Y > 1085)
				{
					lxShroomSailorCargoMen[i].bToBeDestroyed = true;
					lxShroomSailorCargoMen.RemoveAt(i--);
				}
			}

			// On counter values 1-59 the merchant slides right 0.5 a frame on both position
			// fields, 29.5 units in all. At 40 the plate animates, the teleport unlocks and the
			// save point changes. After the step to 61 the merchant gets animation 2, becomes
			// interactable again, and the counter returns to 0.
			if (iTeleportActivateSequence > 0)
			{
				if (iTeleportActivateSequence == 40)
				{
					(SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign09] as TeleportPlate).xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
					SoG.Program.game.xLocalPlayer.xGUIStuff.SetTeleportUnlocked("Location_PortMonnaieName");
					SoG.Program.game.xGameSessionData.enSavePoint = SavePoint.SavePointID.PortTown_WithTele;
				}
				if (++iTeleportActivateSequence > 60)
				{
					this.iTeleportActivateSequence = 0;
					(SoG.CAS.GetNamedEntity(NPCCodex.NPCTypes.PortTown_TeleportMerchant) as NPC).xRenderComponent.SwitchAnimation(2);
					(SoG.CAS.GetNamedEntity(NPCCodex.NPCTypes.PortTown_TeleportMerchant) as NPC).bIsInteractable = true;
				}
				else
				{
					SoG.CAS.GetNamedEntity(NPCCodex.NPCTypes.PortTown_TeleportMerchant).xTransform.v2Pos.X += 0.5f;
					SoG.CAS.GetNamedEntity(NPCCodex.NPCTypes.PortTown_TeleportMerchant).xTransform.v2ServerPos.X += 0.5f;
				}
			}

			// The music volume falls with distance d from (663, 669): fClamp = 1 - d/180 + 0.1,
			// clamped to 0-1. So d = 90 gives 0.6 (volume 60), d of 18 or less gives full volume,
			// and d of 198 or more gives silence.
			float fRangePlayer = Vector2.Distance(new Vector2(663, 669), SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos);
			float fClamp = (float)Math.Min(1f, Math.Max(0, 1.0f - fRangePlayer / 180.0f + 0.10f));

			if (SoG.Program.game.xSoundSystem.bSystemActive == true)
			{
				if (SoG.Program.game.xSoundSystem.cueBackgroundMusic != null && SoG.Program.game.xSoundSystem.cueBackgroundMusic.IsPlaying && SoG.Program.game.xSoundSystem.xMusicVolumeMods.sCurrentSong == "PortMonnaie")
				{
					// Applied only while the PortMonnaie song is playing. Any exception from
					// SetVariable is swallowed, so the rest of the frame still runs.
					try
					{
						SoG.Program.game.xSoundSystem.cueBackgroundMusic.SetVariable("Volume", (int)(fClamp * 100));
					}
					catch { }
				}

				if (cueHarborAtmos != null)
				{
					// Harbor ambience is full anywhere inside rectAmbience and fades over 200
					// units outside it, measured to the rectangle's nearest point; 100 units past
					// the right edge gives volume 50. With the override running, volume is capped
					// at 50 after 45 frames and reaches 0 after 90.
					Rectangle rectAmbience = new Rectangle(867, 871, 650, 359);
					Vector2 v2PosToUse = new Vector2(MathHelper.Clamp(SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos.X, rectAmbience.Left, rectAmbience.Right), MathHelper.Clamp(SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y, rectAmbience.Top, rectAmbience.Bottom));
					float fRange = Vector2.Distance(v2PosToUse, SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos);
					float fFade = 1.0f - fRange / 200.0f;
					if (iHarborAmbientFadeoutOverride > 0)
					{
						fFade = (float)Math.Min(1.0f - iHarborAmbientFadeoutOverride / 90f, fFade);
						iHarborAmbientFadeoutOverride++;
					}
					cueHarborAtmos.xCue.SetVariable("Volume", MathHelper.Max(0, fFade * 100));
				}
			}
			// Any player inside rectWhine triggers one bubble at a fixed spot, followed by 420
			// frames of cooldown.
			if (this.iCammyWhineCooldown <= 0)
			{
				Rectangle rectWhine = new Rectangle(306, 695, 26, 28);
				bool bDoIt = false;
				foreach (PlayerView xPlayer in SoG.Program.game.dixPlayers.Values)
				{
					if (rectWhine.Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
					{
						bDoIt = true;
						break;
					}
				}
				if (bDoIt == true)
				{
					this.iCammyWhineCooldown = 420;
					SoG.Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(new Vector2(319, 741), "PortMonnaie_GetOutOfTheShot", false, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
				}
			}
			else
			{
				this.iCammyWhineCooldown--;
			}

			// While the finished-selection cutscene is paused on bBreak, the reply from
			// instruction 3 or 4 picks the dialogue and resumes the cutscene. A buy also applies
			// the purchase.
			if (SoG.Program.game.xCutsceneMaster.bInCutscene == true && SoG.Program.game.xCutsceneMaster.xActiveCutscene.enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_BridgeRepair_StartIceCreamBuy_Finished)
			{
				if (SoG.Program.game.xCutsceneMaster.bBreak == true)
				{
					if (this.iServerIceCreamReply == 1)
					{
						this.iServerIceCreamReply = 0;
						// The harbor milkman tutorial flag chooses between the Milk and Dairy
						// dialogue variants.
						if (SoG.CAS.Flags.Contains(FlagCodex.FlagID._08_Zone006_Tut_HarborMilkMan))
						{
							SoG.Program.game._Dialogue_EnterWorldDialogue("Cutscene_MilkConfirmIceCream02", false);
						}
						else
						{
							SoG.Program.game._Dialogue_EnterWorldDialogue("Cutscene_DairyConfirmIceCream02", false);
						}
						SoG.Program.game.xCutsceneMaster.bBreak = false;
						bool bIceCream = SoG.CAS.IsQuestActive(QuestCodex.QuestID._SideQuest_IceCreamRun);
						// Only a non-client grants the key item: the mallet variant when the ice
						// cream run quest is active, otherwise the generic one. Payment, the
						// item-get display and the quest-log check run on every instance.
						if (SoG.CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
						{
							if (bIceCream == true)
							{
								SoG.Program.game._Item_PickUp(ItemCodex.ItemTypes._KeyItem_MalletIceCream, SoG.CAS.LocalPlayer);
							}
							else
							{
								SoG.Program.game._Item_PickUp(ItemCodex.ItemTypes._KeyItem_GenericIceCream, SoG.CAS.LocalPlayer);
							}
						}
						PayForIceCream();
						SoG.Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_BoughtIceCream, 1);
						SoG.Program.game._Item_CreateItemGetWatcher(SoG.Program.game.xGameSessionData.xMainCharacter, bIceCream ? ItemCodex.ItemTypes._KeyItem_MalletIceCream : ItemCodex.ItemTypes._KeyItem_GenericIceCream, 90, 0, false);
						SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._Find_MalletIceCream);

						// With the ice cream run quest active, a selection missing any of Carrot,
						// Crab, Egg, Mushroom or Pumpkin sets alternative 01, and order is
						// ignored. Otherwise, a selection missing any of Apple, Banana, Pumpkin,
						// Egg or Carrot sets 02, having all of them in another order sets 03, and
						// that exact order sets 04.
						bool bMeetsCondition = false;
						if (bIceCream == true)
						{
							bMeetsCondition = (this.lsSelectedIceCreams.Contains("Carrot") && this.lsSelectedIceCreams.Contains("Crab") && this.lsSelectedIceCreams.Contains("Egg") && this.lsSelectedIceCreams.Contains("Mushroom") && this.lsSelectedIceCreams.Contains("Pumpkin"));
							if (bMeetsCondition == false) { CAS.Flags.Add(FlagCodex.FlagID._0117_HarborMilkmanAlternative01); }
						}
						else
						{
							bool bMeetsBasic = (this.lsSelectedIceCreams.Contains("Apple") && this.lsSelectedIceCreams.Contains("Banana") && this.lsSelectedIceCreams.Contains("Pumpkin") && this.lsSelectedIceCreams.Contains("Egg") && this.lsSelectedIceCreams.Contains("Carrot"));
							if (bMeetsBasic == false) { CAS.Flags.Add(FlagCodex.FlagID._0118_HarborMilkmanAlternative02); }
							else
							{
								// Indexes 0-4 are valid here because the list already holds those
								// five distinct names.
								bMeetsCondition = 
										(this.lsSelectedIceCreams[0] == "Apple" && this.lsSelectedIceCreams[1] == "Banana" && this.lsSelectedIceCreams[2] == "Pumpkin" && this.lsSelectedIceCreams[3] == "Egg" && this.lsSelectedIceCreams[4] == "Carrot");
								if (bMeetsCondition == false) { CAS.Flags.Add(FlagCodex.FlagID._0119_HarborMilkmanAlternative03); }
								else
								{
									CAS.Flags.Add(FlagCodex.FlagID._0120_HarborMilkmanAlternative04);
								}
							}
						}
					}
					else if (this.iServerIceCreamReply == 2)
					{
						this.iServerIceCreamReply = 0;
						if (SoG.CAS.Flags.Contains(FlagCodex.FlagID._08_Zone006_Tut_HarborMilkMan))
						{
							SoG.Program.game._Dialogue_EnterWorldDialogue("Cutscene_MilkNotBuy01", false);
						}
						else
						{
							SoG.Program.game._Dialogue_EnterWorldDialogue("Cutscene_DairyNotBuy01", false);
						}
						SoG.Program.game.xCutsceneMaster.bBreak = false;
					}
				}
			}
			// Incremented before the check below, so the money request fires on the 60th Update
			// and never again.
			this.iCounter++;
			if (this.iActivateIceCreamStuffIn > 0)
			{
				// Plate colliders switch to layer 1 eight Update calls after instruction 0.
				if (--this.iActivateIceCreamStuffIn == 0)
				{
					foreach (FlagInteractionTrigger xTrig in lxFlagInteractionTriggers)
					{
						xTrig.colInteractCollider.ibitLayers = 1;
					}
				}
			}
			// Only the server asks for player money, and only while the local quest log has the
			// ice cream run active.
			if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && iCounter == 60 && CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_IceCreamRun) != null)
			{
				SoG.Program.game._Network_RequestPlayerMoney();
			}
		}
		/// <summary>
		/// Dispatches numbered commands. On a server, branches 3, 4, 6 and 16 forward themselves to
		/// clients, and 2 is forwarded inside PickIceCream.
		/// </summary>
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			// Instruction 0 opens selection: it clears the picks and any pending reply, schedules
			// plate activation in 8 frames, and sets the milk and dairy NPC interaction colliders
			// to 30x25 with no offset.
			if (byInstructionID == 0)
			{
				this.iActivateIceCreamStuffIn = 8;
				this.iServerIceCreamReply = 0;
				lsSelectedIceCreams.Clear();
				NPC xMilk = SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.PortTown_Milk] as NPC;
				xMilk.colInteractCollider = new BoxCollider(30, 25, 0, Vector2.Zero, xMilk.xTransform, 0, xMilk);
				NPC xDairy = SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.PortTown_Dairy] as NPC;
				xDairy.colInteractCollider = new BoxCollider(30, 25, 0, Vector2.Zero, xDairy.xTransform, 0, xDairy);
				this.bInMalletIceCreamSelect = true;
			}
			else if (byInstructionID == 1)
			{
				// Instruction 1 closes selection: plates go back to layer 0, arrows are faded out
				// and forgotten, and the NPC colliders return to 30x70 with offset (0, 25).
				foreach (FlagInteractionTrigger xPlate in lxFlagInteractionTriggers)
				{
					xPlate.colInteractCollider.ibitLayers = 0;
				}
				this.bInMalletIceCreamSelect = false;
				foreach (SortedAnimated xArrow in dixArrows.Values)
				{
					SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xArrow.xRenderComponent, 30, 20, xArrow), true);
				}
				this.dixArrows.Clear();
				NPC xMilk = SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.PortTown_Milk] as NPC;
				xMilk.colInteractCollider = new BoxCollider(30, 70, 0.0f, new Vector2(0, 25), xMilk.xTransform, 0, xMilk);
				NPC xDairy = SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.PortTown_Dairy] as NPC;
				xDairy.colInteractCollider = new BoxCollider(30, 70, 0.0f, new Vector2(0, 25), xDairy.xTransform, 0, xDairy);
			}
			else if (byInstructionID == 2)
			{
				// Instruction 2 toggles the flavor index in afParams[0].
				this.PickIceCream((int)afParams[0]);
			}
			else if (byInstructionID == 3)
			{
				// Instructions 3 and 4 record buy or decline for Update to act on during the
				// cutscene break.
				this.iServerIceCreamReply = 1;
				if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
				{
					this.SendNetworkInstruction(true, 3, new float[1] { 0 });
				}
			}
			else if (byInstructionID == 4)
			{
				this.iServerIceCreamReply = 2;
				if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
				{
					this.SendNetworkInstruction(true, 4, new float[1] { 0 });
				}
			}
			else if (byInstructionID == 5)
			{
				// Instruction 5 flashes the screen white above all layers.
				SoG.Program.game._EntityMaster_AddWatcher(new Watchers.ScreenWideFlashOverlay(Color.White, 1, 1, 8, 0.8f, RenderMaster.SubRenderLayer.AboveAll), true);
			}
			else if (byInstructionID == 6)
			{
				// Instruction 6 starts the teleport sequence and makes the merchant
				// non-interactable until Update finishes it.
				this.iTeleportActivateSequence = 1;
				(SoG.CAS.GetNamedEntity(NPCCodex.NPCTypes.PortTown_TeleportMerchant) as NPC).xRenderComponent.SwitchAnimation(5);
				(SoG.CAS.GetNamedEntity(NPCCodex.NPCTypes.PortTown_TeleportMerchant) as NPC).bIsInteractable = false;
				if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
				{
					this.SendNetworkInstruction(6, new float[0]);
				}
			}
			else if (byInstructionID == 7)
			{
				// Instruction 7 starts the harbor ambience override and fades the black overlay
				// in.
				this.iHarborAmbientFadeoutOverride = 1;
				if (this.rcBlackness != null)
				{
					SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(this.rcBlackness, 96, 1, 0, 0), true);
				}
			}
			else if (byInstructionID == 8)
			{
				// Instruction 8 starts crew spawning in state 1 without resetting the counter.
				this.iSteveCutsceneState = 1;
			}
			else if (byInstructionID == 9)
			{
				// Instruction 9 enters state 10 from counter 0.
				this.iSteveCutsceneState = 10;
				this.iSteveCutscenCounter = 0;
			}
			else if (byInstructionID == 10)
			{
				// Instruction 10 ends the boat scene: it stops the marching cue, destroys all crew
				// sprites, returns to state 0, and parks every boat-attached transform at (-2000,
				// 0).
				if (this.cueMushroomMenMarching != null)
				{
					this.cueMushroomMenMarching.Stop();
					this.cueMushroomMenMarching = null;
				}
				this.iSteveCutsceneState = 0;
				foreach (SortedAnimated xMan in lxShroomSailorCargoMen)
				{
					xMan.bToBeDestroyed = true;
				}
				lxShroomSailorCargoMen.Clear();
				foreach (TransformComponent xTrans in lxTransformsAttachedToShroomBoat)
				{
					xTrans.v2Pos = new Vector2(-2000, 0);
				}
			}
			else if (byInstructionID == 11)
			{
				// Instruction 11 stages the departure. It adds a cargo piece at the boat and
				// places the three NPCs and one extra sailor sprite with virtual height 150. Their
				// transforms go into lxTransformsAttachedToShroomBoat so that state 20 moves them
				// as a group.
				NPC xShroom = (NPC)SoG.CAS.GetNamedEntity(NPCCodex.NPCTypes.MtBloom_Miner_Mushroom);
				NPC xCaptain = (NPC)SoG.CAS.GetNamedEntity(NPCCodex.NPCTypes.PortTown_ShroomCaptain);
				NPC xRecruiter = (NPC)SoG.CAS.GetNamedEntity(NPCCodex.NPCTypes.PortTown_ShroomRecruiter_Job);
				StaticEnvironment xBoat = (StaticEnvironment)SoG.Program.game.xLevelMaster.dsxNamedEntities["shroomboat"];
				StaticEnvironment xCargoBlocker = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone017_Desert/Stuff/map5_shroomboat_cargo", xBoat.xTransform.v2Pos + new Vector2(14, -71), new Vector2(0, 0), 100);
				lxTransformsAttachedToShroomBoat.Add(xCargoBlocker.xTransform);
				xShroom.xTransform.SetBoth(new Vector2(1006, 1159));
				xShroom.xRenderComponent.fVirtualHeight = 150;
				xCaptain.xTransform.SetBoth(new Vector2(979, 1153));
				xCaptain.xRenderComponent.SwitchAnimation(2);
				xCaptain.xRenderComponent.fVirtualHeight = 150;
				xRecruiter.xTransform.SetBoth(new Vector2(979, 1153) + new Vector2(-116, 1));
				xRecruiter.xRenderComponent.SwitchAnimation(120);
				xRecruiter.xRenderComponent.fVirtualHeight = 150;

				string sRace = "MushroomB";
				Animation xAnim = new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Port Town/ShroomSailor/" + sRace + "/Down"), new Vector2(13, 37), 4, 1, 26, 42, 0, 0, 14, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);
				SortedAnimated xMan = SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(979, 1153) + new Vector2(47, 12), xAnim));
				xMan.xRenderComponent.fVirtualHeight = 150;

				lxTransformsAttachedToShroomBoat.Add(xShroom.xTransform);
				lxTransformsAttachedToShroomBoat.Add(xCaptain.xTransform);
				lxTransformsAttachedToShroomBoat.Add(xRecruiter.xTransform);
				lxTransformsAttachedToShroomBoat.Add(xMan.xTransform);

				// Returns to idle; sailing starts only with instruction 12.
				this.iSteveCutscenCounter = 0;
				this.iSteveCutsceneState = 0;
			}
			else if (byInstructionID == 12)
			{
				// Instruction 12 enters state 20 from counter 0.
				this.iSteveCutsceneState = 20;
				this.iSteveCutscenCounter = 0;
			}
			else if (byInstructionID == 13)
			{
				// Instructions 13 and 15 both stop the marching cue if one is playing; instruction
				// 14 starts it.
				if (cueMushroomMenMarching != null)
				{
					cueMushroomMenMarching.Stop();
					cueMushroomMenMarching = null;
				}
			}
			else if (byInstructionID == 14)
			{
				this.cueMushroomMenMarching = SoG.CAS.SoundSystem.PlayTrackableInterfaceCue("MushroomSailor_CrewWalksPast");
			}
			else if (byInstructionID == 15)
			{
				if (cueMushroomMenMarching != null)
				{
					cueMushroomMenMarching.Stop();
					cueMushroomMenMarching = null;
				}
			}
			else if (byInstructionID == 16)
			{
				// Instruction 16 delivers an answer. With none stored (-1), it is only recorded.
				// With -2 (instruction 17 already ran), it removes the dots emote, resumes the
				// cutscene, shows the answer text over Player01, forwards it on a server and
				// stores it.
				if (this.iPennChoice == -1)
				{
					this.iPennChoice = (int)afParams[0];
				}
				else if (this.iPennChoice == -2)
				{
					if (xMainCharDots != null)
					{
						xMainCharDots.bToBeDestroyed = true;
					}
					SoG.Program.game.xCutsceneMaster.bBreak = false;
					string sText = "Query_Answer_Duty";
					if (afParams[0] == 1) { sText = "Query_Answer_Love"; }
					else if (afParams[0] == 2) { sText = "Query_Answer_Power"; }
					Watchers.ArbitraryChatBubble xChat = new Watchers.ArbitraryChatBubble(SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Player01].xTransform.v2Pos, sText, true, 120, 100, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular, "NoticesAndTips");
					SoG.Program.game._EntityMaster_AddWatcher(xChat, true);
					if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
					{
						this.SendNetworkInstruction(true, 16, new float[1] { afParams[0] });
					}
					this.iPennChoice = (int)afParams[0];
				}
			}
			else if (byInstructionID == 17)
			{
				// Instruction 17 marks when the answer is due. If no answer is stored yet, it sets
				// -2 so the next instruction 16 displays at once, and a client shows a dots emote
				// over its main character. If an answer is stored, iCheckChoice starts the delay
				// in Update that replays it through instruction 16.
				if (this.iPennChoice == -1)
				{
					this.iPennChoice = -2;
					if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
					{
						xMainCharDots = SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(SoG.Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
						xMainCharDots.xRenderComponent.v2OffsetRenderPos = new Vector2(4, -30);
						xMainCharDots.xRenderComponent.fVirtualHeight = 30;
						return;
					}
				}
				else
				{
					this.iCheckChoice = 1;
				}
			}
			else if (byInstructionID == 18)
			{
				// Instruction 18 shows an emote over the author NPC chosen by iPennChoice: 0 cute,
				// 1 heart, anything else exclamation.
				SoG.SortedAnimated.SortedAnimatedEffects enEmote;
				if (this.iPennChoice == 0)
				{
					enEmote = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Cute;
				}
				else if (this.iPennChoice == 1)
				{
					enEmote = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Heart;
				}
				else
				{
					enEmote = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation;
				}
				Vector2 v2PennWryte = SoG.CAS.GetNamedEntity(NPCCodex.NPCTypes.PortTown_Author_PennWryte).xTransform.v2Pos;
				SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(v2PennWryte + new Vector2(4, -25), enEmote, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 19)
			{
				// Instruction 19 fades the black overlay in when afParams[0] is 0 and out when it
				// is 1; other values do nothing.
				if (this.rcBlackness != null && afParams[0] == 0)
				{
					SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(this.rcBlackness, 96, 1, 0, 0), true);
				}
				else if (this.rcBlackness != null && afParams[0] == 1)
				{
					SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.rcBlackness, 96, 1, 0), true);
				}
			}
			else if(byInstructionID == 20)
			{
				// Instruction 20 grants the finale key item matching iPennChoice, with any value
				// other than 0 or 1 giving Power. Every player gets the item-get display, but only
				// the local player picks the item up here.
				ItemCodex.ItemTypes enItem;
				if (this.iPennChoice == 0)
				{
					enItem = ItemCodex.ItemTypes._KeyItem_PennWryteFinale_Duty;
				}
				else if (this.iPennChoice == 1)
				{
					enItem = ItemCodex.ItemTypes._KeyItem_PennWryteFinale_Love;
				}
				else
				{
					enItem = ItemCodex.ItemTypes._KeyItem_PennWryteFinale_Power;
				}
				foreach (PlayerView xPlayer in SoG.Program.game.dixPlayers.Values)
				{
					SoG.Program.game._Item_CreateItemGetWatcher(xPlayer, enItem, 100, 0, false);
				}
				SoG.Program.game._Item_PickUp(enItem, SoG.CAS.LocalPlayer);
			}
		}
	}
}
