/*
 * Runs a roguelike room hazard that spawns giant worm tail attacks next to players at intervals
 * until the room's gates open. The constructor creates a hidden enemy far off-screen, with its AI
 * turned off and stasis on, to own every tail spell, and it adds a decorative tail at the room
 * center. Update is called each frame and counts frames. On every 240th frame outside the client
 * role, it picks a target and a spot beside it that is clear of walls, then calls SpawnTail. On
 * the server, SpawnTail sends instruction 0 to peers, whose OnInstruction replays the same spawn
 * with the same spell ID, position and direction but no priority target.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using SoG;

namespace Bagmen
{
    public class GiantWormTailsInRoguelikeBagman : Bagman
    {
        public SoundSystem.CueWrapper cueSilentAmbientFanLoop;

        public bool bActive;
        public OpenGatesAtRoomClear xRoomBag;
        public int iCounter;
        public System.Random rand;
        /// <summary>
        /// Owner passed to each tail spell and enemy part. It never runs AI, so a tail's target
        /// comes only from the xPriorityTarget set in SpawnTail.
        /// </summary>
        public Enemy xFakeEnemy;

        public SortedAnimated xStartTail;

        public _EnemySpells_GiantWormTail xActiveTailSpell;

        public GiantWormTailsInRoguelikeBagman(OpenGatesAtRoomClear xRoomBag, int iRandSeed)
            : base()
        {
            this.xRoomBag = xRoomBag;
            this.rand = new Random(iRandSeed);
            bActive = true;
            RogueLikeMode.Room room = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

            //get the fake enemy we need to own and spawn spells
            xFakeEnemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(-100f, -100f), 1, 0, false, Enemy.SpawnEffectType.Immediate);

            //NO AI.. we manually must feed it targets
            xFakeEnemy.xBehaviour.bActive = false;

            //no getting killed!
            xFakeEnemy.bInStasis = true;
            xFakeEnemy.xBaseStats.iBaseMaxHP = xFakeEnemy.xBaseStats.iHP = 10000000;

            // A visual-only tail placed at the room center; Update switches it to animation 1 on
            // frame 40.
            xStartTail = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(Utility.PointToVector2(room.recBounds.Center), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Arcade_FakeGiantWormTail, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        }

        /// <summary>
        /// Creates one tail spell under an explicit ID so server and clients refer to the same
        /// instance; xTarget is null when the call is replayed from the network.
        /// </summary>
        public void SpawnTail(ushort iSpellID, Vector2 v2Pos, byte byDir, WorldActor xTarget)
        {
            SpellCodex.SpellTypes enSpell = SpellCodex.SpellTypes._EnemySkill_GiantWormTail;
            _EnemySpells_GiantWormTail xTail = (_EnemySpells_GiantWormTail)Program.game._EntityMaster_AddSpellInstance(iSpellID, enSpell, xFakeEnemy, v2Pos, false);
            xTail.SetInfo(xFakeEnemy, byDir);
            xTail.xPriorityTarget = xTarget;
            // The part wraps the spell's hitbox under the fake enemy and is added to the entity
            // master's list of extra enemy parts.
            xTail.xPartThatIsThis = new Enemy.EnemyPart(xFakeEnemy, v2Pos, xTail.colHitBox); ;
            Program.game.xEntityMaster.lxAdditionalEnemyParts.Add(xTail.xPartThatIsThis);
            // Assignment replaces all layer bits, leaving only the Neutrals layer.
            xTail.colHitBox.ibitLayers = 1 << (int)Collider.ColliderLayers.Neutrals;
            xTail.bArcadeModeTrapVersion = true;

            byte byStartDir = xTail.xRenderComponent.GetCurrentAnimation().byAnimationDirection;
            // Animation IDs are offset by 20 from the direction the spell starts facing, e.g.
            // direction 3 selects animation 23.
            xTail.xRenderComponent.SwitchAnimation((ushort)(20 + byStartDir));

            xActiveTailSpell = xTail;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Payload order (ID, X, Y, direction) must match the indexes OnInstruction reads;
                // every value travels as a float and is cast back there.
                float[] afParam = new float[] { iSpellID, v2Pos.X, v2Pos.Y, byDir  };
                SendNetworkInstruction(0, afParam);
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)//on spawn
            {
                SpawnTail((ushort)afParams[0], new Vector2(afParams[1], afParams[2]), (byte)afParams[3], null);
            }
        }

        public override void Update()
        {
            iCounter++;

            // The counter only grows, so this switch happens once.
            if (iCounter == 40)
            {
                xStartTail.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }

            if (bActive)
            {
                int iRate = 240;
                // Clients never choose spawns themselves and only receive them through
                // OnInstruction. With a rate of 240, spawns are tried on frames 240, 480, 720 and
                // so on.
                if (iCounter % iRate == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    List<WorldActor> lxPossibilities = Program.game._Enemy_GetTargetList(xFakeEnemy.xBehaviour, true);
                    for (int i = 0; i < lxPossibilities.Count; i++)
                    {
                        if (lxPossibilities[i] is NPC)
                        {
                            // Decrementing i after a removal makes the element that slid into this
                            // index get checked too.
                            lxPossibilities.RemoveAt(i--);
                        }
                    }

                    //find possible position - Do not do so if inside of a wall!
                    WorldActor xFoundTarget = null;
                    bool bFree = false;
                    int iChosenDir = -1;
                    Vector2 v2ChosenPos = Vector2.Zero;
                    for (int i = 0; i < lxPossibilities.Count; i++)
                    {
                        if (bFree)
                        {
                            break;
                        }

                        WorldActor xTarget = lxPossibilities[i];
                        Vector2 v2Target = xTarget.xTransform.v2Pos;

                        // The four sides are shuffled for each target so the side tried first
                        // varies; the first free side wins.
                        List<int> liOptions = new List<int>() { 0, 1, 2, 3 };
                        Utility.ShuffleList(liOptions, CAS.RandomInLogic);
                        for (int e = 0; e < 4; e++)
                        {
                            int iSubDir = liOptions[e];
                            int iWidth;
                            int iHeight;
                            Vector2 v2Offset;
                            if (iSubDir == 0)
                            {
                                iWidth = 40;
                                iHeight = 80;
                                v2Offset = Vector2.Zero;
                            }
                            else if (iSubDir == 1)
                            {
                                iWidth = 122;
                                iHeight = 80;
                                v2Offset = new Vector2(25, 0);
                            }
                            else if (iSubDir == 2)
                            {
                                iWidth = 30;
                                iHeight = 80;
                                v2Offset = new Vector2(0, 14);
                            }
                            else
                            {
                                iWidth = 122;
                                iHeight = 80;
                                v2Offset = new Vector2(-25, 0);
                            }    
                            // Subtracting the direction vector times -40 adds it times 40, so the
                            // candidate sits 40 units from the target along direction iSubDir.
                            Vector2 v2ActualPos = v2Target - (Utility.AnimationDirectionToVector2(iSubDir) * (-40));
                            BoxCollider boxCandidate = new BoxCollider(iWidth, iHeight, 0f, v2Offset, new TransformComponent(v2ActualPos), 0f);
                            // The candidate box is tested against static geometry on the Neutrals
                            // and Entrances layers, and a hit rejects that side.
                            boxCandidate.ibitLayers = Utility.AddIntFlag((int)Collider.ColliderLayers.Neutrals, (int)Collider.ColliderLayers.Entrances);
                            if (!Program.game._CollisionMaster_CheckVsStatic(boxCandidate))
                            {
                                bFree = true;
                                // The tail faces the opposite way, back toward the target: side 1
                                // gives direction 3, and side 2 gives 0.
                                iChosenDir = (iSubDir+2)%4;
                                v2ChosenPos = v2ActualPos;
                                xFoundTarget = xTarget;
                                break;
                            }
                        }
                    }

                    if (bFree)
                    {
                        // Post-increment uses the current pool value as this spell's ID and
                        // advances the shared pool. If no target had a free side, nothing spawns
                        // this cycle.
                        SpawnTail(ISpellInstance.iIDPool++, v2ChosenPos, (byte)iChosenDir, xFoundTarget);
                    }
                }

                // Once the gates open, spawning stops and nothing shown turns it back on; the
                // counter and the start tail's animation switch still run.
                if (xRoomBag.bOpened)
                {
                    bActive = false;
                }
            }
        }
    }
}
