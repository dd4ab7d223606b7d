using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs
{
	public class BaseContainer : UserControl
	{
		// These two values determine where in the table layout to put the container
		// By default they are default to an invalid position (0,0).  When you create subclasses
		// for graph views you need to set these correctly.
		public int TableRow;
		public int TableColumn;

		/// <summary>
		/// Stays null unless SetGraphLocation or a subclass assigns it.
		/// </summary>
		protected TabAreaViewClass _parentTabAreaView;

		#region MemberVariableAndCtorDefs
		private System.ComponentModel.IContainer components;

		public BaseContainer()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Records the table cell and the owning tab view in one call, so the position and the
		/// parent are set together before layout.
		/// </summary>
		public void SetGraphLocation(int row, int col, TabAreaViewClass parent)
		{
			TableRow = row;
			TableColumn = col;
			_parentTabAreaView = parent;
		}

		#endregion
		#region CodeFromDesigner
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// BaseContainer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ForeColor = System.Drawing.Color.Black;
			this.Name = "BaseContainer";
			this.Size = new System.Drawing.Size(425, 394);
			this.ResumeLayout(false);
		}
		#endregion
	}

}
