/*
 * Highlights a button while the cursor is within dist_ of it, and on a left click there calls the
 * Menu_scr on pl_, choosing the sfx or music setter by its_musik_but.
 */
using FalcoEngine;

public class sfxBut_scr : MonoBehaviour
{
    public GameObject stay_;
    public GameObject ready_;
    public GameObject cursor_;
    public float dist_;
    public GameObject pl_;
    public int its_musik_but;

    private void Start()
    {
        f_stay();
    }

    private void Update()
    {
        float _dist = Vector3.Distance(this.gameObject.transform.position, cursor_.transform.position);

        // At a distance of exactly dist_ neither branch runs, so the button keeps its last look.
        if (_dist < dist_)
        {
            f_ready();
            //매니저에 신호보낸다.

            if (its_musik_but == 0)
            {
                if (Input.GetMouseButtonDown(0))
                    pl_.GetComponent<Menu_scr>().f_set_sfx();
            }
            // Any value other than 0 or 1 leaves a click unhandled.
            if (its_musik_but == 1)
            {
                if (Input.GetMouseButtonDown(0))
                    pl_.GetComponent<Menu_scr>().f_set_musik();
            }
        }

        if (_dist > dist_)
        {
            f_stay();
        }
    }

    public void f_stay()
    {
        stay_.enabled = true;
        ready_.enabled = false;
    }

    public void f_ready()
    {
        stay_.enabled = false;
        ready_.enabled = true;
    }
}
