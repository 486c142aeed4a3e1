using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
namespace SoG{public class OutlineTextRenderComponent : RenderComponent{public string sText;public SpriteFont font;public Color colBaseColor;public Color colOutlineColor;public Vector2 v2Offset;public OutlineTextRenderComponent(string sText, SpriteFont font, Vector2 v2Position, Color colBaseColor,
Color colOutlineColor, Vector2 v2OffsetInPCT){xTransform = new TransformComponent(v2Position);this.sText = sText;this.font = font;this.colBaseColor = colBaseColor;this.colOutlineColor = colOutlineColor;v2Offset = Utility.Vector2_ToInts(font.MeasureString(sText) * v2OffsetInPCT);}public override void Render(SpriteBatch spriteBatch){Program.game._RenderMaster_RenderTextWithOutline(font, sText, Utility.Vector2_ToInts(xTransform.v2Pos - xCamera.v2TopLeft + v2OffsetRenderPos), v2Offset, v2Scale,
colBaseColor * fAlpha, colOutlineColor * fAlpha, false);}}}
