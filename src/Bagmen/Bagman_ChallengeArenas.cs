/*
 * Defines two arena challenges built on ArenaChallengeBagman. RedSlimeBattleBagman creates its own
 * door sprites and colliders when added and registers the colliders with the collision master.
 * After that it changes them only through numbered instructions, and its Update adds challenge
 * time each frame outside cutscenes. ChickenChallengeBagman keeps a list of chickens per player
 * and recounts how many sit inside each player's circle every ten frames. At frame 2400 the server
 * picks a winner, shows that player's dialogue and tells clients who won, then reloads the chicken
 * arena at frame 3000.
 */
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    /// <summary>
    /// Redeclares the door sprite and collider fields, which hides the base-class fields of the
    /// same names. Code in this class, OnAdd and OnInstruction included, uses these instances,
    /// while the inherited public door methods act on the base fields.
    /// </summary>
    public class RedSlimeBattleBagman : ArenaChallengeBagman
    {
        public SoG.Boss xGigaSlime;
        /// <summary>
        /// Game instance captured at construction and read by Update every frame.
        /// </summary>
        private Game1 master;

        public SoG.SortedAnimated rcLeftDoor1;
        public SoG.SortedAnimated rcLeftDoor2;
        public SoG.SortedAnimated rcTopDoor;
        public SoG.SortedAnimated rcRightDoor1;
        public SoG.SortedAnimated rcRightDoor2;

        public bool bRageMode;
        private int iCounter;

        /// <summary>
        /// Same rectangles and angles as the base class but separate objects; these are the ones
        /// OnAdd registers and the private door methods toggle.
        /// </summary>
        public SoG.BoxCollider colLeft1 = new SoG.BoxCollider(new Rectangle(256, 331, 41, 13), MathHelper.ToRadians(24f));
        public SoG.BoxCollider colLeft2 = new SoG.BoxCollider(new Rectangle(282, 307, 40, 13), MathHelper.ToRadians(26f));
        public SoG.BoxCollider colMid1 = new SoG.BoxCollider(new Rectangle(488, 207, 14, 55), MathHelper.ToRadians(0f));
        public SoG.BoxCollider colMid2 = new SoG.BoxCollider(new Rectangle(531, 207, 14, 55), MathHelper.ToRadians(0f));
        public SoG.BoxCollider colMidClosed = new SoG.BoxCollider(new Rectangle(477, 218, 79, 26), MathHelper.ToRadians(0f));
        public SoG.BoxCollider colRight1 = new SoG.BoxCollider(new Rectangle(709, 307, 43, 11), MathHelper.ToRadians(-27f));
        public SoG.BoxCollider colRight2 = new SoG.BoxCollider(new Rectangle(737, 330, 43, 11), MathHelper.ToRadians(-28f));

        public List<SoG.Enemy> lxHalloweeds = new List<SoG.Enemy>();
        public List<SoG.Enemy> lxGhosts = new List<SoG.Enemy>();

        /// <summary>
        /// Stores the boss and the game only. No sprites or colliders exist until OnAdd runs, so a
        /// door instruction handled before then would dereference null door fields.
        /// </summary>
        public RedSlimeBattleBagman(SoG.Boss xGigaSlime)
        {
            this.xGigaSlime = xGigaSlime;
            master = SoG.Program.game;
        }

        public override void OnAdd()
        {
            SoG.Game1 game;
            game = SoG.Program.game;

            // All five effects use SubRenderLayer.Unregistered and WorldRegion.NotLoaded. The two
            // left halves share one position, and the two right halves share another.
            this.rcLeftDoor1 = game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(283f, 322f), SoG.SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            this.rcLeftDoor2 = game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(283f, 322f), SoG.SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor2, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            this.rcRightDoor1 = game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(750f, 322f), SoG.SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            this.rcRightDoor2 = game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(750f, 322f), SoG.SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor2, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            this.rcTopDoor = game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(516f, 243f), SoG.SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_TopDoor, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            
            // The starting layout matches the closed state: only colMidClosed is active. All seven
            // colliders are registered whether active or not, and afterwards the door methods only
            // flip bIsActive.
            colLeft1.bIsActive = false;
            colLeft2.bIsActive = false;
            colMid1.bIsActive = false;
            colMid2.bIsActive = false;
            colMidClosed.bIsActive = true;
            colRight1.bIsActive = false;
            colRight2.bIsActive = false;
            game.xCollisionMaster.RegisterStaticCollider(colLeft1);
            game.xCollisionMaster.RegisterStaticCollider(colLeft2);
            game.xCollisionMaster.RegisterStaticCollider(colMid1);
            game.xCollisionMaster.RegisterStaticCollider(colMid2);
            game.xCollisionMaster.RegisterStaticCollider(colMidClosed);
            game.xCollisionMaster.RegisterStaticCollider(colRight1);
            game.xCollisionMaster.RegisterStaticCollider(colRight2);
        }


        public override void Update()
        {
            base.Update();

            // Adds one unit of challenge time per Update call on every network role, skipping
            // frames spent in a cutscene.
            if (!master.xCutsceneMaster.bInCutscene)
            {
                master.xChallengeData.AddTime(1);
            }
        }

        /// <summary>
        /// Unlike the base methods, these private versions send no network instruction. Here the
        /// doors change only inside OnInstruction, so each machine applies the change when the
        /// instruction reaches it.
        /// </summary>
        private void OpenLeftDoor()
        {
            (this.rcLeftDoor1.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            this.rcLeftDoor1.xRenderComponent.fVirtualHeight = 21f;

            this.rcLeftDoor2.xRenderComponent.fVirtualHeight = -2f;
            (this.rcLeftDoor2.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            this.colLeft1.bIsActive = true;
            this.colLeft2.bIsActive = true;
        }
        private void CloseLeftDoor()
        {
            (this.rcLeftDoor1.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            this.rcLeftDoor1.xRenderComponent.fVirtualHeight = -50f;

            this.rcLeftDoor2.xRenderComponent.fVirtualHeight = -50f;
            (this.rcLeftDoor2.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            this.colLeft1.bIsActive = false;
            this.colLeft2.bIsActive = false;
        }
        private void OpenTopDoor()
        {
            (this.rcTopDoor.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            this.colMid1.bIsActive = true;
            this.colMid2.bIsActive = true;
            this.colMidClosed.bIsActive = false;

            SoG.Program.game.xSoundSystem.PlayInterfaceCue("Gates_open");
        }
        private void CloseTopDoor()
        {
            (this.rcTopDoor.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            this.colMid1.bIsActive = false;
            this.colMid2.bIsActive = false;
            this.colMidClosed.bIsActive = true;

            SoG.Program.game.xSoundSystem.PlayInterfaceCue("Gates_close");
        }
        private void OpenRightDoor()
        {
            (this.rcRightDoor1.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            this.rcRightDoor1.xRenderComponent.fVirtualHeight = 16f;

            this.rcRightDoor2.xRenderComponent.fVirtualHeight = -8f;
            (this.rcRightDoor2.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            this.colRight1.bIsActive = true;
            this.colRight2.bIsActive = true;
        }
        private void CloseRightDoor()
        {
            (this.rcRightDoor1.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            this.rcRightDoor1.xRenderComponent.fVirtualHeight = -50f;

            this.rcRightDoor2.xRenderComponent.fVirtualHeight = -50f;
            (this.rcRightDoor2.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            this.colRight1.bIsActive = false;
            this.colRight2.bIsActive = false;
        }

        /// <summary>
        /// Called when any client receives this Bagman instruction.
        /// If you're the server, you should send a corresponding instruction to each other client.
        /// </summary>
        /// <param name="byInstructionID">Identifies the instruction and helps decode params.</param>
        /// <param name="afParams">Any parameters that go along with the instruction.</param>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // 0 opens all three doors, 1 closes all three in a different order, and 2 and 3 act on
            // the top door alone. Because base.OnInstruction is not called, the base numbers 20 to
            // 25 do nothing here, and 5, 7 and 8 are ignored.
            if (byInstructionID == 0)
            {
                this.OpenLeftDoor();
                this.OpenRightDoor();
                this.OpenTopDoor();
            }

            if (byInstructionID == 1)
            {
                this.CloseRightDoor();
                this.CloseTopDoor();
                this.CloseLeftDoor();
            }

            if (byInstructionID == 2)
            {
                this.OpenTopDoor();
            }

            if (byInstructionID == 3)
            {
                this.CloseTopDoor();
            }

            if (byInstructionID == 4)
            {
                // Runs the full top close first (colliders, sound, animation 3), then replaces the
                // animation with index 0. The collider state stays closed.
                this.CloseTopDoor();
                (this.rcTopDoor.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            }

            if (byInstructionID == 6)
            {
                // Any player whose virtual height is 500 or more is lowered by 1000, so 520
                // becomes -480. Players below 500 are left unchanged.
                foreach (SoG.PlayerView xView in SoG.Program.game.dixPlayers.Values)
                {
                    if (xView.xEntity.xRenderComponent.fVirtualHeight >= 500f)
                    {
                        xView.xEntity.xRenderComponent.fVirtualHeight -= 1000f;
                    }
                }

                foreach (SoG.ISpellInstance xInstance in SoG.Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    // Same shift, but applied only to summoned wind cloud spells; every other
                    // spell type keeps its height.
                    if (xInstance.enType == SoG.SpellCodex.SpellTypes._Magic_Wind_SummonCloud &&
                        xInstance.xRenderComponent.fVirtualHeight >= 500f)
                    {
                        xInstance.xRenderComponent.fVirtualHeight -= 1000f;
                    }
                }
            }

            else if (byInstructionID == 9)
            {
                // The else pairs this branch with instruction 6. Since the IDs differ, it behaves
                // like a separate if and adds a TotalBlackFade effect at the origin.
                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(Vector2.Zero,
                    SoG.SortedAnimated.SortedAnimatedEffects.TotalBlackFade,
                    RenderMaster.SubRenderLayer.Unregistered,
                    SoG.Level.WorldRegion.NotLoaded));
            }
        }
    }


    /// <summary>
    /// Players are numbered 1 to 4 throughout. The winner is whoever has the most of their own
    /// chickens inside their circle when Finish runs.
    /// </summary>
    public class ChickenChallengeBagman : ArenaChallengeBagman
    {
        public int iCounter;

        public List<SoG.Enemy> lxPlayer1Chickens = new List<SoG.Enemy>();
        public List<SoG.Enemy> lxPlayer2Chickens = new List<SoG.Enemy>();
        public List<SoG.Enemy> lxPlayer3Chickens = new List<SoG.Enemy>();
        public List<SoG.Enemy> lxPlayer4Chickens = new List<SoG.Enemy>();

        /// <summary>
        /// Live counts from the latest CountChickens pass. Each pass resets them to zero and
        /// rebuilds them, so they never accumulate across passes.
        /// </summary>
        public int iCurrentChickenCount1 = 0;
        public int iCurrentChickenCount2 = 0;
        public int iCurrentChickenCount3 = 0;
        public int iCurrentChickenCount4 = 0;

        private Game1 master;

        public ChickenChallengeBagman()
        {
            this.master = SoG.Program.game;
        }

        /// <summary>
        /// A number outside 1 to 4 adds to no list but still returns the enemy, so the call can
        /// wrap a spawn expression either way.
        /// </summary>
        public SoG.Enemy AddEnemyToPlayerList(int iList, SoG.Enemy xEnemy)
        {
            if (iList == 1)
            {
                this.lxPlayer1Chickens.Add(xEnemy);
            }
            if (iList == 2)
            {
                this.lxPlayer2Chickens.Add(xEnemy);
            }
            if (iList == 3)
            {
                this.lxPlayer3Chickens.Add(xEnemy);
            }
            if (iList == 4)
            {
                this.lxPlayer4Chickens.Add(xEnemy);
            }

            return xEnemy;
        }
        /// <summary>
        /// Receiving side of Finish: 0 to 3 stand for players 1 to 4. Each shows that player's
        /// dialogue and plays the LevelUp cue, which Finish already plays on the sending machine.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                SoG.Program.game._Dialogue_EnterWorldDialogue("ChickenChallenge01_Player01", false, "");
                SoG.Program.game.xSoundSystem.PlayInterfaceCue("LevelUp");
            }
            if (byInstructionID == 1)
            {
                SoG.Program.game._Dialogue_EnterWorldDialogue("ChickenChallenge01_Player02", false, "");
                SoG.Program.game.xSoundSystem.PlayInterfaceCue("LevelUp");
            }
            if (byInstructionID == 2)
            {
                SoG.Program.game._Dialogue_EnterWorldDialogue("ChickenChallenge01_Player03", false, "");
                SoG.Program.game.xSoundSystem.PlayInterfaceCue("LevelUp");
            }
            if (byInstructionID == 3)
            {
                SoG.Program.game._Dialogue_EnterWorldDialogue("ChickenChallenge01_Player04", false, "");
                SoG.Program.game.xSoundSystem.PlayInterfaceCue("LevelUp");
            }

        }
        public override void Update()
        {
            // The counter advances on every role before the client return below, so recounts and
            // warning cues also run on clients.
            this.iCounter++;
            // Recounts on frames 10, 20, … 2390. The tally at 2400 is done separately by Finish.
            if(iCounter % 10 == 0 && iCounter < 2400)
            {
                this.CountChickens();
            }

            // Plays once every 60 frames between 1800 and 2399, at 1800, 1860, … 2340: ten cues in
            // all.
            if (iCounter >= 1800 && iCounter < 2400 && iCounter % 60 == 0)
            {
                this.master.xSoundSystem.PlayInterfaceCue("Menu_OK");
            }

            // Clients stop here, so only the server finishes the round and switches the level.
            if (master.xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            if (iCounter == 2400)
            {
                this.Finish();
            }

            if (iCounter == 3000)
            {
                // 600 frames after the result, loads the ChickenMadnessArena blueprint again,
                // passing a byte from randomInLogic in the range 0 to 199.
                this.master._Level_PrepareSwitch(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.ChickenMadnessArena), 0,
                        (byte)master.randomInLogic.Next(200), -1, SoG.Level.ZoneEnum.None, false);
            }
        }
        public void CountChickens()
        {
            this.iCurrentChickenCount1 = 0;
            this.iCurrentChickenCount2 = 0;
            this.iCurrentChickenCount3 = 0;
            this.iCurrentChickenCount4 = 0;

            // A chicken counts when CheckCircularCollisionAgainstPosition succeeds against its
            // owner's fixed centre with values 67 and 4. Players 1 to 4 use (234,135), (745,135),
            // (232,440) and (745,440).
            foreach (SoG.Enemy xEnemy in this.lxPlayer1Chickens)
            {
                if (SoG.Utility.CheckCircularCollisionAgainstPosition(xEnemy.xTransform.v2Pos, new Vector2(234f, 135f), 67f, 4f))
                {
                    this.iCurrentChickenCount1++;
                }
            }
            foreach (SoG.Enemy xEnemy in this.lxPlayer2Chickens)
            {
                if (SoG.Utility.CheckCircularCollisionAgainstPosition(xEnemy.xTransform.v2Pos, new Vector2(745f, 135f), 67f, 4f))
                {
                    this.iCurrentChickenCount2++;
                }
            }
            foreach (SoG.Enemy xEnemy in this.lxPlayer3Chickens)
            {
                if (SoG.Utility.CheckCircularCollisionAgainstPosition(xEnemy.xTransform.v2Pos, new Vector2(232f, 440), 67f, 4f))
                {
                    this.iCurrentChickenCount3++;
                }
            }
            foreach (SoG.Enemy xEnemy in this.lxPlayer4Chickens)
            {
                if (SoG.Utility.CheckCircularCollisionAgainstPosition(xEnemy.xTransform.v2Pos, new Vector2(745f, 440f), 67f, 4f))
                {
                    this.iCurrentChickenCount4++;
                }
            }
        }
        public void Finish()
        {
            SoG.Program.game.xSoundSystem.PlayInterfaceCue("LevelUp");

            // Counted into locals instead of reusing the fields, so the result reflects positions
            // at the exact frame Finish runs.
            int iCount1 = 0;
            int iCount2 = 0;
            int iCount3 = 0;
            int iCount4 = 0;

            foreach (SoG.Enemy xEnemy in this.lxPlayer1Chickens)
            {
                if (SoG.Utility.CheckCircularCollisionAgainstPosition(xEnemy.xTransform.v2Pos, new Vector2(234f, 135f), 67f, 4f))
                {
                    iCount1++;
                }
            }
            foreach (SoG.Enemy xEnemy in this.lxPlayer2Chickens)
            {
                if (SoG.Utility.CheckCircularCollisionAgainstPosition(xEnemy.xTransform.v2Pos, new Vector2(745f, 135f), 67f, 4f))
                {
                    iCount2++;
                }
            }
            foreach (SoG.Enemy xEnemy in this.lxPlayer3Chickens)
            {
                if (SoG.Utility.CheckCircularCollisionAgainstPosition(xEnemy.xTransform.v2Pos, new Vector2(232f, 440), 67f, 4f))
                {
                    iCount3++;
                }
            }
            foreach (SoG.Enemy xEnemy in this.lxPlayer4Chickens)
            {
                if (SoG.Utility.CheckCircularCollisionAgainstPosition(xEnemy.xTransform.v2Pos, new Vector2(745f, 440f), 67f, 4f))
                {
                    iCount4++;
                }
            }

            // Strict greater-than keeps the lower-numbered player on a tie. Counts 5, 5, 3, 0 give
            // player 1; 2, 4, 4, 1 give player 2; all zeros give player 1.
            int iWinner = 1;
            int iWinNumber = iCount1;

            if (iCount2 > iWinNumber) { iWinner = 2; iWinNumber = iCount2; }
            if (iCount3 > iWinNumber) { iWinner = 3; iWinNumber = iCount3; }
            if (iCount4 > iWinNumber) { iWinner = 4; iWinNumber = iCount4; }

            // Shows the dialogue locally and sends the winner minus one, which OnInstruction turns
            // back into the same dialogue on receiving machines.
            if (iWinner == 1)
            {
                this.master._Dialogue_EnterWorldDialogue("ChickenChallenge01_Player01", false, "");
                this.SendNetworkInstruction(0);
            }
            if (iWinner == 2)
            {
                this.master._Dialogue_EnterWorldDialogue("ChickenChallenge01_Player02", false, "");
                this.SendNetworkInstruction(1);
            }
            if (iWinner == 3)
            {
                this.master._Dialogue_EnterWorldDialogue("ChickenChallenge01_Player03", false, "");
                this.SendNetworkInstruction(2);
            }
            if (iWinner == 4)
            {
                this.master._Dialogue_EnterWorldDialogue("ChickenChallenge01_Player04", false, "");
                this.SendNetworkInstruction(3);
            }
        }
    }
}
