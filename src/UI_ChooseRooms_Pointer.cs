/*
 * Builds a row of page-indicator dots by cloning the point template, then lights one dot with the
 * tochka_on sprite and turns the others off. configurate must run before either change method,
 * because it creates the dots and lights the first one.
 */
using UnityEngine;
using System.Collections;

public class UI_ChooseRooms_Pointer : MonoBehaviour
{
    public GameObject point;
    public bool isReady = false;

    ArrayList points;

    public void configurate(int numOfPoints, bool isSkinsPage = false)
    {
        isReady = true;
        // The template is activated so the clones start active, then deactivated after the loop so
        // only the clones show.
        point.SetActive(true);

        points = new ArrayList();
        float StepPx = isSkinsPage ? 0.4f : 0.6f;
        for (int i = 0; i < numOfPoints; i++)
        {
            GameObject obj = Instantiate(point) as GameObject;
            obj.transform.parent = transform;
            // Dots are placed StepPx apart starting at -StepPx * n / 2; for 3 dots at 0.6 they sit
            // at -0.9, -0.3 and 0.3.
            obj.transform.localPosition = new Vector3(-StepPx * numOfPoints / 2f + StepPx * i, 0.36f, -1f);
            points.Add(obj);
        }

        point.SetActive(false);
        (points[0] as GameObject).GetComponent<tk2dSprite>().SetSprite("tochka_on");
    }

    /// <summary>
    /// roomNumber is 1-based, so room 1 lights the first dot; changeSkinsPage takes a 0-based page
    /// instead.
    /// </summary>
    public void changeCurrentRoom(int roomNumber)
    {
        for (int i = 0; i < points.Count; i++)
        {
            (points[i] as GameObject).GetComponent<tk2dSprite>().SetSprite("tochka_off");
        }

        (points[roomNumber - 1] as GameObject).GetComponent<tk2dSprite>().SetSprite("tochka_on");
    }

    public void changeSkinsPage(int pageNum)
    {
        for (int i = 0; i < points.Count; i++)
        {
            (points[i] as GameObject).GetComponent<tk2dSprite>().SetSprite("tochka_off");
        }

        (points[pageNum] as GameObject).GetComponent<tk2dSprite>().SetSprite("tochka_on");
    }
}
