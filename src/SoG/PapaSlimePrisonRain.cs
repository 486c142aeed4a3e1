/*
 * Flies a slime blob in a straight line to a target, then turns it into a slime floor and traps
 * players near the landing spot. SetTarget on the host, or OnNetworkInstruction on a client, sets
 * direction and speed and lets Update run. Each frame Update moves the blob and adds a changing
 * height offset; when the counter equals iTravelFrames it unregisters the shadow, spawns particles
 * and adds the object to lxToRecall. Recall lays a green or red floor under the ID after this
 * object's own, and on the host it puts each qualifying player into a prison.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG {

	public class PapaSlimePrisonRain : DynamicEnvironment  {
		
		public StaticRenderComponent	xShadowRC;
		public float					fSpeed;
		/// <summary>
		/// Random value from 2 to 5, drawn in the constructor; sets how far the blob arcs on
		/// screen.
		/// </summary>
		public float					fHeightMod;
		private	int						iCounter;
		/// <summary>
		/// Flight length; SetTarget divides the distance by it, so a flight started there lands on
		/// frame 90.
		/// </summary>
		private	int						iTravelFrames						= 90;
		public Vector2					v2TravelDir							= Vector2.Zero;
		/// <summary>
		/// ID for the floor created in Recall, one above this object's ID.
		/// </summary>
		private	ushort					iFloorSlimeID;

		/// <summary>
		/// Update does nothing until a target or network instruction arrives.
		/// </summary>
		private bool bTargetSet;


		public PapaSlimePrisonRain()	{
			bNetworkSynchEnabled			= false;
			fHeightMod						= (float)Program.GetTheGame().randomInVisual.NextDouble()*3f+2f;
		}

		public void SetTarget(Vector2 v2Pos) {
			iFloorSlimeID					= (ushort)(iID+1);

			bTargetSet						= true;
			v2TravelDir						= Vector2.Normalize(v2Pos-xTransform.v2Pos);
			// A target 180 units away gives fSpeed 2 per frame.
			fSpeed							= Vector2.Distance(v2Pos, xTransform.v2Pos) / iTravelFrames;
		}

		public override void Update() {
			if (!bTargetSet)
				return;

			iCounter++;
			// The added amount rises linearly from -fHeightMod toward +fHeightMod, so the summed Y
			// offset falls to its lowest near frame 45, then climbs back. Over 90 frames the terms
			// add to -90h + 91h, leaving the offset at +fHeightMod.
			float fYAdjustment				= -fHeightMod+fHeightMod*2*(iCounter / (float)iTravelFrames);

			xRenderComponent.v2OffsetRenderPos.Y						+= fYAdjustment;
			xTransform.v2Pos				+= v2TravelDir*fSpeed;

			// Landing runs on the single frame where the counter equals the flight length.
			if (iCounter == iTravelFrames) {
				bToBeDestroyed				= true;
				Game1 game					= Program.GetTheGame();
				game.xRenderMaster.UnregisterRenderComponenent(xShadowRC);
				game.xEntityMaster.lxToRecall.Add(this);

				Random rng			= Program.GetTheGame().randomInVisual;
				Vector2 v2Pos		= xTransform.v2Pos;
				// Twelve particles, red ones for the red variant and the default slime ones for
				// every other type.
				for (int i=0; i<12; i++) {
					Vector2 v2Dir	= new Vector2(-1+(float)rng.NextDouble()*2f, -1+(float)rng.NextDouble()*2f);
					if (v2Dir == Vector2.Zero) v2Dir = new Vector2(1f, 0);
					v2Dir.Normalize();
					float fTime = (float)rng.NextDouble();
					SortedAnimated xEffect;
					if (enType == DynamicEnvironmentCodex.ObjectTypes.MonsterSpawn_PapaSlimePrisonRain_Red)
						xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle, 
							v2Dir*(0.5f+(float)Program.GetTheGame().randomInVisual.NextDouble()*2f),	35+(int)(25*fTime), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
					else
						xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, 
							v2Dir*(0.5f+(float)Program.GetTheGame().randomInVisual.NextDouble()*2f),	35+(int)(25*fTime), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
					xEffect.xRenderComponent.fVirtualHeight	+= xRenderComponent.fVirtualHeight;
					(xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f+fTime*0.6f;
				}
			}
		}

		public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType) {
			bToBeDestroyed					= true;
		}

		public override void OnNetworkInstruction(params float[] p_af) {
			// Layout of the instruction: speed, then the travel direction's X and Y. The floor
			// slime takes the next ID, as SetTarget gives it on the host.
			iFloorSlimeID					= (ushort)(iID+1);
			fSpeed							= p_af[0];
			v2TravelDir						= new Vector2(p_af[1], p_af[2]);
			// Restarting the counter gives a client's flight the same length counted from when the
			// instruction arrives.
			iCounter						= 0;
			bTargetSet						= true;
		}

		public override void Recall() {
			Game1 game						= Program.GetTheGame();

			// The host's creation message is switched off while the floor is added, since host and
			// clients each lay the floor themselves under the same ID.
			DynamicEnvironmentCodex.bClientCreationEnabled		= false;
			// Red rain gets the red floor; any other type gets the green one.
			if (enType != DynamicEnvironmentCodex.ObjectTypes.MonsterSpawn_PapaSlimePrisonRain_Red)
				game._EntityMaster_AddDynamicEnvironment(iFloorSlimeID, DynamicEnvironmentCodex.ObjectTypes.PapaSlime_GreenSlimePrisonFloor, 
					xTransform.v2Pos, 0f, xCollisionComponent.ibitCurrentColliderLayer);
			else
				game._EntityMaster_AddDynamicEnvironment(iFloorSlimeID, DynamicEnvironmentCodex.ObjectTypes.PapaSlime_RedSlimePrisonFloor, 
					xTransform.v2Pos, 0f, xCollisionComponent.ibitCurrentColliderLayer);

			DynamicEnvironmentCodex.bClientCreationEnabled		= true;

			// Only the host creates prisons.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
				return;

			// Prisons
			foreach (PlayerView xPinfo in game.dixPlayers.Values) {
				// A player is caught when alive, when the circular check with 8 and 5 against the
				// landing spot passes, and when not already in the EnterSpawnHole to
				// EnterSpawnHoleWalk range. The animation set below puts them in that range, so a
				// second landing skips them.
				if (xPinfo.xViewStats.bIsDead == false && Utility.CheckCircularCollisionAgainstPosition(xTransform.v2Pos, xPinfo.xEntity.xTransform.v2Pos, 8, 5)
					&& !Utility.IsWithinRange(xPinfo.xEntity.xRenderComponent.iActiveAnimation, (int)(PlayerEntity.AzothAnimations.EnterSpawnHole), (int)(PlayerEntity.AzothAnimations.EnterSpawnHoleWalk))) {

					DynamicEnvironmentCodex.ObjectTypes enPrison	= DynamicEnvironmentCodex.ObjectTypes.PapaSlime_GreenSlimePrison;
					if (enType == DynamicEnvironmentCodex.ObjectTypes.MonsterSpawn_PapaSlimePrisonRain_Red)
						enPrison	= DynamicEnvironmentCodex.ObjectTypes.PapaSlime_GreenSlimePrison_Red;

					if (enPrison == DynamicEnvironmentCodex.ObjectTypes.PapaSlime_GreenSlimePrison_Red) {
						// The prison is placed one unit below the player and bound to them.
						RedSlimePrison xPrison			= game._EntityMaster_AddDynamicEnvironment(enPrison, xPinfo.xEntity.xTransform.v2Pos+new Vector2(0, 1)) as RedSlimePrison;
						xPrison.SetPlayer(xPinfo.xEntity);

					} else {
						SlimePrison xPrison				= game._EntityMaster_AddDynamicEnvironment(enPrison, xPinfo.xEntity.xTransform.v2Pos+new Vector2(0, 1)) as SlimePrison;
						xPrison.SetPlayer(xPinfo.xEntity);

					}
					xPinfo.xEntity.xRenderComponent.SwitchAnimation((ushort)PlayerEntity.AzothAnimations.EnterSpawnHole, Animation.CancelOptions.RestartIfPlaying);
					xPinfo.xEntity.bShieldUp	= false;
					xPinfo.xEntity.bIsPushing	= false;
				}
			}

		}

	}
}
