/*
 * A user control that shows how many items of one kind render fast, slowly or very slowly, plus
 * their average render time, under a status image picked from an image list. Title stores the bare
 * title, and PopulateValues and ClearValues rebuild the title label from it. So Title should be
 * set before either of them is called, or the title label falls back to an empty string.
 * PopulateValues fills the labels from counts, GetStatusString turns each count into its line of
 * text, and ClearValues returns everything to the unknown state.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls
{
	/// <summary>
	/// Shows the rendering status of one type of control.
	/// </summary>
	public class ControlStatus : System.Windows.Forms.UserControl
	{
        #region Fields (14)

        /// <summary>
        /// Unadorned title. The title label may show it with a count prefix, so this field is what
        /// gets restored.
        /// </summary>
        private string title;
        private System.ComponentModel.IContainer components;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel;
        private PictureBox imageGood;
        private PictureBox imageFair;
        private PictureBox imagePoor;
        private DevComponents.DotNetBar.LabelX labelGood;
        private DevComponents.DotNetBar.LabelX labelPoor;
        private DevComponents.DotNetBar.LabelX labelFair;
        private DevComponents.DotNetBar.LabelX labelTitle;
        private PictureBox imageStatus;
		/// <summary>
		/// Image indices: 0 for all good, 1 for some fair, 2 for some poor and 3 for unknown,
		/// matching the key order set in InitializeComponent.
		/// </summary>
		private System.Windows.Forms.ImageList imageList;
        private DevComponents.DotNetBar.LabelX labelAverageRenderTime;
        private DividerLabel dividerLabel1;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
		/// default constructor
		/// </summary>
		public ControlStatus()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        #endregion Constructors

        #region Properties (1)

        /// <summary>
		/// Gets or sets the title
		/// </summary>
		public string Title
		{
			get {return title;}
			set
			{
				// The field is what PopulateValues and ClearValues read later, so it must be kept
				// as well as shown.
				title = value;
				labelTitle.Text = value;
			}
		}

        #endregion Properties

        #region Methods (6)

        /// <summary>
        /// Populates the control with data
        /// </summary>
        public void PopulateValues(int numPoor, int numFair, int numGood, float averageRenderTimeInSec)
        {
            // A negative numPoor means no data. The other counts and the average are ignored, the
            // grey image is shown, and each line reads "???".
            if (numPoor < 0)
            {
                imageStatus.Image = imageList.Images[3];
                labelTitle.Text = title;
                labelPoor.Text = GetStatusString(-1, labelTitle.Text, "poor");
                labelFair.Text = GetStatusString(-1, labelTitle.Text, "fair");
                labelGood.Text = GetStatusString(-1, labelTitle.Text, "good");
                labelAverageRenderTime.Text = "Average render time: N/A";                    
                return;
            }

            // The worst tier wins. For example, 0 poor and 2 fair gives index 1. All zero counts
            // fall through to index 0.
            if (numPoor > 0)                  //set the status
				imageStatus.Image = imageList.Images[2];
			else if (numFair >0)
				imageStatus.Image = imageList.Images[1];
			else
				imageStatus.Image = imageList.Images[0];

			//set the info
			labelPoor.Text = GetStatusString(numPoor, labelTitle.Text,"poor");
			labelFair.Text = GetStatusString(numFair, labelTitle.Text,"fair");
			labelGood.Text = GetStatusString(numGood, labelTitle.Text,"good");   

            // For example, 0, 2 and 5 give a total of 7, so the label reads "7 " followed by the
            // title. A total of 0 reads "No " followed by the title.
            int total = numPoor + numFair + numGood;
			if (total==0)			
				labelTitle.Text = string.Format("No {0}",title);
			else
				labelTitle.Text = string.Format("{0} {1}",total,title);

            // With nothing counted, the average is shown as N/A whatever value was passed.
            if (total == 0)
                labelAverageRenderTime.Text = "Average render time: N/A";
            else
                labelAverageRenderTime.Text = "Average render time: " + Helpers.GetRenderTimeString(averageRenderTimeInSec);
        }

        /// <summary>
        /// Returns the appropriate Status string
        /// </summary>
        private string GetStatusString(int count, string controlType, string descText)
        {
            // Stays empty when descText is not "good", "fair" or "poor".
            string status = "";

            // Only -1 gives "???". Any other negative count falls to the last branch and prints
            // the number itself.
            if (count == -1)
            {
                if (descText == "good")
                    status = string.Format("??? rendering fast");
                else if (descText == "fair")
                    status = string.Format("??? rendering slowly");
                else if (descText == "poor")
                    status = string.Format("??? rendering very slowly");
            }
            else if (count == 0)
            {
                if (descText == "good")
                    status = string.Format("0 rendering fast");
                else if (descText == "fair")
                    status = string.Format("0 rendering slowly");
                else if (descText == "poor")
                    status = string.Format("0 rendering very slowly");
            }
            else
            {
                if (descText == "good")
                    status = string.Format("{0} rendering fast", count);
                else if (descText == "fair")
                    status = string.Format("{0} rendering slowly", count);
                else if (descText == "poor")
                    status = string.Format("{0} rendering very slowly", count);
            }

            return status;
        }

        /// <summary>
        /// Resets the control to the unknown state
        /// </summary>
        public void ClearValues()
        {
            // Unlike the no-data branch of PopulateValues, the average line here shows "???"
            // rather than "N/A".
            imageStatus.Image = imageList.Images[3];
            labelPoor.Text = GetStatusString(-1, labelTitle.Text, "poor");
            labelFair.Text = GetStatusString(-1, labelTitle.Text, "fair");
            labelGood.Text = GetStatusString(-1, labelTitle.Text, "good");
            labelAverageRenderTime.Text = "Average render time: ???";
            labelTitle.Text = title;
        }

		/// <summary>
		/// Event handler for the view details link
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void linkViewDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
		}

        /// <summary>
        /// component cleanup code
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The image list was created with components as its container, so disposing components
            // also releases it.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the nested layout inside the group panel and loads the images from resources. The
        /// label texts set here stay visible until Title, PopulateValues or ClearValues overwrite
        /// them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlStatus));
            this.groupPanel = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.labelAverageRenderTime = new DevComponents.DotNetBar.LabelX();
            this.labelTitle = new DevComponents.DotNetBar.LabelX();
            this.imageStatus = new System.Windows.Forms.PictureBox();
            this.imageGood = new System.Windows.Forms.PictureBox();
            this.imageFair = new System.Windows.Forms.PictureBox();
            this.imagePoor = new System.Windows.Forms.PictureBox();
            this.labelGood = new DevComponents.DotNetBar.LabelX();
            this.labelPoor = new DevComponents.DotNetBar.LabelX();
            this.labelFair = new DevComponents.DotNetBar.LabelX();
            this.dividerLabel1 = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.DividerLabel();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.groupPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageGood)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageFair)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imagePoor)).BeginInit();
            this.SuspendLayout();
            // 
            // groupPanel
            // 
            this.groupPanel.BackColor = System.Drawing.Color.Transparent;
            this.groupPanel.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupPanel.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupPanel.Controls.Add(this.labelAverageRenderTime);
            this.groupPanel.Controls.Add(this.labelTitle);
            this.groupPanel.Controls.Add(this.imageStatus);
            this.groupPanel.Controls.Add(this.imageGood);
            this.groupPanel.Controls.Add(this.imageFair);
            this.groupPanel.Controls.Add(this.imagePoor);
            this.groupPanel.Controls.Add(this.labelGood);
            this.groupPanel.Controls.Add(this.labelPoor);
            this.groupPanel.Controls.Add(this.labelFair);
            this.groupPanel.Controls.Add(this.dividerLabel1);
            this.groupPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupPanel.Location = new System.Drawing.Point(0, 0);
            this.groupPanel.Name = "groupPanel";
            this.groupPanel.Size = new System.Drawing.Size(176, 131);
            this.groupPanel.Style.BackColor = System.Drawing.Color.White;
            this.groupPanel.Style.BackColor2 = System.Drawing.Color.White;
            this.groupPanel.Style.BackColorGradientAngle = 90;
            this.groupPanel.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel.Style.BorderBottomWidth = 1;
            this.groupPanel.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupPanel.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel.Style.BorderLeftWidth = 1;
            this.groupPanel.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel.Style.BorderRightWidth = 1;
            this.groupPanel.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel.Style.BorderTopWidth = 1;
            this.groupPanel.Style.CornerDiameter = 12;
            this.groupPanel.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.groupPanel.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupPanel.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupPanel.TabIndex = 92;
            // 
            // labelAverageRenderTime
            // 
            this.labelAverageRenderTime.BackColor = System.Drawing.Color.Transparent;
            this.labelAverageRenderTime.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAverageRenderTime.Location = new System.Drawing.Point(0, 98);
            this.labelAverageRenderTime.Name = "labelAverageRenderTime";
            this.labelAverageRenderTime.Size = new System.Drawing.Size(164, 16);
            this.labelAverageRenderTime.TabIndex = 88;
            this.labelAverageRenderTime.Text = "Average render time: 12.45 sec";
            // 
            // labelTitle
            // 
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new System.Drawing.Point(36, -3);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(128, 32);
            this.labelTitle.TabIndex = 86;
            this.labelTitle.Text = "HTML Controls";
            // 
            // imageStatus
            // 
            this.imageStatus.BackColor = System.Drawing.Color.Transparent;
            this.imageStatus.Image = ((System.Drawing.Image)(resources.GetObject("imageStatus.Image")));
            this.imageStatus.Location = new System.Drawing.Point(-2, -3);
            this.imageStatus.Name = "imageStatus";
            this.imageStatus.Size = new System.Drawing.Size(32, 32);
            this.imageStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imageStatus.TabIndex = 85;
            this.imageStatus.TabStop = false;
            // 
            // imageGood
            // 
            this.imageGood.BackColor = System.Drawing.Color.Transparent;
            this.imageGood.Image = ((System.Drawing.Image)(resources.GetObject("imageGood.Image")));
            this.imageGood.Location = new System.Drawing.Point(4, 76);
            this.imageGood.Name = "imageGood";
            this.imageGood.Size = new System.Drawing.Size(16, 16);
            this.imageGood.TabIndex = 82;
            this.imageGood.TabStop = false;
            // 
            // imageFair
            // 
            this.imageFair.BackColor = System.Drawing.Color.Transparent;
            this.imageFair.Image = ((System.Drawing.Image)(resources.GetObject("imageFair.Image")));
            this.imageFair.Location = new System.Drawing.Point(4, 56);
            this.imageFair.Name = "imageFair";
            this.imageFair.Size = new System.Drawing.Size(16, 16);
            this.imageFair.TabIndex = 81;
            this.imageFair.TabStop = false;
            // 
            // imagePoor
            // 
            this.imagePoor.BackColor = System.Drawing.Color.Transparent;
            this.imagePoor.Image = ((System.Drawing.Image)(resources.GetObject("imagePoor.Image")));
            this.imagePoor.Location = new System.Drawing.Point(4, 36);
            this.imagePoor.Name = "imagePoor";
            this.imagePoor.Size = new System.Drawing.Size(16, 16);
            this.imagePoor.TabIndex = 80;
            this.imagePoor.TabStop = false;
            // 
            // labelGood
            // 
            this.labelGood.BackColor = System.Drawing.Color.Transparent;
            this.labelGood.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelGood.Location = new System.Drawing.Point(27, 76);
            this.labelGood.Name = "labelGood";
            this.labelGood.Size = new System.Drawing.Size(122, 16);
            this.labelGood.TabIndex = 79;
            this.labelGood.Text = "1213 rendering well";
            // 
            // labelPoor
            // 
            this.labelPoor.BackColor = System.Drawing.Color.Transparent;
            this.labelPoor.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPoor.Location = new System.Drawing.Point(27, 35);
            this.labelPoor.Name = "labelPoor";
            this.labelPoor.Size = new System.Drawing.Size(137, 16);
            this.labelPoor.TabIndex = 77;
            this.labelPoor.Text = "3535 rendering very slowly";
            // 
            // labelFair
            // 
            this.labelFair.BackColor = System.Drawing.Color.Transparent;
            this.labelFair.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelFair.Location = new System.Drawing.Point(27, 56);
            this.labelFair.Name = "labelFair";
            this.labelFair.Size = new System.Drawing.Size(122, 16);
            this.labelFair.TabIndex = 78;
            this.labelFair.Text = "25 rendering slow";
            // 
            // dividerLabel1
            // 
            this.dividerLabel1.BackColor = System.Drawing.Color.Transparent;
            this.dividerLabel1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dividerLabel1.LabelBold = false;
            this.dividerLabel1.LabelLeft = 13;
            this.dividerLabel1.LabelText = "";
            this.dividerLabel1.Location = new System.Drawing.Point(0, 21);
            this.dividerLabel1.Name = "dividerLabel1";
            this.dividerLabel1.Size = new System.Drawing.Size(156, 21);
            this.dividerLabel1.TabIndex = 89;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "bullet_ball_glass_green.png");
            this.imageList.Images.SetKeyName(1, "bullet_ball_glass_yellow.png");
            this.imageList.Images.SetKeyName(2, "bullet_ball_glass_red.png");
            this.imageList.Images.SetKeyName(3, "bullet_ball_glass_grey.png");
            // 
            // ControlStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.groupPanel);
            this.Name = "ControlStatus";
            this.Size = new System.Drawing.Size(176, 131);
            this.groupPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imageStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageGood)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageFair)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imagePoor)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion Methods
    }
}
