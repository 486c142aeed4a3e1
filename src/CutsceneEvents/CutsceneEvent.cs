using System;
using SoG;
using Watchers;
using Microsoft.Xna.Framework;
namespace CutsceneEvents{public class MoveCameraEventV2 : CutsceneEvent{private MoveCameraToPositionV2 xCamWatcher;private Vector2 v2Target;private Single fSpeed;public MoveCameraEventV2(Vector2 v2Target, int iTime){this.xCamWatcher = new MoveCameraToPositionV2(v2Target, iTime);}public MoveCameraEventV2(Vector2
v2Target, Single fSpeed){this.v2Target = v2Target;this.fSpeed = fSpeed;}public override void OnEnter(){if(this.fSpeed > 0.0f){Vector2 v2CameraCenter = Utility.Vector2_ToInts(Program.game.xCamera.v2TopLeft + new Vector2(Program.game.xCamera.iScreenWidth, Program.game.xCamera.iScreenHeight) / 2.0f);Single fDistance = Vector2.Distance(this.v2Target, v2CameraCenter);Int32 iTimeAtNormalSpeed = (Int32)(fDistance / this.fSpeed);this.xCamWatcher = new MoveCameraToPositionV2(this.v2Target, iTimeAtNormalSpeed);}Program.game._EntityMaster_AddWatcher(this.xCamWatcher, false);}public override
void Update(){if (this.xCamWatcher.bToBeDestroyed){bToBeDestroyed = true;}}}public class CreateWatcherEvent : CutsceneEvent{private Watcher xToAdd;public CreateWatcherEvent(Watcher xToAdd){this.xToAdd = xToAdd;}public override
void OnEnter(){Program.game._EntityMaster_AddWatcher(xToAdd, true);bToBeDestroyed = true;}}}
