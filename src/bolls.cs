/*
 * Scores a ball and replaces it. Each frame until the ball is resolved, it measures its distance
 * to the six holes that Player holds. A hole closer than dist_destyroy, or a drop below y = -1,
 * makes it report to Player. In the same frame it asks Player for a new ball and destroys itself.
 */
using FalcoEngine;

public class bolls : MonoBehaviour
{

	public GameObject hole_R_U;
	public GameObject hole_R_D;
	public GameObject hole_U_U;
	public GameObject hole_D_D;
	public GameObject hole_L_U;
	public GameObject hole_L_D;
	public float dist_destyroy;
	public float dist_hole_R_U;
	public float dist_hole_R_D;
	public float dist_hole_U_U;
	public float dist_hole_D_D;
	public float dist_hole_L_U;
	public float dist_hole_L_D;
	public GameObject pl_;
	/// <summary>
	/// 0 while in play; 1 once the ball has reported, which stops further checks and triggers the
	/// respawn.
	/// </summary>
	private int life_;
	/// <summary>
	/// Ball kind: 0 respawns through F_createRed, 1 through F_createCOLOR, 2 through F_createWhite
	/// and 3 through F_createBlack. Other values are never scored or respawned.
	/// </summary>
	public int color;
	private void Start()
	{
		// Looks up the object named Player and copies its hole references once.
		pl_ = GameObject.Find("Player");
        hole_R_U = pl_.GetComponent<Player>().hole_R_U;
        hole_R_D = pl_.GetComponent<Player>().hole_R_D;
        hole_U_U = pl_.GetComponent<Player>().hole_U_U;
        hole_D_D = pl_.GetComponent<Player>().hole_D_D;
        hole_L_U = pl_.GetComponent<Player>().hole_L_U;
        hole_L_D = pl_.GetComponent<Player>().hole_L_D;
    }
	private void Update()
	{
		if (life_ == 0)
		{
			dist_hole_R_U = Vector3.Distance(base.gameObject.transform.position, hole_R_U.transform.position);
			dist_hole_R_D = Vector3.Distance(base.gameObject.transform.position, hole_R_D.transform.position);
			dist_hole_U_U = Vector3.Distance(base.gameObject.transform.position, hole_U_U.transform.position);
			dist_hole_D_D = Vector3.Distance(base.gameObject.transform.position, hole_D_D.transform.position);
			dist_hole_L_U = Vector3.Distance(base.gameObject.transform.position, hole_L_U.transform.position);
			dist_hole_L_D = Vector3.Distance(base.gameObject.transform.position, hole_L_D.transform.position);
			if (dist_hole_R_U < dist_destyroy || dist_hole_R_D < dist_destyroy || dist_hole_U_U < dist_destyroy || dist_hole_D_D < dist_destyroy || dist_hole_L_U < dist_destyroy || dist_hole_L_D < dist_destyroy)
			{
				// A hole is a penalty for kinds 0 and 3, scores 1 for kind 1 and scores 0 for kind
				// 2.
				if (color == 0)
				{
					pl_.GetComponent<Player>().F_deductScore();
					life_ = 1;
				}
				if (color == 1)
				{
					pl_.GetComponent<Player>().F_addScore(1);
					life_ = 1;
				}
				if (color == 2)
				{
					pl_.GetComponent<Player>().F_addScore(0);
					life_ = 1;
				}
				if (color == 3)
				{
					pl_.GetComponent<Player>().F_deductScore();
					life_ = 1;
				}
			}
			// Dropping below y = -1 is a penalty for every kind.
			if ((double)base.transform.position.y < -1.0)
			{
				if (color == 0)
				{
					pl_.GetComponent<Player>().F_deductScore();
					life_ = 1;
				}
				if (color == 1)
				{
					pl_.GetComponent<Player>().F_deductScore();
					life_ = 1;
				}
				if (color == 2)
				{
					pl_.GetComponent<Player>().F_deductScore();
					life_ = 1;
				}
				if (color == 3)
				{
					pl_.GetComponent<Player>().F_deductScore();
					life_ = 1;
				}
			}
		}
		if (life_ == 1)
		{
			if (color == 0)
			{
				pl_.GetComponent<Player>().F_createRed();
				Destroy(base.gameObject);
			}
			if (color == 1)
			{
				// Kind 1 respawns as a random one of the three colour prefabs, not necessarily the
				// one it came from.
				pl_.GetComponent<Player>().F_createCOLOR();
				Destroy(base.gameObject);
			}
			if (color == 2)
			{
				pl_.GetComponent<Player>().F_createWhite();
				Destroy(base.gameObject);
			}
			if (color == 3)
			{
				pl_.GetComponent<Player>().F_createBlack();
				Destroy(base.gameObject);
			}
		}
	}
}
