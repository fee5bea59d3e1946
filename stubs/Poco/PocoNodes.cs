// Stand-in for the Poco SDK (Poco): a dumper's root and the nodes over the GameObject tree.
using System.Collections.Generic;
using UnityEngine;

namespace Poco
{
    public abstract class AbstractDumper
    {
        public abstract AbstractNode getRoot();
    }

    public class AbstractNode
    {
        /// <summary>
        /// A node has no children unless a subclass finds some.
        /// </summary>
        public virtual List<AbstractNode> getChildren()
        {
            return new List<AbstractNode>();
        }
    }

    /// <summary>
    /// A GameObject; its children are the active objects under its transform, in sibling order,
    /// as the root lists only active objects.
    /// </summary>
    public class UnityNode : AbstractNode
    {
        private readonly GameObject m_GameObject;

        public UnityNode(GameObject obj)
        {
            m_GameObject = obj;
        }

        public override List<AbstractNode> getChildren()
        {
            List<AbstractNode> children = new List<AbstractNode>();
            if (m_GameObject == null)
            {
                return children;
            }

            Transform transform = m_GameObject.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                if (child.activeSelf)
                {
                    children.Add(new UnityNode(child));
                }
            }
            return children;
        }
    }
}
