using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace JALTAVIK
{
    /// <summary>
    /// Friendly datastructure
    /// </summary>
    class Tree
    {
        /// <summary>
        /// Child nodes
        /// </summary>
        private List<Tree> nodes;

        /// <summary>
        /// The data stored at the node
        /// </summary>
        private object value;


        /// <summary>
        /// Indicates whether a node is checked
        /// </summary>
        private bool selected;


        /// <summary>
        /// Default constructor for no value
        /// </summary>
        public Tree()
        {
            value = null;
            nodes = new List<Tree>();
        }

        /// <summary>
        /// Constructor to create a tree with a value
        /// </summary>
        /// <param name="value"></param>
        public Tree(object value)
        {
            this.value = value;
            nodes = new List<Tree>();
        }
        
        /// <summary>
        /// Constructor to create a tree from a TreeView
        /// </summary>
        /// <param name="tree"></param>
        public Tree(TreeView tree)
        {
            // A tree built from a TreeView has a null value, so ToString gives an empty string.
            nodes = new List<Tree>();
            for (int i = 0; i < tree.Nodes.Count; i++)
            {
                nodes.Add(new Tree(tree.Nodes[i]));
            }
        }


        /// <summary>
        /// Constructor to create a tree from a TreeNode
        /// </summary>
        /// <param name="tree"></param>
        private Tree(TreeNode tree)
        {
            nodes = new List<Tree>();
            value = tree.Text;
            selected = tree.Checked;
            Tree node;
            for (int i = 0; i < tree.Nodes.Count; i++)
            {
                node = new Tree(tree.Nodes[i]);
                // Repeats the Checked value that the child constructor already set.
                node.Selected = tree.Nodes[i].Checked;
                nodes.Add(node);
            }
        }



        /// <summary>
        /// Get a TreeView version of this tree
        /// </summary>
        /// <returns></returns>
        public TreeView toTreeView()
        {
            TreeView tree = new TreeView();

            TreeNode node;
            for (int i = 0; i < Nodes.Count; i++)
            {
                // Only the text of each value survives; a round trip through a TreeView turns
                // values into strings.
                node = new TreeNode(Nodes[i].ToString());
                node.Checked = Nodes[i].Selected;
                tree.Nodes.Add(node);
                addAllNodes(node, Nodes[i]);
            }
            // The root itself is not added as a node; only its children become top-level nodes.
            tree.ExpandAll();
            return tree;
        }

        /// <summary>
        /// Recursive method to build a tree
        /// </summary>
        /// <param name="t"></param>
        /// <param name="tree"></param>
        public static void addAllNodes(TreeNode t, Tree tree)
        {
            TreeNode node;
            for (int i = 0; i < tree.Nodes.Count; i++)
            {
                node = new TreeNode(tree.Nodes[i].ToString());
                node.Checked = tree.Nodes[i].Selected;
                t.Nodes.Add(node);
                addAllNodes(node, tree.Nodes[i]);
            }
        }
        
        /// <summary>
        /// Returns the text representation of this node
        /// </summary>
        public override string ToString()
        {
            if (value == null)
            {
                return "";
            }
            return value.ToString();
        }

        /// <summary>
        /// Add a node to the end of the list below this one
        /// </summary>
        public void addNode(Tree node)
        {
            this.nodes.Add(node);
        }
        
        /// <summary>
        /// Properties for reading some items
        /// </summary>
        public List<Tree> Nodes
        {
            get { return nodes; }
        }


        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;
            }
        }
    }
}
