/*
 * Runs a large butterfly that drifts inside a fly box and can be caught for a side quest. Any
 * non-client steers it. It picks a random heading on the first update and every 120 after, aims
 * back at the box centre when outside, and speeds up briefly after a hit. It copies its position
 * into v2ServerPos, which clients ease toward. A hit either catches it through Caught or scares it
 * away from the attacker, and each outcome is mirrored to other machines as network instruction 1
 * or 0. The static helpers map the butterfly's object type, quest flags and key items onto each
 * other, falling back to blue for anything not listed.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class BigButterfly : DynamicEnvironment
    {
        /// <summary>
        /// Rectangle.Empty means no box: Update then never steers it home and never fixes its speed
        /// at 1.
        /// </summary>
        public Rectangle recFlyBox = Rectangle.Empty;
        public Vector2 v2TravelDirection = new Vector2(0f, 0f);
        public Vector2 v2WantDirection = new Vector2(0f, 0f);
        public float fSpeed = 0.15f;

        /// <summary>
        /// Counts updates in a 120-step cycle; the heading changes when the remainder is 1.
        /// </summary>
        private int iHardUpdate = 0;
        private bool bGoHome = false;

        /// <summary>
        /// 0 means calm; from 1 it counts up through a 30-update speed burst.
        /// </summary>
        public int iJustHit = 0;

        public bool bCatchable = false;

        public void SetInfo(Rectangle recFlyBox, bool bCatchable)
        {
            this.recFlyBox = recFlyBox;
            this.bCatchable = bCatchable;
        }
        /// <summary>
        /// Indices 0 to 7 pick a preset box; any other index keeps the current one, and
        /// bPositionInMiddle still moves the butterfly to that box's centre.
        /// </summary>
        public void AutoInfoBasedOnNumberInCity(int iNumber, bool bPositionInMiddle = true)
        {
            if (iNumber == 0)
            {
                recFlyBox = new Rectangle(70, 601, 118, 42); //top left bigish box
            }
            else if (iNumber == 1)
            {
                recFlyBox = new Rectangle(249, 652, 118, 42); //top right bigish box
            }
            else if (iNumber == 2)
            {
                recFlyBox = new Rectangle(271, 917, 99, 39);
            }
            else if (iNumber == 3)
            {
                recFlyBox = new Rectangle(67, 753, 78, 46);
            }
            else if (iNumber == 4)
            {
                recFlyBox = new Rectangle(70, 653, 115, 42); 
            }
            else if (iNumber == 5)
            {
                recFlyBox = new Rectangle(248, 608, 115, 42);
            }
            else if (iNumber == 6)
            {
                recFlyBox = new Rectangle(162, 805, 102, 82);
            }
            else if (iNumber == 7)
            {
                recFlyBox = new Rectangle(83, 915, 82, 38);
            }

            if (bPositionInMiddle)
            {
                xTransform.SetBoth(Utility.PointToVector2(recFlyBox.Center));
            }
        }
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Starts from bCatchable and is then narrowed by the attack used.
            bool bCollect = bCatchable;

            

            if (bCollect)
            {
                // With no attack phase the catch is decided by bCatchable alone.
                if (xAtPhase != null)
                {
                    // An attack with the BugCatch effect collects; without it, only a physical
                    // attack from a player with the BugCatcher equipment effect does.
                    if (!xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.BugCatch))
                    {
                        if (xAtPhase.xOwner != null && xAtPhase.xOwner is PlayerEntity)
                        {
                            if ((xAtPhase.xOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.BugCatcher)
                                && xAtPhase.xStats.enAttackType == AttackStats.Type.Physical)
                            {

                            }
                            else
                            {
                                bCollect = false;
                            }
                        }
                        else
                        {
                            bCollect = false;
                        }
                    }
                }
            }
            
            if (bCatchable)
            {
                if (bCollect)
                {
                    // Instruction 1 makes other machines run Caught as well.
                    SendNetworkInstruction(new float[]{1});
                    Caught();
                    return;
                }
            }
            if (xAtPhase.xOwner != null)
            {
                // The flee direction points away from whatever GetTrueOwner returns; if that is
                // null the hit changes nothing.
                IEntity e = xAtPhase.xOwner.GetTrueOwner();
                if (e != null)
                {
                    v2WantDirection = Utility.Normalize(xTransform.v2Pos - e.xTransform.v2Pos);
                    iJustHit = 1;
                    // Instruction 0 only starts the burst elsewhere; the new heading is not sent,
                    // since clients follow the server position.
                    SendNetworkInstruction(new float[] { 0 });
                }

            }
                
        }

        public void Caught()
        {
            CAS.SoundSystem.PlayInterfaceCue("Itempickup");
            // Cleared at once so a later hit before removal cannot run Caught again.
            bCatchable = false;
            Game1 g = Program.game;
            g._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, 0.03f, 0.7f, 0.06f));
            bToBeDestroyed = true;
            // Four glitter effects use consecutive enum values starting at Glitter_Small_Naniva,
            // each spawned 6 units out in a random direction and moving outward at 2.
            for(int i = 0; i < 4; i ++)
            {
                SortedAnimated.SortedAnimatedEffects enEff = SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva;
                enEff += i;
                Vector2 v2Spawn = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos + v2Spawn * 6, 
                    enEff, v2Spawn * 2, 38, 8, 0.91f, RenderMaster.SubRenderLayer.AboveSorted));
            }
            // Only non-clients fire the caught-flag trigger; clients get just the sound and
            // visuals.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Program.game._Trigger_HandleTriggerEvent(DynamicTypeToFlag(enType, false));
            }
            
        }

        /// <summary>
        /// Blue is the default, so any type not listed maps to the blue flags.
        /// </summary>
        public static FlagCodex.FlagID DynamicTypeToFlag(DynamicEnvironmentCodex.ObjectTypes enType, bool bForRelease)
        {
            FlagCodex.FlagID enCorrespondingFlagType = FlagCodex.FlagID._SideQuest_ButterflyQuest_Blue_Caught;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Green)
                enCorrespondingFlagType = FlagCodex.FlagID._SideQuest_ButterflyQuest_Green_Caught;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Magenta)
                enCorrespondingFlagType = FlagCodex.FlagID._SideQuest_ButterflyQuest_Magenta_Caught;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Pink)
                enCorrespondingFlagType = FlagCodex.FlagID._SideQuest_ButterflyQuest_Pink_Caught;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Purple)
                enCorrespondingFlagType = FlagCodex.FlagID._SideQuest_ButterflyQuest_Purple_Caught;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Red)
                enCorrespondingFlagType = FlagCodex.FlagID._SideQuest_ButterflyQuest_Red_Caught;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Teal)
                enCorrespondingFlagType = FlagCodex.FlagID._SideQuest_ButterflyQuest_Teal_Caught;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Yellow)
                enCorrespondingFlagType = FlagCodex.FlagID._SideQuest_ButterflyQuest_Yellow_Caught;
            if (bForRelease)
            {
                // The release flag is taken as the enum value right after the caught flag of the
                // same colour.
                enCorrespondingFlagType += 1;
            }
            return enCorrespondingFlagType;
        }
        /// <summary>
        /// Only caught flags are recognised; release flags and all others map to blue.
        /// </summary>
        public static DynamicEnvironmentCodex.ObjectTypes FlagTypeToDynamic(FlagCodex.FlagID enType)
        {
            DynamicEnvironmentCodex.ObjectTypes enCorrespondingDynamicType = DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Blue;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Green_Caught)
                enCorrespondingDynamicType = DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Green;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Magenta_Caught)
                enCorrespondingDynamicType = DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Magenta;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Pink_Caught)
                enCorrespondingDynamicType = DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Pink;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Purple_Caught)
                enCorrespondingDynamicType = DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Purple;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Red_Caught)
                enCorrespondingDynamicType = DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Red;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Teal_Caught)
                enCorrespondingDynamicType = DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Teal;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Yellow_Caught)
                enCorrespondingDynamicType = DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Yellow;
            return enCorrespondingDynamicType;
        }

        /// <summary>
        /// Same colour mapping as DynamicTypeToFlag, returning the key item instead, with blue as
        /// the default.
        /// </summary>
        public static ItemCodex.ItemTypes DynamicTypeToItem(DynamicEnvironmentCodex.ObjectTypes enType)
        {
            ItemCodex.ItemTypes enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Blue;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Green)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Green;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Magenta)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Magenta;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Pink)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Pink;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Purple)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Purple;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Red)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Red;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Teal)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Teal;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.BigButterfly_Yellow)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Yellow; 
            return enCorrespondingButterfly;
        }
        /// <summary>
        /// Keyed on caught flags only, so a release flag yields the blue item.
        /// </summary>
        public static ItemCodex.ItemTypes FlagTypeToItem(FlagCodex.FlagID enType)
        {
            ItemCodex.ItemTypes enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Blue;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Green_Caught)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Green;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Magenta_Caught)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Magenta;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Pink_Caught)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Pink;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Purple_Caught)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Purple;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Red_Caught)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Red;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Teal_Caught)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Teal;
            if (enType == FlagCodex.FlagID._SideQuest_ButterflyQuest_Yellow_Caught)
                enCorrespondingButterfly = ItemCodex.ItemTypes._KeyItem_BigButterfly_Yellow;
            return enCorrespondingButterfly;
        }

        /// <summary>
        /// 0 starts the hit burst and 1 runs Caught; other values are ignored.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                iJustHit = 1;
            }
            else if (p_af[0] == 1)
            {
                Caught();
            }
        }

        public override void Update()
        {
            Game1 g = Program.GetTheGame();
            float fSpeedNow = fSpeed;
            if (iJustHit > 0)
            {
                int iJustHitPhaseDuration = 30;
                iJustHit++;
                // Burst speed falls linearly: at iJustHit 2 it adds 2 * (1 - 2/30) ≈ 1.87, at 15
                // it adds 1, and at 30 it adds nothing.
                float fPrgrs = iJustHit / (float)iJustHitPhaseDuration;
                fSpeedNow += 2 * (1 - fPrgrs);
                if (iJustHit >= iJustHitPhaseDuration)
                {
                    iJustHit = 0;
                }
                // Leaves a ghost image every fourth count; the reset to 0 on the last step also
                // matches, so the final burst update leaves one too.
                if (iJustHit % 4 == 0)
                {
                    g._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent,
                        Color.White, 0.03f, 0.35f,0));
                }
            }
            // Clients run only the burst above, then ease 20% toward the server position each
            // update.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, 0.2f);
                return;
            }

            iHardUpdate++;
            // The counter is already 1 on the first call, so a heading is chosen at once; this
            // uses the logic random rather than the visual one.
            if (iHardUpdate % 120 == 1)
            {
                Random r = Program.GetTheGame().randomInLogic;
                v2WantDirection = new Vector2((float)r.NextDouble() * 2f - 1f, (float)r.NextDouble() * 2f - 1f);
                v2WantDirection.Normalize();
                if (recFlyBox != Rectangle.Empty)
                {
                    // Outside the box the random heading is replaced by one toward its centre,
                    // normalised only beyond length 1.
                    if (!recFlyBox.Contains(Utility.Vector2ToPoint(xTransform.v2Pos)))
                    {
                        v2WantDirection = Utility.PointToVector2(recFlyBox.Center) - xTransform.v2Pos;
                        if (v2WantDirection.Length() > 1)
                        {
                            v2WantDirection.Normalize();
                        }
                    }
                }
            }
            if (recFlyBox != Rectangle.Empty)
            {
                // More than 50 units from the centre, speed is fixed at 1, overriding any burst.
                if (Vector2.Distance(Utility.PointToVector2(recFlyBox.Center), xTransform.v2Pos) > 50)
                {
                    fSpeedNow = 1;
                    if (iHardUpdate % 120 > 10 && iHardUpdate % 120 < 90)
                    {
                        // Skipping ahead shortens the cycle while far away: counts 11 to 86
                        // advance 5 per update, so the next re-aim comes after about 56 updates
                        // instead of 120.
                        iHardUpdate += 4;
                    }
                }
            }

            xTransform.v2Pos += v2TravelDirection * fSpeedNow;

            // Eases travel 3% toward the wanted heading per update, so turns take many frames.
            v2TravelDirection = Vector2.Lerp(v2TravelDirection, v2WantDirection, 0.03f);

            // Clients read this value as their lerp target.
            xTransform.v2ServerPos = xTransform.v2Pos;
        }
    }
}
