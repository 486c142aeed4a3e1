// Stand-in for the missing art: a ContentManager that gives a blank placeholder texture, font or shader for an asset with no file; real files under Content/ load as before.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Placeholders
{
    public class BlankContentManager : ContentManager
    {
        private readonly Dictionary<string, object> dsxBlanks = new Dictionary<string, object>();

        public BlankContentManager(IServiceProvider serviceProvider, string rootDirectory) : base(serviceProvider, rootDirectory)
        {
        }

        /// <summary>
        /// Unlike the base ContentManager, which throws ContentLoadException when an asset has no
        /// file, a Texture2D, SpriteFont or Effect with no file gets a blank made here and kept
        /// under its name; other types still go to base.Load and throw as usual.
        /// </summary>
        public override T Load<T>(string assetName)
        {
            object xBlank;
            if (!this.dsxBlanks.TryGetValue(assetName, out xBlank))
            {
                if (this.AssetExists(assetName))
                {
                    return base.Load<T>(assetName);
                }
                xBlank = BlankContentManager.CreateBlank(typeof(T), assetName, ((IGraphicsDeviceService)this.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice);
                if (xBlank == null)
                {
                    return base.Load<T>(assetName);
                }
                this.dsxBlanks[assetName] = xBlank;
            }
            return (T)xBlank;
        }

        private bool AssetExists(string assetName)
        {
            try
            {
                this.OpenStream(assetName).Dispose();
                return true;
            }
            catch (ContentLoadException)
            {
                return false;
            }
        }

        public override void Unload()
        {
            base.Unload();
            foreach (IDisposable xBlank in this.dsxBlanks.Values.OfType<IDisposable>())
            {
                xBlank.Dispose();
            }
            this.dsxBlanks.Clear();
        }

        private static object CreateBlank(Type type, string assetName, GraphicsDevice xDevice)
        {
            if (type == typeof(Texture2D))
            {
                // A palette is a strip of colours that is read a pixel a colour; other art is one blank pixel.
                return assetName.Contains("Palettes") ? BlankContentManager.CreateTexture(xDevice, 64, 1) : BlankContentManager.CreateTexture(xDevice, 1, 1);
            }
            if (type == typeof(SpriteFont))
            {
                return BlankContentManager.CreateFont(xDevice);
            }
            if (type == typeof(Effect))
            {
                return new BlankEffect(xDevice);
            }
            return null;
        }

        private static Texture2D CreateTexture(GraphicsDevice xDevice, int iWidth, int iHeight)
        {
            Texture2D tx = new Texture2D(xDevice, iWidth, iHeight);
            // The pixels keep Color's default of transparent black, so a blank texture draws
            // nothing where a real one would draw art.
            tx.SetData(new Color[iWidth * iHeight]);
            return tx;
        }

        /// <summary> A font with a fixed-size blank glyph for each printable ASCII character; others draw as '?'. </summary>
        private static SpriteFont CreateFont(GraphicsDevice xDevice)
        {
            const int iGlyphWidth = 7, iLineHeight = 14;
            List<char> lc = new List<char>();
            List<Rectangle> lrecBounds = new List<Rectangle>();
            List<Rectangle> lrecCropping = new List<Rectangle>();
            List<Vector3> lv3Kerning = new List<Vector3>();
            for (char c = ' '; c <= '~'; c++)
            {
                lc.Add(c);
                lrecBounds.Add(new Rectangle(0, 0, iGlyphWidth, iLineHeight));
                lrecCropping.Add(new Rectangle(0, 0, iGlyphWidth, iLineHeight));
                lv3Kerning.Add(new Vector3(0, iGlyphWidth, 0));
            }
            // Text measured with this font comes out 7 pixels a character and 14 a line, so "abc"
            // gives 21 by 14, whatever real font it replaces.
            return new SpriteFont(BlankContentManager.CreateTexture(xDevice, iGlyphWidth, iLineHeight), lrecBounds, lrecCropping, lc, iLineHeight, 0f, lv3Kerning, '?');
        }
    }

    /// <summary>
    /// A shader that draws sprites plainly (it is MonoGame's sprite shader) and carries every parameter
    /// that the game sets by name on its shaders, so that each SetValue finds its parameter.
    /// </summary>
    public class BlankEffect : SpriteEffect
    {
        private static readonly string[] asBoolParameters = { "KeepColor" };

        private static readonly string[] asVectorParameters =
        {
            "WhiteGrade", "Desaturation", "progress", "rotation", "lightIntensity", "fallOff", "discardAlpha", "ReplacementPalette",
            "distortMapOffset", "distortGrade", "gleamWidth", "width", "wavewidth", "foo", "center", "ColorToKeepOrDiscard",
            "v2RippleSourceCoord", "displacement", "alphaThreshold", "topInstead", "glowColor", "effectProgress", "aspectRatio",
            "StartGradient", "SecondColor", "SampleOffsets", "ReplacementPalette2", "LolCol", "Intensity", "GradientWidth",
            "FirstColor", "Contrast", "waveheight", "version", "v2TextureRatio", "textureOffset", "textureDistortionOffset",
            "textureDistortionGrade", "pixelSize", "luminationGrade", "height", "extrared", "effectLength", "effectGrade",
            "downTurn", "distortionRadius", "distortionCenter", "distortionAmount", "colorB", "colorA", "alphaMapOffsetB",
            "alphaMapOffsetA", "Width", "Falloff"
        };

        /// <summary> How many elements an array parameter (a palette, sample offsets...) takes. </summary>
        private const int iArrayLength = 64;

        /// <summary>
        /// Unlike a compiled game shader, this one only stores the values set on these added
        /// parameters; the sprite shader that draws never reads them.
        /// </summary>
        public BlankEffect(GraphicsDevice xDevice) : base(xDevice)
        {
            // The sprite shader's own parameters stay first, where its constant buffer finds them.
            List<EffectParameter> lxParameters = this.Parameters.ToList();
            foreach (string sName in BlankEffect.asBoolParameters)
            {
                lxParameters.Add(BlankEffect.CreateParameter(sName, EffectParameterClass.Scalar, EffectParameterType.Bool, 1, new EffectParameter[0]));
            }
            foreach (string sName in BlankEffect.asVectorParameters)
            {
                EffectParameter[] axElements = new EffectParameter[BlankEffect.iArrayLength];
                for (int i = 0; i < axElements.Length; i++)
                {
                    axElements[i] = BlankEffect.CreateParameter(sName + i, EffectParameterClass.Vector, EffectParameterType.Single, 4, new EffectParameter[0]);
                }
                lxParameters.Add(BlankEffect.CreateParameter(sName, EffectParameterClass.Vector, EffectParameterType.Single, 4, axElements));
            }
            typeof(Effect).GetProperty("Parameters").SetValue(this, BlankEffect.CreateCollection(lxParameters.ToArray()));
        }

        // MonoGame builds effect parameters only from compiled shader files; with none to read, they are made as it makes them.
        private static EffectParameterCollection CreateCollection(EffectParameter[] axParameters)
        {
            return (EffectParameterCollection)typeof(EffectParameterCollection).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(EffectParameter[]) }).Invoke(new object[] { axParameters });
        }

        private static EffectParameter CreateParameter(string sName, EffectParameterClass enClass, EffectParameterType enType, int iColumns, EffectParameter[] axElements)
        {
            EffectAnnotationCollection xAnnotations = (EffectAnnotationCollection)typeof(EffectAnnotationCollection).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0].Invoke(new object[] { new EffectAnnotation[0] });
            ConstructorInfo xConstructor = typeof(EffectParameter).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).First(x => x.GetParameters().Length == 10);
            return (EffectParameter)xConstructor.Invoke(new object[] { enClass, enType, sName, 1, iColumns, "", xAnnotations, BlankEffect.CreateCollection(axElements), BlankEffect.CreateCollection(new EffectParameter[0]), new float[iColumns] });
        }
    }
}
