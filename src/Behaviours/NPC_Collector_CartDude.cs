/*
 * Rolls an NPC cart horizontally across a fixed stretch of the level, with a randomly picked item
 * sprite riding on it. Every update moves the owner by its movement speed along v2MoveDir. State 0
 * travels right until X passes 655, and state 1 travels left until X drops below 110. On arrival
 * both sprites fade out, the rolling sound stops and the state returns to idle (-1). Outside the
 * client role, a random direction is chosen after a fixed idle count, applied locally through Go
 * and sent to clients, which run the same Go.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace Behaviours
{
    ///**************************************************************************///
    /// NPC_Collector_CartDude : Drags cart around!
    ///**************************************************************************///
    public class NPC_Collector_CartDude : EnemyBehaviour
    {
        public SoundSystem.CueWrapper xCue = null;
        public StaticRenderComponent xExtraRCYo = null;

        /// <summary>
        /// Starts at 800 rather than 0, so the first departure comes 300 updates after spawn; later
        /// idle periods start from 0 and last 1100.
        /// </summary>
        int iCounter = 800;    // Frames since last update
        /// <summary>
        /// -1 means idle and hidden, 0 means rolling right, 1 means rolling left; only Go and the
        /// arrival checks change it.
        /// </summary>
        public int iState = -1;
        public Vector2 v2MoveDir = new Vector2(1, 0);

        /// <summary>
        /// Textures that can ride on the cart. One is picked at random when the extra sprite is
        /// created and again on every Go.
        /// </summary>
        public List<Texture2D> ltxCartItems = new List<Texture2D>();

        public NPC_Collector_CartDude(Enemy xEnemy)
        {
            this.xOwner = xEnemy;

            bRunClientUpdate = true;

            ltxCartItems.Add(SoG.ItemCodex.GetItemDescription(SoG.ItemCodex.ItemTypes._Misc_ChickenPlushie).txDisplayImage);
            ltxCartItems.Add(SoG.ItemCodex.GetItemDescription(SoG.ItemCodex.ItemTypes._Misc_Fish_FattyDisplay).txDisplayImage);
            ltxCartItems.Add(SoG.ItemCodex.GetItemDescription(SoG.ItemCodex.ItemTypes._Misc_PeckoDoll).txDisplayImage);
            ltxCartItems.Add(SoG.ItemCodex.GetItemDescription(SoG.ItemCodex.ItemTypes._Special_OneArrow).txDisplayImage);
        }

        /// <summary>
        /// Only affects later picks; the texture already shown is not replaced.
        /// </summary>
        public void AddItemForCart(Texture2D tx)
        {
            ltxCartItems.Add(tx);
        }

        /// <summary>
        /// Clients run the full update so movement and arrival fades happen locally; the departure
        /// branch inside is skipped for clients.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();
        }

        public override void OnUpdate()
        {
            // Created lazily on the first update. Go writes to xExtraRCYo, so it needs this to
            // have run first.
            if (xExtraRCYo == null)
            {
                xExtraRCYo = new StaticRenderComponent(
                    ltxCartItems[CAS.RandomInVisual.Next(ltxCartItems.Count)],
                    xOwner.xTransform);
                // Temporary offset; Go replaces it with a direction-specific one.
                xExtraRCYo.v2OffsetRenderPos = new Vector2(42, -24);
                xExtraRCYo.fVirtualHeight = 5f;
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xExtraRCYo);
            }

            iCounter++;

            // Applied in every state, including idle, so the faded-out cart keeps drifting until
            // the next Go repositions it.
            xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2MoveDir;

            if (iState == 0)
            {
                if (xOwner.xTransform.v2Pos.X > 655)
                {
                    iState = -1;
                    // Restarting the count here means the next departure fires exactly 1100
                    // updates after arrival.
                    iCounter = 0;
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xOwner.xRenderComponent, 20, 1f, 0), true);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent((xExtraRCYo), 20, 1f, 0), true);

                    if (xCue != null)
                    {
                        xCue.Stop();
                        xCue = null;
                    }
                }
            }
            else if (iState == 1)
            {
                if (xOwner.xTransform.v2Pos.X < 110)
                {
                    iState = -1;
                    iCounter = 0;
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xOwner.xRenderComponent, 20, 1f, 0), true);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent((xExtraRCYo), 20, 1f, 0), true);

                    if (xCue != null)
                    {
                        xCue.Stop();
                        xCue = null;
                    }
                }
            }

            // The check is an exact equality, so it fires once per idle period; the counter keeps
            // climbing past 1100 until arrival resets it.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && iState == -1)
            {
                if (iCounter == 1100)
                {
                    // Next(2) yields 0 or 1, so both directions are equally likely.
                    int iToState = CAS.RandomInVisual.Next(2);
                    Go(iToState);
                    SendClientInstruction(0, iToState);
                }
            }

            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// Restarts the trip in the given direction. Any playing cue is stopped first so rolling
        /// loops never stack. Y is picked from 170 to 199. Rightward trips use even animations 0, 2
        /// or 4 and leftward trips use odd ones 1, 3 or 5; for example, Next(3)=2 gives 4 going
        /// right or 5 going left.
        /// </summary>
        public void Go(int iToState)
        {
            iState = iToState;
            if (xCue != null)
            {
                xCue.Stop();
                xCue = null;
            }
            xCue = Program.game.xSoundSystem.PlayCue("CartRollingLoop", xOwner.xTransform);

            if (iToState == 0)
            {
                xOwner.xTransform.v2Pos = new Vector2(66, 170 + CAS.RandomInVisual.Next(30));
                v2MoveDir = new Vector2(1, 0);
                xOwner.xRenderComponent.SwitchAnimation((ushort)(CAS.RandomInVisual.Next(3) * 2), Animation.CancelOptions.IgnoreIfPlaying);
                xExtraRCYo.v2OffsetRenderPos = new Vector2(26, -9);
            }
            else
            {
                xOwner.xTransform.v2Pos = new Vector2(708, 170 + CAS.RandomInVisual.Next(30));
                v2MoveDir = new Vector2(-1, 0);
                xOwner.xRenderComponent.SwitchAnimation((ushort)(1 + CAS.RandomInVisual.Next(3) * 2), Animation.CancelOptions.IgnoreIfPlaying);
                xExtraRCYo.v2OffsetRenderPos = new Vector2(-26, -9);
            }

            xExtraRCYo.txTexture = ltxCartItems[CAS.RandomInVisual.Next(ltxCartItems.Count)];
            xExtraRCYo.v2Offset = SoG.Utility.PointToVector2(xExtraRCYo.txTexture);

            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xOwner.xRenderComponent, 20, 1f, 0, 0), true);
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent((xExtraRCYo), 20, 1f, 0, 0), true);

            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // The target state travels as a float and is truncated back to 0 or 1.
                int iToState = (int)afParams[0];
                Go(iToState);
            }
        }

        public void SetBubble(string sWhat)
        {
        }

        public void ShutBubble()
        {
        }
    }
}
