using FalcoEngine;

/// <summary>
/// Clickable block of a level. A left click adds a cube on top of its stack (whatever stands there is
/// lifted); a right click removes the top cube of the stack, or the block itself when nothing is on it.
/// Placed cubes come from cube_ and carry this script too.
/// </summary>
public class chaps_scr : MonoBehaviour
{
    public Prefab cube_;
    public PlaySound PS;
    public float cube_size = 1.0f;
    public GameObject cube_up;
    public GameObject cube_down;

    public void f_press_next()
    {
        if (cube_up != null)
        {
            cube_up.GetComponent<chaps_scr>().f_press_next();
            return;
        }

        cube_up = cube_.Instantiate(transform.position + Vector3.up * cube_size, Quaternion.identity);
        cube_up.GetComponent<chaps_scr>().cube_down = gameObject;

        // Like the other level sounds, only while sound effects are on (status_sfx 0).
        if (PlayerPrefs.GetInt("status_sfx") == 0)
        {
            PS.PlayCubeWasPlacedSound();
        }
    }

    public void f_press_prev()
    {
        if (cube_up != null)
        {
            cube_up.GetComponent<chaps_scr>().f_press_prev();
            return;
        }

        if (cube_down != null)
        {
            cube_down.GetComponent<chaps_scr>().cube_up = null;
        }
        Destroy(gameObject);
    }
}
