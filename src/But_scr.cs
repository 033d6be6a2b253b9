using FalcoEngine;

/// <summary>
/// Clickable 3D button of the main menu: lit while the 3D cursor is within dist_, and a left click there
/// plays the menu click, passes click_id to the menu and runs its action (4 new game, 1 continue, 2 save
/// sound, 3 quit). While lock_click is 1 (Continue without saved progress) it does nothing.
/// </summary>
public class But_scr : MonoBehaviour
{
    public GameObject stay_;
    public GameObject ready_;
    public GameObject cursor_;
    public float dist_;
    public GameObject pl_;
    public int click_id;
    public int lock_click;

    private void Start()
    {
        f_stay();
    }

    private void Update()
    {
        if (lock_click == 1)
        {
            return;
        }

        float _dist = Vector3.Distance(this.gameObject.transform.position, cursor_.transform.position);

        if (_dist < dist_)
        {
            f_ready();

            if (Input.GetMouseButtonDown(0))
            {
                Menu_scr menu = pl_.GetComponent<Menu_scr>();
                menu.f_click_sfx();
                menu.click_id = click_id;
                menu.f_change();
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
