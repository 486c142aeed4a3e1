/*
 * Base class whose virtual hooks OnAdd, OnRemove, Update and OnInstruction do nothing until a
 * subclass overrides them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace SoG
{
	public class Bagman
	{
		public virtual void OnAdd()
		{
		}

		public virtual void OnRemove()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void OnInstruction(byte byInstructionID, params float[] afParams)
		{
		}
	}
}
