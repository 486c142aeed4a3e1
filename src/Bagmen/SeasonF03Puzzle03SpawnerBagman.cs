/*
 * Runs a timed, wave-based enemy trap. Instruction 0 seals the area with two static box colliders
 * and starts spawning. Update then counts frames through the `spawns` table: at each scheduled
 * frame it plays a teleport effect at every non-Pecko position, and 40 frames later it creates
 * that enemy and records it. Once every recorded enemy is marked for destruction, SetupWave builds
 * waves 2 to 4 from season-rotated enemy types. After the fourth cleared wave, instructions 1 and
 * 4 lift the trap and lower the fence. Only non-client roles spawn enemies, and the server mirrors
 * each spawn effect to clients through instruction 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
	public class SeasonF03Puzzle03SpawnerBagman : Bagman
	{
		private bool bInTrap;
		/// <summary>
		/// 1 while spawning is running, 0 once it is idle and waiting for the current wave to be
		/// cleared.
		/// </summary>
		private int iSpawnState;
		private int iSpawnCounter;
		private int iBirdsSpawned;
		private int iWavesDefeated;

		private Collider colBot;
		private Collider colTop;

		private List<Enemy> lxSpawnedEnemies = new List<Enemy>();

		public List<SortedAnimated> lxFenceParts = new List<SortedAnimated>();
		/// <summary>
		/// 1 while fence parts are being added, -1 while they are switched to animation 2, and 0
		/// otherwise.
		/// </summary>
		private int iFenceState;
		private int iFenceCounter;

		/// <summary>
		/// Maps a frame offset to the enemies due at that offset, each keyed by its spawn position.
		/// A position can appear only once per offset, because Dictionary.Add throws on a duplicate
		/// key.
		/// </summary>
		public Dictionary <int, Dictionary <Vector2, EnemyCodex.EnemyTypes>> spawns = new Dictionary <int, Dictionary <Vector2, EnemyCodex.EnemyTypes>>();
		/// <summary>
		/// Holds the first wave. The mage's effect plays at frame 0 and the mage appears at frame
		/// 40. The two knights' effects play at frame 60 and the knights appear at frame 100.
		/// </summary>
		public SeasonF03Puzzle03SpawnerBagman()
		{
			spawns.Add(0, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
			spawns[0].Add(new Vector2(319, 343), EnemyCodex.EnemyTypes.SeasonMage_Summer);

			spawns.Add(60, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
			spawns[60].Add(new Vector2(277, 302), EnemyCodex.EnemyTypes.SeasonKnight_Autumn);
			spawns[60].Add(new Vector2(364, 302), EnemyCodex.EnemyTypes.SeasonKnight_Autumn);

		}

		#region Wave Switch
		/// <summary>
		/// Replaces the whole table. Any wave number other than 2, 3 or 4 leaves it empty, so that
		/// wave ends as soon as the counter reaches 300.
		/// </summary>
		public void SetupWave(int iWave)
		{
			spawns.Clear();

			EnemyCodex.EnemyTypes enPrimaryEarly;
			EnemyCodex.EnemyTypes enPrimaryMid;
			EnemyCodex.EnemyTypes enPrimaryLate;

			EnemyCodex.EnemyTypes enSecondaryEarly;
			EnemyCodex.EnemyTypes enSecondaryMid;
			EnemyCodex.EnemyTypes enSecondaryLate;

			//Inner Season
			if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Summer)
			{
				enPrimaryEarly = EnemyCodex.EnemyTypes.SeasonKnight_Summer;
				enPrimaryMid = EnemyCodex.EnemyTypes.SeasonKnight_Autumn;
				enPrimaryLate = EnemyCodex.EnemyTypes.SeasonKnight_Winter;

				enSecondaryEarly = EnemyCodex.EnemyTypes.SeasonMage_Summer;
				enSecondaryMid = EnemyCodex.EnemyTypes.SeasonMage_Autumn;
				enSecondaryLate = EnemyCodex.EnemyTypes.SeasonMage_Winter;

			}
			else if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Fall)
			{
				enPrimaryEarly = EnemyCodex.EnemyTypes.SeasonKnight_Autumn;
				enPrimaryMid = EnemyCodex.EnemyTypes.SeasonKnight_Winter;
				enPrimaryLate = EnemyCodex.EnemyTypes.SeasonKnight_Summer;

				enSecondaryEarly = EnemyCodex.EnemyTypes.SeasonMage_Autumn;
				enSecondaryMid = EnemyCodex.EnemyTypes.SeasonMage_Winter;
				enSecondaryLate = EnemyCodex.EnemyTypes.SeasonMage_Summer;

			}
			else
			{
				enPrimaryEarly = EnemyCodex.EnemyTypes.SeasonKnight_Winter;
				enPrimaryMid = EnemyCodex.EnemyTypes.SeasonKnight_Summer;
				enPrimaryLate = EnemyCodex.EnemyTypes.SeasonKnight_Autumn;

				enSecondaryEarly = EnemyCodex.EnemyTypes.SeasonMage_Winter;
				enSecondaryMid = EnemyCodex.EnemyTypes.SeasonMage_Summer;
				enSecondaryLate = EnemyCodex.EnemyTypes.SeasonMage_Autumn;

			}

			if (iWave == 2)
			{
				spawns.Add(60, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
				spawns[60].Add(new Vector2(245, 292), enPrimaryMid);
				spawns[60].Add(new Vector2(384, 292), enSecondaryLate);

				spawns.Add(100, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
				spawns[100].Add(new Vector2(277, 400), enPrimaryEarly);

				spawns.Add(120, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
				spawns[120].Add(new Vector2(361, 400), enSecondaryEarly);
			}
			else if (iWave == 3)
			{
				spawns.Add(60, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
				spawns[60].Add(new Vector2(254, 326), enPrimaryLate);
				spawns[60].Add(new Vector2(307, 399), enSecondaryMid);

				spawns.Add(100, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
				spawns[100].Add(new Vector2(248, 376), enPrimaryEarly);

				spawns.Add(120, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
				spawns[120].Add(new Vector2(275, 398), enSecondaryEarly);
			}
			else if (iWave == 4)
			{
				// Wave 4's latest entry is at frame 180, so its enemy appears at frame 220, well
				// before the counter stops at 300.
				spawns.Add(30, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
				spawns[30].Add(new Vector2(319, 263), enPrimaryEarly);

				spawns.Add(60, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
				spawns[60].Add(new Vector2(386, 319), enSecondaryMid);

				spawns.Add(90, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
				spawns[90].Add(new Vector2(320, 403), enSecondaryEarly);

				spawns.Add(120, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
				spawns[120].Add(new Vector2(254, 331), enPrimaryEarly);

				spawns.Add(180, new System.Collections.Generic.Dictionary<Vector2,EnemyCodex.EnemyTypes> ());
				spawns[180].Add(new Vector2(322, 325), enPrimaryEarly);
			}
		}
		#endregion

		#region Update
		public override void Update()
		{
			if (iFenceState == 1)
			{
				iFenceCounter++;
				// The counter is incremented before this check, so pairs are added on frames 5, 10
				// and so on up to 30, giving six pairs and 12 parts.
				if (iFenceCounter % 5 == 0 && lxFenceParts.Count < 12)
				{
					// Count changes between the two calls, so the two parts in a pair get
					// different x values. On the first tick the top part is at 297 + 8*0/2 = 297
					// and the bottom at 297 + 8*1/2 = 301. On the next tick they are at 305 and
					// 309.
					SortedAnimated xFence = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(297 + 8 * lxFenceParts.Count / 2, 191), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered));
					lxFenceParts.Add(xFence);
					xFence = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(297 + 8 * lxFenceParts.Count / 2, 419), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered));
					lxFenceParts.Add(xFence);
					

					if (lxFenceParts.Count == 12)
					{
						iFenceState = 0;
					}
				}
			}
			else if (iFenceState == -1)
			{
				iFenceCounter++;
				// Frames 1, 6, 11 and so on give index 0, 2, 4 and so on. Each tick switches one
				// top/bottom pair. At frame 31 the index is 12, which is not below Count, so
				// lowering stops. An empty list stops on the first tick.
				if (iFenceCounter % 5 == 1)
				{
					int iIndex = iFenceCounter / 5;
					iIndex *= 2;
					if (lxFenceParts.Count <= iIndex)
					{
						iFenceState = 0;
					}
					else
					{
						lxFenceParts[iIndex].xRenderComponent.AsAnimated().SwitchAnimation(2);
						lxFenceParts[iIndex + 1].xRenderComponent.AsAnimated().SwitchAnimation(2);
					}
				}
			}

			if (iSpawnState == 1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
			{
				// The effect is played 40 frames ahead of the enemy it announces, and Pecko
				// entries get no effect.
				if (spawns.ContainsKey(iSpawnCounter))
				{
					foreach (var kvp in spawns[iSpawnCounter])
					{
						if (kvp.Value != EnemyCodex.EnemyTypes.Pecko)
						{
							AddSpawnEffect(kvp.Key);
						}
					}
				}

				Enemy xSpawnedEnemy;
				if (spawns.ContainsKey(iSpawnCounter - 40))
				{
					foreach (var kvp in spawns[iSpawnCounter - 40])
					{
						if (kvp.Value == EnemyCodex.EnemyTypes.Pecko)
						{
							// Pecko is spawned without a spawn effect and is not registered with
							// the season-change bagman.
							xSpawnedEnemy = Program.game._EntityMaster_AddEnemy(kvp.Value, kvp.Key, 1, 0, false, Enemy.SpawnEffectType.None, 1, 1104, 579);
						}
						else
						{
							// bFoundSeason is true only when the enemy's season suffix matches the
							// current playfield pass, and it is passed straight to
							// _EntityMaster_AddEnemy.
							bool bFoundSeason = false;
							if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Fall)
							{
								if (kvp.Value == EnemyCodex.EnemyTypes.SeasonMage_Autumn || kvp.Value == EnemyCodex.EnemyTypes.SeasonKnight_Autumn)
								{
									bFoundSeason = true;
								}
							}
							if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Summer)
							{
								if (kvp.Value == EnemyCodex.EnemyTypes.SeasonMage_Summer || kvp.Value == EnemyCodex.EnemyTypes.SeasonKnight_Summer)
								{
									bFoundSeason = true;
								}
							}
							if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Winter)
							{
								if (kvp.Value == EnemyCodex.EnemyTypes.SeasonMage_Winter || kvp.Value == EnemyCodex.EnemyTypes.SeasonKnight_Winter)
								{
									bFoundSeason = true;
								}
							}

							xSpawnedEnemy = Program.game._EntityMaster_AddEnemy(kvp.Value, kvp.Key, 1, 0, bFoundSeason, Enemy.SpawnEffectType.LightningBolt);

							// The spawned enemy is registered only if bagman slot 0 exists and is
							// a SeasonChangeBagman.
							if (Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0) &&
							    Program.game.xEntityMaster.dbyxBagmen[0] is SeasonChangeBagman)
								(Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman).AddAffectedEntity(xSpawnedEnemy);
						}

						// The list is never cleared between waves, so the clear check below also
						// covers enemies from earlier waves.
						lxSpawnedEnemies.Add(xSpawnedEnemy);
					}
				}

				iSpawnCounter++;


				// When the counter hits 300, spawning stops and the clear check below runs in the
				// same frame.
				if (iSpawnCounter >= 300)
				{
					iSpawnState = 0;
				}
			}

			if (iSpawnState == 0)
			{
				if (bInTrap && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
				{
					// Any recorded enemy not yet marked for destruction keeps the wave open, and
					// the method returns until a later frame.
					for (int i = 0; i < lxSpawnedEnemies.Count; i++)
					{
						if (!lxSpawnedEnemies[i].bToBeDestroyed)
						{
							return;
						}
					}

					iWavesDefeated++;
					// Each cleared wave restarts the counter at 0 and loads the next table.
					// Clearing waves 1, 2 and 3 leads to waves 2, 3 and 4.
					if (iWavesDefeated == 1)
					{
						iSpawnState = 1;
						iSpawnCounter = 0;
						SetupWave(2);
					}
					else if (iWavesDefeated == 2)
					{

						iSpawnState = 1;
						iSpawnCounter = 0;
						SetupWave(3);
					}
					else if (iWavesDefeated == 3)
					{

						iSpawnState = 1;
						iSpawnCounter = 0;
						SetupWave(4);
					}
					else
					{
						// After the fourth wave, instruction 1 clears bInTrap. That stops this
						// check from running again while the fence lowers.
						OnInstruction(1);
						OnInstruction(4);

						SendNetworkInstruction(1);
						SendNetworkInstruction(4);
					}
				}
			}
		}

		private void AddSpawnEffect(Vector2 v2EffectPos)
		{
			Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn, RenderMaster.SubRenderLayer.Unregistered));

			// A server forwards the position as instruction 2. A client that receives it calls
			// back into this method, but it does not resend, because its role is not Server.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
				SendNetworkInstruction(2, v2EffectPos.X, v2EffectPos.Y);
		}
		#endregion

		#region Instructions
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				// Two fixed rectangles are registered as static colliders. They are kept in fields
				// so that instruction 1 can unregister these same objects.
				bInTrap = true;

				colBot = new BoxCollider(new Rectangle(283, 418, 72, 28));
				Program.game.xCollisionMaster.RegisterStaticCollider(colBot);
				colTop = new BoxCollider(new Rectangle(282, 166, 72, 28));
				Program.game.xCollisionMaster.RegisterStaticCollider(colTop);

				iSpawnState = 1;
			}
			else if (byInstructionID == 1)
			{
				bInTrap = false;

				Program.game.xCollisionMaster.UnregisterStaticCollider(colBot);
				Program.game.xCollisionMaster.UnregisterStaticCollider(colTop);

				// Marks the initial trap as completed in the session flags.
				Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._162_F03SpawnerBagmanInitialTrapDone);
			}
			//sync instruction
			else if (byInstructionID == 2)
			{
				// Expects at least two parameters, the x and y of the effect position.
				AddSpawnEffect(new Vector2(afParams[0], afParams[1]));
			}
			else if (byInstructionID == 3)
			{
				// Resetting the counter makes raising start its pair timing from frame 0.
				iFenceCounter = 0;
				
				iFenceState = 1;
			}
			else if (byInstructionID == 4)
			{
				// Resetting the counter makes lowering begin with pair 0 on the next frame.
				iFenceCounter = 0;

				iFenceState = -1;
			}
		}
		#endregion

		public override void OnAdd()
		{

		}
	}
}
