/*
 * Shows a gauntlet enemy's icon fading in at its spawn point, then spawns that enemy there. The
 * constructor stores a negative counter so that Update waits out the delay before anything moves.
 * OnAdd builds the desaturated icon effect and, on the server, sends the spawn details to clients.
 * Update lazily adds a ground effect, fades the icon in, shrinks it horizontally, and on frame 60
 * adds the enemy, registers it with the OpenGatesAtEnemyClear bagman and marks the watcher for
 * destruction. OnRemove then removes the icon effect.
 */
using System.Collections.Generic;

using SoG;

using Bagmen;
using Bagmen.ArcadeRuleSets;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Watchers {
    public class ArcadeModeGauntletSpawnWatcher : Watcher {
        #region Constructor
        /// <summary>
        /// Source of the enemy type and elite flag used for the icon, the ground tint, the network
        /// message and the spawn itself.
        /// </summary>
        public OpenGatesAtEnemyClear.GauntletSpawn xSpawnInfo;
        public int iCounter;
        public SortedAnimated xEffect;
        public SortedAnimated xGroundEffect;
        public SortedAnimated xArrow;
        public Vector2 v2SpawnPosition;
        public ushort iEnemyID;
        public ArcadeModeGauntletSpawnWatcher(OpenGatesAtEnemyClear.GauntletSpawn xSpawnInfo, Vector2 v2SpawnPosition, ushort iEnemyID, int iDelayUntilStart = 0) {
            this.xSpawnInfo = xSpawnInfo;
            this.v2SpawnPosition = v2SpawnPosition;
            this.iEnemyID = iEnemyID;
            // Starting below zero makes Update return early for iDelayUntilStart frames; with a
            // delay of 30 the first visible frame is the 31st update.
            this.iCounter = -iDelayUntilStart;
        }
        #endregion

        /// <summary>
        /// Set in OnAdd when the icon is larger than 46x32; it chooses the anchor point of the
        /// icon.
        /// </summary>
        bool bGotBigTexture = false;

        #region OnAdd
        public override void OnAdd() {
            //Create the thing.
            Texture2D txDisplay = EnemyCodex.GetEnemyDisplayIcon(this.xSpawnInfo.enType, CAS.RegionContent, true);

            // Falls back to the PapaSlime icon when the enemy type has no display icon, so the
            // size checks below always have a texture.
            if (txDisplay == null) {
                txDisplay = EnemyCodex.GetEnemyDisplayIcon(EnemyCodex.EnemyTypes.PapaSlime, CAS.RegionContent, false);
            }

            if (txDisplay.Width > 46 || txDisplay.Height > 32) {
                bGotBigTexture = true;
            }

            if (CAS.IsDebugFlagSet("HiddenType")) {
                txDisplay = EnemyCodex.GetEnemyDisplayIcon(EnemyCodex.EnemyTypes.PapaSlime, CAS.RegionContent, false);
                txDisplay = RenderMaster.txNullTex;
            }

            Vector2 v2Offset;

            // Small icons are anchored at bottom centre, so they stand on the spawn point.
            if (bGotBigTexture == false) {
                Rectangle rImageBounds = txDisplay.Bounds;
                v2Offset = new Vector2(rImageBounds.Center.X, txDisplay.Bounds.Bottom);
            }
            else {
                // Large icons are anchored at 80% of their height, so their lower part hangs below
                // the spawn point.
                v2Offset = new Vector2((int)(txDisplay.Width * 0.5f), (txDisplay.Height * 0.8f));
            }

            xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(
                this.v2SpawnPosition, new Animation(0, 0, txDisplay, v2Offset)));
            // The icon starts invisible and fully desaturated, and because it is not destroyed at
            // the end of its animation it stays until OnRemove.
            xEffect.bDestroyAtEnd = false;
            xEffect.xRenderComponent.fAlpha = 0;
            xEffect.xRenderComponent.SetEffect(Program.game.dsxEffects["Desaturate"], 10);
            xEffect.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 1;            

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) {
                OutMessage om = Program.game._Network_CreateMessage(NetworkMessageType.SPECIAL_VETERAN, false);
                om.Write((byte)SpecialMessageType.ARCADE_NEW_ENEMY_APPEAR_BORDER);
                xSpawnInfo.Write(om);
                om.Write(iEnemyID);
                om.Write(v2SpawnPosition);
                // Just after construction iCounter equals minus the delay, so this writes the
                // remaining delay as a positive number.
                om.Write(-iCounter);

                Program.game._Network_SendMessage(om, SequenceChannel.MonsterStuff_5, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }
        #endregion
        #region Update
        public override void Update() {
            iCounter++;

            // Delay phase: the counter climbs from its negative start and nothing is drawn until
            // it passes zero.
            if (iCounter <= 0) {
                return;
            }

            //Lazily Create Ground effect.
            if (xGroundEffect == null) {
                // Built on the first frame after the delay; elite spawns get a red tint.
                xGroundEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.v2SpawnPosition,
                    SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded
                    ));

                if (xSpawnInfo.bSpawnAsElite) {
                    xGroundEffect.xRenderComponent.cColor = Color.Red;
                }
            }

            //When does it go from 0 alpha to non-zero alpha. (Fade In) (20 frames.)
            int iFadeOutEnd = 60;

            int iFadeInEnd = 20;
            int iFadeEndScaleStart = 40;

            // Frames 1 to 20 fade in while the icon drops from 30 pixels above into place; at
            // frame 10 alpha is 0.5 and the offset is -15.
            if (iCounter <= iFadeInEnd) {
                xEffect.xRenderComponent.fAlpha = (float)iCounter / iFadeInEnd;
                xEffect.xRenderComponent.v2OffsetRenderPos.Y = -30 + (((float)iCounter) / iFadeInEnd) * 30;
            }

            // Frames 40 to 60 squash the icon's width from 1 to 0; at frame 50 the X scale is 0.5.
            if (iCounter >= iFadeEndScaleStart && iCounter <= iFadeOutEnd) {
                int iCounterEnd = iCounter - iFadeEndScaleStart;
                xEffect.xRenderComponent.v2Scale.X = 1 - iCounterEnd / (float)(iFadeOutEnd - iFadeEndScaleStart);
            }

            //When do we die.
            if (iCounter >= iFadeOutEnd) {
                Program.game._EffectMaster_CreateParticleExplosion(
                    this.v2SpawnPosition + new Vector2(0, -7), 
                    new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium },
                    15, 0, 0, 1, 2, 0.95f, 45, 8, RenderMaster.SubRenderLayer.AboveSorted);

                //Place the enemy at this spot!
                var bm = Program.game._EntityMaster_GetBagmanOfType<OpenGatesAtEnemyClear>();

                // Instantiation sending is turned off only around this AddEnemy call and switched
                // back on right after it.
                ServerHelper.SendEnemyInstantiation = false;
                var xEnemy = Program.game._EntityMaster_AddEnemy(this.iEnemyID, xSpawnInfo.enType, this.v2SpawnPosition, 1, 0,
                    Enemy.SpawnEffectType.VeteranBorder, xSpawnInfo.bSpawnAsElite, true);
                ServerHelper.SendEnemyInstantiation = true;

                if (xEnemy.xBehaviour.bIsElite) {
                    Program.game._Enemy_ArcadeModeStandardEliteAdjustements(xEnemy, CAS.CurrentRoom, bm, false);
                }

                // The bagman's enemy list receives the new enemy along with the other spawns it
                // tracks.
                bm.lxEnemies.Add(xEnemy);

                // Keeps the new enemy disabled for 24 frames.
                Program.game._EntityMaster_AddWatcher(new DisableEnemyForABit(xEnemy, 24), false);

                Program.game._Enemy_MakeArcademodeNormalRoomAdjustments(xEnemy, CAS.CurrentRoom, bm);

                this.bToBeDestroyed = true;
            }
        }
        #endregion
        #region OnRemove
        public override void OnRemove() {
            // Removes the icon effect, which was kept alive by bDestroyAtEnd being false.
            xEffect.bToBeDestroyed = true;
        }
        #endregion
    }
}
