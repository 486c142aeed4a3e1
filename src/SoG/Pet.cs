namespace SoG
{
	/// <summary>
	/// Adds nothing to NPC.
	/// </summary>
	public class Pet : NPC
	{
	}

	/// <summary>
	/// A simple description of all within for a given pet type that may be acquired by the player
	/// </summary>
	public class PetDescription
	{
		public NPCCodex.NPCTypes enNPCType;
		public EnemyCodex.EnemyTypes enEnemyType;

		/// <summary>
		/// Links a pet's NPC type to its enemy type. Both are stored as given.
		/// </summary>
		public PetDescription(NPCCodex.NPCTypes enNPCType, EnemyCodex.EnemyTypes enEnemyType)
		{
			this.enNPCType = enNPCType;
			this.enEnemyType = enEnemyType;
		}
	}
}
