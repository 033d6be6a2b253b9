/*
 * Once player_ comes within dist_ units, calls GameController.RestartGame, then disables itself
 * and sets is_dead_ so it fires once.
 */
using FalcoEngine;

public class redSquad_scr : MonoBehaviour
{
    public GameObject player_;

    public int is_dead_;

    public float dist_ = 3.0f;

    void Start()
    {
        is_dead_ = 0;
    }
    void Update()
    {

        float hit_dist = Vector3.Distance(gameObject.transform.position, player_.transform.position);

        if(hit_dist < dist_) {
            player_.GetComponent<GameController>().RestartGame();
            this.enabled = false;
            is_dead_ = 1;
        }
    }
}
