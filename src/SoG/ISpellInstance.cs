/*
 * Defines the base type for live spell objects and how they are synchronised over the network.
 * Each instance carries a numeric id, a power level, an owner and a set of network flags. The
 * server pushes instructions to every remote initialised player with SendClientInstruction or its
 * cutscene variant. A client asks the server through SendServerRequest. Both sides receive through
 * the virtual OnClientRequest and InstructionsFromServer hooks, which subclasses fill in. Clients
 * also count down an optional destroy timer in ClientUpdate, and UpdatePosition eases the local
 * position toward the server's.
 */
using Microsoft.Xna.Framework;

namespace SoG;

public class ISpellInstance : IEntity
{
    public enum SubType : byte
    {
        Generic,
        Summon,
        Ridiculon
    }

    /// <summary>
    /// Starts at the top of the ushort range; this type only declares it and never reads or changes
    /// it.
    /// </summary>
    public static ushort iIDPool = 65535;

    /// <summary>
    /// Written into every instruction and request message, so the receiving side can find the
    /// matching instance.
    /// </summary>
    public ushort iID;

    public int iPowerLevel = 1;

    public SpellCodex.SpellTypes enType;

    public AnimatedRenderComponent xRenderComponent;

    public bool bCastFromPerfectStance;

    public bool bAutoDestructInNetwork = true;

    public bool bSendNetworkUpdates = true;

    public bool bSendNetworkInstructions = true;

    public bool bSendOwnerID;

    public bool bSendOwnerAsWorldActor;

    public bool bDidHitMonster;

    /// <summary>
    /// Starts empty rather than null, so code that reads the length sees zero.
    /// </summary>
    public float[] afInitParams = new float[0];

    public bool bPersistent;

    /// <summary>
    /// Selects the priority spell channel instead of the normal one in SendClientInstruction.
    /// </summary>
    public bool bPriority;

    public byte byTemporaryClientID;

    public bool bClientIsOwner;

    public bool bSurviveCutscenes;

    public IEntity xSpellOwner;

    public SubType enSubType;

    /// <summary>
    /// -1 means no countdown is running; see ClientUpdate.
    /// </summary>
    public int iDestroyTimer = -1;

    public ISpellInstance()
    {
        enEntityType = EntityType.Spell;
    }

    public void DisableNetwork()
    {
        // Turns off auto-destruct, updates and instructions together; bSendOwnerID and
        // bSendOwnerAsWorldActor are left unchanged.
        bAutoDestructInNetwork = (bSendNetworkInstructions = (bSendNetworkUpdates = false));
    }

    public static float GetArPenForCharge(int iChargeLevel)
    {
        // Levels 2 and 3 have their own tuned values, and level 1 gets none. Every other level,
        // including 0 or 5, falls through to the level-4 value.
        if (iChargeLevel == 1)
        {
            return 0f;
        }
        if (iChargeLevel == 2)
        {
            return SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
        }
        if (iChargeLevel == 3)
        {
            return SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
        }
        return SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
    }

    public virtual void ClientUpdate()
    {
        // Counts down only while the timer is positive. After DestroyIn(3), the third call reaches
        // 0 and flags the spell. DestroyIn(0) or a negative value never fires.
        if (iDestroyTimer > 0)
        {
            iDestroyTimer--;
            if (iDestroyTimer == 0)
            {
                bToBeDestroyed = true;
            }
        }
    }

    public virtual void RefreshPersistent()
    {
    }

    public void DestroyIn(int iFrameUpdates)
    {
        iDestroyTimer = iFrameUpdates;
    }

    public override IEntity GetTrueOwner()
    {
        // A spell with no owner is its own root. Otherwise the lookup is passed to the owner, so
        // chains of spells resolve to whatever the owner reports.
        if (xSpellOwner == null)
        {
            return this;
        }
        return xSpellOwner.GetTrueOwner();
    }

    public virtual void Update()
    {
    }

    public virtual void OnClientRequest(byte byInstructionID, params float[] afParams)
    {
    }

    public virtual void InstructionsFromServer(byte byInstructionID, params float[] afParams)
    {
    }

    protected void SendClientInstruction(byte byInstructionID, params float[] afParams)
    {
        Game1 gameInstance = Program.GetTheGame();
        // Only the server sends instructions, and only while instructions are enabled. On a client
        // or in single player this does nothing.
        if (!bSendNetworkInstructions || gameInstance.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
        {
            return;
        }
        foreach (PlayerView value in gameInstance.dixPlayers.Values)
        {
            // Skips the host's own view and players still joining, since neither should receive
            // per-spell messages.
            if (value != gameInstance.xLocalPlayer && value.bInitializedToServer)
            {
                OutMessage outMessage = Program.game._Network_CreateMessage();
                // Message layout: header byte, spell id, instruction id, parameter count as a
                // byte, then each float in order. The receiver reads the floats back using that
                // count.
                outMessage.Write((byte)62);
                outMessage.Write(iID);
                outMessage.Write(byInstructionID);
                outMessage.Write((byte)afParams.Length);
                for (int i = 0; i < afParams.Length; i++)
                {
                    outMessage.Write(afParams[i]);
                }
                if (!bPriority)
                {
                    gameInstance._Network_SendMessage(outMessage, value, SequenceChannel.Spells_14, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
                else
                {
                    gameInstance._Network_SendMessage(outMessage, value, SequenceChannel.PrioritySpells_20, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
            }
        }
    }

    protected void SendClientInstruction_ThroughCutscene(byte byInstructionID, params float[] afParams)
    {
        Game1 gameInstance = Program.GetTheGame();
        if (!bSendNetworkInstructions || gameInstance.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
        {
            return;
        }
        foreach (PlayerView value in gameInstance.dixPlayers.Values)
        {
            if (value != gameInstance.xLocalPlayer && value.bInitializedToServer)
            {
                OutMessage outMessage = Program.game._Network_CreateMessage();
                // Same layout as SendClientInstruction with one extra leading byte. It always goes
                // on channel 14 and ignores bPriority.
                outMessage.Write((byte)253);
                outMessage.Write((byte)62);
                outMessage.Write(iID);
                outMessage.Write(byInstructionID);
                outMessage.Write((byte)afParams.Length);
                for (int i = 0; i < afParams.Length; i++)
                {
                    outMessage.Write(afParams[i]);
                }
                gameInstance._Network_SendMessage(outMessage, value, 14, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }
    }

    protected void SendServerRequest(byte byInstructionID, params float[] afParams)
    {
        Game1 gameInstance = Program.GetTheGame();
        // Only a client sends requests, and it sends to the server with the same framing as the
        // cutscene variant. bSendNetworkInstructions is not checked here.
        if (gameInstance.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
        {
            return;
        }
        OutMessage outMessage = Program.game._Network_CreateMessage();
        outMessage.Write((byte)253);
        outMessage.Write((byte)62);
        outMessage.Write(iID);
        outMessage.Write(byInstructionID);
        outMessage.Write((byte)afParams.Length);
        for (int i = 0; i < afParams.Length; i++)
        {
            outMessage.Write(afParams[i]);
        }
        gameInstance._Network_SendMessage(outMessage, 14, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
    }

    public virtual void Init(InMessage msg, params float[] p_afInitFloats)
    {
    }

    public virtual void UpdatePosition()
    {
        // Correction runs only when the positions differ and no smooth push is in progress. DoPush
        // still runs every call.
        if (xTransform.v2ServerPos != xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero)
        {
            float num = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);
            // Under 3 units the position snaps to the server's. Otherwise the lerp factor is
            // step/distance, so it moves a fixed step. At 6 units away, 3/6 moves it 3 units; at
            // 20 units away, 4.5/20 moves it 4.5 units.
            if (num < 3f)
            {
                xTransform.v2Pos = xTransform.v2ServerPos;
            }
            else if (num < 10f)
            {
                xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, 3f / num);
            }
            else
            {
                xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, 4.5f / num);
            }
        }
        xTransform.DoPush(1f);
    }

    public virtual void OnDestroy()
    {
        bToBeDestroyed = true;
    }
}
