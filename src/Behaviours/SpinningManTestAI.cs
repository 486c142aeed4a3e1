/*
 * Steps the owner's animation through its animation keys in ascending order, switching every
 * iChangeAnimationTime updates and wrapping to the lowest key after the highest.
 */
using SoG;
namespace Behaviours
{
 public class SpinningManTestAI : EnemyBehaviour
 {
  int iCounter;
  int iNextHardUpdate;
  int iChangeAnimationTime;
  ushort iPrevAnim;
  ushort iLowest;


  public SpinningManTestAI(Enemy xEnemy, int iChangeAnimationTime)
  {
   this.xOwner = xEnemy;
   this.iChangeAnimationTime = iChangeAnimationTime;

   // Starts the minimum search at the largest ushort; with no animations it stays 65535.
   iLowest = 65535;
   foreach (ushort A in this.xOwner.xRenderComponent.dixAnimations.Keys)
    if (A < iLowest)
     iLowest = A;

   iPrevAnim = iLowest;

   this.xOwner.xRenderComponent.SwitchAnimation( iPrevAnim, Animation.CancelOptions.IgnoreIfPlaying );
  }

  public override void OnUpdate()
  {
   iCounter++;
   if( iCounter >= iChangeAnimationTime )
   {
    iCounter = 0;

    ushort iNext = 65535;
    // With keys 2, 5 and 9 and current 5 this finds 9; from 9 nothing is larger, so it wraps to 2.
    foreach (ushort A in this.xOwner.xRenderComponent.dixAnimations.Keys)
     if (A > iPrevAnim && A < iNext)
      iNext = A;

    if( iNext < 65535 )
     iPrevAnim = iNext;
    else
     iPrevAnim = iLowest;

    this.xOwner.xRenderComponent.SwitchAnimation( iPrevAnim, Animation.CancelOptions.IgnoreIfPlaying );
   }

   // Runs on every update, not only when the animation changes.
   xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
  }
 }
}
