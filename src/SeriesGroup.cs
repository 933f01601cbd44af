/*
 * Fills a week-by-week graph from tb["monthInfo"]. Each entry is a string of second counts
 * separated by |, which becomes one series of hour values named after the week at its position.
 * After waiting one frame it clears and refills the series, activates those in use, refreshes the
 * graph and hides the rest up to seven.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SeriesGroup : MonoBehaviour
{
    enum weekName
    {
        第一周,
        第二周,
        第三周,
        第四周,
        第五周,
        第六周,
        第七周
    }
    public WMG_Axis_Graph wmg_axis_graph;

    public GameObject[] series = new GameObject[5];

    public WMG_Series[] seriesWMG = new WMG_Series[5];

    public IEnumerator ShowInfo(Hashtable tb)
    {
        ArrayList arTemp = (ArrayList)tb["monthInfo"];

        int index = 0;
        string[] tempWeek = new string[arTemp.Count];
        foreach (var item in arTemp)
        {
            tempWeek[index] = item.ToString();
            index++;
        }

        Debug.Log(tempWeek.Length);

        yield return null;
        for (int i = 0; i < tempWeek.Length; i++)
        {
            seriesWMG[i].pointValues.Clear();
        }

        string[][] temp = new string[tempWeek.Length][];

        for (int i = 0; i < tempWeek.Length; i++)
        {
            temp[i] = tempWeek[i].Split('|');
        }

        for (int i = 0; i < temp.Length; i++)
        {
            for (int j = 0; j < temp[i].Length; j++)
            {
                // Seconds become hours, so 7200 becomes 2; x is 0 for every point.
                seriesWMG[i].pointValues.Add(new Vector2(0,int.Parse(temp[i][j])/3600f));
            }
        }

        for (int i = 0; i < tempWeek.Length; i++)
        {
            // Series i takes the name of enum member i, so the first entry gets the first week
            // name.
            seriesWMG[i].seriesName = ((weekName)i).ToString();
            series[i].SetActive(true);
        }
        wmg_axis_graph.Refresh();

        for (int i = tempWeek.Length;i < 7;i++)
        {
            series[i].SetActive(false);
        }

    }
}
