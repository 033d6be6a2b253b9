/*
 * Logs other_chapters' name every frame once Start sets go_attach to 1 and null_chapters has a
 * parent.
 */
using FalcoEngine;

public class Hub : MonoBehaviour
{
    public GameObject null_chapters;
    public GameObject other_chapters;
	public int go_attach;
	private void Start()
	{
		go_attach = 1;
	}
	private void Update()
	{
		if (go_attach == 1 && null_chapters.transform.parent != null)
		{
			Debug.Log("go_attach:" + other_chapters.name);
		}
	}
}
