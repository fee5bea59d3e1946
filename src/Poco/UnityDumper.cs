/*
 * Provides a dumper whose root node holds one UnityNode for each top-level GameObject in the
 * scene.
 */
using System.Collections.Generic;
using Poco;
using UnityEngine;

namespace Poco {
	public class UnityDumper : AbstractDumper {
		public UnityDumper () {
		}

		public override AbstractNode getRoot () {
			return new RootNode ();
		}
	}

	public class RootNode : AbstractNode {

		private List<AbstractNode> children;

		public RootNode () {
			// FindObjectsOfType returns only active objects, and the list is built once here, so
			// the root is a snapshot taken when it is constructed.
			var roots = GameObject.FindObjectsOfType (typeof(GameObject));
			children = new List<AbstractNode> ();
			foreach (GameObject go in roots) {
				if (go.transform.parent == null) {
					AbstractNode child = new UnityNode (go);
					children.Add (child);
				}
			}
		}

		public override List<AbstractNode> getChildren () {
			return children;
		}
	}
}
