/*
 * An expanding nova attack that shows a two-layer burst effect, grows its hit sphere every frame
 * on the host and ends after 16 frames unless its charge level is 4 or higher. For the local
 * owner's own cast with a footprint, Init swaps in a matching temporary instance owned by the
 * local player and hands it this instance's ID. Otherwise Init builds the visuals and sound from
 * its init floats. CreateArbitraryBadgeNova spawns a nova directly with the caller's damage,
 * collider layers and look. Each hit places a frost-nova impact effect that follows the struck
 * target.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    public class _Spells_BadgeNovaInstance : ISpellInstance
    {
        public AttackPhase xAttackPhaseEnemy;

        public int iExistTimer = 0;

        /// <summary>
        /// Cast-speed factor, read from the third init float.
        /// </summary>
        public float fCSPDFactor = 1f;

        /// <summary>
        /// Levels below 4 end the nova after 16 frames in Update.
        /// </summary>
        public int iChargeLevel = 0;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Init float layout: [0] owner player number, [1] charge level, [2] cast-speed factor,
            // [3] footprint owner number (255 means none), [4] shape, [5] color.
            this.iChargeLevel = (int)p_afInitFloats[1];

            byte byOwnerNumber = (byte)p_afInitFloats[0];
            byte byFootprintOwnerNumber = (byte)p_afInitFloats[3];
            int iShape = (int)p_afInitFloats[4];
            int iColor = (int)p_afInitFloats[5];

            ISpellInstance x = null;
            // For the local player's own nova with a footprint, looks up a temporary instance of
            // spell type 3012, the same code CreateArbitraryBadgeNova uses, under that footprint
            // number.
            if (byOwnerNumber == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer && byFootprintOwnerNumber != 255)
            {
                x = Program.game._EntityMaster_GetTemporarySpellInstanceOfTypeAndOwner((SpellCodex.SpellTypes)(ushort)3012, CAS.LocalPlayer.xEntity, byFootprintOwnerNumber);
                // If there is no match, this copy hides its renderer and is dropped.
                if (x == null)
                {
                    this.xRenderComponent.Unregister();
                    this.bToBeDestroyed = true;
                    return;
                }
            }

            if (x != null)
            {
                _Spells_BadgeNovaInstance xBadgeNova = x as _Spells_BadgeNovaInstance;
                // If the matching temporary instance has already ended, this copy ends too instead
                // of replacing it.
                if (xBadgeNova.bToBeDestroyed)
                {
                    this.bToBeDestroyed = true;
                    if (CAS.DebugAssert(true))
                    {
                        CAS.AddChatMessage("BadgeNova murdered!");
                    }
                    return;
                }
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("BadgeNova assimilated!");
                }
                // This instance cleans itself up, and the temporary one takes over its ID and its
                // slot in dixActiveSpellInstances before leaving the temporary list. Its
                // iLatestUpdate is set to 2147483647.
                this.xRenderComponent.Unregister();
                this.OnDestroy();
                xBadgeNova.iID = this.iID;
                Program.game.xEntityMaster.dixActiveSpellInstances[this.iID] = xBadgeNova;
                Program.game._EntityMaster_RemoveTemporarySpellInstance(x);
                xBadgeNova.iLatestUpdate = 2147483647u;
            }
            else
            {
                // The nova is shown by this instance, sorting at the owner's virtual height when
                // the owner is found.
                PlayerView xPlayerView = Program.game._Player_GetPlayerViewByNumber(byOwnerNumber, true);
                if (xPlayerView != null)
                {
                    this.xRenderComponent.fVirtualHeight = xPlayerView.xEntity.xRenderComponent.fVirtualHeight;
                }
                
                this.fCSPDFactor = p_afInitFloats[2];

                Program.GetTheGame().xSoundSystem.PlayCue("Explode2a", this, false, false);

                this.CreateEffect(this.xTransform.v2Pos, iShape, iColor);
            }
        }

        public void CreateEffect(Vector2 v2Pos, int iShape, int iColor)
        {
            // Shape 1 selects the "Clean" textures and any other value selects "Spikey". Colors 1,
            // 2 and 3 add a Green, Pink or Yellow suffix, and any other color uses the unsuffixed
            // Top and Bot textures.
            String sShapeName = "Spikey";
            if (iShape == 1)
            {
                sShapeName = "Clean";
            }
            string sColorName = "";
            if (iColor == 1)
            {
                sColorName = "Green";
            }
            else if (iColor == 2)
            {
                sColorName = "Pink";
            }
            else if (iColor == 3)
            {
                sColorName = "Yellow";
            }


            Texture2D xTopTexture = CAS.GlobalContent.Load<Texture2D>("Effects/Pins/Nova/" + sShapeName + "/Top" + sColorName);
            Texture2D xBotTexture = CAS.GlobalContent.Load<Texture2D>("Effects/Pins/Nova/" + sShapeName + "/Bot" + sColorName);

            Animation xTopAnimation;
            Animation xBotAnimation;
            // Both branches build the same animations except for one argument of the bottom half,
            // which is 69 for shape 0 and 68 otherwise.
            if (iShape == 0)
            {
                xTopAnimation = new Animation(0, 0, xTopTexture, new Vector2(34f, 33f), 4, 8, 69, 33, 0, 0, 10, Animation.LoopSettings.Clamp);
                xBotAnimation = new Animation(0, 0, xBotTexture, new Vector2(34f, 0f), 4, 8, 69, 35, 0, 0, 10, Animation.LoopSettings.Clamp);
            }
            else
            {
                xTopAnimation = new Animation(0, 0, xTopTexture, new Vector2(34f, 33f), 4, 8, 69, 33, 0, 0, 10, Animation.LoopSettings.Clamp);
                xBotAnimation = new Animation(0, 0, xBotTexture, new Vector2(34f, 0f), 4, 8, 68, 35, 0, 0, 10, Animation.LoopSettings.Clamp);
            }
            // The top and bottom halves are separate effects with virtual heights of -10 and 5,
            // each offset by -7 on Y.
            SortedAnimated xHighEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, xTopAnimation));
            xHighEffect.xRenderComponent.fVirtualHeight = -10f;
            xHighEffect.xRenderComponent.v2OffsetRenderPos.Y = -7f;
            SortedAnimated xLowEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, xBotAnimation));
            xLowEffect.xRenderComponent.fVirtualHeight = 5f;
            xLowEffect.xRenderComponent.v2OffsetRenderPos.Y = -7f;
        }

        public static void CreateArbitraryBadgeNova(IEntity xOwner, Vector2 v2Position, int iDamage, int ibitColliderLayer, ushort iSpellID, int iChargeLevel = 1, float fCastSPDFactor = 1f, int iShape = 0, int iColor = 0)
        {
            float fCASPDFactor = fCastSPDFactor;

            Game1 theGame = Program.GetTheGame();


            ushort iSpellIDSummon = iSpellID;
            int iSpellCode = 3012;
            IEntity xParent = xOwner;
            Vector2 v2PositionStart = v2Position;
            // The spell is placed at v2Position shifted by +3 on Y, while the effect is drawn at
            // v2Position itself.
            v2PositionStart = v2PositionStart + new Vector2(0f, 3f);

            // Passing owner number 0 and footprint 255 in the init floats keeps Init off the
            // temporary-instance merge path.
            _Spells_BadgeNovaInstance xSpell = (_Spells_BadgeNovaInstance)theGame._EntityMaster_AddSpellInstance(iSpellIDSummon, (SpellCodex.SpellTypes)(ushort)iSpellCode, xParent, v2PositionStart, true, new float[] { 0, iChargeLevel, fCASPDFactor, 255, iShape, iColor });

            xSpell.xSpellOwner = xOwner;
            xSpell.fCSPDFactor = fCASPDFactor;
            // Collider layer bits come from the caller. Hits target enemies and dynamic
            // environment, and also players when PvP is enabled.
            xSpell.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = ibitColliderLayer;
            xSpell.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xSpell.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
            {
                xSpell.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
            }
            xSpell.xAttackPhaseEnemy.xStats.fKnockBack = 20;
            xSpell.xAttackPhaseEnemy.xStats.iBaseDamage = iDamage;
            xSpell.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Neutral;
            xSpell.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Physical;
            xSpell.xAttackPhaseEnemy.xStats.fBonusCritMultiplier = -1;
            xSpell.iChargeLevel = iChargeLevel;

            xSpell.CreateEffect(v2Position, iShape, iColor);

            Program.GetTheGame().xSoundSystem.PlayCue("Explode2a", xSpell, false, false);
        }

        public override void ClientUpdate()
        {
            this.Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }
            iExistTimer++;

            // Only non-clients grow the hit sphere, by 2.25 per frame, so a nova that ends at
            // frame 16 has grown by 36.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                (this.xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius += 2.25f;
            }

            // Charge levels of 4 and above are not ended here.
            if (this.iChargeLevel < 4 && iExistTimer >= 16)
            {
                this.bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            SortedAnimated.SortedAnimatedEffects sortedEffect = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNova_Hit;
            Vector2 v2EffectPos = xAtColData.v2PointOfImpact;

            if (Program.GetTheGame().bEffectsOn)
            {
                SortedAnimated newEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos, sortedEffect));

                // Attaches the effect to the struck owner's transform, with an offset of the
                // impact point minus that transform's position, so it stays on the same spot as
                // the target moves. This requires xBaseStats to be non-null.
                newEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                newEffect.xRenderComponent.v2OffsetRenderPos = v2EffectPos - newEffect.xRenderComponent.xTransform.v2Pos;

                // Adds the nova's virtual height on top of the effect's own.
                newEffect.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
            }
        }

        public override void OnDestroy()
        {
            // Unregisters the attack phase. The merge path in Init also calls this method.
            this.xAttackPhaseEnemy.UnregisterCurrent();
            base.OnDestroy();
        }
    }
}
