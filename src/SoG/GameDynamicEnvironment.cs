/*
 * Two slime prisons that hold a player in place until the player breaks out. The green prison
 * lasts at most 400 server ticks and the red one at most 450. SetPlayer binds a prison to a
 * player, puts that player into animations 70 to 72 and, for the local player, makes the prison
 * the game's stolen-input handler; the server also broadcasts the binding. On the server, Update
 * drains the prison's HP each tick and ends the prison on timeout, at zero HP, or as soon as the
 * player loses HP. Presses, attacks and client requests all go through Shake, which removes HP
 * behind a cooldown and spawns particles; the server mirrors each successful shake to clients as
 * network instruction 1, and OnDestroy sends instruction 0 so clients drop their copy.
 */
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Green prison. RedSlimePrison below repeats the same logic with a 450-tick limit and red
    /// particles and end effect.
    /// </summary>
    public class SlimePrison : DynamicEnvironment, ICanHazInput_ReleaseOnZone
    {
        /// <summary>
        /// Assigned only in SetPlayer. Update, Shake, ProcessInput and OnDestroy all dereference
        /// it, so SetPlayer must run before any of them.
        /// </summary>
        public PlayerEntity xStuckPlayer;
        /// <summary>
        /// Ticks since the prison started. Update advances it only when not a client, so it drives
        /// both the timeout and the Shake cooldown on the server.
        /// </summary>
        public int iCounter = 0;
        /// <summary>
        /// The captured player's HP at the moment of capture. Update releases the player as soon as
        /// their HP falls below this value.
        /// </summary>
        public int iHpAtStartLol = 0;

        /// <summary>
        /// The iCounter value at the last successful shake. Because it starts at 0, the first
        /// server shake needs iCounter of at least 31.
        /// </summary>
        public int iCounterAtLastShake = 0;
        public int iShakeCountDown = 0;

        public SlimePrison()
        {
        }

        /// <summary>
        /// Binds the prison to xEntity. On clients this is reached from OnAdvancedNetworkMessage;
        /// on the server it is called directly.
        /// </summary>
        public void SetPlayer(PlayerEntity xEntity)
        {
            // If one of animations 70 to 72 is already playing, it is left alone so it does not
            // restart.
            if (!Utility.IsWithinRange(xEntity.xRenderComponent.iActiveAnimation, 70, 72))
            {
                xEntity.xRenderComponent.SwitchAnimation(70, Animation.CancelOptions.IgnoreIfPlaying);
            }
            // This snapshot is compared against the player's live HP in Update; any later loss of
            // HP ends the prison.
            iHpAtStartLol = xEntity.xBaseStats.iHP;
            xStuckPlayer = xEntity;
            xEntity.bShieldUp = false;
            xEntity.bIsPushing = false;
            // Only the local player's input is taken over. ProcessInput and OnDestroy give it
            // back.
            if (xEntity == Program.game.xLocalPlayer.xEntity)
            {
                Program.game.xStolenInput = this;
            }
            // Only the server broadcasts the binding. It writes the message type, this object's
            // iID, the owner's connection identifier and the object type, in that order.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                //send dat info
                OutMessage xMessage = Program.game._Network_CreateMessage();
                xMessage.Write((byte)NetworkMessageType.CreateWithParent);
                xMessage.Write(iID);
                xMessage.Write(xEntity.Owner.iConnectionIdentifier);
                xMessage.Write((ushort)enType);

                //Send the instanciation in a backwards compatible way!!
                Program.game._Network_SendMessage(xMessage, 13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// Server-authoritative timer. Clients return at once and end only when the server sends
        /// instruction 0 from OnDestroy.
        /// </summary>
        public override void Update()
        {
            Game1 xGame = Program.GetTheGame();
            if (bToBeDestroyed || xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            iCounter++;
            // The prison's own HP doubles as a lifetime: it loses 1 per tick on top of shake and
            // hit damage.
            xBaseStats.iHP--;
            // Ends on whichever limit comes first. For example, a prison with 300 HP and no
            // shaking reaches 0 HP on tick 300, before the 400-tick limit.
            if (xBaseStats.iHP <= 0 || iCounter >= 400)
            {
                bToBeDestroyed = true;
                if (xGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Moves the stuck player out of the captured animations into animation 2.
                    xStuckPlayer.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        // The host's own player needs no message. For a remote player, the owner's
                        // machine is told to change the animation as well.
                        if (xStuckPlayer != xGame.xLocalPlayer.xEntity)
                        {
                            OutMessage xMessage = Program.game._Network_CreateMessage();
                            xMessage.Write(NetworkMessage.MessageTypes.PlayerCutsceneAnimationChange);
                            xMessage.Write((ushort)SimpleMessageAction.PlayerImpulse);
                            xGame._Network_SendMessage(xMessage, xStuckPlayer.Owner, 13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                }
            }
            else if (iHpAtStartLol > xStuckPlayer.xBaseStats.iHP)
            {
                // This early release only sets the flag; it skips the animation switch and the
                // message that the branch above sends.
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Ends the prison immediately when the game state is interrupted and resets the player as
        /// a timeout does. The message to a remote owner begins with the CUTSCENEIMMUNE value.
        /// </summary>
        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
            Game1 xGame = Program.GetTheGame();
            bToBeDestroyed = true;
            if (xGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xStuckPlayer.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    if (xStuckPlayer != xGame.xLocalPlayer.xEntity)
                    {
                        OutMessage xMessage = xGame._Network_CreateMessage();
                        xMessage.Write(NetworkHelperInterface.CUTSCENEIMMUNE);
                        xMessage.Write(NetworkMessage.MessageTypes.PlayerCutsceneAnimationChange);
                        xMessage.Write((ushort)SimpleMessageAction.PlayerImpulse);
                        xGame._Network_SendMessage(xMessage, xStuckPlayer.Owner, 13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        /// <summary>
        /// The first byte is a sub-type. Value 0 means a capture notice followed by a player key on
        /// clients, and a shake request on the server.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte b = msg.ReadByte();
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (b == 0)
                {
                    long id = msg.ReadInt64();
                    // A capture notice naming a key missing from dixPlayers is dropped without
                    // binding anyone.
                    if (!Program.game.dixPlayers.ContainsKey(id))
                    {
                        return;
                    }
                    SetPlayer(Program.game.dixPlayers[id].xEntity);
                }
            }
            else                        //Sent from client, so only server will receive this
            {
                // The server applies the client's request through its own cooldown and mirrors it
                // to clients only when Shake returns true.
                if (b == 0 && Shake())
                {
                    SendNetworkInstruction(new float[] { 1f });
                }
            }
        }

        /// <summary>
        /// Instruction codes: 0 destroys the prison, 1 plays a shake, 2 removes 100 HP. Any other
        /// value does nothing.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0f)
            {
                bToBeDestroyed = true;
            }
            else if (p_af[0] == 1f)
            {
                Shake();
            }
            else if (p_af[0] == 2f)
            {
                xBaseStats.iHP -= 100;
            }
        }

        /// <summary>
        /// Each hit first tries a shake, then removes 50 + 50 * (breaking power + 1) HP. Breaking
        /// power 0 costs 100 HP and 2 costs 200, plus 40 more if the shake passed its cooldown.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (Shake())
            {
                SendNetworkInstruction(new float[] { 1f });
            }
            xBaseStats.iHP -= 50 + (50 * (xAtPhase.xStats.iBreakingPower + 1));
        }

        /// <summary>
        /// Receives the local player's input while this prison is the stolen-input handler. A press
        /// of Attack or any direction becomes a shake attempt.
        /// </summary>
        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            // If the prison is gone from the entity registry, or its iID now maps to another
            // object, this stale handler gives input back and restores the player's animation
            // itself.
            if (!Program.game.xEntityMaster.dixDynamicEnvironment.ContainsKey(iID) || Program.game.xEntityMaster.dixDynamicEnvironment[iID] != this)
            {
                Program.game.xStolenInput = null;
                if (Utility.IsWithinRange(xStuckPlayer.xRenderComponent.iActiveAnimation, 70, 72))
                {
                    xStuckPlayer.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                }
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Stolen input lost in spacetime");
                }
                return;
            }
            if (CAS.PlayingReplay != null)
            {
                CAS.PlayingReplay.UpdatePlayback(xMenuInput, true);
            }
            // Any one of these five presses counts as a single shake attempt; several presses in
            // the same call still make only one attempt.
            if (xMenuInput.Attack.bPressed || xMenuInput.Left.bPressed || xMenuInput.Up.bPressed || xMenuInput.Down.bPressed || xMenuInput.Right.bPressed)
            {
                if (CAS.RecordingReplay != null)
                {
                    CAS.RecordingReplay.RecordActionButtonPressed();
                }
                // Clients only ask the server, which runs Shake and mirrors it back as instruction
                // 1. Returning here means UpdateRecording is skipped for this call.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    OutMessage xMessage = CreateMessage();
                    xMessage.Write((byte)0);
                    SendMessage(xMessage);
                    return;
                }
                else
                {
                    if (Shake())
                    {
                        SendNetworkInstruction(new float[] { 1f });
                    }
                }
            }
            if (CAS.RecordingReplay != null)
            {
                CAS.RecordingReplay.UpdateRecording();
            }
        }

        /// <summary>
        /// Returns true when a shake happened. A shake costs the prison 40 HP, restarts the
        /// cooldown, plays animation 72 on the player and throws six particles.
        /// </summary>
        public bool Shake()
        {
            if (bToBeDestroyed)
            {
                return false;
            }
            // Cooldown check. With the last shake at tick 100, tick 130 fails (100 < 100 is false)
            // and tick 131 passes, so server shakes are at least 31 ticks apart. Clients skip the
            // check; the server sends instruction 1 only after its own check passed.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client || iCounterAtLastShake < (iCounter - 30))
            {
                xBaseStats.iHP -= 40;
                iCounterAtLastShake = iCounter;
                iShakeCountDown = 10;
                xStuckPlayer.xRenderComponent.SwitchAnimation(72, Animation.CancelOptions.IgnoreIfPlaying);
                System.Random ran = Program.GetTheGame().randomInVisual;
                Vector2 spawnpos = xTransform.v2Pos;
                for (int i = 0; i < 6; i++)
                {
                    // Each component is uniform in [-1, 1), so directions are random but not
                    // evenly spread over angles. The zero check keeps Normalize from receiving a
                    // zero vector.
                    Vector2 dir = new Vector2(-1 + ((float)ran.NextDouble() * 2), -1 + ((float)ran.NextDouble() * 2));
                    if (dir == Vector2.Zero)
                    {
                        dir = new Vector2(1, 0);
                    }
                    dir.Normalize();
                    // One draw n sets two values. For n = 0.5 the integer argument is 35 + 12 = 47
                    // (range 35 to 59) and the time warp is 1.0 (range 0.7 to 1.3). The speed
                    // factor uses a separate draw and lies between 0.5 and 2.5.
                    float nextdouble = (float)ran.NextDouble();
                    SortedAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(spawnpos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, dir * (0.5f + ((float)Program.GetTheGame().randomInVisual.NextDouble() * 2f)), 35 + (int)(25 * nextdouble), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                    // Lifts each particle by the prison's own virtual height.
                    xEffect.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                    ((AnimatedRenderComponent)xEffect.xRenderComponent).fAnimationTimeWarp = 0.7f + (nextdouble * 0.6f);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Releases input only while this prison still holds it, so a handler set since then is not
        /// cleared.
        /// </summary>
        public override void OnDestroy()
        {
            if (Program.game.xStolenInput == this)
            {
                Program.game.xStolenInput = null;
            }
            // Restores the player only if a captured animation is still playing. A player already
            // switched to animation 2 by a timeout or interrupt is not restarted.
            if (Utility.IsWithinRange(xStuckPlayer.xRenderComponent.iActiveAnimation, 70, 72))
            {
                xStuckPlayer.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
            }
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.GreenSlimePrisonEnd, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // A new float[1] holds 0f, which is instruction 0 and makes clients destroy their
            // copy.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                float[] af = new float[1];
                SendNetworkInstruction(af);
            }
        }
    }

    /// <summary>
    /// Same mechanics as SlimePrison, with a 450-tick limit and red particles and end effect. Keep
    /// the two classes in step when changing shared behaviour.
    /// </summary>
    public class RedSlimePrison : DynamicEnvironment, ICanHazInput_ReleaseOnZone
    {
        public PlayerEntity xStuckPlayer;
        public int iCounter = 0;
        public int iHpAtStartLol = 0;

        public int iCounterAtLastShake = 0;
        public int iShakeCountDown = 0;

        public RedSlimePrison()
        {
        }

        /// <summary>
        /// Same capture as SlimePrison.SetPlayer, including the server broadcast of the binding.
        /// </summary>
        public void SetPlayer(PlayerEntity xEntity)
        {
            if (!Utility.IsWithinRange(xEntity.xRenderComponent.iActiveAnimation, 70, 72))
            {
                xEntity.xRenderComponent.SwitchAnimation(70, Animation.CancelOptions.IgnoreIfPlaying);
            }
            iHpAtStartLol = xEntity.xBaseStats.iHP;
            xStuckPlayer = xEntity;
            xEntity.bShieldUp = false;
            xEntity.bIsPushing = false;
            if (xEntity == Program.game.xLocalPlayer.xEntity)
            {
                Program.game.xStolenInput = this;
            }
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                //send dat info
                OutMessage xMessage = Program.game._Network_CreateMessage();
                xMessage.Write((byte)NetworkMessageType.CreateWithParent);
                xMessage.Write(iID);
                xMessage.Write(xEntity.Owner.iConnectionIdentifier);
                xMessage.Write((ushort)enType);

                //Send the instanciation in a backwards compatible way!!
                Program.game._Network_SendMessage(xMessage, 13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }

        public override void Update()
        {
            Game1 xGame = Program.GetTheGame();
            if (bToBeDestroyed || xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            iCounter++;
            xBaseStats.iHP--;
            // 450-tick cap. A prison with 500 HP and no damage ends at tick 450; one with 300 HP
            // ends at tick 300.
            if (xBaseStats.iHP <= 0 || iCounter >= 450)
            {
                bToBeDestroyed = true;
                if (xGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xStuckPlayer.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        if (xStuckPlayer != xGame.xLocalPlayer.xEntity)
                        {
                            OutMessage xMessage = Program.game._Network_CreateMessage();
                            xMessage.Write(NetworkMessage.MessageTypes.PlayerCutsceneAnimationChange);
                            xMessage.Write((ushort)SimpleMessageAction.PlayerImpulse);
                            xGame._Network_SendMessage(xMessage, xStuckPlayer.Owner, 13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                }
            }
            else if (iHpAtStartLol > xStuckPlayer.xBaseStats.iHP)
            {
                // Any HP the player lost since capture releases them early.
                bToBeDestroyed = true;
            }
        }

        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
            Game1 xGame = Program.GetTheGame();
            bToBeDestroyed = true;
            if (xGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xStuckPlayer.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    if (xStuckPlayer != xGame.xLocalPlayer.xEntity)
                    {
                        OutMessage xMessage = xGame._Network_CreateMessage();
                        xMessage.Write(NetworkHelperInterface.CUTSCENEIMMUNE);
                        xMessage.Write(NetworkMessage.MessageTypes.PlayerCutsceneAnimationChange);
                        xMessage.Write((ushort)SimpleMessageAction.PlayerImpulse);
                        xGame._Network_SendMessage(xMessage, xStuckPlayer.Owner, 13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        /// <summary>
        /// Same instruction codes as the green prison: 0 destroys, 1 shakes, 2 removes 100 HP.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0f)
            {
                bToBeDestroyed = true;
            }
            else if (p_af[0] == 1f)
            {
                Shake();
            }
            else if (p_af[0] == 2f)
            {
                xBaseStats.iHP -= 100;
            }
        }

        /// <summary>
        /// Same sub-type handling as the green prison: a capture notice on clients, a
        /// cooldown-checked shake request on the server.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte b = msg.ReadByte();
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (b == 0)
                {
                    long id = msg.ReadInt64();
                    if (!Program.game.dixPlayers.ContainsKey(id))
                    {
                        return;
                    }
                    SetPlayer(Program.game.dixPlayers[id].xEntity);
                }
            }
            else                        //Sent from client, so only server will receive this
            {
                if (b == 0 && Shake())
                {
                    SendNetworkInstruction(new float[] { 1f });
                }
            }
        }

        /// <summary>
        /// Same hit cost as the green prison. Breaking power 1 removes 50 + 100 = 150 HP, plus 40
        /// if the shake passed.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (Shake())
            {
                SendNetworkInstruction(new float[] { 1f });
            }
            xBaseStats.iHP -= 50 + (50 * (xAtPhase.xStats.iBreakingPower + 1));
        }

        /// <summary>
        /// Same input handling as SlimePrison.ProcessInput, including the stale-handler check.
        /// </summary>
        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            if (!Program.game.xEntityMaster.dixDynamicEnvironment.ContainsKey(iID) || Program.game.xEntityMaster.dixDynamicEnvironment[iID] != this)
            {
                Program.game.xStolenInput = null;
                if (Utility.IsWithinRange(xStuckPlayer.xRenderComponent.iActiveAnimation, 70, 72))
                {
                    xStuckPlayer.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                }
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Stolen input lost in spacetime");
                }
                return;
            }
            if (CAS.PlayingReplay != null)
            {
                CAS.PlayingReplay.UpdatePlayback(xMenuInput, true);
            }
            if (xMenuInput.Attack.bPressed || xMenuInput.Left.bPressed || xMenuInput.Up.bPressed || xMenuInput.Down.bPressed || xMenuInput.Right.bPressed)
            {
                if (CAS.RecordingReplay != null)
                {
                    CAS.RecordingReplay.RecordActionButtonPressed();
                }
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    OutMessage xMessage = CreateMessage();
                    xMessage.Write((byte)0);
                    SendMessage(xMessage);
                    return;
                }
                else
                {
                    if (Shake())
                    {
                        SendNetworkInstruction(new float[] { 1f });
                    }
                }
            }
            if (CAS.RecordingReplay != null)
            {
                CAS.RecordingReplay.UpdateRecording();
            }
        }

        /// <summary>
        /// Same 31-tick server cooldown and 40 HP cost as the green prison; only the particle type
        /// differs.
        /// </summary>
        public bool Shake()
        {
            if (bToBeDestroyed)
            {
                return false;
            }
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client || iCounterAtLastShake < (iCounter - 30))
            {
                xBaseStats.iHP -= 40;
                iCounterAtLastShake = iCounter;
                iShakeCountDown = 10;
                xStuckPlayer.xRenderComponent.SwitchAnimation(72, Animation.CancelOptions.IgnoreIfPlaying);
                for (int i = 0; i < 6; i++)
                {
                    System.Random ran = Program.GetTheGame().randomInVisual;
                    Vector2 spawnpos = xTransform.v2Pos;
                    Vector2 dir = new Vector2(-1 + ((float)ran.NextDouble() * 2), -1 + ((float)ran.NextDouble() * 2));
                    if (dir == Vector2.Zero)
                    {
                        dir = new Vector2(1, 0);
                    }
                    dir.Normalize();
                    float nextdouble = (float)ran.NextDouble();
                    SortedAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(spawnpos, SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle, dir * (0.5f + ((float)Program.GetTheGame().randomInVisual.NextDouble() * 2f)), 35 + (int)(25 * nextdouble), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                    xEffect.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                    ((AnimatedRenderComponent)xEffect.xRenderComponent).fAnimationTimeWarp = 0.7f + (nextdouble * 0.6f);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same teardown as the green prison, with the red end effect. The server still sends
        /// instruction 0.
        /// </summary>
        public override void OnDestroy()
        {
            if (Program.game.xStolenInput == this)
            {
                Program.game.xStolenInput = null;
            }
            if (Utility.IsWithinRange(xStuckPlayer.xRenderComponent.iActiveAnimation, 70, 72))
            {
                xStuckPlayer.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
            }
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.RedSlimePrisonEnd, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                float[] af = new float[1];
                SendNetworkInstruction(af);
            }
        }
    }
}
