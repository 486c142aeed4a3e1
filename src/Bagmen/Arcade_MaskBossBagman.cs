/*
 * Runs a two-worm boss battle. While bInWormBattle is set, the non-client side watches the first
 * worm, and once its health drops below 60% it starts a 20-update countdown that plays a rumble
 * cue and then spawns the second worm through SpawnNumberTwo. When both worms reach zero HP, the
 * battle ends, player combat colliders are turned off and every other enemy is killed. The server
 * sends instruction 2 (spawn, with ID and position) and instruction 39 (rumble), and OnInstruction
 * replays them on receivers through the same methods, whose server-only send step keeps them from
 * echoing back.
 */
using Microsoft.Xna.Framework;
using SoG;
namespace Bagmen
{
    public class Arcade_MaskBossBagman : Bagman
    {
        public ushort iWormAEnemyID = 10;
        /// <summary>
        /// ID given to the second worm when the countdown spawns it; receivers get this ID inside
        /// instruction 2, so both sides create the worm under the same ID.
        /// </summary>
        public ushort iWormBEnemyID = 11;
        public bool bInWormBattle = false;
        public Boss xWORM1;
        public Boss xWORM2;
        /// <summary>
        /// Updates left before the second worm spawns. 0 means no spawn is pending, and a nonzero
        /// value also blocks a second countdown from starting.
        /// </summary>
        public int iWorm2SpawnCountDown = 0;
        private int iWormSecondBossNameCounter = 0;
        public int iWormShake = 0;
        /// <summary>
        /// The second-worm and victory checks in Update run only while this is 0; the shown code
        /// never changes it.
        /// </summary>
        public int iWormDefeatCounter = 0;
        public void SecondWormRumbleSoundStart()
        {
            // The cue plays at the fixed refight arena point whatever the zone. A server also
            // forwards it as instruction 39, and a receiver that runs this again does not re-send.
            Program.game.xSoundSystem.PlayCue("GiantThornWorm_Intro", new Vector2(864f, 10575f));
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(39);
            }
        }
        public void SpawnNumberTwo(Vector2 v2Pos, ushort iID)
        {
            // In the refight zone the passed position is replaced by the refight arena point, and
            // that replaced value is what instruction 2 later sends.
            if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                v2Pos = new Vector2(864f, 10575f);
            }

            // Enemy instantiation broadcast is switched off just for this add, because receivers
            // build the worm themselves from instruction 2; it is switched back on right after.
            ServerHelper.SendEnemyInstantiation = false;
            xWORM2 = (Boss)Program.game._EntityMaster_AddEnemy(iID, EnemyCodex.EnemyTypes.TimeTemple_GiantWorm_Recolor, v2Pos, 1, 0f, Enemy.SpawnEffectType.FadeOut, false, false, new float[0]);
            ServerHelper.SendEnemyInstantiation = true;
            xWORM2.xBehaviour.recHomeRectangle = new Microsoft.Xna.Framework.Rectangle(100, 118, 440, 210);
            // Raises this worm's health bar 24 units. Update slides it back to 0, one unit per
            // update, once the first worm is destroyed.
            xWORM2.xHPRenderComponent.v2OffsetRenderPos = new Vector2(0f, -24f);
            xWORM2.bUpdateInCutscene = true;

            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                OpenGatesAtEnemyClear oBag = Program.game._EntityMaster_GetBagmanOfType<OpenGatesAtEnemyClear>();
                if (oBag != null)
                {
                    oBag.AttachEnemy(xWORM2);
                }
            }
            else if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                // Replaces the home rectangle set above with one in the refight level's
                // coordinates.
                xWORM2.xBehaviour.recHomeRectangle = new Rectangle(764, 10527, 414, 191);
                BossRefightBagman.ScaleEnemy(xWORM2);
                BossRefightBagman oBag = Program.game._EntityMaster_GetBagmanOfType<BossRefightBagman>();
                if (oBag != null)
                {
                    oBag.AttachEnemy(xWORM2);
                }
            }
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(2, new float[]{ iID, v2Pos.X,v2Pos.Y});
            }
        }
        public override void Update()
        {
            // Only non-clients count down. Example: a countdown set to 20 reaches 0 on the 20th
            // update and spawns worm two at (174, 165), a position SpawnNumberTwo replaces in the
            // refight zone.
            if (iWorm2SpawnCountDown > 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                iWorm2SpawnCountDown--;
                if (iWorm2SpawnCountDown == 0)
                {                   
                    SpawnNumberTwo(new Vector2(174f, 165f), iWormBEnemyID);
                }
            }

            if (bInWormBattle)
            {
                if (xWORM1 != null && xWORM2 != null)
                {
                    // When one worm is destroyed, the survivor's health bar eases toward offset 0
                    // by one unit per update; worm two starts at -24, so it takes 24 updates.
                    if (xWORM1.bToBeDestroyed && xWORM2.xHPRenderComponent.v2OffsetRenderPos.Y < 0f)
                    {
                        xWORM2.xHPRenderComponent.v2OffsetRenderPos.Y += 1f;
                    }
                    if (xWORM2.bToBeDestroyed && xWORM1.xHPRenderComponent.v2OffsetRenderPos.Y > 0f)
                    {
                        xWORM1.xHPRenderComponent.v2OffsetRenderPos.Y -= 1f;
                    }
                }
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {

                    if (iWormDefeatCounter == 0)
                    {
                        int iPlayersDown = 1;
                        // Starts the spawn countdown once worm one is below 60% health, but only
                        // if no worm two exists and no countdown is running, so it fires once per
                        // battle.
                        if (iWorm2SpawnCountDown == 0 && iPlayersDown != 3 && xWORM2 == null && xWORM1.xBaseStats.HPAsPercentage < 0.6f )
                        {
                            iWorm2SpawnCountDown = 20;
                            SecondWormRumbleSoundStart();
                        }
                        // Victory needs both worms at 0 HP or less. Clearing bInWormBattle first
                        // keeps this block from repeating.
                        if (xWORM2 != null && xWORM2.xBaseStats.iHP <= 0 && xWORM1.xBaseStats.iHP <= 0)
                        {

                            bInWormBattle = false;
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            {
                                xPlayer.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                            }
                            // Every other enemy has its guard and untargetable flags cleared, so
                            // the 9999-damage hit, credited to worm one, lands.
                            foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
                            {
                                if (xEnemy != xWORM1 && xEnemy != xWORM2)
                                {
                                    xEnemy.xBaseStats.bUltimateGuard = false;
                                    xEnemy.xBaseStats.bUntargetable = false;
                                    Program.game._Enemy_TakeArbitraryDamage(xEnemy, 9999, 0, new AttackPhase(xWORM1));
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors the server's instructions on receivers: 2 carries the worm ID and its x, y
        /// position, and 39 starts the rumble.
        /// </summary>
        public override void  OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 2)
            {
                ushort iID = (ushort)afParams[0];
                Vector2 v2Pos = new Vector2(afParams[1], afParams[2]);
                SpawnNumberTwo(v2Pos, iID);
            }
            else if (byInstructionID == 39)
            {
                SecondWormRumbleSoundStart();
            }
        }
    }
}
