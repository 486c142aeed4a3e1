/*
 * A rock that breaks only when an enemy of type Boar hits it with its "BoarCharge" attack; the
 * boar is bounced back and the rock is marked for destruction. On destruction it broadcasts
 * instruction code 0 so peers mark their copy too, then plays a rock-break effect, a camera shake
 * and a fanfare.
 */
namespace SoG
{
#region using
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

#endregion
public class Unique_BreakableRockWestField : DynamicEnvironment
{
    public FlagCodex.FlagID enFlagToTriggerOnFinish;
    public Rectangle recCollider;
    public Quests.QuestCodex.QuestID enQuestID;
    public byte byQuestObjectiveID;

    public List<Enemy> lxChickensToEnter = new List<Enemy>();

    public Unique_BreakableRockWestField()
	{
	}

    public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
    {
        if (xAtPhase != null)
        {
            // The check uses the entity ultimately behind the attack, so a charge counts even when
            // its phase is owned by something else.
            IEntity xOwner = xAtPhase.xOwner.GetTrueOwner();
            if (xOwner.enEntityType != IEntity.EntityType.Enemy)
                return;
            if ((xOwner as Enemy).enType == EnemyCodex.EnemyTypes.Boar)
                if (xAtPhase.xStats.sAttackHandle == "BoarCharge")
                {
                    bToBeDestroyed = true;
                    ((xOwner as Enemy).xBehaviour as Behaviours.BoarAI).BounceBack();
                }
        }
    }

    public override void OnNetworkInstruction(params float[] p_af)
    {
        if (p_af[0] == 0)
        {
            bToBeDestroyed = true;

        }
    }

    public override void Update()
    {
    }

    public override void OnDestroy()
    {
        // A fresh array leaves index 0 at 0, the code OnNetworkInstruction responds to.
        float[] param = new float[1];
        SendNetworkInstruction(param);


        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.RockBreak, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        Program.GetTheGame().xCamera.SetShake(40);
        Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
    }
}
}
