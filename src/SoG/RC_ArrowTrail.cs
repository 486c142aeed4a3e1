/*
 * Renders an arrow trail as three slices of one 5-pixel-wide path texture, laid end to end along
 * the direction. Each slice draws more faintly than the last, at 0.8, 0.4 and 0.16 of alpha. Slice
 * lengths come from fProgress, and fading shortens the first slice and narrows all of them.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class RC_ArrowTrail : RenderComponent
    {
        public Texture2D txTexturePath;
        public Vector2 v2StartPos;
        public float fProgress;

        public byte byDir;
        public int iToFade;
        public override void Render(SpriteBatch spriteBatch)
        {
            fRotation = 0;
            // Directions 0 to 3 map to 0, π/2, π and 3π/2, and a half turn is then added to each.
            if (byDir == 1)
                fRotation = (float)Math.PI / 2.0f;
            else if (byDir == 2)
                fRotation = (float)Math.PI;
            else if (byDir == 3)
                fRotation = (float)(Math.PI * 1.5f);
            fRotation += (float)Math.PI;

            // For example, fProgress 100 gives iPart1 90, iPart12 10 and iPart2 0, while 150 gives
            // 90, 30 and 30. The first slice is capped at 90, the middle slice covers progress 90
            // to 120, and the last slice takes anything beyond 120.
            int iPart1 = (int)(fProgress);
            if (iPart1 > 90)
                iPart1 = 90;

            int iPart2 = 0;

            if (fProgress > 120.0f)
                iPart2 = (int)(fProgress) - 120;
            int iPart12 = 0;
            if (fProgress > 90.0f)
                iPart12 = (int)(fProgress) - 90 - iPart2;

            // Fading moves length from the first slice into the last. For example, fAlpha 0.5
            // gives iSub 45, so iPart1 loses 45 and iPart2 gains 45 + 13.
            int iSub = (int)((1-fAlpha) * 90);
            iPart1 -= iSub;
            iPart2 += iSub;
            iPart2 += (int)(iSub * 0.3f);
            spriteBatch.Draw(txTexturePath, Utility.Vector2_ToInts(v2StartPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft)+Utility.AnimationDirectionToVector2(byDir)*(iPart12+iPart2),
                new Rectangle(0, 0, 5, iPart1), this.cColor * fAlpha * 0.8f, fRotation, new Vector2(2, 0) + v2OffsetRenderPos, new Vector2(fAlpha, 1), SpriteEffects.None, 0);
            spriteBatch.Draw(txTexturePath, Utility.Vector2_ToInts(v2StartPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft) + Utility.AnimationDirectionToVector2(byDir) * (iPart2),
                new Rectangle(0, 0, 5, iPart12), this.cColor * fAlpha * 0.8f * 0.5f, fRotation, new Vector2(2, 0) + v2OffsetRenderPos, new Vector2(fAlpha, 1), SpriteEffects.None, 0);
            spriteBatch.Draw(txTexturePath, Utility.Vector2_ToInts(v2StartPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft),
                new Rectangle(0, 0, 5, iPart2), this.cColor * fAlpha * 0.8f * 0.2f, fRotation, new Vector2(2, 0) + v2OffsetRenderPos, new Vector2(fAlpha, 1), SpriteEffects.None, 0);
        }

        public RC_ArrowTrail(byte p_byAnimDir, int iCharge)
        {
            enType = RenderComponent.ComponentType.StaticRenderComponent;

            // A charge below 1 uses the plain path texture; otherwise the charged texture is used.
            if(iCharge < 1)
                txTexturePath = RenderMaster.contPlayerStuff.Load<Texture2D>("Sprites/Heroes/Bow/patheffect");
            else
                txTexturePath = RenderMaster.contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/patheffectcharge");
        
            byDir = p_byAnimDir;
            
        }

        
    }
}
