/*
 * Draws its assigned IGraph2D during OnGUI, only while the static DRAW flag is true.
 */
using UnityEngine;
using TsiU;

namespace COW
{
public class Graph2D : MonoBehaviour
{
	private IGraph2D graph;
	public static bool DRAW = false;

	void OnGUI()
	{
		if(!DRAW)
			return;
		
		if(null == graph)
			return;

		graph.Draw(this);
	}

	public void SetGraph( IGraph2D g )
	{
		graph = g;
	}

	public IGraph2D GetGraph()
	{
		return graph;
	}
    }
}
