/*
 * Wraps a Windows Forms form as a borderless child that fills this user control, copying its size
 * and, when no title is given, its caption into Title. When the last child control is removed, the
 * control takes itself out of its parent.
 */
using System.Windows.Forms;

namespace QuadeRia.Controls
{
    public partial class TabContent : DevExpress.XtraEditors.XtraUserControl
    {
        public TabContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 主构造函数
        /// </summary>
        /// <param name="form">主窗口</param>
        /// <param name="title">TAB页标题</param>
        public TabContent(Form form, string title)
        {
            InitializeComponent();

            if (form == null) return;

            form.TopLevel = false;
            form.FormBorderStyle = FormBorderStyle.None;

            this.Width = form.Width;
            this.Height = form.Height;

            form.Dock = DockStyle.Fill;

            if (string.IsNullOrEmpty(title))
            {
                title = form.Text;
            }

            this.Title = title;

            // Clear drops the designer's group control and raises OnControlRemoved, but Parent is
            // still null here, so the control does not remove itself.
            this.Controls.Clear();
            this.Controls.Add(form);
            form.Show();
            form.Visible = true;
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            if (this.Controls.Count == 0 && this.Parent != null)
            {
                this.Parent.Controls.Remove(this);
            }

            base.OnControlRemoved(e);
        }
    }
}
