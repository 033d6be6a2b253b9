/*
 * Watches a dropped piece for about four seconds of play: if it falls below the player's fall
 * height it ends the game and destroys itself, otherwise it freezes, turns gray and reports its
 * height to the player.
 */
using FalcoEngine;

public class Prefs : MonoBehaviour
{
    private float time;
    /// <summary>
    /// Becomes 1 after freezing, which stops every later check in Update.
    /// </summary>
    private int freez;

    public GameObject obj_color;
    public GameObject obj_gray;

    float drop_hight;

    public Prefs()
    {
    }

    private void Start()
    {
        time = 0.0f;
        freez = 0;
    }


    private void Update()
    {
        if (freez == 0)
        {
            // Doubled delta means the limit of 8 is reached after about 4 seconds.
            time += Time.deltaTime * 2.0f;
            if (time < 8)
            {
                GameObject p_player = GameObject.Find("Player");
                Player ScPlayer = p_player.GetComponent<Player>();
                drop_hight = ScPlayer.fall_hight;

                if (gameObject.transform.position.y < drop_hight)
                {
                    ScPlayer.F_setGameOver();
                    Destroy(gameObject);
                }
            }
            if (time > 8)
            {
                GameObject p_player = GameObject.Find("Player");
                Player ScPlayer = p_player.GetComponent<Player>();
                // Runs once, since freez is set to 1 below.
                ScPlayer.cur_hight = gameObject.transform.position.y;
                ScPlayer.F_setReady();

                gameObject.GetComponent<Rigidbody>().isStatic = true;
                obj_color.enabled = false;
                obj_gray.enabled = true;
                freez = 1;
                Debug.Log("Freez");
            }

        }

    }
}
