// Stand-in for the Graph Maker plug-in (WMG_*), not the real library: keeps what the game sets, draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class WMG_Axis
{
    public List<string> axisLabels = new List<string>();
}

public class WMG_Axis_Graph : MonoBehaviour
{
    public WMG_Axis xAxis = new WMG_Axis();

    public void Refresh()
    {
    }
}

public class WMG_Series : MonoBehaviour
{
    public List<Vector2> pointValues = new List<Vector2>();
    public string seriesName;
}

public class WMG_Node : MonoBehaviour
{
}

public class WMG_Link : MonoBehaviour
{
}
