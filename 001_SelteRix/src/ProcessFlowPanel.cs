/*
 * A panel that places a process-flow container inside the generic panel frame and passes building,
 * link enabling, running and sizing to its own gadget and container.
 */
using System.Windows.Forms;
using System.Xml;

namespace SelteRix
{
    internal class ProcessFlowPanel : GenericPanel
    {
        private ProcessFlowGadget _Gadget;
        private ProcessFlowPanelContainer _Container;

        /// <summary>
        /// Copies the shell and name from the given gadget into the panel's own new gadget instead
        /// of keeping the given one. The container gets the same shell.
        /// </summary>
        public ProcessFlowPanel(ProcessFlowGadget gadget)
            : this()
        {
            this._Gadget.Shell = gadget.Shell;
            this._Gadget.Name = gadget.Name;
            this._Container.Shell = this._Gadget.Shell;
        }

        public ProcessFlowPanel()
        {
            this.Initialize();
        }

        public void BuildPanel(XmlNode processFlowDefinition)
        {
            this._Container.BuildPanel(processFlowDefinition);
        }

        public void EnableLink(string commandId, bool value)
        {
            this._Container.EnableLink(commandId, value);
        }

        public void EnableAllLinks(bool value)
        {
            this._Container.EnableAllLinks(value);
        }

        /// <summary>
        /// Starts at 1 by 1 and cannot grow, so its size comes from Resize. The container is placed
        /// in the frame's client area.
        /// </summary>
        private void Initialize()
        {
            this._Name = "ProcessFlowPanel";

            this._PreferredHeight = 1;
            this._PreferredWidth = 1;
            this._HeightCanGrow = false;
            this._WidthCanGrow = false;
            this.Height = this._PreferredHeight;
            this.Width = this._PreferredWidth;

            this._Gadget = new ProcessFlowGadget();
            this._Container = new ProcessFlowPanelContainer();
            this._PanelFrame.Client.Controls.Add(this._Container);
        }

        public override UserControl Container
        {
            get { return this._Container; }
        }

        public override IWorkingAreaGadget Gadget
        {
            get { return this._Gadget; }
        }

        /// <summary>
        /// Passes this panel to its gadget's Run.
        /// </summary>
        public override void Run()
        {
            this.Gadget.Run(this);
        }

        /// <summary>
        /// Disposes the gadget and the container before the base panel.
        /// </summary>
        public override void Dispose()
        {
            this._Gadget.Dispose();
            this._Container.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// After the base class sizes the frame, the container is set to fill the frame's client
        /// area.
        /// </summary>
        public override void Resize(System.Drawing.Size gadgetSize)
        {
            base.Resize(gadgetSize);
            this._Container.Width = this._PanelFrame.Client.Size.Width;
            this._Container.Height = this._PanelFrame.Client.Size.Height;
        }
    }
}
