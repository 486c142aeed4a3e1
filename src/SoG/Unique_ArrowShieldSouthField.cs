/*
 * A field target that reacts only to attacks whose handle is "Arrow": the hit marks it for
 * destruction, places a static arrow sprite at the impact point, opens the linked gate, sets the
 * Unique_ArrowShieldSouthField flag and tells peers where it struck. LinkGate must be called
 * before any hit, since AddZeArrow opens xGateControlled.
 */
namespace SoG
{
#region using
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion
public class Unique_ArrowShieldSouthField : DynamicEnvironment
{
    #region SET_IN_STONE
    public FlagCodex.FlagID enFlagToTriggerOnFinish;
    public Gate xGateControlled;
    #endregion

    public Unique_ArrowShieldSouthField()
    {
    }

    public void LinkGate(Gate xGateControlled)
    {
        this.xGateControlled = xGateControlled;
    }

    public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
    {
        if (xAtPhase != null)
            if (xAtPhase.xStats.sAttackHandle == "Arrow")
            {
                bToBeDestroyed = true;

                AddZeArrow(xAtColData.v2PointOfImpact);
                // Index 0 stays 0, the code OnNetworkInstruction checks for; indexes 1 and 2 carry
                // the impact point.
                float[] param = new float[3];
                param[1] = xAtColData.v2PointOfImpact.X;
                param[2] = xAtColData.v2PointOfImpact.Y;

                SendNetworkInstruction(param);
                Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");

            }
    }

    public void AddZeArrow(Vector2 v2Pos)
    {

        Program.GetTheGame()._LoadObject_LoadArbitraryStatic("Bkg/Zone011_EvergrindSouth/arrow_fnas", v2Pos, new Vector2(2, 1), 0);
        xGateControlled.Open();
        Program.GetTheGame().xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.Unique_ArrowShieldSouthField);

    }

    public override void OnNetworkInstruction(params float[] p_af)
    {
        if (p_af[0] == 0)
        {
            // Code 0 replays the hit on a peer (arrow sprite, gate, flag and fanfare) without
            // sending anything back.
            AddZeArrow(new Vector2(p_af[1], p_af[2]));
			Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
        }
    }

    public override void Update()
    {
        // Forced to false on every frame, whatever it was set to elsewhere.
        bDestroyOnHit = false;
    }

    public override void OnDestroy()
    {
        Program.GetTheGame().xCamera.SetShake(40);

    }
}
}
