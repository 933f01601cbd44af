/*
 * Declares route queries over a graph of WMG_Node and WMG_Link objects, one unweighted and one
 * weighted; both return links rather than nodes, so a caller walks the path link by link.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IWMG_Path_Finding {

	List<WMG_Link> FindShortestPathBetweenNodes(WMG_Node fromNode, WMG_Node toNode); // If successful will return a list of links that connect the two nodes. List is order from beginning to end.
	
	List<WMG_Link> FindShortestPathBetweenNodesWeighted(WMG_Node fromNode, WMG_Node toNode, bool includeRadii); // includeRadii is optional. This will compute the weight of a link to include the length within a node so that the shortest path is calculated to the link with the actual shortest length. Note: You will have to call setNodeRadius() on the graph prior to calling this function as the function uses that value.
	
}
