/*
 * Decodes one special-tactics network message: it reads a leading type byte, then in a chain of if
 * blocks reads that type's payload and applies it to local game state. The changes include visual
 * effects on players and enemies, status effects, money and items, flags, roguelike session data,
 * pet eggs, aquarium contents, replays and arena challenges. Each branch reads its fields in a
 * fixed order that must match what the sender wrote, because nothing in the stream marks field
 * boundaries. Players are found by 64-bit connection identifier in dixPlayers or by server player
 * number through _Player_GetPlayerViewByNumber, and enemies by 16-bit ID in dixEnemyList; a failed
 * lookup usually ends the branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Microsoft.Xna.Framework;

using Lidgren.Network;
using System.Resources;

namespace SoG
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Handles one message per call. Most branches return when done. Those without a return
        /// fall through the remaining checks, which cannot match because byType never changes after
        /// it is read. Type values with no branch here, such as 6, 19 or 26, leave the payload
        /// unread and change nothing.
        /// </summary>
        public void _Network_ParseMessage_SpecialTactics(InMessage msg)
        {
            // The first byte of the payload selects the branch; every later read depends on it.
            byte byType = msg.ReadByte();

            if (byType == 0)//more than half of all
            {
                // A count byte followed by that many 64-bit player identifiers.
                byte byAmount = msg.ReadByte();
                for (int i = 0; i < byAmount; i++)
                {
                    // The identifier is read before the lookup, so an unknown player still
                    // consumes its 8 bytes and the next iteration starts at the right place in the
                    // stream.
                    long iID = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(iID)) { continue; }
                    PlayerView xGuy = dixPlayers[iID];

                    // The heal-pillar animation is created at the origin; the next two lines
                    // attach it to the player's render component and share the player's transform,
                    // so it follows the player as they move.
                    SortedAnimated xAnim = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarFront, RenderMaster.SubRenderLayer.Unregistered));
                    xAnim.xParentRC = xGuy.xEntity.xRenderComponent;
                    xAnim.xRenderComponent.xTransform = xGuy.xEntity.xTransform;
                }

                return;
            }

            if (byType == 1)//freeze extra
            {
                // Enemy IDs are 16-bit here, unlike the 64-bit player identifiers.
                ushort iID = msg.ReadUInt16();
                ushort duration = msg.ReadUInt16();
                if (!dixEnemyList.ContainsKey(iID)) { return; }

                BaseStats stats = dixEnemyList[iID].xBaseStats;

                // The freeze visual shares the enemy's transform and is drawn one unit of virtual
                // height above the enemy, so it tracks the enemy and sorts in front of it.
                IEffect freeze = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects._StatusEffects_Freeze_Small, RenderMaster.SubRenderLayer.Unregistered));
                freeze.xRenderComponent.xTransform = dixEnemyList[iID].xTransform;
                freeze.xRenderComponent.fVirtualHeight = dixEnemyList[iID].xRenderComponent.fVirtualHeight + 1;

                // The watcher is given both the effect and the enemy's stats with the player-only
                // freeze source, tying the visual to that status on the enemy.
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.EffectAndBaseStatWrapper(freeze, stats,
                    BaseStats.StatusEffectSource.Freeze_PLAYERONLY), true);


                return;
            }

            if (byType == 2)//remove freeze extra
            {
                // Both fields are read even though the branch then only checks that the enemy
                // exists.
                ushort iID = msg.ReadUInt16();
                ushort duration = msg.ReadUInt16();
                if (!dixEnemyList.ContainsKey(iID)) { return; }

                BaseStats stats = dixEnemyList[iID].xBaseStats;

                return;
            }

            if (byType == 3)//enable sace
            {
                // Sets the local player's base max HP to 10. The chained assignment below first
                // sets current EP to 10 and then max EP to that same value.
                this.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = 10;
                this.xLocalPlayer.xEntity.xBaseStats.iMaxEP = this.xLocalPlayer.xEntity.xBaseStats.iEP = 10;
                return;
            }

            if (byType == 4)//more than half of all, but DEF buff GIVEN out
            {
                // Same payload layout as type 0: a count byte and that many player identifiers,
                // each read before the lookup so skipped players keep the stream aligned.
                byte byAmount = msg.ReadByte();
                for (int i = 0; i < byAmount; i++)
                {
                    long iID = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(iID)) { continue; }
                    PlayerView xGuy = dixPlayers[iID];

                    SortedAnimated xAnim = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                        SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BuffDEF_FortifyCast,RenderMaster.SubRenderLayer.Unregistered));
                    xAnim.xParentRC = xGuy.xEntity.xRenderComponent;
                    xAnim.xRenderComponent.xTransform = xGuy.xEntity.xTransform;


                    // Every listed player also receives the status effect tied to this bonus, with
                    // 900 as the duration argument.
                    xGuy.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.GrindstoneBonusOnMorethanHalf, 
                        900);

                    // A new glow is built only when the player has none or the current one is
                    // inactive; an active glow is refreshed instead, so repeated buffs do not
                    // stack a second glow.
                    if (xGuy.xEntity.xRenderComponent.xGlow == null || !xGuy.xEntity.xRenderComponent.xGlow.bIsActive)
                    {
                        xGuy.xEntity.xRenderComponent.xGlow = new GlowParameters(Color.White,new Vector2(1f/150f,1f/150f),0.0f,
                            3, new float[] { 1f, 0.5f, 0.25f });
                        xGuy.xEntity.xRenderComponent.xGlow.SetExtraInfo(1f, 30, 30, 0.5f, 1.0f, 120);
                    }
                    else
                    {
                        xGuy.xEntity.xRenderComponent.xGlow.Refresh();
                    }

                }

                return;
            }

            if (byType == 5)//send phoenix heart usage
            {
                return;
            }

            if (byType == 7)//Mudborn King knockup
            {
                //find Enemy LOL
                ushort iRecv = msg.ReadUInt16();
                if (!dixEnemyList.ContainsKey(iRecv)) { return; }
                Enemy guy = dixEnemyList[iRecv];

                float send, theight;
                send = msg.ReadSingle();
                theight = msg.ReadSingle();
                // Payload after the enemy ID: two floats passed to the knockup watcher in the
                // order read.
                this._EntityMaster_AddWatcher(new Watchers.EnemyKnockupWatcher(guy,send,theight),true);
                //easy knockback!
                guy.xRenderComponent.SwitchAnimation((ushort)(guy.byAnimationDirection + 40000), Animation.CancelOptions.IgnoreIfPlaying);
                return;
            }

            if (byType == 8)
            {
                // A second byte selects the item effect; values other than 0 and 1 read nothing
                // more and fall through.
                byte byType2 = msg.ReadByte();
                if (byType2 == 0)//Star of YAnge
                {

                    // Count byte followed by that many player identifiers; each gets a haste cast
                    // animation attached to its render component and transform.
                    byte len = msg.ReadByte();
                    for (int i = 0; i < len; i++)
                    {
                        long iID = msg.ReadInt64();
                        if (!dixPlayers.ContainsKey(iID)) { continue; }
                        PlayerView xPlayerView = dixPlayers[iID];
                        SortedAnimated xAnim = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                            SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BuffSPD_HasteCast, RenderMaster.SubRenderLayer.Unregistered));
                        xAnim.xParentRC = xPlayerView.xEntity.xRenderComponent;
                        xAnim.xRenderComponent.xTransform = xPlayerView.xEntity.xTransform;

                    }

                    return;
                }

                if (byType2 == 1)//Party popper of Yay
                {
                    // The flag picks the burst size: 20 particles when set, 7 otherwise.
                    bool big = msg.ReadBoolean();
                    long id = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(id)) { return; }
                    PlayerEntity ent = dixPlayers[id].xEntity;

                    // Particles start 5 units below the player's position and are then nudged 5
                    // units toward the facing side for directions 1, 3 and 2; any other direction
                    // keeps the base point.
                    Vector2 dir = Utility.AnimationDirectionToVector2(ent.byAnimationDirection);
                    Vector2 orig = ent.xTransform.v2Pos + new Vector2(0, 5);
                    if (ent.byAnimationDirection == 1){orig.X += 5;}
                    else if (ent.byAnimationDirection == 3) { orig.X -= 5; }
                    else if (ent.byAnimationDirection == 2) { orig.Y -= 5; }
                    int quant = 7; if (big) { quant = 20; }
                    for(int i=0;i<quant;i++)
                    {

                        SortedAnimated.SortedAnimatedEffects effect = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Red;
                        // Next(5) yields 0 to 4: values 0 to 3 pick blue, green, pink or yellow,
                        // and 4 keeps the red default, so each colour has a one-in-five chance.
                        int n = CAS.RandomInVisual.Next(5);
                        if (n == 0) { effect = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Blue; }
                        if (n == 1) { effect = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Green; }
                        if (n == 2) { effect = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Pink; }
                        if (n == 3) { effect = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Yellow; }

                        // Each particle's direction is the facing vector rotated by a random
                        // offset between -0.9 and +0.9 (for example a draw of 0.5 gives 0.0,
                        // straight ahead).
                        Vector2 move = Utility.RotateDirectionVector(dir, -(0.9f) + ((float)CAS.RandomInVisual.NextDouble()) * 1.8f);
                        // Speed is 2.2 times a factor between 0.2 and 1.0, so each particle's
                        // initial velocity length is between 0.44 and 2.2 times the rotated
                        // direction's length.
                        _Effect_MovingAnimated anim = new _Effect_MovingAnimated(orig, effect,
                            move * 2.2f * (0.2f + 0.8f*((float)CAS.RandomInVisual.NextDouble())), 30, 5, 0.95f, RenderMaster.SubRenderLayer.Unregistered);
                        // Confetti takes the player's virtual height so it sorts at the same depth
                        // as the player.
                        Program.game._EffectMaster_AddEffect(anim).xRenderComponent.fVirtualHeight =
                            ent.xRenderComponent.fVirtualHeight;
                    }

                    return;
                }
            }

            if (byType == 9) //difichange
            {
                // The difficulty byte is stored before enemies are readjusted, since
                // _Enemy_AdjustForDifficultyForAll runs after it and the stored value is what the
                // adjustment can see.
                GameSessionData.iBaseDifficulty = msg.ReadByte();
                this._Enemy_AdjustForDifficultyForAll();

                // Only difficulty 3 is announced as "Hard"; every other value is reported as
                // "Normal" in chat.
                string diffstring = "Normal";
                if (GameSessionData.iBaseDifficulty == 3) { diffstring = "Hard"; }
                this.xNetworkInfo.xChatWindow.AddMessage(new ChatMessage("Server changed difficulty to "+diffstring),false);

            }
            if (byType == 10)//Long Bow of Go Pow
            {
                //kill arrow
                byte byType2 = msg.ReadByte();
                // Only sub-code 0 has an effect: the local player loses one arrow. Other sub-codes
                // are read and ignored.
                if (byType2 == 0)
                {
                    xLocalPlayer.xInventory.RemoveItem(ItemCodex.ItemTypes._Bow_Arrows, 1);
                }
            }

            if (byType == 11)
            {
                // The player is looked up first; the following byte picks one of four placements
                // of the chain-lightning cast effect.
                long iConnID = msg.ReadInt64();
                if (!dixPlayers.ContainsKey(iConnID)) { return; }
                PlayerView xPlayerView = dixPlayers[iConnID];
                byte wat = msg.ReadByte();

                // For sub-codes 1 to 3 the effect sits at the player's position with a per-code
                // offset, plays the animation with the same number as the code and is drawn 3
                // units above the player's virtual height.
                if (wat == 1)
                {
                    SortedAnimated fx1 = _EffectMaster_AddEffect(new SortedAnimated(xPlayerView.xEntity.xTransform.v2Pos,
                        SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ChainLightningCast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    fx1.xRenderComponent.v2OffsetRenderPos = new Vector2(3, -7f);
                    fx1.xRenderComponent.fVirtualHeight += xPlayerView.xEntity.xRenderComponent.fVirtualHeight;
                    (fx1.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    fx1.xRenderComponent.fVirtualHeight += 3;


                    return;
                }
                if (wat == 2)
                {
                    SortedAnimated fx1 = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xPlayerView.xEntity.xTransform.v2Pos,
                        SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ChainLightningCast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    fx1.xRenderComponent.v2OffsetRenderPos = new Vector2(-7, -8f);
                    fx1.xRenderComponent.fVirtualHeight += xPlayerView.xEntity.xRenderComponent.fVirtualHeight;
                    (fx1.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    fx1.xRenderComponent.fVirtualHeight += 3;

                    return;
                }
                if (wat == 3)
                {
                    SortedAnimated fx1 = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xPlayerView.xEntity.xTransform.v2Pos,
                        SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ChainLightningCast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    fx1.xRenderComponent.v2OffsetRenderPos = new Vector2(-3, -7f);
                    fx1.xRenderComponent.fVirtualHeight += xPlayerView.xEntity.xRenderComponent.fVirtualHeight;
                    (fx1.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    fx1.xRenderComponent.fVirtualHeight += 3;

                    return;
                }
                ///4
                {
                    SortedAnimated fx1 = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xPlayerView.xEntity.xTransform.v2Pos,
                        SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ChainLightningCast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    fx1.xRenderComponent.v2OffsetRenderPos = new Vector2(4, -11f);
                    fx1.xRenderComponent.fVirtualHeight += xPlayerView.xEntity.xRenderComponent.fVirtualHeight;
                    fx1.xRenderComponent.fVirtualHeight -= 2;
                    (fx1.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);

                    return;
                }


            }

            if (byType == 12)//update summon HP bars
            {
                // The spell type arrives as 16 bits, followed by the summon's HP as a float.
                SpellCodex.SpellTypes enID = (SpellCodex.SpellTypes)msg.ReadUInt16();
                float per = msg.ReadSingle();

                // A value of 2 or more removes the summon's bar; anything lower is stored as its
                // current value, for example 0.5 sets that summon's entry to 0.5.
                if (per >= 2)
                {
                    xLocalPlayer.xViewStats.denfHPOfSummons.Remove(enID);

                }
                else
                {
                    xLocalPlayer.xViewStats.denfHPOfSummons[enID] = per;
                }

                return;
            }
            if (byType == 13)
            {
                byte opcode = msg.ReadByte();
                // Opcode 0 sets the money of the player with the given identifier to the received
                // amount.
                if (opcode == 0)
                {
                    long iID = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(iID)) { return; }
                    int cash = msg.ReadInt32();
                    dixPlayers[iID].xInventory.SetMoney(cash);
                    return;
                }

                if (opcode == 1)
                {
                    //client recv, i loses money due to drop on de floor
                    _Network_SendMoney();
                    int cash = msg.ReadInt32();
                    if (dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                    {
                        dixPlayers[msg.iConnectionIdentifier].xInventory.SetMoney(cash);
                    }
                    return;
                }
                
            }
            if (byType == 14)//magic bomb canon my boy!
            {

                byte byType2 = msg.ReadByte();
                // Sub-code 0 spawns a bouncing bomb from ID, position, speed vector, a float and
                // two ints; sub-code 1 spawns the same object type set up to fall, with fixed
                // second argument 100.
                if (byType2 == 0)
                {
                    ushort id = msg.ReadUInt16();
                    Vector2 f = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                    Vector2 spd = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                    float cardinal = msg.ReadSingle();
                    int cc = msg.ReadInt32();
                    int bit = msg.ReadInt32();
                    DynamicEnvironmentCodex.ObjectTypes type = DynamicEnvironmentCodex.ObjectTypes._Spell_Bomb_Bounce;
                    // The dynamic environment created for this type is cast to Bomb so its bounce
                    // or fall parameters can be set.
                    Bomb bwomb = (Bomb)_EntityMaster_AddDynamicEnvironment(id, type, f, cardinal, cc);
                    bwomb.SetInfo_Bounce(spd, bit);

                    return;
                }
                if (byType2 == 1)
                {
                    ushort id = msg.ReadUInt16();
                    Vector2 f = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                    float cardinal = msg.ReadSingle();
                    int cc = msg.ReadInt32();
                    int rw = msg.ReadInt32();

                    DynamicEnvironmentCodex.ObjectTypes type = DynamicEnvironmentCodex.ObjectTypes._Spell_Bomb_Bounce;

                    Bomb bwomb = (Bomb)_EntityMaster_AddDynamicEnvironment(id, type, f, cardinal, cc);
                    bwomb.SetInfo_Fall(rw, 100);
                    return;
                }


            }
            if (byType == 15)
            {
                // Payload: centre position, collider radius, a 16-bit duration and a collision
                // layer bitmask.
                Vector2 orig = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                float rad = msg.ReadSingle();
                ushort dur = msg.ReadUInt16();
                int bits = msg.ReadInt32();

                SlipperySurface sli = (SlipperySurface)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._IceBlizzard_SlipperyAura, orig);
                // The debuff collider is a sphere of the received radius centred on the aura's own
                // transform, and it only collides on the layers in the received bitmask.
                sli.colDebuffCollider = new SphereCollider(rad, Vector2.Zero, sli.xTransform, 0, sli);
                sli.colDebuffCollider.ibitLayers = bits;

                // The aura's lifetime field is set to a fixed 30000 rather than the received
                // duration.
                sli.iDeath = 30000;

                return;
            }

            if (byType == 16)//tornado people
            {
                // Both the player and the active spell instance must exist locally; if either is
                // missing the branch returns and the shoot direction is never read.
                ushort auraID = msg.ReadUInt16();
                long server = msg.ReadInt64();
                if (!dixPlayers.ContainsKey(server)) { return; }
                PlayerEntity wind = dixPlayers[server].xEntity;
                ushort spellID = msg.ReadUInt16();
                if (!xEntityMaster.dixActiveSpellInstances.ContainsKey(spellID)) { return; }

                Vector2 shootDir = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                // The tornado object is placed at the player's current position and bound to that
                // player and spell before its shoot direction is set.
                TornadoedPlayer tor = (TornadoedPlayer)_EntityMaster_AddDynamicEnvironment(auraID, DynamicEnvironmentCodex.ObjectTypes._TornadoedPlayer, wind.xTransform.v2Pos, 0f, 1);
                tor.SetPlayer(wind, xEntityMaster.dixActiveSpellInstances[spellID]);
                tor.v2ShootDir = shootDir;

                return;
            }

            if (byType == 17)
            {
                // Only clients act on this; on other roles the payload is left unread. A client
                // also ignores emotes reported for its own local player.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    long identifier = msg.ReadInt64();
                    if (dixPlayers.ContainsKey(identifier))
                    {
                        PlayerView from = dixPlayers[identifier];
                        if (from == this.xLocalPlayer) { return; }

                        bool open = msg.ReadBoolean();
                        if (open) { from.xEntity.OpenBookEmote(); }
                        else { from.xEntity.CloseBookEmote(); }

                    }
                }
            }

            if (byType == 18)//Issued new quest, sync client
            {
                // If the player is unknown the branch returns before reading the item type and
                // duration.
                long recv = msg.ReadInt64();
                if (!dixPlayers.ContainsKey(recv)) {return;}
                ItemCodex.ItemTypes ico = (ItemCodex.ItemTypes)msg.ReadInt32();
                ushort duration = msg.ReadUInt16();
                // Starts the item-get display for that player with the received item and duration.
                this._Item_CreateItemGetWatcher(dixPlayers[recv], ico, duration, 0, false);
            }


            if (byType == 20)
            {
                // Payload: two positions and an ownership flag, passed straight to the
                // chain-lightning simulation with the electric-current effect.
                Vector2 posStart = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                Vector2 posCurr = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                bool playerOwned = msg.ReadBoolean();

                _Spells_ChainLightningInstance.SimulateEffect(posStart, posCurr, playerOwned, true, 0f,
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent);

            }

            if (byType == 21)//chandelier change
            {
                long recv = msg.ReadInt64();
                // Messages about unknown players or about the local player are ignored, so the
                // local shape is never overwritten from the network.
                if (!dixPlayers.ContainsKey(recv) || recv == xLocalPlayer.iConnectionIdentifier) { return; }

                byte shape = msg.ReadByte();
                this._Player_ChangePhaseShiftShape(dixPlayers[recv],shape);

            }

            if (byType == 22)//slime timer
            {
                // Every player except server player number 0 is moved to this position; SetBoth is
                // applied per player.
                Vector2 pos = msg.ReadVector2();

                foreach (PlayerView pv in this.dixPlayers.Values)
                {
                    if (pv.xEntity.byPlayerNumberOnServer == 0) { continue; }

                    pv.xEntity.xTransform.SetBoth(pos);
                }

            }

            if (byType == 23)//pvp mode local
            {
                // A single flag switches PvP on or off in the attack phase collection.
                bool bPvP = msg.ReadBoolean();
                if (bPvP) { xAttackPhaseCollection.EnablePvP(); }
                else { xAttackPhaseCollection.DisablePvP(); }
                return;

            }

            if (byType == 24)//new house
            {
                byte byOpcode = msg.ReadByte();
                if (byOpcode == 0)
                {
                    // Opcode 0 marks the house as bought for the session.
                    this.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._Special_BoughtHouse);

                    // The key count is checked before the key is added below, so the string flag
                    // records whether the local player already held a key: "justboughthouse" when
                    // they did, "_justboughthouse" when they did not.
                    if (xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey) >= 1)
                    { this.xGameSessionData.hsActiveStringFlags.Add("justboughthouse"); }
                    else { this.xGameSessionData.hsActiveStringFlags.Add("_justboughthouse"); }
                    this.xGameSessionData.xMainCharacter.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey,1);

                    if(CAS.DebugAssert(true))
                    {
                        CAS.AddChatMessage("Got message about server house purchase!");
                    }

                    // The housing bagman for the server house uses ID 100; client houses use 100
                    // plus the player number, for example 102 for player 2.
                    Bagmen.HousingBagman hous = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>(100);
                    if (hous != null) { hous.RefreshColliders(); }
                }
                else if (byOpcode == 1)
                {
                    // Opcode 1 names the buying client by server player number; the local player's
                    // own purchase is ignored here.
                    byte bCliVal = msg.ReadByte();
                    PlayerView pv = _Player_GetPlayerViewByNumber(bCliVal, true);
                    if (pv == xLocalPlayer) { return; }

                    if (pv != null)
                    {
                        pv.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey, 1);
                    }
                    if(CAS.DebugAssert(true))
                    {
                        CAS.AddChatMessage("Got message about client house purchase! "+pv.xEntity.byPlayerNumberOnServer);
                    }
                    Bagmen.HousingBagman hous = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((byte)(100+bCliVal));
                    if (hous != null) { hous.RefreshColliders(); }
                    


                }
            }

            if (byType == 25)//discoball smash!
            {
                // C# evaluates arguments left to right, so the reads happen in wire order: 16-bit
                // ID, vector, int, float, byte.
                SmashBall.SpawnBall(msg.ReadUInt16(), msg.ReadVector2(), msg.ReadInt32(), msg.ReadSingle(), msg.ReadByte());

                return;
            }

            if (byType == 27)//bow switch
            {
                // Bow switches are applied only to other players; the local player's switch is not
                // replayed from the network.
                byte byWho = msg.ReadByte();
                byte byOpcode = msg.ReadByte();
                PlayerView plv = _Player_GetPlayerViewByNumber(byWho, true);
                if (plv != null && plv != xLocalPlayer)
                {
                    _Player_SwitchBow(plv, byOpcode, false);
                }
            }

            if (byType == 28)//drink potion ahoy
            {
                byte byWho = msg.ReadByte();
                ItemCodex.ItemTypes enThing = (ItemCodex.ItemTypes)msg.ReadInt32();

                // Unlike the bow and chicken branches, this also runs for the local player when
                // the number matches.
                PlayerView plv = _Player_GetPlayerViewByNumber(byWho, true);
                if (plv != null)
                {
                    _Player_ActivatePotion(plv, enThing);
                }
            }

            if (byType == 29)//return chicken
            {

                byte byWho = msg.ReadByte();
                PlayerView plv = _Player_GetPlayerViewByNumber(byWho, true);
                if (plv != null && plv != xLocalPlayer)
                {
                    plv.xEntity.ReturnFromChicken();
                }


                return;
            }

            if (byType == 30)
            {
                // The buff source arrives as 16 bits and always applies to the local player.
                BaseStats.StatusEffectSource thing =( BaseStats.StatusEffectSource)msg.ReadUInt16();
                _Player_PotionOrShrineBuffRanOut(xLocalPlayer, thing);
                return;
            }


            if (byType == 31)//run DL
            {
                // The snapshot collection reads its own fields from the rest of the message.
                this.xGameSessionData.xRogueLikeSession.xSnapShots.ReadCollection(msg);
                CAS.AddChatMessage("Run Loaded! Type /loadfloor X to resume floor");
            }

            if (byType == 32)//Time activator messages
            {
                byte wat = msg.ReadByte();
                // Sub-code 0 only creates the crystal effect; sub-code 1 activates the crystal and
                // answers the server.
                if (wat == 0)//ready time crystal now
                {
                    _RogueLike_CreateTimeCrystalEffect();

                    return;
                }
                if (wat == 1)//activate the timeshift crystal now, and go fire back to the Server so he knows it worked
                {
                    this._RogueLike_ActivateTimeshiftCrystal();

                    // The reply carries only the type byte 32 and is sent reliably ordered on
                    // StateStuff_4.
                    OutMessage msg2 = this._Network_CreateMessage(NetworkMessageType.SpecialTactics, true);
                    msg2.Write((byte)32);
                    this._Network_SendMessage(msg2, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);

                    return;
                }
            }
            
            if (byType== 33)//start building build sequence
            {

                // The flag is added to both the session and the global world flags, recorded as
                // the building in progress, and then the fade-to-black cutscene is loaded.
                FlagCodex.FlagID identifier = (FlagCodex.FlagID)msg.ReadUInt16();

                this.xGameSessionData.henActiveFlags.Add(identifier);
                this.xGlobalData.WorldRelevantData.henActiveFlags.Add(identifier);
                this.xGameSessionData.xRogueLikeSession.enBuildingInProgress = identifier;

                this.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._RogueLike_BuildFadeToBlack);


            }

            if (byType == 34)
            {
                // The session flag is always set or cleared; the global world flags follow only in
                // roguelike mode.
                FlagCodex.FlagID id = (FlagCodex.FlagID)msg.ReadUInt16();
                bool onOrOff = msg.ReadBoolean();

                if (onOrOff)//turn on
                {
                    this.xGameSessionData.henActiveFlags.Add(id);

                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    {
                        this.xGlobalData.WorldRelevantData.henActiveFlags.Add(id);
                    }
                }
                else
                {
                    this.xGameSessionData.henActiveFlags.Remove(id);

                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    {
                        this.xGlobalData.WorldRelevantData.henActiveFlags.Remove(id);
                    }
                }

            }
            if (byType == 35)//new trunkstuff
            {
                // The three treat or curse slots of the world roguelike data are overwritten in
                // order from three 16-bit values.
                GlobalData.RogueLikePersistentData wl = CAS.WorldRogueLikeData;
                RogueLikeMode.TreatsCurses t1 = (RogueLikeMode.TreatsCurses)msg.ReadUInt16();
                RogueLikeMode.TreatsCurses t2 = (RogueLikeMode.TreatsCurses)msg.ReadUInt16();
                RogueLikeMode.TreatsCurses t3 = (RogueLikeMode.TreatsCurses)msg.ReadUInt16();
                wl.enCurseTreatSlot01 = t1;
                wl.enCurseTreatSlot02 = t2;
                wl.enCurseTreatSlot03 = t3;

                // The multiplier is recomputed before the threshold test so the test sees the new
                // slots.
                this._RogueLike_ChangeScoreMultiplier();

                //no steam achievements allowed
                if (wl.fScoreMultiplier < SpellVariable.Get(SpellVariable.Handle.Misc_Treat_AchievementDisabledThreshold))
                {
                    Program.game.xLocalPlayer.xGUIStuff.SetTrunkOfTricks(CAS.GetLibraryText("NoticesAndTips", "TrunkTips_AchievementsDisabled"),
                       CAS.TranslationExists("NoticesAndTips", "TrunkTips_AchievementsDisabled"));
                }


            }

            if (byType == 36)//custom dynamic enviro
            {
                // Spawns a dynamic environment of any type from a 16-bit ID, a 16-bit type and a
                // position.
                ushort id = msg.ReadUInt16();
                DynamicEnvironmentCodex.ObjectTypes typz = (DynamicEnvironmentCodex.ObjectTypes)msg.ReadUInt16();
                Vector2 orig = msg.ReadVector2();
                Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(id,typz,orig);
            }

            if (byType == 37)
            {
                // Lifetime passed to each animation-switch watcher below.
                int dur = 300;

                Vector2 orig = msg.ReadVector2();

                // Four frost spots are made, each at a random direction from the origin scaled by
                // 18 times a random fraction, so every spot lies within 18 units of it.
                for (int i = 0; i < 4; i++)
                {
                    Vector2 dest = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 18 * (float)CAS.RandomInVisual.NextDouble() + orig;
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(dest,
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium, RenderMaster.SubRenderLayer.Unregistered));

                    // Each spot gets a medium frost effect plus two small ones above and below,
                    // each small one paired with a watcher that switches its animation with
                    // arguments 2 and 300.
                    Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(dest,
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Small,
                        RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.AsAnimated(), 2, dur), true);

                    Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(dest,
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Small,
                        RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.AsAnimated(), 2, dur), true);

                }
            }

            if (byType == 38)//arena modes. 
            {
                byte opcode = msg.ReadByte();
                //to client: initial
                //from client: need to enter arena
                //to client: here is the arena (enter)
                //from client: i have now entered the arena
                //to client: start countdown

                if (opcode == 0)
                {
                    // The boss encounter, then a count byte and, per player, a number byte
                    // followed by a player snapshot read from the stream.
                    RogueLikeMode.Room.BossEncounters byBossType = (RogueLikeMode.Room.BossEncounters)msg.ReadUInt16();
                    Dictionary<byte, PlayerView> dixPlayersReadyForQAR = new Dictionary<byte, PlayerView>();

                    //read all em
                    byte byAmount = msg.ReadByte();
                    for (int i = 0; i < byAmount; i++)
                    {
                        byte bPlayer = msg.ReadByte();
                        PlayerView xPlayer = GameSessionData.RogueLikeSession.ArcadeModeRunSnapshot.FloorSnapshot.ReadPlayerSnapshot(msg);                        
                        // A repeated player number overwrites the earlier entry.
                        dixPlayersReadyForQAR[bPlayer] = xPlayer;

                    }

                    //ok enter arena!
                    ArcadeModeArenaMenu.StartChallenge(byBossType,dixPlayersReadyForQAR);


                    // The reply is written by hand as the bytes 255, 38 and 1 through the default
                    // message constructor.
                    OutMessage msg2 = this._Network_CreateMessage();
                    msg2.Write((byte)255);
                    msg2.Write((byte)38);
                    msg2.Write((byte)1);
                    this._Network_SendMessage(msg2, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);

                    return;
                }
                if (opcode == 1)
                {
                    // Opens the arena menu for the received encounter.
                    RogueLikeMode.Room.BossEncounters encounter = (RogueLikeMode.Room.BossEncounters)msg.ReadUInt16();
                    _State_EnterNewGenericMenu(new ArcadeModeArenaMenu(encounter));
                }

                if (opcode == 2)//challenge fail ur dead honey?
                {
                    // Leaves the arena menu only when it is the one currently open.
                    if (xGenericMenu != null && xGenericMenu is ArcadeModeArenaMenu)
                    {
                        xGenericMenu.ExitMenu();
                    }
                }
            }

            if (byType == 39)
            {
                byte bWhat = msg.ReadByte();
                if (bWhat == 0)
                {
                    // Count byte, then per egg a 64-bit ID and a progress float; the progress is
                    // copied into the session's hatching list and the local personal list wherever
                    // the ID is found.
                    byte amount = msg.ReadByte();
                    for (int i = 0; i < amount; i++)
                    {
                        long id2 = msg.ReadInt64();
                        float progress = msg.ReadSingle();

                        PetEgg egg = CAS.WorldRogueLikeData.GetEgg(CAS.RogueLikeSession.lxCurrentlyHatchingEggs, id2);
                        PetEgg egg2 = CAS.LocalRogueLikeData.GetEgg(CAS.LocalRogueLikeData.lxPersonallyHatchingEggs, id2);
                        if (egg != null) { egg.fHatchingProgress = progress; }
                        if (egg2 != null) { egg2.fHatchingProgress = progress; }

                    }
                    return;
                }

                if (bWhat == 1)
                {
                    bool bl = msg.ReadBoolean();
                    // When the flag is set and the named player is the local one, the message is
                    // dropped before the spot and egg data are read.
                    byte personserve = msg.ReadByte();
                    if (bl && CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == personserve)
                    {
                        return;
                    }

                    byte bySpot = msg.ReadByte();
                    // The egg is built from the remaining message data, added to the session list
                    // and, when the Arcadia bagman exists, placed in the world.
                    PetEgg egg = new PetEgg(msg, personserve, 1000);
                    egg.byCurrentSpot = bySpot;
                    CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Add(egg);
                    var bag = _EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                    if (bag != null)
                    { bag.CreatePetEgg(egg); }

                    if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == personserve)
                    {

                        // An egg for the local player is added to the personal list, and one
                        // matching item taken from the inventory, only if no egg with the same
                        // iArcadiaID is already there, so a duplicate message does not take a
                        // second item.
                        bool reallyMine = false;
                        foreach (PetEgg ba in CAS.LocalRogueLikeData.lxPersonallyHatchingEggs)
                        {
                            if (ba.iArcadiaID == egg.iArcadiaID)
                            {
                                reallyMine = true;
                            }
                        }

                        if (!reallyMine)
                        {
                            CAS.LocalRogueLikeData.lxPersonallyHatchingEggs.Add(egg);
                            CAS.LocalPlayer.xInventory.RemoveItem(PetCodex.NPCTypeToItem(egg.enTypeToHatch), 1);


                        }

                    }


                    return;
                }
                if (bWhat == 2)
                {
                    long hjk = msg.ReadInt64();
                    // Removes the egg from the session list and fades out its world object, then
                    // drops it from the bagman's dictionary.
                    PetEgg egg = CAS.WorldRogueLikeData.GetEgg(CAS.RogueLikeSession.lxCurrentlyHatchingEggs,hjk);
                    if (egg != null)
                    { CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Remove(egg); }

                    var bag = _EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                    if(bag!= null && bag.dixPetEggsInWorld.ContainsKey(hjk))
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(bag.dixPetEggsInWorld[hjk].xRenderComponent,
                            30, bag.dixPetEggsInWorld[hjk], 1f, 0f), true);
                        bag.dixPetEggsInWorld.Remove(hjk);
                    }



                    return;
                }

                if (bWhat == 3)
                {
                    byte bAmount = msg.ReadByte();
                    var bag = _EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                    // Without an Arcadia bagman the branch returns before reading any eggs;
                    // otherwise both the world eggs and the session list are cleared and rebuilt
                    // from the message.
                    if (bag == null) { return; }
                    bag.ClearPetEggs();
                    CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Clear();

                    for (int i = 0; i < bAmount; i++)
                    {
                        byte personserve = msg.ReadByte();

                        PetEgg egg = new PetEgg(msg, personserve, 1000);
                        CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Add(egg);

                        if (bag != null)
                        { bag.CreatePetEgg(egg); }
                        continue;
                    }

                    return;
                }

                if (bWhat == 4)
                {
                    byte byI = msg.ReadByte();
                    var xPlare = _Player_GetPlayerViewByNumber(byI, true);
                    if (xPlare != null)
                    {
                        byte byPetAmountLevel = msg.ReadByte();
                        // The pet amount level is stored per connection identifier.
                        CAS.RogueLikeSession.dibyPetAmountLevel[xPlare.iConnectionIdentifier] = byPetAmountLevel;
                    }
                }

                if (bWhat == 5)
                {
                    byte byI = msg.ReadByte();
                    var xPlare = _Player_GetPlayerViewByNumber(byI, true);
                    if (xPlare != null)
                    {
                        NPCCodex.NPCTypes npc = (NPCCodex.NPCTypes)msg.ReadInt32();
                        byte amount = msg.ReadByte();

                        // The per-player dictionary is created on first use, then the count for
                        // that pet type is set, replacing any earlier count.
                        if (!CAS.RogueLikeSession.dxdPetsInTown.ContainsKey(xPlare))
                        { CAS.RogueLikeSession.dxdPetsInTown[xPlare] = new Dictionary<NPCCodex.NPCTypes, ushort>(); }

                        CAS.RogueLikeSession.dxdPetsInTown[xPlare][npc] = amount;
                    }


                }
            }


            if (byType == 40)
            {
                byte bf = msg.ReadByte();
                var xPlare = _Player_GetPlayerViewByNumber(bf, true);
                if (xPlare != null)
                {
                    // For a known player one 16-bit value is read.
                    msg.ReadUInt16();
                }
            }


            if (byType == 41)
            {
                byte bk = msg.ReadByte();
                if (bk == 0)
                {
                    // Sub-code 0 adds one fish type to that player's set, creating the set on
                    // first use.
                    var xPlare = _Player_GetPlayerViewByNumber(msg.ReadByte(), true);
                    if (xPlare != null)
                    {
                        ItemCodex.ItemTypes type = (ItemCodex.ItemTypes)msg.ReadInt32();

                        if (!CAS.RogueLikeSession.dxhenFishesInAquarium.ContainsKey(xPlare))
                        {
                            CAS.RogueLikeSession.dxhenFishesInAquarium.Add(xPlare, new HashSet<ItemCodex.ItemTypes>());
                        }
                        CAS.RogueLikeSession.dxhenFishesInAquarium[xPlare].Add(type);

                        // The shared tank is rebuilt only in New Arcadia with other players'
                        // fishes shown, and only when the new type is not already swimming in it.
                        if (xLevelMaster.xCurrentLevel != null && xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia
                           && CAS.LocalRogueLikeData.bShowOtherPeoplesFishes)
                        {
                            var bag = this._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                            bool pet = false;

                            List<ItemCodex.ItemTypes> fishes = new List<ItemCodex.ItemTypes>();
                            foreach (Aquarium.Fish fsh in bag.xBigAquarium.lxFishesInTank)
                            { fishes.Add(fsh.enFishType); }
                            if (!fishes.Contains(type)) { pet = true; }

                            if (pet)
                            {
                                bag.xBigAquarium.ClearAquarium(false);
                                bag.FillAquarium();
                            }
                            

                        }
                        
                    }
                }
                if (bk == 1)
                {
                    byte person = msg.ReadByte();
                    var xPlare = _Player_GetPlayerViewByNumber(person, true);
                    if (xPlare != null && CAS.RogueLikeSession.dxhenFishesInAquarium.ContainsKey(xPlare))
                    {
                        if (xLevelMaster.xCurrentLevel != null && xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia
                            && CAS.LocalRogueLikeData.bShowOtherPeoplesFishes)
                        {
                            var bag = this._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                            bool pet = false;

                            HashSet<ItemCodex.ItemTypes> fishes = new HashSet<ItemCodex.ItemTypes>();
                            foreach (Aquarium.Fish fsh in bag.xBigAquarium.lxFishesInTank)
                            { fishes.Add(fsh.enFishType); }

                            // That player's set is removed before the union of the remaining sets
                            // is built.
                            CAS.RogueLikeSession.dxhenFishesInAquarium.Remove(xPlare);
                            HashSet<ItemCodex.ItemTypes> newFishs = new HashSet<ItemCodex.ItemTypes>();
                            foreach (HashSet<ItemCodex.ItemTypes> all in CAS.RogueLikeSession.dxhenFishesInAquarium.Values)
                            {
                                foreach (ItemCodex.ItemTypes a in all)
                                {
                                    newFishs.Add(a);                                    
                                }

                            }

                            // If the tank holds more distinct types than remain across all
                            // players, it is rebuilt; for example three types in the tank against
                            // two remaining triggers a refill.
                            if (fishes.Count > newFishs.Count) { pet = true; }

                            if (pet)
                            {
                                bag.xBigAquarium.ClearAquarium(false);
                                bag.FillAquarium();                                
                            }
                        }


                        // This removal also covers the case where the tank check above was
                        // skipped.
                        CAS.RogueLikeSession.dxhenFishesInAquarium.Remove(xPlare);

                    }
                }

                if (bk == 2)
                {
                    byte person = msg.ReadByte();
                    var xPlare = _Player_GetPlayerViewByNumber(person, true);
                    if (xPlare != null)
                    {
                        if (!CAS.RogueLikeSession.dxhenFishesInAquarium.ContainsKey(xPlare))
                        {
                            CAS.RogueLikeSession.dxhenFishesInAquarium.Add(xPlare, new HashSet<ItemCodex.ItemTypes>());
                        }
                        // Sub-code 2 adds a count of fish types to the player's set, then rebuilds
                        // the tank if any of that player's types is missing from it.
                        byte byA = msg.ReadByte();
                        for (int i = 0; i < byA; i++)
                        {
                            CAS.RogueLikeSession.dxhenFishesInAquarium[xPlare].Add((ItemCodex.ItemTypes)msg.ReadInt32());
                        }

                        if (xLevelMaster.xCurrentLevel != null && xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia 
                            && CAS.LocalRogueLikeData.bShowOtherPeoplesFishes)
                        {
                            var bag = this._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                            bool pet = false;

                            HashSet<ItemCodex.ItemTypes> fishes = new HashSet<ItemCodex.ItemTypes>();
                            foreach (Aquarium.Fish fsh in bag.xBigAquarium.lxFishesInTank)
                            { fishes.Add(fsh.enFishType); }

                            foreach(ItemCodex.ItemTypes itm in CAS.RogueLikeSession.dxhenFishesInAquarium[xPlare])
                            {
                                if (!fishes.Contains(itm)) { pet = true; }
                            }

                            if (pet)
                            {
                                bag.xBigAquarium.ClearAquarium(false);
                                bag.FillAquarium();
                            }
                        }

                    }
                }
            }
            if (byType == 42)//server died through menu
            {
                // Marks the roguelike session as ended through the menu and clears the spells the
                // local player had active on death.
                xGameSessionData.xRogueLikeSession.bDiedThroughMenu = true;
                CAS.LocalPlayer.xEntity.deniSpellsActiveOnDeath.Clear();
                return;
            }

            if (byType == 43)
            {
                byte who = msg.ReadByte();
                byte wot = msg.ReadByte();
                //remove someone from the wanna quit replay
                if (wot == 1)
                {
                    if (this.xLevelMaster.xZoningHelper.IsZoning && CAS.PlayingReplay != null)
                    {
                        CAS.PlayingReplay.bQuitReplayAtFirstChance = true;
                    }
                    else
                    {
                        this._RogueLike_ExitReplay();
                    }
                    return;
                }
                PlayerView forgw = null;
                // The player is searched among the saved replay-override players by server number;
                // only a match adds the number to the wanna-quit set.
                foreach (PlayerView pvIw in xNetworkInfo.dixReplayOverride_SavedPlayers.Values)
                {
                    if (pvIw.xEntity.byPlayerNumberOnServer == who)
                    {
                        forgw = pvIw;

                    }
                }

                if (forgw != null)
                {
                    if (wot == 0)
                    {
                        CAS.RogueLikeSession.hbyPlayersWannaQuitReplay.Add(who);
                    }
                }

            }

            if (byType == 44)
            {
                byte bk = msg.ReadByte();
                if (bk == 0)
                {
                    byte bPerson = msg.ReadByte();
                    PlayerView plv = _Player_GetPlayerViewByNumber(bPerson, true);

                    // Sub-code 0 reads the owner's number and a replay, stores it as the waiting
                    // replay and owner, and answers with 44 and 1.
                    Replay rpl = new Replay(msg, false);

                    this.xInput_Game.xWaitingReplay = rpl;
                    xShopMenu.xCinemaMenu.byPlayerOwningReplay = bPerson;

                    OutMessage f = this._Network_CreateMessage(NetworkMessageType.SpecialTactics, false);
                    f.Write((byte)44);
                    f.Write((byte)1);
                    this._Network_SendMessage(f, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                }
                if (bk == 1)
                {
                    // Sub-code 1 clears the flag that the local player started the replay before
                    // playing the waiting one.
                    CAS.RogueLikeSession.bLocalPlayerStartedReplay = false;
                    this._RogueLike_Replays_PlayWaitingReplay();
                }
                if (bk == 2)
                {
                    this.xInput_Game.xWaitingReplay = null;
                }

            }

            if (byType == 45)//ready time crystal, and lastly it should ahve not been sold
            {
                byte wat = msg.ReadByte();
                if (wat == 0)
                {
                    // Arms the crystal, then marks every shop slot holding the timeshift crystal
                    // as sold out.
                    _RogueLike_ArmTimeCrystal(false);

                    Bagmen.ShadierMerchantInRoguelikeBagman merc = this._EntityMaster_GetBagmanOfType<Bagmen.ShadierMerchantInRoguelikeBagman>();
                    if (merc != null)
                    {
                        for (int i = 0; i < merc.lenItemsForSale.Count; i++)
                        {
                            if (merc.lenItemsForSale[i] == ItemCodex.ItemTypes._KeyItem_TimeshiftCrystal)
                            {
                                merc.SetToSoldOut(i);
                            }
                        }
                    }
                }
            }

            if (byType==46)//bombed !
            {
                // Arguments are read left to right: 16-bit ID, two vectors, then an int.
                _Spells_CreateFireBomb(null, msg.ReadUInt16(), msg.ReadVector2(), msg.ReadVector2(), msg.ReadInt32(), 0);
            }

            if (byType == 47)
            {
                byte byWho = msg.ReadByte();
                byte byWot = msg.ReadByte();


                if (byWot == 0)
                {
                    // The bones skull NPC of a player uses ID 11010 plus the player number, for
                    // example 11012 for player 2. Sub-code 0 destroys that NPC if present and
                    // clears the player's skull reference.
                    ushort idnth = (ushort)(11010+byWho);
                    if (dixNPCList.ContainsKey(idnth))
                    {
                        Program.GetTheGame()._EntityMaster_DestroyNPC(idnth);
                    }
                    PlayerView plv = this._Player_GetPlayerViewByNumber(byWho, true);
                    if (plv != null)
                    {
                        plv.xEntity.xSummonedBonesSkull = null;
                    }
                }
                else if (byWot == 1)
                {
                    PlayerView plv = this._Player_GetPlayerViewByNumber(byWho, true);
                    // Sub-code 1 spawns the skull only if that player has none yet.
                    if (plv == null || dixNPCList.ContainsKey((ushort)(11010+plv.xEntity.byPlayerNumberOnServer)))
                    {
                        return;
                    }
                    NPCCodex.NPCTypes xType = NPCCodex.NPCTypes.GhostShip_CaptainBonesHead;

                    // If any skull already exists in IDs 11010 to 11013, the ghost version is
                    // spawned instead.
                    for (ushort i = 11010; i <= 11013; i++)
                    {
                        if (dixNPCList.ContainsKey(i))
                        {
                            xType = NPCCodex.NPCTypes.GhostShip_CaptainBonesHead_GhostVersion;
                        }
                    }

                    // The NPC's behaviour is stored as the player's skull, set to follow that
                    // player, and registered as the named entity of its type.
                    NPC cb = _EntityMaster_AddNPC((ushort)(11010 + plv.xEntity.byPlayerNumberOnServer), xType, plv.xEntity.xTransform.v2Pos);
                    plv.xEntity.xSummonedBonesSkull = cb.xBehaviour as Behaviours.NPC_GhostShip_CaptainBonesSkull;
                    plv.xEntity.xSummonedBonesSkull.xFollowView = plv;
                    this.xLevelMaster.denxNamedEntities[cb.enType] = cb;


                }

            }

            if (byType == 48)//quake
            {
                byte byPerson = msg.ReadByte();
                ushort idz = msg.ReadUInt16();
                ushort idze = msg.ReadUInt16();
                byte byType2 = msg.ReadByte();
                // All fields are read first; the branch then needs the player, the player's skull
                // and the target enemy to exist.
                PlayerView plv = this._Player_GetPlayerViewByNumber(byPerson, true);
                if (plv == null || plv.xEntity.xSummonedBonesSkull == null || !dixEnemyList.ContainsKey(idz))
                {
                    return;
                }
                Enemy thy = dixEnemyList[idz];

                // The projectile starts 15 units above the skull owner's position, takes that
                // point as its origin and targets the given enemy.
                _Spells_BonesSummonProjectile bi = (_Spells_BonesSummonProjectile)_EntityMaster_AddSpellInstance(idze,
                    SpellCodex.SpellTypes._GhostShip_BonesSpell, plv.xEntity,
                    plv.xEntity.xSummonedBonesSkull.xOwner.xTransform.v2Pos + new Vector2(0, -15), false);
                bi.v2Origin = bi.xTransform.v2Pos;
                bi.xTargetedEnemy = thy;
                bi.xOwningPlayer = plv;
                bi.enSpellType = (_Spells_BonesSummonProjectile.SpellType)byType2;

            }
            if (byType == 49)//RESTLESS SPIRITS
            {
                byte byWho = msg.ReadByte();
                byte byX = msg.ReadByte();
                byte byT = msg.ReadByte();
                PlayerView sePe = Program.game._Player_GetPlayerViewByNumber(byWho,true);
                // Movement bursts are applied only to other players, from two bytes passed to the
                // watcher.
                if (sePe != xLocalPlayer && sePe != null)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.RestlessSpiritMovementBurst(sePe, byX, byT), true);
                }
                return;
            }
            if(byType == 50)
            {
                // The gauntlet spawn reads its own fields from the message first, so the summon
                // ID, position and multiplier must follow it in the stream.
                Bagmen.OpenGatesAtEnemyClear.GauntletSpawn big = new Bagmen.OpenGatesAtEnemyClear.GauntletSpawn(msg);
                ushort summonID = msg.ReadUInt16();
                Vector2 pos = msg.ReadVector2();
                int mult = msg.ReadInt32();
                Program.game._EntityMaster_AddWatcher(new Watchers.ArcadeModeGauntletSpawnWatcher(big, pos, summonID, mult), true);

            }
            if (byType == 51)
            {
                // Passes the received byte to NewCatalystLevel.
                this.NewCatalystLevel(msg.ReadByte());
            }
            if (byType == 52)//adjusted enemy rewards
            {
                // The adjusted rewards are read from the remaining message data.
                this._Enemy_ReadAdjustedRewards(msg);
            }
        }
    }
}
