/*
 * Shows speech bubbles above the object. Each display spawns a copy of a text prefab at the
 * position offset by shiftpos, keeps it for the given time, then destroys it. onStart shows the
 * first prefab at start, and Sighted shows it when onSight is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeechController : MonoBehaviour
{
    public float hangTime;

    public bool onStart = false;
    public bool onSight = false;

    public Vector3 shiftpos = new Vector3(0, 0.5f, 0);
    public List<GameObject> textobjects;

    void Start()
    {
        if (onStart)
        {
            Display(textobjects[0], hangTime, false);
        }
    }


    // Update is called once per frame
    void Update()
    {

    }

    public void Sighted()
    {
        if(onSight) StartCoroutine(TextShow(textobjects[0], hangTime, false));
    }

    public void Display(GameObject textobject, float hangtime, bool fade)
    {
        StartCoroutine(TextShow(textobject, hangtime, fade));
    }

    private IEnumerator TextShow(GameObject textobject, float hangtime, bool fade)
    {
        // The copy is not parented, so it stays where it spawned if the speaker moves, and
        // overlapping calls show several bubbles at once.
        var tempgo = Instantiate(textobject, transform.position + shiftpos, Quaternion.identity);

        Debug.Log(Time.time);

        yield return new WaitForSeconds(hangtime);

        Destroy(tempgo);

        Debug.Log("yeah boi");
    }
}
