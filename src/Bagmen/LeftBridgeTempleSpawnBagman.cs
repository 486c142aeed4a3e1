/*
 * Runs a three-wave enemy trap and a scripted toaster cutscene. Update drives both once per tick,
 * and numbered instructions arrive through OnInstruction. Instruction 0 sets the trap and starts
 * the spawn timer. Update then reads the spawns schedule: it shows a teleport effect at each
 * scheduled tick, creates the enemy 40 ticks later and keeps every enemy in one list. When
 * spawning has stopped and every listed enemy is marked for destruction, Update loads the next
 * wave into spawns, or after the third wave sends instruction 1 and fires the gate flag. Spawning
 * and wave checks are skipped on clients, which get spawn effects through instruction 2.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Watchers;

namespace Bagmen
{
    public class LeftBridgeTempleSpawnBagman : Bagman
    {
        /// <summary>
        /// Set by instruction 0 and cleared by instruction 1; while it is false, Update returns
        /// before checking for a cleared wave.
        /// </summary>
        private bool bInTrap = false;

        /// <summary>
        /// 1 while the spawn timer runs, 0 otherwise; instruction 0 and each new wave set it, and
        /// it drops to 0 when iSpawnCounter reaches 200.
        /// </summary>
        private int iSpawnState = 0;
        /// <summary>
        /// Ticks since the current wave started; keys in spawns are matched against this value.
        /// </summary>
        private int iSpawnCounter = 0;
        private int iBirdsSpawned = 0;
        /// <summary>
        /// Counts cleared waves: 1 and 2 load the next wave, and any higher value ends the trap.
        /// </summary>
        private int iWavesDefeated = 0;

        /// <summary>
        /// Holds the enemies of every wave and is never emptied, so the clear check also covers
        /// enemies from earlier waves.
        /// </summary>
        private List<Enemy> lxSpawnedEnemies = new List<Enemy>();

        /// <summary>
        /// xChestNote, xDeviousToaster and xFakeChest are never assigned in this class, so they
        /// must be set before instructions 9 to 15 use them.
        /// </summary>
        public StaticEnvironment xChestNote;
        public SortedAnimated xDeviousToaster;

        public SortedAnimated xFakeChest;

        /// <summary>
        /// 0 idle, 1 rising, 2 waiting for animation frames, 3 holding while the chat bubble shows;
        /// iToasterCounter counts ticks within the current state.
        /// </summary>
        private int iToasterState = 0;
        private int iToasterCounter = 0;

        /// <summary>
        /// Maps a tick offset to positions and enemy types for the current wave. The effect shows
        /// at that tick and the enemy appears 40 ticks later. Each new wave clears and refills it.
        /// </summary>
        public Dictionary<int, Dictionary<Vector2, EnemyCodex.EnemyTypes>> spawns = new Dictionary<int, Dictionary<Vector2, EnemyCodex.EnemyTypes>>();

        public LeftBridgeTempleSpawnBagman()
        {
            // First wave: one BrawlerBot, with its effect at tick 0 and the enemy at tick 40, then
            // three enemies with effects at tick 60 and bodies at tick 100.
            spawns.Add(0, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            spawns[0].Add(new Vector2(1305f, 650f), EnemyCodex.EnemyTypes.BrawlerBot);

            spawns.Add(60, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            spawns[60].Add(new Vector2(1133f, 589f), EnemyCodex.EnemyTypes.BrawlerBot);
            spawns[60].Add(new Vector2(1255f, 638f), EnemyCodex.EnemyTypes.Wisp);
            spawns[60].Add(new Vector2(1327f, 621f), EnemyCodex.EnemyTypes.Guardian);
        }


        public override void Update()
        {
            //Spawn the toaster
            if (iToasterState > 0)
            {
                // The counter rises before the state checks, so the first tick in a state already
                // sees 1.
                iToasterCounter++;

                if (iToasterState == 1)
                {
                    const int iEndTime = 20;
                    // The toaster rises 0.5 per tick for 20 ticks, so the offset of -13 set by
                    // instruction 10 ends at -23.
                    xDeviousToaster.xRenderComponent.v2OffsetRenderPos.Y -= 0.5f;

                    if (iToasterCounter == iEndTime)
                    {
                        iToasterState = 0;
                        iToasterCounter = 0;
                    }
                }
                else if (iToasterState == 2)
                {
                    // Frames are compared for equality, so this acts only on ticks where the
                    // rendered frame is exactly 18; the crouch switch is ignored if that animation
                    // is already playing.
                    if (xDeviousToaster.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame == 18)
                    {
                        //Switch to the crouch animation
                        Program.game.xGameSessionData.xMainCharacter.xEntity.xRenderComponent.SwitchAnimation(
                                96, Animation.CancelOptions.IgnoreIfPlaying);
                    }

                    if (xDeviousToaster.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame == 20)
                    {
                        iToasterState = 3;
                        iToasterCounter = 0;

                        // After the bubble is queued, state 3 waits 148 ticks before handing
                        // control back to the cutscene.
                        const int iDialogueEndTime = 130;
                        Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(xDeviousToaster.xTransform.v2Pos + new Vector2(0f, -10f),
                            "DeviousToaster_Finally", true, 120, iDialogueEndTime, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
                    }
                }
                else if (iToasterState == 3)
                {
                    const int iScopeEndTime = 148;
                    // At tick 148 the toaster moves to animation 3 and the cutscene master's
                    // bBreak is cleared.
                    if (iToasterCounter == iScopeEndTime)
                    {
                        iToasterState = 0;
                        iToasterCounter = 0;

                        xDeviousToaster.xRenderComponent.AsAnimated().SwitchAnimation(3);
                        Program.game.xCutsceneMaster.bBreak = false;
                    }
                }
            }


            //Handle spawns
            if (iSpawnState == 1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Effects show at the key's own tick. Pecko is skipped here because it spawns with
                // its own Random effect.
                if (spawns.ContainsKey(iSpawnCounter))
                {
                    //Add spawn effect
                    foreach (KeyValuePair<Vector2, EnemyCodex.EnemyTypes> pair in spawns[iSpawnCounter])
                    {
                        if (pair.Value != EnemyCodex.EnemyTypes.Pecko)
                        {
                            AddSpawnEffect(pair.Key);
                        }
                    }
                }
                // The same key is looked up again 40 ticks later, so key 60 gives effects at tick
                // 60 and enemies at tick 100.
                if (spawns.ContainsKey(iSpawnCounter - 40))
                {
                    //Actually spawn the enemy
                    foreach (KeyValuePair<Vector2, EnemyCodex.EnemyTypes> pair in spawns[iSpawnCounter - 40])
                    {
                        Enemy xEnemy;
                        if (pair.Value == EnemyCodex.EnemyTypes.Pecko)
                        {
                            // Pecko alone gets the Random spawn effect with extra float
                            // parameters, passed as given.
                            xEnemy = Program.game._EntityMaster_AddEnemy(pair.Value, pair.Key, 1, 0f, false, Enemy.SpawnEffectType.Random,
                                new float[] { 1f, 1104f, 579f });
                        }
                        else
                        {
                            xEnemy = Program.game._EntityMaster_AddEnemy(pair.Value, pair.Key, 1, 0f, false, Enemy.SpawnEffectType.Teleport);
                        }
                        
                        // Every spawned enemy is kept so that the clear check can see it.
                        lxSpawnedEnemies.Add(xEnemy);
                    }
                }

                iSpawnCounter++;

                //It's been a while - stop.
                if (iSpawnCounter >= 200)
                {
                    // The timer stops at 200, so a key only gets its enemies if key + 40 stays
                    // below 200; the largest key used is 120, whose enemies come at tick 160.
                    iSpawnState = 0;
                }
            }


            //Stop the trap when all enemies are defeated
            if (iSpawnState != 0 || !bInTrap || Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            // This loop runs only after the timer has stopped, so every scheduled enemy of the
            // wave already exists; an empty list would pass straight through.
            for (int i = 0; i < lxSpawnedEnemies.Count; i++)
            {
                if (!lxSpawnedEnemies[i].bToBeDestroyed)
                {
                    //One not quite dead enemy and we're done
                    return;
                }
            }

            //All Enemies are dead! See if we need to spawn more.
            iWavesDefeated++;
            // First clear loads wave two: effects at 40, 70 and 90, enemies at 80, 110 and 130. A
            // second Wisp needs more than two players, and two extra Guardians need more than one.
            if (iWavesDefeated == 1)
            {
                //Spawn new wave...
                iSpawnState = 1;
                iSpawnCounter = 0;
                // Clearing removes the old keys so that only this wave's schedule is read.
                spawns.Clear();

                spawns.Add(40, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
                spawns[40].Add(new Vector2(1227f, 682f), EnemyCodex.EnemyTypes.BrawlerBot);

                spawns.Add(70, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
                spawns[70].Add(new Vector2(1118f, 658f), EnemyCodex.EnemyTypes.Wisp);
                if (Program.game.dixPlayers.Count > 2)
                {
                    spawns[70].Add(new Vector2(1355f, 658f), EnemyCodex.EnemyTypes.Wisp);
                }

                spawns.Add(90, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
                spawns[90].Add(new Vector2(1108f, 564f), EnemyCodex.EnemyTypes.Guardian);
                spawns[90].Add(new Vector2(1161f, 509f), EnemyCodex.EnemyTypes.Guardian);
                if (Program.game.dixPlayers.Count > 1)
                {
                    spawns[90].Add(new Vector2(1262f, 509f), EnemyCodex.EnemyTypes.Guardian);
                    spawns[90].Add(new Vector2(1338f, 553f), EnemyCodex.EnemyTypes.Guardian);
                }

                // Returning leaves the timer running; the clear check waits until the timer stops
                // again.
                return;
            }
            else if (iWavesDefeated == 2)
            {
                //Spawn new wave pt. 2
                iSpawnState = 1;
                // Wave three: a Pecko at tick 80 with no teleport effect, Guardians at 110 and
                // 130, and Wisps by player count. A BrawlerBot comes at 160 only with more than
                // three players; otherwise key 120 is empty and that tick spawns nothing.
                iSpawnCounter = 0;
                spawns.Clear();

                spawns.Add(40, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
                spawns[40].Add(new Vector2(984f, 518f), EnemyCodex.EnemyTypes.Pecko);

                spawns.Add(70, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
                if (Program.game.dixPlayers.Count > 1)
                {
                    spawns[70].Add(new Vector2(1134f, 514f), EnemyCodex.EnemyTypes.Wisp);
                }
                spawns[70].Add(new Vector2(1338f, 514f), EnemyCodex.EnemyTypes.Guardian);

                
                spawns.Add(90, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());

                if (Program.game.dixPlayers.Count > 2)
                {
                    spawns[90].Add(new Vector2(1345f, 661f), EnemyCodex.EnemyTypes.Wisp);
                }
                spawns[90].Add(new Vector2(1122f, 667f), EnemyCodex.EnemyTypes.Guardian);

                spawns.Add(120, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
                if (Program.game.dixPlayers.Count > 3)
                {
                    spawns[120].Add(new Vector2(1364f, 576f), EnemyCodex.EnemyTypes.BrawlerBot);
                }

                return;
            }

            //Tell the server/clients that we're done here
            SendNetworkInstruction(1);

            // Reached from the third clear onward. Instruction 1 is sent, whose handler clears
            // bInTrap, and the gate flag event fires with value 1.
            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.LeftChamberIslandGateClosed, 1);
        }


        private void AddSpawnEffect(Vector2 v2EffectPos)
        {
            // Shows the teleport effect locally. The server also forwards the position as
            // instruction 2, whose handler calls this again; a peer that is not the server does
            // not forward it again.
            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos,
                    SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(2, new float[] { v2EffectPos.X, v2EffectPos.Y });
            }
        }


        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // 0 starts the trap. iSpawnCounter is left as it is, which is still 0 for the first
            // wave.
            if (byInstructionID == 0)
            {
                bInTrap = true;

                iSpawnState = 1;
            }
            else if (byInstructionID == 1)
            {
                //Wrap it up
                bInTrap = false;
            }
            else if (byInstructionID == 2)
            {
                // Expects at least two floats, x then y, as AddSpawnEffect sends them.
                Vector2 v2EffectPos = new Vector2(afParams[0], afParams[1]);

                AddSpawnEffect(v2EffectPos);
            }
            else if (byInstructionID == 9)
            {
                xFakeChest.xRenderComponent.AsAnimated().SwitchAnimation(1);

                const int iTime = 8;
                // Fades the note over 8 ticks, from alpha 1 down to 0.
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xChestNote.xRenderComponent, iTime, 1.00f, 0f), true);
            }
            else if (byInstructionID == 10)
            {
                PlayerEntity xPlayer = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Player01] as PlayerEntity);
                // Places the toaster one unit below Player01, which must be among the named
                // entities. It starts raised by a render offset of -13, fades in over 8 ticks and
                // begins the rise in state 1.
                xDeviousToaster.xTransform.v2Pos = xPlayer.xTransform.v2Pos + new Vector2(0, 1);
                xDeviousToaster.xRenderComponent.fVirtualHeight = 60;
                xDeviousToaster.xRenderComponent.v2OffsetRenderPos.Y = -13;

                iToasterState = 1;
                iToasterCounter = 0;


                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xDeviousToaster.xRenderComponent, 8, 1f, 0f, 0), true);
            }
            else if (byInstructionID == 11)
            {
                xDeviousToaster.xRenderComponent.AsAnimated().SwitchAnimation(1);

                // State 2 watches for frames 18 and 20 of the animation just switched to.
                iToasterState = 2;
                iToasterCounter = 0;
            }
            else if (byInstructionID == 12)
            {
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xDeviousToaster.xRenderComponent,
                        12, 1f, 0f), true);
            }
            else if (byInstructionID == 15)
            {
                // Final cleanup: the toaster is marked for destruction, the note is hidden at once
                // and the chest moves to animation 2.
                xDeviousToaster.bToBeDestroyed = true;
                xChestNote.xRenderComponent.fAlpha = 0f;
                xFakeChest.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
        }


        /// <summary>
        /// Nothing is needed here, because the first wave's schedule is built in the constructor.
        /// </summary>
        public override void OnAdd()
        {
            
        }

    }
}
