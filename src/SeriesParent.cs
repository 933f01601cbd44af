/*
 * Shows a sliding five-point window of one data series on a graph. InitValue reads rows whose
 * column 2 holds the value and whose column 0 supplies the label. It plots every row when there
 * are fewer than five, otherwise the window from minValue to maxValue. Dragging more than 50
 * pixels right moves the window one step toward the start, and more than 50 left one step toward
 * the end. Each step resets the drag origin, so one long drag can move several steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SeriesParent : MonoBehaviour, IDragHandler, IEventSystemHandler, IBeginDragHandler
{
    public WMG_Series series;

    private string[] values;

    /// <summary>
    /// The window covers indexes from minValue up to but not including maxValue, five points wide.
    /// </summary>
    private int minValue;
    private int maxValue = 5;

    public WMG_Axis_Graph seriesResert;

    private Vector2 startPos;
    private string[] labels;

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.position.x - startPos.x > 50)
        {
            UpdateLeftSeries();
            startPos = eventData.position;
        }
        else if (eventData.position.x - startPos.x < -50)
        {
            UpdateRightSeries();
            startPos = eventData.position;
        }
    }

    public IEnumerator InitValue(string[,] array)
    {
        Debug.Log(array.Length);
        // array.Length counts every cell, so dividing by 3 gives the row count of a three-column
        // array; 12 cells give 4 rows.
        values = new string[array.Length / 3];
        labels = new string[array.Length / 3];
        for (int i = 0; i < array.Length / 3; i++)
        {
            values[i] = array[i, 2];
            // Keeps the part after the first space, so "a b" gives "b"; the label must contain a
            // space.
            labels[i] = array[i, 0].Split(' ')[1];
        }
        // Waits one frame before touching the graph.
        yield return null;

        series.pointValues.Clear();
        seriesResert.xAxis.axisLabels.Clear();

        if (values.Length < maxValue)
        {
            for (int i = 0; i < values.Length; i++)
            {
                series.pointValues.Add(new Vector2(0, float.Parse(values[i])));
                seriesResert.xAxis.axisLabels.Add(labels[i]);
            }
        }
        else
        {
            for (int i = minValue; i < maxValue; i++)
            {
                series.pointValues.Add(new Vector2(0, float.Parse(values[i])));
                seriesResert.xAxis.axisLabels.Add(labels[i]);
            }
        }

        seriesResert.Refresh();
    }

    private void UpdateLeftSeries()
    {

        if (values.Length >= maxValue)
        {
            series.pointValues.Clear();
            seriesResert.xAxis.axisLabels.Clear();
            // At the start, minValue 0 leaves the window where it is, but it is still redrawn.
            if (minValue > 0 && maxValue > 5)
            {
                minValue--;
                maxValue--;
            }
            for (int i = minValue; i < maxValue; i++)
            {
                series.pointValues.Add(new Vector2(0, float.Parse(values[i])));
                seriesResert.xAxis.axisLabels.Add(labels[i]);
            }
            seriesResert.Refresh();
        }

    }

    private void UpdateRightSeries()
    {
        // Needs more than five values to move; with 8 values the window slides from 0–5 up to 3–8.
        if (values.Length > maxValue)
        {
            series.pointValues.Clear();
            seriesResert.xAxis.axisLabels.Clear();
            if (minValue < values.Length - 5 && maxValue < values.Length)
            {
                minValue++;
                maxValue++;
            }
            for (int i = minValue; i < maxValue; i++)
            {
                series.pointValues.Add(new Vector2(0, float.Parse(values[i])));
                seriesResert.xAxis.axisLabels.Add(labels[i]);
            }
            seriesResert.Refresh();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Uses where the press began, so the first step measures the whole drag so far.
        startPos = eventData.pressPosition;
    }
}
