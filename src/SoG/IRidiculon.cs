/*
 * Spawns and keeps a butterfly companion NPC that follows a player, as a persistent spell
 * instance. ChangeOrCreate either retypes or removes the owner's existing instance, or creates a
 * new one. Once the instance exists, Update counts frames and, on the server or in single play,
 * spawns the NPC when the timer reaches 60. The server re-announces the NPC every 60 frames with
 * instruction 1, sends 2 on type changes and sends 0 when the spell ends. InstructionsFromServer
 * replays these messages on clients.
 */
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG {
    public class IRidiculonInstance : ISpellInstance {
        public enum Stackable : int { No, WithOthers, WithItself };
        public Stackable enStackable = Stackable.No;

        /// <summary>
        /// Tags every derived instance with the Ridiculon subtype, which ChangeOrCreate uses to
        /// filter the active spell list before it checks the concrete type.
        /// </summary>
        public IRidiculonInstance() {
            enSubType = SubType.Ridiculon;
        }
    }

    public class _Ridiculon_ButterflyPheromones : IRidiculonInstance {
        public int iPlayersLastFrame = 1;
        public int iExistTimer;

        public byte byButterflyType;
        public bool bDying;

        public PlayerEntity xPlayer;
        public NPC xNPC;
        public bool bNPCSpawned;

        public _Ridiculon_ButterflyPheromones()
            : base() {
            bSendOwnerID = true;
            bSendNetworkUpdates = false;
            bPersistent = true;
        }

        /// <summary>
        /// When the owner id is not a known player, the owner, xPlayer and the timer reset are all
        /// skipped, but the butterfly type is still read from the first init float.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats) {
            long iOwnerID = msg.ReadInt64();
            if (Program.GetTheGame().dixPlayers.ContainsKey(iOwnerID)) {
                xSpellOwner = Program.GetTheGame().dixPlayers[iOwnerID].xEntity;
                xPlayer = xSpellOwner as PlayerEntity;

                StartupAndRefresh();
            }

            byButterflyType = (byte)p_afInitFloats[0];
        }
        public override void RefreshPersistent() {
            StartupAndRefresh();
        }

        /// <summary>
        /// Resets the countdown to the NPC spawn, which Update triggers at 60. With one player the
        /// timer starts at 55, so the NPC appears after 5 updates instead of 60.
        /// </summary>
        public void StartupAndRefresh() {
            iExistTimer = 0;

            
            if (CAS.NumberOfPlayers == 1) {
                iExistTimer = 55;
            }
        }
        
        public void SpawnNPC(ushort iID, Vector2 v2Pos) {
            // Keeps a late instruction 1 from creating an NPC for a spell that is already ending.
            if (bToBeDestroyed) { return; } //doubleproof.

            bNPCSpawned = true;
            NPC xNPC = Program.game._EntityMaster_AddNPC(iID, NPCCodex.NPCTypes.Misc_ButterflyMatriarch, v2Pos);

            // The NPC follows the owning player's view and keeps the animation chosen here. It has
            // every collider group switched off and cannot be interacted with.
            Behaviours.NPC_FollowFae xBehaviour = new Behaviours.NPC_FollowFae(xNPC);
            xNPC.xBehaviour = xBehaviour;
            xNPC.bInstantiateInNetwork = false;

            xBehaviour.bDontChangeAnimation = true;
            xBehaviour.xFollowView = xPlayer.Owner;
            xNPC.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            xNPC.bIsInteractable = false;

            // The first NPC of this spell fades in from white. A respawn while an NPC is already
            // held uses a plain alpha fade over the same 15 frames.
            if (this.xNPC == null) {
                Watchers.WhiteFadeInWatcher watcher;
                watcher = new Watchers.WhiteFadeInWatcher(xNPC.xRenderComponent, 15);
                Program.game._EntityMaster_AddWatcher(watcher);
            }
            else {
                Watchers.FadeInRenderComponent watcher;
                watcher = new Watchers.FadeInRenderComponent(xNPC.xRenderComponent, 15, 1f, 0f, 0);
                Program.game._EntityMaster_AddWatcher(watcher);
            }

            this.xNPC = xNPC;
            this.xNPC.xRenderComponent.SwitchAnimation(byButterflyType);

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) {
                SendClientInstruction(1, xNPC.iID, v2Pos.X, v2Pos.Y);
            }
        }

        /// <summary>
        /// Leaves a ghost image and flags the NPC for removal. On clients the NPC is also removed
        /// at once, but only if the NPC list still maps its id to this same object, so an id reused
        /// by another NPC is left alone.
        /// </summary>
        public void DestroyNPC() {
            if (xNPC != null) {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xNPC.xTransform.v2Pos, xNPC.xRenderComponent));

                xNPC.bToBeDestroyed = true;

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) {
                    if (Program.game.dixNPCList.ContainsKey(xNPC.iID) && Program.game.dixNPCList[xNPC.iID] == xNPC) {
                        Program.game._EntityMaster_DestroyNPC(xNPC.iID, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Looks for the owner's existing butterfly spell. If one exists and holds an NPC, type 8
        /// marks it for destruction and any other type retypes it. A new instance is made only when
        /// none exists and the type is not 8.
        /// </summary>
        public static void ChangeOrCreate(PlayerView xView, byte byType) {
            bool bCreate = true;

            foreach (ISpellInstance item in Program.game.xEntityMaster.dixActiveSpellInstances.Values) {
                if (item.enSubType == SubType.Ridiculon) {
                    if (item.xSpellOwner == xView.xEntity) {
                        if (item.enType == SpellCodex.SpellTypes._Ridiculon_ButterflyPheromones) {
                            bCreate = false;
                            _Ridiculon_ButterflyPheromones ridic = item as _Ridiculon_ButterflyPheromones;
                            if (ridic.xNPC != null) {
                                if (byType == 8) {
                                    ridic.bToBeDestroyed = true;
                                }
                                else {
                                    ridic.ChangeType(byType);
                                }
                            }
                        }
                    }
                }
            }

            if (byType != 8 && bCreate) {
                _Ridiculon_ButterflyPheromones ridiculon = (_Ridiculon_ButterflyPheromones)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Ridiculon_ButterflyPheromones, xView.xEntity, xView.xEntity.xTransform.v2Pos, true, byType);
                ridiculon.xSpellOwner = xView.xEntity;
                ridiculon.xPlayer = xView.xEntity;
                ridiculon.iPlayersLastFrame = Program.game.dixPlayers.Count;
                ridiculon.StartupAndRefresh();

                // Set after StartupAndRefresh, so the NPC arrives after 10 updates (50 to 60)
                // whatever the player count.
                ridiculon.iExistTimer = 50;
                ridiculon.byButterflyType = byType;
            }
        }

        public void ChangeType(byte byType) {
            if (xNPC != null) {
                xNPC.xRenderComponent.SwitchAnimation(byType);
            }

            SendClientInstruction(2, byType);
            this.byButterflyType = byType;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns) {
            //self is 0
            if (xIns.xEvent.afAlterableValues[0] == 0) {
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Instruction 0 ends the spell and its NPC, and 2 changes the type. Instruction 1 needs
        /// exactly three values: id, x and y. It spawns the NPC unless one is already held and the
        /// id is already in the NPC list.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {
            if (byInstructionID == 0) {
                bToBeDestroyed = true;
                DestroyNPC();

            }
            else if (byInstructionID == 1) {
                if (afParams.Length == 3) {
                    ushort iID = (ushort)afParams[0];
                    if (xNPC == null || !Program.game.dixNPCList.ContainsKey(iID)) {
                        SpawnNPC(iID, new Vector2(afParams[1], afParams[2]));
                    }
                }
            }
            else if (byInstructionID == 2) {
                ChangeType((byte)afParams[0]);
            }
        }
        
        /// <summary>
        /// The spell's render alpha copies the owner's, so it fades along with the player.
        /// </summary>
        public override void ClientUpdate() {
            if (xSpellOwner != null) {
                xRenderComponent.fAlpha = (xSpellOwner as PlayerEntity).xRenderComponent.fAlpha;
            }
        }

        public void Kill() {
            bToBeDestroyed = true;
        }

        public override void Update() {
            if (bToBeDestroyed) { return; }

            iExistTimer++;
            if (xSpellOwner != null) {
                // At exactly 60, the server or a single-player game draws a fresh id from
                // NPC.iIDPool and spawns the NPC 20 units from the player in a random direction.
                if (iExistTimer == 60) {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
                        ushort iID = NPC.iIDPool++;
                        SpawnNPC(iID, xPlayer.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 20f);
                    }
                }
                else if (iExistTimer > 60 && xNPC != null) {
                    // At 120, 180 and so on, the id and position are re-sent so clients lacking
                    // the NPC can create it. The id pool is also moved past this NPC's id so later
                    // ids do not repeat it.
                    if (iExistTimer % 60 == 0) {
                        SendClientInstruction(1, xNPC.iID, xNPC.xTransform.v2Pos.X, xNPC.xTransform.v2Pos.Y);

                        if (NPC.iIDPool < xNPC.iID + 1) {
                            NPC.iIDPool = (ushort)(xNPC.iID + 1);
                        }
                    }
                }

                // If the owner's connection leaves the player list, the spell ends and clients get
                // instruction 0.
                if (!Program.game.dixPlayers.ContainsKey((xSpellOwner as PlayerEntity).Owner.iConnectionIdentifier)) {
                    bToBeDestroyed = true;
                    SendClientInstruction(0);
                }
            }
        }

        public override void UpdatePosition() {
            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {

        }

        public override void OnDestroy() {
            DestroyNPC();

            SendClientInstruction(0);

            base.OnDestroy();
        }

    }
}
