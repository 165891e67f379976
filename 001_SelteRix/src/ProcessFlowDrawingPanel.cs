/*
 * Builds a clickable process-flow diagram from an XML tree of SequenceBranch, SequenceFork,
 * SequenceItem and FreeItem nodes, paints it, and raises commands when an item is clicked.
 * BuildPanel walks the tree recursively through ProcessBranch and ProcessFork. These lay items out
 * in grid slots and pass along a stack of tail items, so each sequence item is joined to whatever
 * came before it, including every tail of a preceding fork. BuildItem stores each item and
 * connection and grows the drawing size that ResizePanel uses. The mouse handlers track one
 * hovered item and send clicks through the shell's "Events" broker as an "Execute" event.
 */
namespace SelteRix
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml;
    using System.IO;

    public class ProcessFlowDrawingPanel : UserControl
    {
        /// <summary>
        /// Pairs of items to join with a line; BuildItem adds them and they are painted beneath the
        /// items.
        /// </summary>
        private List<ProcessFlowConnection> _Connections = new List<ProcessFlowConnection>();
        private List<ProcessFlowItemDefinition> _Items = new List<ProcessFlowItemDefinition>();
        private IShell _Shell;
        /// <summary>
        /// The single item under the mouse, or null; only this item is kept Hot between mouse
        /// moves.
        /// </summary>
        private ProcessFlowItemDefinition _HoveredItem;
        /// <summary>
        /// Negative until the first branch is laid out, then set once to that outermost branch's
        /// height in rows.
        /// </summary>
        private double _StartingBranchHeight = -1;
        /// <summary>
        /// Right and bottom edges of the furthest items; BuildItem grows it and nothing shrinks it.
        /// </summary>
        private Size _DrawingPanelSize;
        private Color _ConnectionColor = Color.FromArgb(255, 0, 132, 105);
        private IContainer components;

        #region Constructors

        public ProcessFlowDrawingPanel()
        {
            this.InitializeComponent();
            this.BackColor = Color.Transparent;
            this.BorderStyle = BorderStyle.None;
            this.DoubleBuffered = true;
            this.AutoSize = false;
            this.MouseMove += new MouseEventHandler(this.ProcessFlowDrawingPanel_MouseMove);
            this.MouseClick += new MouseEventHandler(this.ProcessFlowDrawingPanel_MouseClick);
            this.MouseLeave += new EventHandler(this.ProcessFlowDrawingPanel_MouseLeave);
        }

        #region EventHandlers

        /// <summary>
        /// Clears the hover so no item stays highlighted after the pointer leaves the panel; only
        /// that item's rectangle is repainted.
        /// </summary>
        private void ProcessFlowDrawingPanel_MouseLeave(object sender, EventArgs e)
        {
            if (this._HoveredItem != null)
            {
                this._HoveredItem.Hot = false;
                this.Invalidate(new Rectangle(this._HoveredItem.Left, this._HoveredItem.Top, this._HoveredItem.Width, this._HoveredItem.Height));
                this._HoveredItem = null;
            }
        }

        /// <summary>
        /// The hovered item is tested again at the click point and must be enabled. The item itself
        /// is the event sender, and its caption and command values travel in the args. Shell must
        /// be set and must expose the EventBroker under "Events".
        /// </summary>
        private void ProcessFlowDrawingPanel_MouseClick(object sender, MouseEventArgs e)
        {
            if (this._HoveredItem != null && this._HoveredItem.MouseOver(e.X, e.Y) && this._HoveredItem.Enabled)
            {
                ExecuteEventArgs args = new ExecuteEventArgs();
                args.LinkCaption = this._HoveredItem.Caption;
                args.CommandId = this._HoveredItem.CommandId;
                args.CommandData = this._HoveredItem.CommandData;
                ((EventBroker)_Shell.Services["Events"]).FireEvent("Execute", this._HoveredItem, args);
            }
        }

        /// <summary>
        /// The current hovered item is tested first, so a pointer resting on it needs no scan.
        /// Otherwise the old item is un-highlighted and repainted, and the first item in build
        /// order that contains the point becomes the new hover.
        /// </summary>
        private void ProcessFlowDrawingPanel_MouseMove(object sender, MouseEventArgs e)
        {
            bool found = false;
            if (this._HoveredItem != null)
            {
                if (this._HoveredItem.MouseOver(e.X, e.Y))
                {
                    this._HoveredItem.Hot = true;
                    found = true;
                }
                else
                {
                    this._HoveredItem.Hot = false;
                    this.Invalidate(new Rectangle(this._HoveredItem.Left, this._HoveredItem.Top, this._HoveredItem.Width, this._HoveredItem.Height));
                    this._HoveredItem = null;
                }
            }

            if (!found)
            {
                foreach (ProcessFlowItemDefinition item in this._Items)
                {
                    if (item.MouseOver(e.X, e.Y))
                    {
                        this._HoveredItem = item;
                        this._HoveredItem.Hot = true;
                        this.Invalidate(new Rectangle(item.Left, item.Top, item.Width, item.Height));
                        break;
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Properties

        public IShell Shell { get { return _Shell; } set { _Shell = value; } }

        #endregion

        #region Methods

        /// <summary>
        /// Widens or lengthens the panel so the drawing fills its parent beside a scrollbar.
        /// Example: with a 400x300 parent, a 200x500 drawing and a 17-pixel scrollbar, the drawing
        /// is taller than 300 and narrower than 383, so the width becomes 383 and the height stays
        /// 500. Parent must already be set.
        /// </summary>
        public void ResizePanel()
        {
            Size panelSize = this.Parent.Size;
            Size localSize = this._DrawingPanelSize;

            if (this._DrawingPanelSize.Height > panelSize.Height && this._DrawingPanelSize.Width < (panelSize.Width - SystemInformation.VerticalScrollBarWidth))
            {
                localSize.Width = panelSize.Width - SystemInformation.VerticalScrollBarWidth;
            }

            if (this._DrawingPanelSize.Width > panelSize.Width && this._DrawingPanelSize.Height < (panelSize.Height - SystemInformation.HorizontalScrollBarHeight))
            {
                localSize.Height = panelSize.Height - SystemInformation.HorizontalScrollBarHeight - 2;
            }

            this.Size = localSize;
        }

        /// <summary>
        /// Lays out only the first SequenceBranch child of the definition. The panel must already
        /// have a parent, because ResizePanel reads Parent.Size. Calling this again adds to the
        /// existing items and connections rather than replacing them.
        /// </summary>
        public void BuildPanel(XmlNode processFlowDefinition)
        {
            this.ProcessBranch(processFlowDefinition.SelectSingleNode("SequenceBranch"));

            this.Location = new Point(0, 0);
            this.ResizePanel();
        }

        /// <summary>
        /// Items are matched by comparing their CommandData with the given id; every match changes,
        /// and its HotItemBounds is repainted.
        /// </summary>
        public void EnableLink(string commandId, bool value)
        {
            this.SuspendLayout();
            foreach (ProcessFlowItemDefinition item in this._Items)
            {
                if (item.CommandData == commandId)
                {
                    item.Enabled = value;
                    this.Invalidate(item.HotItemBounds);
                }
            }
            this.ResumeLayout();
        }

        /// <summary>
        /// Repaints the whole panel, since every item may change.
        /// </summary>
        public void EnableAllLinks(bool value)
        {
            foreach (ProcessFlowItemDefinition item in this._Items)
            {
                item.Enabled = value;
            }
            this.Invalidate();
        }

        /// <summary>
        /// Lays out every SequenceBranch of a fork and returns its bounds in slots. X and Y are the
        /// fork's position, Width is the widest branch, and Height is the larger of the computed
        /// fork height and the tallest branch. On return the connections stack holds the tail item
        /// of every branch.
        /// </summary>
        private Rectangle ProcessFork(XmlNode forkNode, Point offset, Rectangle parentBranchBounds, Stack<ProcessFlowItemDefinition> connections)
        {
            Rectangle retRect;
            retRect = new Rectangle();
            retRect.X = offset.X;
            retRect.Y = offset.Y;
            retRect.Height = this.CalculateForkHeight(forkNode);
            retRect.Width = 1;
            // Branches are placed relative to the fork, starting at row 0.
            offset = new Point();
            Stack<ProcessFlowItemDefinition> connectionsReverser = new Stack<ProcessFlowItemDefinition>();

            foreach (XmlNode node in forkNode.ChildNodes)
            {
                if (node.Name == "SequenceBranch")
                {
                    // Each branch gets its own copy of the incoming tails, so the first item of
                    // every branch connects to the same predecessors.
                    Stack<ProcessFlowItemDefinition> localConnections = this.CloneStack(connections);
                    Rectangle branchBounds = this.ProcessBranch(node, retRect, offset, parentBranchBounds, localConnections);
                    // Stacks the next branch below this one: branches of heights 1 and 2 sit at
                    // rows 0 and 1, and a third would start at row 3.
                    offset.Y += branchBounds.Height; //next branch height
                    // Example: branches two and three items long give a fork width of 3.
                    if (branchBounds.X + branchBounds.Width > retRect.Width)
                    {
                        retRect.Width = branchBounds.X + branchBounds.Width;
                        offset.X = retRect.Width;
                    }
                    if (branchBounds.Height > retRect.Height)
                    {
                        retRect.Height = branchBounds.Height;
                    }

                    // Collects this branch's tail items; after the loop they are moved back into
                    // connections for the item that follows the fork.
                    while (localConnections.Count > 0)
                    {
                        connectionsReverser.Push(localConnections.Pop());
                    }
                }
            }

            //rewind the connections stack to pass on to the Items that follow the fork.  This is important because if the next
            //item CAN connect to more than one branch of the fork (is not within one of the branches,) it needs to have a connection to
            //the tails of all of the branches of the fork as passed on in the connections stack.  The "original" connections stack was cleared
            //to avoid multiple, repeated tails to the fork, so we rebuild it from the reversed copy.
            connections.Clear();
            while(connectionsReverser.Count > 0)
            {
                connections.Push(connectionsReverser.Pop());
            }

            return retRect;
        }

        /// <summary>
        /// Entry for the outermost branch: zero fork and parent bounds, row 0 and no predecessors.
        /// </summary>
        private Rectangle ProcessBranch(XmlNode branchNode)
        {
            return ProcessBranch(branchNode, new Rectangle(), new Point(), new Rectangle(), new Stack<ProcessFlowItemDefinition>());
        }

        /// <summary>
        /// Lays out the children of one branch from left to right, counting position in item slots
        /// through itemOffset. The returned Width is the number of slots used and the Height is the
        /// row count from CalculateBranchHeight. previousConnections is emptied on entry and
        /// refilled on exit with the branch's tail items.
        /// </summary>
        private Rectangle ProcessBranch(XmlNode branchNode, Rectangle forkBounds, Point offset, Rectangle parentBranchBounds, Stack<ProcessFlowItemDefinition> previousConnections)
        {
            Rectangle retRect;
            retRect = new Rectangle();
            Stack<ProcessFlowItemDefinition> tempPreviousConnections = new Stack<ProcessFlowItemDefinition>();
            int itemOffset = 0;
            retRect.X = 0;
            retRect.Y = offset.Y;
            retRect.Height = this.CalculateBranchHeight(branchNode);

            // Moves the incoming tails into a working stack, which reverses their order; the loop
            // at the end reverses them again when handing the tails back.
            while (previousConnections.Count > 0)
            {
                tempPreviousConnections.Push(previousConnections.Pop());
            }

            if (this._StartingBranchHeight < 0)
            {
                this._StartingBranchHeight = retRect.Height;
            }

            foreach (XmlNode node in branchNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "SequenceFork":
                        // Absolute slot position of the nested fork: the enclosing fork's origin
                        // plus the slots already used in this branch and this branch's row.
                        // Example: a top-level branch with two items and then a fork puts the fork
                        // at (2, 0).
                        Point newOffset = new Point(forkBounds.X + itemOffset, forkBounds.Y + offset.Y);
                        Rectangle nestedForkBounds = this.ProcessFork(node, newOffset, retRect, tempPreviousConnections);
                        retRect.Width = Math.Max(nestedForkBounds.Width + itemOffset, retRect.Width);
                        // A fork takes as many slots as its widest branch, so the next item starts
                        // after it.
                        itemOffset += nestedForkBounds.Width;
                        break;
                    case "SequenceItem":
                        this.BuildItem(node, itemOffset, forkBounds, retRect, parentBranchBounds, tempPreviousConnections, true);
                        itemOffset++;
                        retRect.Width = Math.Max(retRect.Width, itemOffset);
                        break;
                    // A FreeItem is placed like a sequence item, but BuildItem draws no line into
                    // it.
                    case "FreeItem":
                        this.BuildItem(node, itemOffset, forkBounds, retRect, parentBranchBounds, tempPreviousConnections, false);
                        itemOffset++;
                        retRect.Width = Math.Max(retRect.Width, itemOffset);
                        break;

                }
            }

            while(tempPreviousConnections.Count > 0)
            {
                previousConnections.Push(tempPreviousConnections.Pop());
            }
            return retRect;
        }

        /// <summary>
        /// Height in rows: 1 for a branch without forks, otherwise the tallest of its forks.
        /// </summary>
        private int CalculateBranchHeight(XmlNode node)
        {
            XmlNodeList forkNodeList = node.SelectNodes("SequenceFork");
            int height = 0;
            if (forkNodeList.Count > 0)
            {
                foreach (XmlNode forkNode in forkNodeList)
                {
                    height = Math.Max(this.CalculateForkHeight(forkNode), height);
                }
            }
            else
            {
                height = 1;
            }
            return height;
        }

        /// <summary>
        /// Rows needed by a fork. If no fork is nested anywhere below it, this is its child node
        /// count, so three branches give 3. Otherwise the branch heights are summed, so a branch
        /// holding a three-branch fork plus a plain branch gives 3 + 1 = 4. Any node that is not a
        /// SequenceFork gives 0.
        /// </summary>
        private int CalculateForkHeight(XmlNode node)
        {
            XmlNodeList forkChildNodes = null;
            int height = 0;

            if (node.Name == "SequenceFork")
            {
                forkChildNodes = node.SelectNodes("SequenceBranch");

                if (node.SelectNodes(".//SequenceFork").Count > 0)
                {
                    foreach (XmlNode branchNode in forkChildNodes)
                    {
                        height += this.CalculateBranchHeight(branchNode);
                    }
                }
                else
                {
                    height = node.ChildNodes.Count;
                }
            }
            
            return height;
        }

        /// <summary>
        /// Creates one item and wires it into the tail stack. A sequence item pops every current
        /// tail and gets a connection from each one; a free item discards the tails and gets none.
        /// Either way the new item is then pushed as the only tail, so the next item connects to
        /// it.
        /// </summary>
        private void BuildItem(XmlNode itemNode, int itemOffset, Rectangle forkBounds, Rectangle branchBounds, Rectangle parentBranchBounds, Stack<ProcessFlowItemDefinition> previousConnections, bool isSequence)
        {
            // Rewrites the Icon attribute in the XML node itself to a path under the shell's image
            // folder before the node is handed to the item; absent or empty icons are left alone.
            if(itemNode.Attributes["Icon"] != null && itemNode.Attributes["Icon"].Value != "")
            {
                itemNode.Attributes["Icon"].Value = Path.Combine(this._Shell.Context.PathInfo.ImageFilesPath, itemNode.Attributes["Icon"].Value);
            }
            ProcessFlowItemDefinition item = new ProcessFlowItemDefinition(forkBounds, branchBounds, parentBranchBounds, itemOffset, itemNode);

            if (isSequence)
            {
                while (previousConnections.Count > 0)
                {
                    ProcessFlowItemDefinition previous = previousConnections.Pop();
                    ProcessFlowConnection connection = new ProcessFlowConnection(previous, item);
                    this._Connections.Add(connection);
                }
            }
            else
            {
                previousConnections.Clear();
            }

            // Tracks the furthest item edges so ResizePanel knows the drawing's full size.
            if (item.Right > this._DrawingPanelSize.Width)
            {
                this._DrawingPanelSize.Width = item.Right;
            }
            if (item.Bottom > this._DrawingPanelSize.Height)
            {
                this._DrawingPanelSize.Height = item.Bottom;
            }
            this._Items.Add(item);
            previousConnections.Push(item);
        }

        /// <summary>
        /// ToArray lists items from the top down, and pushing them in that order reverses the
        /// stack; the reversed order only changes the order in which BuildItem adds connections.
        /// </summary>
        private Stack<ProcessFlowItemDefinition> CloneStack(Stack<ProcessFlowItemDefinition> original)
        {
            Stack<ProcessFlowItemDefinition> clone = new Stack<ProcessFlowItemDefinition>();
            ProcessFlowItemDefinition[] copy = original.ToArray();
            for (int index = 0; index < copy.Length; index++)
            {
                clone.Push(copy[index]);
            }
            return clone;
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;

            // Connections are painted first so the items cover the line ends.
            this.PaintConnections(g);
            this.PaintItems(g);
        }

        private void PaintItems(Graphics g)
        {
            foreach (ProcessFlowItemDefinition item in this._Items)
            {
                item.DrawItem(g);
            }
        }

        private void PaintConnections(Graphics g)
        {
            foreach (ProcessFlowConnection connection in this._Connections)
            {
                this.PaintLineBetweenPoints(g, connection.StartingItem, connection.EndingItem);
            }
        }

        /// <summary>
        /// Joins the start item's right connector to the end item's left connector with a 2-pixel
        /// line. Items at the same connector height get one straight segment. Otherwise three
        /// segments are drawn: across to half a BUTTON_MARGIN left of the end item, up or down to
        /// its connector height, then across into it.
        /// </summary>
        private void PaintLineBetweenPoints(Graphics g, ProcessFlowItemDefinition StartItem, ProcessFlowItemDefinition EndItem)
        {
            Point point1;
            Point point2;
            point1 = new Point();
            point2 = new Point();
            Pen pen = new Pen(this._ConnectionColor, 2);
            Point startPoint = StartItem.RightConnector;
            if (startPoint.Y != EndItem.LeftConnector.Y)
            {
                point1 = StartItem.RightConnector;
                point2 = new Point((int)Math.Floor(EndItem.Left - ProcessFlowItemDefinition.BUTTON_MARGIN / 2.0), point1.Y);
                g.DrawLine(pen, point1, point2);
                point1 = point2;
                point2.Y = EndItem.LeftConnector.Y;
                g.DrawLine(pen, point1, point2);
                point1 = point2;
                point2 = EndItem.LeftConnector;
                g.DrawLine(pen, point1, point2);
            }
            else
            {
                g.DrawLine(pen, StartItem.RightConnector, EndItem.LeftConnector);
            }
            pen.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "ProcessFlowDrawingPanel";
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// One line of the diagram: the start item is the predecessor and the end item is the sequence
    /// item that follows it.
    /// </summary>
    class ProcessFlowConnection
    {
        public ProcessFlowItemDefinition StartingItem;
        public ProcessFlowItemDefinition EndingItem;

        public ProcessFlowConnection() { }
        public ProcessFlowConnection(ProcessFlowItemDefinition start, ProcessFlowItemDefinition end)
        {
            this.StartingItem = start;
            this.EndingItem = end;
        }
    }
}
