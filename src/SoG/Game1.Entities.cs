/*
 * Holds the game's entity registries and the methods that create and remove items, enemies, NPCs
 * and spell instances, tying each one into rendering, collision, effects and sound. Enemies, NPCs
 * and items live in dictionaries keyed by a ushort ID. Auto-ID overloads take the next value from
 * a static pool, and explicit-ID overloads let incoming network data reuse the server's IDs. When
 * the role is Server, most create and destroy paths write a message to every player in dixPlayers
 * except the local one. Clients must read these fields in the exact order they are written.
 * Destruction always finds the entity by ID first and returns quietly when that ID is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Lidgren.Network;
using Steamworks;
using Image = Microsoft.Xna.Framework.Graphics.Texture2D;

namespace SoG
{
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
        #region Local Settings
        /// <summary>
        /// Forces debug functionality to turn on even in release mode if true. Used for debugging multiplayer on computers that don't have Visual Studio.
        /// </summary>
        public bool bUseDebugInRelease = false;
        #endregion

        #region Entity/Object Members
        /// <summary>
        /// Local player object.
        /// </summary>
        public PlayerView xLocalPlayer;

		/// <summary>
		/// Enemy creation reads bInCutscene from this to decide whether a spawn can be sent to
		/// clients during a cutscene.
		/// </summary>
		public CutsceneControl xCutsceneMaster;

        /// <summary>
        /// Plays the pickup sound cues at the item's position when loot is destroyed.
        /// </summary>
        public SoundSystem xSoundSystem;
        #endregion

        #region System Members
        /// <summary>
        /// Contains various details about the network, player connection status, and session.
        /// </summary>
		public NetworkHelperInterface xNetworkInfo;

		/// <summary>
		/// Every create path registers render components here, and every destroy path unregisters
		/// them.
		/// </summary>
		public RenderMaster xRenderMaster;

        /// <summary>
        /// List of players, stored by Connection ID.
        /// </summary>
        public Dictionary<long, PlayerView> dixPlayers;
        /// <summary>
        /// List of NPCs.
        /// </summary>
        public Dictionary<ushort, NPC> dixNPCList;
        /// <summary>
        /// List of Enemies.
        /// </summary>
        public Dictionary<ushort, Enemy> dixEnemyList;
        /// <summary>
        /// List of Item drops (Loot objects).
        /// </summary>
        public Dictionary<ushort, Item> dixItemList;
        /// <summary>
        /// List of item drops that can be shared with clients but for which each client handles separate instances (meant for things such as health drops, so that no matter who picks it up, all clients can heal).
        /// </summary>
        public Dictionary<ushort, Item> dixLocalItemList;

        /// <summary>
        /// Holds the active and disabled enemy lists and all three spell containers: the ID-keyed
        /// active dictionary, the non-referential list and the temporary list.
        /// </summary>
        public EntityMaster xEntityMaster;
		/// <summary>
		/// Movement colliders are registered here only when enemies and NPCs are created. On
		/// destruction, UnregisterAll is called on the entity's own collision component instead.
		/// </summary>
		public CollisionMaster xCollisionMaster;
		/// <summary>
		/// Gives the zoning state that blocks spawn messages and flags auto-ID spells, and the
		/// named-entity map used by _EntityMaster_DestroyNamed.
		/// </summary>
		public LevelMaster xLevelMaster;
		/// <summary>
		/// Supplies the in-game frame counter that is written into spell destruction messages.
		/// </summary>
		public StateMaster xStateMaster;

		/// <summary>
		/// In RogueLike mode, enemy HP scaling reads iPlayersInRun from here instead of counting
		/// dixPlayers.
		/// </summary>
		public GameSessionData xGameSessionData;
        #endregion

        #region Entity/Object Methods
        #region Item Methods
        /// <summary>
        /// Removes a loot item by ID, plays a pickup effect and sound chosen by its type, and tells
        /// clients when the loot is shared. The dictionary is chosen from the static UseLocalLoot
        /// flag, so the same ID can point to different items depending on that flag.
        /// </summary>
        public void _EntityMaster_DestroyLoot(ushort iItemID)
		{
            Dictionary<ushort, Item> dixItemToKill = dixItemList;
			if (EntityMaster.UseLocalLoot)
            {
                dixItemToKill = dixLocalItemList;
            }

            #region Check if Item exists
            // An ID that isn't in the chosen dictionary is ignored, so a repeated or late destroy
            // call does nothing.
            if (!dixItemToKill.ContainsKey(iItemID))
			{
				return;
			}
			#endregion

            // Collision is unregistered first so that the item can't be picked up again while the
            // rest of the teardown runs.
            dixItemToKill[iItemID].xCollisionComponent.UnregisterAll();

            #region Play pickup effects
            ItemCodex.ItemTypes enItemType = dixItemToKill[iItemID].enType;
            // Any type value below 19000 or at 20000 and above gets the generic pickup effect.
            // Only values in [19000, 20000) go on to the health-orb and coin branches. For
            // example, 18999 takes the generic branch.
            if ((int)enItemType < 19000 || (int)enItemType >= 20000)
            {
                // Effects here are created as SortedAnimated at the item position with
                // SubRenderLayer.Unregistered and WorldRegion.NotLoaded, the same pattern used for
                // every effect in this file.
                _EffectMaster_AddEffect(new SortedAnimated(dixItemToKill[iItemID].xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_ItemPickup, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xSoundSystem.PlayCue("Itempickup", dixItemToKill[iItemID].xTransform.v2Pos);
            }
            else if (enItemType == ItemCodex.ItemTypes._Orb_Health_Medium)
            {
                _EffectMaster_AddEffect(new SortedAnimated(dixItemToKill[iItemID].xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_HealthOrbPickup, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xSoundSystem.PlayCue("Spells_Heal", dixItemToKill[iItemID].xTransform.v2Pos);
            }
            else if (enItemType == ItemCodex.ItemTypes._Coin_SmallSilver || enItemType == ItemCodex.ItemTypes._Coin_SmallGold)
            {
                SortedAnimated xEffect = _EffectMaster_AddEffect(new SortedAnimated(dixItemToKill[iItemID].xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_SmallCoinPickup, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Coin effects copy the item's render offset, so the sparkle lines up with where
                // the coin was drawn rather than with its raw position.
                xEffect.xRenderComponent.v2OffsetRenderPos = dixItemToKill[iItemID].xRenderComponent.v2OffsetRenderPos;
                xSoundSystem.PlayCue("coinpickup02", dixItemToKill[iItemID].xTransform.v2Pos);
            }
            else
            {
                SortedAnimated xEffect = _EffectMaster_AddEffect(new SortedAnimated(dixItemToKill[iItemID].xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_BigCoinPickup, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xEffect.xRenderComponent.v2OffsetRenderPos = dixItemToKill[iItemID].xRenderComponent.v2OffsetRenderPos;
                xSoundSystem.PlayCue("coinpickup01", dixItemToKill[iItemID].xTransform.v2Pos);
            }
            #endregion

            #region Remove rendering
            // All three render components of the item are unregistered, not just the main sprite.
            xRenderMaster.UnregisterRenderComponenent(dixItemToKill[iItemID].xRenderComponent);
            xRenderMaster.UnregisterRenderComponenent(dixItemToKill[iItemID].xAnimatedRenderComponent);
            xRenderMaster.UnregisterRenderComponenent(dixItemToKill[iItemID].xShadowComponent);
            // The optional rare-item effects aren't removed directly. They are flagged with
            // bToBeDestroyed for later cleanup, and each one is checked for null because not every
            // item has them.
            if (dixItemToKill[iItemID].xRareEffectBack != null)
            {
                dixItemToKill[iItemID].xRareEffectBack.bToBeDestroyed = true;
            }
            if (dixItemToKill[iItemID].xRareEffectFront != null)
            {
                dixItemToKill[iItemID].xRareEffectFront.bToBeDestroyed = true;
            }
            if (dixItemToKill[iItemID].xRareEffectGround != null)
            {
                dixItemToKill[iItemID].xRareEffectGround.bToBeDestroyed = true;
            }
            #endregion

            // The item is removed only after every step above has read it through the dictionary.
            // Moving this line earlier would make those lookups throw.
            dixItemToKill.Remove(iItemID);

            #region Transmit kill/item stuff to other players
            // Only the server broadcasts, and only for shared loot. With UseLocalLoot each client
            // handles its own copy, so no message is sent.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server && !EntityMaster.UseLocalLoot)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer)
                    {
                        OutMessage xOutMessage = _Network_CreateMessage();
                        xOutMessage.Write((byte)MessageIdentifiers.ID_ITEM_DESTROY);
                        // The ushort ID is written as a short, which keeps the 16-bit pattern. For
                        // example, 40000 goes out as -25536.
                        xOutMessage.Write((short)iItemID);
                        // The sequence channel is given here as a raw number rather than a
                        // SequenceChannel name.
                        _Network_SendMessage(xOutMessage, xPlayer, 17, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
            #endregion
        }
        #endregion Item Methods

        #region TEMPORARY METHODS - Enemy Methods
        /// <summary>
        /// Auto-ID overload that drops loot. The post-increment hands out the pool's current value
        /// and then advances it. Note that this overload takes bAsElite before enSpawnEffect, while
        /// the full method takes them the other way round, so the call reorders them.
        /// </summary>
        public Enemy _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes enEnemyType, Vector2 p_v2Pos, int ibitLayer = 1, float fVirtualHeight = 0, bool bAsElite = false, Enemy.SpawnEffectType enSpawnEffect = Enemy.SpawnEffectType.Normal, params float[] afBehaviourVariables)
        {
            return _EntityMaster_AddEnemy(Enemy.iIDPool++, enEnemyType, p_v2Pos, ibitLayer, fVirtualHeight, enSpawnEffect, bAsElite, true, afBehaviourVariables);
        }

        /// <summary>
        /// Same as the overload above, but passes false for bDropsLoot.
        /// </summary>
        public Enemy _EntityMaster_AddEnemy_NoLoot(EnemyCodex.EnemyTypes enEnemyType, Vector2 p_v2Pos, int ibitLayer = 1, float fVirtualHeight = 0, bool bAsElite = false, Enemy.SpawnEffectType enSpawnEffect = Enemy.SpawnEffectType.Normal, params float[] afBehaviourVariables)
        {
            return _EntityMaster_AddEnemy(Enemy.iIDPool++, enEnemyType, p_v2Pos, ibitLayer, fVirtualHeight, enSpawnEffect, bAsElite, false, afBehaviourVariables);
        }
        /// <summary>
        /// Creates an enemy with the given ID that drops no loot. Used for network sync purposes.
        /// </summary>
        public Enemy _EntityMaster_AddEnemy_NoLoot(ushort iID, EnemyCodex.EnemyTypes enEnemyType, Vector2 p_v2Pos, int ibitLayer = 1, float fVirtualHeight = 0, bool bAsElite = false, Enemy.SpawnEffectType enSpawnEffect = Enemy.SpawnEffectType.Normal, params float[] afBehaviourVariables)
        {
            // Uses the caller's ID and leaves the pool alone, so a client can mirror an enemy the
            // server has already numbered.
            return _EntityMaster_AddEnemy(iID, enEnemyType, p_v2Pos, ibitLayer, fVirtualHeight, enSpawnEffect, bAsElite, false, afBehaviourVariables);
        }

        /// <summary>
        /// Counts only enemies in the EntityMaster active list, which can differ from the size of
        /// dixEnemyList.
        /// </summary>
        public int _EntityMaster_GetActiveEnemyCount()
        {
            return xEntityMaster.lxActiveEnemies.Count;
        }
        #endregion

        #region REAL - Enemy Methods
        /// <summary>
        /// Creates a new Enemy of the desired type at the specified position.
        /// </summary>
        public Enemy _EntityMaster_AddEnemy(
            ushort iEnemyID,
            EnemyCodex.EnemyTypes enEnemyType, 
            Vector2 p_v2Pos, 
            int ibitLayer, 
            float fVirtualHeight, 
            Enemy.SpawnEffectType enSpawnEffect, 
            bool bAsElite = false, 
            bool bDropsLoot = true, 
            params float[] afBehaviourVariables)
        {
            // The codex supplies a fresh instance. Everything after this adjusts it and registers
            // it, and the spawn hook is called last of all.
            Enemy xEnemy = EnemyCodex.GetEnemyInstance(enEnemyType, Level.WorldRegion.NotLoaded);

            // The local and server positions both start at the spawn point, so there is no
            // interpolation jump on the first update.
            xEnemy.xTransform.v2Pos = xEnemy.xTransform.v2ServerPos = p_v2Pos;
            // An enemy type with its own spawn effect overrides the caller's choice. The parameter
            // is kept only when the instance reports None. The overridden value is the one sent to
            // clients and used for the watchers below.
            if (xEnemy.enSpawnEffect != Enemy.SpawnEffectType.None)
            {
                enSpawnEffect = xEnemy.enSpawnEffect;
            }
            xEnemy.iID = iEnemyID;
            xEnemy.xAttackPhase = new AnimatedAttackPhase(xEnemy.xRenderComponent, xEnemy);
            // The caller can only turn loot off, never on. A type that drops no loot stays that
            // way even if true is passed.
            if (xEnemy.bDropsAnyLoot)
            {
                xEnemy.bDropsAnyLoot = bDropsLoot;
            }
            // An enemy without loot gets bExpAwarded set to true up front.
            if (!xEnemy.bDropsAnyLoot)
            {
                xEnemy.bExpAwarded = true; 
            }

            #region Remove Prior Enemies
            // If the ID is already in use, the earlier enemy is taken out of the active list
            // before its dictionary slot is overwritten.
            if (dixEnemyList.ContainsKey(iEnemyID))
            {
                xEntityMaster.lxActiveEnemies.Remove(dixEnemyList[iEnemyID]);
            }
            #endregion
            dixEnemyList[iEnemyID] = xEnemy;

            #region Register Enemy to Collision/Simulation/Rendering/etc.
            // EntityMaster.AddEnemy does the rest of the registration. It runs before the stat
            // scaling below, so that code works on an enemy that is already registered.
            xEntityMaster.AddEnemy(xEnemy);
            #endregion

            #region Scale enemy for multiplayer
            // The default is everyone connected. In RogueLike mode the run's own player count
            // replaces it.
            int iPlayerCount = dixPlayers.Count;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                iPlayerCount = xGameSessionData.xRogueLikeSession.iPlayersInRun;
            }
            // Scaling happens only with two or more players. HP is then refilled from iMaxHP so
            // that the enemy doesn't spawn damaged against its new maximum.
            if (iPlayerCount > 1)
            {
                xEnemy.xBehaviour.ScaleForMultiplayer(iPlayerCount);
                xEnemy.xBaseStats.iHP = xEnemy.xBaseStats.iMaxHP;
            }
            #endregion

            #region Scale enemy for game difficulty
            int iDifficulty = GameSessionData.iBaseDifficulty;
            // RogueLike adds one difficulty step, but only while the base is below 3. For example,
            // base 2 becomes 3 and base 3 stays 3.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && GameSessionData.iBaseDifficulty < 3)
            {
  	            iDifficulty++;
            }
            if (iDifficulty > 0)
            {
                // Each step adds 10%. Bosses add another 25% per step and minibosses another 20%.
                // For example, at difficulty 2 a boss gets 1 + 0.2 + 0.5 = 1.7, so a base max HP
                // of 100 becomes 170. A normal enemy at difficulty 1 goes from 100 to 110.
                float fModifier = 1f + (0.1f * iDifficulty);
                if (xEnemy.xEnemyDescription.enCategory == EnemyDescription.Category.Boss)
                {
                    fModifier += 0.25f * iDifficulty;
                }
                else if (xEnemy.xEnemyDescription.enCategory == EnemyDescription.Category.Miniboss)
                {
                    fModifier += 0.2f * iDifficulty;
                }
                // The int cast truncates, so 105 × 1.1 = 115.5 becomes 115. Current HP is then
                // refilled from iMaxHP.
                xEnemy.xBaseStats.iBaseMaxHP = (int)(xEnemy.xBaseStats.iBaseMaxHP * fModifier);
                xEnemy.xBaseStats.iHP = xEnemy.xBaseStats.iMaxHP;
            }
            #endregion

            #region Register All Movement Colliders to CollisionMaster
            // The single xMovementCollider is checked as a gate, but then every entry in
            // lxMovementColliders is registered.
            if (xEnemy.xCollisionComponent.xMovementCollider != null)
            {
                for (int iMColliderIndex = 0; iMColliderIndex < xEnemy.xCollisionComponent.lxMovementColliders.Count; iMColliderIndex++)
                {
                    xCollisionMaster.RegisterMovementCollider(xEnemy.xCollisionComponent.lxMovementColliders[iMColliderIndex]);
                }
            }
            #endregion

            #region Update Name display
            // Any category other than Normal, such as Boss or Miniboss, has its name-on-hit
            // display turned off.
            if (xEnemy.xEnemyDescription.enCategory != EnemyDescription.Category.Normal)
            {
                xEnemy.bDisplayNameOnHit = false;
            }
            #endregion

            // The collider layer and virtual height are set after EntityMaster registration,
            // overriding whatever the instance started with.
            xEnemy.xCollisionComponent.ChangeColliderLayer(ibitLayer);
            xEnemy.xRenderComponent.fVirtualHeight = fVirtualHeight;
            // A separate HP bar component is registered on the GUI layer only when the type has
            // one.
            if (xEnemy.rcRegularHPRenderComponent != null)
            {
                xRenderMaster.RegisterGUIRenderComponent(xEnemy.rcRegularHPRenderComponent);
            }

            #region Send to Clients
            // The spawn is sent only when the global flag is set and this side is the server.
            if (ServerHelper.SendEnemyInstantiation && xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // During a cutscene, the spawn is sent only if the through-cutscene flag allows
                // it. Nothing is sent while a zone change is in progress.
                if ((!xCutsceneMaster.bInCutscene || ServerHelper.SendEnemyInstantiationThroughCutscene) && !xLevelMaster.xZoningHelper.IsZoning)
                {
                    foreach (PlayerView xPlayer in dixPlayers.Values)
                    {
                        if (xPlayer != xLocalPlayer)
                        {
                            OutMessage xOutMessage = _Network_CreateMessage();
                            // When the flag is set, the cutscene marker byte comes before the
                            // message ID.
                            if (ServerHelper.SendEnemyInstantiationThroughCutscene)
                            {
                                xOutMessage.Write((byte)MessageIdentifiers.ID_DURING_CUTSCENE);
                            }
                            xOutMessage.Write((byte)MessageIdentifiers.ID_ENEMY_CREATE);
                            // Field order: short ID, X, Y, int layer, float height, int type, byte
                            // spawn effect, bool elite, bool loot, byte count, then the floats. A
                            // reader must match this order exactly.
                            xOutMessage.Write((short)iEnemyID);
                            xOutMessage.Write(xEnemy.xTransform.v2Pos.X);
                            xOutMessage.Write(xEnemy.xTransform.v2Pos.Y);
                            // The caller's layer value is sent, which is the same value applied to
                            // the collider above.
                            xOutMessage.Write(ibitLayer);
                            xOutMessage.Write(xEnemy.xRenderComponent.fVirtualHeight);
                            xOutMessage.Write((int)enEnemyType);
                            xOutMessage.Write((byte)enSpawnEffect);
                            // These are the caller's values at this point. The AllElites debug
                            // override further down is applied after the message is written.
                            xOutMessage.Write(bAsElite);
                            xOutMessage.Write(bDropsLoot);
                            // The count is cast to a byte, so a count above 255 wraps. For
                            // example, 256 would be sent as 0.
                            xOutMessage.Write((byte)afBehaviourVariables.Length);
                            for (int i = 0; i < afBehaviourVariables.Length; i++)
                            {
                                xOutMessage.Write(afBehaviourVariables[i]);
                            }
                            // Enemy spawns use the named MonsterStuff_5 channel with reliable
                            // ordered delivery.
                            _Network_SendMessage(xOutMessage, xPlayer, SequenceChannel.MonsterStuff_5, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                }
            }
            #endregion

            // The difficulty adjustment and elite conversion run after the message is built, and
            // on every side that creates the enemy.
            _Enemy_AdjustForDifficulty(xEnemy);
            if (CAS.IsDebugFlagSet("AllElites"))
            {
                bAsElite = true;
            }
            if (bAsElite)
            {
                _Enemy_MakeElite(xEnemy, true);
            }

            // HorizontalFold stacks two watchers on the render component, an appear watcher and a
            // white fade-in, with the numeric arguments passed as written.
            if (enSpawnEffect == Enemy.SpawnEffectType.HorizontalFold)
            {
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.HorizontalAppearWatcher(xEnemy.xRenderComponent, 30), true);
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xEnemy.xRenderComponent, 60), true);
            }
            else if (enSpawnEffect == Enemy.SpawnEffectType.FadeIn)
            {
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xEnemy.xRenderComponent, 40, 1f, 0f, 0), true);
            }

            // Spawn-specific parameters are handed to the behaviour only when some were given.
            // OnCreation then runs last, once stats, colliders and effects are all in place.
            if (afBehaviourVariables.Length > 0)
            {
                xEnemy.xBehaviour.SpecialConditionsOnSpawn(afBehaviourVariables);
            }
            xEnemy.xBehaviour.OnCreation();

            #region Register to Bagmen
            // On a client only, enemy types whose enum values fall between 45 and 50 inclusive are
            // added to the SeasonChangeBagman, if there is one.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && (int)enEnemyType >= 45 && (int)enEnemyType <= 50)
            {
                Bagmen.SeasonChangeBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
                if (xBagman != null)
                {
                    xBagman.AddAffectedEntity(xEnemy);
                }
            }
            #endregion

            return xEnemy;
        }
        #endregion

        #region NPC Methods
        /// <summary>
        /// Auto-ID NPC creation. It takes the current pool value and then advances the pool.
        /// </summary>
        public NPC _EntityMaster_AddNPC(NPCCodex.NPCTypes enEnemyType, Vector2 p_v2Pos)
        {
            return _EntityMaster_AddNPC(NPC.iIDPool++, enEnemyType, p_v2Pos);
        }

        /// <summary>
        /// Builds an NPC from the codex, places it at both the local and server positions, gives it
        /// the ID and registers its movement collider. OnCreation runs last.
        /// </summary>
        public NPC _EntityMaster_AddNPC(ushort iEnemyID, NPCCodex.NPCTypes enEnemyType, Vector2 p_v2Pos)
        {
            NPC xNPC = NPCCodex.GetNPCInstance(enEnemyType, Level.WorldRegion.NotLoaded);
            xNPC.xTransform.v2Pos = xNPC.xTransform.v2ServerPos = p_v2Pos;
            xNPC.iID = iEnemyID;
            xNPC.xAttackPhase = new AnimatedAttackPhase(xNPC.xRenderComponent, xNPC);

            // A duplicate ID is reported in chat only when bUseDebugInRelease is set. The
            // dictionary entry is overwritten either way.
            if (dixNPCList.ContainsKey(iEnemyID) && Program.game.bUseDebugInRelease)
            {
                CAS.AddChatMessage("NPC replaced! Type: " + dixNPCList[iEnemyID].enType.ToString() + ", replaced with: " + xNPC.enType);
            }
            dixNPCList[iEnemyID] = xNPC;
            // Only the single xMovementCollider is registered for NPCs, unlike enemies, which
            // register their whole list.
            if (xNPC.xCollisionComponent.xMovementCollider != null)
            {
                xCollisionMaster.RegisterMovementCollider(xNPC.xCollisionComponent.xMovementCollider);
            }
            xNPC.xBehaviour.OnCreation();
            return xNPC;
        }

        /// <summary>
        /// Removes the specified NPC from the game. ONLY CALL THIS FOR NPCs THAT ARE NOT ENEMIES IN DISGUISE.
        /// </summary>
        public void _EntityMaster_DestroyNPC(ushort iEnemyID, bool bWithEffect = false, bool bUseNetwork = false)
        {
            // An unknown ID returns at once, so repeated destroy calls are harmless.
            if (!dixNPCList.ContainsKey(iEnemyID))
            {
                return;
            }

            // Rendering and collision are removed and the NPC is flagged for destruction before
            // the behaviour's removal hook runs.
            xRenderMaster.UnregisterRenderComponenent(dixNPCList[iEnemyID].xRenderComponent);
            dixNPCList[iEnemyID].xCollisionComponent.UnregisterAll();
            dixNPCList[iEnemyID].bToBeDestroyed = true;
            dixNPCList[iEnemyID].xBehaviour.OnRemoval();

            // The death effect is read through the dictionary, so it has to run before the Remove
            // below.
            if (bWithEffect)
            {
                _EffectMaster_AddEffect(new SortedAnimated(dixNPCList[iEnemyID].xTransform.v2Pos, dixNPCList[iEnemyID].enDeathEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }

            dixNPCList.Remove(iEnemyID);
        }
        #endregion

        #region Enemy Methods
        /// <summary>
        /// Two-argument form. It always asks the full method to notify clients.
        /// </summary>
        public void _EntityMaster_DestroyEnemy(ushort iEnemyID, bool bWithEffect)
        {
            _EntityMaster_DestroyEnemy(iEnemyID, bWithEffect, true);
        }

        /// <summary>
        /// Tears down an enemy's rendering, collision and attack phase and queues it in
        /// lxDisabledEnemies. The enemy is not removed from dixEnemyList here.
        /// </summary>
        public void _EntityMaster_DestroyEnemy(ushort iEnemyID, bool bWithEffect, bool bUseNetwork)
        {
			#region Check if Enemy exists
			if (!dixEnemyList.ContainsKey(iEnemyID))
			{
				return;
			}
			#endregion

            #region Remove Enemy
            // The enemy's own removal hook runs first, before its components are unregistered.
            dixEnemyList[iEnemyID].OnRemoval();

            xRenderMaster.UnregisterRenderComponenent(dixEnemyList[iEnemyID].xRenderComponent);

            dixEnemyList[iEnemyID].xCollisionComponent.UnregisterAll();
            // Cancelling the attack phase stops any attack that is in progress from carrying on
            // after the enemy is gone.
            dixEnemyList[iEnemyID].xAttackPhase.CancelPhase();
            #endregion

            #region Handle death effect
            // A death effect is spawned only when the caller asks for it and the type actually has
            // one.
            if (bWithEffect && dixEnemyList[iEnemyID].enDeathEffect != SortedAnimated.SortedAnimatedEffects.None)
            {
                _EffectMaster_AddEffect(new SortedAnimated(dixEnemyList[iEnemyID].xTransform.v2Pos, dixEnemyList[iEnemyID].enDeathEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
            #endregion

            // The same enemy can be added to the disabled list more than once if this is called
            // again, because its dixEnemyList entry is kept.
            xEntityMaster.lxDisabledEnemies.Add(dixEnemyList[iEnemyID]);

            #region Transmit kill/miscellaneous stuff to other players
            // Only the server sends ID_ENEMY_KILLED, and only when bUseNetwork is true. The
            // named-entity path passes false so that it stays local.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                if (bUseNetwork)
                {
                    foreach (PlayerView xPlayer in dixPlayers.Values)
                    {
                        if (xPlayer != xLocalPlayer)
                        {
                            OutMessage xOutMessage = _Network_CreateMessage();
                            xOutMessage.Write((byte)MessageIdentifiers.ID_ENEMY_KILLED);
                            xOutMessage.Write((short)iEnemyID);
                            _Network_SendMessage(xOutMessage, xPlayer, 5, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                }
            }
            #endregion
        }
        #endregion

        #region Projectile Methods
        /// <summary>
        /// for when things need to be done quick
        /// </summary>
		public ISpellInstance _EntityMaster_AddSpellInstance(SpellCodex.SpellTypes enSpellType, IEntity xOwner, Vector2 p_v2Pos, bool bInstantiateOnClients, params float[] p_afFloatParams)
        {
            // Taking an auto ID during a zone change is reported, either in chat when DebugAssert
            // passes or otherwise in the error log. The spell is still created afterwards.
            if (xLevelMaster.xZoningHelper.IsZoning)
            {
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Tried auto-ID spell instance during loading! Zone: " + CAS.CurrentZone + ", Type: " + enSpellType + "(Säg till Bertil)");
                }
                else
                {
                    // The "silentsend" flag is toggled on around OutputError and toggled back
                    // afterwards, so its earlier state is restored.
                    CAS.ToggleDebugFlag("silentsend");
                    Program.GetTheGame().OutputError("ErrorLog.txt", new Exception("Tried auto-ID spell instance during loading! Zone: " + CAS.CurrentZone + ", Type: " + enSpellType));
                    CAS.ToggleDebugFlag("silentsend");
                }
            }


            // Pool values already used by active spells are skipped. For example, with the pool at
            // 7 and IDs 7 and 8 active, the spell gets 9 and the pool moves on to 10.
            ushort iSpellID = ISpellInstance.iIDPool++;
            while (xEntityMaster.dixActiveSpellInstances.ContainsKey(iSpellID))
            {
                iSpellID = ISpellInstance.iIDPool++;
            }
            return _EntityMaster_AddSpellInstance(iSpellID, enSpellType, xOwner, p_v2Pos, bInstantiateOnClients, p_afFloatParams);
        }

		/// <summary>
		/// Creates a spell under a given ID, which overwrites any active spell with that ID,
		/// registers it and optionally sends it to every remote player.
		/// </summary>
		public ISpellInstance _EntityMaster_AddSpellInstance(ushort iSpellID, SpellCodex.SpellTypes enSpellType, IEntity xOwner, Vector2 p_v2Pos, bool bInstantiateOnClients, params float[] p_afFloatParams)
		{
            #region *DEBUG*
            // Records the last spell type created, for debug display.
            DebugKing.dssArbitraryDebugStrings["LastSpell"] = enSpellType.ToString();
            if (CAS.DebugAssert(true) && xEntityMaster.dixActiveSpellInstances.ContainsKey(iSpellID))
            {
                CAS.AddChatMessage("Spell replaced! " + xEntityMaster.dixActiveSpellInstances[iSpellID].enType.ToString() + " with " + enSpellType.ToString() + ", ID: " + iSpellID);
            }
            #endregion
            ISpellInstance xSpell = SpellCodex.GetSpellInstance(enSpellType);
			xSpell.xTransform.v2Pos = xSpell.xTransform.v2ServerPos = p_v2Pos;
			xSpell.iID = iSpellID;
			// The float parameters are stored on the spell and are also what gets sent to clients,
			// so both sides start from the same values.
			xSpell.afInitParams = p_afFloatParams;
			xSpell.enType = enSpellType;

            #region Add
            // Spells without a render component are still tracked in the dictionary, but nothing
            // is drawn for them.
            if (xSpell.xRenderComponent != null)
			{
				xRenderMaster.RegisterSortedRenderComponent(xSpell.xRenderComponent);
            }
            xEntityMaster.dixActiveSpellInstances[iSpellID] = xSpell;
            // The owner is set after the spell goes into the dictionary but before the message
            // below reads it.
            xSpell.xSpellOwner = xOwner;
            #endregion

            #region Transmit to Clients
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
			{
				if (bInstantiateOnClients)
				{
					foreach (PlayerView xPlayer in dixPlayers.Values)
					{
						if (xPlayer != xLocalPlayer)
						{
							OutMessage xOutMessage = _Network_CreateMessage();
							// The cutscene marker depends only on the global SpellCodex flag here,
							// unlike _EntityMaster_InstantiateSpellOnClients, which can also force
							// it.
							if (SpellCodex.CreateSpellsThroughCutscenes)
							{
                                xOutMessage.Write((byte)MessageIdentifiers.ID_DURING_CUTSCENE);
                            }
                            xOutMessage.Write((byte)MessageIdentifiers.ID_SPELL_CREATION);
							xOutMessage.Write((short)iSpellID);
							xOutMessage.Write(p_v2Pos.X);
							xOutMessage.Write(p_v2Pos.Y);
							xOutMessage.Write((ushort)enSpellType);
                            // The message reads the current animation's ID, so any spell sent to
                            // clients must have a render component.
                            xOutMessage.Write(xSpell.xRenderComponent.GetCurrentAnimation().iID);
							xOutMessage.Write((byte)p_afFloatParams.Length);
							for (int i = 0; i < p_afFloatParams.Length; i++)
							{
								xOutMessage.Write(p_afFloatParams[i]);
							}
                            // The owner's connection ID is appended only for player-owned spells
                            // that are summons or have bSendOwnerID set. Clients must expect this
                            // field only in that case.
                            if (xOwner != null && xOwner.enEntityType == IEntity.EntityType.Player)
                            {
                                if (xSpell.enSubType == ISpellInstance.SubType.Summon || xSpell.bSendOwnerID)
                                {
                                    xOutMessage.Write((xOwner as PlayerEntity).Owner.iConnectionIdentifier);
                                }
                            }
                            // Any owner, not just players, can be sent after that as a world actor
                            // when the spell requests it. This field comes last.
                            if (xOwner != null && xSpell.bSendOwnerAsWorldActor)
                            {
                                _EntityMaster_WriteActor(xOutMessage, xOwner as WorldActor);
                                if (CAS.DebugAssert(true))
                                {
                                    CAS.AddChatMessage("Sent World Actor");
                                }
                            }
							_Network_SendMessage(xOutMessage, xPlayer, SequenceChannel.Spells_14, NetDeliveryMethod.ReliableOrdered);
						}
					}
				}
			}
			#endregion

			return xSpell;
		}

        /// <summary>
        /// Adds a spell instance that will not get affected by cutscenes, persistence, or omnipresence.
        /// </summary>
        public ISpellInstance _EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes enSpellType, IEntity xOwner, Vector2 p_v2Pos)
		{
			// The spell gets the maximum ushort as its ID, its network flags are turned off and it
			// is kept in a separate list, never in the ID-keyed dictionary.
			ISpellInstance xSpell = SpellCodex.GetSpellInstance(enSpellType);
			xSpell.bAutoDestructInNetwork = false;
			xSpell.bSendNetworkInstructions = false;
			xSpell.bSendNetworkUpdates = false;
			xSpell.iID = ushort.MaxValue;
			xSpell.xTransform.v2Pos = xSpell.xTransform.v2ServerPos = p_v2Pos;
			xSpell.enType = enSpellType;
			if (xSpell.xRenderComponent != null)
			{
				xRenderMaster.RegisterSortedRenderComponent(xSpell.xRenderComponent);
			}
			xSpell.xSpellOwner = xOwner;
			xEntityMaster.lxNonReferentialSpellInstances.Add(xSpell);
			return xSpell;
		}

        /// <summary>
        /// The least strict of spells, not referenced by clients nor allowed in the normal ID probabilites, but destroyed on kill, scene switch, or death instead of being persistent (yes, that means it's destroyed on persistent scene switch too!).
        /// USE FOR AREA EFFECTS AND SUCH THAT DOES NOT NEED TO BE 100% SYNCED OR REFERRED TO.
        /// </summary>
		public ISpellInstance _EntityMaster_AddTemporarySpellInstance(SpellCodex.SpellTypes enSpellType, IEntity xOwner, Vector2 p_v2Pos)
		{
			// Like the non-referential variant, this spell is kept only in a list. It has no
			// network flag changes and no float parameters.
			ISpellInstance xSpell = SpellCodex.GetSpellInstance(enSpellType);
			xSpell.xTransform.v2Pos = xSpell.xTransform.v2ServerPos = p_v2Pos;
			xSpell.iID = 0; // Technically anything can have ID 0 on the client, since it has a separate ID pool from the servers, to which it is passed later. This is until it is perhaps revised.
			xSpell.enType = enSpellType;
			if (xSpell.xRenderComponent != null)
			{
				xRenderMaster.RegisterSortedRenderComponent(xSpell.xRenderComponent);
			}
			xEntityMaster.lxTemporarySpellInstances.Add(xSpell);
			xSpell.xSpellOwner = xOwner;
			return xSpell;
		}

        /// <summary>
        /// Used to retrieve and reinitialise common temporary effect spells that can only be summoned once at a time, and avoid clutter like that.
        /// </summary>
		public ISpellInstance _EntityMaster_GetTemporarySpellInstanceOfTypeAndOwner(SpellCodex.SpellTypes enSpellType, IEntity xOwner, byte byClientID = 210)
		{
			// Linear search that returns the first temporary spell matching both type and owner,
			// or null when there is none.
			for (int i = 0; i < xEntityMaster.lxTemporarySpellInstances.Count; i++)
			{
				ISpellInstance xSpell = xEntityMaster.lxTemporarySpellInstances[i];
				if (xSpell.enType == enSpellType && xSpell.xSpellOwner == xOwner)
				{
					// The default value 210 matches any client ID. Any other value must equal the
					// spell's byTemporaryClientID.
					if (byClientID == 210 || byClientID == xSpell.byTemporaryClientID)
					{
                        return xSpell;
                    }
				}
			}
			return null;
		}

		/// <summary>
		/// Only the list entry is removed. The spell's render component isn't touched here.
		/// </summary>
		public void _EntityMaster_RemoveTemporarySpellInstance(ISpellInstance xToRemove)
		{
			xEntityMaster.lxTemporarySpellInstances.Remove(xToRemove);
		}

		/// <summary>
		/// Sends network instructions to instantiate the specified ISpellInstance object.
		/// </summary>
		/// <param name="p_afFloatParams">Make sure these are the exact same additional instructions given to the spell right after its instantiated (if you also pass them otherwise)!</param>
		public void _EntityMaster_InstantiateSpellOnClients(ISpellInstance xSpell, bool bThroughCutscene, params float[] p_afFloatParams)
		{
			// Writes the same layout as the creation path in _EntityMaster_AddSpellInstance, but
			// takes the ID, position, type and owner from the existing spell. It does nothing
			// unless this side is the server.
			if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
			{
				foreach (PlayerView xPlayer in dixPlayers.Values)
				{
					if (xPlayer != xLocalPlayer)
					{
						OutMessage xOutMessage = _Network_CreateMessage();
						// The cutscene marker is written if either the global flag or the caller
						// asks for it.
						if (SpellCodex.CreateSpellsThroughCutscenes || bThroughCutscene)
						{
                            xOutMessage.Write((byte)MessageIdentifiers.ID_DURING_CUTSCENE);
                        }
                        xOutMessage.Write((byte)MessageIdentifiers.ID_SPELL_CREATION);
						xOutMessage.Write((short)xSpell.iID);
						xOutMessage.Write(xSpell.xTransform.v2Pos.X);
						xOutMessage.Write(xSpell.xTransform.v2Pos.Y);
						xOutMessage.Write((ushort)xSpell.enType);
                        // As in the creation path, the spell needs a render component here for its
                        // current animation ID.
                        xOutMessage.Write(xSpell.xRenderComponent.GetCurrentAnimation().iID);
						xOutMessage.Write((byte)p_afFloatParams.Length);
						for (int i = 0; i < p_afFloatParams.Length; i++)
						{
							xOutMessage.Write(p_afFloatParams[i]);
						}
                        if (xSpell.xSpellOwner != null && xSpell.xSpellOwner.enEntityType == IEntity.EntityType.Player)
                        {
                            if (xSpell.enSubType == ISpellInstance.SubType.Summon || xSpell.bSendOwnerID)
                            {
                                xOutMessage.Write((xSpell.xSpellOwner as PlayerEntity).Owner.iConnectionIdentifier);
                            }
                        }
                        if (xSpell.xSpellOwner != null && xSpell.bSendOwnerAsWorldActor)
                        {
                            _EntityMaster_WriteActor(xOutMessage, xSpell.xSpellOwner as WorldActor);
                            if (CAS.DebugAssert(true))
                            {
                                CAS.AddChatMessage("Sent World Actor");
                            }
                        }
						_Network_SendMessage(xOutMessage, xPlayer, SequenceChannel.Spells_14, NetDeliveryMethod.ReliableOrdered);
					}
				}
			}
		}

		/// <summary>
		/// The ID must be present in the active dictionary. Every access here uses the indexer,
		/// which throws KeyNotFoundException when the key is missing.
		/// </summary>
		public void _EntityMaster_DestroySpellInstance(ushort iSpellID, bool bUseNetwork)
		{
			// The hit flag is captured before OnDestroy runs, and it is the captured value that
			// gets sent.
			bool bHitMonster = xEntityMaster.dixActiveSpellInstances[iSpellID].bDidHitMonster;
			xRenderMaster.UnregisterRenderComponenent(xEntityMaster.dixActiveSpellInstances[iSpellID].xRenderComponent);
			xEntityMaster.dixActiveSpellInstances[iSpellID].OnDestroy();

            #region Transmit destruction to other clients
            // A destroy message is sent only when the caller asks for it, this side is the server
            // and the spell takes part in network auto-destruction.
            if (bUseNetwork
                && xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server
                && xEntityMaster.dixActiveSpellInstances[iSpellID].bAutoDestructInNetwork)
			{
				foreach (PlayerView xPlayer in dixPlayers.Values)
				{
					if (xPlayer != xLocalPlayer)
					{
						OutMessage xOutMessage = _Network_CreateMessage();
						xOutMessage.Write((byte)MessageIdentifiers.ID_SPELL_DESTRUCTION);
						xOutMessage.Write((short)iSpellID);
						// The server's in-game frame counter travels with the destroy message.
						xOutMessage.Write(xStateMaster.iInGameFrameUpdates);
						xOutMessage.Write(bHitMonster);
						_Network_SendMessage(xOutMessage, xPlayer, SequenceChannel.Spells_14, NetDeliveryMethod.ReliableOrdered);
					}
				}
			}
			#endregion

            // The dictionary entry is removed last, after every read above has finished.
            xEntityMaster.dixActiveSpellInstances.Remove(iSpellID);
        }

		/// <summary>
		/// Removes every active spell except those marked persistent or cutscene-surviving. No
		/// message is sent to clients.
		/// </summary>
		public void _EntityMaster_DestroyAllSpellInstances(string sSource)
		{
			// The keys are copied first, because removing entries while enumerating the
			// dictionary's Keys would throw InvalidOperationException.
			List<ushort> liKeys = new List<ushort>();
			foreach (ushort iSpellID in xEntityMaster.dixActiveSpellInstances.Keys)
			{
                liKeys.Add(iSpellID);
			}
			for (int i = 0; i < liKeys.Count; i++)
			{
				// A spell is kept if either flag is set. Only spells with both flags false are
				// unregistered, destroyed and removed.
				if (!(xEntityMaster.dixActiveSpellInstances[liKeys[i]].bPersistent || xEntityMaster.dixActiveSpellInstances[liKeys[i]].bSurviveCutscenes))
				{
					xRenderMaster.UnregisterRenderComponenent(xEntityMaster.dixActiveSpellInstances[liKeys[i]].xRenderComponent);
					xEntityMaster.dixActiveSpellInstances[liKeys[i]].OnDestroy();
					xEntityMaster.dixActiveSpellInstances.Remove(liKeys[i]);
				}
			}
		}

        /// <summary>
        /// Finds an entity registered under a named NPC type and sends it to the destroy method for
        /// its kind. The name entry is removed whenever it was found, even for players, whose
        /// entities are never destroyed here.
        /// </summary>
        public void _EntityMaster_DestroyNamed(NPCCodex.NPCTypes enID)
        {
            if (!xLevelMaster.denxNamedEntities.ContainsKey(enID))
            {
                return;
            }
            IEntity xFoundEntity = xLevelMaster.denxNamedEntities[enID];
            if (xFoundEntity.enEntityType != IEntity.EntityType.Player)
            {
                // Named enemies are destroyed without a death effect or network message, then
                // flagged and given their removal hook here.
                if (xFoundEntity.enEntityType == IEntity.EntityType.Enemy)
                {
                    _EntityMaster_DestroyEnemy(((Enemy)xFoundEntity).iID, false, false);
                    xFoundEntity.bToBeDestroyed = true;
                    (xFoundEntity as Enemy).OnRemoval();
                }
                else if (xFoundEntity.enEntityType == IEntity.EntityType.NPC)
                {
                    // Named NPCs go through _EntityMaster_DestroyNPC without a death effect.
                    _EntityMaster_DestroyNPC(((NPC)xFoundEntity).iID, false, false);
                }
                else if (xFoundEntity.enEntityType == IEntity.EntityType.DynamicEnvironment)
                {
                    _EntityMaster_DestroyDynamicEnvironment(((DynamicEnvironment)xFoundEntity).iID);
                }
                else if (xFoundEntity.enEntityType == IEntity.EntityType.Item)
                {
                    // Named items go through the loot path, so they get its pickup effect, sound
                    // and, for shared loot, a server message.
                    _EntityMaster_DestroyLoot(((Item)xFoundEntity).iID);
                }
            }
            // This runs for every entity type that was found, so the name can be registered again
            // afterwards.
            xLevelMaster.denxNamedEntities.Remove(enID);

        }
        #endregion Entity Methods
        #endregion
    }
}
