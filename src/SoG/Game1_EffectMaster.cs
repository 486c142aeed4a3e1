using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// The effect master: keeps the live effects, updates them once a frame and drops the ones
    /// marked for destruction. Effects register their own render components.
    /// </summary>
    public partial class Game1
    {
        public List<IEffect> lxEffects = new List<IEffect>();

        public T _EffectMaster_AddEffect<T>(T xEffect) where T : IEffect
        {
            lxEffects.Add(xEffect);
            return xEffect;
        }

        /// <summary>
        /// Effects added while updating are updated in the same frame; destroyed ones are removed
        /// after everything has updated.
        /// </summary>
        public void _EffectMaster_UpdateEffects()
        {
            for (int i = 0; i < lxEffects.Count; i++)
            {
                lxEffects[i].Update();
            }
            for (int i = lxEffects.Count - 1; i >= 0; i--)
            {
                if (lxEffects[i].bToBeDestroyed)
                {
                    IEffect xEffect = lxEffects[i];
                    lxEffects.RemoveAt(i);
                    xEffect.Destroy();
                    if (xEffect.xRenderComponent != null)
                        xEffect.xRenderComponent.Unregister();
                }
            }
        }

        /// <summary>
        /// Destroys every effect. When the whole level unloads, the render master drops its
        /// components itself, so they are not unregistered one by one.
        /// </summary>
        public void _EffectMaster_ClearEffects(bool bLevelUnload)
        {
            foreach (IEffect xEffect in lxEffects)
            {
                xEffect.Destroy();
                if (!bLevelUnload && xEffect.xRenderComponent != null)
                    xEffect.xRenderComponent.Unregister();
            }
            lxEffects.Clear();
        }

        /// <summary>
        /// Throws iAmount particles out evenly around v2Pos, the first at angle fStartAngle, each
        /// picking one of lenEffects and a speed between fMinSpeed and fMaxSpeed that is multiplied
        /// by fSpeedMod every frame.
        /// </summary>
        public void _EffectMaster_CreateParticleExplosion(Vector2 v2Pos, List<SortedAnimated.SortedAnimatedEffects> lenEffects, int iAmount, float fStartAngle, float fVirtualHeight, float fMinSpeed, float fMaxSpeed, float fSpeedMod, int iSurviveTime, int iFadeBeforeEnd = 8, RenderMaster.SubRenderLayer enLayer = RenderMaster.SubRenderLayer.Unregistered)
        {
            for (int i = 0; i < iAmount; i++)
            {
                Vector2 v2Dir = Utility.RadiansToVector2(fStartAngle + MathHelper.TwoPi * i / iAmount);
                float fSpeed = fMinSpeed + (float)CAS.RandomInVisual.NextDouble() * (fMaxSpeed - fMinSpeed);
                SortedAnimated.SortedAnimatedEffects enEffect = lenEffects[CAS.RandomInVisual.Next(lenEffects.Count)];
                _Effect_MovingAnimated xParticle = _EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, enEffect, v2Dir * fSpeed, iSurviveTime, iFadeBeforeEnd, fSpeedMod, enLayer));
                xParticle.xRenderComponent.fVirtualHeight += fVirtualHeight;
            }
        }

        /// <summary>
        /// The host tells the clients to show the same effect (message 101): type, virtual height,
        /// position and the animation playing.
        /// </summary>
        public void _EffectMaster_SendSortedAnimatedEffectToClient(SortedAnimated xEffect)
        {
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
                return;

            OutMessage om = _Network_CreateMessage(101);
            om.Write((short)xEffect.enEffectType);
            om.Write((short)xEffect.xRenderComponent.fVirtualHeight);
            om.Write((ushort)xEffect.xTransform.v2Pos.X);
            om.Write((ushort)xEffect.xTransform.v2Pos.Y);
            om.Write(xEffect.xRenderComponent.AsAnimated().iActiveAnimation);
            _Network_SendMessage(om);
        }
    }
}
