/*
 * Base for level objects that hold a transform shared with their animated render component, plus
 * collision and base stats, and that can exchange network messages. Setup registers the render
 * component for drawing. CreateInNetwork runs only on the server: it writes the object's common
 * fields, then lets a subclass append its own through WriteNetworkInstanceInfo, and
 * ReadNetworkInstanceInfo must read those fields back in the same order. Small float instructions
 * go out through SendNetworkInstruction, and larger payloads go out through CreateMessage followed
 * by SendMessage. DisableNetwork switches all three network flags together.
 */
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class DynamicEnvironment : IEntity
    {
        #region StaticData

        public static ushort iIDPool;

        #endregion

        #region InstanceData

        /// <summary>
        /// Identifier written into each network message this object builds, so the receiving side
        /// can match the message to the same object.
        /// </summary>
        public ushort iID;

        public DynamicEnvironmentCodex.ObjectTypes enType;    //the type of object, taken from the corresponding codex
        public DynamicEnvironmentCodex.ObjectCategories enCategory;
        public CollisionComponent xCollisionComponent = new CollisionComponent();
        public BaseStats xBaseStats;
        public AnimatedRenderComponent xRenderComponent;

        public byte byAnimationDirection;
        /// <summary>
        /// When true, any attack hit flags the object for destruction after the hit effect is
        /// spawned.
        /// </summary>
        public bool bDestroyOnHit;
        
        public List<DropChance> lxLootTable = new List<DropChance>();    //the list of items that the object will drop (loot)

        public SortedAnimated.SortedAnimatedEffects enHitEffect = SortedAnimated.SortedAnimatedEffects.None;  //sgfx, the happenings when this is hit

        public bool bNetworkMessagesEnabled = true;     //toggle to let them sent messages or not
        /// <summary>
        /// DisableNetwork clears this together with bNetworkMessagesEnabled. This class does not
        /// read it.
        /// </summary>
        public bool bNetworkSynchEnabled;
        public bool bNetworkAnimationSynchDisabled;

        public bool bInstantiateInNetwork = true;
        public bool bPuzzlePart;

        #endregion

        #region Constructor

        /// <summary>
        /// The transform is created after the render component and then assigned to it, so both
        /// share one TransformComponent and moving the object moves what is drawn.
        /// </summary>
        public DynamicEnvironment()
        {
            this.xRenderComponent = new AnimatedRenderComponent(this);
            this.xTransform = new TransformComponent(Vector2.Zero);
            this.xRenderComponent.xTransform = this.xTransform;
            this.enEntityType = IEntity.EntityType.DynamicEnvironment;
            this.xBaseStats = new BaseStats(this);
        }

        #endregion

        #region Static Methods


        #endregion

        #region Instance Methods

        public virtual void Setup()
        {
            // The constructor registers nothing, so an object is not drawn until Setup is called.
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
        }

        public virtual void ReadNetworkInstanceInfo(InMessage msg)
        {
        }

        public virtual void WriteNetworkInstanceInfo(OutMessage om)
        {

        }

        public void CreateInNetwork()
        {
            // Only the server announces new objects. Clients and any other role return without
            // sending.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server)
                return;

            OutMessage om = Program.game._Network_CreateMessage();
            // Field order is id, type as ushort, X, Y, virtual height, collider layer, then
            // subclass data. The receiver depends on this order.
            om.Write((byte)Game1.GameMessageIdentifier.DynamicEnvironmentGeneration);
            om.Write(this.iID);
            om.Write((ushort)enType);
            om.Write(xTransform.v2Pos.X);
            om.Write(xTransform.v2Pos.Y);
            om.Write(xRenderComponent.fVirtualHeight);
            om.Write(xCollisionComponent.ibitCurrentColliderLayer);
            WriteNetworkInstanceInfo(om);
            // Reliable ordered delivery on channel 10 keeps the message from being lost or
            // reordered against others on that channel.
            Program.game._Network_SendMessage(om, 10, NetDeliveryMethod.ReliableOrdered);
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            Game1 game = Program.GetTheGame();
            //interplay through VFX
            if (this.enHitEffect != SortedAnimated.SortedAnimatedEffects.None)
                game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, this.enHitEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            // Destruction is only flagged here. Removal happens wherever bToBeDestroyed is
            // processed.
            if (this.bDestroyOnHit)
                this.bToBeDestroyed = true;
        }

        public override IEntity GetTrueOwner()
        {
            return this;
        }

        public virtual void OnDestroy()
        {

        }

        public void SendNetworkInstruction(params float[] p_af)
        {
            // The flag passed to the send helper is false here and true in the cutscene variant.
            // Both variants send nothing while network messages are disabled.
            if (this.bNetworkMessagesEnabled)
                Program.GetTheGame()._DynamicEnvironment_SendOnNetworkEvent(this.iID, false, p_af);
        }

        public void SendNetworkInstruction_ThroughCutscene(params float[] p_af)
        {
            if (this.bNetworkMessagesEnabled)
                Program.GetTheGame()._DynamicEnvironment_SendOnNetworkEvent(this.iID, true, p_af);
        }

        public virtual void OnNetworkInstruction(params float[] p_af)
        {
        }

        public OutMessage CreateMessage()
        {
            OutMessage om = Program.game._Network_CreateMessage();
            om.Write((byte)Game1.GameMessageIdentifier.DynamicEnvironmentAdvancedCommunication);
            om.Write((byte)0);              //deliver it to DE manager to be passed to the object
            om.Write(this.iID);
            return om;
        }

        public void SendMessage(OutMessage om)
        {
            Game1 game = Program.GetTheGame();
            // Server and client send identically on channel 13. Any other role sends nothing.
            if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                game._Network_SendMessage(om, 13, NetDeliveryMethod.ReliableOrdered);
            else if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                game._Network_SendMessage(om, 13, NetDeliveryMethod.ReliableOrdered);
        }

        public virtual void OnAdvancedNetworkMessage(InMessage msg)
        {

        }

        public void DisableNetwork()
        {
            // The animation flag is inverted in meaning, so disabling sets it to true while the
            // other two are set to false.
            this.bNetworkSynchEnabled = false;
            this.bNetworkMessagesEnabled = false;
            this.bNetworkAnimationSynchDisabled = true;
        }

        #endregion
    }
}
