/*
 * Abstract base for drawable objects that holds the transform, colour, scale, alpha, shader effect
 * and ordering data that subclasses use in Render. The constructor takes the game's camera and a
 * small float ID from a shared static pool. SetEffect installs a shader effect only at equal or
 * higher priority. ClearEffect removes it, and Update also clears it when a running iEffectTimer
 * reaches zero. Height resorting and unregistering go through the game's render master.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public abstract class RenderComponent
    {
        public enum ComponentType
        {
            StaticRenderComponent = 0,
            AnimatedRenderComponent = 1,
            PlayerRenderComponent = 2,
            ParallaxComponent = 3
        }

        public enum RenderLayers
        {
            WorldSpace = 0
        }

        public delegate void RenderCall(SpriteBatch spriteBatch);
        public RenderCall delRenderBefore;
        public List<RenderComponent> lxChainRender = new List<RenderComponent>();

        public TransformComponent xTransform;

        public float fRotation;
        public Vector2 v2OffsetRenderPos = Vector2.Zero;

        public Vector2 v2ReflectionOffset = Vector2.Zero;

        public Color cColor = Color.White;
        public SpriteEffects enSpriteEffect;
        public float fAlpha = 1.0f;
        public Vector2 v2ParallaxFactor = new Vector2(1.0f, 1.0f);

        public float fComponentID;
        public static float fIDPool = 0.0f;

        public Vector2 v2Scale = Vector2.One;
        public float fTwilight_TargetFadeOutAlpha;
        public bool bDoNotRenderReflection;
        public bool bRegistered;
        public Camera xCamera;
        /// <summary>
        /// Scale only linear
        /// </summary>
        public float fScale { get { return this.v2Scale.Y; } set { v2Scale = new Vector2(value); } }
        private SpriteEffectWrapper _xEffectWrapper;
        public SpriteEffectWrapper xEffectWrapper { get { return _xEffectWrapper; } }
        public Dictionary<string, float> dsfFloatShaderParameters = new Dictionary<string, float>();
        public int iEffectTimer;
        public int iEffectPriority;
        public ComponentType enType;
        public float fVirtualHeight;
        public bool _bResortHeight;
        /// <summary>
        /// Setting true adds this component to the render master's resort list, and setting false
        /// removes it, but only while bRegistered is set.
        /// </summary>
        public bool bReSortHeight
        {
            get { return _bResortHeight; }
            set
            {
                _bResortHeight = value;
                if (_bResortHeight)
                {
                    if (bRegistered)
                        Program.game.xRenderMaster.lxResortHeight.Add(this);
                }
                else
                {
                    if (bRegistered)
                        Program.game.xRenderMaster.lxResortHeight.Remove(this);
                }
            }
        }
        public RenderComponent()
        {
            xCamera = Program.GetTheGame().xCamera;
            // The pool grows by 0.0001 per component and returns to 0 after passing 0.5, so after
            // roughly 5000 components the IDs start repeating.
            fComponentID = fIDPool;
            fIDPool += 0.0001f;
            if (fIDPool > 0.5f)
                fIDPool = 0.0f;
        }

        public AnimatedRenderComponent AsAnimated()
        {
            return this as AnimatedRenderComponent;
        }

        public virtual Rectangle GetBounds()
        {
            return Rectangle.Empty;
        }

        public abstract void Render(SpriteBatch spriteBatch);

        public virtual void ReflectionRender(SpriteBatch spriteBatch)
        {

        }

        /// <summary>
        /// The base version marks the snatch as failed, so only subclasses that override this
        /// method can succeed.
        /// </summary>
        public virtual void SnatchRender(SnatchRenderComponent snatch, GraphicsDevice Device, SpriteBatch spriteBatch)
        {
            snatch.bSnatchedSuccessful = false;
        }

        public void ClearEffect()
        {
            this._xEffectWrapper = null;
            // This also resets iEffectPriority to 0, so after a clear an effect of any priority is
            // accepted.
            this.dsfFloatShaderParameters.Clear();
            this.iEffectTimer = 0;
            this.iEffectPriority = 0;
        }

        public void SetEffect(SpriteEffectWrapper xEffectWrapper, int iPriority = 0)
        {
            // Equal priority replaces the current effect and lower priority is ignored. With
            // priority 2 active, SetEffect(x, 1) does nothing, while SetEffect(x, 2) replaces it.
            if (iEffectPriority > iPriority)
                return;
            // Clearing wipes the shader parameters and the timer, so set them after this call.
            this.ClearEffect();
            this._xEffectWrapper = xEffectWrapper;
            this.iEffectPriority = iPriority;
        }

        public virtual void Update()
        {
            // A timer of 0 means the effect never expires. A timer of 3 clears the effect on the
            // third Update.
            if (this.iEffectTimer > 0)
            {
                this.iEffectTimer--;
                if (this.iEffectTimer == 0)
                {
                    ClearEffect();
                }
            }
        }
        public void Unregister()
        {
            Program.game.xRenderMaster.UnregisterRenderComponenent(this);
        }
    }
}
