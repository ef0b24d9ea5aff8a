// Stands in for the A* Pathfinding Project's graph node: only its world position.
using UnityEngine;

namespace Pathfinding {
	public class Node {
		public Vector3 position;

		public Node(Vector3 position) {
			this.position = position;
		}
	}
}
