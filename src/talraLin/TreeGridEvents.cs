using System.Windows.Forms;
using System.ComponentModel;

namespace talraLin
{
    #region CollapsingEventArgs & CollapsingEventHandler
    /// <summary>
    /// Contains event data for the TreeGrid's Collapsing event.
    /// </summary>
    public class CollapsingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Hiding the parameterless constructor forces every instance to be built with a node.
        /// </summary>
        private CollapsingEventArgs()
        {
        }
        private TreeGridNode _node;
        /// <summary>
        /// Returns the Node that collapsed.
        /// </summary>
        public TreeGridNode Node
        {
            get { return _node; }
        }

        /// <summary>
        /// Constructor with Node specified.
        /// </summary>
        /// <param name="node"></param>
        public CollapsingEventArgs(TreeGridNode node)
        {
            // The node is stored as given; null is not rejected.
            _node = node;
        }
    }
    #endregion

    #region CollapsedEventArgs & CollapsedEventHandler
    /// <summary>
    /// Contains event data for the TreeGrid's Collapsed event.
    /// </summary>
    public class CollapsedEventArgs : TreeGridNodeEventBase
    {
        /// <summary>
        /// Constructor with Node specified.
        /// </summary>
        /// <param name="node"></param>
        public CollapsedEventArgs(TreeGridNode node)
            : base(node)
        {
        }
    }
    #endregion

    #region ExpandingEventArgs & ExpandingEventHandler
    /// <summary>
    /// Contains event data for the TreeGrid's Expanding event.
    /// </summary>
    public class ExpandingEventArgs : CancelEventArgs
    {
        private TreeGridNode _node;

        private ExpandingEventArgs()
        {
        }
        /// <summary>
        /// Returns the Node that expanded.
        /// </summary>
        public TreeGridNode Node
        {
            get { return _node; }
        }
        /// <summary>
        /// Constructor with Node specified.
        /// </summary>
        /// <param name="node"></param>
        public ExpandingEventArgs(TreeGridNode node)
        {
            _node = node;
        }
    }
    #endregion

    #region ExpandedEventArgs & ExpandedEventHandler
    /// <summary>
    /// Contains event data for the TreeGrid's Expanded event.
    /// </summary>
    public class ExpandedEventArgs : TreeGridNodeEventBase
    {

        /// <summary>
        /// Constructor with Node specified.
        /// </summary>
        /// <param name="node"></param>
        public ExpandedEventArgs(TreeGridNode node)
            : base(node)
        {
        }
    }
    #endregion

    #region UserAddingNodeEventArgs & UserAddingNodeEventHandler
    /// <summary>
    /// Contains event data for the TreeGrid's UserAddingNode event.
    /// </summary>
    public class UserAddingNodeEventArgs : CancelEventArgs
    {
        private TreeGridNode _node;
        private System.Data.DataRow _dr;

        private UserAddingNodeEventArgs()
        {
        }
        /// <summary>
        /// Returns the parent Node of the node added by the user.
        /// </summary>
        public TreeGridNode Node
        {
            get { return _node; }
        }

        /// <summary>
        /// AddingRow is writable, so a handler may replace the row before the node is added.
        /// </summary>
        public System.Data.DataRow AddingRow
        {
            get { return _dr; }
            set { _dr = value; }
        }
        /// <summary>
        /// Constructor with Node specified.
        /// </summary>
        /// <param name="node"></param>
        public UserAddingNodeEventArgs(TreeGridNode node,System.Data.DataRow dr)
        {
            _node = node;
            _dr = dr;
        }
    }
    #endregion

    #region UserAddedNodeEventArgs & UserAddedNodeEventHandler
    /// <summary>
    /// Contains event data for the TreeGrid's UserAddedNode event.
    /// </summary>
    public class UserAddedNodeEventArgs : TreeGridNodeEventBase
    {
        /// <summary>
        /// Constructor with Node specified.
        /// </summary>
        /// <param name="node"></param>
        public UserAddedNodeEventArgs(TreeGridNode node)
            : base(node)
        {
        }
    }
    #endregion

    #region UserDeletingNodeEventArgs & UserDeletingNodeEventHandler
    /// <summary>
    /// Contains event data for the TreeGrid's UserDeletingNode event.
    /// </summary>
    public class UserDeletingNodeEventArgs : CancelEventArgs
    {
        private TreeGridNode _node;

        private UserDeletingNodeEventArgs()
        {
        }
        /// <summary>
        /// Returns the Node being deleted by the user.
        /// </summary>
        public TreeGridNode Node
        {
            get { return _node; }
        }
        /// <summary>
        /// Constructor with Node specified.
        /// </summary>
        /// <param name="node"></param>
        public UserDeletingNodeEventArgs(TreeGridNode node)
        {
            _node = node;
        }
    }
    #endregion

    #region TreeGridNodeEventBase
    /// <summary>
    /// Provides the base fuctiunality used by Event Args that need to work with a Node object.
    /// </summary>
    public class TreeGridNodeEventBase
    {
        /// <summary>
        /// The node is set only in the constructor and is read-only afterwards.
        /// </summary>
        private TreeGridNode _node;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TreeGridNodeEventBase(TreeGridNode node)
        {
            _node = node;
        }

        /// <summary>
        /// Returns the Node that thrown the event.
        /// </summary>
        public TreeGridNode Node
        {
            get { return _node; }
        }
    }
    #endregion
}
