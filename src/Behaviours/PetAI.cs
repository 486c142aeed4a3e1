/*
 * Base behaviour for a pet that belongs to a player. It tracks the owning player, whether the pet
 * is equipped, and a frame-counted fade between visible and invisible. Each tick, OnUpdate
 * (server) or OnClientUpdate (client) decides from the owner's bHidePet setting whether to start
 * fading out or in, then CheckFade advances the fade by one step. Creation data sent to clients
 * carries the owner's connection id and the pet skin, and is read back in the same order. Removal
 * goes through DeleteFromArcadia, which on the server relays instruction 100 so each client runs
 * the same removal.
 */
using SoG;
using Microsoft.Xna.Framework;

namespace Behaviours
{
    public class PetAI : EnemyBehaviour
    {
        public static Rectangle recWestMest = new Rectangle(546, 176, 235, 199);

        /// <summary>
        /// Player the pet follows and copies alpha, height and collider layer from; the reader side
        /// always assigns it, falling back to the local or main character.
        /// </summary>
        public PlayerEntity xPlayerOwner;

        /// <summary>
        /// Fade state: positive counts a fade-in up from 1, negative counts a fade-out down from
        /// -1, and zero means no fade is running; CheckFade ends either fade at magnitude 40.
        /// </summary>
        public int iFadeInLol;

        /// <summary>
        /// True while the pet is out with its owner; pets created from network data are always
        /// marked equipped.
        /// </summary>
        public bool bEquipped;

        public bool bFollow;

        public bool bInvisible;

        /// <summary>
        /// Starts a 40-tick fade-out, or with bInstant drops alpha to 0 at once and leaves no fade
        /// running.
        /// </summary>
        public void TurnInvisible(bool bInstant = false)
        {
            // Nothing to do if the pet is already fully transparent and the owner wants it hidden.
            if (xOwner.xRenderComponent.fAlpha == 0f && this.xPlayerOwner.Owner.xEquipment.bHidePet)
            {
                return;
            }
            
            this.bInvisible = true;
            this.iFadeInLol = -1;
            if (bInstant)
            {
                iFadeInLol = 0;
                xOwner.xRenderComponent.fAlpha = 0f;
            }
        }
        public void TurnVisible()
        {
            // Only an invisible pet can fade in, and not while it is equipped with the owner's
            // hide-pet option on.
            if (!bInvisible || (this.xPlayerOwner.Owner.xEquipment.bHidePet && this.bEquipped)) { return; }
            this.bInvisible = false;
            this.iFadeInLol = 1;
        }
        /// <summary>
        /// Restarts a fade-in from the first step; a fully opaque pet is first made transparent so
        /// the fade is visible, as after a teleport.
        /// </summary>
        public void FadeBoll()
        {
            if (bInvisible) { return; }
            this.iFadeInLol = 1;
            if (this.xOwner.xRenderComponent.fAlpha == 1f)
            {
                this.xOwner.xRenderComponent.fAlpha = 0f;
            }
        }

        public void BringPet()
        {
            this.bEquipped = true;
        }
        public void LeavePet()
        {
            this.bEquipped = false;
        }


        /// <summary>
        /// Moves an active fade one tick. While the owner's alpha is not exactly 1, the pet copies
        /// the owner's alpha instead of following its own ramp.
        /// </summary>
        protected void CheckFade()
        {
            if (iFadeInLol > 0)
            {
                this.iFadeInLol++;
                if (iFadeInLol == 0 || xPlayerOwner.xRenderComponent.fAlpha != 1f)
                {
                    this.xOwner.xRenderComponent.fAlpha = xPlayerOwner.xRenderComponent.fAlpha;
                }

                else
                {
                    // Example: counter 1 becomes 2, giving alpha 2/40 = 0.05; at 40 alpha is 1 and
                    // the fade stops.
                    this.xOwner.xRenderComponent.fAlpha = iFadeInLol / 40f;
                }
                if (iFadeInLol == 40)
                {
                    this.iFadeInLol = 0;
                }
            }
            else if (iFadeInLol < 0)
            {
                this.iFadeInLol--;
                if (iFadeInLol == 0 || xPlayerOwner.xRenderComponent.fAlpha != 1f) {
                    this.xOwner.xRenderComponent.fAlpha = xPlayerOwner.xRenderComponent.fAlpha;
                }
                else {
                    // Example: counter -1 becomes -2, giving alpha 1 - 2/40 = 0.95.
                    this.xOwner.xRenderComponent.fAlpha = 1f - ((-iFadeInLol) / 40f);
                }
                // The end of a fade-out forces alpha to 0 even if the owner's alpha was being
                // copied.
                if (iFadeInLol == -40)
                {
                    this.xOwner.xRenderComponent.fAlpha = 0f;
                    this.iFadeInLol = 0;
                }
            }
        }

        /// <summary>
        /// Acts only on pets already flagged for destruction, such as by DeleteFromArcadia.
        /// </summary>
        public override void Recall()
        {
            if (this.xOwner.bToBeDestroyed)
            {
                Program.game._EntityMaster_DestroyNPC(this.xOwner.iID, false);
            }
        }

        public override void OnUpdate()
        {
            if (this.bEquipped && xPlayerOwner.Owner.xEquipment.bHidePet && bInvisible == false)
            {
                TurnInvisible();
            }
            // Unlike the client version, the server only brings an unequipped pet back when
            // hide-pet is off.
            if (bEquipped == false && bInvisible == true && xPlayerOwner.Owner.xEquipment.bHidePet == false)
            {
                TurnVisible();
            }
            CheckFade();
        }

        /// <summary>
        /// Snaps the pet onto the owner and onto the owner's height and collider layer, so it
        /// collides on the same layer as the player.
        /// </summary>
        public virtual void HardRelocate()
        {
            xOwner.xTransform.SetBoth(xPlayerOwner.xTransform.v2Pos + new Vector2(0f, 0f));
            this.xOwner.xRenderComponent.fVirtualHeight = this.xPlayerOwner.xRenderComponent.fVirtualHeight;
            xOwner.xCollisionComponent.ChangeColliderLayer(xPlayerOwner.xCollisionComponent.ibitCurrentColliderLayer);
            if (xPlayerOwner.Owner.xEquipment.bHidePet == false)
            {
                this.TurnVisible();
            }
        }


        public override void OnClientUpdate()
        {
            if (this.bEquipped && xPlayerOwner.Owner.xEquipment.bHidePet &&bInvisible==false)
            {
                TurnInvisible();
            }
            // On clients an unequipped invisible pet fades back in whatever the hide-pet option
            // says.
            if (bEquipped == false && bInvisible == true)
            {
                TurnVisible();
            }
            CheckFade();
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 100 is the one DeleteFromArcadia sends from the server.
            if (byInstructionID == 100)
            {
                DeleteFromArcadia();
            }
        }

        public override void WriteNetworkInstanceInfo(OutMessage om)
        {
            // In RogueLike mode nothing is written; ReadNetworkInstanceInfo skips reading in that
            // mode too, so both sides stay aligned.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike) { return; }
            om.Write(xPlayerOwner.Owner.iConnectionIdentifier);
            // An equipped pet sends the active pet's skin; otherwise the skin stored in the
            // journal for this NPC type is sent.
            if (bEquipped) {
                om.Write(xPlayerOwner.Owner.xEquipment.xActivePet.bySkin);
            }
            else {
                om.Write(xPlayerOwner.Owner.xJournalInfo.denxOwnedPets[(xOwner as NPC).enType].bySkin);
            }
        }
        public override void ReadNetworkInstanceInfo(InMessage msg)
        {
            // RogueLike pets always belong to the local player.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike) { 
                xPlayerOwner = CAS.LocalPlayer.xEntity; 
                return; 
            }
            // Read in the order written: connection id first, then skin byte.
            long l = msg.ReadInt64();
            if (Program.GetTheGame().dixPlayers.ContainsKey(l)) {
                xPlayerOwner = Program.GetTheGame().dixPlayers[l].xEntity;
            }
            else {
                // An unknown connection id falls back to the main character.
                xPlayerOwner = Program.GetTheGame().xGameSessionData.xMainCharacter.xEntity;
            }
            Program.GetTheGame()._Pet_ReSkin(xOwner as NPC, msg.ReadByte());
            // Makes the pet a ghost for movement collision so it does not block or get blocked.
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            this.bEquipped = true;
        }


        public void DeleteFromArcadia()
        {
            // Leaves a ghost-image effect at the pet's spot before it is marked for destruction.
            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, this.xOwner.xRenderComponent));
            this.xOwner.bToBeDestroyed = true;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(100);
            }
            else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                Program.game.xEntityMaster.lxToRecall.Add(this.xOwner);
            }
        }

        

    }
}
